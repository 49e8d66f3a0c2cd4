// Stand-in for NGUI (UI widgets): UIGrid; not the real library, it lists, detaches and lays out the children of its object.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A container that lays out its children in one column, cellHeight apart.</summary>
public class UIGrid : MonoBehaviour
{
	public float cellHeight = 50f;

	/// <summary>The active children of the grid's object, in hierarchy order.</summary>
	public List<Transform> GetChildList()
	{
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; i++) {
			Transform t = myTrans.GetChild(i);
			if (t != null && t.gameObject.activeSelf)
				list.Add(t);
		}
		return list;
	}

	/// <summary>Detaches t from the grid (its parent becomes none). True if it was a child of the grid.</summary>
	public bool RemoveChild(Transform t)
	{
		if (t == null || t.parent != transform)
			return false;
		t.parent = null;
		return true;
	}

	/// <summary>Places the listed children one under the other: child i at local (0, -i * cellHeight, 0).</summary>
	public void Reposition()
	{
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++)
			list[i].localPosition = new Vector3(0f, -i * cellHeight, 0f);
	}
}
