/*
 * Builds complete level scenes and checks how the level controller counts, unlocks, opens gates,
 * runs intros, switches cameras and ends the game. LevelScene.Level resets the static GameStatus
 * fields before every scene, because those statics outlive each test. It then creates the game
 * status, pause menu, player, camera and info text before handing the LevelStatus to the test's
 * setup delegate. Tests then step frames and read results from the static LevelStatus and
 * GameStatus fields, the info text and object activity.
 */
using System;
using UnityEngine;
using Xunit;

public abstract class LevelScene : SceneTest
{
	/// <summary>
	/// Static so that the setup lambdas run by Load can store into them; each call to Level
	/// overwrites them.
	/// </summary>
	protected static LevelStatus level;
	protected static Player player;
	protected static GameStatus gameStatus;
	protected static GUIText info;

	// A level as the game builds one: GameStatus, the pause menu, the player with his camera and HUD
	// info text, and the LevelStatus that extra sets up.
	protected static void Level(Action<LevelStatus> extra) { Level(extra, typeof(FPSCamera)); }
	/// <summary>
	/// Sets the game type from the camera component passed in, so a TPSCamera gives a third-person
	/// level.
	/// </summary>
	protected static void Level(Action<LevelStatus> extra, Type camera)
	{
		GameStatus.gameType = camera == typeof(FPSCamera) ? GameType.FirstPerson : GameType.ThirdPerson;
		GameStatus.headsetMode = false;
		GameStatus.currLevelIndex = 0;
		GameStatus.currQuestIndex = -1;
		// These counters are static and carry over between tests, so each level starts from zero.
		GameStatus.enemiesKilled = GameStatus.bossesKilled = GameStatus.itemsFound = GameStatus.levelScore = GameStatus.negativeScore = 0;
		Load(() =>
		{
			gameStatus = new GameObject("GameStatus").AddComponent<GameStatus>();
			// One level with one quest keeps indexing into levels and quests valid during setup.
			gameStatus.levels = new[] { new Levels { quests = new[] { new Quests() } } };
			new GameObject("PauseMenu").AddComponent<PauseMenuGUI>();
			GameObject p = new GameObject("Player", typeof(AudioSource), typeof(CharacterController));
			p.tag = "Player";
			GameObject cam = new GameObject("Camera", typeof(Camera), camera);
			cam.tag = "MainCamera";
			cam.transform.parent = p.transform;
			info = new GameObject("Info", typeof(GUIText), typeof(TimedFadeText)).guiText;
			// Gives the info text a material; TimedFadeText disables itself without one.
			info.material = new Material();
			player = p.AddComponent<Player>();
			player.weapons = new[] { new Weapons() };
			player.currentWeapon = 0;
			// Routes HUD messages to this text, so tests can read info.text for level messages.
			player.playerGUI.infoTextGUI = info;
			level = new GameObject("Level").AddComponent<LevelStatus>();
			// The test's changes run inside the same Load, before the scene starts.
			extra(level);
		});
	}

	/// <summary>
	/// Makes a disabled spawner of type T that is set up to spawn number copies of enemy but never
	/// runs.
	/// </summary>
	protected static GameObject Spawns<T>(string name, GameObject enemy, int number) where T : MonoBehaviour
	{
		GameObject go = new GameObject(name);
		T spawner = go.AddComponent<T>();
		// Disabled so no enemies spawn during the test; the level still counts what the spawner is
		// set up to create.
		spawner.enabled = false;
		// T is only known to be a MonoBehaviour, so the spawner fields are set by reflection; the
		// first prefab slot is left null.
		typeof(T).GetField("enemyPrefab").SetValue(spawner, new[] { null, enemy });
		typeof(T).GetField("numberOfEnemies").SetValue(spawner, number);
		return go;
	}
}

