using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using System.Xml.Serialization;

using Pathfinding;

/// <summary>
/// Keeps the tile under the player and its up to 8 neighbours instantiated, destroys the rest, and
/// recentres the pathfinding grid on the player's tile.
/// </summary>
public class ValmerexTerrain : MonoBehaviour {
	public GameObject player;
	public GameObject terrainTiles;
	
	public AstarPath astarPath;
	
	private GameObject[,] terrainTiles_;
	private string currentTileName;
	private SortedDictionary<string, GameObject> currentTiles;
	private SortedDictionary<string, GameObject> tempTiles;
	private List<string> tempTiles_;
	private List<string> updatedTiles;
	private int s;
	
	private int terrainLayer;
	
	private Vector2 tempVector = Vector2.zero;
	
	private GridGraph gridGraph;
	
	private List<GameObject> tmpTerrain;

	void Start() {
		gridGraph = astarPath.astarData.graphs[0] as GridGraph;
		
		// Children must form a square grid: 64 children give s = 8. Tile names must be unique,
		// since they are dictionary keys.
		s = Mathf.RoundToInt(Mathf.Sqrt(terrainTiles.transform.childCount));
		terrainTiles_ = new GameObject[s, s];
		
		// With s = 8, children are laid out column by column from the top: child 0 goes to [0,7],
		// child 7 to [0,0], child 8 to [1,7].
		if (s == 8) {
			int i = 0;
			int j = s - 1;
			for (int index = 0; index < terrainTiles.transform.childCount; ++index) {
				terrainTiles_[i, j] = terrainTiles.transform.GetChild(index).gameObject;
				--j;
				if (j < 0) {
					j = s - 1;
					++i;
				}
			}
		}
		else {
			// Otherwise children are walked from the last one in an inward spiral. The step (l,k)
			// turns (1,0) → (0,1) → (-1,0) → (0,-1), and the run lengths are s, s-1, s-1, s-2,
			// s-2, and so on. For s = 3 that gives 3+2+2+1+1 = 9 cells.
			int[,] p = new int[s, s];
			
			int i = 0;
			int j = 0;
			
			int k = 0;
			int l = 1;
			int m = 0;
			int n = s;
			
			for (int index = terrainTiles.transform.childCount - 1; index >= 0; --index) {
				p[i, j] = index + 1;
				terrainTiles_[i, j] = terrainTiles.transform.GetChild(index).gameObject;
				if (--n == 0) {
					n = s*(m%2) + s*((m+1)%2) - (m/2-1) - 2;
					int r = l;
					l = -k;
					k = r;
					++m;
				}
				i += l;
				j += k;
			}
		}

		currentTileName = string.Empty;		
		currentTiles = new SortedDictionary<string, GameObject>();
		tempTiles = new SortedDictionary<string, GameObject>();
		tempTiles_ = new List<string>();
		updatedTiles = new List<string>();
		
		terrainLayer = LayerMask.NameToLayer("Terrain");
			
		// Build the first tile set now rather than waiting for the first frame.
		Update();
	}
	
	void Start1() {
	}
	
