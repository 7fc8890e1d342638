/*
 * Moves and animates the third-person player from the input through its CharacterMotor: the camera
 * rotation (camRotation) from mouse, joystick or gyroscope, with the recoil that guns add to x and y;
 * walking relative to the view by the "Horizontal" and "Vertical" axes (or the move joystick), running
 * and crouching as toggles ("Run", "Crouch" or the touch buttons), jumping ("Jump", a touch button, a
 * jump pad), aiming as a toggle ("Fire2"), turning to the view while aiming or firing and to the
 * enemy while auto-aiming, reloading and weapon changes (busy meanwhile), damage and death
 * animations, the reset after a respawn, and walking the player to a point (MovePlayer).
 * In third person it drives the aiming after everything moved: CameraAimTargets.Update2, then
 * "LateUpdate4" to the aiming weapons, which pass "LateUpdate5" on to the TPSCamera.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class TPSAnimation : MonoBehaviour
{
	public TPSMovement tpsMovement = new TPSMovement();
	public TPSJumping tpsJumping = new TPSJumping();
	public TPSDamage tpsDamage = new TPSDamage();
	public AnimationClip reloadAnimation;
	public AnimationClip weaponChangeAnimation;
	public bool lookAtEnemies = true;
	public bool lookAtFriends = true;

	[HideInInspector] public bool aim;
	[HideInInspector] public bool shoot;
	[HideInInspector] public bool crouch;
	[HideInInspector] public bool run;
	[HideInInspector] public bool stopWaiting;
	[HideInInspector] public bool reloading;
	[HideInInspector] public bool weaponChanged;
	[HideInInspector] public bool deactivate;
	[HideInInspector] public float x;
	[HideInInspector] public float y;
	[HideInInspector] public float inputY;
	[HideInInspector] public Quaternion camRotation = Quaternion.identity;
	[HideInInspector] public Quaternion gyroRotation = Quaternion.identity;
	[HideInInspector] public Quaternion referenceRotation = Quaternion.identity;
	[HideInInspector] public Quaternion cameraBase = Quaternion.identity;
	/// <summary>
	/// Shared by every instance: true while a reload, weapon change or damage animation runs.
	/// PlayerSpeech reads it to hold off auto-aim, and Start and IsDead clear it.
	/// </summary>
	[System.NonSerialized] public static bool busy;

	private Transform t;
	private Animation a;
	private CharacterMotor cm;
	private CharacterController controller;
	private Player player;
	private CameraAimTargets aimTargets;
	private float controllerHeight;
	private Vector3 controllerCenter;
	/// <summary>
	/// Lets a doJump from Jump or a jump pad reach the motor for exactly one Update; it is cleared
	/// in the frame after it was seen.
	/// </summary>
	private bool jumpPassed;
	private bool gyroAttached;
	/// <summary>
	/// Time of the last activity; the waiting animation starts once the player has stood still for
	/// waitingTimeThreshold seconds after it.
	/// </summary>
	private float waitingTimer;

	// The gyroscope's right-handed attitude as a Unity rotation
	public static Quaternion ConvertRotation(Quaternion q)
	{
		return new Quaternion(q.x, q.y, -q.z, -q.w);
	}

	public virtual void Start()
	{
		t = transform;
		a = animation;
		cm = GetComponent<CharacterMotor>();
		controller = GetComponent<CharacterController>();
		player = GetComponent<Player>();
		aimTargets = player.camTransform.GetComponent<CameraAimTargets>();
		controllerHeight = controller.height;
		controllerCenter = controller.center;
		busy = false;

		// Yaw starts from the player's facing and pitch at 0, so the view begins behind the
		// player. AttachGyro must come after this because it stores x as the gyroscope's base.
		x = t.eulerAngles.y;
		camRotation = gyroRotation = Quaternion.Euler(y, x, 0);
		AttachGyro(GameStatus.useGyro || GameStatus.headsetMode);

		if (a != null)
		{
			foreach (AnimationClip clip in new AnimationClip[] { tpsMovement.idleAnimation, tpsMovement.waitingAnimation, tpsMovement.walkAnimation, tpsMovement.runAnimation, tpsMovement.crouchAnimation, tpsJumping.jumpingAnimation })
				if (clip != null) a.AddClip(clip, clip.name);
			// Reload and weapon-change clips go on layer 1 so they play over the movement clips on
			// layer 0.
			foreach (AnimationClip clip in new AnimationClip[] { reloadAnimation, weaponChangeAnimation })
				if (clip != null) { a.AddClip(clip, clip.name); a[clip.name].layer = 1; }
			foreach (AnimationClip clip in tpsDamage.impactAnimations) a.AddClip(clip, clip.name);
			foreach (AnimationClip clip in tpsDamage.deathAnimations) a.AddClip(clip, clip.name);
		}
	}

	public virtual void Update()
	{
		if (Time.deltaTime == 0 || Time.timeScale == 0) return;

		Look();

		Vector3 input = Vector3.zero;
		if (!deactivate)
		{
			if (Input.GetButtonDown("Crouch")) Crouch();
			if (Input.GetButtonDown("Run")) Run();
			if (Input.GetButtonDown("Fire2")) Aim();
			// Touch input uses the move joystick when one is set; otherwise the keyboard or stick
			// axes.
			input = Input.touchCount != 0 && tpsMovement.moveJoystick != null ? new Vector3(tpsMovement.moveJoystick.position.x, 0, tpsMovement.moveJoystick.position.y) : new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
			// The input is turned by the view's yaw so that "Vertical" moves away from the camera;
			// with a yaw of 90 degrees it moves along world +x.
			input = Quaternion.Euler(0, camRotation.eulerAngles.y, 0) * input;
			cm.inputMoveDirection = tpsDamage.noRepeat ? Vector3.zero : input;

			if (jumpPassed) tpsJumping.doJump = false;
			jumpPassed = tpsJumping.doJump;
			cm.inputJump = Input.GetButton("Jump") || tpsJumping.doJump;
		}
		// Crouching wins over running, and running is ignored while MovePlayer has the controls.
		cm.movement.maxForwardSpeed = crouch ? tpsMovement.crouchSpeed : run && !deactivate ? tpsMovement.runSpeed : tpsMovement.walkSpeed;

		UniversalGun weapon = player.weapons[player.currentWeapon].weapon;
		shoot = weapon != null && weapon.shoot;

		// The player turns to the enemy while auto-aiming, to the view while aiming, firing or looking
		// through the eyes, and else to where it walks
		Vector3 facing = cm.inputMoveDirection;
		if (PlayerSpeech.autoAim && PlayerSpeech.enemy != null) facing = PlayerSpeech.enemyRotation * Vector3.forward;
		else if (aim || shoot || Input.GetButton("Fire1") || !player.tpsCam.startThirdPerson || TPSCamera.downSight) facing = Quaternion.Euler(0, camRotation.eulerAngles.y, 0) * Vector3.forward;
		// A facing shorter than 0.1 (0.01 squared) keeps the current rotation; otherwise the
		// player turns on the level plane by at most rotationSpeed degrees per second.
		if (facing.sqrMagnitude > 0.01f && cm.canControl && !tpsDamage.noRepeat)
			t.rotation = Quaternion.RotateTowards(t.rotation, Quaternion.LookRotation(new Vector3(facing.x, 0, facing.z)), tpsMovement.rotationSpeed * Time.deltaTime);

		controller.height = crouch ? tpsMovement.crouchedControllerHeight : controllerHeight;
		// Lowers the centre by half the height lost so the feet stay on the ground; height 2
		// crouched to 1.2 lowers the centre by 0.4.
		controller.center = controllerCenter - Vector3.up * (controllerHeight - controller.height) * 0.5f;

		if (a != null && !tpsDamage.noRepeat)
		{
			float speed = new Vector3(controller.velocity.x, 0, controller.velocity.z).magnitude;
			// Motion, being airborne, aiming, firing, crouching, busy or a visible enemy
			// (stopWaiting) each restart the waiting countdown.
			if (speed > 0.1f || !cm.grounded || stopWaiting || crouch || aim || shoot || busy) waitingTimer = Time.time;
			if (!cm.grounded) Play(tpsJumping.jumpingAnimation);
			else if (crouch) Play(tpsMovement.crouchAnimation);
			else if (speed > 0.1f) Play(cm.movement.maxForwardSpeed > tpsMovement.walkSpeed ? tpsMovement.runAnimation : tpsMovement.walkAnimation);
			else Play(Time.time > waitingTimer + tpsMovement.waitingTimeThreshold && tpsMovement.waitingAnimation != null ? tpsMovement.waitingAnimation : tpsMovement.idleAnimation);
		}
	}

	// The view: mouse, the second stick's axes or the camera joystick, and the gyroscope when attached
	public virtual void Look()
	{
		TPSCamera tpsCam = player.tpsCam;
		// Each frame's look input is clamped to -1..1 before it is scaled by the camera's
		// fovMultiplier and the sensitivity; with touches and no camera joystick the view does not
		// move.
		x += Mathf.Clamp(Input.touchCount != 0 ? tpsCam.cameraJoystick != null ? tpsCam.cameraJoystick.position.x : 0 : Input.GetAxis("Mouse X") + Input.GetAxis("Horizontal3") + Input.GetAxis("Horizontal4"), -1, 1) * tpsCam.fovMultiplier * GameStatus.mouseSensitivityX;
		y -= Mathf.Clamp(Input.touchCount != 0 ? tpsCam.cameraJoystick != null ? tpsCam.cameraJoystick.position.y : 0 : Input.GetAxis("Mouse Y") + Input.GetAxis("Vertical3") + Input.GetAxis("Vertical4"), -1, 1) * tpsCam.fovMultiplier * GameStatus.mouseSensitivityY;
		y = Mathf.Clamp(y, tpsCam.yMinLimit, tpsCam.yMaxLimit);
		inputY = y;

		// In full-VR gyro or headset mode the device attitude, taken relative to the rest set at
		// attach, sets the view. Headset mode adds only the yaw x, finger rotation adds yaw and
		// pitch, and otherwise the yaw saved at attach is used; gyroSmoothing smooths the result.
		if (gyroAttached && ((GameStatus.useGyro && GameStatus.fullVR) || GameStatus.headsetMode))
		{
			Quaternion device = ConvertRotation(referenceRotation * Input.gyro.attitude);
			Quaternion view = GameStatus.headsetMode ? Quaternion.Euler(0, x, 0) * device : GameStatus.fingerRotation ? Quaternion.Euler(0, x, 0) * device * Quaternion.Euler(y, 0, 0) : cameraBase * device;
			gyroRotation = Quaternion.Slerp(gyroRotation, view, GameStatus.gyroSmoothing);
		}
		else
		{
			if (gyroAttached)
			{
				// Otherwise an attached gyroscope's rotation rate is added to x and y like mouse
				// movement.
				x -= Input.gyro.rotationRateUnbiased.y * GameStatus.gyroSensitivity;
				y -= Input.gyro.rotationRateUnbiased.x * GameStatus.gyroSensitivity;
			}
			gyroRotation = Quaternion.Euler(y, x, 0);
		}

		// With inertia the camera eases toward the target rotation at maxInertialSpeed per second
		// instead of snapping to it.
		camRotation = !tpsCam.inertia ? gyroRotation : Quaternion.Slerp(camRotation, gyroRotation, Time.deltaTime * tpsCam.maxInertialSpeed);
	}

	public virtual void LateUpdate()
	{
		// Only a third-person game runs this chain; LateUpdate comes after all Updates, so the aim
		// sees this frame's positions.
		if (GameStatus.gameType != GameType.ThirdPerson || Time.deltaTime == 0 || Time.timeScale == 0) return;
		if (aimTargets != null) aimTargets.Update2();
		BroadcastMessage("LateUpdate4", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void Play(AnimationClip clip)
	{
		// Crossfades only when the clip is not already playing, so Update can call this every
		// frame without restarting the clip.
		if (clip != null && !a.IsPlaying(clip.name)) a.CrossFade(clip.name, 0.2f);
	}

	public virtual void Crouch()
	{
		crouch = !crouch;
	}

	public virtual void Run()
	{
		run = !run;
	}

	public virtual void Aim()
	{
		aim = !aim;
	}

	public virtual void Jump()
	{
		tpsJumping.doJump = true;
	}

	// The current view becomes the gyroscope's rest position
	public virtual void AttachGyro(bool attach)
	{
		gyroAttached = attach;
		Input.gyro.enabled = attach;
		if (!attach) return;
		// Stores the inverse of the current attitude, so referenceRotation times the attitude is
		// the identity at the moment of attaching.
		referenceRotation = Quaternion.Inverse(Input.gyro.attitude);
		cameraBase = Quaternion.Euler(0, x, 0);
	}

	public virtual void SuperJump(float jumpHeight)
	{
		Vector3 velocity = cm.movement.velocity;
		// Sets only the vertical speed that CharacterMotor computes for the height and keeps the
		// horizontal motion.
		velocity.y = cm.JumpSpeed(jumpHeight);
		cm.SetVelocity(velocity);
	}

	public virtual IEnumerator Reloading(float reloadTime)
	{
		busy = true;
		reloading = true;
		if (a != null && reloadAnimation != null) a.CrossFade(reloadAnimation.name, 0.3f);
		yield return new WaitForSeconds(reloadTime);
		if (a != null && reloadAnimation != null) a.Stop(reloadAnimation.name);
		reloading = false;
		busy = false;
	}

	public virtual IEnumerator WeaponChanged()
	{
		// Without an animation the change is instant and busy is left alone.
		if (a == null || weaponChangeAnimation == null) yield break;
		busy = true;
		weaponChanged = true;
		a.CrossFade(weaponChangeAnimation.name, 0.1f);
		yield return new WaitForSeconds(weaponChangeAnimation.length);
		a.Stop(weaponChangeAnimation.name);
		weaponChanged = false;
		busy = false;
	}

	public virtual IEnumerator PlayDamageAnim(DamageInfo damageInfo)
	{
		bool dead = player.playerHealth.hitPoints <= 0;
		AnimationClip[] clips = dead ? tpsDamage.deathAnimations : tpsDamage.impactAnimations;
		// deathTime is cleared first and set to the death clip's length only when one plays.
		player.deathTime = 0;
		// A new impact is ignored while the previous damage clip plays, but a death always gets
		// through.
		if ((tpsDamage.noRepeat && !dead) || clips.Length == 0 || a == null) yield break;

		tpsDamage.noRepeat = true;
		busy = true;
		Vector3 dir = damageInfo.direction;
		dir.y = 0;
		// Pushes the player along the horizontal hit direction by impactForce.
		controller.Move(dir.normalized * tpsDamage.impactForce);
		if (dead || tpsDamage.stopOnImpact) cm.canControl = false;

		tpsDamage.damageAnimation = clips[Random.Range(0, clips.Length)];
		if (dead) player.deathTime = tpsDamage.damageAnimation.length;
		a.CrossFade(tpsDamage.damageAnimation.name, 0.1f);
		yield return new WaitForSeconds(tpsDamage.damageAnimation.length);
		// A dead player stays busy and without control until IsDead resets it.
		if (dead) yield break;

		a.Stop(tpsDamage.damageAnimation.name);
		cm.canControl = true;
		busy = false;
		tpsDamage.noRepeat = false;
	}

	// Walks the player to the target until it is within distance of it, with the controls off
	public virtual IEnumerator MovePlayer(Vector3 target, float distance)
	{
		deactivate = true;
		crouch = false;
		Vector3 toTarget = target - t.position;
		toTarget.y = 0;
		// Each frame steers horizontally toward the target until within distance; height
		// differences are ignored.
		while (toTarget.magnitude > distance)
		{
			cm.inputMoveDirection = toTarget.normalized;
			yield return null;
			toTarget = target - t.position;
			toTarget.y = 0;
		}
		cm.inputMoveDirection = Vector3.zero;
		deactivate = false;
	}

	public virtual void IsDead()
	{
		// Clears every state flag and stops the layered and damage clips, so a respawned player
		// starts from idle with control.
		aim = false;
		busy = false;
		crouch = false;
		run = false;
		reloading = false;
		weaponChanged = false;
		deactivate = false;
		tpsDamage.noRepeat = false;
		cm.canControl = true;
		if (a != null)
		{
			if (tpsDamage.damageAnimation != null) a.Stop(tpsDamage.damageAnimation.name);
			if (reloadAnimation != null) a.Stop(reloadAnimation.name);
			if (weaponChangeAnimation != null) a.Stop(weaponChangeAnimation.name);
		}
	}
}
