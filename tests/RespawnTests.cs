/*
 * Drives EnemyRespawn, EnemyMassRespawn, Spawner pools and Respawn checkpoints in a small level
 * and checks when units appear, disappear or get culled, and how they are counted. World builds
 * the level around the player, with a camera 1.5 m up and an inactive sky whose time the
 * conditional spawners read. Soldier makes prefabs whose Heard component records the messages a
 * unit receives, and Group places a single-prefab spawner at the origin. The tests move the
 * player, change the sky time, send lethal damage and step frames, then assert on each spawner's
 * arr list and on LevelStatus's alive counts.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RespawnTests : SceneTest
{
	// The level of DamageTests, seen through the player's camera, with its sky.
	static GameObject World(Vector3 playerAt)
	{
		GameObject player = DamageTests.Level(playerAt);
		GameObject camera = new GameObject("Camera");
		camera.transform.parent = player.transform;
		camera.transform.localPosition = new Vector3(0, 1.5f, 0);
		// Setting the level's current camera here gives the spawners a view transform to measure
		// from.
		LevelStatus.currCamera = camera.transform;
		GameObject sky = new GameObject("Sky");
		// The sky stays inactive so its time only changes when a test sets it.
		sky.SetActive(false);
		LevelStatus.skySystem = sky.AddComponent<MobileSkySystem>();
		return player;
	}

	static GameObject Soldier(string name, bool enemy)
	{
		GameObject prefab = Host.Prefab(name);
		prefab.AddComponent<CharacterController>();
		prefab.AddComponent<AudioSource>();
		prefab.AddComponent<CharacterDamage>().isEnemy = enemy;
		prefab.AddComponent<Heard>();
		prefab.tag = enemy ? "Enemy" : "Friend";
		return prefab;
	}

	static GameObject Point(Vector3 at)
	{
		GameObject point = new GameObject("Point");
		point.transform.position = at;
		return point;
	}

	static EnemyRespawn Group(GameObject prefab, int count)
	{
		EnemyRespawn spawner = new GameObject("Spawner").AddComponent<EnemyRespawn>();
		spawner.enemyPrefab = new[] { prefab };
		spawner.respawnPoint = Point(Vector3.zero);
		spawner.numberOfEnemies = count;
		return spawner;
	}

	/// <summary>
	/// Counts every Transform in the scene with this exact name, active or not, such as each
	/// spawned effect clone.
	/// </summary>
	static int Count(string name)
	{
		return System.Array.FindAll(GameObject.FindObjectsOfType(typeof(Transform)) as Transform[], t => t.name == name).Length;
	}

	/// <summary>
	/// 500 bullet damage is enough to kill any unit in these tests in a single hit.
	/// </summary>
	static void Kill(GameObject unit) { unit.SendMessage("ApplyDamage", new DamageInfo(500, Vector3.zero, DamageType.Bullet, false)); }

	[Fact]
	public void Enemy_group_respawner()
	{
		EnemyRespawn spawner = null;
		GameObject player = null, soldier = Soldier("Soldier", true);
		Load(() =>
		{
			// At 100 m the player is out of the spawner's reach, so nothing spawns for 60 frames.
			player = World(new Vector3(100, 0, 0));
			spawner = Group(soldier, 3);
			spawner.oneTimeRespawn = false;
			spawner.respawnEffect = Host.Prefab("Flash");
		});
		Host.Frames(60);
		Assert.Empty(spawner.arr);
		player.transform.position = new Vector3(30, 0, 0);
		Host.Frames(60);
		Assert.Equal(3, LevelStatus.enemyAliveCount);
		// The first unit spawns at (5, 0, 0) and the second at x = -2.5, so the group is spread
		// around the point and not stacked on it.
		Assert.Equal(new Vector3(5, 0, 0), spawner.arr[0].transform.position);
		Assert.Equal(-2.5f, spawner.arr[1].transform.position.x, 3);
		Assert.Equal(3, Count("Flash(Clone)"));
		// The list is copied first because each kill removes the unit from arr while the loop
		// runs.
		foreach (GameObject unit in spawner.arr.ToArray()) Kill(unit);
		Assert.Empty(spawner.arr);
		Assert.Equal(0, LevelStatus.enemyAliveCount);
		Host.Frames(60);
		Assert.Empty(spawner.arr);
		// With oneTimeRespawn off, the group comes back only after the player has left the area
		// and returned, not while the player stays at 30 m.
		player.transform.position = new Vector3(100, 0, 0);
		Host.Frames(60);
		player.transform.position = new Vector3(30, 0, 0);
		Host.Frames(60);
		Assert.Equal(3, spawner.arr.Count);
		NoExceptions();
	}

	[Fact]
	public void Respawners_refuse_empty_or_mixed_prefab_lists()
	{
		EnemyRespawn empty = null, neutral = null;
		EnemyMassRespawn mixed = null;
		Load(() =>
		{
			World(Vector3.zero);
			empty = Group(null, 1);
			// An empty prefab list and a mix of enemy and friendly prefabs each disable their
			// spawner and log one error.
			empty.enemyPrefab = new GameObject[0];
			// A crate has no CharacterDamage, so it spawns but is counted as neither enemy nor
			// friend.
			neutral = Group(Host.Prefab("Crate"), 1);
			neutral.respawnPoint.transform.position = new Vector3(10, 0, 0);
			mixed = new GameObject("Waves").AddComponent<EnemyMassRespawn>();
			mixed.enemyPrefab = new[] { Soldier("Soldier", true), Soldier("Citizen", false) };
		});
		Host.Frames(60);
		Assert.False(empty.enabled);
		Assert.False(mixed.enabled);
		Assert.Equal(2, Host.Log.FindAll(l => l.StartsWith("Error: ")).Count);
		Assert.Single(neutral.arr);
		Assert.Equal(0, LevelStatus.enemyAliveCount + LevelStatus.friendAliveCount);
	}

	[Fact]
	public void Respawner_waits_for_its_condition()
	{
		EnemyRespawn keyed = null, nightly = null;
		Load(() =>
		{
			World(Vector3.zero);
			DamageTests.DormantPlayer();
			keyed = Group(Soldier("Soldier", true), 1);
			keyed.respawnPoint.transform.position = new Vector3(10, 0, 0);
			keyed.respawnType = RespawnIf.PlayerHasFirstKey;
			nightly = Group(Soldier("Soldier", true), 1);
			nightly.respawnPoint.transform.position = new Vector3(10, 0, 0);
			nightly.respawnType = RespawnIf.SpecificTime;
			// A window from 0.8 to 0.2 wraps past midnight: 0.5 falls outside it and 0.9 inside.
			nightly.timeFrom = 0.8f; nightly.timeTo = 0.2f;
		});
		LevelStatus.skySystem.time = 0.5f;
		Host.Frames(60);
		Assert.Empty(keyed.arr);
		Assert.Empty(nightly.arr);
		LevelStatus.player.hasFirstKey = true;
		LevelStatus.skySystem.time = 0.9f;
		Host.Frames(60);
		Assert.Single(keyed.arr);
		Assert.Single(nightly.arr);
		NoExceptions();
	}

	[Fact]
	public void Grid_group_respects_the_enemy_cap()
	{
		EnemyRespawn grid = null;
		Load(() =>
		{
			World(new Vector3(20, 0, 0));
			grid = Group(Soldier("Soldier", true), 1);
			// numberOfEnemies is 1, yet the grid spawns 6 units. With the cap at 4 it spawns none
			// at all rather than a partial grid.
			grid.spawnInGrid = true;
		});
		LevelStatus.maxEnemies = 4;
		Host.Frames(60);
		Assert.Empty(grid.arr);
		LevelStatus.maxEnemies = 6;
		Host.Frames(60);
		Assert.Equal(6, LevelStatus.enemyAliveCount);
		NoExceptions();
	}

	[Fact]
	public void Enemy_wave_respawner()
	{
		EnemyMassRespawn waves = null;
		Load(() =>
		{
			World(Vector3.zero);
			waves = new GameObject("Waves").AddComponent<EnemyMassRespawn>();
			waves.enemyPrefab = new[] { Soldier("Soldier", true) };
			// The player stands at the origin, yet every unit is expected at the 20 m point, not
			// at the 1 m or 300 m ones.
			waves.respawnPoint = new[] { Point(new Vector3(1, 0, 0)), Point(new Vector3(300, 0, 0)), Point(new Vector3(20, 0, 0)) };
			waves.numberOfEnemies = 3; waves.startRateEnemies = 2; waves.respawnRate = 1;
			waves.respawnDelayMin = waves.respawnDelayMax = 0.5f;
		});
		Host.Frames(80);
		Assert.Single(waves.arr);
		Host.Frames(220);
		Assert.Equal(3, waves.arr.Count);
		Assert.All(waves.arr, unit => Assert.Equal(new Vector3(20, 0, 0), unit.transform.position));
		Assert.Equal(3, LevelStatus.enemyAliveCount);
		Host.Frames(300);
		Assert.Equal(3, waves.arr.Count);
		// After all three have spawned, 300 more frames add no unit and respawnedEnemies stays 0.
		Assert.Equal(0, waves.respawnedEnemies);
		NoExceptions();
	}

	[Fact]
	public void Spawned_unit_culling_and_alive_counts()
	{
		EnemyRespawn spawner = null;
		GameObject player = null;
		Load(() =>
		{
			player = World(new Vector3(30, 0, 0));
			spawner = Group(Soldier("Soldier", true), 2);
			// Beyond 100 m the units are switched off and uncounted. They come back only when the
			// player is more than 50 m away, so standing at 20 m keeps them off.
			spawner.disableRange = 100; spawner.enableMinRange = 50;
			spawner.weaponIndex = 1;
		});
		Host.Frames(60);
		GameObject[] units = spawner.arr.ToArray();
		Assert.Equal(2, LevelStatus.enemyAliveCount);
		player.transform.position = new Vector3(150, 0, 0);
		Host.Frames(60);
		Assert.All(units, u => Assert.False(u.activeSelf));
		Assert.Equal(0, LevelStatus.enemyAliveCount);
		player.transform.position = new Vector3(20, 0, 0);
		Host.Frames(60);
		Assert.All(units, u => Assert.False(u.activeSelf));
		player.transform.position = new Vector3(70, 0, 0);
		Host.Frames(60);
		Assert.All(units, u => Assert.True(u.activeSelf));
		Assert.Equal(2, LevelStatus.enemyAliveCount);
		// weaponIndex 1 is sent as a SelectWeapon message both when the unit spawns and when it is
		// switched back on, so Heard records it twice.
		Assert.Equal(new[] { "SelectWeapon 1", "SelectWeapon 1" }, units[0].GetComponent<Heard>().said);
		// Disabling the spawner destroys the units it spawned and takes them off the alive count.
		spawner.enabled = false;
		Host.Frames(1);
		Assert.All(units, u => Assert.False(u));
		Assert.Equal(0, LevelStatus.enemyAliveCount);
		NoExceptions();
	}

	[Fact]
	public void Far_units_go_when_their_time_is_over()
	{
		EnemyRespawn nightly = null;
		GameObject player = null;
		Load(() =>
		{
			player = World(new Vector3(30, 0, 0));
			nightly = Group(Soldier("Soldier", true), 1);
			nightly.respawnType = RespawnIf.SpecificTime;
			nightly.timeFrom = 0.2f; nightly.timeTo = 0.6f;
			nightly.disableRange = 100;
		});
		LevelStatus.skySystem.time = 0.5f;
		Host.Frames(60);
		GameObject unit = nightly.arr[0];
		player.transform.position = new Vector3(150, 0, 0);
		Host.Frames(60);
		// Out of range inside its time window the unit is only culled; once the time leaves the
		// window it is destroyed.
		Assert.True(unit);
		LevelStatus.skySystem.time = 0.9f;
		Host.Frames(60);
		Assert.False(unit);
		NoExceptions();
	}

	[Fact]
	public void Respawning_unit_stays_counted()
	{
		EnemyRespawn spawner = null;
		GameObject soldier = Soldier("Soldier", true);
		// A unit with respawn on and 2 lives comes back at the checkpoint after its first death
		// and stays counted; its second death removes it.
		soldier.GetComponent<CharacterDamage>().respawn = true;
		soldier.GetComponent<CharacterDamage>().lives = 2;
		Load(() =>
		{
			World(new Vector3(30, 0, 0));
			new GameObject("Checkpoint", typeof(Respawn)).transform.position = new Vector3(0, 0, 40);
			spawner = Group(soldier, 1);
		});
		Host.Frames(60);
		GameObject unit = spawner.arr[0];
		Kill(unit);
		Host.Frames(300);
		Assert.False(unit.GetComponent<CharacterDamage>().isDead);
		Assert.Equal(1, LevelStatus.enemyAliveCount);
		Kill(unit);
		Host.Frames(1);
		Assert.False(unit);
		Assert.Equal(0, LevelStatus.enemyAliveCount);
		NoExceptions();
	}

	[Fact]
	public void AI_parameter_overrides_on_spawn()
	{
		EnemyRespawn squad = null;
		EnemyMassRespawn convoy = null;
		GameObject citizen = DamageTests.Kit<FriendlyAI>(Host.Prefab("Citizen")), driver = DamageTests.Kit<EnemyAI>(Host.Prefab("Driver"));
		citizen.GetComponent<CharacterDamage>().isEnemy = false;
		FriendlyAI friendly = citizen.GetComponent<FriendlyAI>();
		friendly.usePathfinding = FriendlyPathType.Internal;
		friendly.shootRange = 25;
		GameObject jeep = Host.Prefab("Jeep");
		// The jeep's DamageReceiver holds a driver crew spawned 2 m along x from the vehicle.
		jeep.AddComponent<DamageReceiver>().crewPrefabs = new[] { driver.transform };
		jeep.GetComponent<DamageReceiver>().crewSpawnPoints = new[] { new Vector3(2, 0, 0) };
		Load(() =>
		{
			World(new Vector3(30, 0, 0));
			squad = Group(citizen, 1);
			squad.disablePathfinding = true;
			squad.setMinDistToPlayer = true; squad.minDistanceToPlayer = 2;
			squad.setShoot = true; squad.shootEnemies = false;
			squad.waypointsGroupName = new[] { "North" };
			convoy = new GameObject("Convoy").AddComponent<EnemyMassRespawn>();
			convoy.enemyPrefab = new[] { jeep };
			convoy.respawnPoint = new[] { Point(new Vector3(10, 0, 0)) };
			convoy.numberOfEnemies = 1;
			convoy.setAttackRange = true; convoy.attackRange = 80;
		});
		Host.Frames(100);
		FriendlyAI friend = squad.arr[0].GetComponent<FriendlyAI>();
		// The spawner's overrides replace the prefab's pathfinding and minimum distance, while
		// shootRange keeps the prefab's 25 and maxDistanceToPlayer is expected at 6.
		Assert.Equal(FriendlyPathType.None, friend.usePathfinding);
		Assert.Equal(2, friend.minDistanceToPlayer);
		Assert.Equal(6, friend.maxDistanceToPlayer);
		Assert.Equal(25, friend.shootRange);
		Assert.False(friend.shootEnemies);
		Assert.Equal("North", friend.waypointsGroupName);
		Assert.Equal(1, LevelStatus.friendAliveCount);
		// 95 damage is expected to put the jeep's driver out at 10 + 2 = 12 on x. The driver is
		// added to the convoy's list and gets its attackRange of 80.
		convoy.arr[0].SendMessage("ApplyDamage", new DamageInfo(95, Vector3.zero, DamageType.Bullet, false));
		Host.Frames(160);
		Assert.Equal(2, convoy.arr.Count);
		Assert.Equal(12, convoy.arr[1].transform.position.x, 1);
		Assert.Equal(80, convoy.arr[1].GetComponent<EnemyAI>().attackRange);
		Assert.Equal(2, LevelStatus.enemyAliveCount);
		NoExceptions();
	}

	[Fact]
	public void Pooled_unit_sent_back_stays_away()
	{
		EnemyRespawn nightly = null;
		GameObject player = null, soldier = Soldier("Soldier", true);
		Load(() =>
		{
			player = World(new Vector3(30, 0, 0));
			Spawner pool = new GameObject("Pool").AddComponent<Spawner>();
			// The pool caches two soldiers, so the spawner takes its unit from it and units sent
			// back are kept rather than destroyed.
			pool.caches = new[] { new ObjectCache { prefab = soldier, cacheSize = 2 } };
			nightly = Group(soldier, 1);
			nightly.respawnType = RespawnIf.SpecificTime;
			nightly.timeFrom = 0.2f; nightly.timeTo = 0.6f;
			nightly.disableRange = 100;
		});
		LevelStatus.skySystem.time = 0.5f;
		Host.Frames(60);
		GameObject unit = nightly.arr[0];
		player.transform.position = new Vector3(150, 0, 0);
		LevelStatus.skySystem.time = 0.9f;
		Host.Frames(60);
		// Back within 100 m but outside the time window, the pooled unit stays inactive and off
		// the spawner's list.
		player.transform.position = new Vector3(80, 0, 0);
		Host.Frames(60);
		Assert.False(unit.activeSelf);
		Assert.Empty(nightly.arr);
		Assert.Equal(0, LevelStatus.enemyAliveCount);
		NoExceptions();
	}

	[Fact]
	public void Checkpoint_the_player_reaches_becomes_the_respawn_point()
	{
		GameObject start = null, bridge = null, soldier = null;
		Load(() =>
		{
			World(Vector3.zero);
			start = new GameObject("Start", typeof(BoxCollider), typeof(Respawn));
			bridge = new GameObject("Bridge", typeof(BoxCollider), typeof(Respawn));
			soldier = new GameObject("Soldier", typeof(CharacterController));
		});
		// The player is added after Load, so the start checkpoint must already have become current
		// on the first frame.
		Player player = DamageTests.DormantPlayer();
		player.gameObject.AddComponent<CharacterController>();
		Host.Frames(1);
		Assert.Same(start.GetComponent<Respawn>(), Respawn.currentRespawn);
		// A soldier with only a CharacterController crossing the bridge does not move the
		// checkpoint; only the player does.
		Host.Trigger(bridge, soldier);
		Assert.Same(start.GetComponent<Respawn>(), Respawn.currentRespawn);
		Host.Trigger(bridge, player.gameObject);
		Assert.Same(bridge.GetComponent<Respawn>(), Respawn.currentRespawn);
		NoExceptions();
	}
}
