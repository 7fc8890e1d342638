/*
 * Spawns waves of prefabs around a respawn point when the player comes within spawnRange, then
 * keeps managing the instances it spawned. Start sorts the prefabs into enemies or friends through
 * the sign of counter, and RunAgain then schedules CheckEnemies as a repeating invoke.
 * CheckEnemies starts the Respawn coroutine while wasOutside is set and the chosen RespawnIf
 * condition holds. Respawn places instances in a ring or a grid and passes each one to SetParams,
 * which records it in arr, raises the shared LevelStatus alive count and overrides AI settings.
 * Later polls deactivate, reactivate, destroy or drop tracked instances, and set wasOutside again
 * so another wave can come. OnDisable undoes the alive counts and destroys everything tracked.
 */
using UnityEngine;
using System.Collections;
[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Enemy Respawn")]
public class EnemyRespawn : MonoBehaviour
{
    //this script respawns enemies around are of prefab, in a predefined distance

    public GameObject[] enemyPrefab;
    /// <summary>
    /// Decides how counter is set in Start: Auto inspects the damage components on the prefabs,
    /// while Enemy and Friend set it directly from the prefab count.
    /// </summary>
    public PrefabRecognition prefabRecognition = PrefabRecognition.Auto;
    public GameObject respawnEffect;
    public AudioClip respawnSound;
    public GameObject respawnPoint;
    /// <summary>
    /// Respawn waits a random time between respawnDelayMin and respawnDelayMax before it spawns.
    /// </summary>
    public float respawnDelayMin;
    public float respawnDelayMax;
    /// <summary>
    /// Used only when spawnInGrid is off; the instances are spaced evenly on a circle of radius
    /// around respawnPoint.
    /// </summary>
    public int numberOfEnemies = 1;
    public float radius = 5;
    /// <summary>
    /// When set, gridX by gridY instances are placed spacing apart, with respawnPoint as one corner
    /// of the grid, and numberOfEnemies and radius are ignored.
    /// </summary>
    public bool spawnInGrid;
    public int gridX = 3;
    public int gridY = 2;
    public float spacing = 5f;
    public bool disablePathfinding;

    /// <summary>
    /// Sent as SelectWeapon to every instance when it is spawned and again when it is reactivated.
    /// </summary>
    public bool selectEnemyWeapon = true;
    public int weaponIndex = 0;

    /// <summary>
    /// Each setX flag decides whether the value after it is copied onto the spawned AI component in
    /// SetParams; when the flag is off, the prefab keeps its own value.
    /// </summary>
    public bool setSightRange;
    public float sightRange = 40f;

    public bool setAttackRange;
    public float attackRange = 50f;

    public bool setFlee;
    public float fleeProbability = 0.1f;

    public bool setRetreat;
    public float retreatProbability = 0.2f;

    public bool setShootRange;
    public float shootRange = 30f;

    public bool setBurstIntervalMin;
    public float burstIntervalMin = 0.5f;

    public bool setBurstIntervalMax;
    public float burstIntervalMax = 1f;

    public bool setBurstTimeMin;
    public float burstTimeMin = 0.05f;

    public bool setBurstTimeMax;
    public float burstTimeMax = 0.3f;

    public bool setMinDistToPlayer;
    public float minDistanceToPlayer = 3f;

    public bool setMaxDistToPlayer;
    public float maxDistanceToPlayer = 6f;

    public bool setPlayerLostDist;
    public float playerLostDistance = 50f;

    public bool setShoot;
    public bool shootEnemies = true;

    public bool setMove;
    public bool moveTowardsEnemies = true;

    public bool setSearch;
    public bool searchForEnemies = true;

    /// <summary>
    /// RunAgain picks one entry at random, and every instance spawned until the next RunAgain gets
    /// that entry, so the array needs at least one element.
    /// </summary>
    public string[] waypointsGroupName = new string[] { "Shared" };
    [HideInInspector]
    public bool wasOutside = true;
    [HideInInspector]
    public System.Collections.Generic.List<GameObject> arr = new System.Collections.Generic.List<GameObject>();
    private Transform t;
    private Transform target;
    /// <summary>
    /// Recomputed only under SpecificTime. With every other respawn type it stays true, so the
    /// destroy rule in CheckEnemies never applies to those types.
    /// </summary>
    private bool timeToRespawn = true;
    /// <summary>
    /// Sky-system day of the last wave, compared in CheckEnemies so that only one wave spawns per
    /// day.
    /// </summary>
    private int day = 1;
    public RespawnIf respawnType = RespawnIf.AllCases;
    public int foundItemNumber = 1;
    public float timeFrom = 0;
    public float timeTo = 1;
    public bool oneTimeRespawn = true;
    public bool oneTimeEveryDay = true;
    public bool checkPlayerOnStart;
    public float spawnRange = 50f;
    /// <summary>
    /// Respawn skips the wave if respawnPoint is closer to the player than this.
    /// </summary>
    public float minSpawnRange = 5f;
    public float disableRange = 200f;
    /// <summary>
    /// Inactive instances come back only when they are farther than this from the camera. Start
    /// keeps this value below disableRange.
    /// </summary>
    public float enableMinRange = 150f;
    public float updateInterval = 1f;
    public string gizmoName;

    /// <summary>
    /// Positive means enemies, negative means friends and zero means neither. The sign picks which
    /// LevelStatus alive count changes. Under Auto, the magnitude equals the number of prefabs that
    /// have a damage component.
    /// </summary>
    private int counter;
    private int randomNumber;

    public virtual void OnEnable()
    {
        // t is set only in Start, so this skips the first enable, which Unity runs before Start,
        // and restarts polling after OnDisable has cancelled it.
        if (t != null)
            RunAgain();
    }

    public virtual void Start()
    {
        // Each prefab with a damage component adds 1 if it is flagged as enemy or boss, and
        // otherwise subtracts 1. Three enemy prefabs give counter 3. Two enemies and one friend
        // give counter 1 with damageableCount 3, so the check below rejects them. A set with no
        // damage components at all passes with counter 0.
        if (prefabRecognition == PrefabRecognition.Auto)
        {
            if (enemyPrefab.Length == 0)
            {
                Debug.LogError("Enemy Prefab was not assigned!", transform);
                enabled = false;
                return;
            }
            int damageableCount = 0;
            for (var i = 0; i < enemyPrefab.Length; i++)
            {
                if (enemyPrefab[i] != null)
                {
                    // CharacterDamage is checked first, and DamageReceiver only when
                    // CharacterDamage is absent.
                    CharacterDamage characterDamage = enemyPrefab[i].GetComponent<CharacterDamage>();
                    DamageReceiver damageReceiver = enemyPrefab[i].GetComponent<DamageReceiver>();

                    if (characterDamage != null)
                    {
                        damageableCount++;
                        if (characterDamage.isEnemy || characterDamage.isBoss)
                            counter++;
                        else
                            counter--;
                    }
                    else if (damageReceiver != null)
                    {
                        damageableCount++;
                        if (damageReceiver.isEnemy || damageReceiver.isBoss)
                            counter++;
                        else
                            counter--;
                    }
                }
                else
                {
                    Debug.LogError("Enemy Prefab was not assigned!", transform);
                    enabled = false;
                    return;
                }
            }
            // Rejects any set that mixes the variants. For example, one enemy prefab plus one
            // prefab without a damage component gives counter 1 against a length of 2, so the set
            // fails.
            if ((counter == 0 && damageableCount != 0) || ((counter != 0) && (Mathf.Abs(counter) != enemyPrefab.Length)))
            {
                Debug.LogError("Use only one of three variants of prefabs - enemies, friends, or without CharacterDamage or DamageReciever scripts", transform);
                enabled = false;
                return;
            }
        }
        else if (prefabRecognition == PrefabRecognition.Enemy)
            counter = enemyPrefab.Length;
        else if (prefabRecognition == PrefabRecognition.Friend)
            counter = -enemyPrefab.Length;


        t = transform;
        // Spawn distances are measured from the root of the player object, while activation
        // distances in CheckEnemies use the camera position.
        target = LevelStatus.playerObject.transform.root;

        // Keeps a gap between the two ranges so an instance is not switched on and off at the same
        // distance. With disableRange 200 and enableMinRange 250, the value becomes 150.
        if (!(enableMinRange < disableRange))
            enableMinRange = disableRange * 0.75f;

        RunAgain();

    }
    public virtual void RunAgain()
    {
        if(checkPlayerOnStart)
            CheckEnemies();

        // The integer overload excludes the maximum, so this yields an index from 0 to Length
        // minus 1.
        randomNumber = Random.Range(0, waypointsGroupName.Length);

        // The random first delay, between 0 and updateInterval, spreads the polls of several
        // spawners across frames. Because the method is invoked by its string name, renaming
        // CheckEnemies would stop the polling.
        InvokeRepeating("CheckEnemies", Random.Range(0, updateInterval), updateInterval);
    }

    public virtual void CheckEnemies()
    {
        var distToPlayer = Vector3.Distance(t.position, target.position);

        if (respawnType == RespawnIf.SpecificTime)
            timeToRespawn = (timeFrom < timeTo) ? LevelStatus.skySystem.time > timeFrom && LevelStatus.skySystem.time < timeTo : LevelStatus.skySystem.time > timeFrom || LevelStatus.skySystem.time < timeTo;

        // Runs on every poll while the player is within spawnRange and wasOutside is still set.
        if (wasOutside && !(distToPlayer >= spawnRange))
        {
            switch (respawnType)
            {
                case RespawnIf.AllCases:
                    StartCoroutine(Respawn());
                    break;
                case RespawnIf.PlayerHasFirstKey:
                    if (LevelStatus.player.hasFirstKey)
                        StartCoroutine(Respawn());
                    break;
                case RespawnIf.PlayerUsedFirstKey:
                    if (LevelStatus.player.firstKeyUsed)
                        StartCoroutine(Respawn());
                    break;
                case RespawnIf.PlayerHasSecondKey:
                    if (LevelStatus.player.hasSecondKey)
                        StartCoroutine(Respawn());
                    break;
                case RespawnIf.PlayerUsedSecondKey:
                    if (LevelStatus.player.secondKeyUsed)
                        StartCoroutine(Respawn());
                    break;
                case RespawnIf.PlayerHasThirdKey:
                    if (LevelStatus.player.hasThirdKey)
                        StartCoroutine(Respawn());
                    break;
                case RespawnIf.PlayerUsedThirdKey:
                    if (LevelStatus.player.thirdKeyUsed)
                        StartCoroutine(Respawn());
                    break;
                case RespawnIf.ItemFound:
                    // Exact equality, so the wave fires only while the found count equals
                    // foundItemNumber.
                    if (GameStatus.itemsFound == foundItemNumber)
                        StartCoroutine(Respawn());
                    break;
                case RespawnIf.SpecificTime:
                    if (timeToRespawn)
                        StartCoroutine(Respawn());
                    break;
            }
        }

        if (arr.Count > 0)
        {
            for (var i = 0; i < arr.Count; i++)
            {
                if (arr[i] != null)
                {
                    // Calculate distance to player
                    var dist = Vector3.Distance(arr[i].transform.position, LevelStatus.currCamera.position);
                    //check for enemy
                    var characterDamage = arr[i].GetComponent<CharacterDamage>();
                    var damageReceiver = arr[i].GetComponent<DamageReceiver>();

                    // Whether an inactive instance may be reactivated. It stays true when counter
                    // is 0.
                    bool ok = true;

                    if (counter > 0)
                        ok = (LevelStatus.maxEnemies <= 0 || LevelStatus.enemyAliveCount < LevelStatus.maxEnemies) && dist > enableMinRange;
                    else if(counter < 0)
                        ok = (LevelStatus.maxFriends <= 0 || LevelStatus.friendAliveCount < LevelStatus.maxFriends) && (dist > enableMinRange || IsRecruit(arr[i]));

                    // Deactivating an instance subtracts from the alive count and reactivating it
                    // adds back, so the LevelStatus counts cover active instances only.
                    if ((dist > disableRange) && arr[i].activeSelf)
                    {
                        arr[i].SetActive(false);
                        if (counter > 0)
                            LevelStatus.enemyAliveCount -= 1;
                        else if (counter < 0)
                            LevelStatus.friendAliveCount -= 1;
                    }
                    else if ((dist < disableRange) && !arr[i].activeSelf)
                    {
                        // Instances without a damage component are reactivated without the cap
                        // check or weapon selection.
                        if (characterDamage != null || damageReceiver != null)
                        {
                            if (ok)
                            {
                                arr[i].SetActive(true);
                                if (selectEnemyWeapon)
                                    arr[i].BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);

                                if (counter > 0)
                                    LevelStatus.enemyAliveCount += 1;
                                else if (counter < 0)
                                    LevelStatus.friendAliveCount += 1;
                            }
                        }
                        else
                            arr[i].SetActive(true);
                    }
                    // Under SpecificTime, out-of-range instances that are not recruits are
                    // destroyed once the time window has closed. The slot is set to null, and a
                    // later poll removes it in the else branch.
                    if (dist > disableRange && !timeToRespawn && !IsRecruit(arr[i]))
                    { Spawner.Destroy(arr[i]); arr[i] = null; }
                    // The i-- after RemoveAt keeps the loop on the element that shifted into the
                    // freed slot.
                    if ((characterDamage != null && characterDamage.hitPoints <= 0) || (damageReceiver != null && damageReceiver.hitPoints <= 0))
                        arr.RemoveAt(i--);

                }
                else
                    arr.RemoveAt(i--);
            }
        }
        else if (!wasOutside)
        {
            // Runs only once arr is empty. With oneTimeRespawn on, the next wave also needs
            // oneTimeEveryDay, plus either a closed time window (under SpecificTime) or a new sky
            // day; for example, a wave on day 3 stays blocked until the day changes. With
            // oneTimeEveryDay off, allow is false until OnDisable resets the state. Without
            // oneTimeRespawn, the player only has to leave spawnRange.
            bool allow = oneTimeRespawn ? oneTimeEveryDay && (respawnType == RespawnIf.SpecificTime ? !timeToRespawn : day != LevelStatus.skySystem.day) : distToPlayer > spawnRange;
            if (allow)
            {
                day = LevelStatus.skySystem.day;
                wasOutside = true;
            }
        }
    }

    public virtual IEnumerator Respawn()
    {
        yield return new WaitForSeconds(Random.Range(respawnDelayMin, respawnDelayMax));

        var overLimit = false;

        // The whole wave counts against the cap. With maxEnemies 10, 7 alive and a 3 by 2 grid, 7
        // + 6 = 13 exceeds 10, so nothing spawns, and wasOutside stays set so a later poll can
        // retry.
        if (counter > 0)
            overLimit = LevelStatus.maxEnemies > 0 && LevelStatus.enemyAliveCount + (spawnInGrid ? gridX * gridY : numberOfEnemies) > LevelStatus.maxEnemies;
        else if (counter < 0)
            overLimit = LevelStatus.maxFriends > 0 && LevelStatus.friendAliveCount + (spawnInGrid ? gridX * gridY : numberOfEnemies) > LevelStatus.maxFriends;

        if (wasOutside && !overLimit)
        {
            if ((respawnPoint.transform.position - target.position).magnitude >= minSpawnRange)
            {
                if (!spawnInGrid)
                {
                    for (var i = 0; i < numberOfEnemies; i++)
                    {
                        // Even angular spacing: numberOfEnemies 4 gives 0, π/2, π and 3π/2,
                        // placing the instances at radius along +X, +Z, −X and −Z.
                        float ang = i * Mathf.PI * 2 / numberOfEnemies;
                        var offset = (new Vector3(Mathf.Cos(ang), 0, Mathf.Sin(ang))) * radius;
                        var pos = offset + respawnPoint.transform.position;
                        // A prefab is chosen at random for each instance.
                        var newEnemy = (Spawner.Spawn(enemyPrefab[Random.Range(0, enemyPrefab.Length)], pos, respawnPoint.transform.rotation));

                        SetParams(newEnemy);
                        
                        if (respawnEffect != null || respawnSound != null)
                        {
                            //Determine whether enemy are visible to camera
                            if (Physics.Linecast(pos + Vector3.up, LevelStatus.currCamera.position, (LevelStatus.player != null) ? LevelStatus.player.camTransform.GetComponent<CameraAimTargets>().aimRaycastMask.value : Physics.AllLayers) == false)
                            {
                                if (respawnEffect != null)
                                    Spawner.Spawn(respawnEffect, pos, respawnPoint.transform.rotation);
                                if (respawnSound != null)
                                    LevelStatus.PlayAudioClip(respawnSound, 1f, 0.9f, 1.1f, pos);
                            }
                        }
                    }
                }
                else
                {
                    for (var row = 0; row < gridY; row++)
                    {
                        for (var i = 0; i < gridX; i++)
                        {
                            // Cells are laid out on X and Z; gridX 3 with spacing 5 gives X
                            // offsets of 0, 5 and 10. Each instance also gets a random yaw.
                            var offset = new Vector3(i, 0, row) * spacing;
                            var pos = offset + respawnPoint.transform.position;
                            var newEnemy = (Spawner.Spawn(enemyPrefab[Random.Range(0, enemyPrefab.Length)], pos, Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up)));

                            SetParams(newEnemy);

                            if (respawnEffect != null || respawnSound != null)
                            {
                                //Determine whether enemy are visible to camera
                                if (Physics.Linecast(pos + Vector3.up, LevelStatus.currCamera.position, (LevelStatus.player != null) ? LevelStatus.player.camTransform.GetComponent<CameraAimTargets>().aimRaycastMask.value : Physics.AllLayers) == false)
                                {
                                    if (respawnEffect != null)
                                        Spawner.Spawn(respawnEffect, pos, respawnPoint.transform.rotation);
                                    if (respawnSound != null)
                                        LevelStatus.PlayAudioClip(respawnSound, 1f, 0.9f, 1.1f, pos);
                                }
                            }
                        }
                    }
                }
                day = LevelStatus.skySystem.day;
                // Blocks further waves until CheckEnemies allows one again.
                wasOutside = false;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Registers a new instance, counts it as alive and applies the inspector overrides. Only the
    /// first AI component found, checked in the order below, is configured.
    /// </summary>
    public virtual void SetParams(GameObject enemy)
    {
        arr.Add(enemy);
        // Hands this spawner's GameObject to the instance; the message does not fail if nothing
        // receives it.
        enemy.SendMessage("SetRespawn", gameObject, SendMessageOptions.DontRequireReceiver);
        if (counter > 0)
            LevelStatus.enemyAliveCount += 1;
        else if (counter < 0)
            LevelStatus.friendAliveCount += 1;

        if (selectEnemyWeapon)
            enemy.BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);

        var friendlyAI = enemy.GetComponent<FriendlyAI>();
        var enemyAI = enemy.GetComponent<EnemyAI>();
        var animalAI = enemy.GetComponent<AnimalAI>();
        var vehicleAI = enemy.GetComponent<VehicleAI>();
        var sentryGun = enemy.GetComponent<SentryGun>();

        if(friendlyAI != null)
        {
            if (disablePathfinding) friendlyAI.usePathfinding = FriendlyPathType.None;

            if (setFlee) friendlyAI.fleeProbability = fleeProbability;
            if (setAttackRange) friendlyAI.attackRange = attackRange;

            if (setShootRange) friendlyAI.shootRange = shootRange;

            if (setBurstIntervalMin) friendlyAI.burstIntervalMin = burstIntervalMin;
            if (setBurstIntervalMax) friendlyAI.burstIntervalMax = burstIntervalMax;
            if (setBurstTimeMin) friendlyAI.burstTimeMin = burstTimeMin;
            if (setBurstTimeMax) friendlyAI.burstTimeMax = burstTimeMax;

            if (setMinDistToPlayer) friendlyAI.minDistanceToPlayer = minDistanceToPlayer;
            if (setMaxDistToPlayer) friendlyAI.maxDistanceToPlayer = maxDistanceToPlayer;
            if (setPlayerLostDist) friendlyAI.playerLostDistance = playerLostDistance;

            if (setShoot) friendlyAI.shootEnemies = shootEnemies;
            if (setMove) friendlyAI.moveTowardsEnemies = moveTowardsEnemies;
            if (setSearch) friendlyAI.searchForEnemies = searchForEnemies;

            friendlyAI.waypointsGroupName = waypointsGroupName[randomNumber];
        }
        else if(enemyAI != null)
        {
            if (disablePathfinding) enemyAI.usePathfinding = EnemyPathType.None;

            if (setFlee) enemyAI.fleeProbability = fleeProbability;
            if (setAttackRange) enemyAI.attackRange = attackRange;

            if (setShootRange) enemyAI.shootRange = shootRange;

            if (setBurstIntervalMin) enemyAI.burstIntervalMin = burstIntervalMin;
            if (setBurstIntervalMax) enemyAI.burstIntervalMax = burstIntervalMax;
            if (setBurstTimeMin) enemyAI.burstTimeMin = burstTimeMin;
            if (setBurstTimeMax) enemyAI.burstTimeMax = burstTimeMax;

            if (setShoot) enemyAI.shootEnemies = shootEnemies;
            if (setMove) enemyAI.moveTowardsEnemies = moveTowardsEnemies;
            if (setSearch) enemyAI.searchForEnemies = searchForEnemies;

            enemyAI.waypointsGroupName = waypointsGroupName[randomNumber];
        }
        else if(animalAI != null)
        {
            if (disablePathfinding) animalAI.usePathfinding = AnimalPathType.None;

            if (setFlee) animalAI.fleeProbability = fleeProbability;

            if (setSightRange) animalAI.sightRange = sightRange;
            if (setAttackRange) animalAI.attackRange = attackRange;

            if (setRetreat) animalAI.retreatProbability = retreatProbability;
            
            animalAI.waypointsGroupName = waypointsGroupName[randomNumber];
        }
        else if(vehicleAI != null)
        {
            if (disablePathfinding) vehicleAI.usePathfinding = VehiclePathType.None;

            if (setFlee) vehicleAI.fleeProbability = fleeProbability;
            if (setAttackRange) vehicleAI.attackRange = attackRange;
            if (setShootRange) vehicleAI.shootRange = shootRange;
            if (setShoot) vehicleAI.shootEnemies = shootEnemies;
            if (setMove) vehicleAI.moveTowardsEnemies = moveTowardsEnemies;
            if (setSearch) vehicleAI.searchForEnemies = searchForEnemies;

            vehicleAI.waypointsGroupName = waypointsGroupName[randomNumber];
        }
        else if(sentryGun != null)
        {
            if (setAttackRange) sentryGun.attackRange = attackRange;

            if (setBurstIntervalMin) sentryGun.burstIntervalMin = burstIntervalMin;
            if (setBurstIntervalMax) sentryGun.burstIntervalMax = burstIntervalMax;
            if (setBurstTimeMin) sentryGun.burstTimeMin = burstTimeMin;
            if (setBurstTimeMax) sentryGun.burstTimeMax = burstTimeMax;
        }
    }

    public virtual bool IsRecruit(GameObject enemy)
    {
        FriendlyAI friendlyAI = enemy.GetComponent<FriendlyAI>();
        return (friendlyAI != null && friendlyAI.isRecruit);
    }

    /// <summary>
    /// Decrements the alive count once per call, whether or not the object was found in arr.
    /// </summary>
    public virtual void RemoveEnemy(GameObject enemy)
    {
        for (var i = 0; i < arr.Count; i++)
        {
            if (enemy == arr[i])
                arr.RemoveAt(i);
        }
        if (counter > 0)
            LevelStatus.enemyAliveCount -= 1;
        else if (counter < 0)
            LevelStatus.friendAliveCount -= 1;
    }

    public virtual void OnDisable()
    {
        // Stops the CheckEnemies polling and any pending Respawn delay, then resets state so that
        // a later enable starts fresh.
        CancelInvoke();
        StopAllCoroutines();
        day = 1;
        wasOutside = true;
        if (arr.Count > 0)
        {
            for (var i = 0; i < arr.Count; i++)
            {
                if (arr[i] != null)
                {
                    // Only active instances were counted as alive, so only those are subtracted.
                    if (arr[i].activeSelf)
                    {
                        if (counter > 0)
                            LevelStatus.enemyAliveCount -= 1;
                        else if (counter < 0)
                            LevelStatus.friendAliveCount -= 1;
                    }
                    Spawner.Destroy(arr[i]);
                }
            }
            arr.Clear();
        }
    }

    public virtual void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 1, 1, 1);
        // Uses gizmoName with ".psd" added as the icon file name, which Unity looks up in the
        // project's Gizmos folder.
        Gizmos.DrawIcon(transform.position, gizmoName + ".psd");
    }

    public virtual void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0, 1, 1);
        // Shows the spawn trigger radius, plus rays marking respawnPoint's up direction and its
        // facing.
        Gizmos.DrawWireSphere(transform.position, spawnRange);
        Gizmos.color = Color.yellow;
        Gizmos.DrawRay(respawnPoint.transform.position, Vector3.up * 2);
        Gizmos.color = Color.blue;
        Gizmos.DrawRay(respawnPoint.transform.position, respawnPoint.transform.forward);
    }
}
