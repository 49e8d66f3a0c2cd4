/*
 * When the building starts, there is a chance of spawning one randomly chosen loot prefab as its
 * child. The prefab is placed using the position, rotation and uniform scale at the same index, so
 * all four arrays must be the same length.
 */
using UnityEngine;

public class BuildingWithLoot : MonoBehaviour
{
    public GameObject[] attachedPrefabs;
    public Vector3[] attachedPrefabsPosition;
    public Vector3[] attachedPrefabsRotation;
    public float[] attachedPrefabsScale;
    private GameObject attachedPrefab;

    public float chance = 0.4f;

    void Start()
    {
        if (attachedPrefabs.Length > 0)
        {
            // With the default chance of 0.4, a roll of 0.4 or lower spawns loot.
            if (Random.Range(0.0f, 1.0f) <= chance)
            {
                int index = Random.Range(0, attachedPrefabs.Length);
                attachedPrefab = Instantiate(attachedPrefabs[index], Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
                // Removes the clone suffix and the "Pickup " prefix from the spawned object's
                // name.
                attachedPrefab.name = attachedPrefab.name.Replace("(Clone)", string.Empty).Replace("Pickup ", string.Empty);
                attachedPrefab.transform.parent = transform;
                attachedPrefab.transform.localPosition = attachedPrefabsPosition[index];
                attachedPrefab.transform.localRotation = Quaternion.Euler(attachedPrefabsRotation[index]);
                attachedPrefab.transform.localScale = new Vector3(attachedPrefabsScale[index], attachedPrefabsScale[index], attachedPrefabsScale[index]);
            }
            else
            {
                attachedPrefab = null;
            }
        }
    }

    void Update()
    {

    }
}
