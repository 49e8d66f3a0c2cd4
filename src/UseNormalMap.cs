/*
 * Swaps this object's renderer material for normalMapMaterial at start when the saved preference
 * UseMaterialsWithNormalMap equals 1.
 */
using UnityEngine;

public class UseNormalMap : MonoBehaviour {
	public Material normalMapMaterial;
	
	void Start () {
		if (PlayerPrefs.GetInt("UseMaterialsWithNormalMap") == 1) {
			gameObject.renderer.material = normalMapMaterial;
		}
	}

	void Update () {
	}
}
