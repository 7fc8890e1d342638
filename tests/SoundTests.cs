/*
 * Tests the sound components in a loaded scene. RandomSound plays a random clip when it is enabled
 * or when it gets a PlayAudio message. OnCollisionSound and OnTriggerSound pick a one-shot hit
 * clip or a looping move clip from the contact speed, and ForcedAudioSourceRestart rebuilds an
 * AudioSource whose settings change. Each test builds its objects inside Load, drives the scene
 * with Host collisions, triggers and frame steps, and then checks the AudioSource state.
 */
using UnityEngine;
using Xunit;

public class SoundTests : SceneTest
{
	/// <summary>
	/// The three clips are shared by every test and are only compared by reference against oneShots
	/// and clip.
	/// </summary>
	static readonly AudioClip tick = new AudioClip("tick", 0.2f), bang = new AudioClip("bang", 0.5f), scrape = new AudioClip("scrape", 2f);

	[Fact]
	public void Random_one_shot_sound()
	{
		AudioClip[] shots = { new AudioClip("shot1", 1f), new AudioClip("shot2", 1f), new AudioClip("shot3", 1f) };
		// These are declared outside the Load lambda because the lambda assigns them and the
		// assertions read them after Load returns.
		RandomSound onEnable = null, onCall = null;
		Load(() =>
		{
			onEnable = new GameObject("Gunshot", typeof(RandomSound)).GetComponent<RandomSound>();
			onEnable.sounds = shots;
			// With playAudio set, the component is expected to start a clip as soon as it is
			// enabled. onCall leaves it unset and stays silent until it is asked to play.
			onEnable.playAudio = true;
			onCall = new GameObject("Alarm", typeof(RandomSound)).GetComponent<RandomSound>();
			onCall.sounds = shots;
		});
		Assert.True(onEnable.audio.isPlaying);
		Assert.Contains(onEnable.audio.clip, shots);
		// The pitch is expected to be randomised to between 0.9 and 1.1.
		Assert.InRange(onEnable.audio.pitch, 0.9f, 1.1f);
		Assert.False(onCall.audio.isPlaying);
		onCall.BroadcastMessage("PlayAudio");
		Assert.True(onCall.audio.isPlaying);
	}

	[Fact]
	public void Physics_impact_and_scrape_sounds()
	{
		GameObject barrel = null, floor = null, pebble = null;
		Load(() =>
		{
			barrel = new GameObject("Barrel", typeof(BoxCollider), typeof(OnCollisionSound));
			OnCollisionSound s = barrel.GetComponent<OnCollisionSound>();
			s.weakHitSound = new[] { tick }; s.hitSound = new[] { bang }; s.moveSound = new[] { scrape };
			floor = new GameObject("Floor", typeof(BoxCollider));
			pebble = new GameObject("Pebble", typeof(BoxCollider));
			// The SmallThing tag is what separates a weak hit from a normal one here. The pebble
			// and the floor are struck at the same speed.
			pebble.tag = "SmallThing";
		});
		AudioSource au = barrel.audio;
		Host.Collide(barrel, floor, new Vector3(0f, -5f, 0f));
		Host.Collide(barrel, pebble, new Vector3(0f, -5f, 0f));
		// Both impacts hit at a downward speed of 5, yet the floor gives bang and the SmallThing
		// pebble gives tick, recorded in that order.
		Assert.Equal(new[] { bang, tick }, au.oneShots);
		// A Stay contact with a sideways speed of 1 should start the move clip looping within the
		// next frames.
		Host.Collide(barrel, floor, new Vector3(1f, 0f, 0f), "Stay");
		Host.Frames(10);
		Assert.True(au.isPlaying && au.loop);
		Assert.Equal(scrape, au.clip);
		// Dropping the sliding speed to 0.1 stops playback but keeps the play position, so the
		// clip is paused rather than stopped.
		Host.Collide(barrel, floor, new Vector3(0.1f, 0f, 0f), "Stay");
		Assert.False(au.isPlaying);
		// After 400 paused frames the position is kept. After 110 more it is back to 0, so the
		// paused loop is reset somewhere between 400 and 510 frames.
		Host.Frames(400);
		Assert.True(au.time > 0f);
		Host.Frames(110);
		Assert.Equal(0f, au.time);
	}

