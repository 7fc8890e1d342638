/*
 * Runs the main menu and the in-level pause menu through their screens and checks what they draw
 * and what they change. The constructor resets the many static GameStatus and LevelStatus
 * settings, since they outlive each test. Start registers the scenes, then loads one: the main
 * menu gets a GameStatus and a main-menu PauseMenuGUI, and each level gets a LevelScene with an
 * optional player and setup hook. The arcade, withPlayer and inLevel fields must be set before
 * Start, because scene setup reads them. Drawn, Click and Press query and drive the host's GUI,
 * and the last two advance two frames so the menu reacts before assertions.
 */
using System;
using UnityEngine;
using Xunit;

// The camera image effect that LevelStatus.ChangeCamera turns on while paused (mainMenu.pauseFilterEffect).
public class PauseBlur : MonoBehaviour { }

// What a dialog's Ok button messages (GoSleep's "Sleep").
public class DialogReceiver : MonoBehaviour
{
	/// <summary>
	/// Counts how many times Sleep was messaged, so a test can check that the dialog's Ok button
	/// called it exactly once.
	/// </summary>
	public int calls;
	public void Sleep() { calls++; }
}

public class MenuTests : SceneTest
{
	/// <summary>
	/// Looked up on each access, because a level or menu load can replace the GameStatus object.
	/// </summary>
	GameStatus status { get { return (GameStatus)UnityEngine.Object.FindObjectOfType(typeof(GameStatus)); } }
	PauseMenuGUI menu;
	LevelStatus level;
	Player player;
	bool arcade;
	Func<Player> withPlayer;
	Action inLevel;

	public MenuTests()
	{
		// A nonzero dpi keeps the phone layout; a dpi of 0 leads to the tablet layout in the
		// tablet test.
		Screen.dpi = 400f;
		SystemInfo.supportsGyroscope = Input.gyro.enabled = false;
		Application.absoluteURL = string.Empty;
		GameStatus.isLoading = GameStatus.fade = GameStatus.isTablet = false;
		GameStatus.fullscreenMode = GameStatus.headsetMode = GameStatus.gyroSupported = false;
		GameStatus.enableEffects = GameStatus.enableLights = GameStatus.showRadar = true;
		GameStatus.useGyro = GameStatus.fullVR = false;
		GameStatus.listenerVolume = GameStatus.musicVolume = 1f;
		GameStatus.mouseSensitivityX = 15f;
		GameStatus.guiMult = 1f;
		GameStatus.currQuestIndex = -1;
		GameStatus.currLevelTask = string.Empty;
		GameStatus.gameType = GameType.FirstPerson;
		LevelStatus.introIsPlaying = false;
		LevelStatus.introDuration = 0f;
		FPSCamera.downSight = false;
	}

	void Status()
	{
		GameStatus status = new GameObject("Game Status", typeof(GameStatus)).GetComponent<GameStatus>();
		status.arcadeMode = arcade;
		// Two levels with three quests across them; the descriptions are derived from the names so
		// tests can look for them.
		status.levels = new Levels[] { Level("Level01", "Quest01", "Quest02"), Level("Level02", "Quest03") };
		GUISkin skin = new GUISkin();
		skin.customStyles = new GUIStyle[] { new GUIStyle { name = "quit", fixedWidth = 40f, fixedHeight = 40f } };
		status.mainMenu.phoneSkin = status.mainMenu.tabletSkin = skin;
		status.mainMenu.backGuiStyle = "window";
		status.mainMenu.pauseFilterEffect = "PauseBlur";
		status.mainMenu.credits = new string[] { "Made by us", "Thanks" };
		status.mainMenu.creditsButtonText = "Our page";
		status.mainMenu.creditsUrl = "http://example.org/";
		status.mainMenu.creditIcons = new Texture[0];
	}

	static Levels Level(string name, params string[] quests)
	{
		Levels level = new Levels { level = name, levelDescription = name + " description", quests = new Quests[quests.Length] };
		for (int i = 0; i < quests.Length; i++) level.quests[i] = new Quests { level = quests[i], questDescription = quests[i] + " description" };
		return level;
	}

	void Menu(bool isMainMenu)
	{
		menu = new GameObject("Menu").AddComponent<PauseMenuGUI>();
		menu.isMainMenu = isMainMenu;
	}

