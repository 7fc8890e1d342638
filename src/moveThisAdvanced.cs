/*
 * Moves the object with a speed and force that get a random offset per instance, damps that speed,
 * and adds a fall along world Y that grows over time. Start adds the random offsets once. Update
 * snaps tiny speeds to zero, adds force, damps, moves in local space, then applies gravity in
 * world space.
 */
using UnityEngine;

[System.Serializable]
public class moveThisAdvanced : MonoBehaviour
{
	public float translationSpeedX;
	public float translationSpeedY = 1;
	public float translationSpeedZ;
	public float translationSpeedXRnd;
	public float translationSpeedYRnd;
	public float translationSpeedZRnd;
	public float forceX;
	public float forceY;
	public float forceZ;
	public float forceXRnd;
	public float forceYRnd;
	public float forceZRnd;
	public float gravity = -10;
	public float dampening = 1;
	private float dampeningTargetAtNextSecond;
	private float dampeningTime;
	public float speedTreshold = 0.001f;
	private float gravityAdd;
	public virtual void  Start (){
		// Each random term lies evenly around the base value: Random.value*R - R/2 ranges from
		// -R/2 to R/2, so forceXRnd 4 gives an offset between -2 and 2.
		forceX += Random.value * forceXRnd - forceXRnd/2;
		forceY += Random.value * forceYRnd - forceYRnd/2;
		forceZ += Random.value * forceZRnd - forceZRnd/2;
		translationSpeedX += translationSpeedXRnd * Random.value - translationSpeedXRnd/2;
		translationSpeedY += translationSpeedYRnd * Random.value - translationSpeedYRnd/2;
		translationSpeedZ += translationSpeedZRnd * Random.value - translationSpeedZRnd/2;
	}
	public virtual void  Update (){
		if (Mathf.Abs(translationSpeedX) < speedTreshold) translationSpeedX = 0;
		if (Mathf.Abs(translationSpeedY) < speedTreshold) translationSpeedY = 0;
		if (Mathf.Abs(translationSpeedZ) < speedTreshold) translationSpeedZ = 0;
		translationSpeedX += Time.deltaTime * forceX;
		translationSpeedY += Time.deltaTime * forceY;
		translationSpeedZ += Time.deltaTime * forceZ;
		dampeningTime += Time.deltaTime;
		// dampeningTime keeps growing and Mathf.Lerp clamps its t to 1, so after one second each
		// frame multiplies the speed by dampening outright; the default of 1 leaves it unchanged.
		dampeningTargetAtNextSecond = translationSpeedX * dampening;
		translationSpeedX = Mathf.Lerp(translationSpeedX, dampeningTargetAtNextSecond, dampeningTime);
		dampeningTargetAtNextSecond = translationSpeedY * dampening;
		translationSpeedY = Mathf.Lerp(translationSpeedY, dampeningTargetAtNextSecond, dampeningTime);
		dampeningTargetAtNextSecond = translationSpeedZ * dampening;
		translationSpeedZ = Mathf.Lerp(translationSpeedZ, dampeningTargetAtNextSecond, dampeningTime);
		transform.Translate(new Vector3(translationSpeedX,translationSpeedY,translationSpeedZ) * Time.deltaTime);
		// gravityAdd builds up like a falling speed: after 2 seconds at -10 the object drops about
		// 20 units per second.
		gravityAdd += gravity * Time.deltaTime;
		transform.Translate(new Vector3(0,gravityAdd,0 ) * Time.deltaTime, Space.World);
	}
}
