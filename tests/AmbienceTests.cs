/*
 * Scene tests for the ambient sound scripts: a day/night cross-fade driven by the sky clock,
 * random loops limited to a time-of-day window, sounds that switch between near and far clips with
 * camera distance, and trigger zones that play a clip on entry. The sky comes from SkyTests.Sky
 * with a start time and the player from MovementTests.FpsPlayer. Tests either step frames or move
 * the sky clock directly with SetTime, then read the AudioSources.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AmbienceTests : SceneTest
{
	/// <summary>
	/// Shared clip pools; the Subset checks below require every clip the script picks to come from
	/// these.
	/// </summary>
	static readonly AudioClip[] days = { new AudioClip("birds", 3f), new AudioClip("wind", 3f), new AudioClip("bees", 3f) };
	static readonly AudioClip[] nights = { new AudioClip("crickets", 3f), new AudioClip("owl", 3f), new AudioClip("frogs", 3f) };

	static DayNightSounds Ambience(bool daySource, bool nightSource)
	{
		DayNightSounds sounds = new GameObject("Ambience", typeof(DayNightSounds)).GetComponent<DayNightSounds>();
		sounds.daySounds = days;
		sounds.nightSounds = nights;
		sounds.mixTime = 2f;
		// The day source's volume of 0.8 is the level its fade-in is expected to end at, while the
		// night source keeps the default of 1.
		if (daySource) { sounds.daySoundsSource = new GameObject("Day", typeof(AudioSource)).audio; sounds.daySoundsSource.volume = 0.8f; }
		if (nightSource) sounds.nightSoundsSource = new GameObject("Night", typeof(AudioSource)).audio;
		return sounds;
	}

	[Fact]
	public void Day_night_ambience_cross_fade()
	{
		MobileSkySystem sky = null;
		DayNightSounds sounds = null;
		Load(() => { sky = SkyTests.Sky(0.1f); sounds = Ambience(true, true); });
		AudioSource day = sounds.daySoundsSource, night = sounds.nightSoundsSource;
		Host.Frames(2);
		// Starting at sky time 0.1, the night source plays alone, looping at full volume.
		Assert.True(night.isPlaying && night.loop && !day.isPlaying);
		Assert.Equal(1f, night.volume, 2);
		Host.Frames(200);
		Assert.True(day.isPlaying);
		// With mixTime 2, 200 frames in both sources are partway through the cross-fade.
		Assert.InRange(day.volume, 0.1f, 0.7f);
		Assert.InRange(night.volume, 0.1f, 0.9f);
		Host.Frames(200);
		Assert.Equal(0.8f, day.volume, 1);
		Assert.Equal(0f, night.volume, 1);
		HashSet<AudioClip> dayClips = new HashSet<AudioClip>(), nightClips = new HashSet<AudioClip>();
		for (int i = 0; i < 6; i++)
		{
			// Six rounds of 1000 frames sample the clip in use, which must change at least once on
			// each source.
			Host.Frames(500);
			nightClips.Add(night.clip);
			Host.Frames(500);
			dayClips.Add(day.clip);
		}
		Assert.True(dayClips.Count > 1 && nightClips.Count > 1);
		Assert.Subset(new HashSet<AudioClip>(days), dayClips);
		Assert.Subset(new HashSet<AudioClip>(nights), nightClips);
		// SetTime applies the volumes at once, without a frame being stepped.
		sky.SetTime(0.9f);
		Assert.Equal(0f, day.volume);
		Assert.Equal(1f, night.volume);
		// A time scale of 0 is expected to stop both sources on the next frame.
		Time.timeScale = 0f;
		Host.Frames(1);
		Assert.False(day.isPlaying || night.isPlaying);
		NoExceptions();
	}

	[Fact]
	public void Day_night_ambience_with_one_source_or_none()
	{
		MobileSkySystem sky = null;
		DayNightSounds dayOnly = null, none = null;
		Load(() => { sky = SkyTests.Sky(0.5f); dayOnly = Ambience(true, false); none = Ambience(false, false); });
		Host.Frames(2);
		// An object with no source logs this message and disables itself, while the day-only one
		// plays normally.
		Assert.Contains("No AudioSource was assigned for DayNightSounds script!", Host.Log);
		Assert.False(none.enabled);
		Assert.True(dayOnly.daySoundsSource.isPlaying);
		sky.SetTime(0.9f);
		Assert.Equal(0f, dayOnly.daySoundsSource.volume);
		Host.Frames(10);
		NoExceptions();
	}

	static AmbienceRandomSound Loop(string name, float from, float to)
	{
		AmbienceRandomSound loop = new GameObject(name, typeof(AmbienceRandomSound)).GetComponent<AmbienceRandomSound>();
		// Two 0.5 s clips named after the loop, with a gap of 0.2 to 0.4 s between them.
		loop.clips = new[] { new AudioClip(name + "1", 0.5f), new AudioClip(name + "2", 0.5f) };
		loop.timeFrom = from;
		loop.timeTo = to;
		loop.nextClipDelayMin = 0.2f;
		loop.nextClipDelayMax = 0.4f;
		return loop;
	}

	[Fact]
	public void Ambience_loop_limited_to_a_time_window()
	{
		MobileSkySystem sky = null;
		AmbienceRandomSound night = null, noon = null;
		Load(() =>
		{
			sky = SkyTests.Sky(0.1f);
			// From 0.8 to 0.2 wraps past midnight; fromStartDelay keeps it silent through the
			// first 45 frames even though 0.1 lies inside its window.
			night = Loop("Crickets", 0.8f, 0.2f);
			night.fromStartDelay = 1f;
			noon = Loop("Birds", 0.3f, 0.6f);
		});
		Host.Frames(45);
		Assert.False(night.audio.isPlaying);
		int starts = 0;
		HashSet<AudioClip> played = new HashSet<AudioClip>();
		bool was = false, noonPlayed = false;
		for (int i = 0; i < 1000; i++)
		{
			Host.Frames(1);
			float t = sky.time;
			if (night.audio.isPlaying)
			{
				// A margin of 0.03 past each window end allows a clip started just before the end
				// to finish.
				Assert.True(t < 0.23f || t > 0.8f, "night loop at " + t);
				// Only starts are counted, the frames where playing begins after a silent frame.
				if (!was) starts++;
				played.Add(night.audio.clip);
			}
			was = night.audio.isPlaying;
			if (noon.audio.isPlaying) { Assert.InRange(t, 0.3f, 0.63f); noonPlayed = true; }
		}
		Assert.InRange(starts, 8, 20);
		Assert.Equal(2, played.Count);
		Assert.True(noonPlayed);
		NoExceptions();
	}

	[Fact]
	public void Near_far_random_sound()
	{
		AudioClip[] near = { new AudioClip("thunder near", 2f), new AudioClip("crack near", 2f) };
		AudioClip[] far = { new AudioClip("thunder far", 2f), new AudioClip("crack far", 2f) };
		Transform cam = null;
		DistanceRandomSound storm = null, later = null;
		Load(() =>
		{
			cam = new GameObject("Main Camera", typeof(Camera)).transform;
			cam.tag = "MainCamera";
			new GameObject("Level", typeof(LevelStatus));
			storm = new GameObject("Storm", typeof(DistanceRandomSound)).GetComponent<DistanceRandomSound>();
			storm.nearSounds = near; storm.farSounds = far;
			storm.playAudio = true;
			storm.transform.position = new Vector3(0f, 0f, 30f);
			later = new GameObject("Later", typeof(DistanceRandomSound)).GetComponent<DistanceRandomSound>();
			later.nearSounds = near; later.farSounds = far;
			later.transform.position = new Vector3(0f, 0f, 80f);
		});
		AudioSource au = storm.audio;
		Assert.True(au.isPlaying);
		// playAudio plays at load without a frame stepped, and the clip picked must be a near one;
		// its index is then followed into the far list.
		int pick = System.Array.IndexOf(near, au.clip);
		Assert.True(pick >= 0);
		Assert.InRange(au.pitch, 0.9f, 1.1f);
		cam.position = new Vector3(0f, 0f, -40f);
		// At z -40 the camera is 70 units from the storm, so the same pick switches to its far
		// clip; back at the origin it is 30 away and near again.
		Host.Frames(1);
		Assert.Equal(far[pick], au.clip);
		cam.position = Vector3.zero;
		Host.Frames(1);
		Assert.Equal(near[pick], au.clip);
		Assert.False(later.audio.isPlaying);
		later.BroadcastMessage("PlayAudio");
		Assert.True(later.audio.isPlaying);
		// The later sound waits for the PlayAudio message and then picks a far clip, being 80
		// units from the camera.
		Assert.Contains(later.audio.clip, far);
		NoExceptions();
	}

	[Fact]
	public void Sound_zone()
	{
		AudioClip creak = new AudioClip("creak", 1f);
		Player player = null;
		GameObject once = null, every = null, crate = null;
		Load(() =>
		{
			player = MovementTests.FpsPlayer();
			once = new GameObject("Floorboards", typeof(BoxCollider), typeof(TriggeredSound));
			once.GetComponent<TriggeredSound>().sound = creak;
			every = new GameObject("Door Bell", typeof(BoxCollider), typeof(TriggeredSound));
			every.GetComponent<TriggeredSound>().sound = creak;
			every.GetComponent<TriggeredSound>().oneTimeUse = false;
			crate = new GameObject("Crate", typeof(BoxCollider));
		});
		Host.Frames(1);
		// A crate entering does nothing; only the player sets the sound off.
		Host.Trigger(crate, once);
		Assert.False(once.audio.isPlaying);
		Host.Trigger(player.gameObject, once);
		Host.Trigger(player.gameObject, every);
		Assert.True(once.audio.isPlaying && every.audio.isPlaying);
		Assert.Equal(creak, once.audio.clip);
		Host.Frames(25);
		Host.Trigger(player.gameObject, every);
		// Re-entering after 25 frames does not restart the clip already playing, so its time is
		// past 0.4.
		Assert.True(every.audio.time > 0.4f);
		Host.Frames(30);
		Host.Trigger(player.gameObject, once);
		Host.Trigger(player.gameObject, every);
		// Once the 1 s clip has ended, the one-time zone stays silent and the repeating one plays
		// again.
		Assert.False(once.audio.isPlaying);
		Assert.True(every.audio.isPlaying);
		NoExceptions();
	}
}
