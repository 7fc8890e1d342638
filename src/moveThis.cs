/*
 * Moves the object each frame at a constant speed along its own axes, scaled by frame time.
 */
using UnityEngine;

[System.Serializable]
public class moveThis : MonoBehaviour
{
	public float translationSpeedX;
	public float translationSpeedY = 1;
	public float translationSpeedZ;
	public virtual void  Update (){
		transform.Translate(new Vector3(translationSpeedX,translationSpeedY,translationSpeedZ) * Time.deltaTime);
	}
}
