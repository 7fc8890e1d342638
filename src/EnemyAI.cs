/*
 * The behaviour of a human enemy: patrols its waypoint group, spots the player and friends within
 * attackRange, moves closer from shootRange and shoots them in bursts, flees with fleeProbability and
 * searches for lost targets, driving AIAnimation, AIWeapons and the pathfinding chosen.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Enemy AI")]
public class EnemyAI : MonoBehaviour
{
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
	public string waypointsGroupName = "Shared";								// Waypoint group's name.
	public EnemyPathType usePathfinding = EnemyPathType.None;					// To use the internal pathfinding or to use AStar.
}
