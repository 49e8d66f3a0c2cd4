// Stand-in for Prime31's MonoBehaviourGUI (namespace Prime31): not the real library.
// The base class of Prime31's demo scripts; the real one draws on-screen test buttons, which nothing here needs.
using UnityEngine;

namespace Prime31
{
	public class MonoBehaviourGUI : MonoBehaviour
	{
	}
}
