// Stands in for the leg animator of the Locomotion System for Unity, with legs and legStates readable
// from outside: it plays the motion group that the character cross-fades to and steps each leg of its
// LegController in turn, counting the steps of each leg in its state (stepNr).
using UnityEngine;

public class LegAnimator : MonoBehaviour
{
	[System.Serializable]
	public class LegState
	{
		public int stepNr;
	}

	public bool startAutomatically = true;
	[System.NonSerialized] public LegController.LegInfo[] legs = new LegController.LegInfo[0];
	[System.NonSerialized] public LegState[] legStates = new LegState[0];
}
