/*
 * Drops an object onto whatever surface lies below it at Start, resting its rendered bottom on the
 * hit point, optionally turning it by a random multiple of 90° and tilting it to the surface
 * normal.
 */
using UnityEngine;

public class SnapToTerrain : MonoBehaviour {
	
	private RaycastHit hit;
	public bool randomRotation = true;
	public bool useNormals = true;
	
	void Start () {
		Vector3 raypos = new Vector3 (transform.position.x, transform.position.y + 1.0f, transform.position.z);
		transform.position = raypos;
		if (Physics.Raycast(raypos, Vector3.down, out hit, 100.0f)) {
			// Adds the gap between the pivot and the lowest point of the child renderer's bounds,
			// so the mesh sits on the surface instead of its pivot.
			transform.position = new Vector3(hit.point.x, hit.point.y + (transform.position.y - transform.GetComponentInChildren<Renderer>().bounds.min.y),  hit.point.z);
			if (randomRotation) {
				transform.rotation = Quaternion.Euler(0.0f, Random.Range(0, 4)*90.0f, 0.0f);
			}
			if (useNormals) {
				// Applied after the random yaw so the tilt acts on the already turned object.
				transform.rotation = Quaternion.FromToRotation (Vector3.up, hit.normal) * transform.rotation;
			}
		} else {
			// No surface below: the object stays where it was placed.
			transform.position = new Vector3(raypos.x, raypos.y - 1.0f, raypos.z);
		}
	}
	
	void Update () {
		
	}
}
