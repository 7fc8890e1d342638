/*
 * Test helpers and tests for GameStatus state. Game.Status builds a GameStatus with generated
 * levels and quests and resets the statics that carry over between scenes; Game.Menu adds the
 * sleeping pause menu once a level is up. Each test sets PlayerPrefs keys or quest states, calls
 * GameStatus methods or loads a level, steps frames, then checks statics, quest states and saved
 * keys. Quest names double as their PlayerPrefs keys, so a value written under "Quest1a" before
 * Load decides the first quest's starting state. Host.Reset with the same PrefsFile checks what a
 * later run reads back.
 */
using System.IO;
using UnityEngine;
using Xunit;

// A game as a designer sets it up: GameStatus on its own object, made first in the scene, with levels
// "Level01".. and quests "Quest1a", "Quest1b".. (their PlayerPrefs keys).
static class Game
{
	/// <summary>
	/// Builds levelCount levels, each with questCount mandatory quests; level i is named
	/// "Level0"+(i+1) and quest j gets the letter 'a'+j, so Status(1, 2) yields Level01 with quests
	/// Quest1a and Quest1b.
	/// </summary>
	public static GameStatus Status(int levelCount, int questCount)
	{
		GameStatus gs = new GameObject("GameStatus").AddComponent<GameStatus>();
		gs.levels = new Levels[levelCount];
		for (int i = 0; i < levelCount; i++)
		{
			gs.levels[i] = new Levels { level = "Level0" + (i + 1), levelTask = "Reach the exit", quests = new Quests[questCount] };
			for (int j = 0; j < questCount; j++)
				gs.levels[i].quests[j] = new Quests { level = "Quest" + (i + 1) + (char)('a' + j), questTask = "Task " + j, isMandatory = true, showTaskDelay = 0.5f };
		}
		// These static indices outlive any one GameStatus; resetting them starts each test at
		// level 0 with no quest running (-1) and no additional level.
		GameStatus.currLevelIndex = 0;
		GameStatus.currQuestIndex = -1;
		GameStatus.addLevel = "";
		return gs;
	}

	// After the level's LevelStatus woke: the pause menu that shows names, left asleep.
	public static void Menu()
	{
		GameObject menu = new GameObject("Menu");
		menu.SetActive(false);
		LevelStatus.pauseMenu = menu.AddComponent<PauseMenuGUI>();
	}
}

public class GameStatusTests : SceneTest
{
	[Fact]
	public void Game_level_and_quest_configuration()
	{
		// Saved states: Quest1a at 3 with number 1 and Quest1b at 1, which the asserts below read
		// back as Done with number 1 and as Activated.
		PlayerPrefs.SetInt("Quest1a", 3);
		PlayerPrefs.SetInt("Quest1aNumber", 1);
		PlayerPrefs.SetInt("Quest1b", 1);
		// Width 2048 sets guiMult to 2 and marks a tablet, so the tablet skin is chosen and the
		// bar's inset (-100,0,200,10) doubles to (-200,0,400,20).
		Screen.width = 2048;
		GUISkin tablet = new GUISkin(), phone = new GUISkin();
		GameObject bar = Host.Prefab("Bar");
		bar.AddComponent<GUITexture>().pixelInset = new Rect(-100, 0, 200, 10);
		GameStatus gs = null;
		Load(() =>
		{
			gs = Game.Status(1, 2);
			gs.mainMenu.tabletSkin = tablet;
			gs.mainMenu.phoneSkin = phone;
			gs.mainMenu.progressBarPrefab = bar;
			gs.mainMenu.pauseFilterEffect = "GrayscaleEffect";
		});
		Assert.Equal(2f, GameStatus.guiMult);
		Assert.True(GameStatus.isTablet);
		Assert.Same(tablet, gs.mainMenu.guiSkin);
		Assert.Equal("GrayscaleEffect", GameStatus.pauseEffect);
		Assert.Equal(new Rect(-200, 0, 400, 20), gs.mainMenu.originalPixelRect);
		Assert.False(gs.mainMenu.progressBarGUI.enabled);
		Assert.Equal(QuestState.Done, gs.levels[0].quests[0].questState);
		Assert.Equal(1, gs.levels[0].quests[0].number);
		Assert.Equal(QuestState.Activated, gs.levels[0].quests[1].questState);

		Host.Scene("Level01", () => { });
		Host.Load("Level01");
		Assert.True(gs.mainMenu.progressBarGUI != null);

		Host.Reset();
		// A 960-pixel screen at 326 dpi is not treated as a tablet.
		Screen.dpi = 326;
		Screen.width = 960;
		Load(() => gs = Game.Status(1, 1));
		Assert.False(GameStatus.isTablet);
		NoExceptions();
	}

