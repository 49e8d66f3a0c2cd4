using UnityEngine;

public class PlayerMarker : MonoBehaviour {
	
	public Transform playerTransform;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Follows the player on X and Z; the marker keeps its own height.
		transform.position = new Vector3 (playerTransform.position.x, transform.position.y, playerTransform.position.z);
	}
}
