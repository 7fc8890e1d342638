/*
 * Crossfades looping day and night ambience by the sky system's time of day, and registers itself
 * with LevelStatus.skySystem in Start. Start moves the day window's start and end earlier by half
 * the mix time, converted to a fraction of a game day. SetupSounds then sets the volume of
 * whichever phase is current directly, with no fade. Update eases each source toward its target
 * with SmoothDamp. The incoming side waits half of mixTime, and the changed flag picks a fresh
 * random clip only when the phase switches. At zero time scale both sources are paused.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Audio/Day Night Sounds")]

public class DayNightSounds : MonoBehaviour {

	public AudioClip[] daySounds;
	public AudioSource daySoundsSource;

	public AudioClip[] nightSounds;
	public AudioSource nightSoundsSource;

	public float mixTime = 30;

	private bool changed;

	/// <summary>
	/// Sky time strictly between these two values counts as day; Start recomputes both.
	/// </summary>
	private float dayStartTime = 0.25f;
	private float dayEndTime = 0.75f;

	private float origDayVolume = 1;
	private float origNightVolume = 1;

	private float currDayVolume;
	private float currNightVolume;

	private float dVelocity;
	private float nVelocity;

	private float mixDayTimer = -1;
	private float mixNightTimer = -1;

	void Start () {
		if( daySoundsSource == null && nightSoundsSource == null ) {
			Debug.Log("No AudioSource was assigned for DayNightSounds script!");
			enabled = false;
			return;
		}

		LevelStatus.skySystem.soundsScript = this;

		if( daySounds.Length != 0 && daySoundsSource != null ) {
			origDayVolume = daySoundsSource.volume;
			daySoundsSource.loop = true;
			daySoundsSource.playOnAwake = false;
			daySoundsSource.clip = daySounds[ Random.Range( 0, daySounds.Length ) ];
		}
		if( nightSounds.Length != 0 && nightSoundsSource != null ) {
			origNightVolume = nightSoundsSource.volume;
			nightSoundsSource.loop = true;
			nightSoundsSource.playOnAwake = false;
			nightSoundsSource.clip = nightSounds[ Random.Range( 0, nightSounds.Length ) ];
		}

		// speedDif is how many times faster the sky clock runs than real time.
		float secondsInDay = 24 * 3600;
		float speedDif = secondsInDay / LevelStatus.skySystem.dayInterval;

		// mixTime / 3600 turns seconds into hours, 0.5 halves the fade, speedDif turns it into
		// game hours and / 24 into a day fraction. With dayInterval 1440 and mixTime 30, speedDif
		// is 60, the shift is 0.0104 and dayStartTime is about 0.2396.
		dayStartTime = 0.25f - mixTime / 3600 * 0.5f * speedDif / 24;
		dayEndTime = 0.75f - mixTime / 3600 * 0.5f * speedDif / 24;

		// Runs after the window is computed, so the starting phase matches the shifted bounds.
		SetupSounds();
	}

	void Update () {
		if( Time.timeScale == 0 ) {
			if( daySoundsSource != null && daySoundsSource.isPlaying )
				daySoundsSource.Pause();
			
			if( nightSoundsSource != null && nightSoundsSource.isPlaying )
				nightSoundsSource.Pause();

			return;
		}

		if( daySoundsSource != null )
			daySoundsSource.volume = Mathf.SmoothDamp( daySoundsSource.volume, currDayVolume, ref dVelocity, mixTime );

		if( nightSoundsSource != null )
			nightSoundsSource.volume = Mathf.SmoothDamp( nightSoundsSource.volume, currNightVolume, ref nVelocity, mixTime );

		// Each day frame pushes mixNightTimer ahead, so night sounds start only after night has
		// lasted half of mixTime.
		if( LevelStatus.skySystem.time > dayStartTime && LevelStatus.skySystem.time < dayEndTime ) {

			currNightVolume = 0;
			if( Time.time > mixDayTimer ) {
				currDayVolume = origDayVolume;

				if( daySounds.Length != 0 && daySoundsSource != null ) {
					// changed being true means night ran last, so a new day clip is drawn on the
					// switch.
					if( changed )
						daySoundsSource.clip = daySounds[ Random.Range( 0, daySounds.Length ) ];

					if( !daySoundsSource.isPlaying )
						daySoundsSource.Play();
				}

				changed = false;
			}
			mixNightTimer = Time.time + mixTime * 0.5f;
		}
		else {
			currDayVolume = 0;
			if( Time.time > mixNightTimer ) {
				currNightVolume = origNightVolume;
				if( nightSounds.Length != 0 && nightSoundsSource != null ) {
					if( !changed )
						nightSoundsSource.clip = nightSounds[ Random.Range( 0, nightSounds.Length ) ];

					if( !nightSoundsSource.isPlaying )
						nightSoundsSource.Play();
				}
				changed = true;
				mixDayTimer = Time.time + mixTime * 0.5f;
			}
		}
	}

	/// <summary>
	/// Sets volumes outright instead of fading them, and sets the current phase's timer to now so
	/// Update starts that source on a following frame.
	/// </summary>
	public void SetupSounds() {
		if( LevelStatus.skySystem.time > dayStartTime && LevelStatus.skySystem.time < dayEndTime ) {
			if( daySoundsSource != null ) daySoundsSource.volume = origDayVolume;
			if( nightSoundsSource != null ) nightSoundsSource.volume = 0;
			mixDayTimer = Time.time;
		}
		else {
			if( daySoundsSource != null ) daySoundsSource.volume = 0;
			if( nightSoundsSource != null ) nightSoundsSource.volume = origNightVolume;
			mixNightTimer = Time.time;
		}
	}
		
}
