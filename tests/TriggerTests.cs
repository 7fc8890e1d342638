/*
 * Tests the level-scripting components on a LevelScene. Covered here are the Spawner object pool,
 * TimedObjectDestructor, Trigger with its trigger and action types, Doors, and the zones for
 * instant death, bag delivery, water level, destroy by tag and saving citizens. Helpers such as
 * Trig, Act, Hidden, Pool, Door and Citizen build preset objects, and each test drives them with
 * Host triggers, key presses, messages and frame steps. The frame counts assume about 50 frames
 * per second of game time: a 1 s timeout survives 50 frames and is gone after 52.
 */
using UnityEngine;
using Xunit;

public class TriggerTests : LevelScene
{
	// A one-time trigger of this type whose action shows target.
	static Trigger Trig(TriggerType type, GameObject target)
	{
		// The object is named after the enum value, for example "FromStart trigger".
		Trigger trigger = new GameObject(type + " trigger").AddComponent<Trigger>();
		trigger.triggerType = type;
		trigger.actionType = ActionType.SetActive;
		trigger.actionObject = target;
		trigger.oneTimeUse = true;
		return trigger;
	}
	static GameObject Hidden(string name)
	{
		GameObject go = new GameObject(name);
		// Targets start hidden, so each trigger's SetActive action is seen when its target becomes
		// active.
		go.SetActive(false);
		return go;
	}

	static Spawner Pool(GameObject prefab, int size)
	{
		Spawner spawner = new GameObject("Spawner").AddComponent<Spawner>();
		// One cache per pool, holding size copies of the prefab.
		spawner.caches = new[] { new ObjectCache { prefab = prefab, cacheSize = size } };
		return spawner;
	}

	[Fact]
	public void Object_pool_Spawner()
	{
		GameObject bullet = Host.Prefab("Bullet"), rock = Host.Prefab("Rock");
		Load(() => Pool(bullet, 2));
		Host.Frames(1);
		// Both spawns are expected to come from the pool of two, as distinct active copies placed
		// where they are asked for.
		GameObject a = Spawner.Spawn(bullet, Vector3.up, Quaternion.identity);
		GameObject b = Spawner.Spawn(bullet, Vector3.right, Quaternion.identity);
		Assert.NotSame(a, b);
		Assert.True(a.activeSelf && b.activeSelf);
		Assert.Equal(Vector3.right, b.transform.position);
		// For a pooled copy, Spawner.Destroy only deactivates it, so the same object comes back
		// from the next Spawn.
		Spawner.Destroy(b);
		Assert.True(b);
		Assert.False(b.activeSelf);
		Assert.Same(b, Spawner.Spawn(bullet, Vector3.zero, Quaternion.identity));
		// With both copies now in use, the next Spawn reuses a, the older one, instead of creating
		// a third.
		Assert.Same(a, Spawner.Spawn(bullet, Vector3.zero, Quaternion.identity));
		// Rock has no pool, so Spawn falls back to a plain clone, and Spawner.Destroy really
		// destroys that clone by the next frame.
		GameObject other = Spawner.Spawn(rock, Vector3.zero, Quaternion.identity);
		Assert.Equal("Rock(Clone)", other.name);
		Spawner.Destroy(other);
		Host.Frames(1);
		Assert.False(other);
		NoExceptions();
	}

	[Fact]
	public void Timed_removal_TimedObjectDestructor()
	{
		GameObject explosion = Host.Prefab("Explosion");
		GameObject grenade = null;
		Load(() =>
		{
			grenade = new GameObject("Grenade");
			new GameObject("Pin").transform.parent = grenade.transform;
			TimedObjectDestructor timer = grenade.AddComponent<TimedObjectDestructor>();
			timer.timeOut = 1f;
			timer.effect = explosion;
			timer.effectOrigin = grenade.transform;
			// detachChildren leaves Pin alive after the grenade goes. isProjector makes the timer
			// decrement GameStatus.projectors, from 5 to 4 here.
			timer.detachChildren = true;
			timer.isProjector = true;
		});
		GameStatus.projectors = 5;
		Host.Frames(50);
		Assert.True(grenade);
		Host.Frames(2);
		Assert.False(grenade);
		Assert.NotNull(GameObject.Find("Pin"));
		Assert.Single(System.Array.FindAll(Object.FindObjectsOfType(typeof(Transform)), t => t.name == "Explosion(Clone)"));
		Assert.Equal(4, GameStatus.projectors);
		NoExceptions();
	}

