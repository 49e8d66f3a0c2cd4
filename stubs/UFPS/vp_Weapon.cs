// Stand-in for the UFPS first-person framework (vp_*): vp_Weapon and vp_FPWeapon; not the real library, a weapon is an object under the player's camera.
using UnityEngine;

/// <summary>
/// A weapon the player can wield: a child of the player's vp_FPCamera. Its object's name is the
/// weapon's name (CurrentWeaponName); it is active while wielded.
/// </summary>
public class vp_Weapon : MonoBehaviour
{
}

/// <summary>A first-person weapon: WeaponModel is the object that holds its animations.</summary>
public class vp_FPWeapon : vp_Weapon
{
	public GameObject WeaponModel;
}
