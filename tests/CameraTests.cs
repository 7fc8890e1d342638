/*
 * Drives a first- and third-person player's camera, aiming, animation and input components through
 * scripted frames, and checks their state after each step. Every test builds its scene inside
 * Load, clears shared static flags, then feeds axes, presses, touches or messages through Host and
 * advances a counted number of frames before asserting. Gun, Wall, TpsPlayer and Scope assemble
 * the parts: a gun under the camera aimed through CameraAimTargets, thin box walls to raycast
 * against, a full third-person rig, and a sight with a scope texture. The frame waits line up with
 * 0.02 s a frame; for example, a 1 s reload clip is over after 51 frames.
 */
using UnityEngine;
using Xunit;

public class CameraTests : SceneTest
{
	// A gun held right of the first-person camera, aiming by the camera's targets.
	static AimWeapons Gun(Player player)
	{
		Transform cam = player.GetComponentInChildren<Camera>().transform;
		GameObject gun = new GameObject("Gun", typeof(UniversalGun), typeof(AimWeapons));
		// The gun is parented to the camera before its local position is set, so (0.3, -0.2, 0.5)
		// is right of, below and ahead of the camera along the camera's own axes.
		gun.transform.parent = cam;
		gun.transform.localPosition = new Vector3(0.3f, -0.2f, 0.5f);
		// Weapon slot 0 is filled here, and Scope later reads the gun back from this slot.
		player.weapons[0].weapon = gun.GetComponent<UniversalGun>();
		player.weapons[0].hasWeapon = true;
		AimWeapons aim = gun.GetComponent<AimWeapons>();
		aim.targetType = Target.CameraAimTarget;
		CameraAimTargets targets = cam.gameObject.AddComponent<CameraAimTargets>();
		// angleFrom and distanceFrom both point at the gun, so the aim targets are measured from
		// the gun rather than from the camera.
		targets.angleFrom = targets.distanceFrom = gun.transform;
		// A fresh transform that CameraAimTargets moves onto its computed aim point; the first
		// test checks that its position equals aimTargetPos.
		targets.aimTarget = new GameObject("Aim Target").transform;
		return aim;
	}

	/// <summary>
	/// The box is 20 by 20 but only 1 thick along z, so its near face is 0.5 before position.z; a
	/// wall at z = 10.5 is hit at z = 10.
	/// </summary>
	static GameObject Wall(Vector3 position)
	{
		GameObject wall = new GameObject("Wall", typeof(BoxCollider));
		wall.GetComponent<BoxCollider>().size = new Vector3(20, 20, 1);
		wall.transform.position = position;
		return wall;
	}

	/// <summary>
	/// These PlayerSpeech fields are statics that outlive a test, so each test clears them after
	/// loading; otherwise values left by an earlier test would still apply.
	/// </summary>
	static void NoAutoAim() { PlayerSpeech.autoAim = false; PlayerSpeech.downSight = false; PlayerSpeech.enemy = null; }

	[Fact]
	public void Camera_aim_targets()
	{
		Player player = null;
		CameraAimTargets targets = null;
		Load(() =>
		{
			player = MovementTests.FpsPlayer();
			Gun(player);
			targets = player.GetComponentInChildren<CameraAimTargets>();
			Wall(new Vector3(0, 0, 10.5f));
		});
		NoAutoAim();
		Host.Frames(2);
		// After two frames, the ray from eye height 1.8 meets the wall's near face at z = 10.
		// fixedTargetPos is still (0, 1.8, 50), beyond the wall.
		Assert.Equal(new Vector3(0, 1.8f, 10), CameraAimTargets.aimTargetPos);
		Assert.Equal(new Vector3(0, 1.8f, 50), CameraAimTargets.fixedTargetPos);
		Assert.Equal(CameraAimTargets.aimTargetPos, targets.aimTarget.position);
		Assert.True(CameraAimTargets.aimed);
		Assert.False(CameraAimTargets.tooClose);

		// One frame of Mouse Y at 1 pitches the view up 7.5°, and twenty frames let it settle. The
		// ray then meets the plane z = 10 at 1.8 + 10·tan 7.5° ≈ 1.8 + 1.32 = 3.12, compared to
		// two decimals.
		Host.Axis("Mouse Y", 1);
		Host.Frames(1);
		Host.Axis("Mouse Y", 0);
		Host.Frames(20);
		Assert.Equal(1.8f + 10 * Mathf.Tan(7.5f * Mathf.Deg2Rad), CameraAimTargets.aimTargetPos.y, 2);

		// The near face of this wall is at z = 0.7, close in front of the gun, so aimed is cleared
		// and tooClose is set within one frame.
		Wall(new Vector3(0, 1.5f, 1.2f));
		Host.Frames(1);
		Assert.True(CameraAimTargets.tooClose);
		Assert.False(CameraAimTargets.aimed);
		NoExceptions();
	}