	void Update() {
		// Tiles are 128 units and the grid is centred on the world origin. With s = 8 at (130, 0,
		// -10): row = -ceil(-0.08) + 4 = 4 and column = floor(1.02) + 4 = 5. The player must stay
		// within s/2 tiles of the origin or the index is out of range.
		tempVector = new Vector2(-Mathf.Ceil(player.transform.position.z/128) + s/2, Mathf.Floor(player.transform.position.x/128) + s/2);
		
		// The window is only rebuilt when the player enters a different tile.
		if (!terrainTiles_[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name.Equals(currentTileName)) {
			if (!currentTiles.ContainsKey(terrainTiles_[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name)) {
				currentTileName = terrainTiles_[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name;
				tempTiles_.Add(terrainTiles_[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name);
			} else {
				tempTiles_.Add(terrainTiles_[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name);
			}
			
			foreach (Vector2 v in GetNeighbours(tempVector, s)) {
				tempTiles_.Add(terrainTiles_[Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)].name);
			}
			
			foreach (KeyValuePair<string, GameObject> itemKVP in currentTiles) {
				if (!tempTiles_.Contains(itemKVP.Key)) {
					Destroy(itemKVP.Value);
				}
			}

			if (!currentTiles.ContainsKey(terrainTiles_[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name)) {
				GameObject background_ = Instantiate(terrainTiles_[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)], Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
				background_.transform.parent = transform;
				background_.tag = "Terrain";
				background_.layer = terrainLayer;
				// Strip the clone suffix so the name matches the source tile's name used as key.
				background_.name = background_.name.Replace("(Clone)", string.Empty);
				currentTileName = background_.name;
				tempTiles.Add(background_.name, background_);
				
				// The grid graph is centred on the tile's bounds, shifted by -2 on x and z, at a
				// fixed height of 5.
				Vector3 polyCenter = background_.renderer.bounds.center;
				polyCenter.x -= 2;
				polyCenter.y = 5;
				polyCenter.z -= 2;
				gridGraph.center = polyCenter;
			} else {
				currentTileName = terrainTiles_[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name;
				tempTiles.Add(terrainTiles_[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name, currentTiles[terrainTiles_[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name]);
				
				Vector3 polyCenter = currentTiles[terrainTiles_[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name].renderer.bounds.center;
				polyCenter.x -= 2;
				polyCenter.y = 5;
				polyCenter.z -= 2;
				gridGraph.center = polyCenter;
			}

			foreach (Vector2 v in GetNeighbours(tempVector, s)) {
				if (!currentTiles.ContainsKey(terrainTiles_[Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)].name)) {
					GameObject background_ = Instantiate(terrainTiles_[Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)], Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
					background_.transform.parent = transform;
					background_.tag = "Terrain";
					background_.layer = terrainLayer;
					background_.name = background_.name.Replace("(Clone)", string.Empty);
					tempTiles.Add(background_.name, background_);
				} else {
					tempTiles.Add(terrainTiles_[Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)].name, currentTiles[terrainTiles_[Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)].name]);
				}
			}
			
			// tempTiles now holds exactly the new 3x3 window and becomes the current set.
			currentTiles.Clear();
			foreach (KeyValuePair<string, GameObject> itemKVP in tempTiles) {
				currentTiles.Add(itemKVP.Key, itemKVP.Value);
			}
			tempTiles.Clear();
			
			tempTiles_.Clear();
			
			// Scan runs before the coroutine's first yield, so the rescan happens in this frame.
			StartCoroutine(ScanGraph());
		}
	}

	private IEnumerator ScanGraph() {
		AstarPath.active.Scan();
		yield return null;
	}

	/// <summary>
	/// Returns only in-range cells: 3 at a corner, 5 on an edge, 8 inside.
	/// </summary>
	private List<Vector2> GetNeighbours(Vector2 v, int s) {
		List<Vector2> n = new List<Vector2>();
		if (v.y + 1 < s) n.Add(new Vector2(v.x, v.y + 1));
		if (v.x - 1 >= 0) n.Add(new Vector2(v.x - 1, v.y));
		if (v.x - 1 >= 0 && v.y + 1 < s) n.Add(new Vector2(v.x - 1, v.y + 1));
		if (v.x - 1 >= 0 && v.y - 1 >= 0) n.Add(new Vector2(v.x - 1, v.y - 1));
		if (v.x + 1 < s) n.Add(new Vector2(v.x + 1, v.y));
		if (v.x + 1 < s && v.y + 1 < s) n.Add(new Vector2(v.x + 1, v.y + 1));
		if (v.x + 1 < s && v.y - 1 >= 0) n.Add(new Vector2(v.x + 1, v.y - 1));
		if (v.y - 1 >= 0) n.Add(new Vector2(v.x, v.y - 1));
		return n;
	}
}
