/*
 * Clears the MenuMusic key, then loads the scene at build index 4 asynchronously, yielding until
 * it finishes.
 */
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour {
	
	public GameObject loadingbar;

	private AsyncOperation async;
	private float progress;
	private float previousProgress;

	IEnumerator Start() {
		PlayerPrefs.DeleteKey("MenuMusic");

		async = Application.LoadLevelAsync(4);
		yield return async;
	}
	
	void Update() {
	}
}
