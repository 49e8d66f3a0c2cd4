/*
 * Runs a choppable tree's life cycle: hits lower its health and bend a falling copy of the model,
 * the last hit tips that copy over, and then the tree leaves a pickup and later moves to a new
 * spot. On the first hit Damage_ swaps the tree for the falling copy, and on the last hit it sets
 * deathState. Update then rotates the copy for deathDelay seconds and calls Death, which refreshes
 * the pathfinding graph, spawns the pickup and sets respawnState. SetObstaclePlacer must be called
 * before a tree dies, because Death and Respawn both use the placer.
 */
using UnityEngine;
using Pathfinding;

public class Tree : MonoBehaviour
{
	public AudioClip hitSound;
	public AudioClip deathSound;

	public GameObject fallingTreeObject;
	public GameObject deathSpawnObject;

	private AudioSource audioSource;

	private Vector3 fallingVector = Vector3.zero;
	private Vector3 deathPosition = Vector3.zero;
	private Quaternion deathRotation = Quaternion.Euler(Vector3.zero);

	public float maxHealth = 100.0f;
	public float currentHealth = 100.0f;

	private bool deathState = false;
	private bool respawnState = false;

	public float deathDelay = 0.5f;
	public float respawnDelay = 3600.0f;
	private float deathDelta = 0;
	private float respawnDelta = 0;

	public int deathSpawnObjectUnits = 10;

	private GameObject fallingTreeInstance;
	private GameObject deathSpawnInstance;

	private RaycastHit hit;

	private GameObject player;

	private ObstaclePlacer obstaclePlacer;

	private Mesh mesh0;
	private Mesh mesh1;
	private Vector3[] vertices0;
	private Vector3[] vertices1;

	void Start()
	{
		// Hit sounds play through the player camera's AudioSource, so the scene needs objects at
		// these exact names.
		audioSource = GameObject.Find("AdvancedPlayer/FPSCamera").GetComponent<AudioSource>();
		player = GameObject.Find("AdvancedPlayer");
	}

	void Update()
	{
		if(deathState)
		{
			deathDelta += Time.deltaTime;

			if(deathDelta >= deathDelay)
			{
				deathState = false;
				respawnState = true;

				deathDelta = 0;
				respawnDelta = 0;

				Death();
			}
			else
			{
				if(fallingTreeInstance)
				{
					// The angle grows linearly to 90 degrees at deathDelay. With the default 0.5
					// s, at 0.25 s it is 45 degrees about the axis found at death, applied on top
					// of the tree's rotation.
					fallingTreeInstance.transform.GetChild(0).transform.rotation = Quaternion.AngleAxis(-deathDelta * (90.0f / deathDelay), fallingVector) * deathRotation;
				}
			}
		}

		// A destroyed pickup compares as false, so the respawn countdown starts only once the
		// pickup is gone, or right away if none was spawned.
		if(!deathSpawnInstance && respawnState)
		{
			respawnDelta += Time.deltaTime;

			if(respawnDelta >= respawnDelay)
			{
				respawnState = false;

				respawnDelta = 0;

				Respawn();
			}
		}
	}

	/// <summary>
	/// Each tool handler ignores its damage argument and applies a fixed amount. A rock lands on
	/// about half its uses, for 5 each time.
	/// </summary>
	private void DamageRock(float damage)
	{
		// Rock Use Percentages
		if(Random.Range(0.0f, 1.0f) < 0.5f)
			Damage_(5);
	}

	private void DamageStoneHatchet(float damage)
	{
		// Stone Hatchet Use
		Damage_(10);
	}

	private void DamageIronHatchet(float damage)
	{
		// Iron Hatchet Use
		Damage_(20);
	}

	private void DamageBloodyFireAxe(float damage)
	{
		// Bloody Fire Axe Use
		Damage_(30);
	}

	private void DamageBloodyMachete(float damage)
	{
		// Bloody Machete Use
		Damage_(20);
	}