	[Fact]
	public void Weapon_aiming()
	{
		Player player = null;
		AimWeapons gun = null;
		Load(() =>
		{
			player = MovementTests.FpsPlayer();
			gun = Gun(player);
			Wall(new Vector3(0, 0, 5.5f));
		});
		NoAutoAim();
		Host.Frames(30);
		// The wall at z = 5.5 puts the aim point at (0, 1.8, 5). After 30 frames the gun's forward
		// must be within 0.5° of the line from the gun to that point, not merely parallel to the
		// camera.
		Vector3 toTarget = (new Vector3(0, 1.8f, 5) - gun.transform.position).normalized;
		Assert.True(Vector3.Angle(gun.transform.forward, toTarget) < 0.5f);

		// With CameraFixedTarget the gun aims at the point 50 ahead instead. The gun sits 0.3
		// right of the camera, so the expected yaw is atan2(-0.3, about 49.5) ≈ -0.35°. DeltaAngle
		// turns the euler y, about 359.65, into that signed form before the one-decimal
		// comparison.
		gun.targetType = Target.CameraFixedTarget;
		Host.Frames(30);
		toTarget = new Vector3(0, 1.8f, 50) - gun.transform.position;
		Assert.Equal(System.Math.Atan2(toTarget.x, toTarget.z) * Mathf.Rad2Deg, Mathf.DeltaAngle(0, gun.transform.eulerAngles.y), 1);

		// With the wall close again, the gun's local rotation relaxes to within 0.5° of identity
		// over 60 frames, pointing along the camera.
		Wall(new Vector3(0, 1.5f, 1.2f));
		Host.Frames(60);
		Assert.True(Quaternion.Angle(Quaternion.identity, gun.transform.localRotation) < 0.5f);
		NoExceptions();
	}

