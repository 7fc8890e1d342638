/*
 * Holds the third-person player's jump settings and state: the animation played while in the air,
 * and doJump, a jump asked for other than by the "Jump" button (a touch button), kept for one frame
 * so that the motor and the water splashes see it.
 */
using UnityEngine;

[System.Serializable]
public class TPSJumping
{
	public AnimationClip jumpingAnimation;

	[System.NonSerialized] public bool doJump;
}
