/*
 * Bends a character's arms after the animation so that each hand holds its weapon, as strongly as
 * the arm's adjustment says. AIAnimation sets the adjustment of the first arm while aiming.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Arm IK")]
public class ArmIK : MonoBehaviour
{
	public Arm[] arms = new Arm[] { new Arm() };
}