	// The third-person player: TPSAnimation on the root, the TPSCamera (with the aim targets) orbiting
	// the camera target, a head for the first-person view, and a gun aiming by the camera's targets.
	internal static Player TpsPlayer()
	{
		// The Mouse X sensitivity of 15 matches the 15° turn asserted in the third-person test.
		// Gyro, headset and TPSCamera.downSight are statics, so they are reset on every build.
		GameStatus.mouseSensitivityX = 15; GameStatus.mouseSensitivityY = 7.5f; GameStatus.useGyro = GameStatus.headsetMode = false;
		TPSCamera.downSight = false;
		GameStatus.gameType = GameType.ThirdPerson;
		// A 100×1×100 box centred at y = -0.5 has its top at y = 0, and the player starts 1 above
		// it.
		new GameObject("Floor", typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(100, 1, 100);
		GameObject.Find("Floor").transform.position = new Vector3(0, -0.5f, 0);
		GameObject p = new GameObject("Player", typeof(AudioSource), typeof(CharacterMotor), typeof(TPSAnimation), typeof(Player));
		p.tag = "Player";
		p.layer = 8;
		p.transform.position = new Vector3(0, 1, 0);
		GameObject cam = new GameObject("Camera", typeof(Camera), typeof(TPSCamera), typeof(CameraAimTargets));
		// The player is on layer 8. 1 << 8 is 256, and its complement keeps every layer but 8, so
		// the aim raycast and the camera's line-of-sight check skip the player's own collider.
		cam.GetComponent<CameraAimTargets>().aimRaycastMask = cam.GetComponent<TPSCamera>().lineOfSightMask = ~(1 << 8);
		cam.tag = "MainCamera";
		TPSCamera tpsCam = cam.GetComponent<TPSCamera>();
		tpsCam.cameraR = cam.camera;
		tpsCam.rotateTransform = cam.transform;
		tpsCam.fstTarget = new GameObject("Head").transform;
		tpsCam.thdTarget = new GameObject("Camera Target").transform;
		GameObject gun = new GameObject("Gun", typeof(UniversalGun), typeof(AimWeapons));
		gun.GetComponent<AimWeapons>().targetType = Target.CameraAimTarget;
		// All four transforms are parented to the player before their local positions are set, so
		// the offsets below are relative to the player root: head 0.7 up and 0.1 forward, camera
		// target 0.6 up, gun 0.3 right, 0.4 up and 0.4 forward.
		foreach (Transform child in new Transform[] { cam.transform, tpsCam.fstTarget, tpsCam.thdTarget, gun.transform }) child.parent = p.transform;
		tpsCam.fstTarget.localPosition = new Vector3(0, 0.7f, 0.1f);
		tpsCam.thdTarget.localPosition = new Vector3(0, 0.6f, 0);
		gun.transform.localPosition = new Vector3(0.3f, 0.4f, 0.4f);
		// As in Gun, the camera's aim targets are measured from the gun.
		cam.GetComponent<CameraAimTargets>().angleFrom = cam.GetComponent<CameraAimTargets>().distanceFrom = gun.transform;
		new GameObject("Crosshair", typeof(CrosshairAnimator));
		Player player = p.GetComponent<Player>();
		// The weapons array is replaced by a single slot holding the gun, and currentWeapon
		// selects that slot.
		player.weapons = new Weapons[] { new Weapons { weapon = gun.GetComponent<UniversalGun>(), hasWeapon = true } };
		player.currentWeapon = 0;
		return player;
	}

	[Fact]
	public void Third_person_camera()
	{
		Player player = null;
		Load(() => player = TpsPlayer());
		LevelStatus.player = player;
		NoAutoAim();
		Transform cam = player.tpsCam.transform, target = player.tpsCam.thdTarget;
		Host.Frames(5);
		Assert.Equal(GameType.ThirdPerson, GameStatus.gameType);
		// With no input, the camera settles at (0.6, 0.3, -2.4) from the camera target: to the
		// right, up and behind.
		Assert.Equal(target.position + new Vector3(0.6f, 0.3f, -2.4f), cam.position);

		// One frame of Mouse X at 1 turns the view 15°. After 40 frames the camera's offset is the
		// same vector rotated 15° about up, so the camera orbits the target rather than turning in
		// place.
		Host.Axis("Mouse X", 1);
		Host.Frames(1);
		Host.Axis("Mouse X", 0);
		Host.Frames(40);
		Quaternion yaw = Quaternion.Euler(0, 15, 0);
		Assert.Equal(15f, cam.eulerAngles.y, 1);
		Assert.Equal(target.position + yaw * new Vector3(0.6f, 0.3f, -2.4f), cam.position);

		// Holding Vertical for 50 frames turns the player to the camera's 15° yaw and moves it
		// forward, ending with z between 1.5 and 2.1.
		Host.Axis("Vertical", 1);
		Host.Frames(50);
		Host.Axis("Vertical", 0);
		Assert.Equal(15f, player.transform.eulerAngles.y, 1);
		Assert.InRange(player.transform.position.z, 1.5f, 2.1f);

		GameObject wall = new GameObject("Wall", typeof(BoxCollider));
		wall.GetComponent<BoxCollider>().size = new Vector3(20, 20, 1);
		// The wall's centre is 1.5 behind the target along the view, between the target and the
		// camera at 2.4 back. Within 2 frames the camera is pulled in to 0.6–1.2 from the target.
		wall.transform.position = target.position + yaw * new Vector3(0, 0, -1.5f);
		Host.Frames(2);
		Assert.InRange(Vector3.Distance(cam.position, target.position), 0.6f, 1.2f);

		// Holding Fire3 for 60 frames narrows the field of view to 45.
		Host.Hold("Fire3", true);
		Host.Frames(60);
		Assert.Equal(45f, player.tpsCam.cameraR.fieldOfView, 0);
		Host.Hold("Fire3", false);

		// The Camera button switches to first person. The camera is reparented to the head
		// (fstTarget), sits within 0.02 of it, and keeps the 15° yaw.
		Host.Press("Camera");
		Host.Frames(2);
		Assert.Equal(player.tpsCam.fstTarget, cam.parent);
		Assert.True(Vector3.Distance(player.tpsCam.fstTarget.position, cam.position) < 0.02f);
		Assert.Equal(15f, cam.eulerAngles.y, 1);
		NoExceptions();
	}

	static UniversalGun Scope(Player player)
	{
		// The sight point is 0.1 above the gun's origin. A non-null scopeTexture decides scoping:
		// the first-person test shows that with scopeTexture null, down-sight zooms only to 45
		// instead of to scopeFOV.
		UniversalGun gun = player.weapons[0].weapon;
		gun.sightTarget = new GameObject("Sight").transform;
		gun.sightTarget.parent = gun.transform;
		gun.sightTarget.localPosition = new Vector3(0, 0.1f, 0);
		gun.scopeTexture = new Texture2D(4, 4);
		return gun;
	}

	[Fact]
	public void Aim_down_sight_and_scope()
	{
		Player player = null;
		UniversalGun gun = null;
		Load(() => { player = TpsPlayer(); gun = Scope(player); });
		LevelStatus.player = player;
		NoAutoAim();
		Camera cam = player.tpsCam.cameraR;
		Host.Frames(2);
		// The press sets TPSCamera.downSight and moves the camera onto the sight point within 2
		// frames. After 40 more frames the field of view has reached scopeFOV and inScope is set.
		Host.Press("DownSight");
		Host.Frames(2);
		Assert.True(TPSCamera.downSight);
		Assert.True(Vector3.Distance(gun.sightTarget.position, cam.transform.position) < 0.02f);
		Host.Frames(40);
		Assert.Equal(gun.scopeFOV, cam.fieldOfView);
		Assert.True(gun.inScope);

		// A second press clears downSight and inScope within 2 frames, while the field of view
		// eases back to 60 over the next 100 frames.
		Host.Press("DownSight");
		Host.Frames(2);
		Assert.False(TPSCamera.downSight);
		Assert.False(gun.inScope);
		Host.Frames(100);
		Assert.Equal(60f, cam.fieldOfView, 0);

		// While the shared TPSAnimation.busy flag is set, the press leaves downSight false.
		TPSAnimation.busy = true;
		Host.Press("DownSight");
		Host.Frames(1);
		Assert.False(TPSCamera.downSight);
		NoExceptions();
	}

	[Fact]
	public void First_person_sight_and_scope()
	{
		Player player = null;
		UniversalGun gun = null;
		// Gun must run before Scope, because Scope reads the gun from the weapon slot that Gun
		// fills.
		Load(() => { player = MovementTests.FpsPlayer(); Gun(player); gun = Scope(player); });
		NoAutoAim();
		Camera cam = player.camTransform.camera;
		Host.Frames(2);
		Host.Press("DownSight");
		Host.Frames(40);
		Assert.True(FPSCamera.downSight);
		Assert.Equal(gun.scopeFOV, cam.fieldOfView);
		Assert.True(gun.inScope);
		// Leaving the scope ends inScope and returns the field of view to 60 within 100 frames.
		Host.Press("DownSight");
		Host.Frames(100);
		Assert.False(gun.inScope);
		Assert.Equal(60f, cam.fieldOfView, 0);
		// Without a scope texture, the same press gives plain down-sight: downSight is set and the
		// field of view settles at 45.
		gun.scopeTexture = null;
		Host.Press("DownSight");
		Host.Frames(100);
		Assert.True(FPSCamera.downSight);
		Assert.Equal(45f, cam.fieldOfView, 0);
		// With FPSAnimation.busy set while down-sight is on, the two presses end with downSight
		// off and the field of view back at 60.
		FPSAnimation.busy = true;
		Host.Press("DownSight");
		Host.Frames(1);
		Host.Press("DownSight");
		Host.Frames(100);
		Assert.False(FPSCamera.downSight);
		Assert.Equal(60f, cam.fieldOfView, 0);
		NoExceptions();
	}

	/// <summary>
	/// These are empty components whose class names match the strings in underwaterEffects and
	/// disableEffects; only their enabled flags are read back.
	/// </summary>
	class BlurEffect : MonoBehaviour { }
	class GlowEffect : MonoBehaviour { }

	[Fact]
	public void Underwater_effects()
	{
		Camera cam = null, other = null;
		UnderwaterEffects water = null;
		LevelStatus level = null;
		GameObject birds = null;
		AudioClip under = new AudioClip("bubbles", 3), above = new AudioClip("wind", 3);
		// This fog is the above-water state that the water must restore: linear, density 0.01,
		// gray.
		RenderSettings.fogMode = FogMode.Linear; RenderSettings.fogDensity = 0.01f; RenderSettings.fogColor = Color.gray;
		GameStatus.enableEffects = true;
		Load(() =>
		{
			// The main camera carries both effect components and the audio source the water plays
			// its looping clips on. The other camera is used later for ChangeCamera.
			cam = new GameObject("Camera", typeof(Camera), typeof(AudioSource), typeof(BlurEffect), typeof(GlowEffect)).camera;
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0, 1.8f, 0);
			other = new GameObject("Other Camera", typeof(Camera), typeof(AudioSource)).camera;
			water = new GameObject("Water", typeof(UnderwaterEffects)).GetComponent<UnderwaterEffects>();
			// Water level 1 lies between the heights used below: the camera at 1.8 is above it, at
			// 0.5 below it, and the other camera at 0.2 is below it.
			water.waterLevel = 1;
			water.underwaterEffects = new string[] { "BlurEffect" };
			water.disableEffects = new string[] { "GlowEffect" };
			water.uAudio = under; water.aAudio = above;
			water.uColor = Color.blue; water.uDensity = 0.05f;
			water.waterSurface = new GameObject("Surface", typeof(MeshRenderer)).renderer;
			water.underwaterSurface = new GameObject("Underside", typeof(MeshRenderer)).renderer;
			water.waterSurface.transform.position = new Vector3(0, 1, 0);
			birds = new GameObject("Birds");
			water.aAudioObject = birds;
			level = new GameObject("Level", typeof(LevelStatus)).GetComponent<LevelStatus>();
		});
		// Above water: the above clip loops, Blur is off, only the top surface renders, and the
		// fog mode is untouched.
		Host.Frames(2);
		Assert.False(water.belowWater);
		Assert.Equal(above, cam.audio.clip);
		Assert.True(cam.audio.isPlaying && cam.audio.loop);
		Assert.False(cam.GetComponent<BlurEffect>().enabled);
		Assert.True(water.waterSurface.enabled && !water.underwaterSurface.enabled);
		Assert.Equal(FogMode.Linear, RenderSettings.fogMode);

		// Moving the camera to 0.5, under level 1, changes everything within one frame. The clip
		// switches, the fog becomes exponential-squared with uDensity and uColor, Blur turns on
		// and Glow off, the two surfaces swap, and the birds object is deactivated.
		cam.transform.position = new Vector3(0, 0.5f, 0);
		Host.Frames(1);
		Assert.True(water.belowWater);
		Assert.Equal(under, cam.audio.clip);
		Assert.Equal(FogMode.ExponentialSquared, RenderSettings.fogMode);
		Assert.Equal(0.05f, RenderSettings.fogDensity);
		Assert.Equal(Color.blue, RenderSettings.fogColor);
		Assert.True(cam.GetComponent<BlurEffect>().enabled);
		Assert.False(cam.GetComponent<GlowEffect>().enabled);
		Assert.True(!water.waterSurface.enabled && water.underwaterSurface.enabled);
		Assert.False(birds.activeSelf);

		// Back above water, the fog density and colour return to the values set before Load, Glow
		// is re-enabled, and the birds reactivate.
		cam.transform.position = new Vector3(0, 1.8f, 0);
		Host.Frames(1);
		Assert.Equal(0.01f, RenderSettings.fogDensity);
		Assert.Equal(Color.gray, RenderSettings.fogColor);
		Assert.True(cam.GetComponent<GlowEffect>().enabled);
		Assert.True(birds.activeSelf);

		// ChangeCamera stops the old camera's audio inside the call, before any frame runs. On the
		// next frame the new camera, at 0.2 and so below water, plays the under clip.
		other.transform.position = new Vector3(0, 0.2f, 0);
		level.ChangeCamera(other.transform);
		Assert.False(cam.audio.isPlaying);
		Host.Frames(1);
		Assert.Equal(under, other.audio.clip);
		NoExceptions();
	}

