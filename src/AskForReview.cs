/*
 * Shows the Android review prompt through Prime31's EtceteraAndroid when the component starts,
 * with Russian or English text chosen by the ValmerexLanguage player preference. OnEnable and
 * OnDisable attach and detach three handlers on EtceteraAndroidManager's review events, and each
 * handler only logs the event's name.
 */
using UnityEngine;
using Prime31;

public class AskForReview : MonoBehaviour
{
	
	
	// Use this for initialization
	void Start ()
	{
		// Only the exact value "Russian" selects the Russian text; any other stored value gets the
		// English prompt.
		if(PlayerPrefs.GetString("ValmerexLanguage").Equals("Russian"))
			EtceteraAndroid.askForReview( 3, 3, 96, "Понравилась игра?", "Ваша оценка в 5 ЗВЁЗД поможет нам выпускать обновления каждую неделю!", false);
		else
			EtceteraAndroid.askForReview( 3, 3, 96, "Enjoying The Survivor?", "5-STAR rating from you help us provide weekly updates!", false);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	void OnEnable()
	{
		EtceteraAndroidManager.askForReviewDontAskAgainEvent += askForReviewDontAskAgainEvent;
		EtceteraAndroidManager.askForReviewRemindMeLaterEvent += askForReviewRemindMeLaterEvent;
		EtceteraAndroidManager.askForReviewWillOpenMarketEvent += askForReviewWillOpenMarketEvent;
	}
	
	
	void OnDisable()
	{
		// Removing the handlers here stops the static manager events from calling into this
		// component after it is disabled or destroyed.
		EtceteraAndroidManager.askForReviewDontAskAgainEvent -= askForReviewDontAskAgainEvent;
		EtceteraAndroidManager.askForReviewRemindMeLaterEvent -= askForReviewRemindMeLaterEvent;
		EtceteraAndroidManager.askForReviewWillOpenMarketEvent -= askForReviewWillOpenMarketEvent;
	}


	void askForReviewDontAskAgainEvent()
	{
		Debug.Log( "askForReviewDontAskAgainEvent");
	}


	void askForReviewRemindMeLaterEvent()
	{
		Debug.Log( "askForReviewRemindMeLaterEvent");
	}


	void askForReviewWillOpenMarketEvent()
	{
		Debug.Log( "askForReviewWillOpenMarketEvent");
	}
}
