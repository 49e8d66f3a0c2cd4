/*
 * Shows or hides this prompt panel once at start, using a saved device UID check, a permanent "do
 * not show" flag and a launch counter kept in PlayerPrefs. The three public methods are meant for
 * the panel's buttons: two set the permanent flag, and the third only hides the panel for this
 * run.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Greenlight : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if (!ObscuredPrefs.HasKey("UID") || !ObscuredPrefs.GetString("UID").Equals(SystemInfo.deviceUniqueIdentifier)) this.gameObject.SetActive(false);
		if (PlayerPrefs.HasKey("GreenlightDoNotShowAgain")) this.gameObject.SetActive(false);

		// SetActive(false) above does not end Start, so the counter still advances. Traced over
		// launches: launch 1 stores 0 and shows the panel, launches 2–12 raise it to 1–11 and hide
		// it, launch 12 (value 11) deletes the key, and launch 13 stores 0 again, so the panel
		// appears once every 12 starts.
		if (PlayerPrefs.HasKey("GreenlightCounter")) {
			PlayerPrefs.SetInt("GreenlightCounter", PlayerPrefs.GetInt("GreenlightCounter") + 1);
			if (PlayerPrefs.GetInt("GreenlightCounter") > 0) this.gameObject.SetActive(false);
			if (PlayerPrefs.GetInt("GreenlightCounter") > 10) {
				PlayerPrefs.DeleteKey("GreenlightCounter");
				PlayerPrefs.Save();
			}
		} else {
			PlayerPrefs.SetInt("GreenlightCounter", 0);
			PlayerPrefs.Save();
		}

		// On a device whose stored UID does not match, the counter is discarded so the next start
		// begins again from the "no key" branch.
		if (!ObscuredPrefs.HasKey("UID") || !ObscuredPrefs.GetString("UID").Equals(SystemInfo.deviceUniqueIdentifier)) {
			PlayerPrefs.DeleteKey("GreenlightCounter");
			PlayerPrefs.Save();
		}
	}

	public void DoNotShowAgain() {
		PlayerPrefs.SetInt("GreenlightDoNotShowAgain", 1);
		PlayerPrefs.DeleteKey("GreenlightCounter");
		PlayerPrefs.Save();
		this.gameObject.SetActive(false);
	}

	public void Vote() {
		PlayerPrefs.SetInt("GreenlightDoNotShowAgain", 1);
		PlayerPrefs.DeleteKey("GreenlightCounter");
		PlayerPrefs.Save();
		this.gameObject.SetActive(false);
		Application.OpenURL("http://steamcommunity.com/sharedfiles/filedetails/?id=394670221");
	}

	public void RemindMeLater() {
		this.gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update () {
	}
}
