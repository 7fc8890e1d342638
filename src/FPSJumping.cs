/*
 * Holds the first-person player's jump state: doJump is a jump asked for other than by the "Jump"
 * button (a touch button), kept for one frame so that the motor and the water splashes see it.
 */
using UnityEngine;

[System.Serializable]
public class FPSJumping
{
	[System.NonSerialized] public bool doJump;
}
