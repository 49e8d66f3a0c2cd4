// Stand-in for the UFPS first-person framework (vp_*): vp_FPCamera; not the real library, it marks the player's camera object, under which the weapons hang.
using UnityEngine;

/// <summary>The player's first-person camera. Nothing is drawn; disabling it is only recorded (enabled).</summary>
public class vp_FPCamera : MonoBehaviour
{
}
