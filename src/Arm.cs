/*
 * One arm of ArmIK: its upper arm, forearm and hand bones, the weapon point its hand snaps to, and
 * how strongly (0 is the animation alone, 1 is the hand on the weapon).
 */
using UnityEngine;

[System.Serializable]
public class Arm
{
	public Transform upperArm;
	public Transform forearm;
	public Transform hand;
	public Transform aimWeapon;
	public float adjustment = 0.0f;
}
