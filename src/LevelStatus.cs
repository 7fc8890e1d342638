/*
 * Tracks one level's progress and drives its scripted camera sequences. Awake caches shared scene
 * objects in static fields, hides the cutscene cameras, and works out the enemy, boss and item
 * totals for GameStatus. Each frame, Update checks the enabled goals, opens the optional gate, and
 * unlocks the exit when every goal is met. The intro, gate, unlock and completion sequences are
 * coroutines; they share introDuration, introEndTime and busy, so Update can pause its goal checks
 * and let the player skip the current sequence. When the intro ends on an intro level, OnGUI shows
 * streaming progress and then loads the next level.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Level/Level Status")]
[Serializable]
public class LevelStatus : MonoBehaviour
{
	/// <summary>
	/// Static references filled in Awake so that other scripts can reach these scene objects
	/// without searching for them.
	/// </summary>
	[NonSerialized]
	public static GameStatus gameStatus;

	[NonSerialized]
	public static QuestStatus questStatus;

	[NonSerialized]
	public static PauseMenuGUI pauseMenu;

	[NonSerialized]
	public static MobileSkySystem skySystem;

	[NonSerialized]
	public static UnderwaterEffects underwaterScript;

	[NonSerialized]
	public static Player player;

	[NonSerialized]
	public static GameObject playerObject;

	[NonSerialized]
	public static PlayerSpeech playerSpeech;

	[NonSerialized]
	public static RecruitFriend recruitFriend;

	[NonSerialized]
	public static Transform currCamera;

	[NonSerialized]
	public static MonoBehaviour pauseEffect;

	[NonSerialized]
	public static ButtonController buttonController;

	/// <summary>
	/// Set while an intro movie or intro camera plays; Update skips goal checks while it is true.
	/// </summary>
	[NonSerialized]
	public static bool introIsPlaying;

	/// <summary>
	/// Seconds left in the current camera sequence, counted down by the coroutines. Update sets it
	/// to 0 to end the sequence early.
	/// </summary>
	[NonSerialized]
	public static float introDuration;

	/// <summary>
	/// Time.time before which a touch cannot skip a sequence; each sequence sets it to its start
	/// time plus 2 seconds.
	/// </summary>
	[NonSerialized]
	public static float introEndTime;

	[NonSerialized]
	public static int maxFriends;

	[NonSerialized]
	public static int maxEnemies;

	[NonSerialized]
	public static int friendAliveCount;

	[NonSerialized]
	public static int enemyAliveCount;

	/// <summary>
	/// True when the player or any friend has been detected; Fight recomputes it every 0.5 seconds.
	/// </summary>
	[NonSerialized]
	public static bool fight;

	[NonSerialized]
	public static GameObject addLevelToDestroy;

	[NonSerialized]
	public static GameObject questToDestroy;

	/// <summary>
	/// Reset in Awake; when needToCompleteQuests is set, Update waits for it to become true.
	/// </summary>
	[NonSerialized]
	public static bool questsCompleted;

	public string levelNameToShow;

	public bool setSavedTimeOnStart;

	public int maxFriendsOnLevel;

	public int maxEnemiesOnLevel;

	public int enemiesOnLevel = 0;

	public int bossesOnLevel = 0;

	public int itemsNeeded = 0;

	public int scoreNeeded;

	public bool needToKillAllEnemies;

	public bool needToFindAllItems;

	public bool needToOpenAllDoors;

	public bool needToCompleteQuests;

	public bool needToDestroyObjects;

	public GameObject[] objectsToDestroy;

	public NegativeScore negativeScore = new NegativeScore();

	public Intro intro = new Intro();

	public Gate gate = new Gate();

	public GameObject exitGateway;

	public Transform unlockedGateCamera;

	public AudioClip unlockedGateSound;

	public string unlockedGateText = "Exit Unlocked";

	public float unlockedGateTime = 2f;

	public bool useLevelGoal = true;

	public GameObject levelGoal;

	public Transform levelCompleteCamera;

	public AudioClip levelCompleteSound;

	public string levelCompleteText = "Level Completed";

	public float levelCompleteTime = 2f;

	public bool hidePlayer;

	[NonSerialized]
	public bool unlocked;

	private EnemyRespawn[] enemySpawns;

	private EnemyMassRespawn[] enemyMassSpawns;

	private Pickup[] pickups;

	private int enemiesInSpawns = 0;

	private int bossesInSpawns = 0;

	private int itemsInPickups = 0;

	/// <summary>
	/// Number of detected parties found by the last Fight call.
	/// </summary>
	private int counter;

	private Transform mainCamera;

	private Animation exitGatewayAnim;

	private Animation levelGoalAnim;

	/// <summary>
	/// True while a gate, unlock or completion camera is playing; it makes Update skip its goal
	/// checks.
	/// </summary>
	private bool busy;

	/// <summary>
	/// Set when an intro ends with no GameStatus present; OnGUI then shows download progress and
	/// loads intro.introNextLevel.
	/// </summary>
	private bool isLoading;

	public virtual void Awake()
	{
		// Comparison value for the isEnemy and isBoss flags on spawn prefabs below.
		bool match = true;

		playerObject = GameObject.FindWithTag("Player");
		gameStatus = FindObjectOfType(typeof(GameStatus)) as GameStatus;
		pauseMenu = FindObjectOfType(typeof(PauseMenuGUI)) as PauseMenuGUI;
		skySystem = FindObjectOfType(typeof(MobileSkySystem)) as MobileSkySystem;
		underwaterScript = FindObjectOfType(typeof(UnderwaterEffects)) as UnderwaterEffects;
		player = FindObjectOfType(typeof(Player)) as Player;
		if (player != null)
		{
			playerSpeech = player.GetComponent<PlayerSpeech>();
			recruitFriend = player.GetComponent<RecruitFriend>();
		}
		if (Camera.main != null)
		{
			if (player != null)
			{
				// When a player exists, the gameplay camera is the FPSCamera or TPSCamera under
				// the player, chosen by game type; otherwise Camera.main is used.
				if (GameStatus.gameType == GameType.FirstPerson)
				{
					mainCamera = player.GetComponentInChildren<FPSCamera>().transform;
				}
				else
				{
					mainCamera = player.GetComponentInChildren<TPSCamera>().transform;
				}
			}
			else
			{
				mainCamera = Camera.main.transform;
			}
			currCamera = mainCamera;
			ChangeCamera(currCamera);
		}
		if (intro.introCamera != null)
		{
			// The intro camera stays active only if it is the intro type and plays on level start;
			// every other cutscene camera starts hidden until ChangeCamera activates it.
			if (intro.introType != IntroType.IntroCamera || !intro.introOnLevelStart)
			{
				intro.introCamera.gameObject.SetActive(false);
			}
		}
		if (gate.gateCamera != null)
		{
			gate.gateCamera.gameObject.SetActive(false);
		}
		if (unlockedGateCamera != null)
		{
			unlockedGateCamera.gameObject.SetActive(false);
		}
		if (levelCompleteCamera != null)
		{
			levelCompleteCamera.gameObject.SetActive(false);
		}
		if (gate.gateObject != null)
		{
			gate.gateAnim = gate.gateObject.GetComponentInChildren<Animation>();
			if (gate.gateAnim != null)
			{
				// Animations are turned off at load so that gates and goals only animate when a
				// coroutine calls Play.
				gate.gateAnim.playAutomatically = false;
			}
		}
		if (exitGateway != null)
		{
			exitGatewayAnim = exitGateway.GetComponentInChildren<Animation>();
			if (exitGatewayAnim != null)
			{
				exitGatewayAnim.playAutomatically = false;
			}
		}
		if (levelGoal != null)
		{
			levelGoalAnim = levelGoal.GetComponentInChildren<Animation>();
			if (levelGoalAnim != null)
			{
				levelGoalAnim.playAutomatically = false;
			}
			// The level goal stays hidden until UnlockLevelExit activates it.
			levelGoal.gameObject.SetActive(false);
		}
		// With no goal enabled the exit counts as unlocked from the start, so Update never runs
		// UnlockLevelExit.
		if (!needToKillAllEnemies && !needToFindAllItems && !needToOpenAllDoors && !needToCompleteQuests && !needToDestroyObjects)
		{
			unlocked = true;
		}
		// Without a GameStatus object, only the intro progress bar is prepared; no totals are
		// computed.
		if (gameStatus == null)
		{
			CalculateGUIMult();
			if (intro.isIntroLevel && intro.introProgressBarPrefab != null)
			{
				// The bar's pixel inset is scaled by guiMult. For example, with originalRes.x 960
				// on a 1920-wide screen, guiMult is 2 and each inset value doubles. The scaled
				// rect is stored so OnGUI can measure progress from it.
				intro.progressBar = (GameObject)Instantiate(intro.introProgressBarPrefab, new Vector3(0.5f, 0.1f, 2000), Quaternion.identity);
				intro.progressBarGUI = intro.progressBar.GetComponent<GUITexture>();
				Rect pixelInset = intro.progressBarGUI.pixelInset;
				pixelInset.x *= intro.guiMult;
				pixelInset.y *= intro.guiMult;
				pixelInset.width *= intro.guiMult;
				pixelInset.height *= intro.guiMult;
				intro.progressBarGUI.pixelInset = pixelInset;
				intro.originalPixelRect = intro.progressBarGUI.pixelInset;
				intro.progressBarGUI.enabled = false;
			}
		}
		else
		{
			// Spawners are only counted when the inspector gives no enemy or boss total.
			if (enemiesOnLevel == 0 && bossesOnLevel == 0)
			{
				enemySpawns = FindObjectsOfType(typeof(EnemyRespawn)) as EnemyRespawn[];
				if (enemySpawns.Length > 0)
				{
					// A spawner adds its whole numberOfEnemies to the enemy total if any of its
					// prefabs is an enemy, and to the boss total if any is a boss. For example,
					// numberOfEnemies 5 with one enemy prefab and one boss prefab adds 5 to each
					// total.
					for (int spawnIndex = 0; spawnIndex < enemySpawns.Length; spawnIndex++)
					{
						int enemyCount = 0;
						int bossCount = 0;
						GameObject[] prefabs = enemySpawns[spawnIndex].enemyPrefab;
						for (int prefabIndex = 0; prefabIndex < prefabs.Length; prefabIndex++)
						{
							if (prefabs[prefabIndex] == null)
							{
								continue;
							}
							CharacterDamage characterDamage = prefabs[prefabIndex].GetComponent<CharacterDamage>();
							DamageReceiver damageReceiver = prefabs[prefabIndex].GetComponent<DamageReceiver>();
							// CharacterDamage is checked first; DamageReceiver is read only when a
							// prefab has no CharacterDamage.
							if (characterDamage != null)
							{
								if (characterDamage.isEnemy == match)
								{
									enemyCount++;
								}
								if (characterDamage.isBoss == match)
								{
									bossCount++;
								}
							}
							else if (damageReceiver != null)
							{
								if (damageReceiver.isEnemy == match)
								{
									enemyCount++;
								}
								if (damageReceiver.isBoss == match)
								{
									bossCount++;
								}
							}
						}
						if (enemyCount > 0)
						{
							enemiesInSpawns += enemySpawns[spawnIndex].numberOfEnemies;
						}
						if (bossCount > 0)
						{
							bossesInSpawns += enemySpawns[spawnIndex].numberOfEnemies;
						}
					}
				}
				// Mass spawners are counted by the same rules as single spawners, into the same
				// totals.
				enemyMassSpawns = FindObjectsOfType(typeof(EnemyMassRespawn)) as EnemyMassRespawn[];
				if (enemyMassSpawns.Length > 0)
				{
					for (int spawnIndex = 0; spawnIndex < enemyMassSpawns.Length; spawnIndex++)
					{
						int enemyCount = 0;
						int bossCount = 0;
						GameObject[] prefabs = enemyMassSpawns[spawnIndex].enemyPrefab;
						for (int prefabIndex = 0; prefabIndex < prefabs.Length; prefabIndex++)
						{
							if (prefabs[prefabIndex] == null)
							{
								continue;
							}
							CharacterDamage characterDamage = prefabs[prefabIndex].GetComponent<CharacterDamage>();
							DamageReceiver damageReceiver = prefabs[prefabIndex].GetComponent<DamageReceiver>();
							if (characterDamage != null)
							{
								if (characterDamage.isEnemy == match)
								{
									enemyCount++;
								}
								if (characterDamage.isBoss == match)
								{
									bossCount++;
								}
							}
							else if (damageReceiver != null)
							{
								if (damageReceiver.isEnemy == match)
								{
									enemyCount++;
								}
								if (damageReceiver.isBoss == match)
								{
									bossCount++;
								}
							}
						}
						if (enemyCount > 0)
						{
							enemiesInSpawns += enemyMassSpawns[spawnIndex].numberOfEnemies;
						}
						if (bossCount > 0)
						{
							bossesInSpawns += enemyMassSpawns[spawnIndex].numberOfEnemies;
						}
					}
				}
			}
			// Items are counted only when items must be found and no count is given; a pickup
			// counts only if its type is Item.
			if (itemsNeeded == 0 && needToFindAllItems)
			{
				pickups = FindObjectsOfType(typeof(Pickup)) as Pickup[];
				if (pickups.Length > 0)
				{
					for (int pickupIndex = 0; pickupIndex < pickups.Length; pickupIndex++)
					{
						if (pickups[pickupIndex].pickupType == PickupType.Item)
						{
							itemsInPickups++;
						}
					}
				}
			}
			negativeScore.currNegativeScoreNeeded = negativeScore.negativeScoreNeeded;
			GameStatus.currentLevelName = levelNameToShow;
			// A nonzero inspector value wins; otherwise the counted value is used if it is
			// positive. For example, enemiesOnLevel 0 with 12 counted gives 12, while
			// enemiesOnLevel 4 gives 4 whatever was counted.
			GameStatus.enemiesOnLevel = ((enemiesOnLevel != 0 || enemiesInSpawns <= 0) ? enemiesOnLevel : enemiesInSpawns);
			GameStatus.bossesOnLevel = ((bossesOnLevel != 0 || bossesInSpawns <= 0) ? bossesOnLevel : bossesInSpawns);
			GameStatus.itemsOnLevel = ((itemsNeeded != 0 || itemsInPickups <= 0) ? itemsNeeded : itemsInPickups);
			// The chosen totals are copied back into the inspector fields so both hold the same
			// numbers.
			enemiesOnLevel = GameStatus.enemiesOnLevel;
			bossesOnLevel = GameStatus.bossesOnLevel;
			itemsNeeded = GameStatus.itemsOnLevel;
			maxFriends = maxFriendsOnLevel;
			maxEnemies = maxEnemiesOnLevel;
			// The level-wide static counters are reset because static fields keep their values
			// across level loads.
			friendAliveCount = 0;
			enemyAliveCount = 0;
			questsCompleted = false;
		}
	}

	public virtual void Start()
	{
		if (gameStatus != null)
		{
			// Volume comes from GameStatus when present, otherwise from the saved "listenerVolume"
			// preference, if one exists.
			AudioListener.volume = GameStatus.listenerVolume;
			gameStatus.ResetScore(player);
		}
		else if (PlayerPrefs.HasKey("listenerVolume"))
		{
			AudioListener.volume = PlayerPrefs.GetFloat("listenerVolume");
		}
		if (intro.introOnLevelStart)
		{
			StartCoroutine_Auto(PlayIntro());
		}
		fight = false;
		// Detection state is polled every 0.5 seconds, starting 0.2 seconds after Start.
		InvokeRepeating("Fight", 0.2f, 0.5f);
	}

	public virtual void Update()
	{
		// During any sequence the goal checks are skipped. Return or Action skips at once; a touch
		// skips only after introEndTime, so a touch in the first 2 seconds does nothing.
		if (introIsPlaying || intro.isIntroLevel || busy)
		{
			if (Input.GetKeyDown("return") || Input.GetButtonDown("Action") || (Input.touchCount > 0 && !(Time.time <= introEndTime)))
			{
				introDuration = 0f;
			}
			return;
		}
		if (!unlocked)
		{
			bool killGoalMet;
			if (needToKillAllEnemies)
			{
				// The kill goal needs both the enemy total and the boss total reached.
				killGoalMet = (GameStatus.enemiesKilled >= GameStatus.enemiesOnLevel);
				if (killGoalMet)
				{
					killGoalMet = (GameStatus.bossesKilled >= GameStatus.bossesOnLevel);
				}
			}
			else
			{
				killGoalMet = !needToKillAllEnemies;
			}
			// Each disabled goal counts as met. The exit unlocks once, because unlocked stops this
			// check from running again.
			if (killGoalMet && (!needToFindAllItems || GameStatus.itemsFound >= GameStatus.itemsOnLevel) && (!needToOpenAllDoors || (player.firstKeyUsed && player.secondKeyUsed && player.thirdKeyUsed)) && (!needToCompleteQuests || questsCompleted) && (!needToDestroyObjects || CheckObjects()))
			{
				StartCoroutine_Auto(UnlockLevelExit());
				unlocked = true;
			}
		}
		// A gate opens when its own condition is met, but only while the exit is still locked;
		// gateUsed stops it from opening twice.
		GateType gateType = gate.gateType;
		if (gateType == GateType.AllEnemiesKilled)
		{
			if (gate.gateObject != null && !gate.gateUsed && !unlocked && GameStatus.enemiesKilled >= GameStatus.enemiesOnLevel && GameStatus.bossesKilled >= GameStatus.bossesOnLevel)
			{
				StartCoroutine_Auto(OpenGate());
			}
		}
		else if (gateType == GateType.AllItemsFound)
		{
			if (gate.gateObject != null && !gate.gateUsed && !unlocked && GameStatus.itemsFound >= GameStatus.itemsOnLevel)
			{
				StartCoroutine_Auto(OpenGate());
			}
		}
		else if (gateType == GateType.AllDoorsOpened)
		{
			if (gate.gateObject != null && !gate.gateUsed && !unlocked && player.firstKeyUsed && player.secondKeyUsed && player.thirdKeyUsed)
			{
				StartCoroutine_Auto(OpenGate());
			}
		}
		else if (gateType == GateType.AllObjectsDestroyed)
		{
			if (gate.gateObject != null && !gate.gateUsed && !unlocked && CheckObjects())
			{
				StartCoroutine_Auto(OpenGate());
			}
		}
	}

	public virtual void OnGUI()
	{
		// OnGUI does nothing until an intro ends with no GameStatus present.
		if (!isLoading)
		{
			return;
		}
		if (intro.introGuiSkin != null)
		{
			GUI.skin = intro.introGuiSkin;
		}
		GUI.color = intro.introGuiColor;
		float streamProgressForLevel = Application.GetStreamProgressForLevel(intro.introNextLevel);
		if (intro.progressBar != null)
		{
			intro.progressBarGUI.enabled = true;
			Rect pixelInset = intro.progressBarGUI.pixelInset;
			// The bar's right edge follows download progress. For example, with xMin 100, width
			// 400 and progress 0.25, xMax becomes 200.
			pixelInset.xMax = intro.originalPixelRect.xMin + streamProgressForLevel * intro.originalPixelRect.width;
			intro.progressBarGUI.pixelInset = pixelInset;
		}
		int percent = Mathf.RoundToInt(streamProgressForLevel * 100f);
		// The label is laid out at originalRes and scaled by guiMult, so its rect divides the
		// screen size by guiMult.
		GUI.matrix = Matrix4x4.TRS(new Vector3(0f, 0f, 0f), Quaternion.identity, Vector3.one * intro.guiMult);
		GUI.Label(new Rect(0f, Screen.height / intro.guiMult * 0.9f, Screen.width / intro.guiMult, Screen.height / intro.guiMult * 0.1f), "Downloaded " + percent + "%", intro.loadingTextGuiStyle);
		// The fade and load start only when the next level is fully streamed and loadable.
		// isLoading is then cleared so the load starts once.
		if (!(streamProgressForLevel >= 1f) || !Application.CanStreamedLevelBeLoaded(intro.introNextLevel))
		{
			return;
		}
		if (intro.progressBar != null)
		{
			intro.progressBarGUI.enabled = false;
		}
		if (intro.introFadeTexture != null)
		{
			LevelLoadFade.FadeAndLoadLevel(intro.introNextLevel, intro.introFadeTexture, intro.introFadeTime);
		}
		else
		{
			LevelLoadFade.FadeAndLoadLevel(intro.introNextLevel, intro.introFadeColor, intro.introFadeTime);
		}
		isLoading = false;
	}

	public virtual IEnumerator PlayIntro()
	{
		// Yielding a value waits one frame before the intro type is checked.
		yield return Time.timeSinceLevelLoad > 0f;
		IntroType introType = intro.introType;
		if (introType == IntroType.IntroMovie)
		{
			PlayIntroMovie();
		}
		else if (introType == IntroType.IntroCamera)
		{
			StartCoroutine_Auto(PlayIntroCamera());
		}
	}

	public virtual void PlayIntroMovie()
	{
		if (player != null && intro.hidePlayer)
		{
			player.HidePlayer(true);
		}
		introIsPlaying = true;
		// The movie can be cancelled by input. introIsPlaying is set only around this call.
		Handheld.PlayFullScreenMovie(intro.iPhoneMoviePath, intro.introFadeColor, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
		introIsPlaying = false;
		// An intro level moves on to the next level: through GameStatus when present, otherwise by
		// setting isLoading so OnGUI streams intro.introNextLevel.
		if (intro.isIntroLevel)
		{
			if (gameStatus != null)
			{
				gameStatus.GetScore(player);
				GameStatus.LoadLevelWithProgress(GameStatus.nextLevel, GameStatus.nextTexture);
			}
			else
			{
				isLoading = true;
			}
		}
		else if (player != null && intro.hidePlayer)
		{
			player.HidePlayer(false);
		}
	}

	public virtual IEnumerator PlayIntroCamera()
	{
		ChangeCamera(intro.introCamera);
		if (player != null)
		{
			pauseMenu.HideGUI(true);
			if (intro.hidePlayer)
			{
				player.HidePlayer(true);
			}
		}
		// A positive introTime is used as given; otherwise the length of the camera's animation
		// clip is used, if it has one. For example, introTime 0 with a 6-second clip plays for 6
		// seconds.
		introDuration = ((intro.introTime > 0 || intro.introCamera.animation == null || intro.introCamera.animation.clip == null) ? intro.introTime : intro.introCamera.animation.clip.length);
		introEndTime = Time.time + 2f;
		introIsPlaying = true;
		while (introDuration > 0f)
		{
			introDuration -= Time.deltaTime;
			yield return null;
		}
		introIsPlaying = false;
		if (!intro.isIntroLevel)
		{
			if (player != null)
			{
				pauseMenu.HideGUI(false);
				if (intro.hidePlayer)
				{
					player.HidePlayer(false);
				}
			}
			// The gameplay camera comes back only if no other sequence has switched cameras in the
			// meantime.
			if (currCamera == intro.introCamera)
			{
				ChangeCamera(mainCamera);
			}
		}
		else if (gameStatus != null)
		{
			gameStatus.GetScore(player);
			GameStatus.LoadLevelWithProgress(GameStatus.nextLevel, GameStatus.nextTexture);
		}
		else
		{
			isLoading = true;
		}
	}

	public virtual IEnumerator OpenGate()
	{
		// gateUsed is set first so that Update cannot start this coroutine again on the next
		// frame.
		gate.gateUsed = true;
		if (gate.gateObject.GetComponentInChildren<AudioSource>() != null)
		{
			gate.gateObject.GetComponentInChildren<AudioSource>().Stop();
		}
		if (gate.gateSound != null)
		{
			PlayAudioClip(gate.gateSound, 1f, 1f, 1f, gate.gateObject.transform.position);
		}
		// Without a playable animation the gate is simply deactivated.
		if (gate.gateAnim != null && gate.gateAnim.clip != null)
		{
			gate.gateAnim.Play();
		}
		else
		{
			gate.gateObject.gameObject.SetActive(false);
		}
		player.InfoText(gate.gateText);
		if (gate.gateCamera != null)
		{
			ChangeCamera(gate.gateCamera);
			pauseMenu.HideGUI(true);
			// The gate time is chosen by the same rule as the intro time; busy pauses Update's
			// checks until the countdown ends.
			introDuration = ((gate.gateTime > 0 || gate.gateCamera.animation == null || gate.gateCamera.animation.clip == null) ? gate.gateTime : gate.gateCamera.animation.clip.length);
			introEndTime = Time.time + 2f;
			busy = true;
			while (introDuration > 0f)
			{
				introDuration -= Time.deltaTime;
				yield return null;
			}
			busy = false;
			// If the player died during the sequence, the HUD and camera are left as they are.
			if (!player.isDead)
			{
				pauseMenu.HideGUI(false);
				ChangeCamera(mainCamera);
			}
		}
	}

	public virtual void LevelScore(int score, bool showScoreInfo)
	{
		if (score > 0)
		{
			GameStatus.levelScore += score;
			if (showScoreInfo && player != null)
			{
				player.InfoText("Money + " + score);
			}
			// The exit unlocks only on the call that crosses scoreNeeded. For example, with
			// scoreNeeded 100, going from 90 to 110 unlocks it, and a later call from 110 to 130
			// does not.
			if (scoreNeeded > 0 && GameStatus.levelScore >= scoreNeeded && GameStatus.levelScore - score < scoreNeeded)
			{
				StartCoroutine_Auto(UnlockLevelExit());
				unlocked = true;
			}
		}
		else
		{
			// A score of zero changes nothing.
			if (!(score < 0))
			{
				return;
			}
			GameStatus.negativeScore += score;
			// Only a negative limit ends the game. For example, with limit -50, a total of -40
			// plus a score of -15 gives -55, which reaches the limit and triggers GameOver.
			if (negativeScore.negativeScoreNeeded < 0 && GameStatus.negativeScore <= negativeScore.negativeScoreNeeded)
			{
				if (player != null)
				{
					player.InfoText(negativeScore.gameOverText);
				}
				StartCoroutine_Auto(pauseMenu.GameOver());
			}
			else if (showScoreInfo && player != null)
			{
				player.InfoText(negativeScore.scoreInfoText);
			}
		}
	}

	public virtual IEnumerator UnlockLevelExit()
	{
		if (exitGateway != null)
		{
			// Any sound already playing on the gateway is stopped before the unlock sound.
			if (exitGateway.GetComponentInChildren<AudioSource>() != null)
			{
				exitGateway.GetComponentInChildren<AudioSource>().Stop();
			}
			if (unlockedGateSound != null)
			{
				PlayAudioClip(unlockedGateSound, 1f, 1f, 1f, exitGateway.transform.position);
			}
			if (exitGatewayAnim != null && exitGatewayAnim.clip != null)
			{
				exitGatewayAnim.Play();
			}
			else
			{
				exitGateway.gameObject.SetActive(false);
			}
		}
		if (levelGoal != null)
		{
			levelGoal.gameObject.SetActive(true);
		}
		player.InfoText(unlockedGateText);
		if (unlockedGateCamera != null)
		{
			ChangeCamera(unlockedGateCamera);
			pauseMenu.HideGUI(true);
			// The unlock camera time is chosen like the intro time. Yielding false waits one
			// frame, the same as null.
			introDuration = ((unlockedGateTime > 0 || unlockedGateCamera.animation == null || unlockedGateCamera.animation.clip == null) ? unlockedGateTime : unlockedGateCamera.animation.clip.length);
			introEndTime = Time.time + 2f;
			busy = true;
			while (introDuration > 0f)
			{
				introDuration -= Time.deltaTime;
				yield return false;
			}
			busy = false;
			if (!player.isDead)
			{
				pauseMenu.HideGUI(false);
				ChangeCamera(mainCamera);
			}
		}
		// Waits one more frame. Without a level goal the level completes right away; with one, the
		// goal is only activated here.
		yield return !player.isDead;
		if (!useLevelGoal)
		{
			StartCoroutine_Auto(LevelCompleted());
		}
	}

	public virtual IEnumerator LevelCompleted()
	{
		// Needs a GameStatus, because the score is read from it and the score level is loaded from
		// it.
		gameStatus.GetScore(player);
		if (levelGoal != null && useLevelGoal)
		{
			if (levelCompleteSound != null)
			{
				PlayAudioClip(levelCompleteSound, 1f, 1f, 1f, levelGoal.transform.position);
			}
			if (levelGoalAnim != null && levelGoalAnim.clip != null)
			{
				levelGoalAnim.Play();
			}
		}
		player.InfoText(levelCompleteText);
		if (levelCompleteCamera != null)
		{
			pauseMenu.HideGUI(true);
			if (hidePlayer)
			{
				player.HidePlayer(true);
			}
			else if (GameStatus.gameType == GameType.ThirdPerson)
			{
				player.BroadcastMessage("HideHead", false);
			}
			ChangeCamera(levelCompleteCamera);
			introDuration = ((levelCompleteTime > 0 || levelCompleteCamera.animation == null || levelCompleteCamera.animation.clip == null) ? levelCompleteTime : levelCompleteCamera.animation.clip.length);
			introEndTime = Time.time + 2f;
			// busy is left set, so Update keeps skipping goal checks until the score level loads.
			busy = true;
			while (introDuration > 0f)
			{
				introDuration -= Time.deltaTime;
				yield return null;
			}
		}
		else
		{
			yield return new WaitForSeconds(levelCompleteTime);
		}
		pauseMenu.gameOver = true;
		GameStatus.LoadLevelWithProgress(gameStatus.scoreLevel, gameStatus.mainMenu.fadeTexture);
	}

	public virtual void ChangeCamera(Transform newCamera)
	{
		// The old camera is deactivated only when the camera actually changes; calling this with
		// the current camera just refreshes its setup.
		if (currCamera != null && newCamera != currCamera)
		{
			currCamera.gameObject.SetActive(false);
		}
		newCamera.gameObject.SetActive(true);
		if (gameStatus != null && pauseMenu != null)
		{
			Camera[] cameras = newCamera.GetComponentsInChildren<Camera>(true);
			for (int cameraIndex = 0; cameraIndex < cameras.Length; cameraIndex++)
			{
				Camera childCamera = cameras[cameraIndex];
				if (childCamera.CompareTag("MainCamera"))
				{
					// In headset mode, when not paused and with exactly two cameras, the
					// MainCamera-tagged camera renders the right half and the other renders the
					// left half. In any other case the main camera fills the screen and the other
					// is inactive.
					childCamera.rect = ((!(GameStatus.headsetMode && !pauseMenu.IsGamePaused() && cameras.Length == 2)) ? new Rect(0f, 0f, 1f, 1f) : new Rect(0.5f, 0f, 0.5f, 1f));
				}
				else
				{
					childCamera.rect = new Rect(0f, 0f, 0.5f, 1f);
					childCamera.gameObject.SetActive(GameStatus.headsetMode && !pauseMenu.IsGamePaused());
				}
				if (!pauseMenu.isMainMenu)
				{
					// The pause effect named by GameStatus.pauseEffect is enabled only while
					// paused with effects turned on, and is never touched in the main menu.
					pauseEffect = childCamera.GetComponent(GameStatus.pauseEffect) as MonoBehaviour;
					if (pauseEffect != null)
					{
						pauseEffect.enabled = GameStatus.enableEffects && pauseMenu.IsGamePaused();
					}
				}
			}
		}
		// Underwater effects and the camera animation are updated only on a real switch, so a
		// refresh does not restart the animation.
		if (newCamera != currCamera)
		{
			if (underwaterScript != null)
			{
				underwaterScript.SwitchCamera(newCamera);
			}
			if (newCamera.animation != null && newCamera.animation.clip != null)
			{
				newCamera.animation.Play();
			}
			currCamera = newCamera;
		}
	}

	public virtual bool CheckObjects()
	{
		// Destroyed Unity objects compare equal to null, so this returns true once every listed
		// object is gone. An empty array also returns true.
		for (int objectIndex = 0; objectIndex < objectsToDestroy.Length; objectIndex++)
		{
			if (objectsToDestroy[objectIndex] != null)
			{
				return false;
			}
		}
		return true;
	}

	public virtual void Fight()
	{
		counter = 0;
		// Counts the player when detected, then each object tagged Friend whose root has a
		// detected FriendlyAI or AnimalAI.
		if (playerSpeech != null && playerSpeech.wasDetected)
		{
			counter++;
		}
		GameObject[] friends = GameObject.FindGameObjectsWithTag("Friend");
		for (int friendIndex = 0; friendIndex < friends.Length; friendIndex++)
		{
			FriendlyAI friendlyAI = friends[friendIndex].transform.root.GetComponent<FriendlyAI>();
			AnimalAI animalAI = friends[friendIndex].transform.root.GetComponent<AnimalAI>();
			if ((friendlyAI != null && friendlyAI.wasDetected) || (animalAI != null && animalAI.wasDetected))
			{
				counter++;
			}
		}
		fight = counter > 0;
	}

	public virtual void CalculateGUIMult()
	{
		// Scale of the current screen width against intro.originalRes.x, used for both the
		// progress bar and the loading label.
		intro.guiMult = Screen.width / intro.originalRes.x;
	}

	public static AudioSource PlayAudioClip(AudioClip clip, float audioMinDistance, float pitchMin, float pitchMax, Vector3 position)
	{
		// Creates a temporary positioned source and destroys it after the clip's length. Pitch is
		// random within the given range, so passing 1 and 1 keeps normal pitch.
		GameObject audioObject = new GameObject("One shot audio");
		audioObject.transform.position = position;
		AudioSource audioSource = audioObject.AddComponent<AudioSource>();
		audioSource.clip = clip;
		audioSource.volume = 1f;
		audioSource.minDistance = audioMinDistance;
		audioSource.pitch = UnityEngine.Random.Range(pitchMin, pitchMax);
		audioSource.Play();
		Destroy(audioObject, clip.length);
		return audioSource;
	}
}
