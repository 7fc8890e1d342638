/*
 * Holds AnimalAI's jump and fall settings: the jump animations (one picked at random per jump) and
 * where in them to start, the landing sound, how long a fall must last to count, and the fall heights
 * that injure or kill. The rest is the state of the jump or fall in progress.
 */
using UnityEngine;

[System.Serializable]
public class AnimalJumping
{
	public AnimationClip[] jumpAnim = new AnimationClip[0];
	public float jumpTimeStart;
	public AudioClip landingSound;

	public float fallTimeThreshold = 0.2f;
	public bool fallingDamage = true;
	public float injuredHeight = 5.0f, deadHeight = 10.0f;

	[System.NonSerialized] public AnimationClip jumpingAnimation;
	[System.NonSerialized] public bool doJumping = false, jump = false;
	[System.NonSerialized] public float fallingTimer = 0;
	[System.NonSerialized] public float startingHeight;
}
