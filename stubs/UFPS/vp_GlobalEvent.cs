// Stand-in for the UFPS first-person framework (vp_*): vp_GlobalEvent; not the real library, a named event that any script may send and listen to.
using System;
using System.Collections.Generic;

/// <summary>
/// Named events with one argument of type T, global to the game. Send calls each listener
/// registered under that name, in the order they registered; with none, nothing happens.
/// </summary>
public static class vp_GlobalEvent<T>
{
	static readonly Dictionary<string, List<Action<T>>> s_Listeners = new Dictionary<string, List<Action<T>>>();

	public static void Register(string name, Action<T> callback)
	{
		if (string.IsNullOrEmpty(name) || callback == null)
			return;
		List<Action<T>> list;
		if (!s_Listeners.TryGetValue(name, out list)) {
			list = new List<Action<T>>();
			s_Listeners[name] = list;
		}
		list.Add(callback);
	}

	public static void Unregister(string name, Action<T> callback)
	{
		List<Action<T>> list;
		if (name != null && callback != null && s_Listeners.TryGetValue(name, out list))
			list.Remove(callback);
	}

	public static void Send(string name, T arg)
	{
		List<Action<T>> list;
		if (name == null || !s_Listeners.TryGetValue(name, out list))
			return;
		foreach (Action<T> callback in list.ToArray())
			callback(arg);
	}
}
