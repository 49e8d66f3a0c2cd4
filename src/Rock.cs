/*
 * Rock that snaps onto the terrain, loses health when struck and slowly regains it, and gives the
 * player Stone, Iron Ore or Sulfur Ore on each counted hit. Start finds the camera's AudioSource
 * and the player's ValmerexInventory by scene path, and Damage_ relies on both, so hits should
 * come after Start has run.
 */
using UnityEngine;

public class Rock : MonoBehaviour {

	public float maxHealth = 100.0f;
	public float currentHealth = 100.0f;
	public AudioClip hitSound;
	public AudioClip deathSound;

	public float respawnDelay = 36.0f;

	private AudioSource audioSource;
	private float respawnDelta;
	private RaycastHit hit;
	private ValmerexInventory valmerexInventory;
	private float rnd;

	private ObstaclePlacer obstaclePlacer;

	// Use this for initialization
	void Start () {
		audioSource = GameObject.Find ("AdvancedPlayer/FPSCamera").GetComponent<AudioSource>();
		Vector3 raypos = new Vector3 (transform.position.x, transform.position.y + 1.0f, transform.position.z);
		// Casts down from one unit above the rock, up to 100 units, hitting only the "Terrain"
		// layer; on a miss the rock stays where it is.
		if (Physics.Raycast(raypos, Vector3.down, out hit, 100.0f, 1 << LayerMask.NameToLayer("Terrain"))) {
			transform.position = new Vector3(hit.point.x, hit.point.y,  hit.point.z);
		}

		valmerexInventory = GameObject.Find ("AdvancedPlayer").GetComponent<ValmerexInventory> ();
	}
	
	// Update is called once per frame
	void Update () {
		// Regains one point every respawnDelay seconds while below 100; with the default 36 s, a
		// rock at 90 is back to 100 after 360 s.
		if (currentHealth < 100.0f) {
			respawnDelta += Time.deltaTime;
			if (respawnDelta >= respawnDelay) {
				respawnDelta = 0;
				currentHealth++;
			}
		}
	}

	void DamageRock (float damage) {
		
		// The damage argument is ignored: a random 0–1 roll is passed, so about half the hits do
		// nothing and the rest count as 1.
		Damage_(Random.Range(0.0f, 1.0f));
		
	}
	
	void DamageStonePickaxe (float damage) {
		
		Damage_(2.0f);
		
	}
	
	void DamageIronPickaxe (float damage) {
		
		Damage_(4.0f);
		
	}

	void Damage_ (float damage) {

		if (currentHealth <= 0.0f) {
			return;
		}

		// Hits under 0.5 are ignored, and hits from 0.5 to under 1.5 count as 1, so the pickaxes'
		// 2 and 4 pass through unchanged.
		if (damage < 0.5f) {
			return;
		}
		if (damage < 1.5f) {
			damage = 1.0f;
		}

		currentHealth = Mathf.Min (currentHealth - damage, maxHealth);

		if (audioSource != null) {
			audioSource.pitch = Time.timeScale;
			if (currentHealth <= 0.0f) {
				audioSource.PlayOneShot (deathSound);
			} else {
				audioSource.PlayOneShot (hitSound);
			}
		}

		rnd = Random.Range (0.0f, 1.0f);
		// A hit of 1 always gives Stone; otherwise the roll gives Stone up to 0.5, Iron Ore below
		// 0.75, and Sulfur Ore above that, in the rounded damage amount (4 for an iron pickaxe).
		if (rnd <= 0.5f ||  damage == 1.0f)					{
			valmerexInventory.PickupItem2("Stone", Mathf.RoundToInt(damage));
		} else if (rnd < 0.75f) {
			valmerexInventory.PickupItem2("Iron Ore", Mathf.RoundToInt(damage));
		} else {
			valmerexInventory.PickupItem2("Sulfur Ore", Mathf.RoundToInt(damage));
		}
	}

	public float GetCurrentHealth () {
		return currentHealth;
	}
	
	public void SetCurrentHealth (float currentHealth) {
		this.currentHealth = currentHealth;
	}

	public float GetRespawnDelta () {
		return respawnDelta;
	}
	
	public void SetRespawnDelta (float respawnDelta) {
		this.respawnDelta = respawnDelta;
	}

	public void SetObstaclePlacer (ObstaclePlacer obstaclePlacer) {
		this.obstaclePlacer = obstaclePlacer;
	}
}
