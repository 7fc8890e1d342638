/*
 * Crossfades between a fight track and a background track depending on LevelStatus.fight. Start
 * mutes both sources, sets them to loop and gives each a random clip. Update then eases each
 * source's volume toward a target with SmoothDamp. The targets are the source's starting volume
 * times GameStatus.musicVolume. Two timers make the incoming side wait mixInterval seconds, and
 * the changed flag makes a side pick a new random clip only when play switches over to it. While
 * paused, below half time scale, during the intro or at zero music volume, both playing sources
 * are muted and paused.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Audio/Background Music")]

public class BackgroundMusic : MonoBehaviour {

	public AudioClip[] fightMusic;
	public AudioSource fightMusicSource;

	public AudioClip[] backMusic;
	public AudioSource backMusicSource;

	/// <summary>
	/// Smoothing time in seconds passed to SmoothDamp, so a fade takes roughly this long.
	/// </summary>
	public  float mixTime = 2;
	public float mixInterval = 1;

	[HideInInspector] public bool pause;

	/// <summary>
	/// Set true after the background side runs and false after the fight side runs; each side
	/// checks it to tell whether play just switched to it.
	/// </summary>
	private bool changed;

	/// <summary>
	/// Inspector volumes captured in Start, because Start zeroes the sources and every fade needs a
	/// ceiling.
	/// </summary>
	private float origFightVolume = 1;
	private float origBackVolume = 1;

	private float currFightVolume;
	private float currBackVolume;

	private float fVelocity;
	private float bVelocity;

	/// <summary>
	/// Both timers start at -1 so the first check against Time.time passes at once.
	/// </summary>
	private float mixFightTimer = -1;
	private float mixBackTimer = -1;

	void Start () {
		if( fightMusicSource == null && backMusicSource == null ) {
			Debug.Log("No AudioSource was assigned for BackgroundMusic script!");
			enabled = false;
			return;
		}

		if( fightMusic.Length != 0 && fightMusicSource != null ) {
			origFightVolume = fightMusicSource.volume;
			fightMusicSource.volume = 0;
			fightMusicSource.loop = true;
			fightMusicSource.playOnAwake = false;
			fightMusicSource.clip = fightMusic[ Random.Range( 0, fightMusic.Length ) ];
		}
		if( backMusic.Length != 0 && backMusicSource != null ) {
			origBackVolume = backMusicSource.volume;
			backMusicSource.volume = 0;
			backMusicSource.loop = true;
			backMusicSource.playOnAwake = false;
			backMusicSource.clip = backMusic[ Random.Range( 0, backMusic.Length ) ];
		}
	}

	void Update () {
		if( pause || Time.timeScale <= 0.5f || LevelStatus.introIsPlaying || GameStatus.musicVolume == 0 ) {
			if( fightMusicSource != null && fightMusicSource.isPlaying ) {
				fightMusicSource.volume = 0;
				fightMusicSource.Pause();
			}
			if( backMusicSource != null && backMusicSource.isPlaying ) {
				backMusicSource.volume = 0;
				backMusicSource.Pause();
			}
			return;
		}
		else {
			// Easing runs before the targets below are updated, so a new target takes effect from
			// the next frame.
			if( fightMusicSource != null )
				fightMusicSource.volume = Mathf.SmoothDamp( fightMusicSource.volume, currFightVolume, ref fVelocity, mixTime );

			if( backMusicSource != null )
				backMusicSource.volume = Mathf.SmoothDamp( backMusicSource.volume, currBackVolume, ref bVelocity, mixTime );

			if( LevelStatus.fight ) {
				currBackVolume = 0;
				// Every fight frame pushes mixBackTimer ahead by mixInterval. With mixInterval 1,
				// if fight ends at t=10, the background track comes back only after t=11.
				if( Time.time > mixFightTimer ) {
					currFightVolume = origFightVolume * GameStatus.musicVolume;

					if( fightMusic.Length != 0 && fightMusicSource != null ) {
						// changed being true means the background side ran since the last fight,
						// so a fresh fight clip is drawn.
						if( changed )
							fightMusicSource.clip = fightMusic[ Random.Range( 0, fightMusic.Length ) ];

						if( !fightMusicSource.isPlaying )
							fightMusicSource.Play();
					}
					changed = false;
				}
				mixBackTimer = Time.time + mixInterval;
			}
			else {
				currFightVolume = 0;
				if( Time.time > mixBackTimer ) {
					currBackVolume = origBackVolume * GameStatus.musicVolume;
					if( backMusic.Length != 0 && backMusicSource != null ) {
						// A clip is drawn only when the fight side ran last, so a background track
						// that keeps playing is not swapped out every frame.
						if( !changed )
							backMusicSource.clip = backMusic[ Random.Range( 0, backMusic.Length ) ];

						if( !backMusicSource.isPlaying )
							backMusicSource.Play();
					}
					changed = true;
					// mixFightTimer is only refreshed while the background side is active, so
					// fight music waits mixInterval after the last background frame.
					mixFightTimer = Time.time + mixInterval;
				}
			}
		}
	}
}