	[Fact]
	public void Third_person_hits_reloads_and_weapon_changes_animate()
	{
		Player player = null;
		TPSAnimation anim = null;
		// The clip lengths fit the waits below: the 0.5 s hit ends within 27 frames, the 1 s
		// reload after 51, and the 0.6 s weapon change after 31.
		AnimationClip hit = new AnimationClip { name = "hit", length = 0.5f }, reload = new AnimationClip { name = "reload", length = 1 }, change = new AnimationClip { name = "change", length = 0.6f };
		Load(() =>
		{
			player = TpsPlayer();
			player.gameObject.AddComponent<Animation>();
			anim = player.GetComponent<TPSAnimation>();
			anim.tpsDamage.impactAnimations = new AnimationClip[] { hit };
			anim.reloadAnimation = reload;
			anim.weaponChangeAnimation = change;
			// Starting in first person is why, after the hit, the camera's rotation is expected to
			// equal the head's.
			player.GetComponentInChildren<TPSCamera>().startThirdPerson = false;
		});
		LevelStatus.player = player;
		NoAutoAim();
		Host.Frames(5);
		Vector3 from = player.transform.position;
		// Within this one call, ApplyDamage sets noRepeat and the shared busy flag, takes control
		// away, and pushes the player 0.02 along the hit direction.
		player.SendMessage("ApplyDamage", new DamageInfo(10, Vector3.forward, DamageType.Bullet, false));
		Assert.True(anim.tpsDamage.noRepeat && TPSAnimation.busy && !player.cm.canControl);
		Assert.Equal(0.02f, player.transform.position.z - from.z, 3);
		Host.Frames(2);
		Assert.Equal(player.tpsCam.fstTarget.rotation, player.tpsCam.transform.rotation);
		Host.Frames(25);
		Assert.False(anim.tpsDamage.noRepeat || TPSAnimation.busy);
		Assert.True(player.cm.canControl);

		// Reloading sets reloading and starts the reload clip at once; both flags are clear after
		// 51 frames.
		player.BroadcastMessage("Reloading", 1f);
		Assert.True(anim.reloading && player.animation.IsPlaying("reload"));
		Host.Frames(51);
		Assert.False(anim.reloading || TPSAnimation.busy);

		// WeaponChanged sets weaponChanged and busy; after 31 frames the flag is off and the
		// change clip has stopped.
		player.BroadcastMessage("WeaponChanged");
		Assert.True(anim.weaponChanged && TPSAnimation.busy);
		Host.Frames(31);
		Assert.False(anim.weaponChanged || player.animation.IsPlaying("change"));
		NoExceptions();
	}

