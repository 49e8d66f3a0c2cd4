/*
 * Plays an ambient clip that matches day or night, using the hour of the TOD_Sky component found
 * on the "Sky Dome" object. Start caches the audio sources, light and sky, and sets the initial
 * day and night flags. Update then re-tests the hour each frame. On the shared audioSource it
 * starts the matching clip once per period.
 */
using UnityEngine;
using System;

public class AmbienceSound : MonoBehaviour
{	
	public AudioClip daySound;
	public AudioClip nightSound;
	public AudioClip[] thunderSounds;
	
	private AudioSource audioSource;
	private AudioSource audioSourceThunder;
	private Light light;
	private TOD_Sky todSky;
	private bool isDay;
	private bool isNight;
	/// <summary>
	/// Set once the day clip has been started for the current day period. The night branch clears
	/// it, so the next day starts the clip again.
	/// </summary>
	private bool daySoundStarted;
	private bool nightSoundStarted;
	private float thunderDelta;
	private float thunderMaxDelta;
	private float timeMult = 1;
	
	void Start ()
	{
		audioSource = GetComponent<AudioSource>();
		// Child 0 must carry both an AudioSource and a Light.
		audioSourceThunder = transform.GetChild(0).GetComponent<AudioSource>();
		light = transform.GetChild(0).GetComponent<Light>();
		todSky = GameObject.Find("Sky Dome").GetComponent<TOD_Sky>();
		
		if(todSky.Cycle.Hour >= 8 && todSky.Cycle.Hour <= 20)
		{
			isDay = true;
			isNight = false;
		}
		
		if(todSky.Cycle.Hour < 8 || todSky.Cycle.Hour > 20)
		{
			isDay = false;
			isNight = true;
		}
		
		thunderMaxDelta = UnityEngine.Random.Range(timeMult * 20f, timeMult * 30f);
	}

	void Update ()
	{
		// Day spans hours 8 through 20 inclusive. The two tests are exact complements, so each
		// frame takes exactly one branch. For example, hour 21 fails the "<= 20" test and takes
		// the night branch.
		if(todSky.Cycle.Hour >= 8 && todSky.Cycle.Hour <= 20)
		{
			isDay = true;
			isNight = false;
			nightSoundStarted = false;

			if(!daySoundStarted)
			{
				if(daySound)
				{
					audioSource.clip = daySound;
					audioSource.Play();
				}
				
				daySoundStarted = true;
			}
		}
		
		if(todSky.Cycle.Hour < 8 || todSky.Cycle.Hour > 20)
		{
			isDay = false;
			isNight = true;
			daySoundStarted = false;
			
			if(!nightSoundStarted)
			{
				if(nightSound)
				{
					audioSource.clip = nightSound;
					audioSource.Play();
				}
				
				nightSoundStarted = true;
			}
		}
	}
}
