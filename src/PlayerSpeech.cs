/*
 * Gives the player character spoken lines and works out its aiming state. Every frame Update finds
 * the best visible enemy and the nearest visible friend, and fills static fields that other
 * components read: the view mode, auto-aim and the turn toward the enemy. It plays clips from the
 * configured arrays when enemies or friends come into sight, die, are shot or are lost for a
 * while. All clips go through three coroutines on one AudioSource: MaySpeak stays silent while
 * another line plays, while PrioritySpeak and IndexedSpeak cut that line off. The static playing
 * flag, shared by every instance, keeps that order; the remaining public methods speak given clip
 * sets on request.
 */
using System;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;


[Serializable]
[AddComponentMenu("Shooter Engine/Player/Player Speech")]
public class PlayerSpeech : MonoBehaviour
{
	/// <summary>
	/// Range for seeing enemies and for remarking on their death; Update lowers it by 2 in some
	/// third-person aiming cases and restores it from origSeekRange every frame.
	/// </summary>
	public float seekRange;

	public float conversationDistance;

	/// <summary>
	/// Range within which friends can be seen, and the radius of the sphere that collects nearby
	/// friends for announcing.
	/// </summary>
	public float friendLostDistance;

	public AudioClip[] atLevelStartSound;

	public float atLevelStartDelay;

	public AudioClip[] triggeredSound;

	public AudioClip[] noKeySound;

	public AudioClip[] getHealthSound;

	public AudioClip[] getLifeSound;

	public AudioClip[] getFoodSound;

	public AudioClip[] getItemSound;

	public AudioClip[] friendDetectionSound;

	public float friendDetectionInterval;

	public AudioClip[] conversationSound;

	public float conversationInterval;

	public AudioClip[] friendlyShootSound;

	public float friendlyShootInterval;

	public AudioClip[] friendSearchSound;

	public float friendSearchInterval;

	/// <summary>
	/// Seconds without sight of a detected friend before friendDetected clears and the search lines
	/// stop.
	/// </summary>
	public float friendSearchingTime;

	public AudioClip[] friendDeadSound;

	public AudioClip[] enemyDetectionSound;

	public AudioClip[] enemyTalkSound;

	public float enemyTalkInterval;

	public AudioClip[] inSightSound;

	public float inSightInterval;

	public AudioClip[] shootSound;

	public float shootInterval;

	public AudioClip[] enemySearchSound;

	public float enemySearchInterval;

	public float enemySearchingTime;

	public AudioClip[] currEnemyDeadSound;

	public float currEnemyDeadInterval;

	public AudioClip[] enemyDeadSound;

	public float enemyDeadInterval;

	public LayerMask layerMask;

	public Commands commands;

	/// <summary>
	/// Shared by all instances: true while a line is playing, so MaySpeak drops new lines until the
	/// clip's length has passed.
	/// </summary>
	[NonSerialized]
	public static bool playing;

	[NonSerialized]
	public static bool autoAim;

	[NonSerialized]
	public static bool downSight;

	[NonSerialized]
	public static bool fpsView;

	[NonSerialized]
	public static bool tpsView;

	/// <summary>
	/// The target chosen by FindClosestEnemy; it is kept when none is visible, so it can refer to
	/// an enemy that has since died or gone out of sight.
	/// </summary>
	[NonSerialized]
	public static Transform enemy;

	[NonSerialized]
	public static Vector3 targetDir;

	/// <summary>
	/// Flat rotation toward the enemy, with the height difference removed, which TPSAnimation uses
	/// to turn the player while auto-aiming.
	/// </summary>
	[NonSerialized]
	public static Quaternion enemyRotation;

	[HideInInspector]
	public Transform friend;

	[HideInInspector]
	public bool wasDetected;

	[HideInInspector]
	public float friendDistance;

	private Player player;

	private FPSAnimation fpsAnim;

	private TPSAnimation tpsAnim;

