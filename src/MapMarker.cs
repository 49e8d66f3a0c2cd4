/*
 * Keeps a minimap marker's scale fixed regardless of its parent's x scale and turns it with the
 * player's yaw every frame.
 */
using UnityEngine;

public class MapMarker : MonoBehaviour {

	Transform playerTransform;
	public float multiplier = 1.0f;

	void Start () {
		// An object named "AdvancedPlayer" must exist when Start runs.
		playerTransform = GameObject.Find("AdvancedPlayer").transform;
		transform.localScale = new Vector3(15.0f, 15.0f, 15.0f) / transform.parent.localScale.x * multiplier;
	}

	void Update () {
		transform.rotation = Quaternion.Euler(0, playerTransform.rotation.eulerAngles.y, 0);
	}

}
