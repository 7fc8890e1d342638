/*
 * Plays random clips from the list one after another, with a random pause between them, but only
 * while the sky system's time lies inside the timeFrom–timeTo window. The window may wrap past
 * midnight: timeFrom 0.8 and timeTo 0.2 play after 0.8 or before 0.2.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Audio/Ambience Random Sound")]
[RequireComponent(typeof(AudioSource))]
public class AmbienceRandomSound : MonoBehaviour
{
	public AudioClip[] clips = new AudioClip[1];
	public float fromStartDelay;
	public float timeFrom;
	public float timeTo = 1;
	public float nextClipDelayMin;
	public float nextClipDelayMax;
	private AudioSource au;
	
	public virtual void OnEnable (){
	au = audio;
	au.loop = false;
	au.playOnAwake = false;
	StartCoroutine(PlayAudio());
	}
	
	public virtual IEnumerator PlayAudio (){
	yield return new WaitForSeconds (fromStartDelay);
		while (true){
		if((timeFrom < timeTo && LevelStatus.skySystem.time > timeFrom && LevelStatus.skySystem.time < timeTo) || timeFrom >= timeTo && (LevelStatus.skySystem.time > timeFrom || LevelStatus.skySystem.time < timeTo)){
		au.clip = clips[Random.Range(0, clips.Length)];
		au.Play();
		// Waits for the clip to end plus a random gap; outside the window the loop checks again
		// every frame.
		yield return new WaitForSeconds (au.clip.length + Random.Range(nextClipDelayMin, nextClipDelayMax));
		}
		else{yield return null;}
		}
	}
}
