/*
 * A respawn point (checkpoint). The first point of the level that starts becomes currentRespawn, and
 * the player makes a point current by walking into its trigger: the dead player and NPCs come back at
 * currentRespawn. FireEffect is run by whoever respawns there: it plays the point's sound and lets its
 * particle emitters burst for effectTime seconds.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Respawn : MonoBehaviour
{
	public static Respawn currentRespawn;								//the checkpoint the player reached last
	
	private const float effectTime = 1.0f;								//how long the emitters burst
	
	public virtual void Start()
	{
		//a point left from the previous level is destroyed, so it reads as null here
		if (currentRespawn == null)
			currentRespawn = this;
	}
	
	//the player reached this checkpoint
	
	public virtual void OnTriggerEnter(Collider col)
	{
		if (col.GetComponent<Player>() != null)
			currentRespawn = this;
	}
	
	//runs on the respawned character's script, so it does not depend on this object's coroutines
	
	public virtual IEnumerator FireEffect()
	{
		if (audio != null)
			audio.Play();
		
		ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>();
		foreach (ParticleEmitter pe in emitters)
			pe.emit = true;
		
		yield return new WaitForSeconds(effectTime);
		
		foreach (ParticleEmitter pe in emitters)
			pe.emit = false;
	}
}
