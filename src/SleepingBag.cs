/*
 * Lets the player sleep through the night, fast-forwarding the sky clock and refilling health,
 * stamina and mind. Sleep only starts when the stored "UID" matches this device's identifier and
 * the hour is 21 or later, or before 8; otherwise it shows an alert or HUD message in the language
 * set in PlayerPrefs. Once sleepFlag is set, Update drives the clock and stats every frame until
 * morning, and Start must have found the sky and player before either runs.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class SleepingBag : MonoBehaviour {
	private TOD_Sky todSky;
	private vp_FPPlayerEventHandler playerEventHandler;

	private float healthDelta;
	private float staminaDelta;
	private float mindDelta;
	private float hourDelta;
	private bool sleepFlag;

	// Use this for initialization
	void Start () {
		todSky = GameObject.Find ("Sky Dome").GetComponent<TOD_Sky> ();
		playerEventHandler = GameObject.Find ("AdvancedPlayer").GetComponent<vp_FPPlayerEventHandler> ();

	}
	
	// Update is called once per frame
	void Update () {
		if (sleepFlag) {
			// Stats rise 5 per real second from the values read when sleep began; health 40
			// becomes 60 after four seconds.
			healthDelta+=Time.deltaTime*5.0f;
			staminaDelta+=Time.deltaTime*5.0f;
			mindDelta+=Time.deltaTime*5.0f;
			hourDelta+=Time.deltaTime;

			// The clock advances one hour per real second and wraps to 0 at 24: starting at 22, it
			// wraps after 2 s and sleep ends about 8 s later, at hour 8.
			todSky.Cycle.Hour = hourDelta;
			if (hourDelta >= 24) {
				hourDelta = 0;
			}

			playerEventHandler.Health.Set.Invoke (healthDelta);
			playerEventHandler.Stamina.Set.Invoke (staminaDelta);
			playerEventHandler.Mind.Set.Invoke (mindDelta);

			// Reaching daytime (8 to before 21) clears all counters and ends sleep.
			if (todSky.Cycle.Hour < 21.0f && todSky.Cycle.Hour >= 8.0f) {
				healthDelta = 0.0f;
				staminaDelta = 0.0f;
				mindDelta = 0.0f;
				hourDelta = 0.0f;
				sleepFlag = false;
			}
		}
	}

	void Sleep () {

		if (!ObscuredPrefs.HasKey ("UID") || !ObscuredPrefs.GetString ("UID").Equals (SystemInfo.deviceUniqueIdentifier) ) {
			if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian")) {
				Prime31.EtceteraAndroid.showAlert("Внимание!", "Ваша копия игры не активирована!\r\nВы не можете использовать Cпальный мешок!", "Сохранить и активировать", "Отмена");
			} else {
				Prime31.EtceteraAndroid.showAlert("Attention!", "Your copy of the game is not activated!\r\nYou cannot use Sleeping Bag!", "Save and Activate", "Cancel");
			}
		}

		else if (todSky.Cycle.Hour >= 21.0f || todSky.Cycle.Hour < 8.0f) {
			hourDelta = todSky.Cycle.Hour;
			sleepFlag = true;
			healthDelta = playerEventHandler.Health.Get.Invoke ();
			staminaDelta = playerEventHandler.Stamina.Get.Invoke ();
			mindDelta = playerEventHandler.Mind.Get.Invoke ();
		} else {
			if (PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian")) {
				vp_GlobalEvent<string>.Send ("HUDText", "Вы можете спать только ночью!");
			} else {
				vp_GlobalEvent<string>.Send ("HUDText", "You can only sleep at night!");
			}
		}
	}

}