	void LevelScene()
	{
		Status();
		level = new GameObject("Level Status").AddComponent<LevelStatus>();
		// The shown name is derived from the scene name, so the banner tests can look for "Level01
		// name".
		level.levelNameToShow = Application.loadedLevelName + " name";
		level.needToFindAllItems = true;
		level.itemsNeeded = 1;
		// With a player the level also gets button input; without one, a bare tagged camera
		// carries the pause blur.
		if (withPlayer != null)
		{
			player = withPlayer();
			new GameObject("Buttons", typeof(ButtonController));
		}
		else new GameObject("Main Camera", typeof(Camera), typeof(PauseBlur)).tag = "MainCamera";
		Menu(false);
		// Runs the test's extra setup after the menu exists, so it can reference menu and status.
		if (inLevel != null) inLevel();
	}

	static Player FpsPlayer()
	{
		GameObject go = new GameObject("Player", typeof(AudioSource), typeof(CharacterMotor), typeof(FPSAnimation), typeof(Player));
		go.tag = "Player";
		GameObject cam = new GameObject("FPS Camera", typeof(Camera), typeof(FPSCamera), typeof(PauseBlur));
		cam.tag = "MainCamera";
		cam.transform.parent = go.transform;
		new GameObject("Weapons", typeof(PlayerWeapons)).transform.parent = cam.transform;
		Player player = go.GetComponent<Player>();
		// Two weapon slots, so the quick menu can switch back to weapon 0.
		player.weapons = new Weapons[] { new Weapons(), new Weapons() };
		return player;
	}

	void Start(string first)
	{
		// Each load re-runs these builders, so returning to a scene gets fresh objects.
		Host.Scene("MainMenu", () => { Status(); Menu(true); });
		Host.Scene("Level01", LevelScene);
		Host.Scene("Level02", LevelScene);
		Host.Load(first);
		// Two frames let Start methods run and the first menu draw.
		Host.Frames(2);
	}

	/// <summary>
	/// Matches exact control text from the last drawn frame.
	/// </summary>
	static bool Drawn(string text) { return Host.Controls.Exists(c => c.text == text); }
	static void Click(string text) { Host.Click(text); Host.Frames(2); }
	static void Press(string name) { Host.Press(name); Host.Frames(2); }

