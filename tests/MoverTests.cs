/*
 * Scene tests for small self-running motion components: spinning, translating, drifting, rotating,
 * timed scaling, particle scaling and delayed activation. Each test loads one object, steps Host
 * frames and compares its transform, emitter or fields with expected values. Near accepts vector
 * results within 0.01.
 */
using UnityEngine;
using Xunit;

public class MoverTests : SceneTest
{
	/// <summary>
	/// Passes when the two vectors are less than 0.01 apart; the failure message shows both.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", got " + actual); }

	[Fact]
	public void Spin_object_while_visible()
	{
		GameObject coin = null;
		Load(() => coin = new GameObject("Coin", typeof(ObjectRotator)));
		Host.Frames(50);
		// After 50 frames the coin has turned 45° about y. It holds that angle while invisible and
		// continues to 90° once visible again.
		Near(new Vector3(0f, 45f, 0f), coin.transform.localEulerAngles);
		coin.SendMessage("OnBecameInvisible");
		Host.Frames(50);
		Near(new Vector3(0f, 45f, 0f), coin.transform.localEulerAngles);
		coin.SendMessage("OnBecameVisible");
		Host.Frames(50);
		Near(new Vector3(0f, 90f, 0f), coin.transform.localEulerAngles);
	}

	[Fact]
	public void Scale_a_legacy_particle_effect()
	{
		ParticleEmitter smoke = null;
		Load(() =>
		{
			GameObject go = new GameObject("Smoke", typeof(ParticleEmitter), typeof(ParticleScale));
			go.GetComponent<ParticleScale>().particleScale = 2f;
			smoke = go.particleEmitter;
			smoke.minSize = 0.5f; smoke.maxSize = 1f; smoke.angularVelocity = 10f; smoke.rndAngularVelocity = 5f;
			smoke.worldVelocity = Vector3.up; smoke.localVelocity = Vector3.forward; smoke.rndVelocity = Vector3.one;
		});
		Host.Frames(3);
		// Three frames after loading, each size, angular velocity and velocity is doubled; for
		// example, minSize 0.5 becomes 1 and angularVelocity 10 becomes 20.
		Assert.Equal(new[] { 1f, 2f, 20f, 10f }, new[] { smoke.minSize, smoke.maxSize, smoke.angularVelocity, smoke.rndAngularVelocity });
		Assert.Equal(new[] { Vector3.up * 2f, Vector3.forward * 2f, Vector3.one * 2f }, new[] { smoke.worldVelocity, smoke.localVelocity, smoke.rndVelocity });
	}

	[Fact]
	public void Activate_an_object_after_a_delay()
	{
		GameObject sparks = null;
		Load(() =>
		{
			sparks = new GameObject("Sparks");
			sparks.SetActive(false);
			new GameObject("Timer", typeof(activateWithDelay)).GetComponent<activateWithDelay>().activateThis = sparks;
		});
		// The object stays inactive through 98 frames and is active by frame 103.
		Host.Frames(98);
		Assert.False(sparks.activeSelf);
		Host.Frames(5);
		Assert.True(sparks.activeSelf);
	}

	[Fact]
	public void Constant_translation()
	{
		GameObject bubble = null;
		// A 90° roll about z turns local up into world −x, so the expected (−1, 0, 0) is one unit
		// along the object's own up.
		Load(() => { bubble = new GameObject("Bubble", typeof(moveThis)); bubble.transform.rotation = Quaternion.Euler(0f, 0f, 90f); });
		Host.Frames(50);
		Near(new Vector3(-1f, 0f, 0f), bubble.transform.position);
	}

	[Fact]
	public void Randomised_drift_with_damping_and_gravity()
	{
		moveThisAdvanced debris = null;
		Load(() =>
		{
			debris = new GameObject("Debris", typeof(moveThisAdvanced)).GetComponent<moveThisAdvanced>();
			// Yawed 90°, local x points to world −z, so translationSpeedX 2 ends at z = −2; y is
			// expected to fall to −5.1.
			debris.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			debris.translationSpeedX = 2f;
			debris.translationSpeedY = 0f;
		});
		Host.Frames(50);
		Near(new Vector3(0f, -5.1f, -2f), debris.transform.position);
	}

	[Fact]
	public void Drift_offsets_stay_in_range_and_damped_speed_snaps_to_zero()
	{
		moveThisAdvanced debris = null;
		Load(() =>
		{
			debris = new GameObject("Debris", typeof(moveThisAdvanced)).GetComponent<moveThisAdvanced>();
			debris.translationSpeedX = 1f; debris.translationSpeedY = 0f; debris.translationSpeedYRnd = 2f;
			debris.forceZRnd = 4f; debris.gravity = 0f; debris.dampening = 0.5f;
		});
		Host.Frames(1);
		// forceZRnd 4 and translationSpeedYRnd 2 give values within ±2 and ±1, half of each range
		// on either side of zero.
		Assert.InRange(debris.forceZ, -2f, 2f);
		Assert.InRange(debris.translationSpeedY, -1f, 1f);
		// With dampening 0.5 and no gravity, the x speed is exactly 0 within 50 frames, and x then
		// stays fixed.
		Host.Frames(50);
		Assert.Equal(0f, debris.translationSpeedX);
		Vector3 stopped = debris.transform.position;
		Host.Frames(10);
		Assert.Equal(stopped.x, debris.transform.position.x);
	}

	[Fact]
	public void Constant_rotation()
	{
		GameObject fan = null;
		Load(() => fan = new GameObject("Fan", typeof(rotateThis)));
		Host.Frames(50);
		// After 50 frames local up points along world forward, a quarter turn about x.
		Near(Vector3.forward, fan.transform.up);
	}

	[Fact]
	public void Timed_scale()
	{
		scaleThisTimed pulse = null;
		Load(() =>
		{
			pulse = new GameObject("Pulse", typeof(scaleThisTimed)).GetComponent<scaleThisTimed>();
			pulse.scale = 3f; pulse.delayBeforeBegin = 1f; pulse.scaleUpTime = 1f; pulse.remainScaled = 1f; pulse.scaleDownTime = 1f;
		});
		// Each phase spans 50 frames here. Scale is 1 at the end of the delay and 2 halfway up,
		// then 3 during the hold. It is 2 halfway down and 1 once scaled back.
		Host.Frames(50);
		Near(Vector3.one, pulse.transform.localScale);
		Host.Frames(25);
		Near(Vector3.one * 2f, pulse.transform.localScale);
		Host.Frames(50);
		Near(Vector3.one * 3f, pulse.transform.localScale);
		Host.Frames(50);
		Near(Vector3.one * 2f, pulse.transform.localScale);
		Host.Frames(50);
		Near(Vector3.one, pulse.transform.localScale);
	}
}
