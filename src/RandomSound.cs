/*
 * When enabled, picks a random clip and a pitch within the inspector range, and plays only if
 * playAudio is set. PlayAudio rolls both again before each play, so repeated calls can differ.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Shooter Engine/Audio/Random Sound")]

public class RandomSound : MonoBehaviour {

	public AudioClip[] sounds = new AudioClip[1];

	public float pitchMin = 0.9f;
	public float pitchMax = 1.1f;

	public bool playAudio;

	private AudioSource au;

	void OnEnable () {
		au = audio;

		au.pitch = Random.Range( pitchMin, pitchMax );
		// The clip is assigned even when not played, so the source holds one for a later Play.
		au.clip = sounds[ Random.Range( 0, sounds.Length ) ];

		if( playAudio )
			PlayAudio();
	}

	public void PlayAudio() {
		au.pitch = Random.Range( pitchMin, pitchMax );
		au.clip = sounds[ Random.Range( 0, sounds.Length ) ];
		
		au.Play();
	}
}
