using UnityEngine;

[RequireComponent (typeof (SphereCollider))]
[RequireComponent (typeof (AudioSource))]

public class RadiationArea : MonoBehaviour {

	public AudioClip[] geigerSounds;

	private AudioSource audioSource;
	// Use this for initialization
	void Awake () {
		audioSource = gameObject.GetComponent<AudioSource> ();
		// Audible range is set to the collider's radius so the geiger sound reaches as far as the
		// zone.
		audioSource.maxDistance = gameObject.GetComponent<SphereCollider>().radius;

	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public AudioSource GetAudioSource () {
		return audioSource;
	}
}
