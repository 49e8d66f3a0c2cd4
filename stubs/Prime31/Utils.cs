// Stand-in for Prime31's Utils (namespace Prime31): not the real library.
// logObject prints an object; a list or other collection is printed element by element.
using System.Collections;
using UnityEngine;

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			if (obj == null)
			{
				Debug.Log("null");
				return;
			}

			IEnumerable list = obj as IEnumerable;
			if (list == null || obj is string)
			{
				Debug.Log(obj);
				return;
			}

			int count = 0;
			foreach (object element in list)
				count++;
			Debug.Log(typeName(obj.GetType()) + " with " + count + (count == 1 ? " element" : " elements"));

			int index = 0;
			foreach (object element in list)
			{
				Debug.Log("  [" + index + "] " + (element == null ? "null" : element.ToString()));
				index++;
			}
		}

		// List`1 written as List<GooglePurchase>.
		private static string typeName(System.Type type)
		{
			if (!type.IsGenericType)
				return type.Name;
			string name = type.Name.Substring(0, type.Name.IndexOf('`'));
			System.Type[] arguments = type.GetGenericArguments();
			string[] names = new string[arguments.Length];
			for (int i = 0; i < arguments.Length; i++)
				names[i] = typeName(arguments[i]);
			return name + "<" + string.Join(", ", names) + ">";
		}
	}
}
