/*
 * On Awake, records the AudioSource's volume, minDistance and maxDistance. Whenever its
 * maxDistance drops below the recorded value, the source is destroyed and a new one is added with
 * those three settings. The new component gets defaults for every other setting, clip included.
 * Each replacement logs a warning with the running count.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Audio/Forced AudioSource Restart")]
public class ForcedAudioSourceRestart : MonoBehaviour {

	private AudioSource au;

	private float vol;
	private float minDistance;
	private float maxDistance;

	private int counter;
	
	public void Awake () {
		au = audio;
		
		vol = au.volume;
		minDistance = au.minDistance;
		maxDistance = au.maxDistance;
	}

	void Update () {
		if( au.maxDistance < maxDistance ) {
			Destroy(audio);
			au = gameObject.AddComponent<AudioSource>();		
			au.volume = vol;
			au.minDistance = minDistance;
			au.maxDistance = maxDistance;
			counter += 1;
			Debug.LogWarning("Audio replaced on "+gameObject.name+" "+counter+" times");
		}
	}
}
