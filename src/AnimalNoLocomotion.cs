/*
 * Holds AnimalAI's settings for an animal moved by plain animations instead of the locomotion
 * system: its standing, walk and run animations, their speed, and the feet that leave footprints.
 */
using UnityEngine;

[System.Serializable]
public class AnimalNoLocomotion
{
	public bool hasNoLocomotion;
	public AnimationClip standingAnim;
	public AnimationClip walkAnim;
	public AnimationClip runAnim;
	public float speedMultiplier = 1.0f;
	public Transform leftFoot;
	public Transform rightFoot;
	public bool swapFoot;

	[System.NonSerialized] public float footstepTimer = 0.0f;
}