	private void Damage_(float damage)
	{
		// Once health reaches zero, later hits do nothing until Respawn restores it.
		if(currentHealth <= 0.0f) return;

		// Min against maxHealth keeps a negative damage from healing past full. A tree at 100 hit
		// for 10 is left at 90.
		currentHealth = Mathf.Min(currentHealth - damage, maxHealth);

		// Play Impact
		if(audioSource != null)
		{
			audioSource.pitch = Time.timeScale;

			if(currentHealth <= 0.0f)
				audioSource.PlayOneShot(deathSound);
			else
				audioSource.PlayOneShot(hitSound);
		}

		// Instantiate A Falling Tree
		if(fallingTreeInstance == null)
		{
			// The first hit swaps in the falling copy: it takes the tree's pose, scale and
			// material, the tree's own renderers are hidden, and the copy's original vertices are
			// cached for bending.
			fallingTreeInstance = Instantiate(fallingTreeObject, transform.position, transform.rotation) as GameObject;
			fallingTreeInstance.transform.localScale = transform.localScale;

			fallingTreeInstance.transform.GetChild(0).renderer.material = gameObject.renderer.material;
			fallingTreeInstance.transform.GetChild(1).renderer.material = gameObject.renderer.material;

			gameObject.renderer.enabled = false;
			gameObject.transform.GetChild(0).renderer.enabled = false;

			mesh0 = fallingTreeInstance.transform.GetChild(0).GetComponent<MeshFilter>().mesh;
			mesh1 = fallingTreeInstance.transform.GetChild(1).GetComponent<MeshFilter>().mesh;
			vertices0 = mesh0.vertices;
			vertices1 = mesh1.vertices;
		}
		else
		{
			// Each later hit starts again from the cached original vertices, so the offset does
			// not build up: it is 0.001 × (100 − health), which is 0.03 at 70 health. Vertices
			// whose y is within 0.00001 of a listed value move up on child 0 and down on child 1.
			Vector3[] bentVertices0 = mesh0.vertices;
			Vector3[] bentVertices1 = mesh1.vertices;

			for(int i = 0; i < vertices0.Length; i++)
			{
				if(Mathf.Abs(vertices0[i].y - 0.44418f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.44045f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.40982f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.40966f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.40209f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.38950f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.36447f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.36040f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.38323f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.38049f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.35799f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.35787f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.35231f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.34306f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.32467f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.32168f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.38587f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.38313f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.36063f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.36051f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.35495f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.34570f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.32731f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.32432f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.43738f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.43365f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.40302f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.40286f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.39530f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.38270f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.35767f) < 0.00001f
				   || Mathf.Abs(vertices0[i].y - 0.35360f) < 0.00001f
				   )
				{
					bentVertices0[i] = new Vector3(vertices0[i].x, vertices0[i].y + (0.001f * (100.0f - currentHealth)), vertices0[i].z);
				}
			}

			for(int i = 0; i < vertices1.Length; i++)
			{
				if(Mathf.Abs(vertices1[i].y - 0.44418f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.44045f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.40982f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.40966f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.40209f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.38950f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.36447f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.36040f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.38323f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.38049f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.35799f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.35787f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.35231f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.34306f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.32467f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.32168f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.38587f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.38313f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.36063f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.36051f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.35495f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.34570f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.32731f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.32432f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.43738f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.43365f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.40302f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.40286f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.39530f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.38270f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.35767f) < 0.00001f
				   || Mathf.Abs(vertices1[i].y - 0.35360f) < 0.00001f)
				{
					bentVertices1[i] = new Vector3(vertices1[i].x, vertices1[i].y - (0.001f * (100.0f - currentHealth)), vertices1[i].z);
				}
			}

			mesh0.vertices = bentVertices0;
			mesh1.vertices = bentVertices1;
		}

		// Death
		if(currentHealth <= 0.0f)
		{
			// The fall itself is finished by Update. Its axis is perpendicular to both up and the
			// player-to-tree line. Turning the collider off stops the falling tree from blocking.
			deathState = true;

			deathPosition = transform.position;
			deathRotation = transform.rotation;

			fallingVector = Vector3.Cross(transform.position - player.transform.position, Vector3.up);

			gameObject.collider.enabled = false;
		}
	}

