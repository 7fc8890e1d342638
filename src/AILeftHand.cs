/*
 * Serializable flags for when the left hand snaps to the weapon.
 */
using UnityEngine;

[System.Serializable]
public class AILeftHand{
	public bool alwaysSnapHandToWeapon = false;
	public bool includingJump = true;
	public bool includingIdle = true;
}
