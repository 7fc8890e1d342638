/*
 * Holds LevelStatus's gate: an object that opens before the level exit once all enemies are killed,
 * all items found, all doors opened or all objects destroyed. Opening plays its sound and animation
 * (or hides it), shows gateText and, with a gate camera, shows the gate for gateTime seconds.
 */
using UnityEngine;

[System.Serializable]
public class Gate
{
	public GateType gateType = GateType.GateOff;
	public GameObject gateObject;
	public Transform gateCamera;
	public AudioClip gateSound;
	public string gateText = "Gate Opened";
	public float gateTime = 2.0f;						//seconds of the gate camera; 0 uses its animation's length
	[System.NonSerialized] public Animation gateAnim;
	[System.NonSerialized] public bool gateUsed;
}
