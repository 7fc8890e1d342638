/*
 * Serializable settings for characters without a locomotion animation, including foot transforms
 * and a runtime footstep timer.
 */
using UnityEngine;

[System.Serializable]
public class AINoLocomotion {
    public bool hasNoLocomotion;

    public float speedMultiplier = 1f;
    public Transform leftFoot;
    public Transform rightFoot;

    public bool swapFoot;

    [System.NonSerialized] public float footstepTimer = 0f;
}
