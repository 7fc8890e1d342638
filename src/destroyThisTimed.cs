/*
 * Destroys its own object destroyTime seconds after Start, five by default.
 */
using UnityEngine;

[System.Serializable]
public class destroyThisTimed : MonoBehaviour
{
	public float destroyTime = 5;
	public virtual void  Start (){
		Destroy (gameObject,destroyTime);
	}
}
