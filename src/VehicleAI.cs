using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Vehicle AI")]
public class VehicleAI : MonoBehaviour
{
	public float walkSpeed = 1.0f;												// The amount the NPC can go forwards at walking speed if walking around.
	public float runSpeed = 1.0f;												// The amount the NPC can go forwards if running away.
	
	public float attackRange = 50;												// The range, at which enemies will be spotted.
	public float fleeProbability;													// The probability, that the unit is afraid (flees).
		
	public float minFleeTime = 15;												// How much time will we run for maximum before reevaluate?
		
	public float shootRange = 30;													// The range, at which the NPC will start to move closer towards it's target.
	public float dontComeCloserRange =  5;											// The range, at which the NPC will stop coming closer.	
	
	public bool receiveEnemies;													// Will this unit accept information about spotted enemies from others?
	
	public bool shootEnemies = true;													// Enemies will always be shot at.
	public bool moveTowardsEnemies = true;											// Enemies will cause the NPC to move towards them.
	public bool searchForEnemies = true;												// Will cause the NPC to search for enemies at their last known position.
	
		
	public float moveOnRange = 10;												// How far do we need to be away from our target to start moving towards it?
	
	
	public float searchTimeMin = 15;												// Minimum searching time.
	public float searchTimeMax = 30;												// Maximum searching time.
		
	public float minDistanceToPlayer = 10;										// Minimum distance to the player. If the player's closer than this, we stop.
	public float maxDistanceToPlayer = 20;										// Maximum distance to the player. If the player's further away from this, we start moving again.
	public float playerLostDistance = 50;										// How far do we have to be away from the player for him to be skipped?
	
	public string waypointsGroupName = "Shared";									// Waypoint group's name.
	public float pickNextWaypointDistance = 2;									// Minimum distance from waypoint for us to pick the next one.
		
	public AudioClip[] detectionSound;											// The sound, that is being played when the player is seen.
	public float detectionInterval = 10;											// The minimum interval between two detection sounds.
	
	public AudioClip[] panicSound;												// The sound, that is being played when panicking.
	public float panicInterval = 6;												// The minimum interval between two panic sounds.
	
	public float panicRepathInterval = 1;											// How often should the behaviour path in adrenaline.
	
	public AudioClip[] beforeShootSound;
	public float beforeShootInterval = 10;
	
	public AudioClip[] searchSound;
	public float searchInterval = 30;
	
	public AudioClip[] playerDeadSound;
	public float playerDeadInterval = 10;
	
	
	public Transform lookFrom;													// Describes, from where the NPC will be able to see targets.
	
	public LayerMask lookFromLayerMask = -1;											// The layers used for raycasting from the transform above.
	public LayerMask gridProjectionMask;											// The layer(s) onto which we should project our final pathfinding point.
	
	public VehiclePathType usePathfinding = VehiclePathType.None;								// To use the internal pathfinding or to use AStar.
	
	public float internalRepathRate = 0.5f;											// How often the pathfinding will repath (ONLY for internal!).
		
	[HideInInspector] public bool	wasDetected = false;							// True, if we've spotted the player at least once.
	[HideInInspector] public bool	playerDetected = false;						// We're going for the player.
	
	[HideInInspector] public bool danger = false;								// True, if an enemy is near
	
	[HideInInspector] public float speed;
	[HideInInspector] public Vector3 direction = Vector3.zero;
		
		
	private float patrolPauseTime = 10;											// A variable that gets updated to the current waypoint's suggested pause time.
	private float intuitiveSearchTime = 4;											// Intuitive search's time.
	
	private Transform t;  														// The attached transform.
	private Transform target;  													// The target.
	private Transform player;													// Our player.
	
	private NavMeshAgent agent;
	private Transform dangerEnemy;

		
	private AutoWayPoint curWayPoint;												// The current waypoint.
	private Vector3 currentWaypoint;
	private Vector3 initialPosition;												// The NPC's initial position.
		
	private float internalRepathTimer = -1;											// The timer for the internal repathing.
	
