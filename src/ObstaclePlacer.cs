/*
 * Populates one map tile with scenery: an optional radiation zone, generated buildings, rocks,
 * trees, bushes and grass, and trash. Every placement is saved in PlayerPrefs under keys built
 * from the tile's GameObject name with "(Clone)" removed. Awake runs the categories in a fixed
 * order, and for each one it either rebuilds objects from the saved string or rolls new positions
 * with downward sphere casts that avoid blocked layers, then saves. Each category has a Spawn,
 * Save and Load trio sharing one format: fields joined by ';', records by '|', with the instance
 * name holding the prefab index. Player-placed buildings are stored the same way; Add and Remove
 * rewrite their save at once, and CheckPlayersBuilding tests overlaps against them.
 */
using UnityEngine;
using System.Collections.Generic;

public class  ObstaclePlacer : MonoBehaviour
{
	/// <summary>
	/// When true, SaveTrees writes nothing, so unless a key already exists the tree layout on this
	/// tile is rolled anew on every Awake.
	/// </summary>
	public bool isBorder = false;
	public bool placeRadiationArea = true;
	public bool placeTrees = true;
	public bool placeRocks = true;
	public bool placeBuildings = true;
	public bool placeBushesAndGrass = true;
	public bool placeTrash = true;

	public GameObject radiationAreaPrefab;
	/// <summary>
	/// Chance, from 0 to 1, that a tile with no saved flag gets a radiation zone; 0.05 gives about
	/// one tile in twenty.
	/// </summary>
	public float radiationAreaProbability = 0.05f;

	public GameObject[] treesPrefabs;

	public GameObject[] rocksPrefabs;
	/// <summary>
	/// Number of placement attempts; a rock whose position search fails is dropped, so fewer may
	/// appear.
	/// </summary>
	public int rocksUnits = 2;

	public GameObject[] buildingsPrefabs;
	/// <summary>
	/// Number of placement attempts; a building that finds no free spot is destroyed, so fewer may
	/// appear.
	/// </summary>
	public int buildingsUnits = 1;

	public GameObject[] bushesAndGrassPrefabs;
	public int bushesAndGrassUnits = 64;

	public GameObject[] trashPrefabs;
	/// <summary>
	/// Multiplied by four when the tile has a radiation area.
	/// </summary>
	public int trashUnits = 4;

	public GameObject grassCirclePrefab;

	/// <summary>
	/// Parallel to treesPrefabs: treesUnits[i] is the base count for treesPrefabs[i] before scaling
	/// by the ForestDensity preference.
	/// </summary>
	public int[] treesUnits;

	public Material commonSpruceMaterial;
	public Material rustSpruceMaterial;
	public Material rustBush1Material;
	public Material rustGrassMaterial;
	public Material rustGrassCircleMaterial;

	/// <summary>
	/// Shared result slot for every sphere cast and raycast in this class; each cast overwrites it.
	/// </summary>
	RaycastHit hit;
	/// <summary>
	/// Null unless a radiation zone was loaded or rolled; later steps test it to pick rust
	/// materials, tint trees and set the trash count.
	/// </summary>
	GameObject radiationArea;
	/// <summary>
	/// Each list holds the live instances of one category in placement order and is the only source
	/// its Save method serializes.
	/// </summary>
	public List<GameObject> saveTrees;
	List<GameObject> saveRocks;
	List<GameObject> saveBuildings;
	List<GameObject> savePlayersBuildings;
	List<GameObject> saveBushesAndGrass;
	List<GameObject> saveTrash;

	/// <summary>
	/// Empty containers created in Awake and parented to this tile, so each category groups under
	/// it in the hierarchy.
	/// </summary>
	GameObject treesParent;
	GameObject rocksParent;
	GameObject buildingsParent;
	GameObject bushesAndGrassParent;
	GameObject trashParent;

	/// <summary>
	/// Supplies placeablePrefabs, whose indices the player-building records store.
	/// </summary>
	ValmerexInventory valmerexInventory;

	public TreesPool treesPool;
	
	public int GetPlayersBuildingsCount()
	{
		// Valid only after Awake has created the list.
		return savePlayersBuildings.Count;
	}

