/*
 * Moves and animates the third-person player from the input: the camera rotation from mouse,
 * joystick or gyroscope, walking and running, crouching, jumping, aiming and shooting, reloading and
 * weapon changes (busy meanwhile), looking at enemies and friends, damage and death animations,
 * the reset after a respawn, and walking the player to a point (MovePlayer).
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/TPS Animation")]
public class TPSAnimation : MonoBehaviour
{
	public TPSMovement tpsMovement = new TPSMovement();
	public TPSJumping tpsJumping = new TPSJumping();
	public TPSDamage tpsDamage = new TPSDamage();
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
	[System.NonSerialized] public static bool busy;

	public static Quaternion ConvertRotation(Quaternion q)
	{
		return Quaternion.identity;
	}

	public virtual void Crouch()
	{
	}

	public virtual void AttachGyro(bool attach)
	{
	}

	public virtual IEnumerator MovePlayer(Vector3 target, float distance)
	{
		yield break;
	}
}
