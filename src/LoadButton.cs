using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class LoadButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Checked on every enable rather than once, so the button follows a save made while the menu
	/// was hidden.
	/// </summary>
	void OnEnable() {
		if (!ObscuredPrefs.HasKey("Player")) GetComponent<UIButton>().isEnabled = false;
		else GetComponent<UIButton>().isEnabled = true;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
