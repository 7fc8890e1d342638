/*
 * Bends a character's arms after the animation so that each hand holds its weapon, as strongly as
 * the arm's adjustment says: the elbow keeps the side the animation bent it to, the upper arm and
 * forearm turn so that the hand reaches the weapon point, and the hand takes its rotation.
 * AIAnimation sets the adjustment of the first arm while aiming.
 */
using UnityEngine;

[System.Serializable]
public class ArmIK : MonoBehaviour
{
	public Arm[] arms = new Arm[] { new Arm() };

	public virtual void LateUpdate()
	{
		foreach (Arm arm in arms)
		{
			if (arm.aimWeapon == null || arm.adjustment <= 0 || arm.upperArm == null || arm.forearm == null || arm.hand == null) continue;

			Vector3 shoulder = arm.upperArm.position;
			Vector3 target = Vector3.Lerp(arm.hand.position, arm.aimWeapon.position, arm.adjustment);
			float upperLength = Vector3.Distance(shoulder, arm.forearm.position);
			float lowerLength = Vector3.Distance(arm.forearm.position, arm.hand.position);
			Vector3 toTarget = target - shoulder;
			float reach = Mathf.Clamp(toTarget.magnitude, Mathf.Abs(upperLength - lowerLength) + 0.001f, upperLength + lowerLength - 0.001f);
			Vector3 along = toTarget.normalized;

			// Where the elbow goes: the side it bends to now, at the angle the two lengths allow
			Vector3 side = (arm.forearm.position - shoulder) - Vector3.Project(arm.forearm.position - shoulder, along);
			if (side.sqrMagnitude < 1e-6f) side = arm.upperArm.up - Vector3.Project(arm.upperArm.up, along);
			float cos = Mathf.Clamp((upperLength * upperLength + reach * reach - lowerLength * lowerLength) / (2 * upperLength * reach), -1, 1);
			Vector3 elbow = shoulder + along * upperLength * cos + side.normalized * upperLength * Mathf.Sqrt(1 - cos * cos);

			arm.upperArm.rotation = Quaternion.FromToRotation(arm.forearm.position - shoulder, elbow - shoulder) * arm.upperArm.rotation;
			arm.forearm.rotation = Quaternion.FromToRotation(arm.hand.position - arm.forearm.position, target - arm.forearm.position) * arm.forearm.rotation;
			arm.hand.rotation = Quaternion.Slerp(arm.hand.rotation, arm.aimWeapon.rotation, arm.adjustment);
		}
	}
}
