// Stand-in for the A* Pathfinding Project's AstarData (namespace Pathfinding): not the real library.
// The graphs that an AstarPath holds.
namespace Pathfinding
{
	[System.Serializable]
	public class AstarData
	{
		public NavGraph[] graphs = new NavGraph[0];
	}
}