	[Fact]
	public void Move_player_walks_to_a_point_with_the_controls_off()
	{
		Player player = null;
		Load(() => player = TpsPlayer());
		LevelStatus.player = player;
		NoAutoAim();
		TPSAnimation anim = player.tpsAnim;
		Host.Frames(2);
		// WalkThenMark renames the object only after MovePlayer finishes, so the name shows
		// arrival. Horizontal is held at -1 during the walk while deactivate stays set.
		anim.StartCoroutine(WalkThenMark(anim, new Vector3(3, 0, 4)));
		Host.Axis("Horizontal", -1);
		Host.Frames(60);
		Assert.True(anim.deactivate);
		Host.Axis("Horizontal", 0);
		Host.Frames(90);
		Assert.False(anim.deactivate);
		Assert.Equal("arrived", player.name);
		// The horizontal distance left to (3, 0, 4) must be 0.4–0.5, matching the 0.5 passed to
		// MovePlayer.
		Vector3 left = new Vector3(3, 0, 4) - player.transform.position;
		left.y = 0;
		Assert.InRange(left.magnitude, 0.4f, 0.5f);
		NoExceptions();
	}

	static System.Collections.IEnumerator WalkThenMark(TPSAnimation anim, Vector3 target)
	{
		// Yielding the started coroutine waits for MovePlayer to complete. anim.name renames the
		// player root, because TPSAnimation sits on it.
		yield return anim.StartCoroutine(anim.MovePlayer(target, 0.5f));
		anim.name = "arrived";
	}

