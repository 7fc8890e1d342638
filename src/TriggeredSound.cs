/*
 * Plays the assigned clip when a collider carrying a Player component enters the trigger. It does
 * not restart a clip that is already playing. With oneTimeUse, every later entry is ignored.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Shooter Engine/Audio/Triggered Sound")]

public class TriggeredSound : MonoBehaviour {

	public AudioClip sound;

	public bool oneTimeUse = true;

	private bool used;

	void OnTriggerEnter ( Collider col ) {
		Player player = col.GetComponent<Player>();

		if( used || player == null )
			return;

		if( sound && !audio.isPlaying ) {
			audio.clip = sound;
			audio.Play();
		}

		// used is set even when nothing played because the source was busy or no clip was
		// assigned.
		if( oneTimeUse )
			used = true;
	}
}
