/*
 * The behaviour of a human enemy: patrols its waypoint group, spots the player and friends within
 * attackRange, moves closer from shootRange and shoots them in bursts, flees with fleeProbability and
 * searches for lost targets, driving AIAnimation, AIWeapons and the pathfinding chosen. Standing to
 * shoot it crouches and aims; too close it backs away. Allies hear of the target it has spotted
 * (SetEnemy), and a shot from the player (OnFire) makes it go for him.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class EnemyAI : MonoBehaviour
{
	public float attackRange = 50;												// The range, at which enemies will be spotted.
	public float fleeProbability;												// The probability, that the unit is afraid (flees).
	public float minFleeTime = 15;												// How much time will we run for maximum before reevaluate?
	public float shootRange = 30;												// The range, at which the NPC will start to move closer towards it's target.
	public float dontComeCloserRange = 2;										// The range, at which the NPC backs away from its target.
	public float attackAngle = 10;												// How far the NPC may face away from its target and still shoot.
	public float burstIntervalMin = 0.5f;										// Shortest pause between two bursts.
	public float burstIntervalMax = 1.0f;										// Longest pause between two bursts.
	public float burstTimeMin = 0.05f;											// Shortest burst.
	public float burstTimeMax = 0.3f;											// Longest burst.
	public bool receiveEnemies = true;											// Will this unit accept information about spotted enemies from others?
	public bool shootEnemies = true;											// Enemies will always be shot at.
	public bool moveTowardsEnemies = true;										// Enemies will cause the NPC to move towards them.
	public bool searchForEnemies = true;										// Will cause the NPC to search for enemies at their last known position.
	public float searchTimeMin = 15;											// Minimum searching time.
	public float searchTimeMax = 30;											// Maximum searching time.
	public string waypointsGroupName = "Shared";								// Waypoint group's name.
	public float pickNextWaypointDistance = 2;									// Minimum distance from waypoint for us to pick the next one.
	public Transform lookFrom;													// Describes, from where the NPC will be able to see targets.
	public LayerMask lookFromLayerMask = -1;									// The layers used for raycasting from the transform above.
	public EnemyPathType usePathfinding = EnemyPathType.None;					// To use the internal pathfinding or to use AStar.
	public float internalRepathRate = 0.5f;										// How often the pathfinding will repath (ONLY for internal!).

	[HideInInspector] public bool wasDetected = false;							// True while it deals with a target it has spotted.
	[HideInInspector] public bool danger = false;								// True, if we have to run away.

	private float patrolPauseTime = 10;											// A variable that gets updated to the current waypoint's suggested pause time.
	private float intuitiveSearchTime = 4;										// Intuitive search's time.
	private float panicRepathInterval = 1;										// How often a fleeing NPC picks another waypoint.

	private Transform t;
	private Transform target;
	private Transform player;
	private Transform dangerEnemy;
	private AIAnimation ai;
	private AIWeapons aiWeapons;
	private AimWeapons[] aimWeapons;
	private CharacterController controller;
	private NavMeshAgent agent;

	private AutoWayPoint curWayPoint;											// The current waypoint.
	private Vector3 currentWaypoint;											// The A* path's next point.
	private Vector3 initialPosition;
	private float lookFromHeight;												// Standing height of lookFrom.

	private float internalRepathTimer = -1;
	private float panicRepathTimer = -1;
	private float burstTimer = -1;												// The current burst lasts until then.
	private float shootTimer = -1;												// No new burst before then.

	private bool wasReceived = false;											// True if we received an enemy from somewhere else.
	private bool flee = false;													// Do we flee from what we have spotted?
	private bool crouched = false;

	public virtual void Start()
	{
		t = transform;
		initialPosition = t.position;
		ai = GetComponent<AIAnimation>();
		aiWeapons = GetComponent<AIWeapons>();
		aimWeapons = GetComponentsInChildren<AimWeapons>(true);
		controller = GetComponent<CharacterController>();
		agent = GetComponent<NavMeshAgent>();
		if (agent != null)
			agent.updatePosition = agent.updateRotation = false;
		player = LevelStatus.playerObject.transform;
		lookFromHeight = lookFrom.localPosition.y;
	}

	public virtual void OnEnable()
	{
		IsDead();
		StartCoroutine(FindPlayer());
	}

	public virtual void OnDisable()
	{
		wasDetected = false;
		StopAllCoroutines();
	}

	public virtual IEnumerator FindPlayer()
	{
		yield return Time.timeSinceLevelLoad > 0;
		StartCoroutine(Patrol());
	}

	public virtual IEnumerator Patrol()
	{
		curWayPoint = AutoWayPoint.FindClosest(t.position, waypointsGroupName);

		while (true)
		{
			if (target == null || !target.gameObject.activeInHierarchy)
			{
				wasDetected = false;
				wasReceived = false;
			}

			if (FindClosest() != null)
				target = FindClosest().transform;

			bool seen = CanSeeTarget(target, attackRange) || wasReceived;
			if (seen && !wasDetected)
			{
				wasDetected = true;
				flee = Random.value <= Mathf.Clamp01(fleeProbability);
				SendEnemy();
			}

			if (danger || (seen && flee))
				yield return StartCoroutine("StopAttack");
			else if (seen && shootEnemies)
			{
				yield return StartCoroutine("AttackPlayer");
				wasDetected = false;
			}

			ai.stopWaiting = false;

			Vector3 patrolPoint = initialPosition;
			if (curWayPoint != null)
			{
				patrolPoint = curWayPoint.transform.position;
				patrolPauseTime = curWayPoint.pauseTime;
			}

			if (Vector3.Distance(patrolPoint, t.position) > pickNextWaypointDistance)
			{
				ai.SetSpeed(ai.aiMovement.walkSpeed);
				FindPath(patrolPoint);
			}
			else
			{
				if (curWayPoint != null)
					curWayPoint = PickNextWaypoint(curWayPoint);
				yield return StartCoroutine("Idle");
			}

			yield return null;
		}
	}

	public virtual IEnumerator Idle()
	{
		wasDetected = false;
		float timeout = Random.Range(0.75f, 1.25f) * patrolPauseTime;
		while (timeout > 0)
		{
			if (FindClosest() != null)
				target = FindClosest().transform;
			if (danger || wasReceived || CanSeeTarget(target, attackRange))
				yield break;
			ai.SetSpeed(0);
			timeout -= Time.deltaTime;
			yield return null;
		}
	}

	public virtual IEnumerator AttackPlayer()
	{
		while (true)
		{
			if (danger || !shootEnemies || target == null || !target.gameObject.activeInHierarchy)
				break;

			if (FindClosest() != null)
				target = FindClosest().transform;

			float distance = Vector3.Distance(t.position, target.position);
			if (distance > attackRange && !wasReceived)
				break;

			if (CanSeeTarget(target, attackRange))
			{
				ai.stopWaiting = true;
				Vector3 targetDirection = target.position - t.position;
				targetDirection.y = 0;
				float angle = Vector3.Angle(targetDirection, t.forward);

				if (distance > shootRange)
				{
					Crouch(false);
					Aim(false);
					if (moveTowardsEnemies)
					{
						ai.SetSpeed(ai.aiMovement.runSpeed);
						FindPath(target.position);
					}
					else
					{
						ai.SetSpeed(0);
						ai.RotateTowards(targetDirection);
					}
				}
				else
				{
					if (distance < dontComeCloserRange)
					{
						Crouch(false);
						ai.SetSpeed(ai.aiMovement.walkSpeed);
						ai.RotateTowards(targetDirection);
						ai.MoveBackwards(targetDirection);
					}
					else
					{
						Crouch(true);
						ai.SetSpeed(0);
						ai.RotateTowards(targetDirection);
					}
					if (ai.hasWeapon)
					{
						Aim(true);
						Shoot(angle);
					}
				}
			}
			else
			{
				Crouch(false);
				Aim(false);
				wasReceived = false;
				if (searchForEnemies)
					yield return StartCoroutine("SearchPlayer", target);
				if (!CanSeeTarget(target, attackRange))
					break;
			}

			yield return null;
		}
		Crouch(false);
		Aim(false);
	}

	public virtual IEnumerator SearchPlayer(Transform @object)
	{
		float timeout = Random.Range(searchTimeMin, searchTimeMax);
		float intuitiveTimer = timeout - Random.Range(0.8f, 1.25f) * intuitiveSearchTime;
		Vector3 destination = t.position;

		while (timeout > 0)
		{
			if (@object == null || !@object.gameObject.activeInHierarchy || danger)
				break;
			if (FindClosest() != null)
				target = FindClosest().transform;
			if (CanSeeTarget(target, attackRange))
				break;

			// For a moment we guess where it went, then we look where it was last.
			if (timeout > intuitiveTimer)
				destination = @object.position;

			if (Vector3.Distance(t.position, destination) > pickNextWaypointDistance)
			{
				ai.SetSpeed(ai.aiMovement.runSpeed);
				FindPath(destination);
			}
			else
				ai.SetSpeed(0);

			timeout -= Time.deltaTime;
			yield return null;
		}
	}

	public virtual IEnumerator StopAttack()
	{
		if (dangerEnemy == null)
			dangerEnemy = target;
		Crouch(false);
		Aim(false);
		ai.stopWaiting = true;
		if (curWayPoint != null)
			curWayPoint = PickNextWaypoint(curWayPoint);

		float enoughTime = Time.time + Random.Range(0.75f, 1.25f) * minFleeTime;

		while (true)
		{
			if (FindClosest() != null)
				target = FindClosest().transform;

			if (Time.time > enoughTime)
			{
				if (CanSeeTarget(target, attackRange) && !danger)
					enoughTime = Time.time + Random.Range(0.75f, 1.25f) * minFleeTime;
				else
				{
					danger = false;
					wasDetected = false;
					wasReceived = false;
					dangerEnemy = null;
					curWayPoint = AutoWayPoint.FindClosest(t.position, waypointsGroupName);
					if (curWayPoint != null)
						curWayPoint = PickNextWaypoint(curWayPoint);
					break;
				}
			}

			if (Time.time > panicRepathTimer || (curWayPoint != null && Vector3.Distance(curWayPoint.transform.position, t.position) < pickNextWaypointDistance))
			{
				if (CanSeeTarget(target, attackRange))
					dangerEnemy = target;
				if (curWayPoint != null)
					curWayPoint = PickNextWaypoint(curWayPoint);
				panicRepathTimer = Time.time + Random.Range(0.75f, 1.25f) * panicRepathInterval;
			}

			ai.SetSpeed(ai.aiMovement.runSpeed);
			if (curWayPoint != null)
				FindPath(curWayPoint.transform.position);
			else if (dangerEnemy != null)
				FindPath(t.position + t.position - dangerEnemy.position);
			else
				ai.SetSpeed(0);

			yield return null;
		}
	}

	// One frame of a burst: fire while it lasts and we face the target, then wait for the next one.
	public virtual void Shoot(float angle)
	{
		if (burstTimer > Time.time)
		{
			if (angle < attackAngle && !ai.busy)
			{
				UniversalGun gun = aiWeapons.universalWeapons[aiWeapons.weaponIndex];
				if (gun != null)
				{
					gun.SendMessage("Fire");
					if (ai.a != null && ai.a["shoot" + aiWeapons.weaponIndex] != null)
						ai.a.CrossFade("shoot" + aiWeapons.weaponIndex, 0.1f);
				}
			}
		}
		else if (shootTimer < Time.time)
		{
			burstTimer = Time.time + Random.Range(burstTimeMin, burstTimeMax);
			shootTimer = burstTimer + Random.Range(burstIntervalMin, burstIntervalMax);
		}
	}

	public virtual void Aim(bool on)
	{
		foreach (AimWeapons aimWeapon in aimWeapons)
			aimWeapon.customTargetSettings.customTarget = on ? target : null;
		if (ai.aim == on)
			return;
		ai.aim = on;
		if (ai.a != null && ai.hasWeapon)
		{
			if (!on)
			{
				ai.a.Stop("aiming" + aiWeapons.weaponIndex);
				ai.a.Stop("shoot" + aiWeapons.weaponIndex);
			}
			else if (ai.a["aiming" + aiWeapons.weaponIndex] != null)
				ai.a.CrossFade("aiming" + aiWeapons.weaponIndex, 0.2f);
		}
	}

	// Crouching lowers the controller (its feet stay where they are) and the eyes.
	public virtual void Crouch(bool on)
	{
		if (crouched == on)
			return;
		crouched = on;
		ai.crouch = on;
		float height = on ? ai.crouchedControllerHeight : ai.currControllerHeight;
		controller.center += Vector3.up * (height - controller.height) * 0.5f;
		controller.height = height;
		Vector3 eyes = lookFrom.localPosition;
		eyes.y = on ? ai.crouchedLookFromY : lookFromHeight;
		lookFrom.localPosition = eyes;
	}

	public virtual void FindPath(Vector3 destination)
	{
		if (!enabled)
			return;

		if (usePathfinding == EnemyPathType.Internal)
		{
			if (Time.time > internalRepathTimer)
			{
				agent.destination = destination;
				internalRepathTimer = Time.time + Random.Range(0.75f, 1.25f) * internalRepathRate;
			}
			MoveTowards(agent.steeringTarget);
		}
		else if (usePathfinding == EnemyPathType.AStar)
		{
			SendMessage("TargetPosition", destination, SendMessageOptions.DontRequireReceiver);
			MoveTowards(currentWaypoint);
		}
		else
			MoveTowards(destination);
	}

	public virtual void MoveTowards(Vector3 position)
	{
		Vector3 direction = position - t.position;
		direction.y = 0;
		ai.MoveTowards(direction);
	}

	public virtual bool CanSeeTarget(Transform target, float distanceToTarget)
	{
		if (target == null || !target.gameObject.activeInHierarchy || Vector3.Distance(t.position, target.position) > distanceToTarget)
			return false;
		RaycastHit hit = new RaycastHit();
		return Physics.Linecast(lookFrom.position, target.position, out hit, lookFromLayerMask.value) && hit.transform == target;
	}

	// The player and friends, the closest one we can see.
	public virtual GameObject FindClosest()
	{
		List<GameObject> objects = new List<GameObject>();
		if (LevelStatus.playerObject != null)
			objects.Add(LevelStatus.playerObject);
		foreach (GameObject o in GameObject.FindGameObjectsWithTag("Friend"))
			objects.Add(o);

		GameObject closest = null;
		float minDist = Mathf.Infinity;
		foreach (GameObject o in objects)
		{
			float curDist = (o.transform.position - t.position).sqrMagnitude;
			if (curDist < minDist && CanSeeTarget(o.transform, attackRange))
			{
				closest = o;
				minDist = curDist;
			}
		}
		return closest;
	}

	public virtual AutoWayPoint PickNextWaypoint(AutoWayPoint currentWaypoint)
	{
		Vector3 direction = dangerEnemy != null ? t.position - dangerEnemy.position : t.TransformDirection(Vector3.forward);
		AutoWayPoint best = currentWaypoint;
		float maxDot = -10;
		foreach (AutoWayPoint wayPoint in dangerEnemy != null ? AutoWayPoint.waypoints : currentWaypoint.connected)
		{
			if (wayPoint == null || wayPoint == currentWaypoint)
				continue;
			float dot = Vector3.Dot(Vector3.Normalize(wayPoint.transform.position - t.position), direction);
			if (dot > maxDot)
			{
				maxDot = dot;
				best = wayPoint;
			}
		}
		return best;
	}

	// Tells the other enemies around of our target.
	public virtual void SendEnemy()
	{
		foreach (Collider o in Physics.OverlapSphere(t.position, attackRange, lookFromLayerMask))
			if (o.CompareTag("Enemy") && o.transform.root != t)
				o.transform.root.SendMessage("SetEnemy", target, SendMessageOptions.DontRequireReceiver);
	}

	public virtual IEnumerator SetEnemy(Transform enemy)
	{
		yield return new WaitForSeconds(1);
		if (receiveEnemies && enemy != null && !wasDetected)
		{
			target = enemy;
			wasReceived = true;
		}
	}

	// The player has shot at us.
	public virtual void OnFire()
	{
		if (!wasDetected)
		{
			target = player;
			wasReceived = true;
		}
	}

	public virtual void Danger()
	{
		danger = true;
	}

	public virtual void CurrentWaypoint(Vector3 position)
	{
		currentWaypoint = position;
	}

	// Back to the start after a respawn.
	public virtual void IsDead()
	{
		currentWaypoint = transform.position;
		target = null;
		dangerEnemy = null;
		danger = false;
		wasDetected = false;
		wasReceived = false;
		Crouch(false);
	}
}
