/*
 * The behaviour of a friendly human: patrols its waypoint group, follows the player once it has seen
 * him (between minDistanceToPlayer and maxDistanceToPlayer), spots enemies within attackRange and
 * shoots them in bursts, flees and searches like an enemy. As a recruit it takes the squad commands
 * (move, return to formation, cease fire, fire at will, dismiss), and it answers the player's
 * conversation.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Friendly AI")]
public class FriendlyAI : MonoBehaviour
{
	public string friendName = "Friend";										// Name shown in the squad commands.
	public Texture avatar;														// Picture in the recruits bar.
	public Texture deactivatedAvatar;											// Picture in the recruits bar while the friend is inactive.
	public float attackRange = 50;												// The range, at which enemies will be spotted.
	public float fleeProbability;												// The probability, that the unit is afraid (flees).
	public float shootRange = 30;												// The range, at which the NPC will start to move closer towards it's target.
	public float burstIntervalMin = 0.5f;										// Shortest pause between two bursts.
	public float burstIntervalMax = 1.0f;										// Longest pause between two bursts.
	public float burstTimeMin = 0.05f;											// Shortest burst.
	public float burstTimeMax = 0.3f;											// Longest burst.
	public bool shootEnemies = true;											// Enemies will always be shot at.
	public bool moveTowardsEnemies = true;										// Enemies will cause the NPC to move towards them.
	public bool searchForEnemies = true;										// Will cause the NPC to search for enemies at their last known position.
	public float minDistanceToPlayer = 3;										// Minimum distance to the player. If the player's closer than this, we stop.
	public float maxDistanceToPlayer = 6;										// Maximum distance to the player. If the player's further away from this, we start moving again.
	public float playerLostDistance = 50;										// How far do we have to be away from the player for him to be skipped?
	public Vector3 offsetFromPlayer = new Vector3(1, 0, -2);					// Place in the squad formation, in the player's space.
	public string waypointsGroupName = "Shared";								// Waypoint group's name.
	public FriendlyPathType usePathfinding = FriendlyPathType.None;			// To use the internal pathfinding or to use AStar.
	public AudioClip[] conversationSound = new AudioClip[0];					// Answers to the player's conversation lines, by index.
	public AudioClip[] conversationTransmit = new AudioClip[0];				// The same answers heard over the radio.

	[HideInInspector] public bool isRecruit = false;							// Recruited into the player's squad.
	[HideInInspector] public bool wasDetected = false;							// True while fighting an enemy it has spotted.
	[HideInInspector] public bool playerDetected = false;						// We're going for the player.

	public virtual void Conversation(int index, float delay)
	{
	}

	public virtual void NextWaypoint()
	{
	}

	public virtual void CommandMove(Vector3 point)
	{
	}

	public virtual void CommandReturn()
	{
	}

	public virtual void CommandCeaseFire()
	{
	}

	public virtual void CommandFireAtWill()
	{
	}

	public virtual void Dismiss()
	{
	}
}