public class LevelTests : LevelScene
{
	[Fact]
	public void Level_setup_and_counting()
	{
		GameObject soldier = Host.Prefab("Soldier"), mech = Host.Prefab("Mech");
		soldier.AddComponent<CharacterDamage>();
		// Mechs count as bosses, so the 2 mass-spawned mechs add to both the enemy and the boss
		// counts.
		mech.AddComponent<DamageReceiver>().isBoss = true;
		GameObject gateCam = null, goal = null, friend = null;
		GameStatus.listenerVolume = 0.5f;
		Level(l =>
		{
			Spawns<EnemyRespawn>("Spawn", soldier, 4);
			Spawns<EnemyMassRespawn>("Mass spawn", mech, 2);
			// One health pickup and three item pickups; only the item pickups count toward items
			// on the level.
			for (int i = 0; i < 4; i++) new GameObject("Pickup").AddComponent<Pickup>().pickupType = i == 0 ? PickupType.Health : PickupType.Item;
			friend = new GameObject("Friend", typeof(FriendlyAI));
			friend.tag = "Friend";
			friend.GetComponent<FriendlyAI>().enabled = false;
			l.levelNameToShow = "Docks";
			l.maxFriendsOnLevel = 3;
			l.needToFindAllItems = true;
			l.gate.gateCamera = (gateCam = new GameObject("Gate camera", typeof(Camera))).transform;
			l.levelGoal = goal = new GameObject("Goal");
		});
		Assert.Same(player, LevelStatus.player);
		Assert.NotNull(LevelStatus.pauseMenu);
		Assert.Same(player.camTransform, LevelStatus.currCamera);
		Assert.Equal("Docks", GameStatus.currentLevelName);
		// Enemies 4 + 2 = 6, bosses 2 (the mechs), items 3 (the pickups other than health).
		Assert.Equal(new[] { 6, 2, 3 }, new[] { GameStatus.enemiesOnLevel, GameStatus.bossesOnLevel, GameStatus.itemsOnLevel });
		Assert.Equal(3, LevelStatus.maxFriends);
		// The gate camera and level goal start inactive until the level unlocks or the gate opens.
		Assert.False(gateCam.activeSelf || goal.activeSelf);
		Assert.False(level.unlocked);
		Host.Frames(20);
		// The listener volume set before loading is applied to the AudioListener within the first
		// frames.
		Assert.Equal(0.5f, AudioListener.volume);
		Assert.False(LevelStatus.fight);
		// Once a friend has been detected, the level is expected to enter the fight state within
		// 25 frames.
		friend.GetComponent<FriendlyAI>().wasDetected = true;
		Host.Frames(25);
		Assert.True(LevelStatus.fight);
		NoExceptions();
	}

	[Fact]
	public void Level_setup_for_a_third_person_player()
	{
		Level(l =>
		{
			player.GetComponentInChildren<TPSCamera>().enabled = false;
			// When enemiesOnLevel is given directly, that value is used as the level's enemy
			// count.
			l.enemiesOnLevel = 4;
		}, typeof(TPSCamera));
		Assert.Same(player.camTransform, LevelStatus.currCamera);
		Assert.Equal(4, GameStatus.enemiesOnLevel);
		NoExceptions();
	}

	[Fact]
	public void Level_goals_exit_unlock_level_completed()
	{
		GameObject exit = null, goal = null;
		Transform unlockCam = null;
		Host.Scene("Score", () => new GameObject("Score screen"));
		GameStatus.totalEnemiesKilled = 0;
		Level(l =>
		{
			l.needToKillAllEnemies = true;
			l.enemiesOnLevel = 2;
			l.exitGateway = exit = new GameObject("Exit", typeof(AudioSource));
			// The clip is one second long and plays through a temporary "One shot audio" object.
			l.unlockedGateSound = new AudioClip("unlock", 1f);
			l.unlockedGateCamera = unlockCam = new GameObject("Unlock camera", typeof(Camera)).transform;
			l.levelGoal = goal = new GameObject("Goal");
			// With useLevelGoal off, unlocking activates the goal, and the level later completes
			// after the return key.
			l.useLevelGoal = false;
		});
		Host.Frames(2);
		GameStatus.enemiesKilled = 1;
		Host.Frames(5);
		// One kill of two is not enough to unlock.
		Assert.False(level.unlocked);
		GameStatus.enemiesKilled = 2;
		Host.Frames(1);
		Assert.True(level.unlocked);
		// Unlocking deactivates the exit gateway and activates the goal.
		Assert.False(exit.activeSelf);
		Assert.True(goal.activeSelf);
		Assert.Equal("Exit Unlocked", info.text);
		Assert.True(GameObject.Find("One shot audio").audio.isPlaying);
		// The unlock shot switches to the unlock camera and hides the HUD until the player
		// confirms.
		Assert.Same(unlockCam, LevelStatus.currCamera);
		Assert.True(LevelStatus.pauseMenu.hideGUI);
		Host.Frames(60);
		// The cutaway has no time limit; it is still showing 60 frames later.
		Assert.True(LevelStatus.pauseMenu.hideGUI);
		Host.Press("return");
		Host.Frames(2);
		Assert.False(LevelStatus.pauseMenu.hideGUI);
		Assert.Same(player.camTransform, LevelStatus.currCamera);
		Assert.True(player.camTransform.gameObject.activeSelf);
		Assert.Equal("Level Completed", info.text);
		Host.Frames(90);
		// Game over is expected between 92 and 112 frames after completion.
		Assert.False(LevelStatus.pauseMenu.gameOver);
		Host.Frames(20);
		Assert.True(LevelStatus.pauseMenu.gameOver);
		// The level's kills are added to the running total when the level ends.
		Assert.Equal(2, GameStatus.totalEnemiesKilled);
		Host.Frames(100);
		// After game over the score scene is loaded.
		Assert.Equal("Score", Application.loadedLevelName);
		NoExceptions();
	}

