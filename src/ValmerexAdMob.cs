/*
 * Ad event handlers for banner and interstitial ads. Each handler only writes a console line
 * naming the event, plus the error text for failures, and the lifecycle methods are empty.
 */
using UnityEngine;
using Prime31;


public class ValmerexAdMob : MonoBehaviourGUI
{
	private bool _isBannerHidden = false;

	private TOD_Sky todSky;
	
	void Start()
	{

	}
	
	void OnDestroy()
	{
	}

    void OnEnable()
    {
    }


    void OnDisable()
    {
    }

    void receivedAdEvent()
	{		
		Debug.Log( "receivedAdEvent" );
	}
	
	
	void failedToReceiveAdEvent( string error )
	{
		Debug.Log( "failedToReceiveAdEvent: " + error );
	}


	/******** INTERSTITIAL STUFF ********/
	void interstitialReceivedAdEvent()
	{
		Debug.Log( "interstitialReceivedAdEvent" );
	}

	void interstitialFailedToReceiveAdEvent( string error )
	{
		Debug.Log( "interstitialFailedToReceiveAdEvent: " + error );
	}
}
