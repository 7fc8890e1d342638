/*
 * Exercises the damage code through its messages: pain, drowning, death, ragdoll replacement,
 * respawn and spawn overlap for NPCs using CharacterDamage; breaking, crew bail-out and detonation
 * for vehicles using DamageReceiver; and BloodPool and FootPrints. Damage arrives by
 * SendMessage("ApplyDamage", DamageInfo). Heard sits next to the damage script and records each
 * message sent to sibling scripts, so tests can compare the ordered list. Level resets the shared
 * statics and places a tagged player, DormantPlayer supplies a sleeping Player whose LevelStatus
 * collects score, and Npc, Vehicle and Walker build the subjects. Results come back through
 * GameStatus counters, audio one-shots, clone names, and Unity's false for destroyed objects.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// What the NPC's behaviour scripts are told by the damage scripts.
public class Heard : MonoBehaviour
{
	/// <summary>
	/// Each handler appends one line, so the damage type and weapon index appear in the text and
	/// order is preserved.
	/// </summary>
	public List<string> said = new List<string>();
	void PlayDamageAnim(DamageInfo info) { said.Add("PlayDamageAnim " + info.damageType); }
	void Danger() { said.Add("Danger"); }
	void IsDead() { said.Add("IsDead"); }
	void Disable() { said.Add("Disable"); }
	void SelectWeapon(int index) { said.Add("SelectWeapon " + index); }
}

public class DamageTests : SceneTest
{
	// The level as the NPC scripts see it: LevelStatus's statics and the player's root.
	internal static GameObject Level(Vector3 playerAt)
	{
		// LevelStatus and GameStatus counters are statics that would carry over from the previous
		// test, so they are zeroed before a new level is built.
		LevelStatus.player = null; LevelStatus.underwaterScript = null; LevelStatus.skySystem = null;
		LevelStatus.maxEnemies = LevelStatus.maxFriends = LevelStatus.enemyAliveCount = LevelStatus.friendAliveCount = 0;
		GameStatus.enemiesKilled = GameStatus.bossesKilled = 0;
		GameStatus.enableWaterEffects = true;
		GameObject player = new GameObject("Player", typeof(CharacterController));
		player.tag = "Player";
		player.transform.position = playerAt;
		// The player gets a CharacterController so it has a collider; the overlap test looks up
		// pairs by player.collider.
		LevelStatus.playerObject = player;
		return player;
	}

	internal static CharacterDamage Npc(string name, Vector3 at)
	{
		// Tagged Enemy, with Heard beside CharacterDamage so the messages it sends are recorded.
		GameObject go = new GameObject(name, typeof(CharacterController), typeof(AudioSource), typeof(CharacterDamage), typeof(Heard));
		go.tag = "Enemy";
		go.transform.position = at;
		return go.GetComponent<CharacterDamage>();
	}

	// An NPC's parts as the AI scripts need them: motor, animation with its locomotion and legs, eyes, a gun.
	internal static GameObject Kit<T>(GameObject npc) where T : MonoBehaviour
	{
		// T must expose a public field named lookFrom that accepts a Transform. It is set by
		// reflection: GetField returns null for a missing field, and the SetValue call would then
		// throw.
		foreach (System.Type part in new[] { typeof(CharacterController), typeof(CharacterMotor), typeof(AudioSource), typeof(CharacterDamage), typeof(AIWeapons), typeof(AIAnimation), typeof(T), typeof(Animation), typeof(LegController), typeof(LegAnimator) })
			npc.AddComponent(part);
		// The clip name locomotion is the one AIAnimation's first AIAnims entry refers to.
		npc.animation.AddClip(new AnimationClip { name = "locomotion" }, "locomotion");
		npc.GetComponent<AIAnimation>().aiAnims = new AIAnims[] { new AIAnims { locomotionAnim = "locomotion" } };
		GameObject eyes = new GameObject("Eyes"), gun = new GameObject("Gun", typeof(UniversalGun));
		// Eyes and gun are both children of the NPC; the eyes are 1.6 up and the gun stays at the
		// root.
		eyes.transform.parent = gun.transform.parent = npc.transform;
		eyes.transform.localPosition = new Vector3(0, 1.6f, 0);
		typeof(T).GetField("lookFrom").SetValue(npc.GetComponent<T>(), eyes.transform);
		npc.GetComponent<AIWeapons>().universalWeapons = new[] { gun.GetComponent<UniversalGun>() };
		return npc;
	}

	static List<string> Said(Component c) { return c.GetComponent<Heard>().said; }

	// The player's scripts, kept asleep: the score goes through its LevelStatus.
	internal static Player DormantPlayer()
	{
		GameObject scripts = new GameObject("Player scripts");
		// The object is deactivated before any component is added, so Unity runs no Awake, Start
		// or Update on Player or LevelStatus. Only the levelStateMachine reference is used, and
		// score collects in levelScore, reset here.
		scripts.SetActive(false);
		LevelStatus.player = scripts.AddComponent<Player>();
		LevelStatus.player.levelStateMachine = scripts.AddComponent<LevelStatus>();
		GameStatus.levelScore = 0;
		return LevelStatus.player;
	}

	static GameObject Sounding(string clip)
	{
		// Returns the first object whose AudioSource is playing a clip with that name, or null
		// when none is.
		foreach (AudioSource a in Object.FindObjectsOfType(typeof(AudioSource)) as AudioSource[])
			if (a.clip != null && a.clip.name == clip && a.isPlaying) return a.gameObject;
		return null;
	}

	[Fact]
	public void NPC_damage_pain_and_drowning()
	{
		CharacterDamage npc = null;
		AudioClip little = new AudioClip("little", 0.1f), big = new AudioClip("big", 0.1f), gasp = new AudioClip("gasp", 0.1f);
		Load(() =>
		{
			// The player stands 20 away on x.
			Level(new Vector3(20, 0, 0));
			npc = Npc("Soldier", Vector3.zero);
			// Different pain clips let the order of the two hits be read from oneShots. With
			// maxUnderwaterTime 1 and underwaterDamageSpeed 50, drowning sets in quickly.
			npc.painLittle = little; npc.painBig = big; npc.gaspLittle = npc.gaspBig = gasp;
			npc.maxUnderwaterTime = 1; npc.underwaterDamageSpeed = 50;
			// A second CharacterDamage with no Heard, tag or controller runs in the same frames;
			// NoExceptions at the end covers it too.
			new GameObject("Sentry", typeof(AudioSource), typeof(CharacterDamage));
		});
		Host.Frames(1);
		AudioSource sound = npc.audio;
		DamageInfo hit = new DamageInfo(10, Vector3.forward, DamageType.Bullet, true);
		// A 10-point hit leaves 90, and the DamageInfo passed in still has heavyDamage false
		// afterwards.
		npc.SendMessage("ApplyDamage", hit);
		Assert.Equal(90, npc.hitPoints, 1);
		Assert.False(hit.heavyDamage);
		Host.Frames(20);
		// The two hits play the little then the big pain sound, yet only one PlayDamageAnim
		// reaches the scripts. After 50 frames hit points sit at 61–63, a little above the 60 left
		// by 10 + 30 damage.
		npc.SendMessage("ApplyDamage", new DamageInfo(30, Vector3.zero, DamageType.Bullet, false));
		Assert.Equal(new[] { little, big }, sound.oneShots);
		Assert.Equal(new[] { "PlayDamageAnim Bullet" }, Said(npc));
		Host.Frames(50);
		Assert.InRange(npc.hitPoints, 61, 63);

		GameObject water = new GameObject("Water");
		water.SetActive(false);
		// The water object is inactive, so its UnderwaterEffects serves only as data: waterLevel
		// 5, read through LevelStatus, is above the NPC at y 0.
		LevelStatus.underwaterScript = water.AddComponent<UnderwaterEffects>();
		LevelStatus.underwaterScript.waterLevel = 5;
		// There is still no Danger after 49 frames. After 100 more, Danger has been sent and a
		// gasp played, and the NPC is destroyed and counted as one enemy kill.
		Host.Frames(49);
		List<string> heard = Said(npc);
		Assert.DoesNotContain("Danger", heard);
		Host.Frames(100);
		Assert.Contains("Danger", heard);
		Assert.Contains(gasp, sound.oneShots);
		Assert.False(npc);
		Assert.Equal(1, GameStatus.enemiesKilled);
		NoExceptions();
	}

	[Fact]
	public void NPC_death_ragdoll_replacement_and_respawn()
	{
		CharacterDamage soldier = null, guard = null;
		GameObject ragdoll = Host.Prefab("Ragdoll");
		// The ragdoll's Head child is matched by name to the soldier's head.
		new GameObject("Head").transform.parent = ragdoll.transform;
		Respawn checkpoint = null;
		Load(() =>
		{
			Level(new Vector3(20, 0, 0));
			DormantPlayer();
			checkpoint = new GameObject("Checkpoint", typeof(Respawn), typeof(AudioSource)).GetComponent<Respawn>();
			checkpoint.audio.clip = new AudioClip("whoosh", 2);
			// After one frame the checkpoint becomes Respawn.currentRespawn; its position, 90° yaw
			// and whoosh clip are checked when the guard respawns.
			checkpoint.transform.position = new Vector3(0, 0, 30);
			checkpoint.transform.rotation = Quaternion.Euler(0, 90, 0);
			soldier = Npc("Soldier", new Vector3(5, 0, 0));
			soldier.score = 100;
			soldier.deathTime = 1;
			soldier.deadReplacement = ragdoll.transform;
			soldier.dieSound = new[] { new AudioClip("scream", 1) };
			GameObject head = new GameObject("Head");
			head.transform.parent = soldier.transform;
			head.transform.localPosition = new Vector3(0, 1.7f, 0);
			guard = Npc("Guard", new Vector3(-5, 0, 0));
			// The guard respawns: 2 lives, 1 s delay.
			guard.respawn = true; guard.lives = 2; guard.respawnTime = 1;
		});
		Host.Frames(1);
		Assert.Same(checkpoint, Respawn.currentRespawn);
		// The 150-point hit kills the soldier at once: one PlayDamageAnim, one kill, and the 100
		// score reaching levelScore through the dormant player's LevelStatus. The scream is
		// playing somewhere.
		soldier.SendMessage("ApplyDamage", new DamageInfo(150, Vector3.forward, DamageType.Bullet, false));
		Assert.Equal(new[] { "PlayDamageAnim Bullet" }, Said(soldier));
		Assert.Equal(1, GameStatus.enemiesKilled);
		Assert.Equal(100, GameStatus.levelScore);
		Assert.NotNull(Sounding("scream"));
		// The soldier is still present after 45 frames and destroyed by 55, after the 1 s
		// deathTime. The Ragdoll clone's Head is placed at the soldier head's world position, (5,
		// 1.7, 0).
		Host.Frames(45);
		Assert.True(soldier);
		Host.Frames(10);
		Assert.False(soldier);
		Transform body = GameObject.Find("Ragdoll(Clone)").transform;
		Assert.Equal(new Vector3(5, 1.7f, 0), body.Find("Head").position);

		// One frame after dying, the guard's scripts, Heard included, are disabled and it stands
		// at the checkpoint with its 90° yaw. Fifty frames later Heard is enabled again, hit
		// points are 100, IsDead and then SelectWeapon 0 have been sent, and the checkpoint's clip
		// plays.
		guard.SendMessage("ApplyDamage", new DamageInfo(150, Vector3.zero, DamageType.Explosion, false));
		Host.Frames(1);
		Assert.False(guard.GetComponent<Heard>().enabled);
		Assert.Equal(new Vector3(0, 0, 30), guard.transform.position);
		Assert.Equal(90, guard.transform.eulerAngles.y, 1);
		Host.Frames(50);
		Assert.True(guard.GetComponent<Heard>().enabled);
		Assert.Equal(100, guard.hitPoints);
		Assert.False(guard.isDead);
		Assert.Equal(new[] { "IsDead", "SelectWeapon 0" }, Said(guard));
		Assert.True(checkpoint.audio.isPlaying);
		// The second death destroys the guard within a frame. Kills reach 3: the soldier plus the
		// guard twice.
		guard.SendMessage("ApplyDamage", new DamageInfo(150, Vector3.zero, DamageType.Explosion, false));
		Host.Frames(1);
		Assert.False(guard);
		Assert.Equal(3, GameStatus.enemiesKilled);
		NoExceptions();
	}

	[Fact]
	public void Respawned_NPC_keeps_its_outfit()
	{
		CharacterDamage citizen = null;
		Load(() =>
		{
			Level(new Vector3(20, 0, 0));
			new GameObject("Checkpoint", typeof(Respawn));
			citizen = Npc("Citizen", Vector3.zero);
			citizen.respawn = true; citizen.respawnTime = 1;
			RandomCharacter outfit = citizen.gameObject.AddComponent<RandomCharacter>();
			outfit.faces = new GameObject[3];
			// After death and respawn, exactly one of the three faces is still active, because
			// GetComponentsInChildren skips inactive objects by default.
			for (int i = 0; i < 3; i++) { outfit.faces[i] = new GameObject("face" + i); outfit.faces[i].transform.parent = citizen.transform; }
		});
		Host.Frames(1);
		citizen.SendMessage("ApplyDamage", new DamageInfo(150, Vector3.zero, DamageType.Bullet, false));
		Host.Frames(60);
		Assert.False(citizen.isDead);
		Assert.Single(citizen.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("face"));
		NoExceptions();
	}

	[Fact]
	public void NPC_anti_overlap_on_spawn()
	{
		CharacterDamage npc = null;
		GameObject player = null, comrade = null, friend = null;
		Load(() =>
		{
			player = Level(new Vector3(0.5f, 0, 0));
			comrade = new GameObject("Comrade", typeof(BoxCollider)) { tag = "Enemy" };
			comrade.transform.position = new Vector3(0, 3, 0.8f);
			friend = new GameObject("Friend", typeof(BoxCollider)) { tag = "Friend" };
			friend.transform.position = new Vector3(2, 0, 0);
			npc = Npc("Soldier", Vector3.zero);
		});
		// Physics.ignored is looked up as the pair (other collider, NPC collider), in that order.
		bool Ignored(GameObject o) { return Physics.ignored.Contains(new KeyValuePair<Collider, Collider>(o.collider, npc.collider)); }
		// Right after load, the overlapping player 0.5 away and the Enemy-tagged comrade ignore
		// the NPC's collider, while the Friend-tagged object 2 away does not.
		Assert.True(Ignored(player) && Ignored(comrade));
		Assert.False(Ignored(friend));
		// Once the player is 3 away, the ignore is lifted for it within 16 frames, while the
		// comrade's stays.
		player.transform.position = new Vector3(3, 0, 0);
		Host.Frames(16);
		Assert.False(Ignored(player));
		Assert.True(Ignored(comrade));
		NoExceptions();
	}

	static DamageReceiver Vehicle(Vector3 at)
	{
		GameObject go = new GameObject("Jeep", typeof(BoxCollider), typeof(AudioSource), typeof(DamageReceiver), typeof(Heard));
		go.transform.position = at;
		DamageReceiver jeep = go.GetComponent<DamageReceiver>();
		jeep.brokenParticleEffect = new GameObject("Smoke");
		jeep.brokenParticleEffect.transform.parent = go.transform;
		// The smoke starts with emission off, so its emit flag shows when the vehicle breaks.
		jeep.brokenParticleEffect.AddComponent<ParticleEmitter>().emit = false;
		return jeep;
	}

	[Fact]
	public void Destructible_damage_and_crew_bail_out()
	{
		DamageReceiver jeep = null;
		AudioClip creak = new AudioClip("creak", 1);
		Load(() =>
		{
			Level(new Vector3(50, 0, 0));
			DormantPlayer();
			jeep = Vehicle(new Vector3(10, 0, 0));
			jeep.brokenSound = creak;
			jeep.brokenDelay = 2;
			jeep.crewPrefabs = new[] { Host.Prefab("Driver").transform, Host.Prefab("Gunner").transform };
			jeep.crewSpawnPoints = new[] { new Vector3(-2, 0, 0), new Vector3(2, 0, 0) };
		});
		Host.Frames(1);
		// 80 damage makes no sound. The next 15, 95 in total, play the creak once, start the smoke
		// and send Disable.
		jeep.SendMessage("ApplyDamage", new DamageInfo(80, Vector3.forward, DamageType.Bullet, false));
		Assert.Empty(jeep.audio.oneShots);
		jeep.SendMessage("ApplyDamage", new DamageInfo(15, Vector3.forward, DamageType.Bullet, false));
		Assert.Equal(new[] { creak }, jeep.audio.oneShots);
		Assert.True(jeep.GetComponentInChildren<ParticleEmitter>().emit);
		Assert.Equal(new[] { "Disable" }, Said(jeep));
		// With brokenDelay 2, no driver exists 145 frames later, but by 155 the crew stands at the
		// jeep's x ± 2: (8, 0, 0) and (12, 0, 0).
		Host.Frames(145);
		Assert.Null(GameObject.Find("Driver(Clone)"));
		Host.Frames(10);
		Assert.Equal(new Vector3(8, 0, 0), GameObject.Find("Driver(Clone)").transform.position);
		Assert.Equal(new Vector3(12, 0, 0), GameObject.Find("Gunner(Clone)").transform.position);
		// The jeep is still present 90 frames later and gone after 10 more, counted as one enemy
		// kill.
		Host.Frames(90);
		Assert.True(jeep);
		Host.Frames(10);
		Assert.False(jeep);
		Assert.Equal(1, GameStatus.enemiesKilled);
		NoExceptions();
	}

	[Fact]
	public void Crew_stays_inside_when_the_side_is_full()
	{
		DamageReceiver jeep = null, truck = null;
		Load(() =>
		{
			Level(new Vector3(50, 0, 0));
			DormantPlayer();
			jeep = Vehicle(Vector3.zero);
			truck = Vehicle(Vector3.zero);
			truck.isEnemy = false;
			jeep.crewPrefabs = new[] { Host.Prefab("Driver").transform };
			truck.crewPrefabs = new[] { Host.Prefab("Citizen").transform };
			jeep.crewSpawnPoints = truck.crewSpawnPoints = new[] { Vector3.zero };
		});
		// These limits are set after Load, because Level zeroes them. With four of four enemies
		// alive, the jeep's Driver stays inside, while the non-enemy truck's Citizen gets out
		// within 160 frames.
		LevelStatus.maxEnemies = LevelStatus.enemyAliveCount = 4;
		jeep.SendMessage("ApplyDamage", new DamageInfo(95, Vector3.zero, DamageType.Bullet, false));
		truck.SendMessage("ApplyDamage", new DamageInfo(95, Vector3.zero, DamageType.Bullet, false));
		Host.Frames(160);
		Assert.Null(GameObject.Find("Driver(Clone)"));
		Assert.NotNull(GameObject.Find("Citizen(Clone)"));
		NoExceptions();
	}

	[Fact]
	public void Destructible_detonation_and_dead_replacement()
	{
		DamageReceiver tank = null;
		GameObject wreck = Host.Prefab("Wreck"), explosion = Host.Prefab("Explosion");
		GameObject turret = new GameObject("Turret");
		turret.transform.parent = wreck.transform;
		// The wreck prefab carries a Turret with a Hatch below it, as the checks after detonation
		// require.
		new GameObject("Hatch").transform.parent = turret.transform;
		Load(() =>
		{
			Level(new Vector3(50, 0, 0));
			DormantPlayer();
			tank = Vehicle(new Vector3(0, 0, 10));
			tank.isBoss = true; tank.score = 500;
			tank.detonationDelay = 1;
			tank.dieSound = new AudioClip("boom", 3);
			tank.explosion = explosion.transform;
			tank.deadReplacement = wreck.transform;
			GameObject top = new GameObject("Turret");
			top.transform.parent = tank.transform;
			// The tank's own Turret is turned 45°, and the wreck's Turret is expected to take that
			// angle.
			top.transform.localRotation = Quaternion.Euler(0, 45, 0);
			tank.SendMessage("SelectWeapon", 2);
		});
		Host.Frames(1);
		// The smoke is switched on before the hit so that its emit flag can later show it being
		// stopped.
		tank.GetComponentInChildren<ParticleEmitter>().emit = true;
		tank.SendMessage("ApplyDamage", new DamageInfo(150, Vector3.zero, DamageType.Explosion, false));
		// The boom plays immediately, while detonation waits for detonationDelay.
		Assert.NotNull(Sounding("boom"));
		// The tank is still present at 45 frames with no boss counted. The smoke reference is
		// taken now so it can be read after the tank is destroyed.
		Host.Frames(45);
		Assert.True(tank);
		Assert.Equal(0, GameStatus.bossesKilled);
		ParticleEmitter smoke = tank.GetComponentInChildren<ParticleEmitter>();
		// By 55 frames the tank is gone and the smoke stopped, one enemy and one boss are counted,
		// the score is 500, and the explosion clone is at the tank's position.
		Host.Frames(10);
		Assert.False(tank);
		Assert.False(smoke.emit);
		Assert.Equal(1, GameStatus.enemiesKilled);
		Assert.Equal(1, GameStatus.bossesKilled);
		Assert.Equal(500, GameStatus.levelScore);
		Assert.Equal(new Vector3(0, 0, 10), GameObject.Find("Explosion(Clone)").transform.position);
		// The Wreck clone ends with no children. The Turret found is unparented with the 45° yaw,
		// and the Hatch is unparented too.
		Transform body = GameObject.Find("Wreck(Clone)").transform;
		Assert.Equal(0, body.childCount);
		Transform top = GameObject.Find("Turret").transform;
		Assert.Equal(45, top.eulerAngles.y, 1);
		Assert.Null(top.parent);
		Assert.Null(GameObject.Find("Hatch").transform.parent);
		NoExceptions();
	}

	[Fact]
	public void Blood_pool()
	{
		BloodPool bleeding = null;
		Rigidbody body = null;
		GameObject pool = Host.Prefab("Pool");
		GameObject decal = new GameObject("Decal", typeof(Projector));
		decal.transform.parent = pool.transform;
		decal.GetComponent<Projector>().orthographicSize = 0.1f;
		Load(() =>
		{
			// The 10×1×10 ground at the origin has its top at 0.5; the body starts at (1, 2, 0)
			// and falls onto it.
			new GameObject("Ground", typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(10, 1, 10);
			body = new GameObject("Ragdoll", typeof(Rigidbody)).rigidbody;
			body.transform.position = new Vector3(1, 2, 0);
			bleeding = body.gameObject.AddComponent<BloodPool>();
			bleeding.bloodPoolOrigin = body;
			bleeding.bloodPoolPrefab = pool.transform;
			bleeding.raycastLayerMask = Physics.AllLayers;
		});
		// Projectors are allowed and the counter is zeroed after Load.
		GameStatus.projectorsAllowed = true;
		GameStatus.projectors = 0;
		// No pool exists at 95 frames. By 105 a single one lies under the body at (1, 0.5, 0), and
		// the projector count is 1.
		Host.Frames(95);
		Assert.Null(GameObject.Find("Pool(Clone)"));
		Host.Frames(10);
		Transform spilled = GameObject.Find("Pool(Clone)").transform;
		Assert.Equal(new Vector3(1, 0.5f, 0), spilled.position);
		Assert.Equal(1, GameStatus.projectors);
		Projector projector = spilled.GetComponentInChildren<Projector>();
		// Over 250 frames the decal grows from its 0.1 size to 0.2–0.9.
		Host.Frames(250);
		float size = projector.orthographicSize;
		Assert.InRange(size, 0.2f, 0.9f);
		// After the body is pushed up for 2 frames and stopped, the size is unchanged to two
		// decimals over 100 frames, and no second projector appears.
		body.velocity = Vector3.up;
		Host.Frames(2);
		body.velocity = Vector3.zero;
		Host.Frames(100);
		Assert.Equal(size, projector.orthographicSize, 2);
		Assert.Equal(1, GameStatus.projectors);
		NoExceptions();
	}

	// A walker over tagged ground, with the sounds of its steps and, when legged, the leg scripts.
	static FootPrints Walker(string ground, bool legged, float x, bool legs = true)
	{
		GameObject floor = new GameObject("Floor", typeof(BoxCollider));
		floor.tag = ground;
		// The 4×1×40 floor at y = -1.5 has its top at -1 and is long along z for walking. The
		// ankles sit at y -0.9, 0.2 either side.
		floor.transform.position = new Vector3(x, -1.5f, 0);
		floor.GetComponent<BoxCollider>().size = new Vector3(4, 1, 40);
		GameObject go = new GameObject("Walker", typeof(CharacterController), typeof(AudioSource));
		go.transform.position = new Vector3(x, 0, 0);
		// With legs false, no LegController is added at all. When legged, LegAnimator joins and
		// alternative is set.
		if (legs)
		{
			LegController lc = go.AddComponent<LegController>();
			lc.legs = new LegController.LegInfo[2];
			for (int i = 0; i < 2; i++)
			{
				lc.legs[i] = new LegController.LegInfo { ankle = new GameObject(i == 0 ? "Left" : "Right").transform };
				lc.legs[i].ankle.parent = go.transform;
				lc.legs[i].ankle.localPosition = new Vector3(i == 0 ? -0.2f : 0.2f, -0.9f, 0);
			}
			if (legged) go.AddComponent<LegAnimator>();
		}
		FootPrints feet = go.AddComponent<FootPrints>();
		feet.alternative = legged;
		feet.footAudioSource = go.audio;
		// Run sounds go to a separate source, so they can be counted apart from footsteps.
		feet.runAudioSource = new GameObject("Run", typeof(AudioSource)).audio;
		feet.dirtSteps = new[] { new AudioClip("dirt", 0.2f) };
		feet.metalSteps = new[] { new AudioClip("metal", 0.2f) };
		feet.runSounds = new[] { new AudioClip("run", 0.2f) };
		feet.soundLayers = Physics.AllLayers;
		feet.footprintLayers = Physics.AllLayers;
		return feet;
	}

	static void Walk(Component c, float speed, int frames)
	{
		// Each frame moves the controller by speed × 0.02 and then runs that frame.
		for (int i = 0; i < frames; i++) { c.GetComponent<CharacterController>().Move(Vector3.forward * speed * 0.02f); Host.Frames(1); }
	}

	static List<string> Steps(AudioSource a) { return a.oneShots.ConvertAll(c => c.name); }

	[Fact]
	public void Footstep_sounds()
	{
		FootPrints feet = null, legged = null;
		Load(() =>
		{
			feet = Walker("Metal", false, 0, false);
			legged = Walker("Wood", true, 10);
		});
		Host.Frames(2);
		// Four strikes, standing, after a slow step, after a fast step and in water, give two
		// metal footsteps and two run sounds in total.
		feet.SendMessage("OnFootStrike");
		Walk(feet, 1, 1);
		feet.SendMessage("OnFootStrike");
		Walk(feet, 3, 1);
		feet.SendMessage("OnFootStrike");
		feet.inWater = true;
		feet.SendMessage("OnFootStrike");
		Assert.Equal(new[] { "metal", "metal" }, Steps(feet.footAudioSource));
		Assert.Equal(new[] { "run", "run" }, Steps(feet.runAudioSource));
		// 110 frames of walking at speed 1 plus one strike give three dirt steps and no run
		// sounds, though this floor is tagged Wood.
		Walk(legged, 1, 110);
		legged.SendMessage("OnFootStrike");
		Assert.Equal(new[] { "dirt", "dirt", "dirt" }, Steps(legged.footAudioSource));
		Assert.Empty(legged.runAudioSource.oneShots);
		NoExceptions();
	}

	static int Count(string name)
	{
		// Counts active Transforms with exactly that name; FindObjectsOfType skips inactive
		// objects.
		return System.Array.FindAll(Object.FindObjectsOfType(typeof(Transform)) as Transform[], t => t.name == name).Length;
	}

	[Fact]
	public void Footprint_decals_after_blood_or_water()
	{
		FootPrints legged = null, still = null;
		GameObject blood = null, puddle = null;
		Load(() =>
		{
			Level(new Vector3(50, 0, 0));
			legged = Walker("Dirt", true, 0);
			still = Walker("Dirt", false, 10);
			foreach (FootPrints f in new[] { legged, still })
			{
				// Both walkers leave at most two footprints of each kind.
				f.numberOfFootprints = 2;
				f.bloodFootprintL = Host.Prefab("BloodL"); f.bloodFootprintR = Host.Prefab("BloodR");
				f.waterFootprintL = Host.Prefab("WetL"); f.waterFootprintR = Host.Prefab("WetR");
			}
			// The blood trigger keeps FootPrintsStarter's default type, and the puddle is switched
			// to Water.
			blood = new GameObject("Blood", typeof(BoxCollider), typeof(FootPrintsStarter));
			puddle = new GameObject("Puddle", typeof(BoxCollider), typeof(FootPrintsStarter));
			puddle.GetComponent<FootPrintsStarter>().footprintsType = FootprintsType.Water;
		});
		Host.Frames(2);
		// Leaving the blood trigger starts bloody prints. 200 frames of walking leave two on each
		// side, at floor height -1.
		Host.Trigger(blood, legged.gameObject, "Exit");
		Walk(legged, 1, 200);
		Assert.Equal(2, Count("BloodL(Clone)"));
		Assert.Equal(2, Count("BloodR(Clone)"));
		Assert.Equal(-1, GameObject.Find("BloodL(Clone)").transform.position.y, 3);
		// After leaving the puddle, two FootPrint broadcasts with the left ankle, the second with
		// inWater set, leave one wet print at the ankle's x of 9.8 and floor height -1.
		Host.Trigger(puddle, still.gameObject, "Exit");
		Host.Frames(2);
		Transform left = still.GetComponent<LegController>().legs[0].ankle;
		still.BroadcastMessage("FootPrint", left);
		still.inWater = true;
		still.BroadcastMessage("FootPrint", left);
		Assert.Equal(1, Count("WetL(Clone)"));
		Assert.Equal(new Vector3(9.8f, -1, 0), GameObject.Find("WetL(Clone)").transform.position);
		NoExceptions();
	}
}
