// Stands in for the leg controller of the Locomotion System for Unity: it holds the character's legs,
// each with its ankle bone, which the leg animator steps and the footprints read.
using UnityEngine;

public class LegController : MonoBehaviour
{
	[System.Serializable]
	public class LegInfo
	{
		public Transform ankle;
	}

	public LegInfo[] legs = new LegInfo[0];
}