	static Joystick Stick(string name, JoystickType type, Vector3 at, Vector3 size)
	{
		Joystick stick = new GameObject(name, typeof(Joystick)).GetComponent<Joystick>();
		stick.joystickType = type;
		stick.transform.position = at;
		stick.transform.localScale = size;
		return stick;
	}

	/// <summary>
	/// Each phase gets its own frame: Began at from, then Moved at to once per frame for the given
	/// count, then Ended at to.
	/// </summary>
	static void Drag(Vector2 from, Vector2 to, int frames)
	{
		Host.Touch(from, TouchPhase.Began);
		Host.Frames(1);
		for (int i = 0; i < frames; i++) { Host.Touch(to, TouchPhase.Moved); Host.Frames(1); }
		Host.Touch(to, TouchPhase.Ended);
		Host.Frames(1);
	}

	[Fact]
	public void Touch_sticks_move_and_look()
	{
		Player player = null;
		Joystick move = null, look = null, fire = null;
		Load(() =>
		{
			player = MovementTests.FpsPlayer();
			move = Stick("Move", JoystickType.Joystick, new Vector3(0.15f, 0.2f, 0), new Vector3(0.2f, 0.2f, 0));
			look = Stick("Look", JoystickType.TouchPad, new Vector3(0.75f, 0.5f, 0), new Vector3(0.5f, 1, 0));
			fire = Stick("Fire", JoystickType.Button, new Vector3(0.9f, 0.2f, 0), new Vector3(0.1f, 0.1f, 0));
			fire.touchExclusive = true;
			player.GetComponent<FPSAnimation>().moveJoystick = move;
			player.GetComponentInChildren<FPSCamera>().cameraJoystick = look;
		});
		Host.Frames(2);
		// The touch starts at the move stick's screen-fraction position scaled to 1024×768 pixels
		// and is dragged 200 up for 50 frames. The player walks forward to z 2.5–3.2 without
		// drifting sideways, and the stick reads zero after release.
		Vector2 stick = new Vector2(0.15f * 1024, 0.2f * 768);
		Drag(stick, stick + new Vector2(0, 200), 50);
		Assert.Equal(Vector2.zero, move.position);
		Assert.InRange(player.transform.position.z, 2.5f, 3.2f);
		Assert.Equal(0f, player.transform.position.x, 3);

		// A drag of 128 pixels to the right on the look pad leaves a yaw of 10 · 0.5 · 15 = 75°.
		Drag(new Vector2(700, 400), new Vector2(828, 400), 10);
		Host.Frames(20);
		Assert.Equal(10 * 0.5f * 15, player.transform.eulerAngles.y, 0);
		// A drag that starts on the touch-exclusive fire button leaves the yaw at 75°.
		Drag(new Vector2(0.9f * 1024, 0.2f * 768), new Vector2(0.9f * 1024 + 100, 0.2f * 768), 10);
		Host.Frames(20);
		Assert.Equal(10 * 0.5f * 15, player.transform.eulerAngles.y, 0);
		NoExceptions();
	}

