/*
 * After delayBeforeBegin seconds scales the object up to scale over scaleUpTime, holds it there for
 * remainScaled seconds, then scales it back down to its first size over scaleDownTime.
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
	private Vector3 startScale;
	private float timer;

	public virtual void Start (){
		startScale = transform.localScale;
	}

	public virtual void  Update (){
		timer += Time.deltaTime;
		float t = timer - delayBeforeBegin;
		if (t < 0) return;
		Vector3 scaled = Vector3.one * scale;
		if (t < scaleUpTime) transform.localScale = Vector3.Lerp(startScale, scaled, t / scaleUpTime);
		else if ((t -= scaleUpTime) < remainScaled) transform.localScale = scaled;
		else transform.localScale = Vector3.Lerp(scaled, startScale, (t - remainScaled) / scaleDownTime);
	}
}
