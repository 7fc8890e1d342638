/*
 * The first-person camera of the player, on the player's Camera object: mouse, joystick or touch
 * look, looking down the sight of the current weapon (downSight) with its scope, and the recoil
 * that guns add to inertialX and inertialY when they fire.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Camera/FPS Camera")]
public class FPSCamera : MonoBehaviour
{
	public Joystick cameraJoystick;

	[HideInInspector] public float inertialX;
	[HideInInspector] public float inertialY;
	[System.NonSerialized] public static bool downSight;
}
