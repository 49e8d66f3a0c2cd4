// Stand-in for the UFPS first-person framework (vp_*): vp_UITouchController, the on-screen movement control; not the real library, it keeps its kind.
using UnityEngine;

/// <summary>The on-screen movement control; ControllerType is the kind the settings chose.</summary>
public class vp_UITouchController : MonoBehaviour
{
	public enum vp_TouchControllerType
	{
		DynamicJoystick,
		StaticJoystick,
		TouchPad
	}

	public vp_TouchControllerType ControllerType = vp_TouchControllerType.DynamicJoystick;
}
