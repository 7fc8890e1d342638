/*
 * Runs the pause menu, the main menu and the in-game overlays with Unity's immediate-mode GUI.
 * Awake finds the shared GameStatus, LevelStatus and HideGuiWhenPaused objects. Each frame, Update
 * reads buttons and changes in cursor lock to switch pages and to pause or resume, and OnGUI
 * redraws whatever page or overlay is current. A level counts as paused when Time.timeScale is 0,
 * while the main menu always counts as paused. PauseGame and UnPauseGame change the time scale,
 * cursor lock, camera and HUD visibility together. Dialogs share the BeginPage/EndPage frame, and
 * the Skip coroutine blocks input for a frame after each dialog opens or closes.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;
[AddComponentMenu("Shooter Engine/GUI/Pause Menu"), Serializable]
public class PauseMenuGUI : MonoBehaviour
{
	public bool isMainMenu;

	[HideInInspector]
	public bool hideGUI;

	[HideInInspector]
	public bool ingameMenu;

	[HideInInspector]
	public bool showDialog;

	[HideInInspector]
	public bool showShop;

	[HideInInspector]
	public bool gameOver;

	/// <summary>
	/// Page.None means no menu page is shown. PauseGame sets Main, UnPauseGame sets None, and
	/// Update uses None as the condition for letting Escape open the menu.
	/// </summary>
	private Page currentPage = Page.None;

	private GameStatus gameStatus;

	private LevelStatus levelStateMachine;

	private Player player;

	/// <summary>
	/// Awake overwrites this with the scene's Screen.sleepTimeout, and SaveSettings restores it
	/// when headset mode is turned off.
	/// </summary>
	private int sleepTimeout = 30;

	private float savedTimeScale;

	/// <summary>
	/// Selected tab of the Options toolbar: 0 audio, 1 graphics, 2 game, 3 device, in the same
	/// order as toolbarStrings.
	/// </summary>
	private int toolbarInt;

	private string[] toolbarStrings = new string[] { "Audio", "Graphics", "Game", "System" };

	/// <summary>
	/// Shared by the scroll view on every page. Scroll also moves it by touch drag, so a finger
	/// swipe moves whichever page is open.
	/// </summary>
	private Vector2 scrollPosition;

	private Vector2 scrollPosition2;

	/// <summary>
	/// Every HideGuiWhenPaused in the scene at Awake time; HideGUI passes each hide or show to all
	/// of them.
	/// </summary>
	private HideGuiWhenPaused[] hideScripts;

	/// <summary>
	/// True from a dialog open or close until the next frame's Update has run, so the press that
	/// caused it is not handled a second time.
	/// </summary>
	private bool skip;

	/// <summary>
	/// Recomputed each time PauseMenu draws; Update reads it so the Action key opens Load Game only
	/// when that button is offered.
	/// </summary>
	private bool loadLevels;

	private bool newGame;

	private bool currGame;

	private bool endlessGame;

	/// <summary>
	/// Cursor lock state seen by the previous Update, used to detect lock and unlock edges.
	/// </summary>
	private bool wasLocked;

	private bool showLevelName;

	/// <summary>
	/// Set after "Move to ..." is chosen: the next left click on the navmesh sends recruits to that
	/// point.
	/// </summary>
	private bool showDestination;

	/// <summary>
	/// Action pressed this frame while a message dialog is open; ShowButtons treats it as Ok.
	/// </summary>
	private bool dialog;

	private string dialogTitle;

	private string[] dialogText;

	private string dialogFunction;

	private GameObject dialogScript;

	/// <summary>
	/// -2 marks a plain message dialog, -1 a command to all recruits, and 0 or more an index into
	/// recruitedFriends.
	/// </summary>
	private int recruitNumber = -2;

	/// <summary>
	/// Seconds over which the release velocity of a touch drag fades to zero in Scroll.
	/// </summary>
	private float inertiaDuration = 0.75f;

	private float scrollVelocity;

	private float timeTouchPhaseEnded;

	private Vector3 delta;

	private Vector3 prevpos;

	/// <summary>
	/// Count of Moved touch frames since the touch began; more than 8 sets scroll.
	/// </summary>
	private int framesTouched;

	private bool scroll;

	private float scrollFloat;
	/// <summary>
	/// Time.timeScale is global and outlives scene loads, so it is reset before anything else reads
	/// it. The current resolution is saved so that UnPauseGame can restore it.
	/// </summary>
	public virtual void Awake()
	{
		Time.timeScale = 1f;
		sleepTimeout = Screen.sleepTimeout;
		if (Screen.fullScreen)
		{
			GameStatus.fullscreenMode = true;
		}
		GameStatus.savedRes.width = Screen.width;
		GameStatus.savedRes.height = Screen.height;
		// gameStatus must exist in every scene that uses this menu: it is read just below and in
		// every OnGUI call with no null check.
		gameStatus = (UnityEngine.Object.FindObjectOfType(typeof(GameStatus)) as GameStatus);
		hideScripts = (UnityEngine.Object.FindObjectsOfType(typeof(HideGuiWhenPaused)) as HideGuiWhenPaused[]);
		levelStateMachine = (UnityEngine.Object.FindObjectOfType(typeof(LevelStatus)) as LevelStatus);
		// LevelStatus may be absent, for example in the main menu scene; player then stays null
		// and the in-game overlays are not drawn.
		if (levelStateMachine != null)
		{
			player = LevelStatus.player;
		}
		if (isMainMenu)
		{
			// The main menu starts on the Main page; PauseGame leaves time running there, since
			// isMainMenu alone makes IsGamePaused true.
			PauseGame();
		}
		else
		{
			// wasLocked starts false, so the next Update sees a rising lock edge and calls
			// UnPauseGame, which sets the HUD and time scale for play.
			Screen.lockCursor = true;
			if (GameStatus.headsetMode)
			{
				// -1 is Unity's SleepTimeout.NeverSleep, so the screen stays on while a headset is
				// in use.
				Screen.sleepTimeout = -1;
				HideGUI(false);
			}
		}
		if (gameStatus.arcadeMode)
		{
			StartCoroutine(ShowLevelName());
		}
	}

	/// <summary>
	/// Dialog and scroll handling come first. The early return then blocks all menu navigation,
	/// destination clicks and cursor-lock tracking while a load, fade, intro, dialog or shop is
	/// active.
	/// </summary>
	public virtual void Update()
	{
		if (showDialog)
		{
			// A dialog closes when something else has shown the HUD again, or when Cancel is
			// pressed.
			if (!hideGUI || Input.GetButtonDown("Cancel"))
			{
				CloseDialog();
			}
			else if (!skip && recruitNumber == -2)
			{
				dialog = Input.GetButtonDown("Action");
			}
		}
		if (IsGamePaused())
		{
			Scroll();
		}
		if (GameStatus.isLoading || GameStatus.fade || LevelStatus.introIsPlaying || showDialog || showShop || (levelStateMachine != null && levelStateMachine.unlocked))
		{
			return;
		}
		if (IsGamePaused())
		{
			if (currentPage == Page.Main)
			{
				// GetButtonDown is true only on the frame of the press. PauseMenu reads these
				// flags in OnGUI in that same frame as if the button had been clicked.
				newGame = Input.GetButtonDown("LaserSight");
				endlessGame = Input.GetButtonDown("Jump");
				if (loadLevels && Input.GetButtonDown("Action"))
				{
					currentPage = Page.LoadLevels;
				}
				else if (Input.GetButtonDown("Cancel") && !isMainMenu && !gameOver)
				{
					UnPauseGame();
				}
			}
			else
			{
				// Sub-pages: Action on Load Game loads the "Load current" row through currGame,
				// and Cancel returns to Main.
				if (currentPage == Page.LoadLevels)
				{
					currGame = Input.GetButtonDown("Action");
				}
				if (Input.GetButtonDown("Cancel"))
				{
					currentPage = Page.Main;
				}
			}
		}
		else if (!skip && currentPage == Page.None && Input.GetKeyDown("escape"))
		{
			PauseGame();
		}
		if (showDestination && Input.GetMouseButtonDown(0))
		{
			RaycastHit raycastHit = default(RaycastHit);
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			// The click ray reaches 100 units and hits only the layers in the speech commands'
			// navmeshMask.
			if (Physics.Raycast(ray, out raycastHit, 100f, LevelStatus.playerSpeech.commands.navmeshMask))
			{
				for (int i = 0; i < LevelStatus.recruitFriend.recruitedFriends.Count; i++)
				{
					if (LevelStatus.recruitFriend.recruitedFriends[i] != null && (recruitNumber == -1 || i == recruitNumber))
					{
						// One selected recruit goes straight to the hit point. When all are
						// commanded, each keeps its formation slot: offsetFromPlayer is rotated by
						// the player's facing and added to the point. For example, an offset of
						// (1,0,0) with the player turned 90 degrees about Y becomes (0,0,-1).
						LevelStatus.recruitFriend.recruitedFriends[i].CommandMove((recruitNumber != -1) ? raycastHit.point : (raycastHit.point + player.transform.TransformDirection(LevelStatus.recruitFriend.recruitedFriends[i].offsetFromPlayer)));
					}
				}
				StartCoroutine(LevelStatus.playerSpeech.SayCommandWhere());
				showDestination = false;
				Screen.lockCursor = true;
			}
		}
		// Clicking the game view relocks the cursor; the edge check below then resumes play.
		if (Input.GetMouseButton(0) && !IsGamePaused())
		{
			Screen.lockCursor = true;
		}
		// An unlock edge pauses unless it falls in the skip frame. Example: "Move to ..." calls
		// CloseDialog and then unlocks the cursor, so the next Update only clears wasLocked and
		// does not pause. A lock edge always resumes.
		if (!Screen.lockCursor && wasLocked)
		{
			if (!skip)
			{
				PauseGame();
			}
			wasLocked = false;
		}
		else if (Screen.lockCursor && !wasLocked)
		{
			UnPauseGame();
			wasLocked = true;
		}
	}

	/// <summary>
	/// Drawing order: background and titles, in-game overlays or level name, then the current page,
	/// and last the legal notice, which is drawn even during loads and fades.
	/// </summary>
	public virtual void OnGUI()
	{
		if (gameStatus.mainMenu.guiSkin != null)
		{
			GUI.skin = gameStatus.mainMenu.guiSkin;
		}
		GUI.color = gameStatus.mainMenu.guiColor;
		// The GUI matrix scales everything by guiMult, so every rect divides screen size by
		// guiMult. A 1920-pixel-wide screen with guiMult 2 gives a layout 960 units wide.
		GUI.matrix = Matrix4x4.TRS(new Vector3(0f, 0f, 0f), Quaternion.identity, Vector3.one * GameStatus.guiMult);
		if (!GameStatus.isLoading && !GameStatus.fade)
		{
			if (isMainMenu)
			{
				if (GameStatus.isTablet)
				{
					GUI.Label(new Rect(0f, Screen.height / GameStatus.guiMult * 0.01f, Screen.width / GameStatus.guiMult, Screen.height / GameStatus.guiMult * 0.15f), gameStatus.mainMenu.gameTitle, gameStatus.mainMenu.titlesGuiStyle);
				}
			}
			else if (IsGamePaused())
			{
				// The flat background stands in for the pause camera effect when that effect is
				// missing or effects are turned off.
				if (gameStatus.mainMenu.alternateBackground != null && (LevelStatus.pauseEffect == null || !GameStatus.enableEffects))
				{
					GUIStyle backgroundStyle = new GUIStyle();
					backgroundStyle.normal.background = gameStatus.mainMenu.alternateBackground;
					GUI.Label(new Rect(0f, 0f, Screen.width / GameStatus.guiMult, Screen.height / GameStatus.guiMult), string.Empty, backgroundStyle);
				}
				if (GameStatus.isTablet)
				{
					GUI.Label(new Rect(0f, Screen.height / GameStatus.guiMult * 0.01f, Screen.width / GameStatus.guiMult, Screen.height / GameStatus.guiMult * 0.15f), (!gameOver) ? "Paused" : "Game Over", gameStatus.mainMenu.titlesGuiStyle);
				}
			}
			else
			{
				// HUD overlays are drawn only while the game runs, the player exists and is
				// visible, and the game is not over.
				if (!gameOver && player != null && !player.hidePlayer)
				{
					if (ingameMenu && !hideGUI)
					{
						ShowInGameMenu();
					}
					if (!hideGUI && LevelStatus.recruitFriend != null) ShowRecruits();
					if (showDialog)
					{
						ShowDialog(recruitNumber);
					}
				}
				if (showLevelName)
				{
					GUI.Label(new Rect(0f, Screen.height / GameStatus.guiMult * 0.9f, Screen.width / GameStatus.guiMult, Screen.height / GameStatus.guiMult * 0.1f), GameStatus.currentLevelName, gameStatus.mainMenu.textGuiStyle);
				}
			}
			if (IsGamePaused())
			{
				switch (currentPage)
				{
				case Page.Main:
				{
					// The icon quit button sits in the top-right corner, 10 units in, sized by the
					// skin style at quitButtonStyleIndex. It appears only on the desktop main menu
					// and not in a web player.
					if (isMainMenu && !GameStatus.isTablet && !IsBrowser() && GUI.Button(new Rect(Screen.width / GameStatus.guiMult - (GUI.skin.customStyles[gameStatus.mainMenu.quitButtonStyleIndex].fixedWidth + 10f / GameStatus.guiMult), 10f / GameStatus.guiMult, GUI.skin.customStyles[gameStatus.mainMenu.quitButtonStyleIndex].fixedWidth, GUI.skin.customStyles[gameStatus.mainMenu.quitButtonStyleIndex].fixedHeight), string.Empty, GUI.skin.customStyles[gameStatus.mainMenu.quitButtonStyleIndex]))
					{
						Application.Quit();
					}
					PauseMenu();
					break;
				}
				case Page.LoadLevels:
					ShowLevels();
					break;
				case Page.Options:
					ShowToolbar();
					break;
				case Page.Credits:
					ShowCredits();
					break;
				}
			}
		}
		ShowLegal();
	}

	/// <summary>
	/// Touch scrolling with inertia. It runs each frame while paused and moves scrollPosition,
	/// which every paged scroll view shares.
	/// </summary>
	public virtual void Scroll()
	{
		if (Input.touchCount != 1)
		{
			if (scrollVelocity != 0)
			{
				// t is the share of inertiaDuration since release. Example: velocity 200 and 0.375
				// s after release with 0.75 s inertia gives t = 0.5, so the page moves 100 units
				// per second this frame.
				float t = (Time.time - timeTouchPhaseEnded) / inertiaDuration;
				float frameVelocity = Mathf.Lerp(scrollVelocity, 0f, t);
				scrollPosition.y = scrollPosition.y + frameVelocity * Time.deltaTime;
				if (!(t < inertiaDuration))
				{
					scrollVelocity = 0;
				}
			}
		}
		else
		{
			Touch touch = Input.touches[0];
			switch (touch.phase)
			{
			case TouchPhase.Began:
				// Positions come from Input.mousePosition, which Unity also drives from the first
				// touch.
				prevpos = Input.mousePosition;
				scrollVelocity = 0;
				framesTouched = 0;
				break;
			case TouchPhase.Canceled:
				framesTouched = 0;
				break;
			case TouchPhase.Moved:
				delta = Input.mousePosition - prevpos;
				prevpos = Input.mousePosition;
				// Screen y grows upward, so dragging up increases scrollPosition.y.
				scrollPosition.y = scrollPosition.y + delta.y;
				framesTouched++;
				break;
			case TouchPhase.Ended:
				// Release velocity is the last frame's movement times 20; a final move of 6 pixels
				// gives 120 units per second.
				scrollVelocity = delta.y * 20f;
				timeTouchPhaseEnded = Time.time;
				break;
			}
			scroll = (framesTouched > 8);
		}
	}

	/// <summary>
	/// Main page. Each action fires from either a click or a key flag that Update set in the same
	/// frame. Every load path calls UnPauseGame first so that time runs again in the next scene.
	/// </summary>
	public virtual void PauseMenu()
	{
		BeginPage(gameStatus.mainMenu.menuWidth * 0.75f, gameStatus.mainMenu.menuHeight);
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		if (!gameOver)
		{
			if ((isMainMenu && newGame) || GUILayout.Button((!isMainMenu) ? "Continue" : "New Game"))
			{
				UnPauseGame();
				if (isMainMenu)
				{
					// New Game always starts the first entry in gameStatus.levels.
					GameStatus.LoadLevelWithProgress(gameStatus.levels[0].level, gameStatus.levels[0].loadFadeTexture);
				}
			}
		}
		// Arcade mode only: reloads the current scene with the current fade texture. After game
		// over it is offered only when whenGameOver is RestartLevelMenu.
		if (!isMainMenu && gameStatus.arcadeMode && (!gameOver || gameStatus.mainMenu.whenGameOver == WhenGameOver.RestartLevelMenu) && GUILayout.Button("Restart Level"))
		{
			UnPauseGame();
			gameOver = true;
			GameStatus.LoadLevelWithProgress(Application.loadedLevelName, GameStatus.currTexture);
		}
		// Quest mode offers Load Game once the first quest of the first level has left
		// NotActivated. Arcade mode needs more than one level and the first one done.
		loadLevels = ((!gameStatus.arcadeMode) ? (gameStatus.levels[0].quests[0].questState != QuestState.NotActivated) : (gameStatus.levels.Length > 1 && gameStatus.levels[0].levelDone));
		if (loadLevels && GUILayout.Button("Load Game"))
		{
			currentPage = Page.LoadLevels;
		}
		// Endless War needs a previous record. It loads the last level and sets the quest index to
		// that level's last quest.
		if (!gameStatus.arcadeMode && gameStatus.previousRecord != 0 && (endlessGame || GUILayout.Button("Endless War")))
		{
			UnPauseGame();
			// When leaving an active resumed or endless game from a level, SetCurrKeys is called
			// with true unless the game was endless. Main Menu, level loads and quitting do the
			// same.
			if (!isMainMenu && (gameStatus.resumeGame || gameStatus.endless))
			{
				gameStatus.SetCurrKeys(!gameStatus.endless);
			}
			gameOver = true;
			gameStatus.resume = false;
			gameStatus.endless = true;
			GameStatus.currQuestIndex = gameStatus.levels[gameStatus.levels.Length - 1].quests.Length - 1;
			GameStatus.LoadLevelWithProgress(gameStatus.levels[gameStatus.levels.Length - 1].level, gameStatus.levels[gameStatus.levels.Length - 1].loadFadeTexture);
		}
		if (!isMainMenu && GUILayout.Button("Main Menu"))
		{
			UnPauseGame();
			if (gameStatus.resumeGame || gameStatus.endless)
			{
				gameStatus.SetCurrKeys(!gameStatus.endless);
			}
			gameOver = true;
			gameStatus.ResetGame();
			// A fade texture is used when one is set, otherwise the fade color.
			if (gameStatus.mainMenu.fadeTexture != null)
			{
				LevelLoadFade.FadeAndLoadLevel(gameStatus.mainMenuLevel, gameStatus.mainMenu.fadeTexture, gameStatus.mainMenu.fadeTime);
			}
			else
			{
				LevelLoadFade.FadeAndLoadLevel(gameStatus.mainMenuLevel, gameStatus.mainMenu.fadeColor, gameStatus.mainMenu.fadeTime);
			}
		}
		if (GUILayout.Button("Options"))
		{
			currentPage = Page.Options;
		}
		// Credits are listed only on the main menu or on tablets.
		if ((isMainMenu || GameStatus.isTablet) && GUILayout.Button("Credits"))
		{
			currentPage = Page.Credits;
		}
		if (isMainMenu && GameStatus.isTablet && !IsBrowser() && GUILayout.Button("Quit"))
		{
			Application.Quit();
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		EndPage();
	}

	/// <summary>
	/// Bottom bar of recruit avatar buttons. A click opens the command dialog for that recruit, or
	/// for all of them through the "All" button.
	/// </summary>
	public virtual void ShowRecruits()
	{
		if (LevelStatus.recruitFriend.recruitedFriends.Count == 0)
		{
			return;
		}
		GUILayout.BeginArea(new Rect(0f, Screen.height / GameStatus.guiMult - gameStatus.shopGuiStyles.buttonHeight, Screen.width / GameStatus.guiMult, Screen.height / GameStatus.guiMult), string.Empty, gameStatus.shopGuiStyles.buttonGuiStyle);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (LevelStatus.recruitFriend.recruitedFriends.Count > 1 && GUILayout.Button("All", gameStatus.shopGuiStyles.buttonGuiStyle, GUILayout.Width(gameStatus.shopGuiStyles.buttonWidth), GUILayout.Height(gameStatus.shopGuiStyles.buttonHeight)))
		{
			ShowCommandMenu(-1);
		}
		int i = 0;
		while (i < LevelStatus.recruitFriend.recruitedFriends.Count)
		{
			if (LevelStatus.recruitFriend.recruitedFriends[i] != null)
			{
				if (LevelStatus.recruitFriend.recruitedFriends.Count > 1)
				{
					GUILayout.Space(gameStatus.shopGuiStyles.buttonWidth * 0.5f);
				}
				// The deactivated avatar is shown only when one is set and the recruit's
				// GameObject is inactive; otherwise the normal avatar is shown.
				if (GUILayout.Button((!(LevelStatus.recruitFriend.recruitedFriends[i].deactivatedAvatar != null) || LevelStatus.recruitFriend.recruitedFriends[i].gameObject.activeSelf) ? LevelStatus.recruitFriend.recruitedFriends[i].avatar : LevelStatus.recruitFriend.recruitedFriends[i].deactivatedAvatar, gameStatus.shopGuiStyles.buttonGuiStyle, GUILayout.Width(gameStatus.shopGuiStyles.buttonWidth), GUILayout.Height(gameStatus.shopGuiStyles.buttonHeight)))
				{
					ShowCommandMenu(i);
				}
			}
			i++;
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}

	/// <summary>
	/// Opens a recruit command dialog. Cursor unlock and HUD hiding match Dialog. A null
	/// dialogScript makes ShowButtons offer only Cancel, and recruitNumber picks the target, -1
	/// meaning all.
	/// </summary>
	public virtual void ShowCommandMenu(int i)
	{
		Screen.lockCursor = false;
		HideGUI(true);
		recruitNumber = i;
		showDialog = true;
		dialogScript = null;
		dialogTitle = ((i != -1) ? RuntimeServices.op_Addition("To ", LevelStatus.recruitFriend.recruitedFriends[i].friendName) : "To all recruits");
		StartCoroutine(Skip());
	}

	public virtual void InGameMenu()
	{
		ingameMenu = !ingameMenu;
	}

	/// <summary>
	/// Compact in-game control panel with player controls and weapon controls side by side, plus a
	/// shortcut to the pause menu. Each button's icon shows the current state, and a click switches
	/// it.
	/// </summary>
	public virtual void ShowInGameMenu()
	{
		GUILayout.BeginArea(new Rect(Screen.width / (2 * GameStatus.guiMult) - gameStatus.ingameMenu.ingameWidth * 0.5f, Screen.height / GameStatus.guiMult * 0.05f, gameStatus.ingameMenu.ingameWidth, gameStatus.ingameMenu.ingameHeight), string.Empty, gameStatus.ingameMenu.backGuiStyle);
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		GUILayout.Label("Player controls:");
		GUILayout.BeginHorizontal();
		if (player.tpsCam != null)
		{
			if (player.tpsCam.startThirdPerson && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.tpsView), gameStatus.ingameMenu.buttonsGuiStyle))
			{
				player.tpsCam.startThirdPerson = false;
			}
			else if (!player.tpsCam.startThirdPerson && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.fpsView), gameStatus.ingameMenu.buttonsGuiStyle))
			{
				player.tpsCam.startThirdPerson = true;
			}
		}
		// The sight toggle writes the static downSight of TPSCamera when the player has a
		// third-person camera, otherwise of FPSCamera.
		if (((player.tpsCam != null) ? !TPSCamera.downSight : !FPSCamera.downSight) && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.outOfSight), gameStatus.ingameMenu.buttonsGuiStyle))
		{
			if (player.tpsCam != null)
			{
				TPSCamera.downSight = true;
			}
			else
			{
				FPSCamera.downSight = true;
			}
		}
		else if (((player.tpsCam != null) ? TPSCamera.downSight : FPSCamera.downSight) && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.inSight), gameStatus.ingameMenu.buttonsGuiStyle))
		{
			if (player.tpsCam != null)
			{
				TPSCamera.downSight = false;
			}
			else
			{
				FPSCamera.downSight = false;
			}
		}
		// Both crouch branches call the same Crouch method; the icon shows whether the player is
		// standing or crouched now.
		if (((player.tpsAnim != null) ? !player.tpsAnim.crouch : !player.fpsAnim.crouch) && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.standing), gameStatus.ingameMenu.buttonsGuiStyle))
		{
			if (player.tpsAnim != null)
			{
				player.tpsAnim.Crouch();
			}
			else
			{
				player.fpsAnim.Crouch();
			}
		}
		else if (((player.tpsAnim != null) ? player.tpsAnim.crouch : player.fpsAnim.crouch) && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.crouched), gameStatus.ingameMenu.buttonsGuiStyle))
		{
			if (player.tpsAnim != null)
			{
				player.tpsAnim.Crouch();
			}
			else
			{
				player.fpsAnim.Crouch();
			}
		}
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		GUILayout.Label("Weapon controls:");
		GUILayout.BeginHorizontal();
		if (player.weapons[player.currentWeapon].weapon != null)
		{
			// Fire mode cycles Auto to Single, Single to Burst and Burst to Auto, each step only
			// if the weapon allows the target mode. The else-if chain allows at most one step per
			// frame.
			if (player.weapons[player.currentWeapon].weapon.useSingleFire && player.weapons[player.currentWeapon].weapon.burstMode == BurstMode.Auto && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.autoFireMode), gameStatus.ingameMenu.buttonsGuiStyle))
			{
				player.weapons[player.currentWeapon].weapon.burstMode = BurstMode.Single;
			}
			else if (player.weapons[player.currentWeapon].weapon.useBurstFire && player.weapons[player.currentWeapon].weapon.burstMode == BurstMode.Single && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.singleFireMode), gameStatus.ingameMenu.buttonsGuiStyle))
			{
				player.weapons[player.currentWeapon].weapon.burstMode = BurstMode.Burst;
			}
			else if (player.weapons[player.currentWeapon].weapon.useAutoFire && player.weapons[player.currentWeapon].weapon.burstMode == BurstMode.Burst && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.burstFireMode), gameStatus.ingameMenu.buttonsGuiStyle))
			{
				player.weapons[player.currentWeapon].weapon.burstMode = BurstMode.Auto;
			}
			// Both the primary and the secondary button call PrimarySecondary on every
			// SwitchWeapons of the player; only the icon differs.
			if (!player.primary && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.secondaryMode), gameStatus.ingameMenu.buttonsGuiStyle))
			{
				int i = 0;
				SwitchWeapons[] switchWeapons = player.switchWeapons;
				for (int length = switchWeapons.Length; i < length; i++)
				{
					switchWeapons[i].PrimarySecondary();
				}
			}
			else if (player.primary && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.primaryMode), gameStatus.ingameMenu.buttonsGuiStyle))
			{
				int i = 0;
				SwitchWeapons[] switchWeapons = player.switchWeapons;
				for (int length = switchWeapons.Length; i < length; i++)
				{
					switchWeapons[i].PrimarySecondary();
				}
			}
		}
		if (GUILayout.Button(new GUIContent(gameStatus.ingameMenu.previousWeapon), gameStatus.ingameMenu.buttonsGuiStyle))
		{
			player.playerWeapons.PreviousWeapon();
		}
		if (GUILayout.Button(new GUIContent(gameStatus.ingameMenu.nextWeapon), gameStatus.ingameMenu.buttonsGuiStyle))
		{
			player.playerWeapons.NextWeapon();
		}
		if (player.weapons[player.currentWeapon].hasWeapon && GUILayout.Button(new GUIContent(gameStatus.ingameMenu.dropWeapon), gameStatus.ingameMenu.buttonsGuiStyle))
		{
			player.Drop(player.currentWeapon, true);
		}
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Go to pause menu:");
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(new GUIContent(gameStatus.ingameMenu.pauseMenu), gameStatus.ingameMenu.buttonsGuiStyle))
		{
			ingameMenu = false;
			PauseGame();
		}
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	/// <summary>
	/// Freezing time and hiding the HUD happen only in a level, where levelStateMachine must exist;
	/// on the main menu only the page and cursor change.
	/// </summary>
	public virtual void PauseGame()
	{
		savedTimeScale = Time.timeScale;
		currentPage = Page.Main;
		Screen.lockCursor = false;
		if (!isMainMenu)
		{
			HideGUI(true);
			Time.timeScale = 0f;
			levelStateMachine.ChangeCamera(LevelStatus.currCamera);
		}
	}

	public virtual void UnPauseGame()
	{
		// Fullscreen mode may have been left while paused, so the saved resolution is applied
		// again before play resumes.
		if (GameStatus.fullscreenMode)
		{
			Screen.SetResolution(GameStatus.savedRes.width, GameStatus.savedRes.height, true);
		}
		currentPage = Page.None;
		Screen.lockCursor = true;
		if (!isMainMenu)
		{
			HideGUI(false);
			Time.timeScale = 1f;
			levelStateMachine.ChangeCamera(LevelStatus.currCamera);
		}
	}

	/// <summary>
	/// Writes the options to PlayerPrefs, storing bools as 1 or 0, and applies the ones that need
	/// more than a stored value. It is called only by the Options page's Save/Back button.
	/// </summary>
	public virtual void SaveSettings()
	{
		PlayerPrefs.SetFloat("listenerVolume", GameStatus.listenerVolume);
		PlayerPrefs.SetFloat("musicVolume", GameStatus.musicVolume);
		PlayerPrefs.SetInt("enableLights", GameStatus.enableLights ? 1 : 0);
		PlayerPrefs.SetInt("enableEffects", GameStatus.enableEffects ? 1 : 0);
		// The camera is refreshed so the change to camera effects applies right away.
		if (GameStatus.enableEffects && levelStateMachine != null)
		{
			levelStateMachine.ChangeCamera(LevelStatus.currCamera);
		}
		gameStatus.SetWaterEffects();
		// Radar keys are written only when the radar options were shown on the Game tab.
		if (gameStatus.showRadarMenu)
		{
			PlayerPrefs.SetInt("radar", GameStatus.showRadar ? 1 : 0);
			PlayerPrefs.SetInt("realMode", GameStatus.realMode ? 1 : 0);
		}
		PlayerPrefs.SetInt("autoAiming", gameStatus.autoAim.autoAiming ? 1 : 0);
		PlayerPrefs.SetInt("isSelectable", gameStatus.autoAim.isSelectable ? 1 : 0);
		PlayerPrefs.SetInt("relativeToPlayer", gameStatus.autoAim.relativeToPlayer ? 1 : 0);
		PlayerPrefs.SetFloat("mouseSensitivityX", GameStatus.mouseSensitivityX);
		PlayerPrefs.SetFloat("mouseSensitivityY", GameStatus.mouseSensitivityY);
		if (GameStatus.gyroSupported)
		{
			PlayerPrefs.SetInt("headsetMode", GameStatus.headsetMode ? 1 : 0);
			PlayerPrefs.SetInt("useGyro", GameStatus.useGyro ? 1 : 0);
			PlayerPrefs.SetInt("fullVR", GameStatus.fullVR ? 1 : 0);
			PlayerPrefs.SetInt("fingerRotation", GameStatus.fingerRotation ? 1 : 0);
			PlayerPrefs.SetFloat("gyroSensitivity", GameStatus.gyroSensitivity);
			PlayerPrefs.SetFloat("gyroSmoothing", GameStatus.gyroSmoothing);
			// Headset mode keeps the screen awake; otherwise the timeout saved in Awake is
			// restored.
			Screen.sleepTimeout = (GameStatus.headsetMode ? (-1) : sleepTimeout);
			if (player != null && player.tpsAnim != null)
			{
				player.tpsAnim.AttachGyro(GameStatus.useGyro || GameStatus.headsetMode);
				if (player.tpsAnim.tpsMovement.fireJoystick != null)
				{
					// The fire joystick takes touches exclusively only when the gyroscope is on
					// and auto-aim is off.
					player.tpsAnim.tpsMovement.fireJoystick.touchExclusive = !gameStatus.autoAim.autoAiming && GameStatus.useGyro;
				}
			}
		}
	}

	/// <summary>
	/// Opens a centred GUILayout area for a page and, except for Options and Load Game, its scroll
	/// view. Each call must be paired with EndPage, which closes exactly one scroll view and the
	/// area.
	/// </summary>
	public virtual void BeginPage(float width, float height)
	{
		string title = string.Empty;
		if (gameStatus.mainMenu.backGuiStyle == "window")
		{
			if (currentPage == Page.Main)
			{
				// Example: on desktop in a level and not game over, the title is "Pause"; on a
				// tablet main menu it is "Main Menu".
				title = ((!GameStatus.isTablet) ? ((!isMainMenu) ? ((!gameOver) ? "Pause" : "Game Over") : gameStatus.mainMenu.gameTitle) : ((isMainMenu) ? "Main Menu" : ((!gameOver) ? "Pause Menu" : "Game Over Menu")));
			}
			else if (currentPage == Page.LoadLevels)
			{
				title = "Load Game";
			}
			else if (currentPage == Page.Options)
			{
				title = "Options";
			}
			else if (currentPage == Page.Credits)
			{
				title = "Credits";
			}
			else if (showDialog)
			{
				title = dialogTitle;
			}
		}
		if (GameStatus.isTablet)
		{
			GUILayout.BeginArea(new Rect(Screen.width / (2 * GameStatus.guiMult) - width * 0.5f, Screen.height / (2 * GameStatus.guiMult) - height * 0.5f, width, height), title, gameStatus.mainMenu.backGuiStyle);
		}
		else
		{
			// When the page does not fit, its height is clamped and it is pinned to the top
			// padding. Example: screen 600 units, height 640, padding 20: 600 < 660, so height
			// becomes 580 and y is 20.
			bool fitsScreen = Screen.height / GameStatus.guiMult > height + GUI.skin.window.padding.top * 2f;
			if (!(Screen.height / GameStatus.guiMult >= height + GUI.skin.window.padding.top))
			{
				height = Screen.height / GameStatus.guiMult - GUI.skin.window.padding.top;
			}
			GUILayout.BeginArea(new Rect(Screen.width / (2 * GameStatus.guiMult) - width * 0.5f, (!fitsScreen) ? (GUI.skin.window.padding.top) : (Screen.height / (2 * GameStatus.guiMult) - height * 0.5f), width, height), title, gameStatus.mainMenu.backGuiStyle);
		}
		if (gameStatus.mainMenu.backGuiStyle != "window")
		{
			if (currentPage == Page.LoadLevels)
			{
				GUILayout.Box("Select level to load:");
			}
			else if (currentPage == Page.Credits)
			{
				GUILayout.Box("Credits:");
			}
		}
		else
		{
			GUILayout.Space(GUI.skin.window.padding.top);
		}
		// Options and Load Game open their own scroll view below their fixed headers, so exactly
		// one scroll view is open for EndPage to close.
		if (currentPage != Page.Options && currentPage != Page.LoadLevels)
		{
			scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		}
	}

	public virtual void ShowBackButton()
	{
		if (currentPage == Page.Options)
		{
			if (GUILayout.Button("Save/Back"))
			{
				SaveSettings();
				currentPage = Page.Main;
			}
		}
		else if (GUILayout.Button("Back"))
		{
			currentPage = Page.Main;
		}
	}

	/// <summary>
	/// With a callback target, Ok sends dialogFunction to dialogScript, which need not have a
	/// receiver, and Cancel just closes. Without one there is a single button: "Cancel" for recruit
	/// commands and "Ok" for messages.
	/// </summary>
	public virtual void ShowButtons()
	{
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (dialogScript != null)
		{
			if (dialog || GUILayout.Button("Ok"))
			{
				dialogScript.SendMessage(dialogFunction, SendMessageOptions.DontRequireReceiver);
				CloseDialog();
			}
			GUILayout.FlexibleSpace();
			if (GUILayout.Button("Cancel"))
			{
				CloseDialog();
			}
		}
		else if (dialog || GUILayout.Button((recruitNumber > -2) ? "Cancel" : "Ok"))
		{
			CloseDialog();
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}

	/// <summary>
	/// Dialog buttons take priority over the back button. The Main page gets neither.
	/// </summary>
	public virtual void EndPage()
	{
		GUILayout.EndScrollView();
		if (!gameOver && showDialog)
		{
			ShowButtons();
		}
		else if (currentPage != Page.Main)
		{
			ShowBackButton();
		}
		GUILayout.EndArea();
	}

	/// <summary>
	/// Load Game page: an optional "Load current" row, then a row for every completed quest and for
	/// every level after a completed one.
	/// </summary>
	public virtual void ShowLevels()
	{
		BeginPage(gameStatus.mainMenu.menuWidth, gameStatus.mainMenu.menuHeight);
		int lastDoneQuestNumber = 0;
		int currentLevel = 0;
		// currentLevel is one past the highest completed level, not counting the last level. With
		// levels 0 and 1 done out of 4, it is 2.
		for (int i = 0; i < gameStatus.levels.Length - 1; i++)
		{
			if (gameStatus.levels[i].levelDone)
			{
				currentLevel = i + 1;
			}
		}
		if (!gameStatus.arcadeMode)
		{
			int j = 0;
			while (j < gameStatus.levels[currentLevel].quests.Length)
			{
				// Quest progress is read from PlayerPrefs under each quest's level name and
				// compared with the integer value of QuestState.Done.
				if (PlayerPrefs.GetInt(gameStatus.levels[currentLevel].quests[j].level) == (int)QuestState.Done && gameStatus.levels[currentLevel].quests[j].number > lastDoneQuestNumber)
				{
					lastDoneQuestNumber = gameStatus.levels[currentLevel].quests[j].number;
				}
				j++;
			}
			// "Load current" is offered when the saved resume point lies at or beyond currentLevel
			// and either repeats the last done quest while quests remain, or lies past it within
			// the level's quest count.
			if (gameStatus.resumeLevelIndex >= currentLevel && gameStatus.resumeQuestIndex != -1 && ((gameStatus.resumeQuestNumber == lastDoneQuestNumber && lastDoneQuestNumber < gameStatus.levels[currentLevel].quests.Length) || (gameStatus.resumeQuestNumber > lastDoneQuestNumber && gameStatus.resumeQuestNumber <= gameStatus.levels[currentLevel].quests.Length)))
			{
				ShowHorizontal(gameStatus.resumeLevelIndex, gameStatus.resumeQuestIndex, true, "Load current");
			}
		}
		else if (currentLevel > 1 && !gameStatus.levels[currentLevel].levelDone)
		{
			ShowHorizontal(currentLevel, -1, false, "Load current");
		}
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		for (int k = 0; k < gameStatus.levels.Length; k++)
		{
			if (!gameStatus.arcadeMode)
			{
				// Quests are listed by their number field from 1 to the count, not by array order,
				// so rows follow play order.
				for (int l = 1; l <= gameStatus.levels[k].quests.Length; l++)
				{
					for (int m = 0; m < gameStatus.levels[k].quests.Length; m++)
					{
						if (gameStatus.levels[k].quests[m].number == l && PlayerPrefs.GetInt(gameStatus.levels[k].quests[m].level) == (int)QuestState.Done)
						{
							ShowHorizontal(k, m, false, "Load");
						}
					}
				}
			}
			// Each completed level offers the level after it, so the last level never gets a row
			// of its own here.
			if (gameStatus.levels[k].levelDone && k < gameStatus.levels.Length - 1)
			{
				ShowHorizontal(k + 1, -1, false, "Load");
			}
		}
		EndPage();
	}

	/// <summary>
	/// One row of the Load Game list. A negative quest shows the level's thumbnail and description,
	/// falling back to its scene name; otherwise the quest's own.
	/// </summary>
	public virtual void ShowHorizontal(int level, int quest, bool resume, string text)
	{
		GUILayout.BeginHorizontal("box");
		if (quest < 0)
		{
			if (gameStatus.levels[level].levelThumbnail != null)
			{
				GUILayout.Label(gameStatus.levels[level].levelThumbnail, GUILayout.ExpandWidth(false));
			}
			if (gameStatus.levels[level].levelDescription != string.Empty)
			{
				GUILayout.Label(gameStatus.levels[level].levelDescription);
			}
			else
			{
				GUILayout.Label(gameStatus.levels[level].level);
			}
		}
		else
		{
			if (gameStatus.levels[level].quests[quest].questThumbnail != null)
			{
				GUILayout.Label(gameStatus.levels[level].quests[quest].questThumbnail, GUILayout.ExpandWidth(false));
			}
			if (gameStatus.levels[level].quests[quest].questDescription != string.Empty)
			{
				GUILayout.Label(gameStatus.levels[level].quests[quest].questDescription);
			}
			else
			{
				GUILayout.Label(gameStatus.levels[level].quests[quest].level);
			}
		}
		// The Action shortcut in currGame applies only to the "Load current" row.
		if ((currGame && text == "Load current") || GUILayout.Button(text, GUILayout.ExpandWidth(false)))
		{
			UnPauseGame();
			// In quest mode, loading leaves endless mode, records whether this is a resume, and
			// sets the quest index; a level row passes -1.
			if (!gameStatus.arcadeMode)
			{
				if (!isMainMenu && (gameStatus.resumeGame || gameStatus.endless))
				{
					gameStatus.SetCurrKeys(!gameStatus.endless);
				}
				gameStatus.endless = false;
				gameStatus.resume = resume;
				GameStatus.currQuestIndex = quest;
			}
			gameOver = true;
			GameStatus.LoadLevelWithProgress(gameStatus.levels[level].level, gameStatus.levels[level].loadFadeTexture);
		}
		GUILayout.EndHorizontal();
	}

	public virtual void ShowToolbar()
	{
		BeginPage(gameStatus.mainMenu.menuWidth, gameStatus.mainMenu.menuHeight);
		toolbarInt = GUILayout.Toolbar(toolbarInt, toolbarStrings);
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		switch (toolbarInt)
		{
		case 0:
			VolumeControl();
			break;
		case 1:
			Qualities();
			break;
		case 2:
			GameSettings();
			break;
		case 3:
			ShowDevice();
			break;
		}
		EndPage();
	}

	/// <summary>
	/// The main volume applies to AudioListener at once; the music volume is only stored here.
	/// </summary>
	public virtual void VolumeControl()
	{
		GUILayout.Label(RuntimeServices.op_Addition("Main volume: ", GameStatus.listenerVolume.ToString("f1")));
		scrollFloat = GameStatus.listenerVolume;
		GameStatus.listenerVolume = GUILayout.HorizontalSlider((!scroll) ? GameStatus.listenerVolume : scrollFloat, 0f, 1f);
		AudioListener.volume = GameStatus.listenerVolume;
		GUILayout.Label(RuntimeServices.op_Addition("Music volume: ", GameStatus.musicVolume.ToString("f1")));
		scrollFloat = GameStatus.musicVolume;
		GameStatus.musicVolume = GUILayout.HorizontalSlider((!scroll) ? GameStatus.musicVolume : scrollFloat, 0f, 1f);
	}

	public virtual void Qualities()
	{
		Resolution[] resolutions = Screen.resolutions;
		// The resolution list is shown only when the device reports more than one resolution, or
		// in the editor.
		if (resolutions.Length > 1 || Application.isEditor)
		{
			if (!Screen.fullScreen)
			{
				GUILayout.Label("Select fullscreen resolution:");
			}
			else
			{
				GUILayout.Label("Select resolution:");
			}
			scrollPosition2 = GUILayout.BeginScrollView(scrollPosition2, GUILayout.Width(0f), GUILayout.Height(gameStatus.mainMenu.menuHeight * 0.25f));
			int i = 0;
			for (int length = resolutions.Length; i < length; i++)
			{
				if (GUILayout.Button(RuntimeServices.op_Addition(RuntimeServices.op_Addition(resolutions[i].width, "x"), resolutions[i].height)))
				{
					// In a web player or when already fullscreen, the chosen resolution is applied
					// fullscreen; otherwise it is applied windowed. Either way it becomes
					// savedRes.
					if (Screen.fullScreen || IsBrowser())
					{
						Screen.SetResolution(resolutions[i].width, resolutions[i].height, true);
						GameStatus.fullscreenMode = true;
					}
					else
					{
						Screen.SetResolution(resolutions[i].width, resolutions[i].height, false);
						GameStatus.fullscreenMode = false;
					}
					GameStatus.savedRes = resolutions[i];
				}
			}
			GUILayout.EndScrollView();
			if (Screen.fullScreen || GameStatus.fullscreenMode)
			{
				GUILayout.Label(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Fullscreen mode: ", GameStatus.savedRes.width), "x"), GameStatus.savedRes.height));
				if (GUILayout.Button("Exit fullscreen mode"))
				{
					GameStatus.fullscreenMode = false;
					if (Screen.fullScreen)
					{
						Screen.fullScreen = false;
					}
				}
			}
			else
			{
				GUILayout.Label(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Window mode: ", Screen.width), "x"), Screen.height));
				// Switching to fullscreen is not offered in a web player.
				if (!IsBrowser() && GUILayout.Button("Switch to fullscreen mode"))
				{
					GameStatus.fullscreenMode = true;
					Screen.SetResolution(GameStatus.savedRes.width, GameStatus.savedRes.height, true);
				}
			}
		}
		QualityControl();
	}

	/// <summary>
	/// Quality level buttons take effect at once through QualitySettings; the quality level is not
	/// among the keys SaveSettings writes.
	/// </summary>
	public virtual void QualityControl()
	{
		GameStatus.enableLights = GUILayout.Toggle(GameStatus.enableLights, "Enable lights and shadows");
		GameStatus.enableEffects = GUILayout.Toggle(GameStatus.enableEffects, "Enable camera effects");
		string[] names = QualitySettings.names;
		// The loop finds the name of the active quality level for the label.
		for (int i = 0; i < names.Length; i++)
		{
			if (i == QualitySettings.GetQualityLevel())
			{
				GUILayout.Label(RuntimeServices.op_Addition("Quality: ", names[i]));
			}
		}
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Decrease"))
		{
			QualitySettings.DecreaseLevel();
		}
		if (GUILayout.Button("Increase"))
		{
			QualitySettings.IncreaseLevel();
		}
		GUILayout.EndHorizontal();
	}

	public virtual void GameSettings()
	{
		gameStatus.autoAim.autoAiming = GUILayout.Toggle(gameStatus.autoAim.autoAiming, "Autoaiming");
		if (gameStatus.autoAim.autoAiming)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Space(GUI.skin.toggle.fixedWidth * 0.75f);
			GUILayout.BeginVertical();
			gameStatus.autoAim.isSelectable = GUILayout.Toggle(gameStatus.autoAim.isSelectable, "Selectable Mode");
			gameStatus.autoAim.relativeToPlayer = GUILayout.Toggle(gameStatus.autoAim.relativeToPlayer, "Autoaiming relative to Player");
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
		}
		if (gameStatus.showRadarMenu)
		{
			GameStatus.showRadar = GUILayout.Toggle(GameStatus.showRadar, "Show Radar");
			if (GameStatus.showRadar)
			{
				GUILayout.BeginHorizontal();
				GUILayout.Space(GUI.skin.toggle.fixedWidth * 0.75f);
				GUILayout.BeginVertical();
				GameStatus.realMode = GUILayout.Toggle(GameStatus.realMode, "Hardcore Realistic Mode");
				GUILayout.EndVertical();
				GUILayout.EndHorizontal();
			}
		}
		GUILayout.Label(RuntimeServices.op_Addition("Camera Sensitivity X: ", GameStatus.mouseSensitivityX.ToString("f1")));
		scrollFloat = GameStatus.mouseSensitivityX;
		// Slider ranges are 3 to 30 for X sensitivity and 1.5 to 15 for Y.
		GameStatus.mouseSensitivityX = GUILayout.HorizontalSlider((!scroll) ? GameStatus.mouseSensitivityX : scrollFloat, 3f, 30f);
		GUILayout.Label(RuntimeServices.op_Addition("Camera Sensitivity Y: ", GameStatus.mouseSensitivityY.ToString("f1")));
		scrollFloat = GameStatus.mouseSensitivityY;
		GameStatus.mouseSensitivityY = GUILayout.HorizontalSlider((!scroll) ? GameStatus.mouseSensitivityY : scrollFloat, 1.5f, 15f);
		// Gyroscope options appear only when the device supports a gyroscope, and all except the
		// headset toggle are hidden while headset mode is on.
		if (!GameStatus.gyroSupported)
		{
			return;
		}
		GameStatus.headsetMode = GUILayout.Toggle(GameStatus.headsetMode, "VR Headset Mode");
		if (GameStatus.headsetMode)
		{
			return;
		}
		GameStatus.useGyro = GUILayout.Toggle(GameStatus.useGyro, "Use Gyroscope");
		if (GameStatus.useGyro)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Space(GUI.skin.toggle.fixedWidth * 0.75f);
			GUILayout.BeginVertical();
			GameStatus.fullVR = GUILayout.Toggle(GameStatus.fullVR, "Virtual Reality Mode");
			if (GameStatus.fullVR)
			{
				GameStatus.fingerRotation = GUILayout.Toggle(GameStatus.fingerRotation, "Allow View Change");
				GUILayout.Label(RuntimeServices.op_Addition("Gyroscope Filter Speed (Max = No Filtering): ", GameStatus.gyroSmoothing.ToString("f2")));
				GameStatus.gyroSmoothing = GUILayout.HorizontalSlider(GameStatus.gyroSmoothing, 0.1f, 1f);
			}
			else
			{
				GUILayout.Label(RuntimeServices.op_Addition("Gyroscope Sensitivity: ", GameStatus.gyroSensitivity.ToString("f1")));
				GameStatus.gyroSensitivity = GUILayout.HorizontalSlider(GameStatus.gyroSensitivity, 1f, 5f);
			}
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
		}
	}

	public virtual void ShowDevice()
	{
		GUILayout.Label(RuntimeServices.op_Addition(RuntimeServices.op_Addition("System memory: ", SystemInfo.systemMemorySize), " MB"));
		// Devices under 420 MB of system memory get a warning box.
		if (SystemInfo.systemMemorySize < 420)
		{
			GUILayout.Label("Not Enough Memory to Run The Game!", "box");
		}
		GUILayout.Label(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Processors Count: ", SystemInfo.processorCount), "\n"), SystemInfo.processorType));
		GUILayout.Label(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Graphics: ", SystemInfo.graphicsDeviceName), " "), SystemInfo.graphicsMemorySize), " MB\n"), SystemInfo.graphicsDeviceVersion), "\n"), SystemInfo.graphicsDeviceVendor));
		GUILayout.Label(RuntimeServices.op_Addition("Gyroscope: ", (!SystemInfo.supportsGyroscope) ? "No" : "Yes"));
		if (!SystemInfo.supportsGyroscope)
		{
			GUILayout.Label("Try To Run The Game On Device With Gyroscope Support!", "box");
		}
		GUILayout.Label(RuntimeServices.op_Addition("Shadows: ", (!SystemInfo.supportsShadows) ? "No" : "Yes"));
		GUILayout.Label(RuntimeServices.op_Addition("Image Effects: ", (!SystemInfo.supportsImageEffects) ? "No" : "Yes"));
		GUILayout.Label(RuntimeServices.op_Addition("Render Textures: ", (!SystemInfo.supportsRenderTextures) ? "No" : "Yes"));
	}

	/// <summary>
	/// Credits page: the text lines, an optional button that opens creditsUrl when it is not empty,
	/// and a row of icons spread out by flexible spaces.
	/// </summary>
	public virtual void ShowCredits()
	{
		BeginPage(gameStatus.mainMenu.menuWidth, gameStatus.mainMenu.menuHeight);
		string[] credits = gameStatus.mainMenu.credits;
		int i = 0;
		for (int length = credits.Length; i < length; i++)
		{
			GUILayout.Label(credits[i]);
		}
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (gameStatus.mainMenu.creditsUrl != string.Empty && GUILayout.Button(gameStatus.mainMenu.creditsButtonText))
		{
			Application.OpenURL(gameStatus.mainMenu.creditsUrl);
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		int j = 0;
		Texture[] creditIcons = gameStatus.mainMenu.creditIcons;
		for (int length = creditIcons.Length; j < length; j++)
		{
			GUILayout.FlexibleSpace();
			GUILayout.Label(creditIcons[j]);
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		EndPage();
	}

	/// <summary>
	/// Shows the current task in a message dialog with no callback and passes it to the button
	/// controller's SetNewTask; an empty task does nothing.
	/// </summary>
	public virtual void ShowTask()
	{
		if (GameStatus.currLevelTask == string.Empty)
		{
			return;
		}
		Dialog("Current Task", new string[1]
		{
			GameStatus.currLevelTask
		}, null, null);
		StartCoroutine(LevelStatus.buttonController.SetNewTask(GameStatus.currLevelTask, false, 0.0f));
	}

	/// <summary>
	/// Opens a message dialog unless one is already showing, in which case the call is ignored.
	/// func is sent to script on Ok, and script may be null.
	/// </summary>
	public virtual void Dialog(string title, string[] text, string func, GameObject script)
	{
		if (!showDialog)
		{
			dialog = false;
			dialogTitle = title;
			dialogText = text;
			dialogFunction = func;
			dialogScript = script;
			Screen.lockCursor = false;
			HideGUI(true);
			showDialog = true;
			recruitNumber = -2;
			StartCoroutine(Skip());
		}
	}

	/// <summary>
	/// index -2 draws the message lines. Any other value draws recruit commands, each applied to
	/// the recruit at that index or to all when -1. After a command the matching voice line plays
	/// and the dialog closes.
	/// </summary>
	public virtual void ShowDialog(int index)
	{
		BeginPage(gameStatus.mainMenu.menuWidth * 0.75f, gameStatus.mainMenu.menuHeight * ((index != -2) ? 1f : 0.75f));
		if (index == -2)
		{
			int i = 0;
			for (int length = dialogText.Length; i < length; i++)
			{
				GUILayout.Label(dialogText[i]);
			}
		}
		else
		{
			int j = 0;
			if (GUILayout.Button("Move to ..."))
			{
				// "Move to ..." only arms showDestination; the move itself is sent by Update on
				// the next click on the navmesh.
				StartCoroutine(LevelStatus.playerSpeech.SayCommand(1, index));
				CloseDialog();
				Screen.lockCursor = false;
				showDestination = true;
			}
			if (GUILayout.Button("Return To Formation"))
			{
				j = 0;
				while (j < LevelStatus.recruitFriend.recruitedFriends.Count)
				{
					if (LevelStatus.recruitFriend.recruitedFriends[j] != null && (index == -1 || j == index))
					{
						LevelStatus.recruitFriend.recruitedFriends[j].CommandReturn();
					}
					j++;
				}
				StartCoroutine(LevelStatus.playerSpeech.SayCommand(2, index));
				CloseDialog();
			}
			if (GUILayout.Button("Cease Fire"))
			{
				j = 0;
				while (j < LevelStatus.recruitFriend.recruitedFriends.Count)
				{
					if (LevelStatus.recruitFriend.recruitedFriends[j] != null && (index == -1 || j == index))
					{
						LevelStatus.recruitFriend.recruitedFriends[j].CommandCeaseFire();
					}
					j++;
				}
				StartCoroutine(LevelStatus.playerSpeech.SayCommand(3, index));
				CloseDialog();
			}
			if (GUILayout.Button("Fire At Will"))
			{
				j = 0;
				while (j < LevelStatus.recruitFriend.recruitedFriends.Count)
				{
					if (LevelStatus.recruitFriend.recruitedFriends[j] != null && (index == -1 || j == index))
					{
						LevelStatus.recruitFriend.recruitedFriends[j].CommandFireAtWill();
					}
					j++;
				}
				StartCoroutine(LevelStatus.playerSpeech.SayCommand(4, index));
				CloseDialog();
			}
			if (GUILayout.Button("Dismiss"))
			{
				j = 0;
				while (j < LevelStatus.recruitFriend.recruitedFriends.Count)
				{
					if (LevelStatus.recruitFriend.recruitedFriends[j] != null && (index == -1 || j == index))
					{
						LevelStatus.recruitFriend.recruitedFriends[j].Dismiss();
						LevelStatus.recruitFriend.recruitedFriends[j].isRecruit = false;
						LevelStatus.recruitFriend.recruitedFriends[j].minDistanceToPlayer = LevelStatus.recruitFriend.recruitDistance;
						LevelStatus.recruitFriend.recruitedFriends[j].maxDistanceToPlayer = LevelStatus.recruitFriend.recruitDistance;
						LevelStatus.recruitFriend.recruitedFriends[j].playerLostDistance = LevelStatus.recruitFriend.recruitDistance;
						if (index != -1)
						{
							LevelStatus.recruitFriend.recruitedFriends.RemoveAt(j);
						}
					}
					j++;
				}
				// Dismissing all recruits also empties the list and clears activated on the
				// recruit controller.
				if (index == -1)
				{
					LevelStatus.recruitFriend.recruitedFriends.Clear();
					LevelStatus.recruitFriend.activated = false;
				}
				StartCoroutine(LevelStatus.playerSpeech.SayCommand(5, index));
				CloseDialog();
			}
		}
		EndPage();
	}

	/// <summary>
	/// Relocks the cursor, shows the HUD again and starts Skip so the closing press is not reused.
	/// </summary>
	public virtual void CloseDialog()
	{
		showDialog = false;
		dialogScript = null;
		Screen.lockCursor = true;
		HideGUI(false);
		StartCoroutine(Skip());
	}

	/// <summary>
	/// Coroutines resume after all Update calls, so skip stays true for the rest of this frame and
	/// through the next frame's Update.
	/// </summary>
	public virtual IEnumerator Skip()
	{
		skip = true;
		yield return null;
		skip = false;
	}

	public virtual void HideGUI(bool hide)
	{
		hideGUI = hide;
		for (int i = 0; i < hideScripts.Length; i++)
		{
			hideScripts[i].DidPause(hide);
		}
	}

	/// <summary>
	/// Waits 3 seconds of scaled time, then opens the Main page in game-over mode, which offers
	/// only the options allowed after game over.
	/// </summary>
	public virtual IEnumerator GameOver()
	{
		yield return new WaitForSeconds(3f);
		gameOver = true;
		PauseGame();
	}

	/// <summary>
	/// When IsLegal fails, a fixed notice is drawn in a 130 by 30 box in the bottom-right corner.
	/// </summary>
	public virtual void ShowLegal()
	{
		if (!IsLegal())
		{
			GUI.Label(new Rect(Screen.width / GameStatus.guiMult - 130f, Screen.height / GameStatus.guiMult - 30f, 130f, 30f), "gamesite.example");
		}
	}

	/// <summary>
	/// Yielding a bool waits one frame. The level name then appears 1 second after the intro ends
	/// and stays for 5 seconds.
	/// </summary>
	public virtual IEnumerator ShowLevelName()
	{
		yield return Time.timeSinceLevelLoad > 0;
		while (LevelStatus.introDuration > 0)
		{
			yield return null;
		}
		yield return new WaitForSeconds(1f);
		showLevelName = true;
		yield return new WaitForSeconds(5f);
		showLevelName = false;
	}

	public virtual bool IsGamePaused()
	{
		return isMainMenu || Time.timeScale == 0f;
	}

	/// <summary>
	/// Outside a web player this is always true; inside one, the page's absolute URL must start
	/// with a fixed prefix.
	/// </summary>
	public virtual bool IsLegal()
	{
		return !IsBrowser() || Application.absoluteURL.StartsWith("http://gamesite.example/");
	}

	public static bool IsDashboard()
	{
		return Application.platform == RuntimePlatform.OSXDashboardPlayer;
	}

	public static bool IsBrowser()
	{
		return Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer;
	}

	/// <summary>
	/// Losing focus pauses the game, which also unlocks the cursor and opens the Main page.
	/// </summary>
	public virtual void OnApplicationFocus(bool focusStatus)
	{
		if (!focusStatus)
		{
			PauseGame();
		}
	}

	/// <summary>
	/// Audio is muted while the application is paused by the system.
	/// </summary>
	public virtual void OnApplicationPause(bool pause)
	{
		AudioListener.pause = pause;
	}

	/// <summary>
	/// Quitting from a resumed or endless quest-mode game calls SetCurrKeys the same way leaving
	/// through the menu does.
	/// </summary>
	public virtual void OnApplicationQuit()
	{
		if (!isMainMenu && !gameStatus.arcadeMode && (gameStatus.resumeGame || gameStatus.endless))
		{
			gameStatus.SetCurrKeys(!gameStatus.endless);
		}
	}
}