	[Fact]
	public void Gate_opening()
	{
		GameObject gate = null;
		Transform gateCam = null;
		Level(l =>
		{
			l.needToKillAllEnemies = true;
			l.enemiesOnLevel = 5;
			// The gate needs 2 items; needToKillAllEnemies with 5 enemies keeps the level itself
			// locked.
			l.itemsNeeded = 2;
			l.gate.gateType = GateType.AllItemsFound;
			l.gate.gateObject = gate = new GameObject("Gate", typeof(AudioSource), typeof(Animation));
			gate.animation.clip = new AnimationClip { name = "open" };
			gate.audio.clip = new AudioClip("hum", 10f);
			l.gate.gateSound = new AudioClip("gate", 1f);
			l.gate.gateCamera = gateCam = new GameObject("Gate camera", typeof(Camera)).transform;
			l.gate.gateTime = 1f;
		});
		gate.audio.Play();
		Host.Frames(2);
		GameStatus.itemsFound = 1;
		Host.Frames(2);
		Assert.False(level.gate.gateUsed);
		GameStatus.itemsFound = 2;
		Host.Frames(1);
		// Reaching the item count opens the gate: the hum stops, "open" plays and the gate camera
		// takes over.
		Assert.True(level.gate.gateUsed);
		Assert.False(gate.audio.isPlaying);
		Assert.True(gate.animation.IsPlaying("open"));
		Assert.True(GameObject.Find("One shot audio"));
		Assert.Equal("Gate Opened", info.text);
		Assert.Same(gateCam, LevelStatus.currCamera);
		Assert.True(LevelStatus.pauseMenu.hideGUI);
		// 52 frames ≈ 1.04 s, just past the 1 s gateTime, so control returns to the player camera.
		Host.Frames(52);
		Assert.Same(player.camTransform, LevelStatus.currCamera);
		Assert.False(LevelStatus.pauseMenu.hideGUI);
		// Opening the gate does not unlock the level; that still needs all 5 kills.
		Assert.False(level.unlocked);
		NoExceptions();
	}

