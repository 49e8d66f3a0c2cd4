// Stand-in for the Time of Day package's TOD_CycleParameters (global namespace): not the real library.
// The sky's cycle settings; only the hour of the day (0 to 24) is needed.
[System.Serializable]
public class TOD_CycleParameters
{
	public float Hour = 12;
}
