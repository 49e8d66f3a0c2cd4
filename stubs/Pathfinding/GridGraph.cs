// Stand-in for the A* Pathfinding Project's GridGraph (namespace Pathfinding): not the real library.
// A grid of nodes around a centre that the game moves with the player's terrain tile. Scanning records
// the centre the grid was built at.
using UnityEngine;

namespace Pathfinding
{
	[System.Serializable]
	public class GridGraph : NavGraph
	{
		public Vector3 center;

		/// <summary>The centre at the last scan: the grid stands there until the next scan.</summary>
		public Vector3 scannedCenter;

		internal override void ScanInternal()
		{
			scannedCenter = center;
		}
	}
}