	[Fact]
	public void Only_the_first_GameStatus_stays()
	{
		GameStatus first = null;
		Load(() => first = Game.Status(2, 0));
		// MainMenu makes a second GameStatus; only the first survives, while the scene's other
		// objects still load.
		Host.Scene("MainMenu", () => { Game.Status(2, 0); new GameObject("Title"); });
		Host.Load("MainMenu");
		Host.Frames(1);
		Assert.Single(Object.FindObjectsOfType(typeof(GameStatus)));
		Assert.Same(first, Object.FindObjectOfType(typeof(GameStatus)));
		Assert.NotNull(GameObject.Find("Title"));
		NoExceptions();
	}

	[Fact]
	public void Settings_saved_by_the_options_page_load_in_the_next_run()
	{
		// Prefs are written to a temp file; Host.Reset with the same file then stands for a fresh
		// run reading them back at startup.
		string file = Path.GetTempFileName();
		Host.PrefsFile = file;
		PlayerPrefs.SetFloat("listenerVolume", 0.4f);
		PlayerPrefs.SetFloat("musicVolume", 0.3f);
		PlayerPrefs.SetInt("enableEffects", 0);
		PlayerPrefs.SetInt("radar", 0);
		PlayerPrefs.SetInt("relativeToPlayer", 1);
		PlayerPrefs.SetFloat("mouseSensitivityX", 22f);
		PlayerPrefs.SetInt("useGyro", 1);
		PlayerPrefs.SetFloat("gyroSmoothing", 0.8f);
		Host.Reset();
		Host.PrefsFile = file;
		GameStatus gs = null;
		Load(() => gs = Game.Status(1, 0));
		Assert.Equal(0.4f, GameStatus.listenerVolume);
		Assert.Equal(0.4f, AudioListener.volume);
		Assert.Equal(0.3f, GameStatus.musicVolume);
		// An enableEffects of 0 also switches off water effects.
		Assert.False(GameStatus.enableEffects);
		Assert.False(GameStatus.enableWaterEffects);
		Assert.False(GameStatus.showRadar);
		Assert.True(gs.autoAim.relativeToPlayer);
		Assert.Equal(22f, GameStatus.mouseSensitivityX);
		Assert.True(GameStatus.useGyro);
		Assert.Equal(0.8f, GameStatus.gyroSmoothing);
		File.Delete(file);
		NoExceptions();
	}

