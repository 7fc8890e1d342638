/*
 * Holds AnimalAI's movement settings: turning speed, the slowest speed that still counts as moving,
 * walk and run speeds, and how much water deeper than depthToReduceSpeed slows the animal down.
 */
using UnityEngine;

[System.Serializable]
public class AnimalMovement
{
	public float maxRotationSpeed = 540.0f;
	public float minMovementSpeed = 0.1f;
	public float walkSpeed = 1.6f;
	public float runSpeed = 3.0f;
	public float waterMultiplier = 0.6f;
	public float depthToReduceSpeed = 0.6f;
}
