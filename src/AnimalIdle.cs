/*
 * Holds AnimalAI's idle settings: the waiting animations (mixed from idleAnimSpine up when set) and
 * sounds played after standing still for idleTimeThreshold seconds. The rest is the state of the
 * waiting animation playing now.
 */
using UnityEngine;

[System.Serializable]
public class AnimalIdle
{
	public AnimationClip[] idleAnim = new AnimationClip[0];
	public Transform idleAnimSpine;
	public AudioClip[] idleSounds = new AudioClip[0];
	public float idleTimeThreshold = 5.0f;

	[System.NonSerialized] public bool doWaiting;
	[System.NonSerialized] public float idleTimer, idleLengthTimer;
	[System.NonSerialized] public AnimationClip waitingAnimation;
}
