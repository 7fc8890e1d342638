/*
 * Adds up time from the first Update and switches the target object on once more than delay
 * seconds have passed.
 */
using UnityEngine;

[System.Serializable]
public class activateWithDelay : MonoBehaviour
{
	public GameObject activateThis;
	public float delay = 2;
	private float delayTime;
	public virtual void  Update (){
		delayTime += Time.deltaTime;
		if (delayTime > delay)
			activateThis.SetActive(true);
	}
}
