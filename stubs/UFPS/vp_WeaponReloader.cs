// Stand-in for the UFPS first-person framework (vp_*): vp_WeaponReloader, base of the game's vp_FPWeaponReloader; not the real library.
using UnityEngine;

/// <summary>
/// Sits on a weapon. m_Player is the player's event handler (under the root of the hierarchy),
/// m_Weapon the weapon on this object. While its weapon is wielded the player's Reload activity
/// calls OnStart_Reload and OnStop_Reload by name (see vp_PlayerEventHandler). The base methods do
/// nothing: UFPS plays the reload sound there, and here there is no sound; the clip is refilled by
/// the player's event handler as the reload stops, before these methods run.
/// </summary>
public class vp_WeaponReloader : MonoBehaviour
{
	protected vp_PlayerEventHandler m_Player;
	protected vp_Weapon m_Weapon;

	protected virtual void Awake()
	{
		m_Player = transform.root.GetComponentInChildren<vp_PlayerEventHandler>();
	}

	protected virtual void Start()
	{
		if (m_Player == null)
			m_Player = transform.root.GetComponentInChildren<vp_PlayerEventHandler>();
		m_Weapon = GetComponent<vp_Weapon>();
	}

	protected virtual void OnStart_Reload()
	{
	}

	protected virtual void OnStop_Reload()
	{
	}
}