	[Fact]
	public void Arm_IK_puts_the_hand_on_the_weapon()
	{
		ArmIK ik = null;
		Arm arm = null;
		Load(() =>
		{
			ik = new GameObject("Soldier", typeof(ArmIK)).GetComponent<ArmIK>();
			arm = ik.arms[0];
			arm.upperArm = new GameObject("Upper Arm").transform;
			arm.forearm = new GameObject("Forearm").transform;
			arm.hand = new GameObject("Hand").transform;
			arm.aimWeapon = new GameObject("Grip").transform;
			arm.forearm.parent = arm.upperArm;
			arm.hand.parent = arm.forearm;
			// The chain upper arm → forearm → hand has two 0.3 segments hanging from y = 1.5, so
			// before any IK the hand is at 0.9. The grip is about √0.1725 ≈ 0.415 from the
			// shoulder, inside the 0.6 reach.
			arm.upperArm.position = new Vector3(0, 1.5f, 0);
			arm.forearm.localPosition = new Vector3(0, -0.3f, 0);
			arm.hand.localPosition = new Vector3(0, -0.3f, 0);
			arm.aimWeapon.position = new Vector3(0.2f, 1.4f, 0.35f);
			arm.aimWeapon.rotation = Quaternion.Euler(0, 90, 0);
		});
		// Before adjustment is set, one frame leaves the hand where the bones put it.
		Host.Frames(1);
		Assert.Equal(new Vector3(0, 0.9f, 0), arm.hand.position);
		// With adjustment 1, the hand reaches the grip within 1 mm and takes its rotation, while
		// both segments keep their 0.3 length.
		arm.adjustment = 1;
		Host.Frames(1);
		Assert.True(Vector3.Distance(arm.aimWeapon.position, arm.hand.position) < 0.001f);
		Assert.Equal(0.3f, Vector3.Distance(arm.upperArm.position, arm.forearm.position), 3);
		Assert.Equal(0.3f, Vector3.Distance(arm.forearm.position, arm.hand.position), 3);
		Assert.True(Quaternion.Angle(arm.aimWeapon.rotation, arm.hand.rotation) < 0.1f);
		// A grip 2 away is beyond the 0.6 reach. The arm straightens, with the hand 0.6 from the
		// shoulder and the arm within 2° of the direction to the grip.
		arm.aimWeapon.position = new Vector3(0, 1.5f, 2);
		Host.Frames(1);
		Assert.Equal(0.6f, Vector3.Distance(arm.upperArm.position, arm.hand.position), 2);
		Assert.True(Vector3.Angle(arm.hand.position - arm.upperArm.position, Vector3.forward) < 2);
	}

	[Fact]
	public void Gyroscope_turns_the_third_person_view()
	{
		Player player = null;
		Load(() => player = TpsPlayer());
		LevelStatus.player = player;
		NoAutoAim();
		Input.gyro.attitude = Quaternion.identity;
		Input.gyro.rotationRateUnbiased = Vector3.zero;
		Host.Frames(2);
		// Until AttachGyro is called, the gyro stays disabled.
		Assert.False(Input.gyro.enabled);

		GameStatus.useGyro = true;
		GameStatus.fullVR = false;
		GameStatus.gyroSensitivity = 2;
		player.tpsAnim.AttachGyro(GameStatus.useGyro || GameStatus.headsetMode);
		Assert.True(Input.gyro.enabled);
		// A rate of -1 about y for 10 frames at sensitivity 2, followed by 30 still frames, leaves
		// a yaw of 20, which is 10 × 1 × 2.
		Input.gyro.rotationRateUnbiased = new Vector3(0, -1, 0);
		Host.Frames(10);
		Input.gyro.rotationRateUnbiased = Vector3.zero;
		Host.Frames(30);
		Assert.Equal(20f, player.tpsAnim.camRotation.eulerAngles.y, 1);

		GameStatus.useGyro = false;
		GameStatus.headsetMode = true;
		GameStatus.gyroSmoothing = 1;
		// In headset mode, the attitude present at AttachGyro is the reference. Turning it 30°
		// about up lowers the yaw from 20 by 30, wrapping to 350, and the camera copies
		// camRotation exactly.
		Input.gyro.attitude = Quaternion.Euler(10, 0, 0);
		player.tpsAnim.AttachGyro(true);
		Input.gyro.attitude = Quaternion.Euler(10, 0, 0) * Quaternion.AngleAxis(30, Vector3.up);
		Host.Frames(30);
		Assert.Equal(20f - 30f + 360f, player.tpsAnim.camRotation.eulerAngles.y, 1);
		Assert.Equal(player.tpsAnim.camRotation, player.tpsCam.transform.rotation);
		// Headset mode and gyro attitude are shared state, so they are put back before the test
		// ends.
		GameStatus.headsetMode = false;
		Input.gyro.attitude = Quaternion.identity;
		NoExceptions();
	}

