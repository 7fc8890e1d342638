/*
 * Sets the target behaviour's enabled flag to the pause value passed to the DidPause override.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Enable When Paused")]

public class EnableWhenPaused : HideGuiWhenPaused{
	public MonoBehaviour target;
	
	public override void DidPause (  bool pause  ){
		target.enabled = pause;
	}
}
