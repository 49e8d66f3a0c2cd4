/*
 * Swaps this object's renderer material for detailMapMaterial at start when the saved preference
 * UseMaterialsWithDetailMap equals 1.
 */
using UnityEngine;

public class UseDetailMap : MonoBehaviour {
	public Material detailMapMaterial;
	
	void Start () {
		if (PlayerPrefs.GetInt("UseMaterialsWithDetailMap") == 1) {
			gameObject.renderer.material = detailMapMaterial;
		}
	}

	void Update () {
	}
}
