// Stand-in for the vehicle physics package's CarControl (global namespace): not the real library.
// A component the game enables, disables and tells whether the player sits in the car; it drives nothing.
using UnityEngine;

public class CarControl : MonoBehaviour
{
	public bool playerInVehicle;
}
