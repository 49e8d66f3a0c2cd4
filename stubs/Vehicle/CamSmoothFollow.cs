// Stand-in for the vehicle physics package's CamSmoothFollow (global namespace): not the real library.
// A camera component the game enables while the player drives; it moves nothing.
using UnityEngine;

public class CamSmoothFollow : MonoBehaviour
{
}
