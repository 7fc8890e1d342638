// Stands in for the leg controller of the Locomotion System for Unity: it holds the character's legs
// (hip, ankle and toe bones), which the leg animator steps and the footprints read.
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
