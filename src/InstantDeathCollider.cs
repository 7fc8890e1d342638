/*
 * Kills or removes whatever enters this trigger. It picks one action by the first component found
 * on the entering collider's root: Player, CharacterDamage, DamageReceiver, TimedObjectDestructor,
 * or Spawner destruction for a root-level object that has none of these.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Instant Death Collider")]
public class InstantDeathCollider : MonoBehaviour 
{
	public virtual IEnumerator OnTriggerEnter( Collider col ) 
	{
		Player player  = col.transform.root.GetComponent<Player>();
		CharacterDamage character = col.transform.root.GetComponent<CharacterDamage>();
		DamageReceiver mech = col.transform.root.GetComponent<DamageReceiver>();
		TimedObjectDestructor destructed = col.transform.root.GetComponent<TimedObjectDestructor>();
		if (player != null)
		{
			// The Die message reaches the player one frame after entry.
			yield return null;
			player.SendMessage( "Die", new DamageInfo(0, Vector3.zero, DamageType.Fall, true) );
		}
		else if (character != null)
		{
			character.SendMessage( "Detonate", new DamageInfo(0, Vector3.zero, DamageType.Fall, true) );
		}
		else if (mech != null)
		{
			mech.SendMessage("Detonate");
		}
		else if (destructed != null)
		{
			// Every destructor under the root is restarted with a three-second timeout.
			var destructors = destructed.gameObject.GetComponentsInChildren<TimedObjectDestructor>();
			for (int i=0;i<destructors.Length;i++)
			{
				destructors[i].timeOut = 3;
				destructors[i].Start();
			}
		}
		else if (col.transform.root == col.transform) Spawner.Destroy( col.gameObject );
	}

	public virtual void Reset()
	{
		// Adds a box collider when none exists, then makes the collider a trigger.
		if (collider == null) gameObject.AddComponent<BoxCollider>();
		collider.isTrigger = true;
	}
}
