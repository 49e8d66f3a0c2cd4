// Stand-in for the UFPS first-person framework (vp_*): vp_WeaponHandler, base of the game's vp_FPWeaponHandler; not the real library.
using UnityEngine;

/// <summary>
/// Sits on the player. m_Player is the player's event handler, found in Awake on this object or
/// else under the root of the hierarchy. The player's events call the subclass's OnAttempt_ methods
/// by name (see vp_PlayerEventHandler).
/// </summary>
public class vp_WeaponHandler : MonoBehaviour
{
	public bool ReloadAutomatically = true;

	protected vp_PlayerEventHandler m_Player;

	protected virtual void Awake()
	{
		m_Player = GetComponent<vp_PlayerEventHandler>();
		if (m_Player == null)
			m_Player = transform.root.GetComponentInChildren<vp_PlayerEventHandler>();
	}
}
