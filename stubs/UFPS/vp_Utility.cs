// Stand-in for the UFPS first-person framework (vp_*): vp_Utility; not the real library, object activation helpers.
using UnityEngine;

public static class vp_Utility
{
	/// <summary>Activates or deactivates the object (SetActive).</summary>
	public static void Activate(GameObject obj, bool activate)
	{
		obj.SetActive(activate);
	}

	/// <summary>Whether the object itself is set active (activeSelf).</summary>
	public static bool IsActive(GameObject obj)
	{
		return obj.activeSelf;
	}
}
