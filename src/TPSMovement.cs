/*
 * Holds the third-person player's movement settings: the on-screen move and fire joysticks, the
 * walking, running and crouching speeds, how fast the player turns, the crouched controller height,
 * the locomotion animations, and the waiting animation played once the player has stood still for a
 * while (not while an enemy is in sight).
 */
using UnityEngine;

[System.Serializable]
public class TPSMovement
{
	public Joystick moveJoystick;
	public Joystick fireJoystick;
	public float walkSpeed = 2f;
	public float runSpeed = 5f;
	public float crouchSpeed = 1f;
	public float rotationSpeed = 540f;
	public float crouchedControllerHeight = 1f;
	public AnimationClip idleAnimation;
	public AnimationClip walkAnimation;
	public AnimationClip runAnimation;
	public AnimationClip crouchAnimation;
	public AnimationClip waitingAnimation;
	public float waitingTimeThreshold = 10f;
}
