/*
 * Launches a player touching the pad by sending SuperJump with jumpHeight.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Jump Pad")]
public class Jumppad : MonoBehaviour 
{
	public float jumpHeight;
	public bool trampoline;

	public Jumppad()
	{
		jumpHeight = 5f;
		trampoline = true;
	}

	public virtual void OnTriggerEnter (Collider col) 
	{
		// A plain pad fires once on entry. A trampoline fires from OnTriggerStay on every physics
		// step the player stays inside, replaying the sound each time.
		if (trampoline) return;
		var player=col.GetComponent<Player>();
		if (player != null) 
		{
			if (audio) audio.Play();
			player.SendMessage("SuperJump",jumpHeight);
		}
	}

	public virtual void OnTriggerStay (Collider col) 
	{
		if (!trampoline) return;
		var player=col.GetComponent<Player>();
		if (player != null) 
		{
			if (audio) audio.Play();
			player.SendMessage("SuperJump",jumpHeight);
		}
	}
}
