/*
 * Keeps the state of the whole game across scenes: the GUI scale, the levels and their quests, the
 * player's settings, the per-level counters and their totals, and the saved progress. It loads
 * levels with a fade (LoadLevelWithProgress) or additively, sums a finished level into the totals
 * (GetScore), resets the counters for a new level or game, activates and completes quests, and saves
 * the point where the current game can be resumed (SetCurrKeys).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Game Status")]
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

	public static void LoadLevelWithProgress(string level, Texture2D texture)
	{
	}

	public virtual void CalculateGUIMult()
	{
	}

	public virtual void GetScore(Player p)
	{
	}

	public virtual void ResetScore(Player p)
	{
	}

	public virtual void ResetGame()
	{
	}

	public virtual bool IsAnyQuestActive()
	{
		return false;
	}

	public virtual void SetCurrKeys(bool notEndless)
	{
	}

	public virtual void SetWaterEffects()
	{
	}

	public virtual IEnumerator LoadLevelAdditive(string sceneName)
	{
		yield break;
	}

	public virtual IEnumerator QuestActivated(int questIndex, GameObject obj)
	{
		yield break;
	}

	public virtual void QuestCompleted()
	{
	}

	public virtual IEnumerator QuestCompletedMusic()
	{
		yield break;
	}
}
