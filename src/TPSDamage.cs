/*
 * Holds the third-person player's damage settings and state: the hit and death animations (one is
 * picked at random), how far a hit pushes the player and whether it stops the controls meanwhile;
 * noRepeat is true while a damage or death animation plays.
 */
using UnityEngine;

[System.Serializable]
public class TPSDamage
{
	public AnimationClip[] impactAnimations = new AnimationClip[0];
	public AnimationClip[] deathAnimations = new AnimationClip[0];
	public float impactForce = 0.02f;
	public bool stopOnImpact = true;

	[System.NonSerialized] public bool noRepeat = false;
	[System.NonSerialized] public AnimationClip damageAnimation;
}
