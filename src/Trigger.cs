/*
 * Watches for one configured condition (triggerType) and, when it is met, runs one configured
 * effect (actionType) on actionObject or on shared level state. Conditions are found in three
 * ways: polled every frame in Update, started from Start or OnEnable (delays, damage-object
 * counting, a repeating respawn check), or pushed in by engine callbacks and messages such as
 * OnTriggerEnter and Detonate. Most paths end in the Action coroutine, where the busy and used
 * flags block overlapping runs and any run after a one-time or self-ending action. Many conditions
 * and actions read or write static state on LevelStatus and GameStatus.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Misc/Trigger")]
[System.Serializable]
public class Trigger : MonoBehaviour {

	public TriggerType triggerType		= TriggerType.ActionKey;			//Set type of the trigger
	/// <summary>
	/// Reused beyond item counting: the quest triggers and CompleteQuest compare it with
	/// GameStatus.currQuestIndex, and ActivateQuest passes it to QuestActivated.
	/// </summary>
	public int foundItemNumber			= 1;								//Number for triggers related to item counting
	
	public ActionType actionType		= ActionType.PlayAudio;				//Set type of the action
	public float actionDelay;												//Delay before actions starts
	public GameObject actionObject;											//Object that your trigger will affect
	public AudioClip 	triggerSound;										//Trigger sound (just played when trigger happens)
	public float actionKeyDistance		= 1.5f;								//Distance between player and object for action key

	public float fromStartDelay			= 15f;								//Delay for starting action to happen after start of level
	
	//Gameobject here...
	private Transform t;													//Object that holds this script on it
	/// <summary>
	/// Assigned only for ActionKey in Start; CanSeeTarget reads both t and target, so ActionKey
	/// checks depend on Start having run.
	/// </summary>
	private Transform target;												//Target for events like actionkey
	/// <summary>
	/// allSpawned and enemiesKilled are the two phases of CheckRespawn, and OnEnable resets both.
	/// </summary>
	private bool allSpawned				= false;							//Is everything is respawned
	private bool enemiesKilled 			= false;							//Are all enemies killed	
	
	//Audio client...
	public float audioNewVolume;											//New volume
	/// <summary>
	/// Captured in Start for AudioChangeVolTrigger; Action switches the volume between this value
	/// and audioNewVolume.
	/// </summary>
	private float currentvolume;											//Current volume
	
	//Animation client...
	public bool animCameraHidesPlayer;										//Hide player when anim camera plays

	//Text client...
	public string infoText				= "MISSION FAILED"; 				//Text to show on screen for certain actions
	
	//General settings for triggers and actions
	public bool 	oneTimeUse;												//Use trigger only one time?

	/// <summary>
	/// triggered latches polled conditions so each onset fires once; used blocks every later
	/// Action; busy blocks a second Action while one waits on actionDelay or the animated camera.
	/// </summary>
	private bool 	triggered 			= false;			//Is trigger was activated...
	private bool 	used 				= false;			//Is trigger was used...
	private bool	busy				= false;			//Is trigger busy
	private int damageObjectCount;										//For damage client

	/// <summary>
	/// timeout is the camera time left, counted down in Action and zeroed by a skip in Update;
	/// endTime is two seconds after the camera started.
	/// </summary>
	private float 	timeout;										//For animated camera client
	private float 	endTime;										//For animated camera client
	
	//Component refrences
	private Radar 	radar;
	private EnemyRespawn enemyRespawn;
	private EnemyMassRespawn enemyMassRespawn;
	
	//Start
	public IEnumerator Start(){
		
		//Ready some stuff
		if (actionType == ActionType.AudioChangeVolTrigger && actionObject != null && actionObject.audio) currentvolume = actionObject.audio.volume;
		// t is set only for these two types; CanSeeTarget and the first-enable check in OnEnable
		// use it.
		if (triggerType == TriggerType.OnSetActive || triggerType == TriggerType.ActionKey) t = transform;
		
		switch (triggerType){

		case TriggerType.ActionKey:
			
			target = LevelStatus.playerObject.transform;
			break;
			
		case TriggerType.FromStart:
			
			// Start runs as a coroutine, so Unity resumes it after the delay and then fires the
			// action once.
			yield return new WaitForSeconds(fromStartDelay);
			StartCoroutine(Action());
			break;
			
		case TriggerType.OnDamage:
			
			StartCoroutine(OnDamage());
			break;
			
		case TriggerType.AllSpawnEnemiesKilled:
			
			// Either lookup may return null, and CheckRespawn skips a null spawner; actionObject
			// itself must be set for this trigger type.
			enemyRespawn = actionObject.GetComponent<EnemyRespawn>();
			enemyMassRespawn = actionObject.GetComponent<EnemyMassRespawn>();
			
			break;
			
		case TriggerType.OnStartQuestNumber:
			
			// Checked once at start. For example, with currQuestIndex 3 and foundItemNumber 2 the
			// action fires, and with index 1 it does not.
			if (GameStatus.currQuestIndex >= foundItemNumber) StartCoroutine(Action());
			break;
			
		default: break;
		}

	}
	
	//Update
	public void Update (){
		
				
		switch (triggerType) {

		case TriggerType.ActionKey:

			// Fires on the button or the player's action flag, but only when CanSeeTarget passes
			// its range and line-of-sight test.
			if (Input.GetButtonDown("Action") || LevelStatus.player.action) if (CanSeeTarget()) StartCoroutine(Action());
						
			break;

		case TriggerType.PlayerHasFirstKey:

			// The key triggers are not latched. While the flag stays true, Action is started every
			// frame, and it repeats unless oneTimeUse or the action sets used.
			if (LevelStatus.player.hasFirstKey) StartCoroutine(Action());

			break;

		case TriggerType.PlayerUsedFirstKey:
			
			if (LevelStatus.player.firstKeyUsed) StartCoroutine(Action());
			
			break;
			
		case TriggerType.PlayerHasSecondKey:
			
			if (LevelStatus.player.hasSecondKey) StartCoroutine(Action());

			break;

		case TriggerType.PlayerUsedSecondKey:

			if (LevelStatus.player.secondKeyUsed) StartCoroutine(Action());
			
			break;
			
		case TriggerType.PlayerHasThirdKey:
			
			if (LevelStatus.player.hasThirdKey) StartCoroutine(Action());
			
			break;
			
		case TriggerType.PlayerUsedThirdKey:
			
			if (LevelStatus.player.thirdKeyUsed) StartCoroutine(Action());
			
			break;

		case TriggerType.ItemFound:

			// Equality, not a threshold: with foundItemNumber 3 the check holds only while exactly
			// 3 items are found.
			if (GameStatus.itemsFound == foundItemNumber) StartCoroutine(Action());
								
			break;
			
		case TriggerType.PlayerDetectedEnemy:

			// Fires once when detection starts. Clearing triggered when detection ends re-arms it
			// for the next detection unless used is set.
			if (!triggered && LevelStatus.playerSpeech.wasDetected){

				triggered = true;
				StartCoroutine(Action());				

			} else if (!used && triggered && !LevelStatus.playerSpeech.wasDetected){
				
				triggered = false;
				
			}

			break;
			
		case TriggerType.OnQuestActivate:
			
			// triggered is never cleared here, so this fires at most once per component.
			if (!triggered && GameStatus.currQuestIndex == foundItemNumber && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Activated){
				
				triggered = true;
				StartCoroutine(Action());
				
			}
			
			break;
			
		case TriggerType.OnQuestComplete:

			// Besides the index and Done state, the quest's number must equal
			// completedQuestsCounter.
			if (!triggered && GameStatus.currQuestIndex == foundItemNumber && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].number == LevelStatus.gameStatus.completedQuestsCounter && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Done){
				
				triggered = true;
				StartCoroutine(Action());
				
			}
			
			break;
			
		case TriggerType.OnPlayerDeath:
			
			if (!triggered && LevelStatus.player.isDead){
				
				triggered = true;
				StartCoroutine(Action());
				
			} else if (!used && triggered && !LevelStatus.player.isDead){

				triggered = false;

			}
			break;
			
		case TriggerType.OnGamePaused:
			
			// A time scale of zero counts as paused. The latch clears once time runs again, so the
			// next pause fires again.
			if (!triggered && Time.timeScale == 0){
				
				triggered = true;
				StartCoroutine(Action());
				
			} else if (!used && triggered && Time.timeScale != 0){

				triggered = false;

			}
			break;
		}

		//a key pressed in the frame the animated camera starts does not skip it
		if (timeout > 0 && Time.time + 2.0f > endTime) {
			
			// Return or Action can skip once the camera has begun, while a touch counts only after
			// endTime, two seconds in. Zeroing timeout ends the wait loop in Action's
			// AnimatedCamera case.
			if (Input.GetKeyDown("return") || Input.GetButtonDown("Action") || (Input.touchCount > 0 && Time.time > endTime)) timeout = 0;
			
		}
	}
	
	//Check if something is trigered this trigger
	public void OnTriggerEnter(Collider col) {
		
		if (triggerType != TriggerType.OnCollide || used) return;
		// Only colliders carrying a Player component count.
		if (col.GetComponent<Player>() == null) return;

		StartCoroutine(Action());
		
	}
	
	//Start some events
	public void OnEnable () {
		
		// When no object is assigned, infoText is used as the name of a GameObject to find. This
		// is skipped for actions that use infoText as text or a message name, and for the default
		// text.
		if (actionObject == null && actionType != ActionType.InfoText && actionType != ActionType.BroadcastMessage && infoText != string.Empty && infoText != "MISSION FAILED"){
			
			actionObject = GameObject.Find(infoText);
			
		}
		
		if (triggerType == TriggerType.OnSetActive){
			
			// Unity calls OnEnable before Start, so t is still null on the first enable and Start
			// is run here first.
			if (t == null) StartCoroutine(Start());
			StartCoroutine(Action());

		}
		
		if (triggerType == TriggerType.AllSpawnEnemiesKilled){
			
			allSpawned = false;
			enemiesKilled = false;
			
			// The random offset of up to one second spreads many triggers' checks apart; each then
			// repeats once per second until enemies are killed or OnDisable cancels it.
			float rndDelay = Random.Range(0f, 1f);
			InvokeRepeating("CheckRespawn", rndDelay, 1);
			
		}
		
	}
	
	//Start some triggers events
	public void OnDisable () {
			
		// Sends a message named "Action" to actionObject's components; a missing receiver is not
		// an error.
		if (triggerType == TriggerType.OnDisable && actionObject != null) actionObject.SendMessage("Action", SendMessageOptions.DontRequireReceiver);

		CancelInvoke();

	}
	
	//Detect damage for damage trigger
	public IEnumerator OnDamage() {
				
		while(true){
			
			// Tracks the highest count of "Damage"-tagged objects seen and fires as soon as the
			// count falls below it. For example, a count of 3 dropping to 2 fires once and ends
			// polling.
			GameObject[] objs = GameObject.FindGameObjectsWithTag("Damage");
			
			if (damageObjectCount < objs.Length){
				
				damageObjectCount = objs.Length;
				
			} else if (damageObjectCount > objs.Length){
				
				StartCoroutine(Action());
				used = true;
				
				break;
				
			}
			
			// A random interval of 0.2 to 0.5 seconds staggers the scene-wide tag search.
			yield return new WaitForSeconds(Random.Range(0.2f, 0.5f));
		}
		
	}
	
	//Action when object is detonated...
	public void Detonate () {
		
		// Receives the "Detonate" message, for example from another Trigger's BroadcastMsgDetonate
		// action.
		if (triggerType == TriggerType.OnDetonate) StartCoroutine(Action());
		
	}
	
	//Check to see enemies are respawned and if they are killed...
	public void CheckRespawn () {
		
		//Step one all is respawned...		
		if (!allSpawned){

			// Phase one: done when EnemyRespawn is not wasOutside and EnemyMassRespawn has spawned
			// numberOfEnemies. With neither component, it passes on the first call.
			bool arrCheckOne;
			arrCheckOne = true;
			
			if (enemyRespawn != null){
				
				if (enemyRespawn.wasOutside == true) arrCheckOne = false;
				
			}
			
			if (enemyMassRespawn != null){
				
				if (enemyMassRespawn.respawnedEnemies < enemyMassRespawn.numberOfEnemies) arrCheckOne = false;
				
			}
			
			allSpawned = arrCheckOne;

		//Step two just check if all arrs are empty...
		} else {
			
			// Phase two starts on the next call and passes once every present spawner's arr list
			// is empty.
			bool arrCheckTwo;
			arrCheckTwo = true;
			
			if (enemyRespawn != null){
				
				if (enemyRespawn.arr.Count > 0) arrCheckTwo = false;
				
			}
			
			if (enemyMassRespawn != null){
				
				if (enemyMassRespawn.arr.Count > 0) arrCheckTwo = false;
				
			}

			enemiesKilled = arrCheckTwo;

		}
		
		//Cast action and stop invoke
		if (enemiesKilled){

			StartCoroutine(Action());
			
			CancelInvoke("CheckRespawn");
			
		}

	}
	
	//Action
	public IEnumerator Action () {
		
		// Action runs at once up to its first yield, so with no delay busy is set and cleared
		// within the same call.
		if (!used && !busy){
			
			busy = true;

			// The trigger sound plays before actionDelay, so it marks the moment of triggering,
			// not the effect.
			if (GetComponent<AudioSource>() && triggerSound) {

				GetComponent<AudioSource>().clip = triggerSound;
				GetComponent<AudioSource>().Play();
				
			}

			if (actionDelay > 0) yield return new WaitForSeconds(actionDelay);

			//Just make sure we have actionObject (if some dude misses it...)
			if (actionObject == null && actionType != ActionType.InfoText && actionType != ActionType.BroadcastMessage && infoText != string.Empty && infoText != "MISSION FAILED"){
				
				actionObject = GameObject.Find(infoText);
				
			}
			
			switch (actionType) {
			
			case ActionType.PlayAudio:

				// The audio, animation and SetActive cases below dereference actionObject without
				// a null check.
				if (actionObject.audio && !actionObject.audio.isPlaying) actionObject.audio.Play();
					
				break;

			case ActionType.StopAudio:

				if (actionObject.audio && actionObject.audio.isPlaying) actionObject.audio.Stop();
				
				break;

			case ActionType.AudioPlayStopTrigger:
				
				if (actionObject.audio && !actionObject.audio.isPlaying) actionObject.audio.Play();
				else if (actionObject.audio) actionObject.audio.Stop();
				
				break;

			case ActionType.AudioPlayPauseTrigger:
				
				if (actionObject.audio && !actionObject.audio.isPlaying) actionObject.audio.Play();
				else if (actionObject.audio) actionObject.audio.Pause();
				
				break;

			case ActionType.AudioChangeVolTrigger:
				
				if (actionObject.audio){

					// The first run starts playback, and each later run swaps volumes. For
					// example, starting at 1.0 with audioNewVolume 0.3, runs give play, then 0.3,
					// then 1.0.
					if (!actionObject.audio.isPlaying) actionObject.audio.Play();
					else if (actionObject.audio.volume == currentvolume) actionObject.audio.volume = audioNewVolume;
					else actionObject.audio.volume = currentvolume;
					
				}
				
				break;

			case ActionType.PlayAnimation:
				
				if (actionObject.animation && !actionObject.animation.isPlaying) actionObject.animation.Play();
				
				break;

			case ActionType.StopAnimation:
				
				if (actionObject.animation && actionObject.animation.isPlaying) actionObject.animation.Stop();
				
				break;

			case ActionType.AnimationPlayStopTrigger:
				
				if (actionObject.animation && !actionObject.animation.isPlaying) actionObject.animation.Play();
				else if (actionObject.animation) actionObject.animation.Stop();
				
				break;

			case ActionType.SetActive:
				
				actionObject.SetActive(true);

				break;

			case ActionType.SetInactive:
				
				actionObject.SetActive(false);
				
				break;

			case ActionType.ActiveInactiveTrigger:
				
				if (actionObject.activeSelf == true) actionObject.SetActive(false);
				else actionObject.SetActive(true);
				
				break;

			case ActionType.BroadcastMsgDetonate:
				
				if (actionObject != null) actionObject.BroadcastMessage("Detonate", SendMessageOptions.DontRequireReceiver);
				
				break;
				
			case ActionType.DestroyObject:
				
				// Destroys this trigger's own GameObject when no object is assigned.
				Spawner.Destroy(actionObject != null ? actionObject : gameObject);
				used = true;

				break;

			case ActionType.InfoText:
				
				LevelStatus.player.InfoText(infoText);
				break;

			case ActionType.GameOver:
				
				LevelStatus.player.InfoText(infoText);
				StartCoroutine(LevelStatus.pauseMenu.GameOver());

				break;

			case ActionType.PlayIntroMovie:
				
				LevelStatus.player.levelStateMachine.PlayIntroMovie();
				
				break;

			case ActionType.PlayIntroCamera:
				
				StartCoroutine(LevelStatus.player.levelStateMachine.PlayIntroCamera());
				break;

			case ActionType.OpenLevelStatusGate:
				
				StartCoroutine(LevelStatus.player.levelStateMachine.OpenGate());
				break;

			case ActionType.AnimatedCamera:
				
				if (infoText != string.Empty) LevelStatus.player.InfoText(infoText);

				Transform currCamera;
				// Kept so the player camera can be restored after the cut.
				currCamera = LevelStatus.player.camTransform; //Store current cam for later out use
				
				//Set new camera, hide GUI and, if set, the player
				LevelStatus.player.levelStateMachine.ChangeCamera(actionObject.transform);
				LevelStatus.pauseMenu.HideGUI(true);
				if (animCameraHidesPlayer) LevelStatus.player.HidePlayer(true);
				
				//Wait for few seconds...
				timeout = !actionObject.animation || !actionObject.animation.clip ? audioNewVolume : actionObject.animation.clip.length;
				endTime = Time.time + 2.0f;

				// Counts down by frame time. busy stays true meanwhile, so this trigger cannot
				// start another Action.
				while (timeout > 0) {

					timeout -= Time.deltaTime;
					yield return null;

				}

				//Reload all...
				if (!LevelStatus.player.isDead){

					LevelStatus.pauseMenu.HideGUI(false);
					if (animCameraHidesPlayer) LevelStatus.player.HidePlayer(false);
					LevelStatus.player.levelStateMachine.ChangeCamera(currCamera);
					
				}
				
				break;

			case ActionType.LevelCompleted:
				
				LevelStatus.player.LevelCompleted();
				used = true;

				break;

			case ActionType.SetNewRadarTarget:
				
				// A null actionObject clears the radar target.
				radar = (Radar)FindObjectOfType(typeof(Radar));
				radar.target = actionObject != null ? actionObject.transform : null;

				break;

			case ActionType.ActivateQuest:
				
				// If a quest is already active, used stays false, so the trigger can try again
				// later.
				if (!LevelStatus.gameStatus.IsAnyQuestActive()){

					StartCoroutine(LevelStatus.gameStatus.QuestActivated(foundItemNumber, actionObject));
					used = true;
					
				}

				break;

			case ActionType.CompleteQuest:
				
				// Completes only the quest at foundItemNumber, and only while it is Activated.
				if (GameStatus.currQuestIndex == foundItemNumber && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Activated){
				
					if (actionObject != null) LevelStatus.questToDestroy = actionObject;
					LevelStatus.gameStatus.QuestCompleted();
					used = true;
					
				}

				break;

			case ActionType.PlayerHungerOn:
				
				LevelStatus.player.playerHealth.hungerDamage = true;
				used = true;

				break;
				
			case ActionType.PlayerHungerOff:
				
				LevelStatus.player.playerHealth.hungerDamage = false;
				used = true;
				
				break;
				
			case ActionType.SetRecruitNumber:
				
				RecruitFriend rFriend;
				rFriend = LevelStatus.player.GetComponent<RecruitFriend>();
				// audioNewVolume doubles as an integer parameter here and in the cases below,
				// rounded with Mathf.RoundToInt, e.g. 2.6 becomes 3.
				if (rFriend != null) rFriend.recruits = Mathf.RoundToInt(audioNewVolume);
				
				break;

			case ActionType.SetMaxLevelFriends:

				LevelStatus.maxFriends = Mathf.RoundToInt(audioNewVolume);
				break;

			case ActionType.SetMaxLevelEnemies:
				
				LevelStatus.maxEnemies = Mathf.RoundToInt(audioNewVolume);
				break;

			case ActionType.BroadcastMessage:
				
				if (actionObject != null) actionObject.BroadcastMessage(infoText, SendMessageOptions.DontRequireReceiver);

				break;

			case ActionType.AddLevelScore:

				if (infoText != string.Empty) LevelStatus.player.InfoText(infoText);
				// The second argument is true only when infoText is empty.
				LevelStatus.player.levelStateMachine.LevelScore(Mathf.RoundToInt(audioNewVolume), infoText == string.Empty ? true : false);

				break;

			case ActionType.QuestCompletedMusic:

				StartCoroutine(LevelStatus.gameStatus.QuestCompletedMusic());
				break;

			case ActionType.NewLevelTask:

				// actionDelay is passed on to SetNewTask after Action has already waited that
				// delay.
				StartCoroutine(LevelStatus.buttonController.SetNewTask(infoText, true, actionDelay));
				break;

			case ActionType.SetDefaultTask:

				// Uses the level's task when no quest is active, otherwise the current quest's
				// task.
				StartCoroutine(LevelStatus.buttonController.SetNewTask(!LevelStatus.gameStatus.IsAnyQuestActive() ? LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].levelTask : LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questTask, false, 0f));
				break;

			default: break;
			}

			busy = false;

			// Cases that set used themselves stay used even without oneTimeUse.
			if (oneTimeUse) used = true;
		}

		yield break;
	}

	//Just check to see is trigger target in the sight
	public bool CanSeeTarget (){
		
		// Range is checked first, then line of sight. The first collider on the line must be the
		// target itself, so a target with no collider is never seen.
		if (Vector3.Distance(t.position, target.position) > actionKeyDistance) return false;

		RaycastHit hit;
		
		if (Physics.Linecast(t.position, target.position, out hit)){
			
			if (hit.transform != target) return false;
			
		} else return false;
		
		return true;
	}

	public void Main () {
	}
}
