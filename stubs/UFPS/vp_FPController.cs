// Stand-in for the UFPS first-person framework (vp_*): vp_FPController; not the real library, it has no motor of its own.
using UnityEngine;

/// <summary>
/// The player's movement. Here nothing moves the player except the host and the scripts (through
/// the transform or the Position event), so the player never has a speed of its own to lose.
/// </summary>
public class vp_FPController : MonoBehaviour
{
	/// <summary>UFPS: stops all movement at once. The stand-in keeps no momentum, so the player simply stays where it is.</summary>
	public void Stop()
	{
	}
}
