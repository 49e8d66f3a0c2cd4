/*
 * Turns this camera into a square minimap in the top-right corner, enabled only when the "ShowMap"
 * pref is 1. Every frame it tracks the player from above.
 */
using UnityEngine;

public class MapCamera : MonoBehaviour {

	public Transform playerTransform;

	Camera cam;
	float mapSize;

	public void Start () {
		if (PlayerPrefs.GetInt("ShowMap") == 1) {
			cam = GetComponent<Camera>();
			// For a 1920×1080 screen, mapSize ≈ 332.3 and the margin ≈ 11.1, giving a rect at
			// about x 1576.6, y 736.6.
			mapSize = Screen.height / 3.25f;
			cam.pixelRect = new Rect(Screen.width - mapSize - mapSize / 30, Screen.height - mapSize - mapSize / 30, mapSize, mapSize);
			cam.enabled = true;
		} else {
			cam = GetComponent<Camera>();
			mapSize = Screen.height / 3.25f;
			cam.pixelRect = new Rect(Screen.width - mapSize - mapSize / 30, Screen.height - mapSize - mapSize / 30, mapSize, mapSize);
			cam.enabled = false;
		}
	}

	void Update () {
		transform.position = new Vector3(playerTransform.position.x, transform.position.y, playerTransform.position.z);
		// The 90° pitch looks straight down, and the player's yaw rotates the map along with the
		// player.
		transform.rotation = Quaternion.Euler(90, playerTransform.rotation.eulerAngles.y, 0);
	}

} 
