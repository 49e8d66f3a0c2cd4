/*
 * Pools two kinds of tree objects so they can be reused. Each kind has a free list and an occupied
 * list. OccupyTreeN moves a free object to the occupied list, or instantiates a new child of the
 * pool when none is free, and FreeTreeN moves it back. The lists are created in Start, so calls
 * made before Start runs find them null.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreesPool : MonoBehaviour
{
	public GameObject tree1Prefab;
	public GameObject tree2Prefab;

	private List<GameObject> tree1FreePool;
	private List<GameObject> tree2FreePool;

	private List<GameObject> tree1OccupiedPool;
	private List<GameObject> tree2OccupiedPool;

	private RaycastHit hit;

	void Awake()
	{

	}

	void Start()
	{
		tree1FreePool = new List<GameObject>();
		tree2FreePool = new List<GameObject>();
		tree1OccupiedPool = new List<GameObject>();
		tree2OccupiedPool = new List<GameObject>();
	}

	void Update()
	{
	
	}
	
	public GameObject OccupyTree1()
	{
		if(tree1FreePool.Count > 0)
		{
			// This takes the first free object and returns at once, so removing it from the list
			// inside the foreach never advances the enumerator.
			foreach(GameObject tree1 in tree1FreePool)
			{
				tree1OccupiedPool.Add(tree1);
				tree1FreePool.Remove(tree1);
				return(tree1);
			}
		}
		else
		{
			GameObject go = Instantiate(tree1Prefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
			go.transform.parent = transform;
			tree1OccupiedPool.Add(go);
			return(go);
		}
		return(null);
	}
	
	public GameObject FreeTree1(GameObject go)
	{
		// Objects not occupied from this pool, including ones already freed, get null and are left
		// alone. Freed objects go back to the origin with zero rotation but stay active.
		if(tree1OccupiedPool.Contains(go))
		{
			tree1FreePool.Add(go);
			tree1OccupiedPool.Remove(go);
			
			go.transform.position = Vector3.zero;
			go.transform.rotation = Quaternion.Euler(Vector3.zero);
			
			return(go);
		}
		return(null);
	}

	public GameObject OccupyTree2()
	{
		if(tree2FreePool.Count > 0)
		{
			foreach(GameObject tree1 in tree2FreePool)
			{
				tree2OccupiedPool.Add(tree1);
				tree2FreePool.Remove(tree1);
				return(tree1);
			}
		}
		else
		{
			GameObject go = Instantiate(tree2Prefab, Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
			go.transform.parent = transform;
			tree2OccupiedPool.Add(go);
			return(go);
		}
		return(null);
	}
	
	public GameObject FreeTree2(GameObject go)
	{
		if(tree2OccupiedPool.Contains(go))
		{
			tree2FreePool.Add(go);
			tree2OccupiedPool.Remove(go);
			
			go.transform.position = Vector3.zero;
			go.transform.rotation = Quaternion.Euler(Vector3.zero);
			
			return(go);
		}
		return(null);
	}
}
