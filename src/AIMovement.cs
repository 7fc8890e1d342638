/*
 * Serializable movement tuning: rotation limit, walk and run speeds, and slowdown in water.
 */
using UnityEngine;

[System.Serializable]
public class AIMovement {
    public float maxRotationSpeed = 540f;
    public float minMovementSpeed = 0.1f;
    public float walkSpeed = 1.6f;
    public float runSpeed = 3f;
    public float waterMultiplier = 0.6f;
    public float depthToReduceSpeed = 0.6f;
}