	[Fact]
	public void Pause_resume()
	{
		GameObject hud = null;
		inLevel = () => { hud = new GameObject("HUD", typeof(GUIText), typeof(GUITexture), typeof(HideGuiWhenPaused)); hud.guiText.text = "Ammo 30"; };
		Start("Level01");
		MonoBehaviour effect = (MonoBehaviour)Camera.main.GetComponent("PauseBlur");
		Assert.True(Drawn("Ammo 30"));
		Press("escape");
		Assert.Equal(0f, Time.timeScale);
		Assert.False(Screen.lockCursor);
		// Pausing freezes time, unlocks the cursor, hides the HUD and turns on the camera's pause
		// effect.
		Assert.True(menu.hideGUI && effect.enabled);
		Assert.False(hud.guiText.enabled || hud.guiTexture.enabled);
		Assert.True(Drawn("Continue") && Drawn("Pause") && !Drawn("Ammo 30"));
		// Cancel resumes and reverses each of those changes.
		Press("Cancel");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Screen.lockCursor);
		Assert.True(hud.guiText.enabled && hud.guiTexture.enabled);
		Assert.False(menu.hideGUI || effect.enabled);
		Assert.True(Drawn("Ammo 30") && !Drawn("Continue"));
		NoExceptions();
	}

	[Fact]
	public void No_pause_while_loading_fading_intro_or_dialog()
	{
		Start("Level01");
		// Each flag alone is expected to block pausing; each is cleared again before the next is
		// tried.
		Action<bool>[] busy = { b => GameStatus.isLoading = b, b => GameStatus.fade = b, b => LevelStatus.introIsPlaying = b, b => menu.showShop = b, b => level.unlocked = b };
		foreach (Action<bool> set in busy)
		{
			set(true);
			Press("escape");
			Assert.Equal(1f, Time.timeScale);
			set(false);
		}
		menu.Dialog("Note", new string[] { "Read me" }, null, null);
		// Escape and Cancel in the same frame close the dialog without pausing.
		Host.Press("escape");
		Host.Press("Cancel");
		Host.Frames(1);
		Assert.False(menu.showDialog);
		Assert.Equal(1f, Time.timeScale);
		Press("escape");
		Assert.Equal(0f, Time.timeScale);
		NoExceptions();
	}

	[Fact]
	public void Focus_loss_or_cursor_unlock_pauses()
	{
		Start("Level01");
		// Losing focus pauses at once.
		Host.Broadcast("OnApplicationFocus", false);
		Assert.Equal(0f, Time.timeScale);
		Click("Continue");
		Assert.Equal(1f, Time.timeScale);
		// Unlocking the cursor also pauses, on the next frame.
		Screen.lockCursor = false;
		Host.Frames(1);
		Assert.Equal(0f, Time.timeScale);
		Host.Broadcast("OnApplicationPause", true);
		Assert.True(AudioListener.pause);
		GameStatus.fullscreenMode = true;
		GameStatus.savedRes = Screen.resolutions[0];
		Press("Cancel");
		// On resume in fullscreen mode the saved resolution, 800x600, is restored with fullscreen
		// on.
		Assert.True(Screen.fullScreen && Screen.width == 800 && Screen.height == 600);
		NoExceptions();
	}

	[Fact]
	public void Quitting_a_campaign_saves_the_resume_point()
	{
		Start("Level01");
		status.resumeGame = true;
		GameStatus.currQuestIndex = 1;
		Host.Broadcast("OnApplicationQuit", null);
		// Quitting during a campaign saves the current quest index for "Load current".
		Assert.Equal(1, PlayerPrefs.GetInt("resumeQuestIndex"));
		PlayerPrefs.DeleteKey("resumeQuestIndex");
		status.endless = true;
		Host.Broadcast("OnApplicationQuit", null);
		// In endless mode quitting saves no resume point.
		Assert.False(PlayerPrefs.HasKey("resumeQuestIndex"));
		NoExceptions();
	}

	[Fact]
	public void Enable_a_component_while_paused()
	{
		FramesPerSecond counter = null;
		inLevel = () =>
		{
			GameObject go = new GameObject("Counter", typeof(GUIText), typeof(FramesPerSecond), typeof(EnableWhenPaused));
			counter = go.GetComponent<FramesPerSecond>();
			go.GetComponent<EnableWhenPaused>().target = counter;
		};
		Start("Level01");
		// EnableWhenPaused keeps its target disabled except while the game is paused.
		Assert.False(counter.enabled);
		Press("escape");
		Assert.True(counter.enabled);
		Press("Cancel");
		Assert.False(counter.enabled);
	}

	[Fact]
	public void Main_menu_pause_main_page()
	{
		Start("MainMenu");
		Assert.True(Drawn("New Game") && Drawn("Options") && Drawn("Credits") && Drawn(status.mainMenu.gameTitle));
		// Without progress the menu hides Load Game and Endless War, and the in-level buttons are
		// absent.
		Assert.False(Drawn("Load Game") || Drawn("Endless War") || Drawn("Continue") || Drawn("Main Menu"));
		// The test expects the LaserSight button to start a new game, loading Level01 with no
		// quest selected.
		Press("LaserSight");
		Host.Frames(120);
		Assert.Equal("Level01", Application.loadedLevelName);
		Assert.Equal(-1, GameStatus.currQuestIndex);
		Press("escape");
		Assert.True(Drawn("Continue") && Drawn("Main Menu") && Drawn("Options"));
		Assert.False(Drawn("Credits") || Drawn("Restart Level") || Drawn("New Game"));
		Click("Main Menu");
		// Going back to the main menu restores normal time before loading.
		Assert.Equal(1f, Time.timeScale);
		Host.Frames(120);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.True(Drawn("New Game"));
		NoExceptions();
	}

	[Fact]
	public void Load_Game_and_Endless_War_only_with_progress()
	{
		Start("MainMenu");
		status.levels[0].quests[0].questState = QuestState.Activated;
		status.previousRecord = 1200;
		Host.Frames(1);
		// One activated quest and a previous record are enough to show both buttons.
		Assert.True(Drawn("Load Game") && Drawn("Endless War"));
		Press("Action");
		Assert.True(Drawn("Load Game") && Drawn("Back") && !Drawn("New Game"));
		Press("Cancel");
		// The Jump button starts Endless War, which begins at quest 0 and loads Level02.
		Press("Jump");
		Assert.True(status.endless && !status.resume);
		Assert.Equal(0, GameStatus.currQuestIndex);
		Host.Frames(120);
		Assert.Equal("Level02", Application.loadedLevelName);
		Host.Load("MainMenu");
		status.arcadeMode = true;
		Host.Frames(1);
		// In arcade mode quest progress does not count; a finished level does.
		Assert.False(Drawn("Load Game") || Drawn("Endless War"));
		status.levels[0].levelDone = true;
		Host.Frames(1);
		Assert.True(Drawn("Load Game"));
		NoExceptions();
	}

	[Fact]
	public void Tablet_and_browser_menus()
	{
		Screen.dpi = 0f;
		Start("MainMenu");
		Assert.True(Drawn("Main Menu") && Drawn("Quit"));
		// Only the tablet layout, chosen by a dpi of 0, offers Quit, which asks the host to quit.
		Click("Quit");
		Assert.True(Host.QuitRequested);
		Host.Load("Level01");
		Host.Frames(1);
		Press("escape");
		Assert.True(Drawn("Paused") && Drawn("Pause Menu") && Drawn("Credits"));
		GameStatus.isTablet = false;
		Application.platform = RuntimePlatform.WindowsWebPlayer;
		Host.Load("MainMenu");
		GameStatus.isTablet = false;
		Host.Frames(1);
		// On the web player Quit is not drawn, and no control with empty text is drawn.
		Assert.False(Drawn("Quit") || Drawn(""));
	}

	[Fact]
	public void Load_Game_page()
	{
		PlayerPrefs.SetInt("Quest01", 3);
		// Saved prefs for Quest01 alone make only its row loadable.
		PlayerPrefs.SetInt("Quest01Number", 1);
		Start("MainMenu");
		Click("Load Game");
		Assert.True(Drawn("Load Game") && Drawn("Quest01 description") && Drawn("Load"));
		Assert.False(Drawn("Quest02 description") || Drawn("Load current"));
		Click("Load");
		Assert.False(status.endless || status.resume);
		Assert.Equal(0, GameStatus.currQuestIndex);
		Host.Frames(120);
		Assert.Equal("Level01", Application.loadedLevelName);
		// Loading the saved quest restores its state as Done.
		Assert.Equal(QuestState.Done, status.levels[0].quests[0].questState);
		NoExceptions();
	}

	[Fact]
	public void Load_current_resumes_the_saved_quest()
	{
		PlayerPrefs.SetInt("Quest01", 3);
		PlayerPrefs.SetInt("Quest01Number", 1);
		PlayerPrefs.SetInt("resumeQuestIndex", 1);
		PlayerPrefs.SetInt("resumeQuestNumber", 2);
		Start("MainMenu");
		// With an empty description the row shows the quest name instead.
		status.levels[0].quests[1].questDescription = string.Empty;
		Click("Load Game");
		Assert.True(Drawn("Load current") && Drawn("Quest02"));
		Press("Action");
		Assert.True(status.resume);
		Assert.Equal(1, GameStatus.currQuestIndex);
		NoExceptions();
	}

	[Fact]
	public void Load_Game_arcade_rows()
	{
		arcade = true;
		// In arcade mode the rows are levels; finishing Level01 makes Level02 the loadable row.
		PlayerPrefs.SetInt("Level01Done", 1);
		Start("MainMenu");
		Click("Load Game");
		Assert.True(Drawn("Level02 description") && Drawn("Load"));
		Assert.False(Drawn("Level01 description") || Drawn("Load current"));
		Press("Cancel");
		Assert.True(Drawn("New Game"));
		NoExceptions();
	}

	[Fact]
	public void Options_pages()
	{
		// Lowers quality first so that Increase has room to raise it by one.
		QualitySettings.DecreaseLevel();
		int quality = QualitySettings.GetQualityLevel();
		Start("MainMenu");
		Click("Options");
		Host.Slide("Main volume", 0.5f);
		Host.Frames(2);
		Assert.Equal(0.5f, AudioListener.volume);
		Assert.True(Drawn("Main volume: 0.5") && Drawn("Options"));
		Click("Graphics");
		Click("800x600");
		Assert.Equal(800, Screen.width);
		// Picking a resolution also records it as the saved resolution.
		Assert.Equal(800, GameStatus.savedRes.width);
		Assert.True(Drawn("Window mode: 800x600"));
		Click("Switch to fullscreen mode");
		Assert.True(Screen.fullScreen && Drawn("Exit fullscreen mode"));
		Click("Enable lights and shadows");
		Click("Increase");
		// The lights toggle turns off lights, which started on.
		Assert.False(GameStatus.enableLights);
		Assert.Equal(quality + 1, QualitySettings.GetQualityLevel());
		Click("Game");
		Assert.True(Drawn("Selectable Mode") && Drawn("Hardcore Realistic Mode"));
		Click("Autoaiming");
		Click("Show Radar");
		// After the Autoaiming and Show Radar toggles, the mode choices are no longer drawn.
		Assert.False(Drawn("Selectable Mode") || Drawn("Hardcore Realistic Mode"));
		Host.Slide("Camera Sensitivity X", 20f);
		Host.Frames(2);
		Assert.Equal(20f, GameStatus.mouseSensitivityX);
		Click("System");
		// The memory line reads the host's reported 2048 MB; without gyroscope support a hint is
		// drawn.
		Assert.True(Drawn("System memory: 2048 MB") && Drawn("Try To Run The Game On Device With Gyroscope Support!"));
		Assert.False(Drawn("Not Enough Memory to Run The Game!"));
		NoExceptions();
	}

	[Fact]
	public void Gyroscope_options()
	{
		SystemInfo.supportsGyroscope = true;
		Start("MainMenu");
		Click("Options");
		Click("Game");
		Click("Use Gyroscope");
		Assert.True(Drawn("Virtual Reality Mode") && Drawn("Gyroscope Sensitivity: " + GameStatus.gyroSensitivity.ToString("f1")));
		Click("Virtual Reality Mode");
		Assert.True(Drawn("Allow View Change"));
		// Turning on headset mode hides the Use Gyroscope option.
		Click("VR Headset Mode");
		Assert.False(Drawn("Use Gyroscope"));
		NoExceptions();
	}

	[Fact]
	public void Save_settings()
	{
		Start("MainMenu");
		Click("Options");
		Host.Slide("Music volume", 0.3f);
		Host.Frames(1);
		Click("Game");
		Click("Autoaiming");
		Click("Save/Back");
		Assert.True(Drawn("New Game"));
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("musicVolume"));
		Assert.Equal(0, PlayerPrefs.GetInt("autoAiming"));
		Assert.Equal(1, PlayerPrefs.GetInt("radar"));
		// useGyro is not written when the device has no gyroscope.
		Assert.False(PlayerPrefs.HasKey("useGyro"));
		GameStatus.gyroSupported = GameStatus.headsetMode = true;
		Click("Options");
		Click("Save/Back");
		Assert.Equal(1, PlayerPrefs.GetInt("headsetMode"));
		// Saving with headset mode on also stops the screen from sleeping (-1 is Unity's
		// never-sleep value).
		Assert.Equal(-1, Screen.sleepTimeout);
		UnityEngine.Object.DestroyImmediate(status.gameObject);
		GameStatus.musicVolume = 1f;
		Host.Load("MainMenu");
		// A fresh GameStatus reads the saved prefs back, so the music volume returns to 0.3.
		Assert.Equal(0.3f, GameStatus.musicVolume);
		Assert.False(status.autoAim.autoAiming);
		NoExceptions();
	}

	[Fact]
	public void Saving_in_a_level_applies_effects_and_gyroscope()
	{
		SystemInfo.supportsGyroscope = true;
		GameStatus.enableEffects = false;
		GameStatus.gameType = GameType.ThirdPerson;
		withPlayer = () =>
		{
			Player tps = CameraTests.TpsPlayer();
			tps.GetComponent<TPSAnimation>().tpsMovement.fireJoystick = new GameObject("Fire", typeof(GUITexture), typeof(Joystick)).GetComponent<Joystick>();
			Camera.main.gameObject.AddComponent<PauseBlur>();
			Camera.main.GetComponent<TPSCamera>().rotateTransform = Camera.main.transform;
			return tps;
		};
		Start("Level01");
		Press("escape");
		MonoBehaviour effect = (MonoBehaviour)Camera.main.GetComponent("PauseBlur");
		Assert.False(effect.enabled);
		Click("Options");
		Click("Graphics");
		Click("Enable camera effects");
		Click("Game");
		Click("Autoaiming");
		Click("Use Gyroscope");
		Click("Save/Back");
		// Saving inside a level applies the settings at once: the pause effect turns on and water
		// effects follow camera effects.
		Assert.True(effect.enabled && GameStatus.enableWaterEffects);
		Assert.True(Input.gyro.enabled);
		// With the gyroscope in use, the fire joystick is set to take touches exclusively.
		Assert.True(player.tpsAnim.tpsMovement.fireJoystick.touchExclusive);
		NoExceptions();
	}

	[Fact]
	public void Credits_and_legal_label()
	{
		Start("MainMenu");
		Click("Credits");
		Assert.True(Drawn("Credits") && Drawn("Made by us") && Drawn("Thanks"));
		Click("Our page");
		Assert.Contains("Application.OpenURL http://example.org/", Host.Log);
		Assert.False(Drawn("gamesite.example"));
		Application.platform = RuntimePlatform.WindowsWebPlayer;
		Application.absoluteURL = "http://elsewhere.example/game";
		status.mainMenu.creditsUrl = string.Empty;
		Host.Frames(1);
		// On the web player with no credits link, a label derived from the page address is drawn
		// in place of the link button.
		Assert.True(Drawn("gamesite.example"));
		Assert.False(Drawn("Our page"));
		Application.absoluteURL = "http://gamesite.example/game";
		Click("Back");
		// Back leaves the credits page, and the label goes with it.
		Assert.False(Drawn("gamesite.example") || Drawn("Made by us"));
	}

	[Fact]
	public void Dialog_box_and_Current_Task()
	{
		withPlayer = FpsPlayer;
		Start("Level01");
		DialogReceiver bed = new GameObject("Bed").AddComponent<DialogReceiver>();
		// Ok sends "Sleep" to the given object; the dialog hides the HUD and unlocks the cursor.
		menu.Dialog("Go Sleep!", new string[] { "Sleep till morning?" }, "Sleep", bed.gameObject);
		Host.Frames(1);
		Assert.True(menu.hideGUI && !Screen.lockCursor);
		Assert.True(Drawn("Go Sleep!") && Drawn("Sleep till morning?") && Drawn("Ok") && Drawn("Cancel"));
		Click("Ok");
		Assert.Equal(1, bed.calls);
		Assert.True(Screen.lockCursor && !menu.hideGUI && !menu.showDialog);
		GameStatus.currLevelTask = "Find the key";
		Press("ShowTask");
		// The task dialog has no Cancel button and closes on Action.
		Assert.True(Drawn("Current Task") && Drawn("Find the key") && !Drawn("Cancel"));
		Press("Action");
		Assert.False(menu.showDialog || Drawn("Find the key"));
		GameStatus.currLevelTask = string.Empty;
		Press("ShowTask");
		// With no current task, ShowTask opens nothing.
		Assert.False(menu.showDialog);
		NoExceptions();
	}

	[Fact]
	public void Dialog_ignores_a_second_and_closes_when_the_HUD_returns()
	{
		withPlayer = FpsPlayer;
		Start("Level01");
		menu.Dialog("First", new string[] { "one" }, null, null);
		menu.Dialog("Second", new string[] { "two" }, null, null);
		Host.Frames(1);
		// A second dialog while one is open is ignored.
		Assert.True(Drawn("First") && !Drawn("Second"));
		menu.HideGUI(false);
		Host.Frames(1);
		// Showing the HUD again closes an open dialog.
		Assert.False(menu.showDialog || Drawn("First"));
		NoExceptions();
	}

	[Fact]
	public void In_game_quick_menu()
	{
		withPlayer = FpsPlayer;
		inLevel = () =>
		{
			GUIButton button = new GameObject("Menu Button", typeof(GUIButton)).GetComponent<GUIButton>();
			button.text = "Menu";
			button.target = menu.gameObject;
			// The icons are named so Click can find the quick-menu buttons by texture name.
			status.ingameMenu.outOfSight = new Texture2D(1, 1) { name = "sight" };
			status.ingameMenu.standing = new Texture2D(1, 1) { name = "standing" };
			status.ingameMenu.autoFireMode = new Texture2D(1, 1) { name = "auto" };
			status.ingameMenu.previousWeapon = new Texture2D(1, 1) { name = "previous" };
			status.ingameMenu.pauseMenu = new Texture2D(1, 1) { name = "pause" };
			UniversalGun gun = new GameObject("Gun").AddComponent<UniversalGun>();
			gun.transform.parent = player.GetComponentInChildren<PlayerWeapons>().transform;
			player.weapons[1].weapon = gun;
			player.weapons[0].hasWeapon = player.weapons[1].hasWeapon = true;
		};
		Start("Level01");
		Click("Menu");
		Assert.True(menu.ingameMenu && Drawn("Player controls:") && Drawn("Weapon controls:") && Drawn("Go to pause menu:"));
		Click("sight");
		Assert.True(FPSCamera.downSight);
		Click("standing");
		Assert.True(player.fpsAnim.crouch);
		Click("auto");
		// The auto-fire button switches the current gun to single shot.
		Assert.Equal(BurstMode.Single, player.weapons[1].weapon.burstMode);
		Click("previous");
		Assert.Equal(0, player.currentWeapon);
		Click("pause");
		// The pause icon closes the quick menu and pauses the game.
		Assert.False(menu.ingameMenu || Drawn("Player controls:"));
		Assert.Equal(0f, Time.timeScale);
		NoExceptions();
	}

	[Fact]
	public void Game_over_menu()
	{
		inLevel = () => level.negativeScore.negativeScoreNeeded = -10;
		Start("Level01");
		// -20 passes the -10 threshold; game over follows between 140 and 160 frames.
		level.LevelScore(-20, false);
		Host.Frames(140);
		Assert.Equal(1f, Time.timeScale);
		Host.Frames(20);
		Assert.True(menu.gameOver && Time.timeScale == 0f);
		Assert.True(Drawn("Game Over") && Drawn("Main Menu"));
		Assert.False(Drawn("Continue") || Drawn("Restart Level"));
		Press("Cancel");
		// Cancel does not resume from game over; time stays frozen.
		Assert.Equal(0f, Time.timeScale);
		status.arcadeMode = true;
		status.mainMenu.whenGameOver = WhenGameOver.GoToMainMenu;
		Host.Frames(1);
		// Arcade mode with GoToMainMenu offers no restart.
		Assert.False(Drawn("Restart Level"));
		status.mainMenu.whenGameOver = WhenGameOver.RestartLevelMenu;
		PauseMenuGUI over = menu;
		Click("Restart Level");
		Host.Frames(120);
		// Restart reloads the scene, so a new menu object replaces the old one and its game-over
		// state.
		Assert.True(menu != over && !menu.gameOver);
		Assert.Equal(1f, Time.timeScale);
		NoExceptions();
	}

	[Fact]
	public void Level_name_banner()
	{
		arcade = true;
		Start("Level01");
		Host.Frames(40);
		Assert.False(Drawn("Level01 name"));
		Host.Frames(20);
		// In arcade mode the banner appears between 40 and 60 frames after loading and is gone 250
		// frames later.
		Assert.True(Drawn("Level01 name"));
		Host.Frames(250);
		Assert.False(Drawn("Level01 name"));
		NoExceptions();
	}

	[Fact]
	public void Level_name_waits_for_the_intro()
	{
		inLevel = () =>
		{
			level.intro.introType = IntroType.IntroCamera;
			level.intro.introCamera = new GameObject("Intro Camera", typeof(Camera)).transform;
			level.intro.introTime = 2f;
		};
		Start("Level01");
		Press("escape");
		// Escape is ignored while the intro plays.
		Assert.Equal(1f, Time.timeScale);
		GameStatus.currentLevelName = "Harbour";
		menu.StartCoroutine(menu.ShowLevelName());
		Host.Frames(140);
		Assert.False(Drawn("Harbour"));
		Host.Frames(20);
		// The banner waits out the 2 s intro and shows between 140 and 160 frames after the
		// coroutine starts.
		Assert.True(Drawn("Harbour"));
		NoExceptions();
	}
}
