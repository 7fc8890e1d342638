/*
 * Keeps the state of the whole game across scenes: the GUI scale, the levels and their quests, the
 * player's settings, the per-level counters and their totals, and the saved progress. It loads
 * levels with a fade (LoadLevelWithProgress) or additively, sums a finished level into the totals
 * (GetScore), resets the counters for a new level or game, activates and completes quests, and saves
 * the point where the current game can be resumed (SetCurrKeys).
 * Only one GameStatus lives: the first one is kept through every load, and one that arrives later with a
 * scene (the main menu again) goes away in its Awake. Awake computes the GUI scale and loads the settings
 * and the saved progress, so the scene's other scripts must wake after it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class GameStatus : MonoBehaviour
{
	// GUI
	public static float guiMult = 1.0f;						//scale of all GUI; 1 is no scaling
	public static bool isTablet = false;
	public static bool isLoading = false;					//a level load is under way
	public static bool fade = false;						//a fade is under way
	public static bool isAdShown = false;					//loading waits while an ad is shown

	// Scene flow
	public static int currLevelIndex = 0;
	public static int currQuestIndex = -1;					//-1 is no quest
	public static string currLevelTask = string.Empty;
	public static string currentLevelName = string.Empty;
	public static string addLevel = string.Empty;			//additive section now loaded
	public static Texture2D currTexture;					//fade texture of the level now loaded
	public static string nextLevel = string.Empty;
	public static Texture2D nextTexture;
	public static GameType gameType;

	// Per-level counters
	public static int enemiesKilled, bossesKilled, itemsFound;
	public static int enemiesOnLevel, bossesOnLevel, itemsOnLevel;
	public static int playerDeaths;
	public static float levelTime;
	public static int levelScore;
	public static int negativeScore;
	public static int questScore;

	// Totals
	public static int totalScore;
	public static int totalEnemies, totalEnemiesKilled, totalBossesKilled;
	public static int totalItems, totalItemsFound;
	public static int totalPlayerDeaths;
	public static float totalGameTime;

	// Settings
	public static float listenerVolume = 1.0f;
	public static float musicVolume = 1.0f;
	public static bool enableLights = true;
	public static bool enableEffects = true;
	public static bool enableWaterEffects = true;
	public static string pauseEffect = "PauseMenuEffect";	//camera effect enabled while paused
	public static bool showRadar = true;
	public static bool realMode = false;
	public static float mouseSensitivityX = 15.0f;
	public static float mouseSensitivityY = 7.5f;
	public static bool gyroSupported = false;
	public static bool headsetMode = false;
	public static bool useGyro = false;
	public static bool fullVR = false;
	public static bool fingerRotation = false;
	public static float gyroSensitivity = 2.0f;
	public static float gyroSmoothing = 0.5f;
	public static bool fullscreenMode = false;
	public static Resolution savedRes;
	public static int projectors = 0;						//blood projectors now in the scene
	public static bool projectorsAllowed = true;
	public static bool scrollSelectsWeapons = false;
	public static bool autoselectWeapon = false;

	public MainMenu mainMenu = new MainMenu();
	public Levels[] levels = new Levels[0];
	public IngameMenu ingameMenu = new IngameMenu();
	public ShopGuiStyles shopGuiStyles = new ShopGuiStyles();
	public AutoAim autoAim = new AutoAim();
	public bool arcadeMode = false;							//level by level game instead of a quest campaign
	public bool resumeGame = false;							//the campaign can be saved and resumed
	public bool showRadarMenu = true;
	public bool autoselectWeapons = false;
	public string mainMenuLevel = "MainMenu";
	public string scoreLevel = "Score";
	public string gameOverLevel = "GameOver";				//shown after the last level's score
	public int maxProjectors = 20;							//blood pools at once

	[System.NonSerialized] public bool endless = false;
	[System.NonSerialized] public bool resume = false;
	[System.NonSerialized] public int resumeLevelIndex = 0;
	[System.NonSerialized] public int resumeQuestIndex = -1;
	[System.NonSerialized] public int resumeQuestNumber = 0;
	[System.NonSerialized] public int completedQuestsCounter = 0;
	[System.NonSerialized] public int newGameCounter = 0;
	[System.NonSerialized] public int previousRecord = 0;
	[System.NonSerialized] public List<string> pickups = new List<string>();
	[System.NonSerialized] public List<string> saveStates = new List<string>();
	[System.NonSerialized] public List<string> counterStates = new List<string>();

	private static GameStatus instance;						//the one kept across loads
	private bool levelRunning;								//levelTime counts from ResetScore to GetScore

	public virtual void Awake()
	{
		if (instance != null && instance != this)
		{
			DestroyImmediate(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		// A screen of 6.5 inches or more, or of unknown size (desktop, web player), gets the tablet layout.
		isTablet = Screen.dpi <= 0 || Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi >= 6.5f;
		mainMenu.guiSkin = isTablet ? mainMenu.tabletSkin : mainMenu.phoneSkin;
		CalculateGUIMult();
		gyroSupported = SystemInfo.supportsGyroscope;
		pauseEffect = mainMenu.pauseFilterEffect;

		if (mainMenu.progressBarPrefab != null)
		{
			mainMenu.progressBar = (GameObject)Instantiate(mainMenu.progressBarPrefab, new Vector3(0.5f, 0.1f, 2000), Quaternion.identity);
			DontDestroyOnLoad(mainMenu.progressBar);
			mainMenu.progressBarGUI = mainMenu.progressBar.GetComponent<GUITexture>();
			Rect pixelInset = mainMenu.progressBarGUI.pixelInset;
			pixelInset.x *= guiMult;
			pixelInset.y *= guiMult;
			pixelInset.width *= guiMult;
			pixelInset.height *= guiMult;
			mainMenu.progressBarGUI.pixelInset = pixelInset;
			mainMenu.originalPixelRect = pixelInset;
			mainMenu.progressBarGUI.enabled = false;
		}

		LoadSettings();
		LoadProgress();
	}

	public virtual void Update()
	{
		if (levelRunning) levelTime += Time.deltaTime;
		projectorsAllowed = projectors < maxProjectors;
	}

	// Sent after every level load: a level of the game starts at the quest the player chose.
	public virtual void OnLevelWasLoaded(int index)
	{
		isLoading = false;
		for (int i = 0; i < levels.Length; i++)
			if (levels[i].level == Application.loadedLevelName)
			{
				currLevelIndex = i;
				StartLevel();
			}
	}

	public virtual void OnGUI()
	{
		if (mainMenu.percents >= 0)
		{
			if (mainMenu.guiSkin != null) GUI.skin = mainMenu.guiSkin;
			GUI.color = mainMenu.guiColor;
			GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, Vector3.one * guiMult);
			GUI.Label(new Rect(0, Screen.height / guiMult * 0.9f, Screen.width / guiMult, Screen.height / guiMult * 0.1f), "Downloaded " + mainMenu.percents + "%", mainMenu.loadingTextGuiStyle);
		}
	}

	public static void LoadLevelWithProgress(string level, Texture2D texture)
	{
		currTexture = texture;
		isLoading = true;
		instance.StartCoroutine(instance.StreamAndLoad(level, texture));
	}

	// Waits until a streamed (web player) level is downloaded, showing the percentage, then fades into it.
	private IEnumerator StreamAndLoad(string level, Texture2D texture)
	{
		while (!Application.CanStreamedLevelBeLoaded(level))
		{
			float progress = Application.GetStreamProgressForLevel(level);
			mainMenu.percents = Mathf.RoundToInt(progress * 100);
			if (mainMenu.progressBarGUI != null)
			{
				mainMenu.progressBarGUI.enabled = true;
				Rect progressRect = mainMenu.progressBarGUI.pixelInset;
				progressRect.xMax = mainMenu.originalPixelRect.xMin + progress * mainMenu.originalPixelRect.width;
				mainMenu.progressBarGUI.pixelInset = progressRect;
			}
			yield return null;
		}
		mainMenu.percents = -1;
		if (mainMenu.progressBarGUI != null) mainMenu.progressBarGUI.enabled = false;

		if (texture != null) LevelLoadFade.FadeAndLoadLevel(level, texture, mainMenu.fadeTime);
		else LevelLoadFade.FadeAndLoadLevel(level, mainMenu.fadeColor, mainMenu.fadeTime);
	}

	public virtual IEnumerator LoadLevelAdditive(string sceneName)
	{
		// A level load asked for in this frame comes first; the section is added to that level.
		while (Application.isLoadingLevel) yield return null;
		if (Application.HasProLicense()) yield return Application.LoadLevelAdditiveAsync(sceneName);
		else
		{
			Application.LoadLevelAdditive(sceneName);
			yield return null;
		}
	}

	public virtual void CalculateGUIMult()
	{
		guiMult = Screen.width / mainMenu.originalRes.x;
	}

	public virtual void SetWaterEffects()
	{
		enableWaterEffects = enableEffects;
	}

	// The settings PauseMenuGUI.SaveSettings writes, under its keys.
	private void LoadSettings()
	{
		listenerVolume = PlayerPrefs.GetFloat("listenerVolume", listenerVolume);
		musicVolume = PlayerPrefs.GetFloat("musicVolume", musicVolume);
		enableLights = PlayerPrefs.GetInt("enableLights", enableLights ? 1 : 0) == 1;
		enableEffects = PlayerPrefs.GetInt("enableEffects", enableEffects ? 1 : 0) == 1;
		showRadar = PlayerPrefs.GetInt("radar", showRadar ? 1 : 0) == 1;
		realMode = PlayerPrefs.GetInt("realMode", realMode ? 1 : 0) == 1;
		autoAim.autoAiming = PlayerPrefs.GetInt("autoAiming", autoAim.autoAiming ? 1 : 0) == 1;
		autoAim.isSelectable = PlayerPrefs.GetInt("isSelectable", autoAim.isSelectable ? 1 : 0) == 1;
		autoAim.relativeToPlayer = PlayerPrefs.GetInt("relativeToPlayer", autoAim.relativeToPlayer ? 1 : 0) == 1;
		mouseSensitivityX = PlayerPrefs.GetFloat("mouseSensitivityX", mouseSensitivityX);
		mouseSensitivityY = PlayerPrefs.GetFloat("mouseSensitivityY", mouseSensitivityY);
		headsetMode = PlayerPrefs.GetInt("headsetMode", headsetMode ? 1 : 0) == 1;
		useGyro = PlayerPrefs.GetInt("useGyro", useGyro ? 1 : 0) == 1;
		fullVR = PlayerPrefs.GetInt("fullVR", fullVR ? 1 : 0) == 1;
		fingerRotation = PlayerPrefs.GetInt("fingerRotation", fingerRotation ? 1 : 0) == 1;
		gyroSensitivity = PlayerPrefs.GetFloat("gyroSensitivity", gyroSensitivity);
		gyroSmoothing = PlayerPrefs.GetFloat("gyroSmoothing", gyroSmoothing);
		SetWaterEffects();
		AudioListener.volume = listenerVolume;
	}

	// The saved progress: the record, the finished levels, each quest's state (under the quest's name) and
	// its place in the order of completion, and the point where the current game stopped.
	private void LoadProgress()
	{
		previousRecord = PlayerPrefs.GetInt("rec");
		newGameCounter = PlayerPrefs.GetInt("newGameCounter");
		resumeLevelIndex = PlayerPrefs.GetInt("resumeLevelIndex");
		resumeQuestIndex = PlayerPrefs.GetInt("resumeQuestIndex", -1);
		resumeQuestNumber = PlayerPrefs.GetInt("resumeQuestNumber");
		foreach (Levels l in levels)
		{
			l.levelDone = PlayerPrefs.GetInt(l.level + "Done", l.levelDone ? 1 : 0) == 1;
			foreach (Quests q in l.quests)
			{
				q.questState = (QuestState)PlayerPrefs.GetInt(q.level);
				q.number = PlayerPrefs.GetInt(q.level + "Number");
			}
		}
	}

	// The level starts at the chosen save point: at its beginning (a new game bumps newGameCounter, so
	// object states saved before are ignored), after a finished quest, or where the game was left (resume).
	// Quests finished before that point count as done, the others start over.
	private void StartLevel()
	{
		Quests[] quests = levels[currLevelIndex].quests;
		if (currLevelIndex == 0 && currQuestIndex == -1)
		{
			newGameCounter++;
			PlayerPrefs.SetInt("newGameCounter", newGameCounter);
		}
		completedQuestsCounter = currQuestIndex == -1 ? 0 : resume ? resumeQuestNumber : quests[currQuestIndex].number;
		for (int i = 0; i < quests.Length; i++)
			quests[i].questState = i == currQuestIndex ? (QuestState)PlayerPrefs.GetInt(quests[i].level) :
									quests[i].number > 0 && quests[i].number <= completedQuestsCounter ? QuestState.Done : QuestState.NotActivated;
		if (completedQuestsCounter > 0) LevelStatus.questsCompleted = MandatoryQuestsDone(quests);
		if (currQuestIndex == -1 && levels[currLevelIndex].runFirstQuestOnStart) StartCoroutine(QuestActivated(0, null));
	}

	public virtual void ResetScore(Player p)
	{
		enemiesKilled = 0;
		bossesKilled = 0;
		itemsFound = 0;
		playerDeaths = 0;
		levelTime = 0;
		levelScore = 0;
		negativeScore = 0;
		projectors = 0;
		currLevelTask = string.Empty;
		// Objects of the scene left behind were queued as they went; they were not used.
		pickups.Clear();
		saveStates.Clear();
		counterStates.Clear();
		levelRunning = true;
	}

	public virtual void GetScore(Player p)
	{
		levelRunning = false;
		totalScore += levelScore;
		totalEnemies += enemiesOnLevel;
		totalEnemiesKilled += enemiesKilled;
		totalBossesKilled += bossesKilled;
		totalItems += itemsOnLevel;
		totalItemsFound += itemsFound;
		totalPlayerDeaths += playerDeaths;
		totalGameTime += levelTime;

		levels[currLevelIndex].levelDone = true;
		PlayerPrefs.SetInt(levels[currLevelIndex].level + "Done", 1);
		SaveStates();

		if (currLevelIndex + 1 < levels.Length)
		{
			nextLevel = levels[currLevelIndex + 1].level;
			nextTexture = levels[currLevelIndex + 1].loadFadeTexture;
		}
		else
		{
			nextLevel = gameOverLevel;
			nextTexture = mainMenu.fadeTexture;
		}
		// The next level starts at its beginning; an unfinished quest's reward is dropped.
		questScore = 0;
		currQuestIndex = -1;
		resume = false;
	}

	public virtual void ResetGame()
	{
		ResetScore(null);
		levelRunning = false;
		totalScore = 0;
		totalEnemies = 0;
		totalEnemiesKilled = 0;
		totalBossesKilled = 0;
		totalItems = 0;
		totalItemsFound = 0;
		totalPlayerDeaths = 0;
		totalGameTime = 0;
		questScore = 0;
		currQuestIndex = -1;
		completedQuestsCounter = 0;
		endless = false;
		resume = false;
		addLevel = string.Empty;
		LoadProgress();
	}

	// The quest in hand, from its activation until it is done.
	public virtual bool IsAnyQuestActive()
	{
		if (currQuestIndex == -1) return false;
		QuestState state = levels[currLevelIndex].quests[currQuestIndex].questState;
		return state == QuestState.Activated || state == QuestState.Completed;
	}

	// Saves the point where this game can be resumed (not in endless mode, b false), and the objects used.
	public virtual void SetCurrKeys(bool b)
	{
		if (b)
		{
			resumeLevelIndex = currLevelIndex;
			resumeQuestIndex = currQuestIndex;
			resumeQuestNumber = completedQuestsCounter;
			PlayerPrefs.SetInt("resumeLevelIndex", resumeLevelIndex);
			PlayerPrefs.SetInt("resumeQuestIndex", resumeQuestIndex);
			PlayerPrefs.SetInt("resumeQuestNumber", resumeQuestNumber);
			PlayerPrefs.SetString("resumeAddLevel", addLevel);
			if (currQuestIndex != -1) PlayerPrefs.SetInt(levels[currLevelIndex].quests[currQuestIndex].level, (int)levels[currLevelIndex].quests[currQuestIndex].questState);
		}
		SaveStates();
	}

	// Marks the objects used since the last save with the save point (the quests done, or in arcade mode the
	// level), and with the game they belong to.
	private void SaveStates()
	{
		foreach (string key in saveStates) PlayerPrefs.SetInt(key, !arcadeMode ? completedQuestsCounter : currLevelIndex);
		foreach (string key in counterStates) PlayerPrefs.SetInt(key, newGameCounter);
		saveStates.Clear();
		counterStates.Clear();
	}

	// Started by a quest trigger: the quest becomes the current one, obj (the quest's objects) is switched
	// on, and its task is shown after showTaskDelay.
	public virtual IEnumerator QuestActivated(int questIndex, GameObject obj)
	{
		Quests quest = levels[currLevelIndex].quests[questIndex];
		currQuestIndex = questIndex;
		quest.questState = QuestState.Activated;
		PlayerPrefs.SetInt(quest.level, (int)quest.questState);
		if (obj != null) obj.SetActive(true);
		if (LevelStatus.buttonController != null) yield return StartCoroutine(LevelStatus.buttonController.SetNewTask(quest.questTask, true, quest.showTaskDelay));
	}

	// The current quest is done: it takes the next number in the order of completion, pays its reward,
	// removes its object, saves the point (with the section loaded), and hands over to the next quest or
	// back to the level's task.
	public virtual void QuestCompleted()
	{
		Quests[] quests = levels[currLevelIndex].quests;
		Quests quest = quests[currQuestIndex];
		completedQuestsCounter++;
		quest.questState = QuestState.Done;
		quest.number = completedQuestsCounter;
		PlayerPrefs.SetInt(quest.level, (int)quest.questState);
		PlayerPrefs.SetInt(quest.level + "Number", quest.number);
		PlayerPrefs.SetString(currLevelIndex + "-" + currQuestIndex + "AddLevel", addLevel);
		SaveStates();

		if (questScore > 0) (FindObjectOfType(typeof(LevelStatus)) as LevelStatus).LevelScore(questScore, true);
		questScore = 0;
		if (LevelStatus.questToDestroy != null) Destroy(LevelStatus.questToDestroy);
		LevelStatus.questsCompleted = MandatoryQuestsDone(quests);

		if (quest.activateNext && currQuestIndex + 1 < quests.Length) StartCoroutine(QuestActivated(currQuestIndex + 1, null));
		else if (LevelStatus.buttonController != null) StartCoroutine(LevelStatus.buttonController.SetNewTask(levels[currLevelIndex].levelTask, true, 0));
	}

	private bool MandatoryQuestsDone(Quests[] quests)
	{
		foreach (Quests q in quests) if (q.isMandatory && q.questState != QuestState.Done) return false;
		return true;
	}

	// Plays the jingle of this object's AudioSource while the background music holds.
	public virtual IEnumerator QuestCompletedMusic()
	{
		BackgroundMusic music = FindObjectOfType(typeof(BackgroundMusic)) as BackgroundMusic;
		if (music != null) music.pause = true;
		audio.volume = musicVolume;
		audio.Play();
		yield return new WaitForSeconds(audio.clip.length);
		if (music != null) music.pause = false;
	}
}
