/*
 * Holds the third-person player's jump state: doJump is true when the player jumps.
 */
using UnityEngine;

[System.Serializable]
public class TPSJumping
{
	[System.NonSerialized] public bool doJump;
}
