// Stand-in for the UFPS first-person framework (vp_*): vp_Attempt, a player event that asks for something and answers yes or no; not the real library.
using System;

/// <summary>A request with an argument, answered by the Try delegate (true: done).</summary>
public class vp_Attempt<V>
{
	public Func<V, bool> Try;

	public vp_Attempt(Func<V, bool> tryFunc)
	{
		Try = tryFunc ?? delegate(V v) { return false; };
	}
}
