// Stand-in for the A* Pathfinding Project's NavGraph (namespace Pathfinding): not the real library.
// The base of every graph kind.
namespace Pathfinding
{
	[System.Serializable]
	public abstract class NavGraph
	{
		// Called by AstarPath.Scan for each graph.
		internal abstract void ScanInternal();
	}
}
