/*
 * AnimalAI's jump and fall settings: those of AIJumping, with the jump animations of which one is picked
 * at random per jump into jumpingAnimation.
 */
using UnityEngine;

[System.Serializable]
public class AnimalJumping : AIJumping
{
	public AnimationClip[] jumpAnim = new AnimationClip[0];
}
