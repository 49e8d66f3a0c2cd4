// Stand-in for the UFPS first-person framework (vp_*): vp_Value, a player event that reads and writes one value; not the real library.
using System;

/// <summary>
/// A value of the player reached through two delegates, Get and Set. Made over a stored value,
/// or over the getter and setter given (the player's position is the transform's).
/// </summary>
public class vp_Value<V>
{
	public Func<V> Get;
	public Action<V> Set;

	V m_Value;

	public vp_Value(V value)
	{
		m_Value = value;
		Get = delegate() { return m_Value; };
		Set = delegate(V v) { m_Value = v; };
	}

	public vp_Value(Func<V> get, Action<V> set)
	{
		Get = get;
		Set = set;
	}
}
