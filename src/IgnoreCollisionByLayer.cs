/*
 * Makes this object's collider ignore any collider on a chosen layer once that collider enters its
 * trigger.
 */
using System;
using UnityEngine;

[Serializable]
[RequireComponent (typeof (Rigidbody))]
[AddComponentMenu("Shooter Engine/Misc/Ignore Collision by Layer")]
public class IgnoreCollisionByLayer : MonoBehaviour 
{
	public LayerMask layersToIgnore;

	public virtual void OnTriggerEnter(Collider col) 
	{
		// Layer 8 gives the bit 256, which is tested against the mask.
		int layerBitMask = 1 << col.gameObject.layer;
		if ( (layerBitMask & layersToIgnore.value) == 0 ) return;
		Physics.IgnoreCollision(col, collider, true);
	}

	public virtual void Reset() 
	{
		// Reset runs when the component is added in the editor and makes the required body
		// kinematic.
		if (rigidbody != null) rigidbody.isKinematic = true;
	}
}