	private HeadLookController headLookControl;

	private Transform originalHeadLookTarget;

	private Transform playerObject;

	private Transform forwardTransform;

	/// <summary>
	/// The enemy last hit by the player's shot, compared with enemy when an enemy disappears to
	/// choose which death line plays.
	/// </summary>
	private Transform currentEnemy;

	private Camera cam;

	private float origSeekRange;

	/// <summary>
	/// Deadline timers start at -1 so their first check passes at once; they hold a Time.time
	/// deadline, whereas conversationTimer and the search timers add up deltaTime and are reset to
	/// 0.
	/// </summary>
	private float enemyAimTimer = -1;

	private float enemyAngle;

	private float enemyDistance;

	private float conversationTimer;

	private float enemyTalkTimer = -1;

	private float inSightTimer = -1;

	private float shootTimer = -1;

	private float friendDetectionTimer = -1;

	private float friendlyShootTimer = -1;

	private float friendSearchTimer;

	private float friendSearchingTimer;

	private float enemySearchTimer;

	private float enemySearchingTimer;

	private float currEnemyDeadTimer = -1;

	private float enemyDeadTimer = -1;

	private bool enemyVisible;

	private bool enemyDetected;

	private bool friendDetected;

	private bool played;

	/// <summary>
	/// Friends already announced; once the first friendDetectionInterval seconds of the level have
	/// passed, a friend in this list is not announced again.
	/// </summary>
	private List<Transform> detectedFriends = new List<Transform>();

	/// <summary>
	/// Volume read in Start; every speech coroutine sets it back before playing.
	/// </summary>
	private float vol;

	public PlayerSpeech()
	{
		seekRange = 30f;
		conversationDistance = 4f;
		friendLostDistance = 30f;
		atLevelStartDelay = 1f;
		friendDetectionInterval = 1f;
		conversationInterval = 10f;
		friendlyShootInterval = 2f;
		friendSearchInterval = 30f;
		friendSearchingTime = 40f;
		enemyTalkInterval = 10f;
		inSightInterval = 10f;
		shootInterval = 10f;
		enemySearchInterval = 30f;
		enemySearchingTime = 40f;
		currEnemyDeadInterval = 10f;
		enemyDeadInterval = 10f;
		// -1 sets every bit, so the ray and line casts hit all layers unless the inspector narrows
		// them.
		layerMask = -1;
		commands = new Commands();
	}

	public virtual void Start()
	{
		player = GetComponent<Player>();
		fpsAnim = GetComponent<FPSAnimation>();
		tpsAnim = GetComponent<TPSAnimation>();
		headLookControl = GetComponent<HeadLookController>();
		if (headLookControl != null)
		{
			originalHeadLookTarget = headLookControl.targetTransform;
		}
		playerObject = LevelStatus.playerObject.transform;
		// The field of view comes from the third-person camera's cameraR when there is a
		// TPSCamera, else from the Camera on camTransform.
		cam = ((!(player.tpsCam != null)) ? player.camTransform.GetComponent<Camera>() : player.tpsCam.cameraR);
		origSeekRange = seekRange;
		vol = GetComponent<AudioSource>().volume;
		if (atLevelStartSound.Length != 0)
		{
			// The level-start line waits atLevelStartDelay seconds and, like every MaySpeak line,
			// is dropped if another line is playing by then.
			StartCoroutine_Auto(MaySpeak(atLevelStartSound, atLevelStartDelay));
		}
	}

	public virtual void OnEnable()
	{
		// Clears the shared flag so that a line cut off while the object was turned off does not
		// block speech afterwards.
		playing = false;
		played = false;
		detectedFriends.Clear();
		friendDetected = false;
		wasDetected = false;
	}

