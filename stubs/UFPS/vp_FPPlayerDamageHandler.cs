// Stand-in for the UFPS first-person framework (vp_*): vp_FPPlayerDamageHandler; not the real library, it saves the player's place and health.
using System;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// On the player. Save() writes the player's state under the ObscuredPrefs key "Player" as
/// "x;y;z;yaw;health" (numbers in invariant format) and saves the prefs.
/// </summary>
public class vp_FPPlayerDamageHandler : MonoBehaviour
{
	public bool AllowFallDamage = true;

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