	private float detectionTimer = -1;												// The timer for the detection sound.
	private float panicTimer = -1;												// The timer for the panic sound.
	private float panicRepathTimer = -1;											// The timer for the panic repathing.
	private float shootTimer = -1;												// The timer for the shoot sound.
	private float beforeShootTimer = -1;
	private float searchTimer = -1;
	private float playerDeadTimer = -1;
	
	private bool wasReceived = false;												// True if we received an enemy from somewhere else.
	
	private bool friendly;														// Am I friendly?
	
	private string lookFromTag = "Enemy";											// The vehicle's tag.
	
	private bool reached = false;												// Did we (player chase) reach our destination?
	private bool playing = false;												// Are we playing a sound from here?
	
	private float vol;
	
	public virtual void Start()
	{
		t = transform;
		
		initialPosition = t.position;
		
		agent = GetComponent<NavMeshAgent>();
		
		if(agent != null)
			agent.updatePosition = agent.updateRotation = false;
		
		player = LevelStatus.playerObject.transform;
		
		if(lookFrom.CompareTag("Enemy"))
			friendly = false;
		else if(lookFrom.CompareTag("Friend"))
			friendly = true;
		
		lookFromTag = lookFrom.tag;
		
		vol = audio.volume;
	}
	
	public virtual void OnEnable()
	{
		currentWaypoint = transform.position;
		
		danger = false;
		
		playing = false;
		
		if(lookFrom.CompareTag("Flesh"))
			lookFrom.tag = lookFromTag;
		
		StartCoroutine(FindPlayer());
	}
	
	public virtual void OnDisable()
	{
		wasDetected = false;
	}
	
	public virtual void Disable()
	{
		StopAllCoroutines();
	}
	
	public virtual IEnumerator FindPlayer()
	{
		yield return Time.timeSinceLevelLoad > 0;
		StartCoroutine(Patrol());
	}
		
	public virtual void Update()
	{
		if(usePathfinding == VehiclePathType.AStar)
			Debug.DrawLine(t.position, currentWaypoint, Color.blue);
	}
	
	public virtual void FindPath(Vector3 destination)
	{
		if(!enabled)
			return;
		
		if(usePathfinding == VehiclePathType.Internal)
		{
			if(Time.time > internalRepathTimer)
			{
				agent.destination = destination;
				internalRepathTimer = Time.time + Random.Range(0.75f, 1.25f) * internalRepathRate;
			}
			
			foreach(Vector3 corner in agent.path.corners)
				Debug.DrawRay(corner, Vector3.up * 2, Color.yellow);
			
			MoveTowards(agent.steeringTarget);
		}
		else if(usePathfinding == VehiclePathType.AStar)
		{
			SendMessage("TargetPosition", destination, SendMessageOptions.DontRequireReceiver);
			MoveTowards(currentWaypoint);
		}
		else
			MoveTowards(destination);
	}
		
	public virtual void CurrentWaypoint(Vector3 position)
	{
		currentWaypoint = position;
	}

	public virtual void NextWaypoint()
	{
		curWayPoint = AutoWayPoint.FindClosest(t.position, waypointsGroupName);
		if(curWayPoint != null)
			curWayPoint = PickNextWaypoint(curWayPoint);
	}
	