	[Fact]
	public void Gate_opens_once_the_counts_reach_the_level_totals()
	{
		GameObject gate = null;
		Level(l =>
		{
			l.needToOpenAllDoors = true;
			l.itemsNeeded = 9;
			l.enemiesOnLevel = 2;
			l.bossesOnLevel = 1;
			l.gate.gateType = GateType.AllEnemiesKilled;
			l.gate.gateObject = gate = new GameObject("Gate");
		});
		Host.Frames(2);
		GameStatus.enemiesKilled = 3;
		Host.Frames(2);
		// Three kills already meet the 2 regular enemies, but the gate stays because the boss is
		// still alive.
		Assert.True(gate.activeSelf);
		GameStatus.bossesKilled = 1;
		Host.Frames(2);
		Assert.False(gate.activeSelf);
		// A new Gate replaces the old one to test the item rule with fresh state.
		level.gate = new Gate { gateType = GateType.AllItemsFound, gateObject = gate = new GameObject("Gate 2") };
		GameStatus.itemsFound = 8;
		Host.Frames(2);
		GameStatus.itemsFound += 2;
		// 8 + 2 = 10 passes the 9 needed, so overshooting the count still opens the gate.
		Host.Frames(2);
		Assert.False(gate.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void Level_intro_and_intro_level_streaming()
	{
		GameObject bar = Host.Prefab("Progress bar");
		bar.AddComponent<GUITexture>().pixelInset = new Rect(10, 0, 200, 20);
		LevelStatus intro = null;
		Host.Scene("Level01", () => new GameObject("Level01 ground"));
		Load(() =>
		{
			new GameObject("Camera", typeof(Camera)).tag = "MainCamera";
			intro = new GameObject("Intro").AddComponent<LevelStatus>();
			intro.intro.introType = IntroType.IntroMovie;
			intro.intro.isIntroLevel = true;
			intro.intro.introProgressBarPrefab = bar;
			// The expected guiMult of 2 is the screen size over this 512x384 reference.
			intro.intro.originalRes = new Vector2(512, 384);
		});
		Assert.Equal(2f, intro.intro.guiMult);
		// The prefab's inset (10, 0, 200, 20) is doubled by guiMult.
		Assert.Equal(new Rect(20, 0, 400, 40), intro.intro.progressBarGUI.pixelInset);
		Assert.False(intro.intro.progressBarGUI.enabled);
		Host.Frames(2);
		Assert.Contains("Handheld.PlayFullScreenMovie Intro.mp4", Host.Log);
		Assert.Equal("Downloaded 100%", Host.Controls[0].text);
		// At 100% the bar spans its full width: 20 + 400 = 420.
		Assert.Equal(420f, intro.intro.progressBarGUI.pixelInset.xMax);
		Host.Frames(60);
		Assert.Equal("Level01", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("Level01 ground"));
		NoExceptions();
	}

	[Fact]
	public void Intro_level_goes_on_to_the_next_level_of_the_game()
	{
		Transform introCam = null;
		Host.Scene("Level01", () => new GameObject("Level01 ground"));
		GameStatus.currLevelIndex = 0;
		Load(() =>
		{
			GameStatus gs = new GameObject("GameStatus").AddComponent<GameStatus>();
			// The intro is level index 0, so the next level is entry 1, "Level01".
			gs.levels = new[] { new Levels { level = "Intro", quests = new Quests[0] }, new Levels { level = "Level01", quests = new Quests[0] } };
			LevelStatus intro = new GameObject("Intro").AddComponent<LevelStatus>();
			intro.intro.introType = IntroType.IntroCamera;
			intro.intro.isIntroLevel = true;
			// 0.5 s is 25 frames; by 35 frames the next level is chosen.
			intro.intro.introTime = 0.5f;
			intro.intro.introCamera = introCam = new GameObject("Intro camera", typeof(Camera)).transform;
		});
		Host.Frames(5);
		Assert.Same(introCam, LevelStatus.currCamera);
		Host.Frames(30);
		Assert.Equal("Level01", GameStatus.nextLevel);
		Host.Frames(60);
		Assert.Equal("Level01", Application.loadedLevelName);
		NoExceptions();
	}

	[Fact]
	public void Level_intro_camera_hides_the_player_until_skipped()
	{
		Transform introCam = null;
		Level(l =>
		{
			l.intro.introType = IntroType.IntroCamera;
			l.intro.introCamera = introCam = new GameObject("Intro camera", typeof(Camera), typeof(Animation)).transform;
			// The intro length comes from the animation clip's 3 s.
			introCam.animation.clip = new AnimationClip { name = "fly", length = 3f };
		});
		Assert.True(introCam.gameObject.activeSelf);
		Host.Frames(2);
		Assert.Same(introCam, LevelStatus.currCamera);
		Assert.True(introCam.animation.IsPlaying("fly"));
		Assert.True(LevelStatus.introIsPlaying && player.hidePlayer && LevelStatus.pauseMenu.hideGUI);
		// The range allows for the time already elapsed while the intro plays.
		Assert.InRange(LevelStatus.introDuration, 2.9f, 3f);
		// The Action button skips the intro, restoring the player, HUD and camera and deactivating
		// the intro camera.
		Host.Press("Action");
		Host.Frames(2);
		Assert.False(LevelStatus.introIsPlaying || player.hidePlayer || LevelStatus.pauseMenu.hideGUI);
		Assert.Same(player.camTransform, LevelStatus.currCamera);
		Assert.False(introCam.gameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void Level_money_and_negative_score()
	{
		GameObject goal = null;
		Level(l =>
		{
			l.scoreNeeded = 100;
			l.levelGoal = goal = new GameObject("Goal");
			l.negativeScore.negativeScoreNeeded = -3;
		});
		Host.Frames(2);
		// Positive scores show a "Money +" message; the goal needs 100.
		level.LevelScore(60, true);
		Assert.Equal("Money + 60", info.text);
		Assert.False(goal.activeSelf);
		level.LevelScore(50, true);
		Assert.Equal(110, GameStatus.levelScore);
		// 60 + 50 = 110 reaches the 100 needed, so the goal activates and the exit message
		// replaces the money message.
		Assert.True(goal.activeSelf);
		Assert.Equal("Exit Unlocked", info.text);
		level.LevelScore(30, true);
		Assert.Equal("Money + 30", info.text);
		level.LevelScore(-1, true);
		Assert.Equal("Negative score", info.text);
		// The negative total reaches -1 + -2 = -3, the threshold, which ends the level with a
		// message.
		level.LevelScore(-2, false);
		Assert.Equal(-3, GameStatus.negativeScore);
		Assert.Equal("Too many innocents killed", info.text);
		// Game over comes between 148 and 152 frames later, about 3 s, and freezes time.
		Host.Frames(148);
		Assert.False(LevelStatus.pauseMenu.gameOver);
		Host.Frames(4);
		Assert.True(LevelStatus.pauseMenu.gameOver);
		Assert.Equal(0f, Time.timeScale);
		NoExceptions();
	}

	[Fact]
	public void Camera_switching()
	{
		GameObject rig = null;
		Camera left = null, right = null;
		Level(l =>
		{
			rig = new GameObject("Diver camera", typeof(AudioSource), typeof(Animation));
			// The rig sits at y = -20, below the water level of -10, so the underwater audio
			// applies once it is the active camera.
			rig.transform.position = new Vector3(0, -20, 0);
			rig.animation.clip = new AnimationClip { name = "dive" };
			left = new GameObject("Left", typeof(Camera)).camera;
			right = new GameObject("Right", typeof(Camera), typeof(PauseMenuEffect)).camera;
			right.tag = "MainCamera";
			left.transform.parent = right.transform.parent = rig.transform;
			UnderwaterEffects water = new GameObject("Water").AddComponent<UnderwaterEffects>();
			water.waterLevel = -10;
			water.disableEffects = new string[0];
			water.uAudio = new AudioClip("bubbles", 5f);
		});
		GameStatus.enableEffects = true;
		GameStatus.pauseEffect = "PauseMenuEffect";
		Host.Frames(2);
		// Switching cameras deactivates the player camera and plays the rig's animation.
		level.ChangeCamera(rig.transform);
		Assert.False(player.camTransform.gameObject.activeSelf);
		Assert.True(rig.activeSelf && rig.animation.IsPlaying("dive"));
		// Outside headset mode only the MainCamera-tagged camera renders, full screen, with its
		// pause effect off.
		Assert.Equal(new Rect(0, 0, 1, 1), right.rect);
		Assert.False(left.gameObject.activeSelf || right.GetComponent<PauseMenuEffect>().enabled);
		Host.Frames(1);
		// Underwater, the rig's audio is switched to the bubbles clip on the next frame.
		Assert.Equal("bubbles", rig.audio.clip.name);
		Assert.True(rig.audio.isPlaying);
		GameStatus.headsetMode = true;
		level.ChangeCamera(rig.transform);
		// In headset mode the two cameras split the screen into left and right halves.
		Assert.Equal(new Rect(0.5f, 0, 0.5f, 1), right.rect);
		Assert.Equal(new Rect(0, 0, 0.5f, 1), left.rect);
		Assert.True(left.gameObject.activeSelf);
		Time.timeScale = 0f;
		// While paused, headset mode falls back to one full-screen camera with the pause effect
		// on.
		level.ChangeCamera(rig.transform);
		Assert.Equal(new Rect(0, 0, 1, 1), right.rect);
		Assert.False(left.gameObject.activeSelf);
		Assert.True(right.GetComponent<PauseMenuEffect>().enabled);
		NoExceptions();
	}
}

// The pause image effect that GameStatus.pauseEffect names on a camera.
public class PauseMenuEffect : MonoBehaviour { }
