// Stand-in for the Time of Day package's TOD_Sky (global namespace): not the real library.
// Holds the time of day (Cycle.Hour) that the scripts read; the host sets it (and the sleeping bag does).
// No sky is drawn and the clock does not advance by itself.
using UnityEngine;

public class TOD_Sky : MonoBehaviour
{
	public TOD_CycleParameters Cycle = new TOD_CycleParameters();
}
