/*
 * Serializable idle settings (clips, sounds, spine transform, time threshold) plus runtime idle
 * timers that are not serialized.
 */
using UnityEngine;

[System.Serializable]
public class AIIdle {
	public AnimationClip[] idleAnimations;
	public Transform idleAnimSpine;
	public AudioClip[] idleSounds;
	public float idleTimeThreshold = 5f;
	
	[System.NonSerialized] public bool doWaiting;
	[System.NonSerialized] public float idleTimer, idleLengthTimer;
	[System.NonSerialized] public AnimationClip waitingAnimation;
}
