using UnityEngine;

public class MapCamera : MonoBehaviour {

	public Transform playerTransform;

	Camera cam;
	float sh;

	public void Start () {
		if (PlayerPrefs.GetInt("ShowMap") == 1) {
			cam = GetComponent<Camera>();
			sh = Screen.height / 3.25f;
			cam.pixelRect = new Rect(Screen.width - sh - sh / 30, Screen.height - sh - sh / 30, sh, sh);
			cam.enabled = true;
		} else {
			cam = GetComponent<Camera>();
			sh = Screen.height / 3.25f;
			cam.pixelRect = new Rect(Screen.width - sh - sh / 30, Screen.height - sh - sh / 30, sh, sh);
			cam.enabled = false;
		}
	}

	void Update () {
		transform.position = new Vector3(playerTransform.position.x, transform.position.y, playerTransform.position.z);
		transform.rotation = Quaternion.Euler(90, playerTransform.rotation.eulerAngles.y, 0);
	}

} 
