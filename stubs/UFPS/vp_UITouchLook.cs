// Stand-in for the UFPS first-person framework (vp_*): vp_UITouchLook, the on-screen look pad; not the real library, it keeps its settings.
using UnityEngine;

/// <summary>The on-screen look pad: how fast the camera levels itself and how fast it turns.</summary>
public class vp_UITouchLook : MonoBehaviour
{
	public float AutoPitchSpeed = 2.75f;
	public Vector2 RotationSensitivity = new Vector2(2.8f, 1.4f);
}
