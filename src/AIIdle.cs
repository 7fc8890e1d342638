using UnityEngine;

[System.Serializable]
public class AIIdle {
	public AnimationClip[] idleAnimations = new AnimationClip[0];
	public Transform idleAnimSpine;
	public AudioClip[] idleSounds = new AudioClip[0];
	public float idleTimeThreshold = 5f;
	
	[System.NonSerialized] public bool doWaiting;
	[System.NonSerialized] public float idleTimer, idleLengthTimer;
	[System.NonSerialized] public AnimationClip waitingAnimation;
}
