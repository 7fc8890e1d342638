// Stands in for the leg animator of the Locomotion System for Unity, with legs and legStates readable
// from outside. Once started (startAutomatically) it steps the legs of its LegController in turn as the
// character travels over the ground, a step each stepLength metres, and counts the steps of each leg in
// its state (stepNr). It does not pose the bones: the motion group the character cross-fades to is left
// to the Animation component.
using UnityEngine;

public class LegAnimator : MonoBehaviour
{
	[System.Serializable]
	public class LegState
	{
		public int stepNr;
	}

	const float stepLength = 0.7f;

	public bool startAutomatically = true;
	[System.NonSerialized] public LegController.LegInfo[] legs = new LegController.LegInfo[0];
	[System.NonSerialized] public LegState[] legStates = new LegState[0];

	Vector3 lastPosition;
	float travelled;
	int nextLeg;

	void Awake()
	{
		legs = GetComponent<LegController>().legs;
		legStates = new LegState[legs.Length];
		for (int i = 0; i < legs.Length; i++) legStates[i] = new LegState();
		lastPosition = transform.position;
	}

	void LateUpdate()
	{
		Vector3 move = transform.position - lastPosition;
		lastPosition = transform.position;
		if (!startAutomatically || legs.Length == 0) return;
		move.y = 0f;
		travelled += move.magnitude;
		while (travelled >= stepLength)
		{
			travelled -= stepLength;
			legStates[nextLeg].stepNr++;
			nextLeg = (nextLeg + 1) % legs.Length;
		}
	}
}
