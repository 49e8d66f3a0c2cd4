// Stand-in for the UFPS first-person framework (vp_*): vp_TimeUtility; not the real library, pausing through the time scale.
using UnityEngine;

public static class vp_TimeUtility
{
	/// <summary>Paused: the time scale is 0. Setting true sets it to 0, false back to 1.</summary>
	public static bool Paused
	{
		get { return Time.timeScale == 0f; }
		set { Time.timeScale = value ? 0f : 1f; }
	}
}
