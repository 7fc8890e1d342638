/*
 * Holds the first-person player's jump state: doJump is true when the player jumps.
 */
using UnityEngine;

[System.Serializable]
public class FPSJumping
{
	[System.NonSerialized] public bool doJump;
}
