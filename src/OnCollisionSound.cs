/*
 * Plays impact and rolling sounds for this rigidbody from its collisions. An impact faster than 2
 * units per second plays a random one-shot: a weak clip against objects tagged SmallThing, a
 * regular clip otherwise. Contact faster than 0.15 starts a looping move clip at half the stored
 * volume, and slower contact or separation pauses it. StopSound fully stops the paused loop after
 * ten seconds unless it has resumed. The stop flag lets only one StopSound wait at a time.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Shooter Engine/Audio/On Collision Triggered Sound")]

public class OnCollisionSound : MonoBehaviour {

	public AudioClip[] weakHitSound;

	public AudioClip[] hitSound;

	public AudioClip[] moveSound;

	private AudioSource au;
	private bool stop;
	private float vol;

	void OnEnable() {
		au = audio;
		au.loop = true;
		au.playOnAwake = false;
		// vol is the baseline volume; the source's volume differs from it only after the move loop
		// halves it.
		vol = au.volume;
	}

	void OnCollisionEnter ( Collision collision ) {
		if( weakHitSound.Length == 0 && hitSound.Length == 0 )
			return;

		if( collision.transform.tag == "SmallThing" ) {
			if( collision.relativeVelocity.magnitude > 2 && weakHitSound.Length != 0 ) {
				// With vol 0.8, once the move loop has set the volume to 0.4 the scale is 0.8;
				// otherwise it is 0.5. Either is multiplied by AudioListener.volume.
				au.PlayOneShot( weakHitSound[ Random.Range( 0, weakHitSound.Length ) ], ( au.volume != vol ? vol : 0.5f ) * AudioListener.volume );
			}
		}
		else if( collision.transform.tag != "SmallThing" ) {
			if( collision.relativeVelocity.magnitude > 2 && hitSound.Length != 0 )
				au.PlayOneShot( hitSound[ Random.Range( 0, hitSound.Length ) ], ( au.volume != vol ? vol / 0.5f : 1 ) * AudioListener.volume );
		}
	}
		
	void OnCollisionStay ( Collision collision ) {
		if( moveSound.Length == 0 )
			return;

		if( !au.isPlaying ) {
			if( collision.relativeVelocity.magnitude > 0.15f ) {
				au.clip = moveSound[ Random.Range( 0, moveSound.Length ) ];
				au.volume = vol * 0.5f;
				au.Play();
			}
		}
		else if( au.isPlaying ) {
			if( collision.relativeVelocity.magnitude <= 0.15f ) {
				// The loop is paused rather than stopped, so it can resume from the same spot if
				// motion picks up within the ten seconds.
				au.Pause();
				
				if( !stop )
					StartCoroutine(StopSound());
			}
		}
	}

	void OnCollisionExit () {
		if( moveSound.Length == 0 )
			return;

		au.Pause();
		
		if( !stop )
			StartCoroutine(StopSound());
	}
	
	public IEnumerator StopSound() {
		stop = true;
		yield return new WaitForSeconds( 10 );
		// Stops only if nothing resumed the loop during the wait.
		if( !au.isPlaying )
			au.Stop();
		stop = false;
	}
}
