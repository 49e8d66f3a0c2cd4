// Stand-in for the UFPS first-person framework (vp_*): vp_FPPlayerDamageHandler; not the real library, it saves and restores the player's place and health.
using System;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// On the player. Save() writes the player's state under the ObscuredPrefs key "Player" as
/// "x;y;z;yaw;health" (numbers in invariant format) and saves the prefs. When the player starts and
/// that key exists, the state is put back: position, yaw and health.
/// </summary>
public class vp_FPPlayerDamageHandler : MonoBehaviour
{
	public bool AllowFallDamage = true;

	void Start()
	{
		if (!ObscuredPrefs.HasKey("Player"))
			return;
		string[] parts = ObscuredPrefs.GetString("Player").Split(';');
		float[] v = new float[5];
		if (parts.Length < 5)
			return;
		for (int i = 0; i < 5; i++)
			if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v[i]))
				return;
		transform.position = new Vector3(v[0], v[1], v[2]);
		transform.rotation = Quaternion.Euler(0f, v[3], 0f);
		vp_PlayerEventHandler player = Player();
		if (player != null)
			player.Health.Set(v[4]);
	}

	public void Save()
	{
		Vector3 p = transform.position;
		vp_PlayerEventHandler player = Player();
		float health = player != null ? player.Health.Get() : 0f;
		string state = string.Format(CultureInfo.InvariantCulture, "{0};{1};{2};{3};{4}",
			p.x, p.y, p.z, transform.eulerAngles.y, health);
		ObscuredPrefs.SetString("Player", state);
		ObscuredPrefs.Save();
	}

	vp_PlayerEventHandler Player()
	{
		vp_PlayerEventHandler player = GetComponent<vp_PlayerEventHandler>();
		if (player == null)
			player = transform.root.GetComponentInChildren<vp_PlayerEventHandler>();
		return player;
	}
}
