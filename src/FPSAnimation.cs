/*
 * Moves and animates the first-person player from the input: walking and running, crouching,
 * jumping, aiming and shooting the current weapon, reloading (busy meanwhile), damage and death
 * animations, and the reset after a respawn.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/FPS Animation")]
public class FPSAnimation : MonoBehaviour
{
	public FPSJumping fpsJumping = new FPSJumping();

	[HideInInspector] public bool aim;
	[HideInInspector] public bool shoot;
	[HideInInspector] public bool crouch;
	[HideInInspector] public bool run;
	[HideInInspector] public bool stopWaiting;
	[System.NonSerialized] public static bool busy;

	public virtual void Crouch()
	{
	}
}