	[Fact]
	public void Third_person_death_waits_for_its_animation_and_respawns()
	{
		Player player = null;
		AnimationClip death = new AnimationClip { name = "death", length = 1 };
		Load(() =>
		{
			// Game.Status and the Level and Pause Menu objects are set up before the player is
			// built; deadTime 1 and the 1 s death clip set the timing below.
			GameStatus.isLoading = GameStatus.fade = LevelStatus.introIsPlaying = false;
			Game.Status(1, 1);
			new GameObject("Level", typeof(LevelStatus));
			new GameObject("Pause Menu", typeof(PauseMenuGUI));
			player = TpsPlayer();
			player.gameObject.AddComponent<PlayerWeapons>();
			player.gameObject.AddComponent<Animation>();
			player.GetComponent<TPSAnimation>().tpsDamage.deathAnimations = new AnimationClip[] { death };
			player.playerHealth.deadTime = 1;
			Respawn.currentRespawn = new GameObject("Respawn", typeof(Respawn)).GetComponent<Respawn>();
		});
		NoAutoAim();
		Host.Frames(2);
		player.tpsAnim.aim = true;
		// A 100-point hit kills the player at once: deathTime reads the 1 given as deadTime, the
		// death clip plays, and control is off.
		player.SendMessage("ApplyDamage", new DamageInfo(100, Vector3.forward, DamageType.Bullet, false));
		Assert.Equal(1f, player.deathTime);
		Assert.True(player.animation.IsPlaying("death") && !player.cm.canControl);
		// The camera is still active after 45 frames and inactive by 55. By 115 the player has
		// respawned with the camera back, control restored, and aim, noRepeat and busy cleared.
		Host.Frames(45);
		Assert.True(player.tpsCam.gameObject.activeSelf);
		Host.Frames(10);
		Assert.False(player.tpsCam.gameObject.activeSelf);
		Host.Frames(60);
		Assert.False(player.isDead);
		Assert.True(player.tpsCam.gameObject.activeSelf && player.cm.canControl);
		Assert.False(player.tpsAnim.aim || player.tpsAnim.tpsDamage.noRepeat || TPSAnimation.busy);
		NoExceptions();
	}

	[Fact]
	public void Third_person_locomotion_and_waiting_animations()
	{
		Player player = null;
		TPSMovement move = null;
		Load(() =>
		{
			player = TpsPlayer();
			player.gameObject.AddComponent<Animation>();
			move = player.GetComponent<TPSAnimation>().tpsMovement;
			move.idleAnimation = new AnimationClip { name = "idle", wrapMode = WrapMode.Loop };
			move.walkAnimation = new AnimationClip { name = "walk", wrapMode = WrapMode.Loop };
			move.runAnimation = new AnimationClip { name = "run", wrapMode = WrapMode.Loop };
			move.crouchAnimation = new AnimationClip { name = "crouch", wrapMode = WrapMode.Loop };
			move.waitingAnimation = new AnimationClip { name = "waiting", wrapMode = WrapMode.Loop };
			// All five clips loop. waitingTimeThreshold is 1, so idle gives way to the waiting
			// clip somewhere between 40 and 60 frames.
			move.waitingTimeThreshold = 1;
		});
		LevelStatus.player = player;
		NoAutoAim();
		Animation a = player.animation;
		Host.Frames(40);
		Assert.True(a.IsPlaying("idle"));
		Host.Frames(20);
		Assert.True(a.IsPlaying("waiting"));
		// stopWaiting returns the character to idle.
		player.tpsAnim.stopWaiting = true;
		Host.Frames(60);
		Assert.True(a.IsPlaying("idle"));
		// Walking plays walk. Run then sets maxForwardSpeed to runSpeed, and Crouch sets it to
		// crouchSpeed, each alongside its clip.
		Host.Axis("Vertical", 1);
		Host.Frames(10);
		Assert.True(a.IsPlaying("walk"));
		Host.Press("Run");
		Host.Frames(10);
		Assert.True(a.IsPlaying("run"));
		Assert.Equal(move.runSpeed, player.cm.movement.maxForwardSpeed);
		Host.Press("Crouch");
		Host.Frames(2);
		Assert.True(a.IsPlaying("crouch"));
		Assert.Equal(move.crouchSpeed, player.cm.movement.maxForwardSpeed);
		NoExceptions();
	}
}