	[Fact]
	public void Timed_removal_added_in_play_uses_the_timeout_set_after_adding_it()
	{
		Load(() => { });
		GameObject drop = new GameObject("Drop");
		// The timeout is assigned after AddComponent has returned, yet the 2 s value still
		// applies: the object survives 98 frames and is gone by frame 102.
		drop.AddComponent<TimedObjectDestructor>().timeOut = 2f;
		Host.Frames(98);
		Assert.True(drop);
		Host.Frames(4);
		Assert.False(drop);
	}

	[Fact]
	public void Object_pool_recycles_the_oldest_and_replaces_destroyed_copies()
	{
		GameObject shell = Host.Prefab("Shell");
		// Every pooled shell carries a 1 s timer, which for a pooled copy deactivates it rather
		// than destroying it.
		shell.AddComponent<TimedObjectDestructor>().timeOut = 1f;
		Load(() => Pool(shell, 2));
		GameObject a = Spawner.Spawn(shell, Vector3.zero, Quaternion.identity);
		Host.Frames(25);
		GameObject b = Spawner.Spawn(shell, Vector3.zero, Quaternion.identity);
		Host.Frames(10);
		// a was spawned at frame 0 and b at frame 25. At frame 35 both are in use, so the oldest,
		// a, is reused and its timer restarts.
		Assert.Same(a, Spawner.Spawn(shell, Vector3.zero, Quaternion.identity));
		Host.Frames(45);
		// At frame 80, a has run only 45 frames since it was reused and stays active. b has run 55
		// frames, so it has timed out.
		Assert.True(a.activeSelf);
		Assert.False(b.activeSelf);
		// Truly destroying a pooled copy makes the pool build a new one. c is neither the
		// destroyed b nor the active a.
		Object.Destroy(b);
		Host.Frames(1);
		GameObject c = Spawner.Spawn(shell, Vector3.zero, Quaternion.identity);
		Assert.True(c && c != a && c.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void Trigger_conditions()
	{
		GameObject[] t = new GameObject[6];
		Trigger onCollide = null, actionKey = null, detonate = null;
		GameObject activated = null, rock = null;
		Level(l =>
		{
			for (int i = 0; i < t.Length; i++) t[i] = Hidden("Target " + i);
			onCollide = Trig(TriggerType.OnCollide, t[0]);
			onCollide.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			actionKey = Trig(TriggerType.ActionKey, t[1]);
			// Placed at z 1.2 so that the Action press reaches it.
			actionKey.transform.position = new Vector3(0, 0, 1.2f);
			// This delay of 1 s is why t[2] stays hidden after the first few frames and is shown
			// only after the final 50.
			Trig(TriggerType.FromStart, t[2]).fromStartDelay = 1f;
			detonate = Trig(TriggerType.OnDetonate, t[3]);
			activated = Trig(TriggerType.OnSetActive, t[4]).gameObject;
			// An OnSetActive trigger fires when its own object is switched on, so it starts
			// inactive.
			activated.SetActive(false);
			// Fires once GameStatus.itemsFound reaches 2.
			Trig(TriggerType.ItemFound, t[5]).foundItemNumber = 2;
			rock = new GameObject("Rock", typeof(BoxCollider));
		});
		Host.Frames(2);
		Assert.All(t, go => Assert.False(go.activeSelf));
		// OnCollide ignores the rock and reacts only when the player enters.
		Host.Trigger(onCollide.gameObject, rock);
		Assert.False(t[0].activeSelf);
		Host.Trigger(onCollide.gameObject, player.gameObject);
		Assert.True(t[0].activeSelf);
		Host.Press("Action");
		Host.Frames(1);
		Assert.True(t[1].activeSelf);
		detonate.transform.parent = new GameObject("Barrel").transform;
		// The Detonate message is broadcast from a new parent and reaches the child OnDetonate
		// trigger.
		detonate.transform.parent.BroadcastMessage("Detonate");
		Assert.True(t[3].activeSelf);
		activated.SetActive(true);
		Assert.True(t[4].activeSelf);
		GameStatus.itemsFound = 2;
		Host.Frames(1);
		Assert.True(t[5].activeSelf);
		Assert.False(t[2].activeSelf);
		Host.Frames(50);
		Assert.True(t[2].activeSelf);
		NoExceptions();
	}

	[Fact]
	public void Trigger_conditions_that_watch_the_game()
	{
		GameObject[] t = new GameObject[6];
		GameObject onDisable = null, spawner = null;
		Level(l =>
		{
			for (int i = 0; i < t.Length; i++) t[i] = Hidden("Target " + i);
			// There are two Damage-tagged crates. Destroying one of them is what must set off the
			// OnDamage trigger.
			new GameObject("Crate").tag = "Damage";
			new GameObject("Crate").tag = "Damage";
			Trig(TriggerType.OnDamage, t[0]);
			Trigger death = Trig(TriggerType.OnPlayerDeath, t[1]);
			// A reusable ActiveInactiveTrigger toggles its target on every death. A second death
			// therefore hides t[1] again.
			death.actionType = ActionType.ActiveInactiveTrigger;
			death.oneTimeUse = false;
			// onDisable targets another trigger's object, an OnDetonate trigger for t[2].
			// Disabling onDisable must end with t[2] shown.
			onDisable = Trig(TriggerType.OnDisable, Trig(TriggerType.OnDetonate, t[2]).gameObject).gameObject;
			// The PlayerSpeech is added but disabled. The test later raises its wasDetected flag
			// through LevelStatus.playerSpeech to set off PlayerDetectedEnemy.
			player.gameObject.AddComponent<PlayerSpeech>().enabled = false;
			Trig(TriggerType.PlayerDetectedEnemy, t[3]);
			// foundItemNumber selects quest 0. This trigger fires once that quest's state becomes
			// Activated.
			Trig(TriggerType.OnQuestActivate, t[4]).foundItemNumber = 0;
			Trig(TriggerType.OnGamePaused, t[5]);
			spawner = Spawns<EnemyRespawn>("Spawn", null, 1);
			Trigger cleared = Trig(TriggerType.AllSpawnEnemiesKilled, spawner);
			cleared.actionType = ActionType.InfoText;
			cleared.infoText = "Area clear";
		});
		GameStatus.currQuestIndex = 0;
		Host.Frames(30);
		Assert.All(t, go => Assert.False(go.activeSelf));
		Object.Destroy(GameObject.FindWithTag("Damage"));
		player.isDead = true;
		onDisable.SetActive(false);
		LevelStatus.playerSpeech.wasDetected = true;
		gameStatus.levels[0].quests[0].questState = QuestState.Activated;
		// The cleared trigger needs the spawner's wasOutside flag cleared. The Area clear text is
		// then expected within 100 frames.
		spawner.GetComponent<EnemyRespawn>().wasOutside = false;
		Host.Frames(30);
		Assert.True(t[0].activeSelf && t[1].activeSelf && t[2].activeSelf && t[3].activeSelf && t[4].activeSelf);
		player.isDead = false;
		Host.Frames(1);
		player.isDead = true;
		Host.Frames(1);
		Assert.False(t[1].activeSelf);
		Host.Frames(100);
		Assert.Equal("Area clear", info.text);
		// A timeScale of zero counts as paused for OnGamePaused.
		Time.timeScale = 0f;
		Host.Frames(1);
		Assert.True(t[5].activeSelf);
		NoExceptions();
	}

	static Trigger Act(ActionType type, GameObject target)
	{
		// A FromStart trigger with no delay, so each action runs within the first frames of the
		// level.
		Trigger trigger = Trig(TriggerType.FromStart, target);
		trigger.actionType = type;
		trigger.fromStartDelay = 0f;
		return trigger;
	}

	[Fact]
	public void Trigger_actions()
	{
		GameObject radio = null, siren = null, fan = null, wall = null, lamp = null, crate = null, doors = null;
		Trigger delayed = null;
		Level(l =>
		{
			Act(ActionType.PlayAudio, radio = new GameObject("Radio", typeof(AudioSource)));
			radio.audio.clip = new AudioClip("news", 60f);
			Act(ActionType.StopAudio, siren = new GameObject("Siren", typeof(AudioSource)));
			siren.audio.clip = new AudioClip("siren", 60f);
			Act(ActionType.PlayAnimation, fan = new GameObject("Fan", typeof(Animation)));
			fan.animation.clip = new AnimationClip { name = "spin" };
			// With no target object, SetInactive uses infoText as the name of the object to hide.
			// The Wall object is created after the trigger and still ends up hidden.
			Act(ActionType.SetInactive, null).infoText = "Wall";
			wall = new GameObject("Wall");
			Act(ActionType.ActiveInactiveTrigger, lamp = new GameObject("Lamp"));
			Act(ActionType.DestroyObject, crate = new GameObject("Crate"));
			// SetMaxLevelEnemies and AddLevelScore take their number from audioNewVolume: 7
			// enemies and 40 points.
			Act(ActionType.SetMaxLevelEnemies, null).audioNewVolume = 7f;
			Trigger score = Act(ActionType.AddLevelScore, null);
			score.audioNewVolume = 40f;
			// An empty infoText leaves the score message in the form "Money + 40".
			score.infoText = "";
			// BroadcastMessage sends the method named in infoText down Gate's hierarchy, so the
			// child Door gets OpenDoors and is expected to reach 120° about z.
			Act(ActionType.BroadcastMessage, doors = new GameObject("Gate")).infoText = "OpenDoors";
			Doors door = new GameObject("Door").AddComponent<Doors>();
			door.doorL = door.transform;
			door.transform.parent = doors.transform;
			delayed = Act(ActionType.SetActive, Hidden("Bridge"));
			delayed.actionDelay = 1f;
			// The click sound plays as soon as the trigger fires. The 1 s actionDelay holds back
			// showing Bridge until the later 55 frames.
			delayed.triggerSound = new AudioClip("click", 1f);
			delayed.gameObject.AddComponent<AudioSource>();
		});
		siren.audio.Play();
		Host.Frames(2);
		Assert.True(radio.audio.isPlaying);
		Assert.False(siren.audio.isPlaying);
		Assert.True(fan.animation.isPlaying);
		Assert.False(wall.activeSelf || lamp.activeSelf || crate);
		Assert.Equal(7, LevelStatus.maxEnemies);
		Assert.Equal(40, GameStatus.levelScore);
		Assert.Equal("Money + 40", info.text);
		Assert.True(delayed.audio.isPlaying);
		Assert.False(delayed.actionObject.activeSelf);
		Host.Frames(55);
		Assert.True(delayed.actionObject.activeSelf);
		Assert.Equal(120f, doors.transform.Find("Door").localEulerAngles.z, 1);
		NoExceptions();
	}

	[Fact]
	public void Trigger_actions_on_the_level_and_player()
	{
		GameObject gate = null, target = null, bridge = null;
		Radar radar = null;
		Level(l =>
		{
			l.needToKillAllEnemies = true;
			l.enemiesOnLevel = 3;
			l.gate.gateObject = gate = new GameObject("Gate");
			player.gameObject.AddComponent<RecruitFriend>();
			radar = new GameObject("Radar").AddComponent<Radar>();
			radar.enabled = false;
			new GameObject("Buttons").AddComponent<ButtonController>().enabled = false;
			Act(ActionType.OpenLevelStatusGate, null);
			Act(ActionType.PlayerHungerOn, null);
			// SetRecruitNumber also reads its count from audioNewVolume, giving 2 recruits.
			Act(ActionType.SetRecruitNumber, null).audioNewVolume = 2f;
			Act(ActionType.SetNewRadarTarget, target = new GameObject("Radio tower"));
			Act(ActionType.NewLevelTask, null).infoText = "Find the radio tower";
			Act(ActionType.BroadcastMsgDetonate, new GameObject("Mine field"));
			// The OnDetonate trigger for Bridge is placed under Mine field, so
			// BroadcastMsgDetonate on Mine field reaches it.
			Trig(TriggerType.OnDetonate, bridge = Hidden("Bridge")).transform.parent = GameObject.Find("Mine field").transform;
			Trigger over = Act(ActionType.GameOver, null);
			over.infoText = "MISSION FAILED";
			// The GameOver text appears after the 1 s delay, within 50 frames. The pause menu's
			// gameOver flag follows within 150 more.
			over.fromStartDelay = 1f;
		});
		GameStatus.currLevelTask = "";
		Host.Frames(3);
		Assert.False(gate.activeSelf);
		Assert.True(player.playerHealth.hungerDamage);
		Assert.Equal(2, player.GetComponent<RecruitFriend>().recruits);
		Assert.Same(target.transform, radar.target);
		Assert.Equal("Find the radio tower", GameStatus.currLevelTask);
		Assert.True(bridge.activeSelf);
		Host.Frames(50);
		Assert.Equal("MISSION FAILED", info.text);
		Host.Frames(150);
		Assert.True(LevelStatus.pauseMenu.gameOver);
		NoExceptions();
	}

	[Fact]
	public void Trigger_cut_scene_camera()
	{
		Trigger show = null, deathCam = null;
		Level(l =>
		{
			show = Trig(TriggerType.ActionKey, new GameObject("Crane camera", typeof(Camera), typeof(Animation)));
			show.transform.position = new Vector3(0, 0, 1.2f);
			show.actionType = ActionType.AnimatedCamera;
			show.actionObject.animation.clip = new AnimationClip { name = "pan", length = 2f };
			// The cut scene hides the player and the GUI while it runs. Both come back once it
			// ends.
			show.animCameraHidesPlayer = true;
			show.infoText = "Look!";
			deathCam = Trig(TriggerType.OnDetonate, new GameObject("Death camera", typeof(Camera)));
			deathCam.actionType = ActionType.AnimatedCamera;
			// For the death camera, audioNewVolume is set to 0.5 and infoText is empty. Detonating
			// it and then killing the player must switch to it within 30 frames, with the GUI
			// hidden.
			deathCam.audioNewVolume = 0.5f;
			deathCam.infoText = "";
		});
		Host.Frames(2);
		Host.Press("Action");
		Host.Frames(1);
		Assert.Same(show.actionObject.transform, LevelStatus.currCamera);
		Assert.True(show.actionObject.animation.IsPlaying("pan"));
		Assert.True(LevelStatus.pauseMenu.hideGUI && player.hidePlayer);
		Assert.Equal("Look!", info.text);
		Host.Frames(60);
		// After 60 frames, short of the 2 s pan clip, the crane camera is still active. Pressing
		// return returns to the player's camera within 2 frames.
		Assert.Same(show.actionObject.transform, LevelStatus.currCamera);
		Host.Press("return");
		Host.Frames(2);
		Assert.Same(player.camTransform, LevelStatus.currCamera);
		Assert.False(LevelStatus.pauseMenu.hideGUI || player.hidePlayer);
		deathCam.Detonate();
		player.isDead = true;
		Host.Frames(30);
		Assert.Same(deathCam.actionObject.transform, LevelStatus.currCamera);
		Assert.True(LevelStatus.pauseMenu.hideGUI);
		NoExceptions();
	}

	static Doors Door(string name, bool useTrigger)
	{
		Doors doors = new GameObject(name, typeof(AudioSource), typeof(BoxCollider)).AddComponent<Doors>();
		doors.useTrigger = useTrigger;
		// A rotateAngle of 90 turns the left door to 90° about z and the right door the opposite
		// way, to 270°.
		doors.rotateAngle = 90f;
		doors.openSound = new AudioClip("open", 1f);
		doors.closeSound = new AudioClip("close", 1f);
		(doors.doorL = new GameObject("Left").transform).parent = doors.transform;
		(doors.doorR = new GameObject("Right").transform).parent = doors.transform;
		return doors;
	}

	[Fact]
	public void Doors_open_and_close()
	{
		Doors doors = null;
		Level(l => doors = Door("Doors", true));
		Host.Frames(2);
		Host.Trigger(doors.gameObject, player.gameObject);
		Host.Frames(1);
		Assert.Equal("open", doors.audio.clip.name);
		// One frame after entry the left door is partway open, between 1° and 89°. It reaches 90°
		// within 50 frames.
		Assert.InRange(doors.doorL.localEulerAngles.z, 1f, 89f);
		Host.Frames(50);
		Assert.Equal(90f, doors.doorL.localEulerAngles.z, 3);
		Assert.Equal(270f, doors.doorR.localEulerAngles.z, 3);
		Host.Trigger(doors.gameObject, player.gameObject, "Exit");
		Host.Frames(1);
		Assert.Equal("close", doors.audio.clip.name);
		Host.Frames(50);
		Assert.Equal(0f, doors.doorL.localEulerAngles.z, 3);
		NoExceptions();
	}

	[Fact]
	public void Doors_detonated_swing_the_other_way()
	{
		Doors doors = null;
		Level(l => doors = Door("Blast doors", false));
		Host.Frames(2);
		// These doors use no trigger. Detonate opens them and a second Detonate closes them.
		doors.Detonate();
		Host.Frames(55);
		Assert.Equal(90f, doors.doorL.localEulerAngles.z, 3);
		doors.Detonate();
		Host.Frames(55);
		Assert.Equal(0f, doors.doorL.localEulerAngles.z, 3);
		doors.OpenDoors();
		Host.Frames(55);
		// OpenDoors on doors that are already open leaves them at 90°.
		doors.OpenDoors();
		Host.Frames(1);
		Assert.Equal(90f, doors.doorL.localEulerAngles.z, 3);
		NoExceptions();
	}

	[Fact]
	public void Instant_death_zone()
	{
		InstantDeathCollider zone = null;
		GameObject soldier = null, mech = null, ragdoll = null, barrel = null, wheel = null;
		Level(l =>
		{
			Respawn.currentRespawn = new GameObject("Respawn").AddComponent<Respawn>();
			zone = new GameObject("Pit").AddComponent<InstantDeathCollider>();
			// Reset is expected to make the zone's collider a trigger, as the first assertion
			// checks.
			zone.Reset();
			soldier = new GameObject("Soldier", typeof(CharacterController), typeof(AudioSource), typeof(CharacterDamage));
			soldier.GetComponent<CharacterDamage>().dieSound = new AudioClip[0];
			mech = new GameObject("Mech", typeof(BoxCollider), typeof(DamageReceiver));
			ragdoll = new GameObject("Ragdoll", typeof(BoxCollider), typeof(TimedObjectDestructor));
			barrel = new GameObject("Barrel", typeof(BoxCollider));
			(wheel = new GameObject("Wheel", typeof(BoxCollider))).transform.parent = new GameObject("Cart").transform;
		});
		Assert.True(zone.collider.isTrigger);
		Host.Frames(2);
		foreach (GameObject go in new[] { player.gameObject, soldier, mech, ragdoll, barrel, wheel }) Host.Trigger(zone.gameObject, go);
		Assert.False(player.isDead);
		Host.Frames(1);
		// Death comes one frame after entry, not during the trigger call itself.
		Assert.True(player.isDead);
		// Two of the entering objects count as killed enemies. The soldier, the mech and the
		// barrel are removed.
		Assert.Equal(2, GameStatus.enemiesKilled);
		Assert.False(soldier || mech || barrel);
		// The wheel has a parent and survives. The ragdoll, which carries a TimedObjectDestructor,
		// is only gone after its timer, within 150 frames.
		Assert.True(wheel);
		Host.Frames(150);
		Assert.False(ragdoll);
		NoExceptions();
	}

	[Fact]
	public void Bags_delivery_point()
	{
		ActivateObjectOnTriggerEnter point = null;
		GameObject truck = null, rock = null;
		Level(l =>
		{
			point = new GameObject("Delivery").AddComponent<ActivateObjectOnTriggerEnter>();
			point.objectToActivate = truck = Hidden("Truck");
			rock = new GameObject("Rock", typeof(BoxCollider));
		});
		Host.Frames(1);
		// The delivery needs both weapon 7 in hand and at least one item found. Weapon 7 with no
		// items, or one item with weapon 2, fails, and a rock is ignored.
		player.currentWeapon = 7;
		Host.Trigger(point.gameObject, player.gameObject);
		Assert.False(truck.activeSelf);
		GameStatus.itemsFound = 1;
		player.currentWeapon = 2;
		Host.Trigger(point.gameObject, player.gameObject);
		Host.Trigger(point.gameObject, rock);
		Assert.False(truck.activeSelf);
		player.currentWeapon = 7;
		Host.Trigger(point.gameObject, player.gameObject);
		Assert.True(truck.activeSelf);
		truck.SetActive(false);
		// After the first success the zone no longer activates the truck.
		Host.Trigger(point.gameObject, player.gameObject);
		Assert.False(truck.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void Change_water_level_zone()
	{
		ChangeWaterLevel zone = null;
		GameObject rock = null;
		Level(l =>
		{
			UnderwaterEffects water = new GameObject("Water").AddComponent<UnderwaterEffects>();
			water.disableEffects = new string[0];
			zone = new GameObject("Flood gate").AddComponent<ChangeWaterLevel>();
			zone.newWaterLevel = 4f;
			rock = new GameObject("Rock", typeof(BoxCollider));
		});
		Host.Frames(1);
		// Only the player changes the water level. A rock leaves it at 0.
		Host.Trigger(zone.gameObject, rock);
		Assert.Equal(0f, LevelStatus.underwaterScript.waterLevel);
		Host.Trigger(zone.gameObject, player.gameObject);
		Assert.Equal(4f, LevelStatus.underwaterScript.waterLevel);
		Host.Frames(1);
		// With the water raised to 4, the player counts as underwater one frame later.
		Assert.True(player.underWater);
		NoExceptions();
	}

	[Fact]
	public void Destroy_by_tag_zone()
	{
		GameObject thing = Host.Prefab("Thing");
		thing.tag = "Thing";
		thing.AddComponent<BoxCollider>();
		DestroyOnTriggerEnterByTag zone = null;
		GameObject loose = null, rock = null;
		Load(() =>
		{
			Pool(thing, 1);
			zone = new GameObject("Shredder").AddComponent<DestroyOnTriggerEnterByTag>();
			// Reset is expected to give the zone a kinematic rigidbody.
			zone.Reset();
			(loose = new GameObject("Loose thing", typeof(BoxCollider))).tag = "Thing";
			rock = new GameObject("Rock", typeof(BoxCollider));
		});
		Assert.True(zone.rigidbody.isKinematic);
		GameObject pooled = Spawner.Spawn(thing, Vector3.zero, Quaternion.identity);
		foreach (GameObject go in new[] { pooled, loose, rock }) Host.Trigger(zone.gameObject, go);
		Host.Frames(1);
		Assert.False(loose);
		// A pooled Thing is deactivated and handed back to its pool. A loose Thing is destroyed.
		// The untagged rock is left alone.
		Assert.True(pooled && !pooled.activeSelf);
		Assert.True(rock);
		NoExceptions();
	}

	// A citizen as the designer puts one together: the parts the AI needs and eyes, 5 m from the player.
	static FriendlyAI Citizen(string name)
	{
		GameObject npc = new GameObject(name, typeof(CharacterController), typeof(CharacterMotor), typeof(AudioSource), typeof(CharacterDamage), typeof(AIWeapons), typeof(AIAnimation), typeof(Animation), typeof(LegController), typeof(LegAnimator), typeof(FriendlyAI));
		npc.transform.position = new Vector3(0, 0, 5);
		npc.GetComponent<CharacterDamage>().dieSound = new AudioClip[0];
		npc.animation.AddClip(new AnimationClip(), "locomotion");
		npc.GetComponent<AIAnimation>().aiAnims = new[] { new AIAnims { locomotionAnim = "locomotion" } };
		// The citizen gets no guns and has no death sounds, so the AI's weapon and sound code have
		// nothing to play.
		npc.GetComponent<AIWeapons>().universalWeapons = new UniversalGun[0];
		FriendlyAI citizen = npc.GetComponent<FriendlyAI>();
		(citizen.lookFrom = new GameObject("Eyes").transform).parent = npc.transform;
		citizen.playerLostDistance = 20f;
		return citizen;
	}

	[Fact]
	public void Save_a_citizen_zone()
	{
		SaveCitizen zone = null;
		FriendlyAI citizen = null, lost = null;
		Level(l =>
		{
			zone = new GameObject("Rooftop").AddComponent<SaveCitizen>();
			citizen = Citizen("Citizen");
			lost = Citizen("Lost citizen");
		});
		Host.Frames(1);
		// A citizen whose playerDetected flag is false is ignored, so its playerLostDistance stays
		// 20.
		Host.Trigger(zone.gameObject, lost.gameObject);
		Assert.Equal(20f, lost.playerLostDistance);
		citizen.playerDetected = true;
		Vector3 was = citizen.transform.position;
		Host.Trigger(zone.gameObject, citizen.gameObject);
		CharacterController controller = citizen.GetComponent<CharacterController>();
		// A saved citizen has its controller and collisions turned off, is lifted 4 m and joins
		// the Shared waypoints, with follow distances of 3, 2.5 and 3.
		Assert.False(controller.enabled || controller.detectCollisions);
		Assert.True(citizen.transform.position - was == new Vector3(0, 4, 0));
		Assert.Equal("Shared", citizen.waypointsGroupName);
		Assert.Equal(new[] { 3f, 2.5f, 3f }, new[] { citizen.playerLostDistance, citizen.minDistanceToPlayer, citizen.maxDistanceToPlayer });
		Assert.Equal("Citizen saved, money + 250", info.text);
		Assert.Equal(250, GameStatus.levelScore);
		Host.Frames(52);
		// The controller and collisions come back within 52 frames of the save.
		Assert.True(controller.enabled && controller.detectCollisions);
		NoExceptions();
	}

	[Fact]
	public void Save_citizens_arriving_together()
	{
		SaveCitizen zone = null;
		FriendlyAI first = null, second = null;
		Level(l =>
		{
			zone = new GameObject("Rooftop").AddComponent<SaveCitizen>();
			first = Citizen("First");
			second = Citizen("Second");
		});
		Host.Frames(1);
		first.playerDetected = second.playerDetected = true;
		Host.Trigger(zone.gameObject, first.gameObject);
		Host.Frames(10);
		Host.Trigger(zone.gameObject, second.gameObject);
		Host.Frames(60);
		Assert.True(first.GetComponent<CharacterController>().enabled && second.GetComponent<CharacterController>().enabled);
		// Two saves 10 frames apart each pay 250, for 500, and both controllers are re-enabled.
		Assert.Equal(500, GameStatus.levelScore);
	}

	[Fact]
	public void Trigger_quest_actions()
	{
		GameObject props = null;
		Trigger task = null, complete = null;
		Level(l =>
		{
			l.needToCompleteQuests = true;
			gameStatus.levels[0].levelTask = "Reach the exit";
			gameStatus.levels[0].quests[0] = new Quests { level = "Radio quest", isMandatory = true, questTask = "Find the radio" };
			gameStatus.gameObject.AddComponent<AudioSource>().clip = new AudioClip("jingle", 2f);
			new GameObject("Buttons").AddComponent<ButtonController>().enabled = false;
			// foundItemNumber picks quest 0, which ActivateQuest makes the current quest while
			// showing the props.
			Act(ActionType.ActivateQuest, props = Hidden("Quest props")).foundItemNumber = 0;
			task = Trig(TriggerType.OnDetonate, null);
			task.actionType = ActionType.SetDefaultTask;
			complete = Trig(TriggerType.OnDetonate, props);
			complete.actionType = ActionType.CompleteQuest;
			complete.foundItemNumber = 0;
			// QuestCompletedMusic plays the GameStatus AudioSource's jingle as soon as the level
			// starts.
			Act(ActionType.QuestCompletedMusic, null);
		});
		Host.Frames(2);
		Assert.Equal(0, GameStatus.currQuestIndex);
		Assert.True(gameStatus.IsAnyQuestActive() && props.activeSelf);
		Assert.True(gameStatus.audio.isPlaying);
		task.Detonate();
		// While a quest is active, SetDefaultTask shows that quest's task, and the level stays
		// locked.
		Assert.Equal("Find the radio", GameStatus.currLevelTask);
		Assert.False(level.unlocked);
		// CompleteQuest removes its target props, marks quest 0 Done and unlocks the level, and
		// the default level task comes back.
		complete.Detonate();
		Host.Frames(2);
		Assert.False(props);
		Assert.Equal(QuestState.Done, gameStatus.levels[0].quests[0].questState);
		Assert.True(level.unlocked);
		Assert.Equal("Reach the exit", GameStatus.currLevelTask);
		NoExceptions();
	}
}
