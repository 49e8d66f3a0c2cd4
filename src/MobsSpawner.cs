/*
 * Keeps a population of each mob prefab sized to the time of day read from the TOD_Sky cycle,
 * where night runs from hour 21 up to hour 8. Start reads two PlayerPrefs flags, sets to zero the
 * counts of prefabs they exclude, then spawns the current phase's count. Update watches the hour
 * and, only when the phase flips, tops up or trims each prefab's list. Each spawned mob sits at
 * the origin, loses the "(Clone)" name suffix and targets the player.
 */
using UnityEngine;
using System.Collections.Generic;

public class MobsSpawner : MonoBehaviour {
	
	public GameObject[] mobsPrefabs;
	/// <summary>
	/// Indexed in step with mobsPrefabs, as is mobsUnitsNight; Start may overwrite entries with 0,
	/// so the Inspector values are not final.
	/// </summary>
	public int[] mobsUnitsDay;
	public int[] mobsUnitsNight;
	Vector3 centerTransform = Vector3.zero;
	Transform animalsTransform;
	Transform playerTransform;
	/// <summary>
	/// mobsList[i] holds the live mobs for mobsPrefabs[i].
	/// </summary>
	List<GameObject>[] mobsList;
	TOD_Sky todSky;
	/// <summary>
	/// Start sets exactly one of these true; Update checks them so spawning or trimming runs once
	/// per phase change rather than every frame.
	/// </summary>
	bool day, night;
	bool spawnZombies;
	bool spawnAggressiveAnimals;
	
	// Use this for initialization
	void Start () {
		playerTransform = GameObject.Find("AdvancedPlayer").transform;
		todSky = GameObject.Find("Sky Dome").GetComponent<TOD_Sky>();
		spawnZombies = PlayerPrefs.GetInt("SpawnZombies") == 1;
		spawnAggressiveAnimals = PlayerPrefs.GetInt("SpawnAggressiveAnimals") == 1;
		for (int i = 0;i < mobsPrefabs.Length; ++i) {
			if (!spawnZombies) {
				// Prefabs whose names contain any of these three strings count as zombies here and
				// get no units in either phase.
				if (mobsPrefabs[i].name.Contains("ZOMBIE_DOG") || mobsPrefabs[i].name.Contains("Jill") || mobsPrefabs[i].name.Contains("Mortimer")) {
					mobsUnitsDay[i] = 0;
					mobsUnitsNight[i] = 0;
				}
			}
			if (!spawnAggressiveAnimals) {
				// Only prefabs that fail the zombie name test reach the aggressiveness check, and
				// those with aggressiveness above 1 get zero units.
				if (!mobsPrefabs[i].name.Contains("ZOMBIE_DOG") && !mobsPrefabs[i].name.Contains("Jill") && !mobsPrefabs[i].name.Contains("Mortimer")) {
					MobsBehavior m = mobsPrefabs[i].GetComponent<MobsBehavior>();
					if (m.aggressiveness > 1) {
						mobsUnitsDay[i] = 0;
						mobsUnitsNight[i] = 0;
					}
				}
			}
		}
		mobsList = new List<GameObject>[mobsPrefabs.Length];
		for (int i = 0;i < mobsList.Length; ++i) {
			mobsList[i] = new List<GameObject>();
		}
		// At start, night is 21:00 to before 8:00, as in Update, and only that phase's count is spawned.
		if (todSky.Cycle.Hour >= 21 || todSky.Cycle.Hour < 8) {
			day = false;
			night = true;
			for (int i = 0; i < mobsPrefabs.Length; ++i) {
				for (int j = 0;j < mobsUnitsNight[i]; ++j) {
					GameObject mob = Instantiate(mobsPrefabs[i], Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
					mob.name = mob.name.Replace("(Clone)", string.Empty);
					mob.GetComponent<MobsBehavior>().SetTarget(playerTransform);
					mobsList[i].Add(mob);
				}
			}
		}
		else {
			day = true;
			night = false;
			for (int i = 0; i < mobsPrefabs.Length; ++i) {
				for (int j = 0;j < mobsUnitsDay[i]; ++j) {
					GameObject mob = Instantiate(mobsPrefabs[i], Vector3.zero, Quaternion.Euler (Vector3.zero)) as GameObject;
					mob.name = mob.name.Replace("(Clone)", string.Empty);
					mob.GetComponent<MobsBehavior>().SetTarget(playerTransform);
					mobsList[i].Add(mob);
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (day == true) {
			if (todSky.Cycle.Hour >= 21 || todSky.Cycle.Hour < 8) {
				day = false;
				night = true;
				for (int i = 0; i < mobsPrefabs.Length; ++i) {
					// A night count of 0 destroys every mob of this prefab, including the ones
					// spawned for the day.
					if (mobsUnitsNight[i] == 0) {
						foreach (GameObject animal in mobsList[i]) {
							Destroy(animal);
						}
						mobsList[i].Clear();
					}
					if (mobsUnitsNight[i] > mobsUnitsDay[i]) {
						// Adds the difference between the counts, e.g. day 2 and night 5 spawns 3
						// more.
						for (int j = 0;j < mobsUnitsNight[i] - mobsUnitsDay[i]; ++j) {
							GameObject mob = Instantiate(mobsPrefabs[i], Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
							mob.name = mob.name.Replace("(Clone)", string.Empty);
							mob.GetComponent<MobsBehavior>().SetTarget(playerTransform);
							mobsList[i].Add(mob);
						}
					}
				}
			}
		}
		else {
			if (night == true && todSky.Cycle.Hour < 21 && todSky.Cycle.Hour >= 8) {
				day = true;
				night = false;
				for (int i = 0; i < mobsPrefabs.Length; ++i) {
					if (mobsUnitsDay[i] > mobsUnitsNight[i]) {
						// Starting j at the current list count fills the list up to the day count,
						// so day 4 with 1 mob left spawns 3.
						for (int j = mobsList[i].Count;j < mobsUnitsDay[i]; ++j) {
							GameObject mob = Instantiate(mobsPrefabs[i], Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
							mob.name = mob.name.Replace("(Clone)", string.Empty);
							mob.GetComponent<MobsBehavior>().SetTarget(playerTransform);
							mobsList[i].Add(mob);
						}
					}
					if (mobsUnitsDay[i] < mobsUnitsNight[i]) {
						// Each pass rescans the list and removes the mob farthest from the player;
						// night 5 and day 2 removes the 3 farthest, one per pass.
						for (int j = 0;j < mobsUnitsNight[i] - mobsUnitsDay[i]; ++j) {
							float maxDist = -1;
							GameObject toBeDeletedMob = null;
							foreach (GameObject mob in mobsList[i]) {
								if ((playerTransform.position - mob.transform.position).magnitude > maxDist) {
									maxDist = (playerTransform.position-mob.transform.position).magnitude;
									toBeDeletedMob = mob;
								}
							}
							// An empty list leaves this null, so that pass removes nothing.
							if (toBeDeletedMob) {
								mobsList[i].Remove (toBeDeletedMob);
								Destroy (toBeDeletedMob);
							}
						}
					}
				}
			}
		}
	}
}