	[Fact]
	public void Quest_goals_and_completion()
	{
		GameStatus gs = null;
		QuestStatus quest = null;
		GameObject toDestroy = null;
		Load(() =>
		{
			gs = Game.Status(1, 2);
			toDestroy = new GameObject("Wreck");
			new GameObject("Level", typeof(LevelStatus));
			quest = new GameObject("Quest", typeof(QuestStatus)).GetComponent<QuestStatus>();
			// The quest needs two kills and rewards 150 points; its reward and display name take
			// effect within five frames of it running.
			quest.needToKillAllEnemies = true;
			quest.questEnemies = 2;
			quest.questCompletionReward = 150;
			quest.questToDestroy = toDestroy;
			quest.questNameToShow = "The Docks";
		});
		Game.Menu();
		GameStatus.currQuestIndex = 0;
		gs.levels[0].quests[0].questState = QuestState.Activated;
		Host.Frames(5);
		Assert.Equal(150, GameStatus.questScore);
		Assert.Equal("The Docks", GameStatus.currentLevelName);
		Assert.True(gs.IsAnyQuestActive());
		// After two kills and 30 frames the quest is Done, numbered 1, counted and scored, its
		// Wreck destroyed (a destroyed Unity object compares false), and no quest is left active.
		GameStatus.enemiesKilled += 2;
		Host.Frames(30);
		Assert.Equal(QuestState.Done, gs.levels[0].quests[0].questState);
		Assert.Equal(1, gs.levels[0].quests[0].number);
		Assert.Equal(1, gs.completedQuestsCounter);
		Assert.Equal(150, GameStatus.levelScore);
		Assert.False(toDestroy);
		Assert.False(gs.IsAnyQuestActive());
		Assert.False(LevelStatus.questsCompleted);

		// Quest 1 has no QuestStatus, so completing it adds no score; being the second of two
		// quests it sets questsCompleted and takes number 2.
		StartCoroutineOn(gs, gs.QuestActivated(1, null));
		gs.QuestCompleted();
		Assert.Equal(2, gs.levels[0].quests[1].number);
		Assert.True(LevelStatus.questsCompleted);
		Assert.Equal(150, GameStatus.levelScore);
		NoExceptions();
	}

	[Fact]
	public void A_quest_goal_waits_for_its_point_and_the_next_quest_follows()
	{
		GameStatus gs = null;
		QuestStatus quest = null;
		GameObject goal = null;
		Load(() =>
		{
			gs = Game.Status(1, 2);
			goal = new GameObject("Goal");
			gs.levels[0].quests[0].activateNext = true;
			new GameObject("Level", typeof(LevelStatus));
			quest = new GameObject("Quest", typeof(QuestStatus)).GetComponent<QuestStatus>();
			quest.needToFindAllItems = true;
			quest.itemsNeeded = 1;
			// The goal is hidden until the item count is met; then it is shown and the quest waits
			// as Completed, still active and uncounted, until QuestCompleted is called.
			quest.useQuestGoal = true;
			quest.questGoal = goal;
		});
		Game.Menu();
		GameStatus.currQuestIndex = 0;
		gs.levels[0].quests[0].questState = QuestState.Activated;
		Host.Frames(2);
		Assert.False(goal.activeSelf);
		GameStatus.itemsFound = 1;
		Host.Frames(30);
		Assert.True(goal.activeSelf);
		Assert.Equal(QuestState.Completed, gs.levels[0].quests[0].questState);
		Assert.True(gs.IsAnyQuestActive());
		Assert.Equal(0, gs.completedQuestsCounter);

		// Because quest 0 has activateNext, completing it moves on and activates quest 1.
		gs.QuestCompleted();
		Assert.Equal(1, GameStatus.currQuestIndex);
		Assert.Equal(QuestState.Activated, gs.levels[0].quests[1].questState);
		NoExceptions();
	}

