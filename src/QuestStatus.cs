/*
 * Tracks one quest's goals and completes the quest once every enabled goal is met. Start registers
 * the component in LevelStatus, copies the quest's score and intro settings to the level state
 * machine, and records the current global kill and item counts. Goals are tested in two ways: when
 * the player enters the trigger, and on a repeating CheckState timer, which runs only if some goal
 * is enabled. Both test the goals in the same order, and QuestCompleted runs at most once, guarded
 * by used.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/QuestStatus")]
public class QuestStatus : MonoBehaviour 
{
	public string questNameToShow;
	public GameObject questToDestroy;
	public bool needToKillAllEnemies;
	/// <summary>
	/// When questEnemies and questBosses are both zero, the kill goal instead waits for every
	/// listed respawner to finish spawning and for its enemy list to empty.
	/// </summary>
	public int questEnemies;
	public int questBosses;
	public EnemyRespawn[] enemyRespawns;
	public EnemyMassRespawn[] enemyMassRespawns;
	public bool needToFindAllItems;
	/// <summary>
	/// Zero means every pickup in itemsToFind must be gone; above zero, it counts items found after
	/// Start.
	/// </summary>
	public int itemsNeeded;
	public Pickup[] itemsToFind;
	public bool needToOpenAllDoors;
	public bool needToDestroyObjects;
	public GameObject[] objectsToDestroy;
	public int questCompletionReward;
	public int negativeScoreNeeded;
	public float updateInterval = 0.5f;
	public QuestIntro questIntro = new QuestIntro();
	public bool useQuestGoal;
	public GameObject questGoal;
	
	private LevelStatus levelStateMachine;
	private bool used;
	private bool allSpawned;
	private bool enemiesKilled;
	/// <summary>
	/// Counter values captured in Start: with 12 enemies already killed and questEnemies 5, the
	/// goal is met at 17 kills.
	/// </summary>
	private int wereEnemies;
	private int wereBosses;
	private int wereItems;
	
	public virtual void Start()
	{
		LevelStatus.questStatus = this;
		levelStateMachine = (LevelStatus)FindObjectOfType(typeof(LevelStatus));
		
		levelStateMachine.negativeScore.negativeScoreNeeded = negativeScoreNeeded;
		GameStatus.negativeScore = 0;
		GameStatus.questScore = questCompletionReward;

		if (questToDestroy != null) LevelStatus.questToDestroy = questToDestroy;
		
		if (questGoal != null)
		{
			// questGoal starts active only when the stored quest state's integer value is 2;
			// otherwise it stays hidden until QuestCompleted turns it on.
			int state = (int)LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState;
			questGoal.SetActive(state == (int)QuestState.Completed);
		}
		
		if (questIntro.introType != IntroType.NoIntro)
		{
			levelStateMachine.intro.introTime = questIntro.introTime;
			levelStateMachine.intro.hidePlayer = questIntro.hidePlayer;
		}
		
		if (questIntro.introType == IntroType.IntroMovie)
		{
			levelStateMachine.intro.iPhoneMoviePath = questIntro.iPhoneMoviePath;
			if (questIntro.introOnQuestStart) levelStateMachine.PlayIntroMovie();
		}
		else if (questIntro.introType == IntroType.IntroCamera)
		{
			levelStateMachine.intro.introCamera = questIntro.introCamera;
			// An intro camera that is not played at quest start is deactivated so it stays off
			// until the intro is played.
			if (!questIntro.introOnQuestStart && questIntro.introCamera != null) questIntro.introCamera.gameObject.SetActive(false);
			if (questIntro.introOnQuestStart) StartCoroutine(levelStateMachine.PlayIntroCamera());
		}

		if (needToKillAllEnemies || needToFindAllItems || needToOpenAllDoors || needToDestroyObjects)
		{
			wereEnemies = GameStatus.enemiesKilled;
			wereBosses = GameStatus.bossesKilled;
			wereItems = GameStatus.itemsFound;

			// A random first delay within one interval keeps several instances from running
			// CheckState on the same frame.
			InvokeRepeating("CheckState", Random.Range(0f, updateInterval), updateInterval);
		}
			
		StartCoroutine(ShowQuestName());
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		if (used) return;
		
		Player player = col.GetComponent<Player>();
		if (player == null) return;
		
		// The first unmet goal produces its message and stops the chain; counted goals compare
		// against the Start snapshot, uncounted ones fall back to CheckEnemies or CheckItems.
		if (needToKillAllEnemies && ((questEnemies > 0 || questBosses > 0) ? GameStatus.enemiesKilled < wereEnemies + questEnemies || GameStatus.bossesKilled < wereBosses + questBosses : !CheckEnemies()))
		{
			string info = "Not all enemies were killed yet";
			player.InfoText(info);
			LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", info);
		}
		else if (needToFindAllItems && (itemsNeeded > 0 ? GameStatus.itemsFound < wereItems + itemsNeeded : !CheckItems()))
		{
			string info = "Not all items were found yet";
			player.InfoText(info);
			LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", info);
		}
		else if (needToOpenAllDoors && !(LevelStatus.player.firstKeyUsed && LevelStatus.player.secondKeyUsed && LevelStatus.player.thirdKeyUsed))
		{
			string info = "Not all doors were opened yet";
			player.InfoText(info);
			LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", info);
		}
		else if (needToDestroyObjects && !CheckObjects())
		{
			string info = "Not all required objects were destroyed yet";
			player.InfoText(info);
			LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", info);
		}
		else
		{
			QuestCompleted();
			used = true;
		}
	}
		
	public virtual void CheckState()
	{
		if (!used)
		{
			// A disabled goal evaluates to true here, so only enabled goals can block completion.
			if (needToKillAllEnemies ? (questEnemies > 0 || questBosses > 0) ? GameStatus.enemiesKilled >= wereEnemies + questEnemies && GameStatus.bossesKilled >= wereBosses + questBosses : CheckEnemies() : !needToKillAllEnemies)
			{
				if (!needToFindAllItems || (itemsNeeded > 0 ? GameStatus.itemsFound >= wereItems + itemsNeeded : CheckItems()))
				{
					if ((needToOpenAllDoors ? LevelStatus.player.firstKeyUsed && LevelStatus.player.secondKeyUsed && LevelStatus.player.thirdKeyUsed : !needToOpenAllDoors))
					{
						if (!needToDestroyObjects || CheckObjects())
						{
							QuestCompleted();
							// Stops the repeating check; the trigger path does not cancel it, but
							// used makes later checks do nothing.
							CancelInvoke();
							used = true;
						}
					}
				}
			}
		}
	}
	
	public virtual void QuestCompleted()
	{
		if (useQuestGoal)
		{
			LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState = QuestState.Completed;
			if (questGoal != null) questGoal.SetActive(true);
		}
		else LevelStatus.gameStatus.QuestCompleted();
	}
	
	public virtual bool CheckEnemies()
	{
		// Works in two phases. Until every respawner has spawned, a call only updates allSpawned
		// and returns the stored enemiesKilled, which starts false. So at least two calls are
		// needed before it can return true.
		if (!allSpawned)
		{
			// This local shadows the field and is written back below; enemiesKilled below works
			// the same way.
			bool allSpawned = true;
			foreach (EnemyRespawn respawn in enemyRespawns) if (respawn.wasOutside) allSpawned = false;
			foreach (EnemyMassRespawn respawn in enemyMassRespawns) if (respawn.respawnedEnemies < respawn.numberOfEnemies) allSpawned = false;
			this.allSpawned = allSpawned;
		}
		else
		{
			bool enemiesKilled = true;
			foreach (EnemyRespawn respawn in enemyRespawns) if (respawn.arr.Count > 0) enemiesKilled = false;
			foreach (EnemyMassRespawn respawn in enemyMassRespawns) if (respawn.arr.Count > 0) enemiesKilled = false;
			this.enemiesKilled = enemiesKilled;
		}
		
		return enemiesKilled;
	}
	
	public virtual bool CheckItems()
	{
		// Collected pickups are destroyed, and a destroyed Unity object compares equal to null, so
		// any remaining reference means an item is still unfound.
		foreach (Pickup pickup in itemsToFind) if (pickup != null) return false;
		return true;
	}
	
	public virtual bool CheckObjects()
	{
		foreach (GameObject obj in objectsToDestroy) if (obj != null) return false;
		return true;
	}
	
	public virtual IEnumerator ShowQuestName()
	{
		// Yielding a bool makes Unity wait one frame, so the name is shown after the level has
		// started.
		yield return Time.timeSinceLevelLoad > 0;
		GameStatus.currentLevelName = questNameToShow;
		StartCoroutine(LevelStatus.pauseMenu.ShowLevelName());
	}
}
