/*
 * Plays a clip with random pitch, taken from paired near and far arrays by one shared random
 * index. The clip choice depends on whether the current camera is within distanceThreshold.
 * PlayAudio draws the index and plays. Update reassigns the clip for that index every frame, so it
 * follows the camera's distance.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Shooter Engine/Audio/Distance Random Sound")]

public class DistanceRandomSound : MonoBehaviour {

	public AudioClip[] nearSounds = new AudioClip[1];
	public AudioClip[] farSounds = new AudioClip[1];

	public float distanceThreshold = 50;

	public float pitchMin = 0.9f;
	public float pitchMax = 1.1f;

	public bool playAudio;

	private Transform t;
	private AudioSource au;

	private int randomNum;

	void OnEnable () {
		t = transform;
		au = audio;

		if( playAudio )
			PlayAudio();
	}

	public void PlayAudio() {
		au.pitch = Random.Range( pitchMin, pitchMax );

		// The index is bounded by the shorter array, so the same index is valid in both.
		randomNum = Random.Range( 0, Mathf.Min( nearSounds.Length, farSounds.Length ) );

		// With no current camera, the clip already on the source is left in place.
		if( LevelStatus.currCamera != null ) {

			if( Vector3.Distance( LevelStatus.currCamera.position , t.position ) < distanceThreshold )
				au.clip = nearSounds[ randomNum ];
			else
				au.clip = farSounds[ randomNum ];
		}

		au.Play();
	}

	void Update () {
		if( LevelStatus.currCamera != null ) {
			
			if( Vector3.Distance( LevelStatus.currCamera.position , t.position ) < distanceThreshold )
				au.clip = nearSounds[ randomNum ];
			else
				au.clip = farSounds[ randomNum ];
		}
	}
	
}
