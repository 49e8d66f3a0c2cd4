using UnityEngine;

/// <summary>
/// Shows this device's identifier in a UILabel on the same object, the value the purchase and
/// prompt checks compare against.
/// </summary>
public class GetUID : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<UILabel>().text = SystemInfo.deviceUniqueIdentifier;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
