using UnityEngine;

/// <summary>
/// Only the Android flag is read; the object is hidden at start whenever it is set, on any
/// platform.
/// </summary>
public class HideIn : MonoBehaviour {

	public bool Standalone = false;
	public bool Android = false;
	public bool iOS = true;
	public bool WP8 = true;

	// Use this for initialization
	void Start () {
		if (Android) gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	}
}
