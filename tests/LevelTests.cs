using System;
using UnityEngine;
using Xunit;

public class LevelTests : SceneTest
{
	protected static LevelStatus level;
	protected static Player player;
	protected static GameStatus gameStatus;
	protected static GUIText info;

	// A level as the game builds one: GameStatus, the pause menu, the player with his camera and HUD
	// info text, and the LevelStatus that extra sets up.
	protected static void Level(Action<LevelStatus> extra)
	{
		GameStatus.gameType = GameType.FirstPerson;
		GameStatus.enemiesKilled = GameStatus.bossesKilled = GameStatus.itemsFound = GameStatus.levelScore = GameStatus.negativeScore = 0;
		Load(() =>
		{
			gameStatus = new GameObject("GameStatus").AddComponent<GameStatus>();
			new GameObject("PauseMenu").AddComponent<PauseMenuGUI>();
			GameObject p = new GameObject("Player", typeof(AudioSource), typeof(CharacterController));
			p.tag = "Player";
			GameObject cam = new GameObject("Camera", typeof(Camera), typeof(FPSCamera));
			cam.tag = "MainCamera";
			cam.transform.parent = p.transform;
			info = new GameObject("Info", typeof(GUIText), typeof(TimedFadeText)).guiText;
			info.material = new Material();
			player = p.AddComponent<Player>();
			player.playerGUI.infoTextGUI = info;
			level = new GameObject("Level").AddComponent<LevelStatus>();
			extra(level);
		});
	}

	static GameObject Spawns<T>(string name, GameObject enemy, int number) where T : MonoBehaviour
	{
		GameObject go = new GameObject(name);
		T spawner = go.AddComponent<T>();
		spawner.enabled = false;
		typeof(T).GetField("enemyPrefab").SetValue(spawner, new[] { null, enemy });
		typeof(T).GetField("numberOfEnemies").SetValue(spawner, number);
		return go;
	}

	[Fact]
	public void Level_setup_and_counting()
	{
		GameObject soldier = Host.Prefab("Soldier"), mech = Host.Prefab("Mech");
		soldier.AddComponent<CharacterDamage>();
		mech.AddComponent<DamageReceiver>().isBoss = true;
		GameObject gateCam = null, goal = null, friend = null;
		GameStatus.listenerVolume = 0.5f;
		Level(l =>
		{
			Spawns<EnemyRespawn>("Spawn", soldier, 4);
			Spawns<EnemyMassRespawn>("Mass spawn", mech, 2);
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
		Assert.Equal(new[] { 6, 2, 3 }, new[] { GameStatus.enemiesOnLevel, GameStatus.bossesOnLevel, GameStatus.itemsOnLevel });
		Assert.Equal(3, LevelStatus.maxFriends);
		Assert.False(gateCam.activeSelf || goal.activeSelf);
		Assert.False(level.unlocked);
		Host.Frames(20);
		Assert.Equal(0.5f, AudioListener.volume);
		Assert.False(LevelStatus.fight);
		friend.GetComponent<FriendlyAI>().wasDetected = true;
		Host.Frames(25);
		Assert.True(LevelStatus.fight);
		NoExceptions();
	}

	[Fact]
	public void Level_goals_exit_unlock_level_completed()
	{
		GameObject exit = null, goal = null;
		Transform unlockCam = null;
		Level(l =>
		{
			l.needToKillAllEnemies = true;
			l.enemiesOnLevel = 2;
			l.exitGateway = exit = new GameObject("Exit", typeof(AudioSource));
			l.unlockedGateSound = new AudioClip("unlock", 1f);
			l.unlockedGateCamera = unlockCam = new GameObject("Unlock camera", typeof(Camera)).transform;
			l.levelGoal = goal = new GameObject("Goal");
			l.useLevelGoal = false;
		});
		Host.Frames(2);
		GameStatus.enemiesKilled = 1;
		Host.Frames(5);
		Assert.False(level.unlocked);
		GameStatus.enemiesKilled = 2;
		Host.Frames(1);
		Assert.True(level.unlocked);
		Assert.False(exit.activeSelf);
		Assert.True(goal.activeSelf);
		Assert.Equal("Exit Unlocked", info.text);
		Assert.True(GameObject.Find("One shot audio").audio.isPlaying);
		Assert.Same(unlockCam, LevelStatus.currCamera);
		Assert.True(LevelStatus.pauseMenu.hideGUI);
		Host.Frames(60);
		Assert.True(LevelStatus.pauseMenu.hideGUI);
		Host.Press("return");
		Host.Frames(2);
		Assert.False(LevelStatus.pauseMenu.hideGUI);
		Assert.Same(player.camTransform, LevelStatus.currCamera);
		Assert.True(player.camTransform.gameObject.activeSelf);
		Assert.Equal("Level Completed", info.text);
		Host.Frames(90);
		Assert.False(LevelStatus.pauseMenu.gameOver);
		Host.Frames(20);
		Assert.True(LevelStatus.pauseMenu.gameOver);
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
		Assert.True(level.gate.gateUsed);
		Assert.False(gate.audio.isPlaying);
		Assert.True(gate.animation.IsPlaying("open"));
		Assert.True(GameObject.Find("One shot audio"));
		Assert.Equal("Gate Opened", info.text);
		Assert.Same(gateCam, LevelStatus.currCamera);
		Assert.True(LevelStatus.pauseMenu.hideGUI);
		Host.Frames(52);
		Assert.Same(player.camTransform, LevelStatus.currCamera);
		Assert.False(LevelStatus.pauseMenu.hideGUI);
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
		Assert.True(gate.activeSelf);
		GameStatus.bossesKilled = 1;
		Host.Frames(2);
		Assert.False(gate.activeSelf);
		level.gate = new Gate { gateType = GateType.AllItemsFound, gateObject = gate = new GameObject("Gate 2") };
		GameStatus.itemsFound = 8;
		Host.Frames(2);
		GameStatus.itemsFound += 2;
		Host.Frames(2);
		Assert.False(gate.activeSelf);
		NoExceptions();
	}
}
