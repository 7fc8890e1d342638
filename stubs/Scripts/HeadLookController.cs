// Stands in for the head look controller of the Unity wiki, with the game's targetTransform and the
// weight and aiming flag on each segment: after the animation it bends the bone chain of each segment
// (firstTransform down to lastTransform) so that the last bone turns from the character's forward
// toward targetTransform, as much as that segment's effect (0 to 1), spread over the bones of the chain.
// Without a target the bones keep their pose.
using UnityEngine;
using System.Collections.Generic;

public class HeadLookController : MonoBehaviour
{
	[System.Serializable]
	public class BendingSegment
	{
		public Transform firstTransform;
		public Transform lastTransform;
		public bool useForAiming = false;
		public float effect = 1.0f;
		internal Transform[] chain;
		internal Quaternion[] pose;
	}

	public BendingSegment[] segments = new BendingSegment[0];
	public Transform targetTransform;

	void Start()
	{
		foreach (BendingSegment segment in segments)
		{
			List<Transform> chain = new List<Transform>();
			for (Transform bone = segment.lastTransform; bone != null; bone = bone.parent)
			{
				chain.Insert(0, bone);
				if (bone == segment.firstTransform) break;
			}
			segment.chain = chain.ToArray();
			segment.pose = new Quaternion[chain.Count];
			for (int i = 0; i < chain.Count; i++) segment.pose[i] = chain[i].localRotation;
		}
	}

	void LateUpdate()
	{
		foreach (BendingSegment segment in segments)
		{
			for (int i = 0; i < segment.chain.Length; i++) segment.chain[i].localRotation = segment.pose[i];
			if (targetTransform == null || segment.chain.Length == 0) continue;
			Vector3 toTarget = targetTransform.position - segment.lastTransform.position;
			Quaternion bend = Quaternion.FromToRotation(transform.forward, toTarget);
			Quaternion step = Quaternion.Slerp(Quaternion.identity, bend, Mathf.Clamp01(segment.effect) / segment.chain.Length);
			foreach (Transform bone in segment.chain) bone.rotation = step * bone.rotation;
		}
	}
}
