// Stand-in for the vehicle physics package's CarVisuals (global namespace): not the real library.
// A component the game enables and disables; it draws nothing.
using UnityEngine;

public class CarVisuals : MonoBehaviour
{
}