	public virtual IEnumerator Patrol()
	{
		curWayPoint = AutoWayPoint.FindClosest(t.position, waypointsGroupName);
		
		while(true)
		{
			if(target == null || !target.gameObject.activeInHierarchy)
			{
				wasDetected = false;
				wasReceived = false;
			}
			
			if(FindClosest() != null)
				target = FindClosest().transform;
			
			if(danger)
				yield return StartCoroutine("StopAttack");
			else if(CanSeeTarget(target, attackRange) || wasReceived)
			{
				wasDetected = true;
				
				if(Random.value <= Mathf.Clamp01(fleeProbability))
					yield return StartCoroutine("StopAttack");
				else
				{
					if(detectionSound.Length != 0)
					{
						if(Time.time > detectionTimer)
						{
							StartCoroutine(MaySpeak(detectionSound, 0.3f));
							detectionTimer = Time.time + Random.Range(0.75f, 1.25f) * detectionInterval;
							SendEnemy();
						}
					}
					
					if(shootEnemies)
						yield return StartCoroutine("AttackPlayer");
				}
			}
			else if(friendly && !wasReceived)
			{
				if((playerDetected || CanSeeTarget(player, playerLostDistance)))
				{
					playerDetected = true;
					
					if(moveTowardsEnemies)
						yield return StartCoroutine("GoTogether");
				}
			}
			
			Vector3 patrolPoint = Vector3.zero;
			
			if(curWayPoint == null)
				patrolPoint = initialPosition;
			else
			{
				patrolPoint = curWayPoint.transform.position;
				patrolPauseTime = curWayPoint.pauseTime;
			}
				
			if(Vector3.Distance(patrolPoint, t.position) > pickNextWaypointDistance)
			{
				FindPath(patrolPoint);
				speed = walkSpeed;
			}
			else
			{
				if(curWayPoint != null)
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
		
		while(timeout > 0)
		{
			if(FindClosest() != null)
				target = FindClosest().transform;
			
			if(danger || wasReceived || CanSeeTarget(target, attackRange))
				yield break;
			
			speed = 0;
			
			timeout -= Time.deltaTime;
			
			yield return null;
		}
	}
	
	public virtual IEnumerator StopAttack()
	{
		dangerEnemy = target;
		
		if(curWayPoint != null)
			curWayPoint = PickNextWaypoint(curWayPoint);
		
		float enoughTime = Time.time + Random.Range(0.75f, 1.25f) * minFleeTime;
		
		while (true)
		{
			if(FindClosest() != null)
				target = FindClosest().transform;
			
			if(panicSound.Length != 0)
			{
				if(Time.time > panicTimer && !playing)
				{
					StartCoroutine(MaySpeak(panicSound, 0.3f));
					panicTimer = Time.time + Random.Range(0.75f, 1.25f) * panicInterval;
				}
			}
			
			if(Time.time > enoughTime)
			{
				if(CanSeeTarget(target, attackRange) && !danger)
					enoughTime = Time.time + Random.Range(0.75f, 1.25f) * minFleeTime;
				else
				{
					danger = false;
					
					wasDetected = false;
					wasReceived = false;
					
					dangerEnemy = null;
					
					curWayPoint = AutoWayPoint.FindClosest(t.position, waypointsGroupName);
					if(curWayPoint != null)
						curWayPoint = PickNextWaypoint(curWayPoint);
					
					break;
				}
			}
			
			if(Time.time > panicRepathTimer || (!danger && dangerEnemy != target) || (curWayPoint != null && Vector3.Distance(curWayPoint.transform.position, t.position) < pickNextWaypointDistance))
			{
				dangerEnemy = target;
				
				if(curWayPoint != null)
					curWayPoint = PickNextWaypoint(curWayPoint);
				
				panicRepathTimer = Time.time + Random.Range(0.75f, 1.25f) * panicRepathInterval;
			}
			
			if(curWayPoint != null)
			{
				speed = runSpeed;
				FindPath(curWayPoint.transform.position);
			}
			else
				speed = 0;
				
			yield return null;
		}
	}
	
	public virtual IEnumerator GoTogether()
	{
		reached = false;
		
		while (true)
		{
			if(player == null || !player.gameObject.activeInHierarchy || danger)
			{
				playerDetected = false;
				break;
			}
			
			if(FindClosest() != null)
				target = FindClosest().transform;
			
			if(CanSeeTarget(target, attackRange) || wasReceived)
				break;
			
			float distance = Vector3.Distance(t.position, player.position);
			
			if(distance > playerLostDistance)
			{
				playerDetected = false;
				break;
			}
			
			speed = distance <= shootRange ? walkSpeed : runSpeed;
			
			if(CanSeeTarget(player, playerLostDistance))
			{
				Vector3 forward = t.TransformDirection(Vector3.forward);
				Vector3 targetDirection = player.position - t.position;				
									
				targetDirection.y = 0;
				
				float angle = Vector3.Angle(targetDirection, forward);
				
				if(distance < minDistanceToPlayer)
				{
					reached = true;
					speed = 0;
				}
				
				if(!reached ? distance > minDistanceToPlayer : distance > maxDistanceToPlayer)
				{
					FindPath(player.position);
					
					if(distance > maxDistanceToPlayer)
						reached = false;
				}
			}
			else
			{
				yield return StartCoroutine("SearchPlayer", player);
				reached = false;
			}
			
			yield return null;
		}
	}
	
	public virtual bool CanSeeTarget(Transform target, float distanceToTarget)
	{
		if(target == null || !target.gameObject.activeInHierarchy || Vector3.Distance(t.position, target.position) > distanceToTarget)
			return false;
		
		RaycastHit hit = new RaycastHit();
		
		return (Physics.Linecast(lookFrom.position, target.position, out hit, lookFromLayerMask.value) && hit.transform == target);
	}
	
	public virtual void Danger()
	{
		danger = true;
	}

	public virtual void SendEnemy()
	{
		Collider[] enemies = Physics.OverlapSphere(t.position, attackRange, lookFromLayerMask);
		
		foreach(Collider o in enemies)
			if(o.CompareTag(!friendly ? "Enemy" : "Friend") && o.transform != lookFrom)
				o.transform.root.SendMessage("SetEnemy", target, SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual IEnumerator SetEnemy(Transform enemy)
	{
		yield return new WaitForSeconds(1);
		
		if(receiveEnemies && enemy != null)
			if(target == null || !target.gameObject.activeInHierarchy)
			{
				target = enemy;
				wasReceived = true;
			}
	}
	
	public virtual IEnumerator AttackPlayer()
	{
		while (true)
		{
			if(danger)
				break;
						
			if(target == null || !target.gameObject.activeInHierarchy)
			{
				if(playerDeadSound.Length != 0)
				{
					if(Time.time > playerDeadTimer)
					{
						StartCoroutine(MaySpeak(playerDeadSound, 0.3f));
						playerDeadTimer = Time.time + Random.Range(0.75f, 1.25f) * playerDeadInterval;
					}
				}
				
				break;
			}
			
			if(FindClosest() != null)
				target = FindClosest().transform;
			
			float distance = Vector3.Distance(t.position, target.position);
			
			if(distance <= attackRange || wasReceived)
			{
				if(CanSeeTarget(target, attackRange))
				{
					wasDetected = true;
					
					Vector3 forward = t.TransformDirection(Vector3.forward);
					Vector3 targetDirection = target.position - t.position;				
					
					targetDirection.y = 0;
					
					float angle = Vector3.Angle(targetDirection, forward);
					
					if(distance < moveOnRange && (!moveTowardsEnemies || !searchForEnemies))
					{
						moveTowardsEnemies = true;
						searchForEnemies = true;
					}
					
					if(distance < 2)
					{
						Vector3 nextPlace = t.position - targetDirection * (2 - distance);
						
						speed = runSpeed;
						MoveTowards(nextPlace);
					}
					else if(distance < dontComeCloserRange)
					{
						if(beforeShootSound.Length != 0)
						{
							if(Time.time > beforeShootTimer)
							{
								StartCoroutine(MaySpeak(beforeShootSound, 0.1f));
								beforeShootTimer = Time.time + Random.Range(0.75f, 1.25f) * beforeShootInterval;
								SendEnemy();
							}
						}
						
						RotateTowards(target.position);
					}
					else if(moveTowardsEnemies)
					{
						FindPath(target.position);
						if(usePathfinding == VehiclePathType.Internal && agent.remainingDistance < pickNextWaypointDistance)
							speed = 0;
						else
							speed = runSpeed;
					}
					else if(!moveTowardsEnemies)
						speed = 0;
				}
				else
				{
					wasReceived = false;
					
					if(searchForEnemies)
						yield return StartCoroutine("SearchPlayer", target);
					
					if(!CanSeeTarget(target, attackRange))
						break;
				}
			}
			else
				break;
			
			yield return null;
		}
	}
	
	public virtual IEnumerator SearchPlayer(Transform @object)
	{
		float timeout = @object == target ? Random.Range(searchTimeMin, searchTimeMax) : Random.Range(60, 120);
		
		float intuitiveTimer = timeout - Random.Range(0.8f, 1.25f) * intuitiveSearchTime;
		
		Vector3 destination = Vector3.zero;
		
		while(timeout > 0)
		{
			if(@object == null || !@object.gameObject.activeInHierarchy || danger || (friendly && @object == player && (CanSeeTarget(player, playerLostDistance) || Vector3.Distance(t.position, player.position) > playerLostDistance)))
				break;
			
			if(FindClosest() != null)
				target = FindClosest().transform;
			
			if(CanSeeTarget(target, attackRange))
				break;
			
			if(@object == target)
			{
				if(timeout > intuitiveTimer)
					destination = target.position;
			}
			else
				destination = player.position;
			
			if(@object == target && searchSound.Length != 0)
			{
				if(Time.time > searchTimer && !playing)
				{
					StartCoroutine(MaySpeak(searchSound, 0.5f));
					searchTimer = Time.time + Random.Range(0.75f, 1.25f) * searchInterval;
				}
			}
			
			FindPath(destination);
			if(usePathfinding == VehiclePathType.Internal && agent.remainingDistance < pickNextWaypointDistance)
				speed = 0;
			else
				speed = runSpeed;
			
			timeout -= Time.deltaTime;
			
			yield return null;
		}
	}
	
	public virtual void RotateTowards(Vector3 position)
	{
		speed = 0;
		
		direction = position - t.position;
		direction.y = 0;
	}
	
	public virtual void MoveTowards(Vector3 position)
	{
		direction = position - t.position;					
		direction.y = 0;
	}
	
	public virtual AutoWayPoint PickNextWaypoint(AutoWayPoint currentWaypoint)
	{
		Vector3 direction = dangerEnemy != null ? t.position - dangerEnemy.position : t.TransformDirection(Vector3.forward);
		
		AutoWayPoint closest = currentWaypoint;
		float maxDot = -10;
		
		#pragma warning disable
		
		foreach(AutoWayPoint wayPoint in dangerEnemy != null ? AutoWayPoint.waypoints : currentWaypoint.connected)
		{
			if(wayPoint != null)
			{
				Vector3 newDirection = Vector3.Normalize(wayPoint.transform.position - t.position);
				
				float dot = Vector3.Dot(newDirection, direction);
				
				if(dot > maxDot)
					if(wayPoint != currentWaypoint)
					{
						maxDot = dot;
						closest = wayPoint;
					}
			}
		}
		
		return closest;
	}
	
	public virtual GameObject FindClosest()
	{
		List<GameObject> objects = new List<GameObject>();
		
		if(!friendly)
		{
			if(LevelStatus.playerObject != null)
				objects.Add(LevelStatus.playerObject);
			
			GameObject[] friends = GameObject.FindGameObjectsWithTag("Friend");
			foreach(GameObject o in friends)
				objects.Add(o);
		}
		else
		{
			GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
			foreach(GameObject o in enemies)
				objects.Add(o);
		}		
		
		GameObject closest = null;
		float minDist = Mathf.Infinity;
		
		Vector3 position = t.position;
		
		#pragma warning disable
		
		foreach(GameObject o in objects)
		{
			Vector3 diff = o.transform.position - position;
			float curDist = diff.sqrMagnitude;
			
			if(curDist < minDist)
				if(CanSeeTarget(o.transform, attackRange))
				{
					closest = o; minDist = curDist;
				}
				
		}
		
		return closest;
	}
	
	public virtual IEnumerator MaySpeak(AudioClip[] sound, float delay)
	{
		if(sound.Length != 0)
		{
			yield return new WaitForSeconds(delay);
			
			if(!playing)
			{
				playing = true;				
				
				audio.clip = sound[Random.Range(0, sound.Length)];
				
				audio.volume = vol;
				
				audio.Play();
				yield return new WaitForSeconds(audio.clip.length);
				playing = false;
			}
		}
	}
	
	public virtual Vector3 GridProjection(Vector3 target, float gridProjectionDist)
	{
		RaycastHit hit = new RaycastHit();
		
		if(Physics.Raycast(target, -Vector3.up, out hit, gridProjectionDist, gridProjectionMask.value))
		{
			Debug.DrawRay(target, -Vector3.up * hit.distance, Color.cyan);
			return hit.point;
		}
		else
			return target;
	}
	
	public virtual void Main () {}
}
