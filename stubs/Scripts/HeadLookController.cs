// Stands in for the head look controller of the Unity wiki, with the game's targetTransform and the
// weight and aiming flag on each segment: after the animation it bends the bones of each segment
// toward targetTransform, as much as that segment's effect (0 to 1).
using UnityEngine;

public class HeadLookController : MonoBehaviour
{
	[System.Serializable]
	public class BendingSegment
	{
		public bool useForAiming = false;
		public float effect = 1.0f;
	}

	public BendingSegment[] segments = new BendingSegment[0];
	public Transform targetTransform;
}
