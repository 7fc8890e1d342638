/*
 * Holds the third-person player's movement controls: the on-screen fire joystick.
 */
using UnityEngine;

[System.Serializable]
public class TPSMovement
{
	public Joystick fireJoystick;
}
