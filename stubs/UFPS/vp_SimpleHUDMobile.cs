// Stand-in for the UFPS first-person framework (vp_*): vp_SimpleHUDMobile; not the real library, it shows the HUD messages as lines of output.
using UnityEngine;

/// <summary>
/// The on-screen message line. While enabled it listens to the global event "HUDText" and prints
/// "HUD: &lt;text&gt;".
/// </summary>
public class vp_SimpleHUDMobile : MonoBehaviour
{
	protected virtual void OnEnable()
	{
		vp_GlobalEvent<string>.Register("HUDText", OnHUDText);
	}

	protected virtual void OnDisable()
	{
		vp_GlobalEvent<string>.Unregister("HUDText", OnHUDText);
	}

	void OnHUDText(string text)
	{
		// A HUD that is gone without having been disabled (the world emptied at once) stops listening.
		if (this == null) {
			vp_GlobalEvent<string>.Unregister("HUDText", OnHUDText);
			return;
		}
		Debug.Log("HUD: " + text);
	}
}
