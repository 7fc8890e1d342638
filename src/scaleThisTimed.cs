/*
 * Holds a scale value and the delay, scale-up, hold and scale-down times as inspector settings.
 */
using UnityEngine;

[System.Serializable]
public class scaleThisTimed : MonoBehaviour
{
	public float scale;
	public float delayBeforeBegin;
	public float scaleUpTime;
	public float remainScaled;
	public float scaleDownTime;
	public virtual void  Update (){
	}
}
