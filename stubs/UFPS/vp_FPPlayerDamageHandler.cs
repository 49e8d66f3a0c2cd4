// Stand-in for the UFPS first-person framework (vp_*): vp_FPPlayerDamageHandler; not the real library, it saves and restores the player's place and health.
using System;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// On the player. Save() writes the player's state under the ObscuredPrefs key "Player" as
/// "x;y;z;yaw;health" (numbers in invariant format) and saves the prefs. When the level starts and
/// "Player" is there, the player is put back at that place and turn with that health.
/// </summary>
public class vp_FPPlayerDamageHandler : MonoBehaviour
{
	public bool AllowFallDamage = true;

	void Start()
	{
		if (!ObscuredPrefs.HasKey("Player"))
			return;
		string[] state = ObscuredPrefs.GetString("Player").Split(';');
		float[] v = new float[5];
		for (int i = 0; i < 5; i++)
			v[i] = float.Parse(state[i], CultureInfo.InvariantCulture);
		transform.position = new Vector3(v[0], v[1], v[2]);
		transform.eulerAngles = new Vector3(0f, v[3], 0f);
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
