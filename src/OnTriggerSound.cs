/*
 * Produces the same impact and rolling sounds as OnCollisionSound but from trigger callbacks,
 * using this rigidbody's own speed instead of relative velocity. Impacts over 2 pick a weak or
 * regular one-shot depending on the SmallThing tag. Starting the move loop also needs the
 * collision flag, which OnCollisionStay sets and OnCollisionExit clears. Slow motion or leaving
 * the trigger pauses the loop, and StopSound stops it after ten seconds if it stays paused.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Shooter Engine/Audio/On Trigger Collision Sound")]
[RequireComponent(typeof(Rigidbody))]

public class OnTriggerSound : MonoBehaviour {
	public AudioClip[] weakHitSound;

	public AudioClip[] hitSound;

	public AudioClip[] moveSound;

	private Rigidbody rb;
	private AudioSource au;
	/// <summary>
	/// True while a physical collision is ongoing; it gates only the start of the move loop, not
	/// its pausing.
	/// </summary>
	private bool collision;
	private bool stop;
	private float vol;

	void OnEnable() {
		rb = rigidbody;
		au = audio;
		
		au.loop = true;
		au.playOnAwake = false;
		
		vol = au.volume;
	}
	
	void OnTriggerEnter ( Collider col ) {
		if( weakHitSound.Length == 0 && hitSound.Length == 0 )
			return;
		
		if( col.gameObject.tag == "SmallThing" ) {	
			// Uses this body's own speed, so a fast-moving trigger partner alone does not play a
			// hit.
			if( rb.velocity.magnitude > 2  && weakHitSound.Length != 0 ) {
				au.PlayOneShot( weakHitSound[ Random.Range( 0, weakHitSound.Length ) ], ( au.volume != vol ? vol : 0.5f ) * AudioListener.volume );
			}
		}
		else if( col.gameObject.tag != "SmallThing" ) {
			if( rb.velocity.magnitude > 2 && hitSound.Length != 0 )
				au.PlayOneShot( hitSound[ Random.Range( 0, hitSound.Length ) ], ( au.volume != vol ? vol / 0.5f : 1 ) * AudioListener.volume );
		}
	}
	void OnTriggerStay () {
		if( moveSound.Length == 0 )
			return;

		// When collision is false, a loop that is already playing still reaches the pause check
		// below.
		if( collision && !au.isPlaying ) {
			if( rb.velocity.magnitude > 0.15f ) {
				au.clip = moveSound[ Random.Range( 0, moveSound.Length ) ];
				au.volume = vol * 0.5f;
				au.Play();
			}
		}
		else if( au.isPlaying ) {
			if( rb.velocity.magnitude <= 0.15f ) {
				au.Pause();
				
				if( !stop )
					StartCoroutine(StopSound());
			}
		}
	}

	void OnTriggerExit () {
		if( moveSound.Length == 0 )
			return;

		au.Pause();
		
		if( !stop )
			StartCoroutine(StopSound());
	}

	void OnCollisionStay () {
		collision = true;
	}

	void OnCollisionExit () {
		collision = false;
	}
	
	public IEnumerator StopSound() {
		stop = true;
		yield return new WaitForSeconds( 10 );
		if( !au.isPlaying )
			au.Stop();
		stop = false;
	}
}
