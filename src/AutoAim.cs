/*
 * Holds the auto-aim options: whether the player's aim snaps to enemies, whether the target can be
 * selected, whether the choice is made relative to the player rather than the camera, and the
 * widest angle from the view at which a target is taken in third person.
 */
using UnityEngine;

[System.Serializable]
public class AutoAim
{
	public bool autoAiming = true;
	public bool isSelectable = false;
	public bool relativeToPlayer = false;
	public float thirdPersonMaxAngle = 30.0f;
}