	[Fact]
	public void Quest_driven_level_objects()
	{
		GameStatus gs = null;
		GameObject crate = null, gate = null, patrol = null, questObj = null;
		Load(() =>
		{
			gs = Game.Status(1, 2);
			crate = new GameObject("Crate");
			gate = new GameObject("Gate");
			patrol = new GameObject("Patrol");
			questObj = new GameObject("Quest 1");
			crate.SetActive(false);
			questObj.SetActive(false);
			QuestsAndLevelObjects objects = new GameObject("Objects").AddComponent<QuestsAndLevelObjects>();
			// Entry 1 of questObjects belongs to the quest the trigger activates (foundItemNumber
			// 1), so only its crate and gate change.
			objects.questObjects = new QuestObjects[] { new QuestObjects(), new QuestObjects { objectsToActivate = new GameObject[] { crate }, objectsToDeactivate = new GameObject[] { gate } } };
			objects.endlessToActivate = new GameObject[0];
			objects.endlessToDeactivate = new GameObject[] { patrol };
			Trigger trigger = new GameObject("Start quest").AddComponent<Trigger>();
			// The trigger fires 0.1 s after start: 3 frames are 0.06 s, too early, while 13 frames
			// are 0.26 s, so quest 1 is activated, saved as 1 under Quest1b and its objects
			// switched; endless mode also switches off the patrol.
			trigger.triggerType = TriggerType.FromStart;
			trigger.fromStartDelay = 0.1f;
			trigger.actionType = ActionType.ActivateQuest;
			trigger.foundItemNumber = 1;
			trigger.actionObject = questObj;
		});
		LevelStatus.gameStatus = gs;
		gs.endless = true;
		Host.Frames(3);
		Assert.False(crate.activeSelf);
		Host.Frames(10);
		Assert.Equal(1, GameStatus.currQuestIndex);
		Assert.Equal(QuestState.Activated, gs.levels[0].quests[1].questState);
		Assert.Equal(1, PlayerPrefs.GetInt("Quest1b"));
		Assert.True(questObj.activeSelf);
		Assert.True(crate.activeSelf);
		Assert.False(gate.activeSelf);
		Assert.False(patrol.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void Saved_object_state()
	{
		GameStatus gs = null;
		GameObject ammo = null;
		Host.Scene("Level01", () =>
		{
			new GameObject("Level", typeof(LevelStatus));
			ammo = new GameObject("Ammo", typeof(SaveLoadState));
			new GameObject("Medkit", typeof(SaveLoadState));
		});
		Load(() => gs = Game.Status(2, 1));
		// Loading Level01 for a new game counts one new game and lists Ammo as a pickup.
		GameStatus.LoadLevelWithProgress("Level01", null);
		Host.Frames(60);
		Assert.Equal(1, gs.newGameCounter);
		Assert.Contains("Ammo", gs.pickups);
		// Destroying Ammo queues "0Ammo" in saveStates; completing a quest writes that entry and
		// its counter key to PlayerPrefs and empties the queue.
		Object.Destroy(ammo);
		Host.Frames(1);
		Assert.Equal(new[] { "0Ammo" }, gs.saveStates.ToArray());
		StartCoroutineOn(gs, gs.QuestActivated(0, null));
		gs.QuestCompleted();
		Assert.Equal(1, PlayerPrefs.GetInt("0Ammo"));
		Assert.Equal(1, PlayerPrefs.GetInt("counter0Ammo"));
		Assert.Empty(gs.saveStates);

		// Reloading the level at quest 0 counts the finished quest and, two frames later, removes
		// Ammo again while Medkit stays.
		GameStatus.currQuestIndex = 0;
		GameStatus.LoadLevelWithProgress("Level01", null);
		Host.Frames(60);
		Assert.Equal(1, gs.completedQuestsCounter);
		Host.Frames(2);
		Assert.Null(GameObject.Find("Ammo"));
		Assert.NotNull(GameObject.Find("Medkit"));

		// ResetGame starts a new game: the counter reaches 2 and Ammo is back.
		gs.ResetGame();
		GameStatus.LoadLevelWithProgress("Level01", null);
		Host.Frames(62);
		Assert.Equal(2, gs.newGameCounter);
		Assert.NotNull(GameObject.Find("Ammo"));
		NoExceptions();
	}

	[Fact]
	public void An_object_switched_off_before_its_state_was_read_saves_nothing()
	{
		GameStatus gs = null;
		Host.Scene("Level01", () =>
		{
			new GameObject("Level", typeof(LevelStatus));
			GameObject cache = new GameObject("Cache", typeof(SaveLoadState));
			QuestsAndLevelObjects objects = new GameObject("Objects").AddComponent<QuestsAndLevelObjects>();
			// Quest 0's entry switches the Cache off as the level starts, before its state is
			// read, so completing the quest leaves no "counter" key.
			objects.questObjects = new QuestObjects[] { new QuestObjects { objectsToActivate = new GameObject[0], objectsToDeactivate = new GameObject[] { cache } } };
		});
		Load(() => gs = Game.Status(1, 1));
		PlayerPrefs.SetInt("Quest1a", 1);
		GameStatus.currQuestIndex = 0;
		GameStatus.LoadLevelWithProgress("Level01", null);
		Host.Frames(60);
		gs.QuestCompleted();
		Assert.Equal(QuestState.Done, gs.levels[0].quests[0].questState);
		Assert.False(PlayerPrefs.HasKey("counter"));
		NoExceptions();
	}

	[Fact]
	public void Progress_keys_read_back_by_the_Load_Game_page()
	{
		string file = Path.GetTempFileName();
		Host.PrefsFile = file;
		GameStatus gs = null;
		Load(() => gs = Game.Status(2, 2));
		// At level index 1 with additional level "Tunnels", quest 1 is completed, quest 0
		// activated and the current keys saved under both a level-prefixed key and the resume key.
		GameStatus.currLevelIndex = 1;
		GameStatus.addLevel = "Tunnels";
		StartCoroutineOn(gs, gs.QuestActivated(1, null));
		gs.QuestCompleted();
		StartCoroutineOn(gs, gs.QuestActivated(0, null));
		gs.SetCurrKeys(true);
		Assert.Equal("Tunnels", PlayerPrefs.GetString("1-1AddLevel"));
		Assert.Equal("Tunnels", PlayerPrefs.GetString("resumeAddLevel"));

		// A new run on the same prefs file reads quest 1 as Done (stored 3, number 1) and quest 0
		// as Activated, with resume pointing at level 1, quest 0, number 1.
		Host.Reset();
		Host.PrefsFile = file;
		Load(() => gs = Game.Status(2, 2));
		Quests[] quests = gs.levels[1].quests;
		Assert.Equal(QuestState.Done, quests[1].questState);
		Assert.Equal(3, PlayerPrefs.GetInt(quests[1].level));
		Assert.Equal(1, quests[1].number);
		Assert.Equal(QuestState.Activated, quests[0].questState);
		Assert.Equal(1, gs.resumeLevelIndex);
		Assert.Equal(0, gs.resumeQuestIndex);
		Assert.Equal(1, gs.resumeQuestNumber);
		File.Delete(file);
		NoExceptions();
	}

	[Fact]
	public void A_level_starts_at_the_chosen_save_point()
	{
		GameStatus gs = null;
		Host.Scene("Level01", () => { });
		Load(() => gs = Game.Status(1, 3));
		Quests[] quests = gs.levels[0].quests;
		// All three quests are saved as 3 with numbers 1 to 3, except the third, which is then
		// saved as 2.
		for (int i = 0; i < 3; i++) { PlayerPrefs.SetInt(quests[i].level, 3); quests[i].number = i + 1; }
		PlayerPrefs.SetInt(quests[2].level, 2);

		// Starting at quest 0 counts only that finished quest; the later ones stay NotActivated
		// and the level is not complete.
		GameStatus.currQuestIndex = 0;
		GameStatus.LoadLevelWithProgress("Level01", null);
		Host.Frames(60);
		Assert.Equal(1, gs.completedQuestsCounter);
		Assert.Equal(new[] { QuestState.Done, QuestState.NotActivated, QuestState.NotActivated }, System.Array.ConvertAll(quests, q => q.questState));
		Assert.False(LevelStatus.questsCompleted);

		// Resuming at number 2 with index 2 counts two finished quests, marks the first two Done
		// and leaves the third, saved as 2, Completed and still active.
		gs.resume = true;
		gs.resumeQuestNumber = 2;
		GameStatus.currQuestIndex = 2;
		GameStatus.LoadLevelWithProgress("Level01", null);
		Host.Frames(60);
		Assert.Equal(2, gs.completedQuestsCounter);
		Assert.Equal(new[] { QuestState.Done, QuestState.Done, QuestState.Completed }, System.Array.ConvertAll(quests, q => q.questState));
		Assert.True(gs.IsAnyQuestActive());

		// After ResetGame, runFirstQuestOnStart activates quest 0 on load and nothing else.
		gs.ResetGame();
		gs.levels[0].runFirstQuestOnStart = true;
		GameStatus.LoadLevelWithProgress("Level01", null);
		Host.Frames(60);
		Assert.Equal(0, GameStatus.currQuestIndex);
		Assert.Equal(QuestState.Activated, quests[0].questState);
		Assert.Equal(QuestState.NotActivated, quests[1].questState);
		NoExceptions();
	}

	[Fact]
	public void Score_counters_reset_per_level_and_add_up_into_totals()
	{
		GameStatus gs = null;
		Load(() => gs = Game.Status(2, 0));
		gs.ResetGame();
		// ResetScore zeroes kills and deaths but keeps the level's enemy count of 5.
		GameStatus.enemiesOnLevel = 5;
		GameStatus.enemiesKilled = 7;
		GameStatus.playerDeaths = 2;
		gs.ResetScore(null);
		Assert.Equal(0, GameStatus.enemiesKilled);
		Assert.Equal(0, GameStatus.playerDeaths);
		Assert.Equal(5, GameStatus.enemiesOnLevel);
		// 50 frames are one second, so GetScore records 1 s of level and total time and totals of
		// 4 of 5 kills and 300 points; Level01 is marked done in memory and under "Level01Done",
		// and Level02 is next.
		Host.Frames(50);
		GameStatus.enemiesKilled = 4;
		GameStatus.levelScore = 300;
		gs.GetScore(null);
		Host.Frames(50);
		Assert.Equal(1f, GameStatus.levelTime, 3);
		Assert.Equal(1f, GameStatus.totalGameTime, 3);
		Assert.Equal(4, GameStatus.totalEnemiesKilled);
		Assert.Equal(5, GameStatus.totalEnemies);
		Assert.Equal(300, GameStatus.totalScore);
		Assert.True(gs.levels[0].levelDone);
		Assert.Equal(1, PlayerPrefs.GetInt("Level01Done"));
		Assert.Equal("Level02", GameStatus.nextLevel);

		// On the last level GetScore sets nextLevel to gameOverLevel; levelScore is still 300, so
		// the total becomes 600.
		GameStatus.currLevelIndex = 1;
		gs.GetScore(null);
		Assert.Equal(gs.gameOverLevel, GameStatus.nextLevel);
		Assert.Equal(600, GameStatus.totalScore);

		// ResetGame clears totals, the quest index and endless mode, and reads the record 600 from
		// "rec".
		gs.endless = true;
		GameStatus.currQuestIndex = 1;
		PlayerPrefs.SetInt("rec", 600);
		gs.ResetGame();
		Assert.Equal(0, GameStatus.totalScore);
		Assert.Equal(-1, GameStatus.currQuestIndex);
		Assert.False(gs.endless);
		Assert.Equal(600, gs.previousRecord);
		NoExceptions();
	}

	[Fact]
	public void Blood_pools_are_allowed_up_to_the_maximum()
	{
		GameStatus gs = null;
		Load(() => gs = Game.Status(1, 0));
		// Two projectors against a maximum of two block new ones; ResetScore clears the count and
		// allows them again.
		gs.maxProjectors = 2;
		GameStatus.projectors = 2;
		Host.Frames(1);
		Assert.False(GameStatus.projectorsAllowed);
		gs.ResetScore(null);
		Host.Frames(1);
		Assert.True(GameStatus.projectorsAllowed);
		NoExceptions();
	}

	// What Trigger does: the quest coroutine runs on the caller.
	static void StartCoroutineOn(MonoBehaviour mb, System.Collections.IEnumerator routine) { mb.StartCoroutine(routine); }
}