	public virtual void Update()
	{
		// A detected enemy has been destroyed or turned off: if it is the one the player last hit,
		// currEnemyDeadSound plays; otherwise enemyDeadSound plays if it was within seekRange.
		// Either line waits for its own deadline.
		if (wasDetected && ((enemy == null || enemy.gameObject.activeSelf == false)))
		{
			if (currEnemyDeadSound.Length != 0 && enemy == currentEnemy && !(Time.time <= currEnemyDeadTimer))
			{
				StartCoroutine_Auto(MaySpeak(currEnemyDeadSound, 0.5f));
				// The next deadline is 0.75 to 1.25 times the interval away; with an interval of
				// 10 that is 7.5 to 12.5 seconds.
				currEnemyDeadTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * currEnemyDeadInterval;
			}
			else if (enemyDeadSound.Length != 0 && !(enemyDistance >= seekRange) && !(Time.time <= enemyDeadTimer))
			{
				StartCoroutine_Auto(MaySpeak(enemyDeadSound, 0.5f));
				enemyDeadTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * enemyDeadInterval;
			}
			wasDetected = false;
		}
		// A lost friend's death line shares friendlyShootTimer with the friendly-fire line, so the
		// two keep the same spacing.
		if (friendDetected && ((friend == null || friend.gameObject.activeSelf == false)))
		{
			if (friendDeadSound.Length != 0 && !(friendDistance >= seekRange) && !(Time.time <= friendlyShootTimer))
			{
				StartCoroutine_Auto(MaySpeak(friendDeadSound, 0.1f));
				friendlyShootTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * friendlyShootInterval;
			}
			friendDetected = false;
		}
		// Re-picks the target only after enemyAimTimer. The wait grows with the angle between the
		// player's forward and the chosen enemy: 90 degrees gives 0.3 + 0.6 × 0.5 = 0.6 seconds.
		if (!(Time.time <= enemyAimTimer) && FindClosestEnemy() != null)
		{
			enemy = FindClosestEnemy();
			enemyAimTimer = Time.time + 0.3f + 0.6f * (enemyAngle / 180f);
		}
		// friend keeps its last value when no friend is visible.
		if (FindClosestFriend() != null)
		{
			friend = FindClosestFriend().transform;
		}
		// These static view flags are rebuilt every frame before the visibility checks below,
		// which read fpsView.
		downSight = player.gameStatus.autoAim.autoAiming && ((player.fpsCam != null && FPSCamera.downSight) || (player.tpsCam != null && TPSCamera.downSight));
		fpsView = player.fpsCam != null || !player.gameStatus.autoAim.relativeToPlayer || (player.tpsCam != null && (!player.tpsCam.startThirdPerson || TPSCamera.downSight));
		tpsView = player.tpsCam != null && player.tpsCam.startThirdPerson && !TPSCamera.downSight;
		if (enemy != null)
		{
			targetDir = enemy.position - playerObject.position;
			// In first-person view the enemy counts as visible. Otherwise it must lie within 0.75
			// of the camera's field of view from the camera's forward, e.g. 45 degrees for a
			// 60-degree field; the height is dropped only after this test.
			enemyVisible = fpsView || Vector3.Angle(player.camTransform.TransformDirection(Vector3.forward), targetDir) < cam.fieldOfView * 0.75f;
			targetDir.y = 0f;
			enemyRotation = Quaternion.LookRotation(targetDir, Vector3.up);
		}
		bool canSeeEnemy = CanSeeTarget(enemy, seekRange);
		bool canSeeFriend = CanSeeTarget(friend, friendLostDistance);
		// Reads from FPSAnimation when present, else from TPSAnimation, so one of the two must be
		// on this object.
		bool aiming = (((!(fpsAnim != null)) ? tpsAnim.aim : fpsAnim.aim));
		bool busy = (((!(fpsAnim != null)) ? TPSAnimation.busy : FPSAnimation.busy));
		autoAim = player.gameStatus.autoAim.autoAiming && (player.weapons[player.currentWeapon].enableAutoAiming && canSeeEnemy && aiming && !busy && CameraAimTargets.aimed);
		// Shrinks the range by 2 units when, in third-person view with auto-aim on, an aiming
		// player has no lock and no enemy in view; 30 becomes 28 for this frame.
		seekRange = ((!(tpsView && player.gameStatus.autoAim.autoAiming && !autoAim && aiming && !enemyVisible)) ? origSeekRange : (origSeekRange - 2f));
		if (enemy != null)
		{
			enemyDistance = Vector3.Distance(playerObject.position, enemy.position);
		}
		if (friend != null && friend.gameObject.activeInHierarchy)
		{
			friendDistance = Vector3.Distance(playerObject.position, friend.position);
			// The conversation timer runs only while a friend stands within conversationDistance
			// and no enemy is seen; leaving either state resets it and allows a new conversation.
			if (conversationSound.Length != 0 && !(friendDistance >= conversationDistance) && !canSeeEnemy)
			{
				conversationTimer += Time.deltaTime;
				if (!(conversationTimer <= conversationInterval) && !played)
				{
					FriendlyAI friendlyAI = friend.root.GetComponent<FriendlyAI>();
					if ((bool)friendlyAI && (friendlyAI.conversationSound.Length != 0 || friendlyAI.conversationTransmit.Length != 0))
					{
						// The same random index goes to the friend's Conversation together with
						// the clip length, so the friend can answer with its matching clip after
						// this one.
						int index = UnityEngine.Random.Range(0, conversationSound.Length);
						StartCoroutine_Auto(IndexedSpeak(conversationSound[index], 0f));
						friendlyAI.Conversation(index, conversationSound[index].length);
						played = true;
					}
				}
			}
			else
			{
				conversationTimer = 0f;
				played = false;
			}
			if (canSeeFriend)
			{
				if (friendDetectionSound.Length != 0 && !(Time.time <= friendDetectionTimer))
				{
					// Linear search of detectedFriends for the current friend.
					bool alreadyDetected = false;
					{
						IEnumerator friendEnumerator = UnityRuntimeServices.GetEnumerator(detectedFriends);
						while (friendEnumerator.MoveNext())
						{
							Transform detectedFriend = (Transform)RuntimeServices.Coerce(friendEnumerator.Current, typeof(Transform));
							if (friend == detectedFriend)
							{
								alreadyDetected = true;
							}
						}
					}
					// Registers friends when the current one is new, or at any time during the
					// first friendDetectionInterval seconds of the level. All Friend-tagged
					// colliders within friendLostDistance are added, so a group is announced once.
					if (!alreadyDetected || !(Time.timeSinceLevelLoad >= friendDetectionInterval))
					{
						Collider[] colliders = Physics.OverlapSphere(playerObject.position, friendLostDistance);
						IEnumerator colliderEnumerator = colliders.GetEnumerator();
						while (colliderEnumerator.MoveNext())
						{
							Collider nearbyCollider = (Collider)RuntimeServices.Coerce(colliderEnumerator.Current, typeof(Collider));
							if (nearbyCollider.CompareTag("Friend"))
							{
								detectedFriends.Add(nearbyCollider.transform);
							}
						}
						// During the first interval friends are only registered silently, and no
						// line plays while LevelStatus.fight is set.
						if (!LevelStatus.fight && !(Time.timeSinceLevelLoad < friendDetectionInterval))
						{
							StartCoroutine_Auto(MaySpeak(friendDetectionSound, 0.3f));
						}
					}
					friendDetectionTimer = Time.time + friendDetectionInterval;
				}
				friendSearchTimer = 0f;
				friendSearchingTimer = 0f;
				friendDetected = true;
			}
			else if (friendDetected)
			{
				// Counts only while a detected friend is out of sight: a search line plays every
				// friendSearchInterval seconds, and after friendSearchingTime seconds the friend
				// is no longer treated as detected.
				friendSearchTimer += Time.deltaTime;
				friendSearchingTimer += Time.deltaTime;
				if (friendSearchSound.Length != 0 && !(friendSearchTimer <= friendSearchInterval))
				{
					StartCoroutine_Auto(MaySpeak(friendSearchSound, 0.5f));
					friendSearchTimer = 0f;
				}
				if (!(friendSearchingTimer <= friendSearchingTime))
				{
					friendDetected = false;
				}
			}
		}
		if (player.weapons[player.currentWeapon].weapon != null)
		{
			// Rays start at the weapon's sightTarget along its forward, so they follow the gun
			// rather than the camera.
			Transform t = player.weapons[player.currentWeapon].weapon.sightTarget;
			Vector3 direction = t.TransformDirection(Vector3.forward);
			Ray ray = new Ray(t.position, direction);
			RaycastHit hitInfo = default(RaycastHit);
			// The in-sight line plays when the player aims down the sight at an Enemy-tagged
			// object that CanSeeTarget does not report, such as one beyond seekRange or outside
			// the view angle.
			if ((((!(fpsAnim != null)) ? (aiming && TPSCamera.downSight) : (aiming && FPSCamera.downSight))) && !canSeeEnemy && Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, layerMask.value) && hitInfo.transform.tag == "Enemy" && inSightSound.Length != 0 && !(Time.time <= inSightTimer))
			{
				StartCoroutine_Auto(MaySpeak(inSightSound, 0.3f));
				inSightTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * inSightInterval;
			}
			if (((!(fpsAnim != null)) ? tpsAnim.shoot : fpsAnim.shoot) && Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, layerMask.value))
			{
				if (hitInfo.transform.tag == "Enemy")
				{
					// A hit enemy becomes currentEnemy and counts as detected even when it is not
					// otherwise in sight; nearby friends are told to target it, and the enemy's
					// root gets OnFire.
					currentEnemy = hitInfo.transform;
					wasDetected = true;
					SendEnemy(currentEnemy);
					hitInfo.transform.root.SendMessage("OnFire", SendMessageOptions.DontRequireReceiver) ;
					if (shootSound.Length != 0 && !(Time.time <= shootTimer))
					{
						StartCoroutine_Auto(MaySpeak(shootSound, 0.1f));
						shootTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * shootInterval;
					}
				}
				else if (hitInfo.transform.tag == "Friend")
				{
					hitInfo.transform.root.SendMessage("FriendlyFire", SendMessageOptions.DontRequireReceiver);
					if (friendlyShootSound.Length != 0 && !(Time.time <= friendlyShootTimer))
					{
						StartCoroutine_Auto(MaySpeak(friendlyShootSound, 0.1f));
						friendlyShootTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * friendlyShootInterval;
					}
				}
			}
		}
		// With a visible enemy the idle waiting animation stops and the head turns in third
		// person; the early return keeps the search timers below from running.
		if (canSeeEnemy)
		{
			if ((bool)tpsAnim)
			{
				tpsAnim.stopWaiting = true;
				if ((bool)headLookControl)
				{
					// The head follows the enemy in a third-person start when auto-aim is locked,
					// or when lookAtEnemies is set and the player is not aiming; otherwise it goes
					// back to the target read in Start.
					headLookControl.targetTransform = ((!(player.tpsCam.startThirdPerson && ((tpsAnim.lookAtEnemies && !aiming) || autoAim))) ? originalHeadLookTarget : enemy);
				}
			}
			else
			{
				fpsAnim.stopWaiting = true;
			}
			// enemyDetected is set below and never cleared, so the detection line plays the first
			// time an enemy is seen.
			if (enemyDetectionSound.Length != 0 && !enemyDetected)
			{
				StartCoroutine_Auto(MaySpeak(enemyDetectionSound, 0.5f));
			}
			// While the enemy stays in sight after detection, a talk line repeats on its deadline
			// and the enemy is passed to nearby friends again.
			if (enemyTalkSound.Length != 0 && wasDetected && !(Time.time <= enemyTalkTimer))
			{
				StartCoroutine_Auto(MaySpeak(enemyTalkSound, 0.5f));
				SendEnemy(enemy);
				enemyTalkTimer = Time.time + UnityEngine.Random.Range(0.75f, 1.25f) * enemyTalkInterval;
			}
			enemySearchTimer = 0f;
			enemySearchingTimer = 0f;
			enemyDetected = true;
			wasDetected = true;
			return;
		}
		if ((bool)tpsAnim)
		{
			tpsAnim.stopWaiting = false;
			if ((bool)headLookControl)
			{
				headLookControl.targetTransform = ((!(tpsAnim.lookAtFriends && canSeeFriend && !aiming && player.tpsCam.startThirdPerson)) ? originalHeadLookTarget : friend);
			}
		}
		else
		{
			fpsAnim.stopWaiting = false;
		}
		// From here the enemy is out of sight. For a detected enemy the search timers run, a
		// search line plays every enemySearchInterval seconds, and after enemySearchingTime
		// seconds wasDetected clears, ending the death lines for it.
		if (enemy == null || !wasDetected)
		{
			return;
		}
		enemySearchTimer += Time.deltaTime;
		enemySearchingTimer += Time.deltaTime;
		if (enemySearchSound.Length != 0 && !(enemySearchTimer <= enemySearchInterval))
		{
			StartCoroutine_Auto(MaySpeak(enemySearchSound, 0.5f));
			enemySearchTimer = 0f;
		}
		if (!(enemySearchingTimer <= enemySearchingTime))
		{
			wasDetected = false;
		}
	}

	public virtual void SendEnemy(Transform enemy)
	{
		// Only colliders on layers in layerMask that are tagged Friend and lie within seekRange
		// get SetEnemy on their root; a friend with several such colliders gets the message once
		// per collider.
		Collider[] colliders = Physics.OverlapSphere(playerObject.position, seekRange, layerMask);
		foreach (var item in colliders.Where(item=>item.CompareTag("Friend")))
		{
			item.transform.root.SendMessage("SetEnemy", enemy, SendMessageOptions.DontRequireReceiver);
		}
	}

	public virtual void TriggeredSound(int index)
	{
		// The index is not range-checked; it must lie within triggeredSound.
		if (triggeredSound.Length != 0)
		{
			StartCoroutine_Auto(IndexedSpeak(triggeredSound[index], 0f));
		}
	}

	public virtual void NoKey()
	{
		StartCoroutine_Auto(MaySpeak(noKeySound, 1f));
	}

	public virtual void GetHealth()
	{
		StartCoroutine_Auto(PrioritySpeak(getHealthSound, 0.3f));
	}

	public virtual void GetLife()
	{
		StartCoroutine_Auto(PrioritySpeak(getLifeSound, 1f));
	}

	public virtual void GetFood()
	{
		StartCoroutine_Auto(PrioritySpeak(getFoodSound, 0.3f));
	}

	public virtual void GetItem()
	{
		// When there are at least as many clips as items found, the clip for that count plays: the
		// third item found plays getItemSound[2]. Past the end of the array a random clip plays.
		if (getItemSound.Length >= GameStatus.itemsFound)
		{
			StartCoroutine_Auto(IndexedSpeak(getItemSound[GameStatus.itemsFound - 1], 1f));
		}
		else
		{
			StartCoroutine_Auto(PrioritySpeak(getItemSound, 1f));
		}
	}

	/// <summary>
	/// Waits delay seconds, then plays a random clip only if nothing else is playing. The check
	/// comes after the delay, so two lines queued together do not overlap.
	/// </summary>
	public virtual IEnumerator MaySpeak(AudioClip[] sound, float delay)
	{
		if (sound.Length != 0)
		{
			// Under water nothing is said, and the shared flag is cleared at once, without the
			// delay.
			if (player.underWater)
			{
				playing = false;
				yield break;
			}
			yield return new WaitForSeconds(delay);
			if (!playing)
			{
				playing = true;
				var audioSource = GetComponent<AudioSource>();
				audioSource.clip = sound[UnityEngine.Random.Range(0, sound.Length)];
				audioSource.loop = false;
				audioSource.volume = vol;
				audioSource.Play();
				// playing stays set for the clip's length, which blocks other MaySpeak lines.
				yield return new WaitForSeconds(audioSource.clip.length);
				playing = false;
			}
		}
	}

	/// <summary>
	/// Like MaySpeak, but after the delay it stops whatever is playing and always speaks.
	/// </summary>
	public virtual IEnumerator PrioritySpeak(AudioClip[] sound, float delay)
	{
		if (sound.Length != 0)
		{
			if (player.underWater)
			{
				playing = false;
				yield break;
			}
			yield return new WaitForSeconds(delay);
			playing = true;
			var audioSource = GetComponent<AudioSource>();
			audioSource.Stop();
			audioSource.clip = sound[UnityEngine.Random.Range(0, sound.Length)];
			audioSource.loop = false;
			audioSource.volume = vol;
			audioSource.Play();
			yield return new WaitForSeconds(audioSource.clip.length);
			playing = false;
		}
	}

	/// <summary>
	/// Plays one given clip and interrupts the current line; a null clip does nothing.
	/// </summary>
	public virtual IEnumerator IndexedSpeak(AudioClip sound, float delay)
	{
		if ((bool)sound)
		{
			if (player.underWater)
			{
				playing = false;
				yield break;
			}
			yield return new WaitForSeconds(delay);
			playing = true;
			var audioSource = GetComponent<AudioSource>();
			audioSource.Stop();
			audioSource.clip = sound;
			audioSource.loop = false;
			audioSource.volume = vol;
			audioSource.Play();
			yield return new WaitForSeconds(audioSource.clip.length);
			playing = false;
		}
	}

	public virtual IEnumerator SayCommand(int commandNumber, int toWhom)
	{
		if (commands.numberedSound.Length != 0)
		{
			// The numbered clip is read at toWhom + 1, so toWhom 2 plays numberedSound[3]. The
			// command clip starts only after that clip's full length.
			StartCoroutine_Auto(IndexedSpeak(commands.numberedSound[toWhom + 1], 0f));
			yield return new WaitForSeconds(commands.numberedSound[toWhom + 1].length);
		}
		// Command numbers 1 to 5 pick the clip; any other number says only the number.
		if (commandNumber == 1)
		{
			StartCoroutine_Auto(IndexedSpeak(commands.moveToSound, 0f));
		}
		else if (commandNumber == 2)
		{
			StartCoroutine_Auto(IndexedSpeak(commands.returnSound, 0f));
		}
		else if (commandNumber == 3)
		{
			StartCoroutine_Auto(IndexedSpeak(commands.ceaseFireSound, 0f));
		}
		else if (commandNumber == 4)
		{
			StartCoroutine_Auto(IndexedSpeak(commands.fireAtWillSound, 0f));
		}
		else if (commandNumber == 5)
		{
			StartCoroutine_Auto(IndexedSpeak(commands.dismissSound, 0f));
		}
	}

	public virtual IEnumerator SayCommandWhere()
	{
		// Waits 0.3 seconds and then until no line is playing, so the location clip follows the
		// command.
		yield return new WaitForSeconds(0.3f);
		while (playing) yield return null;
		StartCoroutine_Auto(IndexedSpeak(commands.thereSound, 0f));
	}

	/// <summary>
	/// Checks run in order of cost: presence, distance, view angle and finally a line cast. The
	/// cast must hit the target itself first, so any collider on layerMask in between hides it.
	/// </summary>
	public virtual bool CanSeeTarget(Transform target, float distanceToTarget)
	{
		bool result;
		if (target == null || !target.gameObject.activeInHierarchy)
		{
			result = false;
		}
		else if (Vector3.Distance(playerObject.position, target.position) > distanceToTarget)
		{
			result = false;
		}
		else
		{
			forwardTransform = (((!fpsView)) ? playerObject : player.camTransform);
			// In first-person view the angle is measured from the camera's forward against 0.75 of
			// its field of view; otherwise it is measured from the player's forward against the
			// auto-aim's thirdPersonMaxAngle.
			if (Vector3.Angle(forwardTransform.TransformDirection(Vector3.forward), target.position - playerObject.position) > (((!fpsView)) ? player.gameStatus.autoAim.thirdPersonMaxAngle : (cam.fieldOfView * 0.75f)))
			{
				result = false;
			}
			else
			{
				RaycastHit hitInfo = default(RaycastHit);
				result = (Physics.Linecast(playerObject.position, target.position, out hitInfo, layerMask.value) && hitInfo.transform == target);
			}
		}
		return result;
	}

	public virtual Transform FindClosestEnemy()
	{
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		Transform result = null;
		float closestDistance = float.PositiveInfinity;
		Vector3 position = playerObject.position;
		Vector3 forward = default(Vector3);
		float bestDot = default(float);
		// The camera's forward is needed only in the cases the direction ranking below can use.
		// bestDot starts at -10 so that any dot product, which lies between -1 and 1, beats it.
		if (!player.gameStatus.autoAim.autoAiming || player.gameStatus.autoAim.isSelectable)
		{
			forward = player.camTransform.TransformDirection(Vector3.forward);
			bestDot = -10f;
		}
		foreach (GameObject enemyObject in enemies)
		{
			Transform enemyTransform = enemyObject.transform;
			// Enemies are ranked by how close their direction lies to the camera's forward only
			// without auto-aim, or when a selectable auto-aim already has a visible enemy;
			// otherwise the nearest visible enemy by squared distance wins.
			if (!player.gameStatus.autoAim.autoAiming || (player.gameStatus.autoAim.isSelectable && (enemy != null && enemyVisible)))
			{
				Vector3 toEnemy = Vector3.Normalize(enemyTransform.position - position);
				float dot = Vector3.Dot(toEnemy, forward);
				if (dot <= bestDot || !CanSeeTarget(enemyTransform, seekRange))
				{
					continue;
				}
				result = enemyTransform;
				bestDot = dot;
				// enemyAngle is measured from the player's own forward and ends as the angle of
				// the enemy finally chosen, which sets the next re-pick delay in Update.
				enemyAngle = Vector3.Angle(toEnemy, playerObject.TransformDirection(Vector3.forward));
			}
			else
			{
				Vector3 offset = enemyTransform.position - position;
				float sqrMagnitude = offset.sqrMagnitude;
				if (!(sqrMagnitude >= closestDistance) && CanSeeTarget(enemyTransform, seekRange))
				{
					result = enemyTransform;
					closestDistance = sqrMagnitude;
					enemyAngle = Vector3.Angle(offset, playerObject.TransformDirection(Vector3.forward));
				}
			}
		}
		return result;
	}

	public virtual GameObject FindClosestFriend()
	{
		// Returns the nearest Friend-tagged object that CanSeeTarget reports within
		// friendLostDistance; distances are compared squared, which keeps the order without square
		// roots.
		GameObject[] friends = GameObject.FindGameObjectsWithTag("Friend");
		GameObject result = null;
		float closestDistance = float.PositiveInfinity;
		Vector3 position = playerObject.position;
		foreach (GameObject friendObject in friends)
		{
			Vector3 offset = friendObject.transform.position - position;
			float sqrMagnitude = offset.sqrMagnitude;
			if (!(sqrMagnitude >= closestDistance) && CanSeeTarget(friendObject.transform, friendLostDistance))
			{
				result = friendObject;
				closestDistance = sqrMagnitude;
			}
		}
		return result;
	}
}
