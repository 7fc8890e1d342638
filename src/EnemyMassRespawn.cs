/*
 * Spawns waves of units from the prefab list at the respawn points once the player's root comes
 * within spawnRange and the condition chosen by respawnType holds. Start checks the prefabs and
 * fixes the sign of counter (positive for enemies, negative for friends, zero for neither), then
 * RunAgain schedules CheckEnemies to repeat. CheckEnemies starts the Respawn coroutine, which
 * spawns one unit per run, and hands each clone to SetParams, which tracks it in arr, raises the
 * alive counts in LevelStatus and overrides its AI settings. CheckEnemies also turns tracked units
 * off and on by their distance from the camera and keeps the LevelStatus counts in step, while
 * OnDisable destroys them all and resets the wave.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Shooter Engine/Level/Enemy Mass Respawn")]
[System.Serializable] 
public class EnemyMassRespawn : MonoBehaviour {
	
	/// <summary>
	/// Picks which check in CheckEnemies gates a wave; foundItemNumber is used only by ItemFound
	/// and must equal GameStatus.itemsFound exactly.
	/// </summary>
	public SpawnIf respawnType = SpawnIf.AllCases;
	public int foundItemNumber = 1;
	/// <summary>
	/// Compared with LevelStatus.skySystem.time; when timeFrom is not below timeTo the window
	/// wraps, so timeFrom 0.8 and timeTo 0.2 allow spawning when time is above 0.8 or below 0.2.
	/// </summary>
	public float timeFrom;
	public float timeTo = 1.0f;
	
	/// <summary>
	/// These two flags decide how a finished wave is re-armed in CheckEnemies.
	/// </summary>
	public bool oneTimeRespawn = true;
	public bool oneTimeEveryDay = true;
	public bool checkPlayerOnStart;
	public float spawnRange = 50.0f;
	public float minSpawnRange = 2.0f;
	/// <summary>
	/// Both ranges are measured from the current camera; Start pulls enableMinRange down to 0.75 of
	/// disableRange when it is not smaller, so 250 against 200 becomes 150.
	/// </summary>
	public float disableRange = 200.0f;
	public float enableMinRange = 50.0f;
	public float updateInterval = 1.0f;
	
	public string gizmoName = "EnemyMassRespawn";
	public GameObject[] enemyPrefab;
	public Recognition prefabRecognition = Recognition.Auto;
	public GameObject respawnEffect;
	public AudioClip respawnSound;
	public GameObject[] respawnPoint;

	public float respawnDelayMin;
	public float respawnDelayMax;
	/// <summary>
	/// numberOfEnemies caps the spawns in one wave; below startRateEnemies the wait after each
	/// spawn is stretched.
	/// </summary>
	public int numberOfEnemies = 12;
	public int startRateEnemies = 6;
	public float respawnRate = 3.0f;

	public bool disablePathfinding;
	public bool selectEnemyWeapon = true;
	public int weaponIndex;
	public bool setSightRange;
	public float sightRange = 40.0f;
	public bool setAttackRange;
	public float attackRange = 50.0f;
	public bool setFlee;
	public float fleeProbability = 0.1f;
	public bool setRetreat;
	public float retreatProbability = 0.2f;
	public bool setShootRange;
	public float shootRange = 30.0f;
	public bool setBurstIntervalMin;
	public float burstIntervalMin = 0.5f;
	public bool setBurstIntervalMax;
	public float burstIntervalMax = 1.0f;
	public bool setBurstTimeMin;
	public float burstTimeMin = 0.05f;
	public bool setBurstTimeMax;
	public float burstTimeMax = 0.3f;
	public bool setMinDistToPlayer;
	public float minDistanceToPlayer = 3.0f;
	public bool setMaxDistToPlayer;
	public float maxDistanceToPlayer = 6.0f;
	public bool setPlayerLostDist;
	public float playerLostDistance = 50.0f;
	public bool setShoot;
	public bool shootEnemies = true;
	public bool setMove;
	public bool moveTowardsEnemies = true;
	public bool setSearch;
	public bool searchForEnemies = true;
	public string[] waypointsGroupName = new string[]{"Shared"};
	
	/// <summary>
	/// respawnedEnemies counts spawns in the current wave; arr holds the spawned units still being
	/// managed.
	/// </summary>
	[HideInInspector] public int respawnedEnemies;
	[HideInInspector] public List<GameObject> arr = new List<GameObject>();
	
	private Transform t;
	private Transform target;
	/// <summary>
	/// doRespawn is false while Respawn waits after a spawn, so Respawn runs started meanwhile
	/// spawn nothing; wasOutside false means the wave is finished and not yet re-armed.
	/// </summary>
	private bool doRespawn = true;
	private bool wasOutside = true;
	private bool timeToRespawn = true;
	private int day = 1;
	/// <summary>
	/// Its sign selects which LevelStatus count and cap apply: above zero enemies, below zero
	/// friends, zero neither.
	/// </summary>
	private int counter;
	/// <summary>
	/// Index into waypointsGroupName, drawn again on every RunAgain.
	/// </summary>
	private int randomNumber;

	/// <summary>
	/// t is set only at the end of Start, so the first enable leaves scheduling to Start and later
	/// enables restart it here.
	/// </summary>
	public virtual void OnEnable() {
		if(t != null) RunAgain();
	}

	public virtual void Start() {
		if(prefabRecognition == Recognition.Auto) {
			if(enemyPrefab.Length == 0) {
				Debug.LogError("Enemy Prefab was not assigned!", transform);
				enabled = false;
				return;
			}
			
			// Each prefab holding CharacterDamage or DamageReceiver adds one to counter if enemy
			// or boss and takes one away otherwise; count tallies the prefabs holding either
			// script.
			int count = 0;
			for(int i = 0; i < enemyPrefab.Length; i++) {
				if(enemyPrefab[i] != null) {
					CharacterDamage cd = enemyPrefab[i].GetComponent<CharacterDamage>();
					DamageReceiver dr = enemyPrefab[i].GetComponent<DamageReceiver>();
					
					if(cd != null) {
						count++;
						if(cd.isEnemy || cd.isBoss) counter++;
		                else counter--;
					} else if(dr != null) {
						count++;
						if(dr.isEnemy || dr.isBoss) counter++;
		                else counter--;
					}
				} else {
					Debug.LogError("Enemy Prefab was not assigned!", transform);
					enabled = false;
					return;
				}
			}
			
			// Passes only if every prefab is on one side or none holds the scripts: two enemies
			// and a friend give counter 1, not 3, and are rejected.
			if((counter == 0 && count != 0) || 
			   (counter != 0 && Mathf.Abs(counter) != enemyPrefab.Length)) {
				Debug.LogError("Use only one of three variants of prefabs - enemies, friends, or without CharacterDamage or DamageReciever scripts", transform);
				enabled = false;
				return;
			}
		} else if(prefabRecognition == Recognition.Enemy) counter = enemyPrefab.Length;
		else if(prefabRecognition == Recognition.Friend) counter = -enemyPrefab.Length;
		
		t = transform;
		// Distance checks against the player use this root transform.
		target = LevelStatus.playerObject.transform.root;
		
		if(enableMinRange >= disableRange) enableMinRange = disableRange * 0.75f;
		
		RunAgain();
	}
	
	/// <summary>
	/// The random first delay, up to updateInterval, spreads the checks of several spawners.
	/// </summary>
	public virtual void RunAgain() {
		if(checkPlayerOnStart) CheckEnemies();
		randomNumber = Random.Range(0, waypointsGroupName.Length);
		InvokeRepeating("CheckEnemies", Random.Range(0.0f, updateInterval), updateInterval);
	}
		
	/// <summary>
	/// Runs every updateInterval: starts a wave if allowed, manages tracked units, and re-arms the
	/// spawner once its wave is over.
	/// </summary>
	public virtual void CheckEnemies() {
		float dist = Vector3.Distance(t.position, target.position);

		// timeToRespawn changes only for SpecificTime; for other types it stays true, which also
		// keeps the far-unit destroy below from firing.
		if(respawnType == SpawnIf.SpecificTime) {
			timeToRespawn = timeFrom < timeTo ? LevelStatus.skySystem.time > timeFrom && 
												LevelStatus.skySystem.time < timeTo :
												LevelStatus.skySystem.time > timeFrom || 
												LevelStatus.skySystem.time < timeTo;
		}

		if(wasOutside && dist < spawnRange) {
			switch (respawnType) {
				case SpawnIf.AllCases :
					StartCoroutine(Respawn());
				break;
				case SpawnIf.PlayerHasFirstKey :
					if(LevelStatus.player.hasFirstKey) StartCoroutine(Respawn());
				break;
				case SpawnIf.PlayerUsedFirstKey :
					if(LevelStatus.player.firstKeyUsed) StartCoroutine(Respawn());
				break;
				case SpawnIf.PlayerHasSecondKey :
					if(LevelStatus.player.hasSecondKey) StartCoroutine(Respawn());
				break;
				case SpawnIf.PlayerUsedSecondKey :
					if(LevelStatus.player.secondKeyUsed) StartCoroutine(Respawn());
				break;
				case SpawnIf.PlayerHasThirdKey :
					if(LevelStatus.player.hasThirdKey) StartCoroutine(Respawn());
				break;
				case SpawnIf.PlayerUsedThirdKey :
					if(LevelStatus.player.thirdKeyUsed) StartCoroutine(Respawn());
				break;
				case SpawnIf.ItemFound :
					if(GameStatus.itemsFound == foundItemNumber) StartCoroutine(Respawn());
				break;
				case SpawnIf.SpecificTime :
					if(timeToRespawn) StartCoroutine(Respawn());
				break;
			}
		}
		
		if(arr.Count > 0) {
			for (int i = 0; i < arr.Count; i++) {
				if(arr[i] != null) {
					float cameraDistance = Vector3.Distance(arr[i].transform.position, LevelStatus.currCamera.position);
					
					CharacterDamage cd = arr[i].GetComponent<CharacterDamage>();
					DamageReceiver dr = arr[i].GetComponent<DamageReceiver>();
					
					bool mayReactivate = true;
					
					// Reactivation needs the cap unreached (zero or less means no cap) and the
					// unit farther than enableMinRange from the camera; recruited friends skip the
					// distance part.
					if(counter > 0) {
						mayReactivate = (LevelStatus.maxEnemies <= 0 || LevelStatus.enemyAliveCount < LevelStatus.maxEnemies) && cameraDistance > enableMinRange;
					} else if(counter < 0) {
						mayReactivate = (LevelStatus.maxFriends <= 0 || LevelStatus.friendAliveCount < LevelStatus.maxFriends) && 
								(cameraDistance > enableMinRange || IsRecruit(arr[i]));
					}
					
					// Units beyond disableRange are turned off and uncounted; inside it they come
					// back only when mayReactivate allows.
					if(cameraDistance > disableRange && arr[i].activeSelf) {
						arr[i].SetActive(false);
						if(counter > 0) LevelStatus.enemyAliveCount--;
						else if(counter < 0) LevelStatus.friendAliveCount--;
					} else if(cameraDistance < disableRange && !arr[i].activeSelf) { 
						// Units without damage scripts are turned back on unconditionally and
						// never counted.
						if(cd != null || dr != null) {
							if(mayReactivate) {
								arr[i].SetActive(true);
								if(selectEnemyWeapon) arr[i].BroadcastMessage("SelectWeapon", 
																		weaponIndex, SendMessageOptions.DontRequireReceiver);
								if(counter > 0) LevelStatus.enemyAliveCount++;
								else if(counter < 0) LevelStatus.friendAliveCount++;
							}
						} else arr[i].SetActive(true);
					}
						
					// Outside the time window, far units are destroyed unless recruited, and forgotten (a
					// pooled one is only turned off, and would be turned on again below).
					if(cameraDistance > disableRange && !timeToRespawn && !IsRecruit(arr[i])) { Spawner.Destroy(arr[i]); arr[i] = null; }
					
					// Dead units leave arr, as do null entries in the else branch.
					if((cd != null && cd.hitPoints <= 0) || (dr != null && dr.hitPoints <= 0)) arr.RemoveAt(i--);
				} else arr.RemoveAt(i--);
			}
		} else if (!wasOutside) {
			// Reached only when arr is empty and the wave is done. Without oneTimeRespawn it
			// re-arms once the player leaves spawnRange; with both flags, SpecificTime re-arms
			// when the window closes and other types when the sky day differs from the stored day;
			// with oneTimeRespawn alone it stays off.
			bool rearm = oneTimeRespawn ? (oneTimeEveryDay ? respawnType == SpawnIf.SpecificTime ? 
					  				  !timeToRespawn : day != LevelStatus.skySystem.day : false) : dist > spawnRange;
			if(rearm) {
				day = LevelStatus.skySystem.day;
				wasOutside = true;
			}
		}
	}
	
	/// <summary>
	/// The first spawn of a wave waits a random delay between respawnDelayMin and respawnDelayMax.
	/// </summary>
	public virtual IEnumerator Respawn() {
		if(respawnedEnemies == 0) yield return new WaitForSeconds(Random.Range(respawnDelayMin, respawnDelayMax));
		
		bool capReached = false;
		
		// capReached is true when the side's cap is set and reached, which skips spawning this run.
		if (counter > 0) {
			capReached = LevelStatus.maxEnemies > 0 && LevelStatus.enemyAliveCount >= LevelStatus.maxEnemies;
		}
		else if(counter < 0) {
			capReached = LevelStatus.maxFriends > 0 && LevelStatus.friendAliveCount >= LevelStatus.maxFriends;
		}

		if(wasOutside && doRespawn && !capReached) {
			if(numberOfEnemies > respawnedEnemies) {
				List<GameObject> points = new List<GameObject>();
						
				// A point qualifies if it is farther than minSpawnRange from the player and within
				// disableRange of the camera; with none, nothing spawns and doRespawn stays true.
				for(int i = 0; i < respawnPoint.Length; i++) {
					bool farFromPlayer = (Vector3.Distance(respawnPoint[i].transform.position, target.position) > minSpawnRange);
					bool nearCamera = (Vector3.Distance(respawnPoint[i].transform.position, LevelStatus.currCamera.position) < disableRange);
						
					if(farFromPlayer && nearCamera) points.Add(respawnPoint[i]);
				}
					
				if(points.Count > 0) {
					GameObject point = points[Random.Range(0, points.Count)];
				
					GameObject clone;
     				clone = Spawner.Spawn(enemyPrefab[Random.Range(0, enemyPrefab.Length)], point.transform.position, point.transform.rotation);
					respawnedEnemies += 1;
					
					SetParams(clone);
					
					// Effect and sound play only if a line from just above the point to the camera
					// is clear, using the player camera's aim mask or else all layers.
					if(respawnEffect != null || respawnSound != null) {
						if (!Physics.Linecast (point.transform.position + Vector3.up, LevelStatus.currCamera.position, 
							LevelStatus.player != null ? 
							LevelStatus.player.camTransform.GetComponent<CameraAimTargets>().aimRaycastMask.value : Physics.AllLayers)) {
							if(respawnEffect != null) Spawner.Spawn(respawnEffect, point.transform.position, point.transform.rotation);
							if(respawnSound != null) LevelStatus.PlayAudioClip(respawnSound, 1.0f, 0.9f, 1.1f, point.transform.position);
						}
					}
					
					doRespawn = false;
				
					// With respawnRate 3 and startRateEnemies 6, the first spawn waits 3*(6-1)=15
					// s, the fifth 3 s, and from the sixth on respawnRate.
					if(respawnedEnemies < startRateEnemies) {
						yield return new WaitForSeconds(respawnRate * (startRateEnemies - respawnedEnemies));
					} else {
						yield return new WaitForSeconds(respawnRate);
					}

					doRespawn = true;
				}
			} else {
				// Wave done: the count restarts unless spawning is one-time and not daily, and
				// clearing wasOutside blocks new waves until CheckEnemies re-arms.
				if(!oneTimeRespawn || oneTimeEveryDay) respawnedEnemies = 0;
				day = LevelStatus.skySystem.day;
				wasOutside = false;
			}
		}
	}
	
	/// <summary>
	/// Tracks the clone, sends it this spawner via SetRespawn and counts it for its side. Only the
	/// first AI script found, in the order below, is tuned; each value is overridden only when its
	/// flag is on, but the waypoint group is always set.
	/// </summary>
	public virtual void SetParams(GameObject enemy) {
		arr.Add(enemy);
		enemy.SendMessage("SetRespawn", gameObject, SendMessageOptions.DontRequireReceiver);
		if(counter > 0) LevelStatus.enemyAliveCount++;
		else if(counter < 0) LevelStatus.friendAliveCount++;
		
		if(selectEnemyWeapon) enemy.BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
		
		FriendlyAI friend = enemy.GetComponent<FriendlyAI>();
		EnemyAI foe = enemy.GetComponent<EnemyAI>();
		AnimalAI animal = enemy.GetComponent<AnimalAI>();
		VehicleAI vehicle = enemy.GetComponent<VehicleAI>();
		SentryGun sg = enemy.GetComponent<SentryGun>();

		if(friend != null) {
			if(disablePathfinding) friend.usePathfinding = FriendlyPathType.None;
			if(setFlee) friend.fleeProbability = fleeProbability;
			if(setAttackRange) friend.attackRange = attackRange;
			if(setShootRange) friend.shootRange = shootRange;
			if(setBurstIntervalMin) friend.burstIntervalMin = burstIntervalMin;
			if(setBurstIntervalMax) friend.burstIntervalMax = burstIntervalMax;
			if(setBurstTimeMin) friend.burstTimeMin = burstTimeMin;
			if(setBurstTimeMax) friend.burstTimeMax = burstTimeMax;
			if(setMinDistToPlayer) friend.minDistanceToPlayer = minDistanceToPlayer;
			if(setMaxDistToPlayer) friend.maxDistanceToPlayer = maxDistanceToPlayer;
			if(setPlayerLostDist) friend.playerLostDistance = playerLostDistance;
			if(setShoot) friend.shootEnemies = shootEnemies;
			if(setMove) friend.moveTowardsEnemies = moveTowardsEnemies;
			if(setSearch) friend.searchForEnemies = searchForEnemies;
			friend.waypointsGroupName = waypointsGroupName[randomNumber];
		} else if (foe != null) {
			if(disablePathfinding) foe.usePathfinding = EnemyPathType.None;
			if(setFlee) foe.fleeProbability = fleeProbability;
			if(setAttackRange) foe.attackRange = attackRange;
			if(setShootRange) foe.shootRange = shootRange;
			if(setBurstIntervalMin) foe.burstIntervalMin = burstIntervalMin;
			if(setBurstIntervalMax) foe.burstIntervalMax = burstIntervalMax;
			if(setBurstTimeMin) foe.burstTimeMin = burstTimeMin;
			if(setBurstTimeMax) foe.burstTimeMax = burstTimeMax;
			if(setShoot) foe.shootEnemies = shootEnemies;
			if(setMove) foe.moveTowardsEnemies = moveTowardsEnemies;
			if(setSearch) foe.searchForEnemies = searchForEnemies;
			foe.waypointsGroupName = waypointsGroupName[randomNumber];
		} else if(animal != null) {
			if(disablePathfinding) animal.usePathfinding = AnimalPathType.None;
			if(setFlee) animal.fleeProbability = fleeProbability;
			if(setSightRange) animal.sightRange = sightRange;
			if(setAttackRange) animal.attackRange = attackRange;
			if(setRetreat) animal.retreatProbability = retreatProbability;
			animal.waypointsGroupName = waypointsGroupName[randomNumber];
		} else if(vehicle != null) {
			if(disablePathfinding) vehicle.usePathfinding = VehiclePathType.None;
			if(setFlee) vehicle.fleeProbability = fleeProbability;
			if(setAttackRange) vehicle.attackRange = attackRange;
			if(setShootRange) vehicle.shootRange = shootRange;
			if(setShoot) vehicle.shootEnemies = shootEnemies;
			if(setMove) vehicle.moveTowardsEnemies = moveTowardsEnemies;
			if(setSearch) vehicle.searchForEnemies = searchForEnemies;
			vehicle.waypointsGroupName = waypointsGroupName[randomNumber];
		} else if(sg != null) {
			if(setAttackRange) sg.attackRange = attackRange;
			if(setBurstIntervalMin) sg.burstIntervalMin = burstIntervalMin;
			if(setBurstIntervalMax) sg.burstIntervalMax = burstIntervalMax;
			if(setBurstTimeMin) sg.burstTimeMin = burstTimeMin;
			if(setBurstTimeMax) sg.burstTimeMax = burstTimeMax;
		}
	}
	
	public virtual bool IsRecruit(GameObject enemy) {
		FriendlyAI ai = enemy.GetComponent<FriendlyAI>();
		return (ai != null && ai.isRecruit);
	}
	
	/// <summary>
	/// Drops matching entries from arr and lowers the side's alive count.
	/// </summary>
	public virtual void RemoveEnemy(GameObject enemy) {
		for (int i = 0; i < arr.Count; i++) {
			if(enemy == arr[i]) arr.RemoveAt(i);
		}
		if(counter > 0) LevelStatus.enemyAliveCount--;
		else if(counter < 0) LevelStatus.friendAliveCount--;
	}
	
	/// <summary>
	/// Cancels the repeating check and a waiting respawn, resets the wave state and destroys tracked units, lowering the
	/// count only for active ones since inactive ones were uncounted when turned off.
	/// </summary>
	public virtual void OnDisable() {
		CancelInvoke();
		StopAllCoroutines();
		day = 1;
		wasOutside = true;
		respawnedEnemies = 0;
		doRespawn = true;
		
		if(arr.Count > 0) {
			for (int i = 0; i < arr.Count; i++) {
				if(arr[i] != null) {
					if(arr[i].activeSelf) if(counter > 0) LevelStatus.enemyAliveCount--; else if(counter < 0) LevelStatus.friendAliveCount--;
					Spawner.Destroy(arr[i]);
				}
			}
			arr.Clear();
		}
	}
	
	public virtual void OnDrawGizmos() {
		Gizmos.color = new Color(1.0f,1.0f,1.0f,1.0f);
		// Draws the icon file named by gizmoName plus ".psd".
		Gizmos.DrawIcon(transform.position, gizmoName + ".psd");
	}
	
	/// <summary>
	/// When selected, shows spawnRange as a sphere and, for each point, a green up ray and a blue
	/// ray along its forward axis.
	/// </summary>
	public virtual void OnDrawGizmosSelected() {
		Gizmos.color = new Color(0.0f, 1.0f, 1.0f);
		Gizmos.DrawWireSphere(transform.position, spawnRange);
		
		foreach(GameObject item in respawnPoint) {
			Gizmos.color = Color.green;
			Gizmos.DrawRay(item.transform.position, Vector3.up * 2.0f);
			Gizmos.color = Color.blue;
			Gizmos.DrawRay(item.transform.position, item.transform.forward);
		}
	}
}
