/*
 * Places a collectable on the ground and hands its contents to the player's inventory on contact.
 * At start it can snap onto a Terrain, Road or Obstacle surface below it, and each frame it counts
 * toward self-destruction. When a collider tagged Player enters its trigger, the emptiness of
 * pickupName and nullness of pickupsName pick the mode: the whole object goes to PickupItem, each
 * listed entry goes to PickupItem2, or both. With an empty pickupName and null pickupsName nothing
 * is handed over.
 */
using UnityEngine;

[RequireComponent (typeof(SphereCollider))]
public class ValmerexPickup : MonoBehaviour {
	public string pickupName = string.Empty;
	public int pickupUnits = 1;
	public string[] pickupsName;
	public int[] pickupsUnits;
	/// <summary>
	/// A value of 0 turns self-destruction off in Update; otherwise the object is destroyed once
	/// the accumulated frame time exceeds it.
	/// </summary>
	public float autoDestroyTime = 60; // in seconds = 1'
	
	public bool snapToSurfaces = true;
	
	private RaycastHit hit;
	
	private float autoDestroyTimeDelta;
	
	void Start() {
		if (snapToSurfaces) {
			Vector3 raypos = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z);
			transform.position = raypos;	
			if (Physics.Raycast (raypos, Vector3.down, out hit, 100, (1 << LayerMask.NameToLayer ("Terrain")) | (1 << LayerMask.NameToLayer ("Road")) | (1 << LayerMask.NameToLayer ("Obstacle")))) {
				// The offset pivot-minus-bounds-bottom rests the mesh's lowest point on the hit:
				// pivot at 2 with bounds bottom at 1.5 puts the pivot 0.5 above the surface.
				transform.position = new Vector3(hit.point.x, hit.point.y + (transform.position.y - renderer.bounds.min.y), hit.point.z);
				// Tilts the existing rotation so the object's up axis follows the surface normal.
				transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal)*transform.rotation;
			} else {
				// No surface below: the pickup stays where it was placed.
				transform.position = new Vector3(raypos.x, raypos.y - 1, raypos.z);
			}
		}
	}
	
	void Update() {
		if (autoDestroyTime != 0) {
			autoDestroyTimeDelta += Time.deltaTime;
			if (autoDestroyTimeDelta > autoDestroyTime) {
				Destroy(gameObject);
			}	
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.tag == "Player") {
			ValmerexInventory valmerexInventory = other.GetComponent<ValmerexInventory>();
			if (pickupName != string.Empty && pickupsName == null) {
				valmerexInventory.PickupItem(gameObject);
			}
			if (pickupName == string.Empty && pickupsName != null) {
				// pickupsName and pickupsUnits are read by the same index, so pickupsUnits needs
				// at least as many entries; zero-length names are skipped.
				for (int i = 0; i < pickupsName.Length; ++i) {
					if (pickupsName[i].Length > 0)
					valmerexInventory.PickupItem2(pickupsName[i], pickupsUnits[i]);
				}
				// In list-only mode this component destroys the pickup itself after every entry is
				// handed over.
				Destroy(gameObject);
			}
			if (pickupName != string.Empty && pickupsName != null) {
				for (int i = 0; i < pickupsName.Length; ++i) {
					if (pickupsName[i].Length > 0)
					valmerexInventory.PickupItem2(pickupsName[i], pickupsUnits[i]);
				}
				valmerexInventory.PickupItem(gameObject);
			}
		}
	}
	
	public void SetPickupUnits(int pickupUnits) {
		this.pickupUnits = pickupUnits;		
	}
}