	[Fact]
	public void Trigger_body_impact_and_scrape_sounds()
	{
		GameObject ball = null, wall = null, pebble = null;
		Load(() =>
		{
			ball = new GameObject("Ball", typeof(SphereCollider), typeof(OnTriggerSound));
			OnTriggerSound s = ball.GetComponent<OnTriggerSound>();
			s.weakHitSound = new[] { tick }; s.hitSound = new[] { bang }; s.moveSound = new[] { scrape };
			wall = new GameObject("Wall", typeof(BoxCollider));
			pebble = new GameObject("Pebble", typeof(BoxCollider));
			pebble.tag = "SmallThing";
		});
		AudioSource au = ball.audio;
		// On the trigger body, impact strength comes from this rigidbody velocity rather than from
		// a collision's relative velocity.
		ball.rigidbody.velocity = new Vector3(5f, 0f, 0f);
		Host.Trigger(ball, wall);
		Host.Trigger(ball, pebble);
		Assert.Equal(new[] { bang, tick }, au.oneShots);
		// A trigger Stay on its own does not start the scrape loop. It starts only after a
		// collision Stay has also been reported for the same wall.
		Host.Trigger(ball, wall, "Stay");
		Assert.False(au.isPlaying);
		Host.Collide(ball, wall, Vector3.zero, "Stay");
		Host.Trigger(ball, wall, "Stay");
		Assert.True(au.isPlaying);
		Assert.Equal(scrape, au.clip);
	}

	[Fact]
	public void Contact_sounds_skip_slow_contacts_and_pause_on_exit()
	{
		GameObject barrel = null, quiet = null, ball = null, floor = null;
		Load(() =>
		{
			barrel = new GameObject("Barrel", typeof(BoxCollider), typeof(OnCollisionSound));
			OnCollisionSound s = barrel.GetComponent<OnCollisionSound>();
			s.weakHitSound = new[] { tick }; s.hitSound = new[] { bang }; s.moveSound = new[] { scrape };
			quiet = new GameObject("Box", typeof(BoxCollider), typeof(OnCollisionSound));
			OnCollisionSound q = quiet.GetComponent<OnCollisionSound>();
			// All three clip arrays share one empty array. The hard hit and the slide below must
			// then play nothing and raise no error.
			q.weakHitSound = q.hitSound = q.moveSound = new AudioClip[0];
			ball = new GameObject("Ball", typeof(SphereCollider), typeof(OnTriggerSound));
			OnTriggerSound t = ball.GetComponent<OnTriggerSound>();
			t.weakHitSound = new[] { tick }; t.hitSound = new[] { bang }; t.moveSound = new[] { scrape };
			floor = new GameObject("Floor", typeof(BoxCollider));
		});
		// A downward speed of 1.5 is expected to fall below even the weak-hit threshold, so no
		// one-shot plays.
		Host.Collide(barrel, floor, new Vector3(0f, -1.5f, 0f));
		Host.Collide(quiet, floor, new Vector3(0f, -9f, 0f));
		Host.Collide(quiet, floor, new Vector3(3f, 0f, 0f), "Stay");
		// A trigger entry at speed 1 is also too slow for a hit sound.
		ball.rigidbody.velocity = new Vector3(1f, 0f, 0f);
		Host.Trigger(ball, floor);
		Assert.Empty(barrel.audio.oneShots);
		Assert.Empty(quiet.audio.oneShots);
		Assert.False(quiet.audio.isPlaying);
		Assert.Empty(ball.audio.oneShots);
		Host.Collide(barrel, floor, new Vector3(1f, 0f, 0f), "Stay");
		Host.Collide(ball, floor, Vector3.zero, "Stay");
		Host.Trigger(ball, floor, "Stay");
		Host.Frames(5);
		// The barrel's scrape is paused by the Exit contact. The ball's scrape is paused because
		// its velocity drops to zero.
		Host.Collide(barrel, floor, Vector3.zero, "Exit");
		ball.rigidbody.velocity = Vector3.zero;
		Host.Trigger(ball, floor, "Stay");
		Assert.False(barrel.audio.isPlaying || ball.audio.isPlaying);
		// A position above zero shows that both loops were paused mid-clip, not stopped and
		// rewound.
		Assert.True(barrel.audio.time > 0f && ball.audio.time > 0f);
		NoExceptions();
	}

	[Fact]
	public void AudioSource_rebuild_watchdog()
	{
		GameObject radio = null;
		Load(() =>
		{
			radio = new GameObject("Radio", typeof(AudioSource), typeof(ForcedAudioSourceRestart));
			radio.audio.volume = 0.7f; radio.audio.minDistance = 2f; radio.audio.maxDistance = 40f;
		});
		// The first frame lets the watchdog record volume 0.7, minDistance 2 and maxDistance 40
		// before maxDistance is changed.
		Host.Frames(1);
		radio.audio.maxDistance = 10f;
		Host.Frames(5);
		// The changed source is expected to be replaced rather than added to, leaving exactly one
		// AudioSource that carries the recorded settings again and one warning in the log.
		Assert.Single(radio.GetComponent<ForcedAudioSourceRestart>().GetComponents<AudioSource>());
		Assert.Equal(new[] { 0.7f, 2f, 40f }, new[] { radio.audio.volume, radio.audio.minDistance, radio.audio.maxDistance });
		Assert.Equal(new[] { "Warning: Audio replaced on Radio 1 times" }, Host.Log);
	}
}
