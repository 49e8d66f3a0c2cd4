// Stand-in for the A* Pathfinding Project's AstarPath component (global namespace): not the real library.
// Holds one grid graph whose centre the game moves. Scan and UpdateGraphs do their plain work: a scan
// records where each graph was scanned, an update keeps its bounds, and both are counted. No paths are searched here.
using UnityEngine;
using Pathfinding;

public class AstarPath : MonoBehaviour
{
	/// <summary>The AstarPath of the scene, set when it wakes.</summary>
	public static AstarPath active;

	public AstarData astarData = new AstarData { graphs = new NavGraph[] { new GridGraph() } };

	/// <summary>How many times Scan ran.</summary>
	public int scanCount;

	/// <summary>How many times UpdateGraphs ran.</summary>
	public int graphUpdateCount;

	/// <summary>The bounds the last UpdateGraphs refreshed.</summary>
	public Bounds lastUpdatedBounds;

	void Awake()
	{
		active = this;
	}

	void OnDestroy()
	{
		if ((object)active == (object)this)
			active = null;
	}

	/// <summary>Rebuilds every graph where it now stands.</summary>
	public void Scan()
	{
		scanCount++;
		foreach (NavGraph graph in astarData.graphs)
			graph.ScanInternal();
	}

	/// <summary>Refreshes the part of the graphs inside bounds (after an obstacle was added or removed).</summary>
	public void UpdateGraphs(Bounds bounds)
	{
		graphUpdateCount++;
		lastUpdatedBounds = bounds;
	}
}