	// Use this for initialization
	void Awake()
	{
		// The containers must exist before any Spawn or Load method runs, because each one parents
		// its instances to them.
		treesParent = new GameObject();
		treesParent.name = "Trees";
		treesParent.transform.position = Vector3.zero;
		treesParent.transform.parent = gameObject.transform;
		
		rocksParent = new GameObject();
		rocksParent.name = "Rocks";
		rocksParent.transform.position = Vector3.zero;
		rocksParent.transform.parent = gameObject.transform;

		buildingsParent = new GameObject();
		buildingsParent.name = "Buildings";
		buildingsParent.transform.position = Vector3.zero;
		buildingsParent.transform.parent = gameObject.transform;

		bushesAndGrassParent = new GameObject();
		bushesAndGrassParent.name = "BushesAndGrass";
		bushesAndGrassParent.transform.position = Vector3.zero;
		bushesAndGrassParent.transform.parent = gameObject.transform;

		trashParent = new GameObject();
		trashParent.name = "Trash";
		trashParent.transform.position = Vector3.zero;
		trashParent.transform.parent = gameObject.transform;

		// Lists are created before any loading, since every Load and Spawn method appends to them.
		saveTrees = new List<GameObject>();
		saveRocks = new List<GameObject>();
		saveBuildings = new List<GameObject>();
		savePlayersBuildings = new List<GameObject>();
		saveBushesAndGrass = new List<GameObject> ();
		saveTrash = new List<GameObject>();

		// Must be found before LoadPlayersBuildings runs, because that method indexes its prefab
		// array.
		valmerexInventory = GameObject.Find("AdvancedPlayer").GetComponent<ValmerexInventory>();
		
		treesPool = GameObject.Find("SERVICE/TreesPool").GetComponent<TreesPool>();

		// ПЕРВООЧЕРЕДНОЕ условие!
		// если есть постройки игрока - грузим!
		if (PlayerPrefs.HasKey(this.gameObject.name.Replace("(Clone)", string.Empty) + "_PlayersBuildings"))
		{
			LoadPlayersBuildings();
		}
		
		//вторым делом грузим излучение (всем должно существовать рседе этого будущего события :D )
		if (placeRadiationArea)
		{
			// The saved flag means the radiation roll happens only once per tile name; later
			// visits reuse the stored 1 or 0.
			if(PlayerPrefs.HasKey(this.gameObject.name.Replace("(Clone)", string.Empty) + "_RadiationArea"))
			{
				if (PlayerPrefs.GetInt(this.gameObject.name.Replace("(Clone)", string.Empty) + "_RadiationArea") == 1)
				{
					// Centered on the tile renderer's bounds.
					radiationArea = Instantiate(radiationAreaPrefab, transform.renderer.bounds.center, Quaternion.Euler(Vector3.zero)) as GameObject;
					radiationArea.transform.parent = gameObject.transform;
					radiationArea.name = "RadiationArea";
				}
			}
			else
			{
				// Radiation
				Random.seed = (int)System.DateTime.Now.Ticks;
				// With radiationAreaProbability 0.05, a roll of 0.03 places the zone and stores 1,
				// and a roll of 0.4 stores 0.
				float rnd = Random.Range(0.0f, 1.0f);
				if (rnd < radiationAreaProbability)
				{
					radiationArea = Instantiate(radiationAreaPrefab, transform.renderer.bounds.center, Quaternion.Euler(Vector3.zero)) as GameObject;
					radiationArea.transform.parent = gameObject.transform;
					radiationArea.name = "RadiationArea";
					PlayerPrefs.SetInt(this.gameObject.name.Replace("(Clone)", string.Empty) + "_RadiationArea", 1);
				}
				else
				{
					PlayerPrefs.SetInt(this.gameObject.name.Replace("(Clone)", string.Empty) + "_RadiationArea", 0);
				}
			}
		}

		// Buildings
		if (placeBuildings == true)
		{
			// Buildings go before rocks and trees so that later sphere casts against Obstacle and
			// Road can meet colliders placed earlier on those layers.
			if (PlayerPrefs.HasKey(this.gameObject.name.Replace("(Clone)", string.Empty) + "_Buildings"))
			{
				LoadBuildings();
			}
			else
			{
				// Reseeding from the clock gives each tile a different layout; the cast to int
				// keeps only the low 32 bits of the tick count.
				Random.seed = (int)System.DateTime.Now.Ticks;
				int rnd = 0;
				int lastRnd = -1;
				for (int i = 0; i < buildingsUnits; i++)
				{
					rnd = Random.Range(0, buildingsPrefabs.Length);
					// Rerolls until the index differs from the previous pick, so the same building
					// prefab never appears twice in a row unless it is the only one.
					while (rnd == lastRnd && buildingsPrefabs.Length > 1)
					{
						rnd = Random.Range(0, buildingsPrefabs.Length);
					}
					
					lastRnd = rnd;

					// rnd is passed as the index, so the instance name records which prefab to
					// reload.
					SpawnBuildings(buildingsPrefabs[rnd], rnd);
				}
				// Saved once after all attempts; if every attempt failed the list is empty and no
				// key is written, so the next Awake rolls again.
				SaveBuildings();
			}
		}

		// Rocks

		if (placeRocks == true)
		{
			if (PlayerPrefs.HasKey(this.gameObject.name.Replace("(Clone)", string.Empty) + "_Rocks"))
			{
				LoadRocks();
			}
			else
			{
				Random.seed = (int)System.DateTime.Now.Ticks;
				int rnd = 0;
				int lastRnd = -1;
				for (int i = 0; i < rocksUnits; i++)
				{
					rnd = Random.Range(0, rocksPrefabs.Length);
					// Same no-repeat reroll as for buildings.
					while (rnd == lastRnd && rocksPrefabs.Length > 1)
					{
						rnd = Random.Range(0, rocksPrefabs.Length);
					}
					
					lastRnd = rnd;

					SpawnRocks(rocksPrefabs[rnd], rnd);
				}
				// As with buildings, an empty result writes no key.
				SaveRocks();
			}
		}

		// Trees
		if (placeTrees)
		{
			// GetFloat returns 0 when ForestDensity was never set, which makes every tree count 0.
			float densityMultiplier = PlayerPrefs.GetFloat("ForestDensity");
			if (PlayerPrefs.HasKey(this.gameObject.name.Replace("(Clone)", string.Empty) + "_Trees"))
			{
				string save = PlayerPrefs.GetString(this.gameObject.name.Replace("(Clone)", string.Empty) + "_Trees");
				string[] strTrees = save.Split('|');
				
				// Expected record count: for treesUnits {10, 20} and density 1.5, RoundToInt gives
				// 15 + 30 = 45.
				int treesCount = 0;
				for (int i = 0; i < treesPrefabs.Length; i ++)
				{
					if (treesPrefabs[i] != null)
						treesCount = treesCount + Mathf.RoundToInt(treesUnits[i] * densityMultiplier);
				}

				// A saved count that no longer matches the current density discards the stored
				// layout; fresh trees are spawned and SaveTrees overwrites the key.
				if (strTrees.Length == treesCount)
					LoadTrees();
				else
				{
					Random.seed = (int)System.DateTime.Now.Ticks;
					for (int i = 0; i < treesPrefabs.Length; i++)
					{
						if (treesPrefabs[i] != null)					
							SpawnTrees(treesPrefabs[i], Mathf.RoundToInt(treesUnits[i] * densityMultiplier), i);
					}

					SaveTrees();
				}
			}
			else
			{
				Random.seed = (int)System.DateTime.Now.Ticks;
				for (int i = 0; i < treesPrefabs.Length; i ++)
				{
					if (treesPrefabs[i] != null)
						SpawnTrees(treesPrefabs[i], Mathf.RoundToInt(treesUnits[i] * densityMultiplier), i);
				}
				SaveTrees();
			}
		}

		// BushesAndGrass
		if (placeBushesAndGrass == true && PlayerPrefs.GetInt("ShowTrashBushesGrass") == 1) 
		{
			// Bushes, grass and trash exist only when the ShowTrashBushesGrass preference is 1;
			// otherwise nothing is loaded or spawned and any saved string is left untouched.
			if (PlayerPrefs.HasKey(this.gameObject.name.Replace("(Clone)", string.Empty) + "_BushesAndGrass"))
			{
				LoadBushesAndGrass();
			}
			else
			{
				Random.seed = (int)System.DateTime.Now.Ticks;
				for(int i = 0; i < bushesAndGrassUnits; i++)
				{
					int rnd = Random.Range(0, bushesAndGrassPrefabs.Length);
					// Index 0 is kept only when a second roll is at most 0.25, otherwise it is
					// rerolled among the rest; with four prefabs, index 0 comes up with chance 1/4
					// × 1/4 = 1/16.
					if (rnd == 0 && Random.Range(0.0f, 1.0f) > 0.25f) rnd = Random.Range (1, bushesAndGrassPrefabs.Length);
					SpawnBushesAndGrass(bushesAndGrassPrefabs[rnd], rnd);
				}
				SaveBushesAndGrass();
			}
		}

		// Trash
		if (placeTrash == true && PlayerPrefs.GetInt("ShowTrashBushesGrass") == 1) 
		{
			if (PlayerPrefs.HasKey(this.gameObject.name.Replace("(Clone)", string.Empty) + "_Trash"))
			{
				LoadTrash();
			}
			else
			{
				Random.seed = (int)System.DateTime.Now.Ticks;
				// Radiation tiles get four times the trash, so trashUnits 4 gives 16 attempts.
				// radiationArea is already settled here because the radiation step runs earlier in
				// Awake.
				for(int i = 0; i < (radiationArea != null ? trashUnits * 4 : trashUnits); i++)
				{
					int rnd = Random.Range(0, trashPrefabs.Length);
					SpawnTrash(trashPrefabs[rnd], rnd);
				}
				SaveTrash();
			}
		}
	}

