/*
 * Serializable jump and fall settings, including falling-damage heights; the runtime jump flags,
 * timers and start height are not serialized.
 */
using UnityEngine;

[System.Serializable]
public class AIJumping{
    public AnimationClip jumpingAnimation;
	public float jumpTimeStart;
	public AudioClip landingSound;
	
	public float fallTimeThreshold = 0.2f;
	public bool fallingDamage = true;
	public float injuredHeight = 5f, deadHeight = 10f;
	
	[System.NonSerialized] public bool doJumping = false, jump = false;
	[System.NonSerialized] public float fallingTimer = 0;
	[System.NonSerialized] public float startingHeight;
}
