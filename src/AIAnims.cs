/*
 * Serializable set of aiming, shooting, reloading and locomotion animation clips for the
 * inspector.
 */
using UnityEngine;

[System.Serializable]
public class AIAnims {
	public AnimationClip aimingAnim;
	public AnimationClip shootAnim;
	public AnimationClip reloadAnim;

	public string locomotionAnim;
	public AnimationClip noLocomotionStand, noLocomotionWalk, noLocomotionRun;
}