	private void Death()
	{
		if(fallingTreeInstance)
			Destroy(fallingTreeInstance);

		transform.position = deathPosition;
		transform.rotation = deathRotation;

		// The graph update runs after the position is restored so the cleared bounds match where
		// the tree stood. The collider, off since the killing hit, is on for it: a disabled
		// collider reports empty bounds.
		gameObject.collider.enabled = true;
		UpdateAStarGraph(gameObject);
		gameObject.collider.enabled = false;

		if(deathSpawnObject)
		{
			deathSpawnInstance = Instantiate(deathSpawnObject, transform.position, Quaternion.Euler(Vector3.zero)) as GameObject;
			// The pickup size scales with tree height: a y scale of 1.5 gives RoundToInt(9.0) = 9
			// units.
			deathSpawnInstance.GetComponent<ValmerexPickup>().SetPickupUnits(Mathf.RoundToInt(transform.localScale.y * 6.0f));
		}

		obstaclePlacer.SaveTrees();
	}

	private void Respawn()
	{
		// Health, visibility and the collider are restored before the tree is moved.
		currentHealth = maxHealth;

		gameObject.renderer.enabled = true;
		gameObject.transform.GetChild(0).renderer.enabled = true;
		gameObject.collider.enabled = true;

		// Check To See If Something Already Is At The Wanted Spot
		float distance = 4.0f;

		// Random.Range with ints excludes 16, so each axis offset is a multiple of 4 from −60 to
		// 60 around the placer's bounds centre, cast from 100 units above it.
		Vector3 position = obstaclePlacer.transform.renderer.bounds.center + new Vector3((Random.Range(-15, 16) * distance), 100.0f, (Random.Range(-15, 16) * distance));

		LayerMask mask = (1 << LayerMask.NameToLayer("Obstacle") | 1 << LayerMask.NameToLayer("Road"));
		
		int attempts = 0;

		// A 10-unit sphere swept 250 units down must miss the Obstacle and Road layers. After 667
		// failed retries the loop gives up and keeps the last spot, which may be occupied.
		while(Physics.SphereCast(position, 10.0f, Vector3.down, out hit, 250.0f, mask))
		{
			position = obstaclePlacer.transform.renderer.bounds.center + new Vector3((Random.Range(-15, 16) * distance), 100.0f, (Random.Range(-15, 16) * distance));

			attempts++;

			if(attempts > 666)
			{
				print("Tree");
				attempts = 0;
				break;
			}
		}

		// Respawn
		position.y = 40.0f;

		// The height is reset to 40 and the ray starts 1 unit above that. With no Terrain hit
		// within 100 units, the tree stays at y 41.
		Vector3 respawnPosition = new Vector3(position.x, position.y + 1.0f, position.z);

		transform.position = respawnPosition;

		if(Physics.Raycast(respawnPosition, Vector3.down, out hit, 100.0f, 1 << LayerMask.NameToLayer("Terrain")))
			transform.position = hit.point;
		
		// Only the new spot is updated here, because the old spot was updated in Death.
		UpdateAStarGraph(gameObject);

		obstaclePlacer.SaveTrees();
	}

	public float GetCurrentHealth()
	{
		// Reports only 0 (down) or 100, so a partly damaged tree is saved as full health.
		return (currentHealth <= 0 ? 0.0f : 100.0f);
	}

	public void SetCurrentHealth(float currentHealth)
	{
		this.currentHealth = currentHealth;
	}

	public bool GetRespawnState()
	{
		return respawnState;
	}

	/// <summary>
	/// Restores a saved respawn state. True hides the tree and its child and disables the collider;
	/// false shows them again. The timers are left untouched.
	/// </summary>
	public void SetRespawnState(bool respawnState)
	{
		this.respawnState = respawnState;

		if(respawnState == true)
		{
			gameObject.renderer.enabled = false;
			gameObject.transform.GetChild(0).renderer.enabled = false;
			gameObject.collider.enabled = false;
		}
		else
		{
			gameObject.renderer.enabled = true;
			gameObject.transform.GetChild(0).renderer.enabled = true;
			gameObject.collider.enabled = true;
		}
	}

	public float GetRespawnDelta()
	{
		return respawnDelta;
	}

	public void SetRespawnDelta(float respawnDelta)
	{
		this.respawnDelta = respawnDelta;
	}

	public void SetObstaclePlacer(ObstaclePlacer obstaclePlacer)
	{
		this.obstaclePlacer = obstaclePlacer;
	}

	private void UpdateAStarGraph(GameObject go)
	{
		// Only objects on the Obstacle layer that have a collider update the graph, and the update
		// covers the collider's world bounds.
		if(go.layer == LayerMask.NameToLayer("Obstacle") && go.collider)
			AstarPath.active.UpdateGraphs(go.collider.bounds);
	}
}
