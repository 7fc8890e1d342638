/*
 * Spins the object each frame around its own axes at the given degrees per second, by default 90
 * around X.
 */
using UnityEngine;

[System.Serializable]
public class rotateThis : MonoBehaviour
{
	public float rotationSpeedX = 90;
	public float rotationSpeedY;
	public float rotationSpeedZ;
	public Vector3 rotationVector = new Vector3(90, 0, 0);
	
	public virtual void  Update (){
	    transform.Rotate(new Vector3(rotationSpeedX,rotationSpeedY,rotationSpeedZ) * Time.deltaTime);
	}
}
