using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/GUI/Enable When Paused")]

public class EnableWhenPaused : MonoBehaviour{
	public MonoBehaviour target;
	
	public virtual void DidPause (  bool pause  ){
		target.enabled = pause;
	}
}
