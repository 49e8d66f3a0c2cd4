using UnityEngine;

public class MobsBehavior : MonoBehaviour {

	// Above 1 the mob counts as aggressive, and MobsSpawner leaves it out unless aggressive animals are on.
	public int aggressiveness = 0;

	private Transform target;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	public void SetTarget (Transform target) {
		this.target = target;
	}
}
