/*
 * A respawn point. The one the player reached last is currentRespawn, where the dead player and
 * NPCs come back; FireEffect plays the respawn effect there.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Respawn")]
public class Respawn : MonoBehaviour
{
	public static Respawn currentRespawn;

	public virtual IEnumerator FireEffect()
	{
		yield break;
	}
}
