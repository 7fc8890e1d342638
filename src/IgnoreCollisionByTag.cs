/*
 * Makes this object's collider ignore collisions with any collider tagged tagToIgnore once it
 * enters the trigger; the default tag is Thing.
 */
using System;
using UnityEngine;

[Serializable]
[RequireComponent (typeof (Rigidbody))]
[AddComponentMenu("Shooter Engine/Misc/Ignore Collision by Tag")]
public class IgnoreCollisionByTag : MonoBehaviour 
{
	public string tagToIgnore;

	public IgnoreCollisionByTag()
	{
		tagToIgnore = "Thing";
	}

	public virtual void OnTriggerEnter(Collider col) 
	{
		if ( col.CompareTag( tagToIgnore ) ) Physics.IgnoreCollision(col, collider, true);
	}

	public virtual void Reset() 
	{
		// Editor Reset makes the required body kinematic.
		if (rigidbody != null) rigidbody.isKinematic = true;
	}
}