	void Start1()
	{
			
	}
	
	// Update is called once per frame
	void Update()
	{

	}

	private void SpawnTrash(GameObject go, int index)
	{
		int attempts = 0;
		// Candidates lie on a grid around the tile center: Range(-15, 16) yields -15..15, and
		// times 4 that gives offsets -60..60 in steps of 4, 31 values per axis, starting 100 above
		// the center.
		Vector3 pos = transform.renderer.bounds.center + new Vector3(Random.Range(-15, 16) * 4, 100, Random.Range(-15, 16) * 4);
		// Trash keeps a 5-unit clearance from obstacles, roads, bushes and other trash.
		LayerMask lm = (1 << LayerMask.NameToLayer("Obstacle") | 1 << LayerMask.NameToLayer("Road") | 1 << LayerMask.NameToLayer("BushesAndGrass") | 1 << LayerMask.NameToLayer("Trash"));
		// Rerolls while the 250-unit downward sphere cast hits any blocked layer.
		while (Physics.SphereCast(pos, 5.0f, Vector3.down, out hit, 250, lm) == true)
		{
			pos = transform.renderer.bounds.center + new Vector3(Random.Range(-15, 16) * 4, 100, Random.Range(-15, 16) * 4);
			attempts++;
			// After more than 666 rerolls the loop stops and the last candidate is used even
			// though it is blocked.
			if (attempts > 666)
			{
				print("Trash");
				attempts = 0;
				break;
			}
		}
		// Height resets to an absolute 40, so the 100-unit terrain ray only finds ground between y
		// 40 and -60; with no hit nothing is spawned.
		pos.y = 40;
		if (Physics.Raycast(pos, Vector3.down, out hit, 100, (1 << LayerMask.NameToLayer ("Terrain"))))
		{
			GameObject g = Instantiate(go, hit.point, Quaternion.Euler(Vector3.zero)) as GameObject;
			g.transform.rotation = Quaternion.Euler(0.0f, Random.Range(0, 4) * 90, 0.0f);
			// A quarter-turn yaw comes first, then the tilt that lines the object's up with the
			// ground normal.
			g.transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal) * g.transform.rotation;
			g.transform.parent = trashParent.transform;
			// The name is replaced by the prefab index, which Save writes and Load uses to pick
			// the prefab.
			g.name = index.ToString();

			saveTrash.Add(g);
		}
	}

	public void SaveTrash()
	{
		// Record format: index;x;y;z;rotX;rotY;rotZ, with records joined by '|'.
		string save = string.Empty;
		
		foreach (GameObject go in saveTrash)
		{
			save += go.name + ";" + go.transform.position.x + ";" + go.transform.position.y + ";" + go.transform.position.z + ";" + go.transform.rotation.eulerAngles.x + ";" + go.transform.rotation.eulerAngles.y + ";" + go.transform.rotation.eulerAngles.z + "|";
		}
		
		if (save.Length > 0)
		{
			// Drops the trailing '|'. An empty list writes nothing, leaving any old key in place.
			save = save.Remove(save.Length - 1);
			
			PlayerPrefs.SetString(this.gameObject.name.Replace("(Clone)", string.Empty) + "_Trash", save);
		}
	}
	
	private void LoadTrash()
	{
		// Called only when the key exists; each record needs the seven fields Save writes, and its
		// index must fall inside trashPrefabs.
		string save = PlayerPrefs.GetString(this.gameObject.name.Replace("(Clone)", string.Empty) + "_Trash");
		string[] strTrash = save.Split('|');
		
		foreach (string str in strTrash)
		{
			string[] strValues = str.Split(';');
			
			GameObject g = Instantiate(trashPrefabs[int.Parse(strValues[0])], new Vector3(float.Parse(strValues[1]), float.Parse(strValues[2]), float.Parse(strValues[3])),
			                           Quaternion.Euler(Vector3.zero)) as GameObject;
			
			// The full saved rotation, including the ground tilt, is restored, and no raycast is
			// made on load.
			g.transform.rotation = Quaternion.Euler(float.Parse(strValues[4]), float.Parse(strValues[5]), float.Parse(strValues[6]));
			g.transform.parent = trashParent.transform;
			g.name = strValues[0];
			saveTrash.Add(g);
		}
	}

	private void SpawnBushesAndGrass(GameObject go, int index)
	{

		int attempts = 0;
		// Same grid, cast and blocked layers as trash.
		Vector3 pos = transform.renderer.bounds.center + new Vector3(Random.Range(-15, 16) * 4, 100, Random.Range(-15, 16) * 4);
		LayerMask lm = (1 << LayerMask.NameToLayer("Obstacle") | 1 << LayerMask.NameToLayer("Road") | 1 << LayerMask.NameToLayer("BushesAndGrass") | 1 << LayerMask.NameToLayer("Trash"));
		while (Physics.SphereCast(pos, 5.0f, Vector3.down, out hit, 250, lm) == true)
		{
			pos = transform.renderer.bounds.center + new Vector3(Random.Range(-15, 16) * 4, 100, Random.Range(-15, 16) * 4);
			attempts++;
			if (attempts > 666)
			{
				print("Bushes And Grass");
				attempts = 0;
				break;
			}
		}
		pos.y = 40;
		if (Physics.Raycast(pos, Vector3.down, out hit, 100, (1 << LayerMask.NameToLayer ("Terrain"))))
		{
			// Sunk 0.05 below the terrain hit.
			GameObject g = Instantiate(go, new Vector3(hit.point.x, hit.point.y - 0.05f, hit.point.z), Quaternion.Euler(Vector3.zero)) as GameObject;
			g.transform.rotation = Quaternion.Euler(0.0f, Random.Range(0, 4) * 90, 0.0f);
			// These checks read the instance name, which still holds the prefab name; they must
			// run before the rename to the index below.
			if (g.name.Contains ("grass"))
			{
				g.transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal) * g.transform.rotation;
			}
			g.transform.parent = bushesAndGrassParent.transform;
			// On radiation tiles, instances named grass or bush-01 get the rust materials.
			if (radiationArea != null)
			{
				if (g.name.Contains ("grass"))
				{
					g.renderer.material = rustGrassMaterial;
				}
				if (g.name.Contains ("bush-01"))
				{
					g.renderer.material = rustBush1Material;
				}
			}
			g.name = index.ToString();

			saveBushesAndGrass.Add(g);
		}
	}

	public void SaveBushesAndGrass()
	{
		string save = string.Empty;
		
		foreach (GameObject go in saveBushesAndGrass)
		{
			save += go.name + ";" + go.transform.position.x + ";" + go.transform.position.y + ";" + go.transform.position.z + ";" + go.transform.rotation.eulerAngles.x + ";" + go.transform.rotation.eulerAngles.y + ";" + go.transform.rotation.eulerAngles.z + "|";
		}
		
		// Same record format and empty-list behaviour as SaveTrash.
		if (save.Length > 0)
		{
			save = save.Remove(save.Length - 1);
			
			PlayerPrefs.SetString(this.gameObject.name.Replace("(Clone)", string.Empty) + "_BushesAndGrass", save);
		}
	}
	
	private void LoadBushesAndGrass()
	{
		string save = PlayerPrefs.GetString(this.gameObject.name.Replace("(Clone)", string.Empty) + "_BushesAndGrass");
		string[] strBushesAndGrass = save.Split('|');
		
		foreach (string str in strBushesAndGrass)
		{
			string[] strValues = str.Split(';');
			
			GameObject g = Instantiate(bushesAndGrassPrefabs[int.Parse(strValues[0])], new Vector3(float.Parse(strValues[1]), float.Parse(strValues[2]), float.Parse(strValues[3])),
			                           Quaternion.Euler(Vector3.zero)) as GameObject;
			
			g.transform.rotation = Quaternion.Euler(float.Parse(strValues[4]), float.Parse(strValues[5]), float.Parse(strValues[6]));
			g.transform.parent = bushesAndGrassParent.transform;
			g.name = strValues[0];
			// On load the material is chosen by saved index instead: index 0 gets the rust bush
			// material and every other index the rust grass material.
			if (radiationArea != null)
			{
				if (g.name.Equals ("0")) 
				{
					g.renderer.material = rustBush1Material;
				}
				else 
				{
					g.renderer.material = rustGrassMaterial;
				}
			}
			saveBushesAndGrass.Add(g);
		}
	}

	private void SpawnTrees(GameObject go, int quantity, int index)
	{
		// Read once for the whole batch.
		bool spawnBrush = PlayerPrefs.GetInt("ShowTrashBushesGrass") == 1;
		for (int i = 0; i < quantity; i++)
		{
			int attempts = 0;

			Vector3 pos = transform.renderer.bounds.center + new Vector3(Random.Range(-15, 16) * 4, 100, Random.Range(-15, 16) * 4);
			// Trees avoid only obstacles and roads, but with a wider 10-unit sphere.
			LayerMask lm = (1 << LayerMask.NameToLayer("Obstacle") | 1 << LayerMask.NameToLayer("Road"));
			while (Physics.SphereCast(pos, 10, Vector3.down, out hit, 250, lm) == true)
			{
				pos = transform.renderer.bounds.center + new Vector3(Random.Range(-15, 16) * 4, 100, Random.Range(-15, 16) * 4);
				attempts++;
				// On giving up, the blocked candidate is still used.
				if (attempts > 666)
				{
					print("Tree");
					attempts=0;
					break;
				}
			}
			pos.y = 40;
			// If the terrain ray misses, the tree stays at y 40.
			if(Physics.Raycast(pos, Vector3.down, out hit, 100, (1 << LayerMask.NameToLayer ("Terrain"))))
			{
				pos = hit.point;
			}

			GameObject g = Instantiate(go, pos, Quaternion.Euler(Vector3.zero)) as GameObject;
			g.transform.rotation = Quaternion.Euler(0.0f, Random.Range(0, 4) * 90, 0.0f);
			// The integer Range(35, 41) gives 35..40, so scale runs from 3.5 to 4.0 in steps of
			// 0.1.
			float scale = Random.Range(35, 41) / 10.0f;
			g.transform.localScale = new Vector3(scale, scale, scale);
			g.transform.parent = treesParent.transform;
			if (radiationArea != null)
			{
				// Only trees within 54 units of the tile center turn rusty, and the texture of
				// child 0 is shifted by a quarter in u.
				if (Vector3.Distance(transform.renderer.bounds.center, pos) <= 54.0f)
				{
					g.renderer.material = rustSpruceMaterial;
					g.transform.GetChild(0).renderer.material.mainTextureOffset = new Vector2(0.25f, 0.0f);
				}
			}
			g.name = index.ToString();
			g.GetComponent<Tree>().SetObstaclePlacer(this);
			saveTrees.Add(g);

			// Adds a grass circle at the tree's foot, parented with the bushes and grass.
			if (placeBushesAndGrass && spawnBrush)
			{
				if (Random.Range(0, 3) >= -1)
				{
					pos = g.transform.position;
					pos.y = 40;
					// The ray starts at y 40 and reaches 150 down.
					if (Physics.Raycast(pos, Vector3.down, out hit, 150, 1 << LayerMask.NameToLayer ("Terrain")))
					{
						g = Instantiate(grassCirclePrefab, hit.point, Quaternion.Euler(Vector3.zero)) as GameObject;
						g.transform.parent = bushesAndGrassParent.transform;
					}
					
					if (radiationArea != null)
					{
						if (Vector3.Distance(transform.renderer.bounds.center, pos) <= 54.0f)
						{
							Renderer[] grassRenderers = g.GetComponentsInChildren<Renderer>();
							foreach (Renderer grassRenderer in grassRenderers)
								grassRenderer.material = rustGrassCircleMaterial;
						}
					}
				}
			}
		}
	}

	public void SaveTrees()
	{
		// Border tiles never persist trees.
		if (isBorder == false)
		{
			string save = string.Empty;
			
			foreach (GameObject go in saveTrees)
			{
				// Record format: index;x;y;z;rotY;scale;health;respawnState as 1 or
				// 0;respawnDelta, the nine fields LoadTrees reads back.
				save += go.name + ";" + 
					go.transform.position.x + ";" + 
						go.transform.position.y + ";" + 
						go.transform.position.z + ";" + 
						go.transform.rotation.eulerAngles.y + ";" + 
						go.transform.localScale.y + ";" +
						go.GetComponent<Tree>().GetCurrentHealth() + ";" +
						(go.GetComponent<Tree>().GetRespawnState() == true ? "1" : "0") + ";" +
						go.GetComponent<Tree>().GetRespawnDelta() + "|";
			}
			
			if (save.Length > 0)
			{
				save = save.Remove(save.Length - 1);
				
				PlayerPrefs.SetString(this.gameObject.name.Replace("(Clone)", string.Empty) + "_Trees", save);
			}
			else
			{
				// An empty list removes the key, so the next Awake spawns trees anew.
				PlayerPrefs.DeleteKey(this.gameObject.name.Replace("(Clone)", string.Empty) + "_Trees");
			}
		}
	}

	private void LoadTrees()
	{
		bool spawnBrush = PlayerPrefs.GetInt("ShowTrashBushesGrass") == 1;

		string save = PlayerPrefs.GetString(this.gameObject.name.Replace("(Clone)", string.Empty) + "_Trees");
		string[] strTrees = save.Split('|');
		
		foreach (string str in strTrees)
		{
			string[] strValues = str.Split(';');

			// Trees are restored at the exact saved position, with no terrain raycast.
			GameObject g = Instantiate(treesPrefabs[int.Parse(strValues[0])], new Vector3(float.Parse(strValues[1]), float.Parse(strValues[2]), float.Parse(strValues[3])),
			                           Quaternion.Euler(Vector3.zero)) as GameObject;
			
			g.transform.rotation = Quaternion.Euler(0.0f, float.Parse(strValues[4]), 0.0f);
			float scale = float.Parse(strValues[5]);
			g.transform.localScale = new Vector3(scale, scale, scale);
			g.transform.parent = treesParent.transform;
			g.name = strValues[0];

			// Fields 6 to 8 are pushed back into the Tree component so its state survives reloads.
			g.GetComponent<Tree>().SetCurrentHealth(float.Parse(strValues[6]));
			g.GetComponent<Tree>().SetRespawnState(strValues[7].Equals("1"));
			g.GetComponent<Tree>().SetRespawnDelta(float.Parse(strValues[8]));
			g.GetComponent<Tree>().SetObstaclePlacer(this);

			if (radiationArea != null)
			{
				if (Vector3.Distance(transform.renderer.bounds.center, g.transform.position) <= 54.0f)
				{
					g.renderer.material = rustSpruceMaterial;
					g.transform.GetChild(0).renderer.material.mainTextureOffset = new Vector2(0.25f, 0.0f);
				}
			}

			saveTrees.Add(g);

			// Grass circles are not saved; they are rebuilt here, but only for trees whose saved
			// respawn state is 0.
			if (placeBushesAndGrass && spawnBrush 			&& 
			    strValues[7].Equals("0") == true	&& 
			    Random.Range(0,3) >= -1
			    )
			{
				Vector3 pos = g.transform.position;
				pos.y = 40;
				if (Physics.Raycast(pos, Vector3.down, out hit, 150, 1 << LayerMask.NameToLayer ("Terrain")))
				{
					g = Instantiate(grassCirclePrefab, hit.point, Quaternion.Euler(Vector3.zero)) as GameObject;
					g.transform.parent = bushesAndGrassParent.transform;
				}
				
				if (radiationArea != null)
				{
					if (Vector3.Distance(transform.renderer.bounds.center, pos) <= 54.0f)
					{
						Renderer[] grassRenderers = g.GetComponentsInChildren<Renderer>();
						foreach (Renderer grassRenderer in grassRenderers)
							grassRenderer.material = rustGrassCircleMaterial;
					}
				}
			}

		}
	}

	private void SpawnRocks(GameObject go, int index)
	{
		int attempts = 0;
		// A tighter grid: Range(-12, 13) gives -12..12, and times 4 that gives offsets -48..48,
		// checked with a 30-unit clearance sphere.
		Vector3 pos = transform.renderer.bounds.center + new Vector3(Random.Range(-12, 13) * 4, 100, Random.Range(-12, 13) * 4);
		LayerMask lm = (1 << LayerMask.NameToLayer("Obstacle") | 1 << LayerMask.NameToLayer("Road"));
		while (Physics.SphereCast(pos, 30, Vector3.down, out hit, 250, lm) == true)
		{
			pos = transform.renderer.bounds.center + new Vector3(Random.Range(-12, 13) * 4, 100, Random.Range(-12, 13) * 4);
			attempts++;
			if (attempts > 666)
			{
				print("Rock");
				attempts = 0;
				// Unlike trash and trees, a rock that finds no free spot is not placed at all.
				return;
			}
		}
		// Rocks are set at y 40 with no terrain raycast.
		pos.y = 40;
		GameObject g = Instantiate(go, pos, Quaternion.Euler(Vector3.zero)) as GameObject;
		g.transform.rotation = Quaternion.Euler(0.0f, Random.Range(0, 4) * 90, 0.0f);
		g.transform.parent = rocksParent.transform;
		g.name = index.ToString();
		g.GetComponent<Rock>().SetObstaclePlacer(this);
		
		saveRocks.Add(g);
	}
	
	public void SaveRocks()
	{
		string save = string.Empty;
		
		foreach (GameObject go in saveRocks)
		{
			// Record format: index;x;y;z;rotY;health;respawnDelta.
			save += go.name + ";" + go.transform.position.x + ";" + go.transform.position.y + ";" + go.transform.position.z + ";" +
				go.transform.rotation.eulerAngles.y + ";" +
					go.GetComponent<Rock>().GetCurrentHealth() + ";" +
						go.GetComponent<Rock>().GetRespawnDelta() +
						"|";
		}
		
		if (save.Length > 0)
		{
			save = save.Remove(save.Length - 1);
			
			PlayerPrefs.SetString(this.gameObject.name.Replace("(Clone)", string.Empty) + "_Rocks", save);
		}
	}

	private void LoadRocks()
	{
		string save = PlayerPrefs.GetString(this.gameObject.name.Replace("(Clone)", string.Empty) + "_Rocks");
		string[] strRocks = save.Split('|');
		
		foreach (string str in strRocks)
		{
			string[] strValues = str.Split(';');
			
			GameObject g = Instantiate(rocksPrefabs[int.Parse(strValues[0])], new Vector3(float.Parse(strValues[1]), float.Parse(strValues[2]), float.Parse(strValues[3])),
			                           Quaternion.Euler(Vector3.zero)) as GameObject;
			
			g.transform.rotation = Quaternion.Euler(0.0f, float.Parse(strValues[4]), 0.0f);
			g.transform.parent = rocksParent.transform;
			g.name = strValues[0];
			
			g.GetComponent<Rock>().SetCurrentHealth(float.Parse(strValues[5]));
			g.GetComponent<Rock>().SetRespawnDelta(float.Parse(strValues[6]));
			g.GetComponent<Rock>().SetObstaclePlacer(this);
			
			saveRocks.Add(g);
		}
	}

	private void SpawnBuildings(GameObject go, int index)
	{
		// Instantiated at the origin first, only so its renderers can be measured.
		GameObject g = Instantiate(go, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
		int maxRange = 0;

		Renderer[] renderers = g.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			// maxRange is the largest rounded x or z extent among all child renderers; renderers
			// 12.4 and 18.6 wide give 19.
			maxRange = Mathf.Max(maxRange, Mathf.RoundToInt(Mathf.Max(renderers[i].bounds.size.x, renderers[i].bounds.size.z)));
		}
		// Keeps the footprint inside a 64-unit half-width with a 5-unit margin: maxRange 19 gives
		// walkableRange 40 and offsets -40..40.
		int walkableRange = 64 - maxRange - 5;

		int attempts = 0;
		Vector3 pos = transform.renderer.bounds.center + new Vector3(Random.Range(-walkableRange, walkableRange + 1), 100, Random.Range(-walkableRange, walkableRange + 1));
		LayerMask lm = (1 << LayerMask.NameToLayer("Obstacle") | 1 << LayerMask.NameToLayer("Road"));
		// The clearance radius grows with the footprint: 5 + 19 / 2 = 14.5.
		while (Physics.SphereCast(pos, 5 + maxRange / 2.0f, Vector3.down, out hit, 250, lm) == true)
		{
			pos = transform.renderer.bounds.center + new Vector3(Random.Range(-walkableRange, walkableRange + 1), 100, Random.Range(-walkableRange, walkableRange + 1));
			attempts++;
			if (attempts > 666)
			{
				print("Building");
				attempts = 0;
				// When no spot is found the measured instance is destroyed, so nothing is added.
				Destroy(g);
				return;
			}
		}
		pos.y = 40;
		
		g.transform.position = pos;
		
		g.transform.rotation = Quaternion.Euler(0.0f, Random.Range(0, 4) * 90, 0.0f);
		g.transform.parent = buildingsParent.transform;
		g.name = index.ToString();

		saveBuildings.Add(g);
	}
	
	public void SaveBuildings()
	{
		string save = string.Empty;
		
		foreach (GameObject go in saveBuildings)
		{
			// Record format: index;x;y;z;rotY.
			save += go.name + ";" + 
				go.transform.position.x + ";" + 
					go.transform.position.y + ";" + 
					go.transform.position.z + ";" + 
					go.transform.rotation.eulerAngles.y + "|";
		}
		
		if (save.Length > 0)
		{
			save = save.Remove(save.Length - 1);
			
			PlayerPrefs.SetString(this.gameObject.name.Replace("(Clone)", string.Empty) + "_Buildings", save);
		}
	}
	
	private void LoadBuildings()
	{
		string save = PlayerPrefs.GetString(this.gameObject.name.Replace("(Clone)", string.Empty) + "_Buildings");
		string[] strBuildings = save.Split('|');
		
		foreach (string str in strBuildings)
		{
			string[] strValues = str.Split(';');
			
			// Generated buildings store only prefab and pose, with no health or other state.
			GameObject g = Instantiate(buildingsPrefabs[int.Parse(strValues[0])], new Vector3(float.Parse(strValues[1]), float.Parse(strValues[2]), float.Parse(strValues[3])),
			                           Quaternion.Euler(Vector3.zero)) as GameObject;
			
			g.transform.rotation = Quaternion.Euler(0.0f, float.Parse(strValues[4]), 0.0f);
			g.transform.parent = buildingsParent.transform;
			g.name = strValues[0];
			
			saveBuildings.Add(g);
		}
	}

	public bool CheckPlayersBuilding(GameObject go)
	{
		// Returns true at the first overlap of axis-aligned renderer bounds. Each side uses its
		// own renderer if it has one, otherwise the renderers of its direct children only; an
		// empty list returns false.
		foreach (GameObject playersBuilding in savePlayersBuildings)
		{
			if (playersBuilding.renderer != null)
			{
				if (go.renderer != null)
				{
					if (playersBuilding.renderer.bounds.Intersects(go.renderer.bounds) == true)
					{
						return true;
					}
				}
				else
				{
					for (int i = 0; i < go.transform.childCount; i++)
					{
						if (playersBuilding.renderer.bounds.Intersects(go.transform.GetChild(i).renderer.bounds) == true)
						{
							return true;
						}
					}
				}
			}
			else
			{
				if (go.renderer != null)
				{
					for (int i = 0; i < playersBuilding.transform.childCount; i++)
					{
						if (playersBuilding.transform.GetChild(i).renderer.bounds.Intersects(go.renderer.bounds) == true)
						{
							return true;
						}
					}
				}
				else
				{
					for (int i = 0; i <  go.transform.childCount; i++)
					{
						for (int j = 0; j < playersBuilding.transform.childCount; j++)
						{
							if (playersBuilding.transform.GetChild(j).renderer.bounds.Intersects(go.transform.GetChild(i).renderer.bounds) == true)
							{
								return true;
							}
						}
					}
				}
			}
		}
		
		return false;
	}

	public void AddPlayersBuilding(GameObject go)
	{
		// The object must carry a Building component, and the whole list is saved again on every
		// add or remove.
		go.GetComponent<Building>().SetObstaclePlacer(this);
		savePlayersBuildings.Add(go);
		
		SavePlayersBuildings();
	}
	
	public void RemovePlayersBuilding(GameObject go)
	{
		savePlayersBuildings.Remove(go);
		
		SavePlayersBuildings();
	}

	/// <summary>
	/// Each record is "index;x;y;z;rotX;rotY;rotZ;health". The index refers to
	/// valmerexInventory.placeablePrefabs.
	/// </summary>
	public void SavePlayersBuildings()
	{
		string save = string.Empty;
		
		foreach (GameObject go in savePlayersBuildings)
		{
			save += go.name + ";" + go.transform.position.x + ";" + go.transform.position.y + ";" + go.transform.position.z + ";" + 
				go.transform.rotation.eulerAngles.x + ";" + go.transform.rotation.eulerAngles.y + ";" + go.transform.rotation.eulerAngles.z + ";" +
					go.GetComponent<Building>().GetCurrentHealth() + "|";
		}
		
		if (save.Length > 0)
		{
			save = save.Remove(save.Length - 1);
			
			PlayerPrefs.SetString(this.gameObject.name.Replace("(Clone)", string.Empty) + "_PlayersBuildings", save);
		}
		else
		{
			// An empty list removes the key, so Awake skips LoadPlayersBuildings.
			PlayerPrefs.DeleteKey(this.gameObject.name.Replace("(Clone)", string.Empty) + "_PlayersBuildings");
		}
	}
	
	private void LoadPlayersBuildings()
	{
		string save = PlayerPrefs.GetString(this.gameObject.name.Replace("(Clone)", string.Empty) + "_PlayersBuildings");
		string[] strPlayersBuildings = save.Split('|');
		
		foreach (string str in strPlayersBuildings)
		{
			string[] strValues = str.Split(';');
			
			// Player buildings are parented straight to the tile rather than to a category
			// container.
			GameObject g = Instantiate(valmerexInventory.placeablePrefabs[int.Parse(strValues[0])], new Vector3(float.Parse(strValues[1]), float.Parse(strValues[2]), float.Parse(strValues[3])),
			                           Quaternion.Euler(Vector3.zero)) as GameObject;
			
			g.transform.rotation = Quaternion.Euler(float.Parse(strValues[4]), float.Parse(strValues[5]), float.Parse(strValues[6]));
			g.transform.parent = this.gameObject.transform;
			g.name = strValues[0];
			
			g.GetComponent<Building>().SetCurrentHealth(float.Parse(strValues[7]));
			g.GetComponent<Building>().SetObstaclePlacer(this);


			// Gathers the bounds of every child collider as each one is enabled.
			Bounds newBounds = new Bounds();

			// Включение коллайдеров (так как стартует раньше AdvancedPlayer)
			foreach (Collider c in g.GetComponentsInChildren<Collider>())
			{
				c.enabled = true;
				newBounds.Encapsulate(c.bounds);
			}
			
			// Включение функционала (на будущее, если потребуется)
			foreach (vp_Switch s in g.GetComponentsInChildren<vp_Switch>())
			{
				s.enabled = true;
			}
			
			// Only buildings on the Obstacle layer refresh the A* pathfinding graphs, and only
			// within the gathered bounds.
			if (g.layer == LayerMask.NameToLayer("Obstacle"))
			{

				AstarPath.active.UpdateGraphs(newBounds);


			}
			
			savePlayersBuildings.Add(g);
		}
	}
}
