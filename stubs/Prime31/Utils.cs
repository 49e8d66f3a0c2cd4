// Stand-in for Prime31's Utils (namespace Prime31): not the real library.
// logObject prints the object.
using UnityEngine;

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			Debug.Log(obj);
		}
	}
}
