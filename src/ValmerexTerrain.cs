/*
 * Streams terrain tiles around the player. Children of terrainTiles act as templates placed into a
 * square grid at Start, and clones of the player's tile and its up to eight neighbours live under
 * this object. Each frame Update maps the player position to a cell; when that cell's tile name
 * differs from currentTileName it destroys clones outside the new 3x3 window, reuses or
 * instantiates the rest, recentres the first A* grid graph on the current tile and rescans.
 * currentTiles holds the live clones by name, while tempTiles and tempTileNames are scratch filled
 * and cleared within each change.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using System.Xml.Serialization;

using Pathfinding;

public class ValmerexTerrain : MonoBehaviour {
	public GameObject player;
	public GameObject terrainTiles;
	
	public AstarPath astarPath;
	
	private GameObject[,] tileGrid;
	private string currentTileName;
	private SortedDictionary<string, GameObject> currentTiles;
	private SortedDictionary<string, GameObject> tempTiles;
	private List<string> tempTileNames;
	private List<string> updatedTiles;
	private int gridSize;
	
	private int terrainLayer;
	
	private Vector2 tempVector = Vector2.zero;
	
	private GridGraph gridGraph;
	
	private List<GameObject> tmpTerrain;

	void Start() {
		// The cast with as yields null for a non-grid graph, and Update later writes this graph's
		// centre, so the first graph must be a GridGraph.
		gridGraph = astarPath.astarData.graphs[0] as GridGraph;
		
		// Children must form a square grid: 64 children give gridSize = 8. Tile names must be
		// unique, since they are dictionary keys.
		gridSize = Mathf.RoundToInt(Mathf.Sqrt(terrainTiles.transform.childCount));
		tileGrid = new GameObject[gridSize, gridSize];
		
		// With gridSize = 8, children are laid out column by column from the top: child 0 goes to
		// [0,7], child 7 to [0,0], child 8 to [1,7].
		if (gridSize == 8) {
			int i = 0;
			int j = gridSize - 1;
			for (int index = 0; index < terrainTiles.transform.childCount; ++index) {
				tileGrid[i, j] = terrainTiles.transform.GetChild(index).gameObject;
				--j;
				if (j < 0) {
					j = gridSize - 1;
					++i;
				}
			}
		}
		else {
			// Otherwise children are walked from the last one in an inward spiral. The step (l,k)
			// turns (1,0) → (0,1) → (-1,0) → (0,-1), and the run lengths are gridSize, gridSize-1,
			// gridSize-1, gridSize-2, gridSize-2, and so on. For gridSize = 3 that gives 3+2+2+1+1 = 9
			// cells.
			int[,] p = new int[gridSize, gridSize];
			
			int i = 0;
			int j = 0;
			
			int k = 0;
			int l = 1;
			int m = 0;
			int n = gridSize;
			
			for (int index = terrainTiles.transform.childCount - 1; index >= 0; --index) {
				p[i, j] = index + 1;
				tileGrid[i, j] = terrainTiles.transform.GetChild(index).gameObject;
				if (--n == 0) {
					// With gridSize = 3 this gives 2, 2, 1, 1 for m = 0 to 3, and the walk ends
					// with child 0 at the centre cell [1,1].
					n = gridSize*(m%2) + gridSize*((m+1)%2) - (m/2-1) - 2;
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
		tempTileNames = new List<string>();
		updatedTiles = new List<string>();
		
		terrainLayer = LayerMask.NameToLayer("Terrain");
			
		// Runs once here, after the collections exist, so the first 3x3 window is loaded before
		// the first frame.
		Update();
	}
	
	void Start1() {
	}
	
	void Update() {
		// Tiles are 128 units and the grid is centred on the world origin. With gridSize = 8 at
		// (130, 0, -10): row = -ceil(-0.08) + 4 = 4 and column = floor(1.02) + 4 = 5. The player
		// must stay within gridSize/2 tiles of the origin or the index is out of range.
		tempVector = new Vector2(-Mathf.Ceil(player.transform.position.z/128) + gridSize/2, Mathf.Floor(player.transform.position.x/128) + gridSize/2);
		
		// Row is tempVector.x and column tempVector.y; work happens only when the player reaches a
		// tile with another name, so staying on one tile costs a single lookup per frame.
		if (!tileGrid[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name.Equals(currentTileName)) {
			if (!currentTiles.ContainsKey(tileGrid[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name)) {
				currentTileName = tileGrid[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name;
				tempTileNames.Add(tileGrid[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name);
			} else {
				tempTileNames.Add(tileGrid[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name);
			}
			
			// tempTileNames gathers the new window's names and is used only to decide which live
			// clones to destroy.
			foreach (Vector2 v in GetNeighbours(tempVector, gridSize)) {
				tempTileNames.Add(tileGrid[Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)].name);
			}
			
			// Destroy leaves the entry in currentTiles, but it is dropped when currentTiles is
			// rebuilt from tempTiles below.
			foreach (KeyValuePair<string, GameObject> itemKVP in currentTiles) {
				if (!tempTileNames.Contains(itemKVP.Key)) {
					Destroy(itemKVP.Value);
				}
			}

			if (!currentTiles.ContainsKey(tileGrid[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name)) {
				// Clones spawn at the world origin with no rotation; "(Clone)" is stripped so the
				// clone's name matches its template's name, which is the key looked up on later
				// changes.
				GameObject tile = Instantiate(tileGrid[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)], Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
				tile.transform.parent = transform;
				tile.tag = "Terrain";
				tile.layer = terrainLayer;
				tile.name = tile.name.Replace("(Clone)", string.Empty);
				currentTileName = tile.name;
				tempTiles.Add(tile.name, tile);
				
				// The graph centre is the tile's bounds centre moved 2 back on x and z at a fixed
				// height of 5: a centre of (192, 0, 64) gives (190, 5, 62).
				Vector3 polyCenter = tile.renderer.bounds.center;
				polyCenter.x -= 2;
				polyCenter.y = 5;
				polyCenter.z -= 2;
				gridGraph.center = polyCenter;
			} else {
				currentTileName = tileGrid[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name;
				tempTiles.Add(tileGrid[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name, currentTiles[tileGrid[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name]);
				
				Vector3 polyCenter = currentTiles[tileGrid[Mathf.RoundToInt(tempVector.x), Mathf.RoundToInt(tempVector.y)].name].renderer.bounds.center;
				polyCenter.x -= 2;
				polyCenter.y = 5;
				polyCenter.z -= 2;
				gridGraph.center = polyCenter;
			}

			// Neighbours are reused or instantiated as for the centre tile, but they do not move
			// the graph.
			foreach (Vector2 v in GetNeighbours(tempVector, gridSize)) {
				if (!currentTiles.ContainsKey(tileGrid[Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)].name)) {
					GameObject tile = Instantiate(tileGrid[Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)], Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
					tile.transform.parent = transform;
					tile.tag = "Terrain";
					tile.layer = terrainLayer;
					tile.name = tile.name.Replace("(Clone)", string.Empty);
					tempTiles.Add(tile.name, tile);
				} else {
					tempTiles.Add(tileGrid[Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)].name, currentTiles[tileGrid[Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)].name]);
				}
			}
			
			// After the copy currentTiles holds exactly the new window, and the scratch
			// collections are empty for the next change.
			currentTiles.Clear();
			foreach (KeyValuePair<string, GameObject> itemKVP in tempTiles) {
				currentTiles.Add(itemKVP.Key, itemKVP.Value);
			}
			tempTiles.Clear();
			
			tempTileNames.Clear();
			
			// StartCoroutine runs the body up to its first yield at once, so the scan happens
			// inside this Update call.
			StartCoroutine(ScanGraph());
		}
	}

	private IEnumerator ScanGraph() {
		AstarPath.active.Scan();
		yield return null;
	}

	/// <summary>
	/// Returns the cells of the 3x3 block around v that fall inside the grid, excluding v: a corner
	/// gives 3, an edge 5, an interior cell 8. v itself is assumed to be in range.
	/// </summary>
	private List<Vector2> GetNeighbours(Vector2 v, int gridSize) {
		List<Vector2> n = new List<Vector2>();
		if (v.y + 1 < gridSize) n.Add(new Vector2(v.x, v.y + 1));
		if (v.x - 1 >= 0) n.Add(new Vector2(v.x - 1, v.y));
		if (v.x - 1 >= 0 && v.y + 1 < gridSize) n.Add(new Vector2(v.x - 1, v.y + 1));
		if (v.x - 1 >= 0 && v.y - 1 >= 0) n.Add(new Vector2(v.x - 1, v.y - 1));
		if (v.x + 1 < gridSize) n.Add(new Vector2(v.x + 1, v.y));
		if (v.x + 1 < gridSize && v.y + 1 < gridSize) n.Add(new Vector2(v.x + 1, v.y + 1));
		if (v.x + 1 < gridSize && v.y - 1 >= 0) n.Add(new Vector2(v.x + 1, v.y - 1));
		if (v.y - 1 >= 0) n.Add(new Vector2(v.x, v.y - 1));
		return n;
	}
}
