/*
 * Moves and animates the first-person player from the input through its CharacterMotor: walking by
 * the "Horizontal" and "Vertical" axes (or the move joystick), running and crouching as toggles
 * ("Run", "Crouch" or the touch buttons), jumping ("Jump", a touch button, a jump pad), aiming as a
 * toggle ("Fire2"), the shoot state of the current gun, reloading (busy meanwhile), the view kicked by
 * hits, the damage and death animations, an idle animation when the player stands still, and the
 * reset after a respawn.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FPSAnimation : MonoBehaviour
{
	public Joystick moveJoystick;
	public float walkSpeed = 3f;
	public float runSpeed = 6f;
	public float crouchSpeed = 1.5f;
	public float crouchedControllerHeight = 1f;
	public FPSJumping fpsJumping = new FPSJumping();
	public float impactForce = 3f;
	public AnimationClip damageAnimation;
	public AnimationClip deathAnimation;
	public AnimationClip idleAnimation;
	public float idleTimeThreshold = 10f;

	[HideInInspector] public bool aim;
	[HideInInspector] public bool shoot;
	[HideInInspector] public bool crouch;
	[HideInInspector] public bool run;
	[HideInInspector] public bool stopWaiting;
	[System.NonSerialized] public static bool busy;

	private Transform t;
	private Animation a;
	private CharacterMotor cm;
	private CharacterController controller;
	private Player player;
	private float controllerHeight;
	private Vector3 controllerCenter;
	private Vector3 cameraPosition;
	private float idleTimer;
	private bool noRepeat;
	private bool jumpPassed;

	public virtual void Start()
	{
		t = transform;
		a = animation;
		cm = GetComponent<CharacterMotor>();
		controller = GetComponent<CharacterController>();
		player = GetComponent<Player>();
		controllerHeight = controller.height;
		controllerCenter = controller.center;
		cameraPosition = player.camTransform.localPosition;
		busy = false;
		if (a != null)
		{
			if (damageAnimation != null) a.AddClip(damageAnimation, damageAnimation.name);
			if (deathAnimation != null) a.AddClip(deathAnimation, deathAnimation.name);
			if (idleAnimation != null) a.AddClip(idleAnimation, idleAnimation.name);
		}
	}

	public virtual void Update()
	{
		if (Time.deltaTime == 0 || Time.timeScale == 0) return;

		if (Input.GetButtonDown("Crouch")) Crouch();
		if (Input.GetButtonDown("Run")) Run();
		if (Input.GetButtonDown("Fire2")) Aim();

		Vector3 input = Input.touchCount != 0 && moveJoystick != null ? new Vector3(moveJoystick.position.x, 0, moveJoystick.position.y) : new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
		cm.inputMoveDirection = noRepeat ? Vector3.zero : t.rotation * input;
		cm.movement.maxForwardSpeed = crouch ? crouchSpeed : run ? runSpeed : walkSpeed;

		// A jump from a touch button stays asked for one whole frame, so everyone who checks doJump sees it
		if (jumpPassed) fpsJumping.doJump = false;
		jumpPassed = fpsJumping.doJump;
		cm.inputJump = Input.GetButton("Jump") || fpsJumping.doJump;

		UniversalGun weapon = player.weapons[player.currentWeapon].weapon;
		shoot = weapon != null && weapon.shoot;

		// Crouching lowers the controller from its feet up, and the camera with it
		controller.height = crouch ? crouchedControllerHeight : controllerHeight;
		controller.center = controllerCenter - Vector3.up * (controllerHeight - controller.height) * 0.5f;
		player.camTransform.localPosition = Vector3.Lerp(player.camTransform.localPosition, cameraPosition - Vector3.up * (controllerHeight - controller.height), Time.deltaTime * 10);

		if (input.sqrMagnitude > 0.01f || !cm.grounded || stopWaiting || crouch || aim || shoot || busy) StopIdle();
		else if (Time.time > idleTimer + idleTimeThreshold && a != null && idleAnimation != null && !a.IsPlaying(idleAnimation.name)) a.CrossFade(idleAnimation.name, 0.3f);
	}

	public virtual void StopIdle()
	{
		if (a != null && idleAnimation != null) a.Stop(idleAnimation.name);
		idleTimer = Time.time;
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
		fpsJumping.doJump = true;
	}

	public virtual void SuperJump(float jumpHeight)
	{
		Vector3 velocity = cm.movement.velocity;
		velocity.y = cm.JumpSpeed(jumpHeight);
		cm.SetVelocity(velocity);
	}

	public virtual IEnumerator Reloading(float reloadTime)
	{
		busy = true;
		yield return new WaitForSeconds(reloadTime);
		busy = false;
	}

	public virtual IEnumerator PlayDamageAnim(DamageInfo damageInfo)
	{
		bool dead = player.playerHealth.hitPoints <= 0;
		if (noRepeat && !dead) yield break;

		// The hit knocks the view away from where it came
		Vector3 localDir = t.InverseTransformDirection(damageInfo.direction.normalized);
		player.fpsCam.inertialX += localDir.x * impactForce;
		player.fpsCam.inertialY += localDir.z * impactForce;

		AnimationClip clip = dead ? deathAnimation : damageAnimation;
		player.deathTime = dead && clip != null ? clip.length : 0;
		if (dead) cm.canControl = false;
		if (clip == null || a == null) yield break;

		noRepeat = true;
		busy = true;
		StopIdle();
		a.CrossFade(clip.name, 0.1f);
		yield return new WaitForSeconds(clip.length);
		if (dead) yield break;
		a.Stop(clip.name);
		busy = false;
		noRepeat = false;
	}

	public virtual void IsDead()
	{
		aim = false;
		busy = false;
		crouch = false;
		run = false;
		noRepeat = false;
		cm.canControl = true;
		player.camTransform.localPosition = cameraPosition;
		if (a != null)
		{
			if (damageAnimation != null) a.Stop(damageAnimation.name);
			if (deathAnimation != null) a.Stop(deathAnimation.name);
		}
		StopIdle();
	}
}
