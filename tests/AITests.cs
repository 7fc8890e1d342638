/*
 * Scene tests for the game's AI scripts, driven through whole frames rather than direct calls.
 * Each test builds a level inside Load from the helpers below: a ground box, a tagged player that
 * also serves as LevelStatus.currCamera, optional waypoints, and NPCs, animals or a car assembled
 * as a designer would. It then steps Host.Frames, sends the messages the game would send
 * (ApplyDamage, Danger, OnFire, Disable), and asserts on CharacterMotor input, animation, audio
 * and ammunition. Frame counts set the timing, so moving an assertion to another step changes what
 * it checks. Firing is read as the drop from the 30 rounds the helper loads into the first gun.
 */
using UnityEngine;
using Xunit;

public class AITests : SceneTest
{
	static AnimationClip Clip(string name, float length) { return new AnimationClip { name = name, length = length }; }

	// The ground, and the player standing on it.
	static GameObject Level(Vector3 playerAt)
	{
		GameObject ground = new GameObject("Ground", typeof(BoxCollider));
		// A 400 by 1 by 400 box centred at y -0.5 puts its top face at y 0 (-0.5 + 1/2), the
		// height where the tests place feet and where the fall test expects the NPC to land.
		ground.GetComponent<BoxCollider>().size = new Vector3(400f, 1f, 400f);
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		GameObject player = new GameObject("Player", typeof(CharacterController));
		player.tag = "Player";
		// Centre one unit up, so the capsule stands on the transform position rather than being
		// centred on it.
		player.GetComponent<CharacterController>().center = Vector3.up;
		player.transform.position = playerAt;
		// Published before any AI is created, and the player's transform doubles as the current
		// camera, so anything reading LevelStatus.currCamera measures from the player.
		LevelStatus.playerObject = player;
		LevelStatus.currCamera = player.transform;
		return player;
	}

	static AutoWayPoint Waypoint(Vector3 at, float pauseTime)
	{
		AutoWayPoint point = new GameObject("Waypoint", typeof(AutoWayPoint)).GetComponent<AutoWayPoint>();
		point.transform.position = at;
		point.pauseTime = pauseTime;
		return point;
	}

	// A human NPC as the designer puts it together: the parts AIAnimation needs, eyes, and a loaded gun.
	static GameObject Npc<T>(string tag, Vector3 at) where T : MonoBehaviour
	{
		// T is the controlling behaviour, EnemyAI or FriendlyAI in these tests; the other
		// components are the parts AIAnimation and the weapons work with.
		GameObject npc = new GameObject(tag, typeof(CharacterController), typeof(CharacterMotor), typeof(AudioSource), typeof(CharacterDamage), typeof(AIWeapons), typeof(AIAnimation), typeof(T), typeof(Animation), typeof(LegController), typeof(LegAnimator));
		npc.tag = tag;
		npc.transform.position = at;
		npc.GetComponent<CharacterController>().center = Vector3.up;
		npc.animation.AddClip(new AnimationClip { name = "locomotion", wrapMode = WrapMode.Loop }, "locomotion");
		// One animation set, matching the single gun; the weapon-selection test gives two sets
		// when it gives two guns.
		npc.GetComponent<AIAnimation>().aiAnims = new AIAnims[] { new AIAnims { locomotionAnim = "locomotion" } };
		GameObject eyes = new GameObject("Eyes");
		eyes.transform.parent = npc.transform;
		eyes.transform.localPosition = new Vector3(0f, 1.6f, 0f);
		// Set by reflection because T is only known to be a MonoBehaviour; any T used here needs a
		// public field named lookFrom, or GetField returns null and SetValue throws
		// NullReferenceException.
		typeof(T).GetField("lookFrom").SetValue(npc.GetComponent<T>(), eyes.transform);
		GameObject gun = new GameObject("Gun", typeof(UniversalGun));
		gun.transform.parent = npc.transform;
		gun.transform.localPosition = new Vector3(0f, 1.4f, 0.5f);
		// Every count a test compares against starts from these 30 rounds in universalWeapons[0],
		// which is what Bullets reads.
		gun.GetComponent<UniversalGun>().bulletsLeft = 30;
		npc.GetComponent<AIWeapons>().universalWeapons = new UniversalGun[] { gun.GetComponent<UniversalGun>() };
		return npc;
	}

	static int Bullets(GameObject npc) { return npc.GetComponent<AIWeapons>().universalWeapons[0].bulletsLeft; }
	static CharacterMotor Motor(GameObject npc) { return npc.GetComponent<CharacterMotor>(); }
	/// <summary>
	/// Drops the height before measuring, so only headings are compared: (0, 0.5, 1) against (0, 0,
	/// 1) gives 0 degrees.
	/// </summary>
	static float Angle(Vector3 a, Vector3 b) { a.y = 0f; b.y = 0f; return Vector3.Angle(a, b); }

	[Fact]
	public void NPC_humanoid_locomotion_and_idle()
	{
		GameObject npc = null;
		AudioClip hum = new AudioClip("hum", 1f);
		Load(() =>
		{
			// The player is 100 units away, out of sight, so the NPC is left to idle and patrol.
			Level(new Vector3(0f, 0f, -100f));
			Waypoint(Vector3.zero, 2f);
			Waypoint(new Vector3(10f, 0f, 0f), 2f);
			// This waypoint is nearer (5 units against 10) but in another group, so heading +x
			// toward (10, 0, 0) shows that patrol keeps to the default group.
			Waypoint(new Vector3(0f, 0f, 5f), 2f).groupName = "Other";
			npc = Npc<EnemyAI>("Enemy", Vector3.zero);
			npc.animation.AddClip(Clip("wave", 0.3f), "wave");
			AIIdle idle = npc.GetComponent<AIAnimation>().aiIdle;
			// Two entries of the same short clip, so whichever idle animation is picked, the test
			// can check for "wave".
			idle.idleAnimations = new AnimationClip[] { npc.animation["wave"].clip, npc.animation["wave"].clip };
			idle.idleSounds = new AudioClip[] { hum };
			idle.idleTimeThreshold = 0.5f;
		});
		// With idleTimeThreshold 0.5, 80 frames are expected to reach the idle state before the
		// NPC starts walking.
		Host.Frames(80);
		Assert.True(npc.GetComponent<LegAnimator>().startAutomatically);
		Assert.True(npc.animation.IsPlaying("wave"));
		Assert.True(npc.audio.isPlaying && npc.audio.clip == hum);
		Host.Frames(110);
		// The third argument is decimal precision, so 1.6 need only match to two places.
		Assert.Equal(1.6f, Motor(npc).movement.maxForwardSpeed, 2);
		Assert.InRange(Angle(npc.transform.forward, Vector3.right), 0f, 1f);
		Assert.InRange(Angle(Motor(npc).inputMoveDirection, Vector3.right), 0f, 1f);
		Host.Frames(100);
		// Partway along the 10-unit leg to (10, 0, 0), with the idle clip stopped and locomotion
		// playing.
		Assert.InRange(npc.transform.position.x, 2f, 8.5f);
		Assert.True(npc.animation.IsPlaying("locomotion") && !npc.animation.IsPlaying("wave"));
		NoExceptions();
	}

	static AnimationClip[] Clips(string name, float length) { return new AnimationClip[] { Clip(name, length) }; }

	static void DamageClips(GameObject npc, AIDamage damage)
	{
		// Impact clips last 0.5 s and death clips 1 s, which fixes the frame counts the damage
		// tests wait for.
		damage.impactFront = Clips("hitFront", 0.5f); damage.impactBack = Clips("hitBack", 0.5f);
		damage.impactLeft = Clips("hitLeft", 0.5f); damage.impactRight = Clips("hitRight", 0.5f);
		damage.deathFront = Clips("dieFront", 1f); damage.deathBack = Clips("dieBack", 1f);
		damage.deathLeft = Clips("dieLeft", 1f); damage.deathRight = Clips("dieRight", 1f);
		// Each clip is registered under its own name, so IsPlaying can find it by that name.
		foreach (AnimationClip[] clips in new AnimationClip[][] { damage.impactFront, damage.impactBack, damage.impactLeft, damage.impactRight, damage.deathFront, damage.deathBack, damage.deathLeft, damage.deathRight })
			npc.animation.AddClip(clips[0], clips[0].name);
	}

	[Fact]
	public void NPC_hit_death_reaction_reload_pose_and_reset()
	{
		GameObject npc = null;
		Load(() =>
		{
			Level(new Vector3(0f, 0f, -100f));
			npc = Npc<EnemyAI>("Enemy", Vector3.zero);
			DamageClips(npc, npc.GetComponent<AIAnimation>().aiDamage);
		});
		AIAnimation ai = npc.GetComponent<AIAnimation>();
		Host.Frames(2);
		// The hit travels toward -x while the NPC faces +z, so it comes from the NPC's right side
		// and hitRight is expected.
		npc.SendMessage("ApplyDamage", new DamageInfo(10, Vector3.left, DamageType.Bullet, false));
		Assert.True(npc.animation.IsPlaying("hitRight"));
		// While the hit reaction plays the NPC is busy and its motor takes no input; both come
		// back within 30 frames of the 0.5 s clip.
		Assert.True(ai.busy && !Motor(npc).canControl);
		Host.Frames(30);
		Assert.True(!ai.busy && Motor(npc).canControl);
		Assert.True(npc.animation.IsPlaying("locomotion"));

		npc.SendMessage("Reloading", 1f);
		Assert.True(ai.busy);
		Host.Frames(60);
		Assert.False(ai.busy);

		// 200 damage is expected to kill; a hit travelling -z comes from in front, hence dieFront,
		// and deathTime takes that clip's 1 s length.
		npc.SendMessage("ApplyDamage", new DamageInfo(200, Vector3.back, DamageType.Bullet, false));
		Assert.True(npc.animation.IsPlaying("dieFront"));
		Assert.Equal(1f, npc.GetComponent<CharacterDamage>().deathTime);
		Host.Frames(45);
		// The comparison uses UnityEngine.Object's == operator, which reports a destroyed object
		// as null, so the NPC must outlive 45 frames and be gone by 55.
		Assert.True(npc != null);
		Host.Frames(10);
		Assert.True(npc == null);
		NoExceptions();
	}

	[Fact]
	public void Fall_damage_and_landing()
	{
		GameObject npc = null;
		AnimalAI animal = null;
		Load(() =>
		{
			Level(new Vector3(0f, 0f, -100f));
			npc = Npc<EnemyAI>("Enemy", new Vector3(0f, 7f, 0f));
			npc.animation.AddClip(Clip("fall", 1f), "fall");
			npc.GetComponent<AIAnimation>().aiJumping.jumpingAnimation = npc.animation["fall"].clip;
			// Regeneration is off, so the fall damage stays readable after landing.
			npc.GetComponent<CharacterDamage>().regenerateHealth = false;
			animal = Animal("Enemy", new Vector3(10f, 7f, 0f));
			animal.animation.AddClip(Clip("leap", 1f), "leap");
			animal.animalJumping.jumpAnim = new AnimationClip[] { animal.animation["leap"].clip };
			animal.GetComponent<CharacterDamage>().regenerateHealth = false;
		});
		Host.Frames(20);
		Assert.True(npc.animation.IsPlaying("fall") && animal.animation.IsPlaying("leap"));
		Host.Frames(60);
		Assert.Equal(0f, npc.transform.position.y, 2);
		// Both the human NPC and the animal, dropped from height 7, are expected to land at 50 hit
		// points.
		Assert.Equal(50f, npc.GetComponent<CharacterDamage>().hitPoints);
		Assert.Equal(50f, animal.GetComponent<CharacterDamage>().hitPoints);
		Assert.True(npc.animation.IsPlaying("locomotion"));
		// A fall from 12 instead of 7 is expected to be fatal.
		npc.transform.position = new Vector3(0f, 12f, 0f);
		Host.Frames(100);
		Assert.True(npc == null);
		NoExceptions();
	}

	[Fact]
	public void Enemy_shoots_the_player_in_bursts_crouched()
	{
		GameObject npc = null;
		Load(() =>
		{
			Level(new Vector3(0f, 0f, 20f));
			npc = Npc<EnemyAI>("Enemy", new Vector3(5f, 0f, 0f));
		});
		EnemyAI enemy = npc.GetComponent<EnemyAI>();
		// Min and max are set equal so bursts and pauses are fixed: 0.25 s of fire, then 1 s
		// without.
		enemy.burstTimeMin = enemy.burstTimeMax = 0.25f;
		enemy.burstIntervalMin = enemy.burstIntervalMax = 1f;
		Host.Frames(20);
		AIAnimation ai = npc.GetComponent<AIAnimation>();
		Assert.True(ai.aim && ai.crouch && enemy.wasDetected);
		// Crouching is also read from the controller, which is expected to shrink to height 0.9.
		Assert.Equal(0.9f, npc.GetComponent<CharacterController>().height);
		// (-5, 0, 20) is the player at (0, 0, 20) minus the NPC at (5, 0, 0), so the NPC faces its
		// target.
		Assert.InRange(Angle(npc.transform.forward, new Vector3(-5f, 0f, 20f)), 0f, 1f);
		int first = Bullets(npc);
		Assert.InRange(first, 27, 28);
		Host.Frames(40);
		// Within the 1 s pause no rounds are spent; the next burst, 30 frames later, takes two or
		// three.
		Assert.Equal(first, Bullets(npc));
		Host.Frames(30);
		Assert.InRange(Bullets(npc), first - 3, first - 2);
		NoExceptions();
	}

	[Fact]
	public void Enemy_runs_at_a_far_target_and_backs_away_from_a_close_one()
	{
		GameObject npc = null, player = null;
		Load(() =>
		{
			player = Level(new Vector3(0f, 0f, 40f));
			npc = Npc<EnemyAI>("Enemy", Vector3.zero);
		});
		Host.Frames(10);
		AIAnimation ai = npc.GetComponent<AIAnimation>();
		Assert.Equal(3f, Motor(npc).movement.maxForwardSpeed);
		Assert.Equal(Vector3.forward, Motor(npc).inputMoveDirection);
		Assert.False(ai.aim || ai.crouch);
		// At 1.5 units the target is too close, so the NPC is expected to step back while still
		// aiming, standing rather than crouched.
		player.transform.position = new Vector3(0f, 0f, 1.5f);
		Host.Frames(2);
		Assert.Equal(Vector3.back, Motor(npc).inputMoveDirection);
		Assert.True(ai.aim && !ai.crouch);
		NoExceptions();
	}

	[Fact]
	public void Enemy_hears_of_targets_from_shots_and_allies()
	{
		GameObject npc = null, ally = null, wall = null;
		Load(() =>
		{
			Level(new Vector3(0f, 0f, -20f));
			// The wall at z -10 stands between the player at z -20 and the NPCs, so neither can
			// see the player at first.
			wall = new GameObject("Wall", typeof(BoxCollider));
			wall.GetComponent<BoxCollider>().size = new Vector3(40f, 10f, 1f);
			wall.transform.position = new Vector3(0f, 0f, -10f);
			npc = Npc<EnemyAI>("Enemy", Vector3.zero);
			ally = Npc<EnemyAI>("Enemy", new Vector3(3f, 0f, 0f));
		});
		Host.Frames(5);
		Assert.False(npc.GetComponent<EnemyAI>().wasDetected);
		// A shot heard is expected to send the NPC running at 3 toward the unseen player, that is
		// toward -z.
		npc.SendMessage("OnFire");
		Host.Frames(25);
		Assert.Equal(3f, Motor(npc).movement.maxForwardSpeed);
		Assert.InRange(Angle(npc.transform.forward, Vector3.back), 0f, 1f);
		Assert.False(ally.GetComponent<EnemyAI>().wasDetected);
		Host.Frames(40);
		// The ally 3 units away learns of the target only later, so the information passes from
		// the first NPC rather than from the shot.
		Assert.True(ally.GetComponent<EnemyAI>().wasDetected);
		wall.SetActive(false);
		Host.Frames(2);
		// With the wall gone the player is in sight and the NPC aims.
		Assert.True(npc.GetComponent<AIAnimation>().aim);
		NoExceptions();
	}

	[Fact]
	public void Enemy_in_danger_flees_along_the_waypoints()
	{
		GameObject npc = null;
		Load(() =>
		{
			Level(new Vector3(0f, 0f, -100f));
			Waypoint(new Vector3(0f, 0f, 5f), 1f);
			Waypoint(new Vector3(-20f, 0f, 5f), 1f);
			Waypoint(new Vector3(20f, 0f, 0f), 1f);
			npc = Npc<EnemyAI>("Enemy", new Vector3(0f, 0f, 4f));
		});
		Host.Frames(5);
		npc.SendMessage("Danger");
		Host.Frames(20);
		Assert.Equal(3f, Motor(npc).movement.maxForwardSpeed);
		// From (0, 0, 4) a heading of almost exactly -x points toward the waypoint at (-20, 0, 5),
		// not toward (20, 0, 0).
		Assert.True(Motor(npc).inputMoveDirection.x < -0.99f);
		NoExceptions();
	}

	[Fact]
	public void Friend_follows_the_player_between_min_and_max_distance()
	{
		GameObject player = null, npc = null;
		Load(() =>
		{
			player = Level(new Vector3(0f, 0f, 10f));
			npc = Npc<FriendlyAI>("Friend", Vector3.zero);
		});
		FriendlyAI friend = npc.GetComponent<FriendlyAI>();
		Host.Frames(5);
		Assert.True(friend.playerDetected);
		Assert.Equal(3f, Motor(npc).movement.maxForwardSpeed);
		Assert.Equal(Vector3.forward, Motor(npc).inputMoveDirection);
		player.transform.position = new Vector3(0f, 0f, 2f);
		Host.Frames(2);
		// The player distances probe the follow band: the friend stands still at 2 and at 5 and
		// walks again at 6.5.
		Assert.Equal(Vector3.zero, Motor(npc).inputMoveDirection);
		player.transform.position = new Vector3(0f, 0f, 5f);
		Host.Frames(2);
		Assert.Equal(Vector3.zero, Motor(npc).inputMoveDirection);
		player.transform.position = new Vector3(0f, 0f, 6.5f);
		Host.Frames(2);
		Assert.Equal(Vector3.forward, Motor(npc).inputMoveDirection);
		player.transform.position = new Vector3(0f, 0f, 60f);
		Host.Frames(2);
		// At 60 units the player is expected to be out of detection range.
		Assert.False(friend.playerDetected);
		NoExceptions();
	}

	[Fact]
	public void Recruit_keeps_formation_and_takes_squad_commands()
	{
		GameObject npc = null, enemy = null;
		Load(() =>
		{
			Level(new Vector3(0f, 0f, 20f));
			npc = Npc<FriendlyAI>("Friend", Vector3.zero);
			enemy = new GameObject("Enemy", typeof(BoxCollider));
			enemy.tag = "Enemy";
			// The enemy has only a collider and stays inactive until the cease-fire command is
			// given, so it cannot be engaged earlier.
			enemy.transform.position = new Vector3(-20f, 1f, 0f);
			enemy.SetActive(false);
		});
		FriendlyAI friend = npc.GetComponent<FriendlyAI>();
		friend.isRecruit = true;
		// The formation point is the player at (0, 0, 20) plus this offset, which gives the (4, 0,
		// 18) the headings below are checked against.
		friend.offsetFromPlayer = new Vector3(4f, 0f, -2f);
		Host.Frames(30);
		Assert.InRange(Angle(npc.transform.forward, new Vector3(4f, 0f, 18f) - npc.transform.position), 0f, 5f);
		friend.CommandMove(new Vector3(0f, 0f, -10f));
		Host.Frames(30);
		Assert.InRange(Angle(Motor(npc).inputMoveDirection, new Vector3(0f, 0f, -10f) - npc.transform.position), 0f, 5f);
		friend.CommandReturn();
		Host.Frames(30);
		Assert.InRange(Angle(Motor(npc).inputMoveDirection, new Vector3(4f, 0f, 18f) - npc.transform.position), 0f, 5f);

		friend.CommandCeaseFire();
		enemy.SetActive(true);
		Host.Frames(30);
		Assert.False(npc.GetComponent<AIAnimation>().aim);
		// Under cease-fire the enemy is not aimed at and no round is spent; fire-at-will then
		// allows both.
		Assert.Equal(30, Bullets(npc));
		friend.CommandFireAtWill();
		Host.Frames(80);
		Assert.True(npc.GetComponent<AIAnimation>().aim && friend.wasDetected);
		Assert.True(Bullets(npc) < 30);
		// Dismiss is only checked for running without errors.
		friend.Dismiss();
		NoExceptions();
	}

	[Fact]
	public void Friend_answers_the_conversation_and_dodges_friendly_fire()
	{
		GameObject npc = null;
		AudioClip yes = new AudioClip("yes", 1f), roger = new AudioClip("roger", 1f);
		Load(() =>
		{
			Level(new Vector3(0f, 0f, 3f));
			npc = Npc<FriendlyAI>("Friend", Vector3.zero);
			Waypoint(new Vector3(0f, 0f, -20f), 1f);
			Waypoint(new Vector3(0f, 0f, 30f), 1f);
		});
		FriendlyAI friend = npc.GetComponent<FriendlyAI>();
		friend.conversationSound = new AudioClip[] { yes };
		// The first transmit entry is null; the test uses entry 1.
		friend.conversationTransmit = new AudioClip[] { null, roger };
		Host.Frames(5);
		friend.Conversation(0, 0.5f);
		// With a 0.5 s delay the reply is silent after 20 frames and is expected to be playing
		// after 30.
		Host.Frames(20);
		Assert.False(npc.audio.isPlaying);
		Host.Frames(10);
		Assert.True(npc.audio.isPlaying && npc.audio.clip == yes);
		friend.Conversation(1, 0f);
		Host.Frames(1);
		// The transmitted clip plays on a separate object named "One shot audio", not on the NPC's
		// own source.
		Assert.Equal(roger, GameObject.Find("One shot audio").audio.clip);

		npc.SendMessage("FriendlyFire");
		Host.Frames(30);
		Assert.Equal(3f, Motor(npc).movement.maxForwardSpeed);
		// Friendly fire is expected to send the friend running away from the player at z 3, toward
		// the waypoint at z -20.
		Assert.InRange(Angle(Motor(npc).inputMoveDirection, Vector3.back), 0f, 1f);
		NoExceptions();
	}

	// An animal: the AnimalAI with its motor and damage, its eyes tagged with its side.
	static AnimalAI Animal(string side, Vector3 at)
	{
		// Unlike Npc, there is no AIAnimation, weapons or T here; AnimalAI drives animation and
		// attack itself.
		GameObject go = new GameObject("Animal", typeof(CharacterController), typeof(CharacterMotor), typeof(AudioSource), typeof(CharacterDamage), typeof(AnimalAI), typeof(Animation), typeof(LegController), typeof(LegAnimator));
		go.transform.position = at;
		go.GetComponent<CharacterController>().center = Vector3.up;
		go.animation.AddClip(Clip("locomotion", 1f), "locomotion");
		AnimalAI animal = go.GetComponent<AnimalAI>();
		animal.lookFrom = new GameObject("Eyes").transform;
		// The eyes' tag sets the animal's side, "Enemy" for a hostile animal and "Friend" for a
		// companion.
		animal.lookFrom.tag = side;
		animal.lookFrom.parent = go.transform;
		animal.lookFrom.localPosition = new Vector3(0f, 1.2f, 0.5f);
		animal.walkSounds = new AudioClip[] { new AudioClip("step", 0.3f) };
		animal.runSounds = new AudioClip[] { new AudioClip("run", 0.3f) };
		animal.barkSound = new AudioClip[] { new AudioClip("bark", 0.5f) };
		animal.attackSound = new AudioClip[] { new AudioClip("bite", 0.5f) };
		return animal;
	}

	[Fact]
	public void Animal_behaviour()
	{
		GameObject player = null;
		AnimalAI wolf = null, dog = null;
		Load(() =>
		{
			player = Level(new Vector3(0f, 0f, 10f));
			wolf = Animal("Enemy", Vector3.zero);
			dog = Animal("Friend", new Vector3(3f, 0f, 0f));
		});
		Host.Frames(5);
		Assert.True(wolf.wasDetected);
		Assert.Equal(3f, Motor(wolf.gameObject).movement.maxForwardSpeed);
		Assert.Equal(Vector3.forward, Motor(wolf.gameObject).inputMoveDirection);
		Assert.True(dog.playerDetected);
		// The wolf runs at 3 toward the player 10 units away, while the friendly dog only walks at
		// 1.6.
		Assert.Equal(1.6f, Motor(dog.gameObject).movement.maxForwardSpeed, 2);
		player.transform.position = new Vector3(0f, 0f, 2f);
		Host.Frames(5);
		Assert.True(wolf.attack && Motor(wolf.gameObject).inputJump);

		CharacterController legs = dog.GetComponent<CharacterController>();
		// Five small grounded moves of 0.04 per frame, with a slight downward push, are expected
		// to pick the walk sound rather than the run sound.
		for (int i = 0; i < 5; i++) { legs.Move(new Vector3(0f, -0.01f, 0.04f)); Host.Frames(1); }
		Assert.Equal("step", dog.audio.clip.name);
		NoExceptions();
	}

	[Fact]
	public void Animal_animation_and_damage_reactions()
	{
		AnimalAI animal = null;
		Load(() =>
		{
			Level(new Vector3(0f, 0f, -100f));
			animal = Animal("Enemy", Vector3.zero);
			DamageClips(animal.gameObject, animal.animalDamage);
			animal.animation.AddClip(Clip("sniff", 0.3f), "sniff");
			animal.animalIdle.idleAnimations = new[] { animal.animation["sniff"].clip, animal.animation["sniff"].clip };
			animal.animalIdle.idleSounds = new[] { new AudioClip("snort", 1f) };
			animal.animalIdle.idleTimeThreshold = 0.5f;
		});
		Host.Frames(80);
		Assert.True(animal.animation.IsPlaying("sniff") && animal.audio.isPlaying && animal.audio.clip.name == "snort");
		// A hit travelling +z comes from behind the animal, which faces +z, so hitBack; the one
		// below travels +x and comes from its left, so dieLeft.
		animal.SendMessage("ApplyDamage", new DamageInfo(10, Vector3.forward, DamageType.Bullet, false));
		Assert.True(animal.animation.IsPlaying("hitBack") && animal.busy);
		Host.Frames(30);
		Assert.True(!animal.busy && animal.animation.IsPlaying("locomotion"));
		animal.SendMessage("ApplyDamage", new DamageInfo(200, Vector3.right, DamageType.Bullet, false));
		Assert.True(animal.animation.IsPlaying("dieLeft"));
		// While dying the eyes carry the "Flesh" tag; the IsDead message puts the side tag back.
		Assert.Equal("Flesh", animal.lookFrom.tag);
		animal.SendMessage("IsDead");
		Assert.Equal("Enemy", animal.lookFrom.tag);
		NoExceptions();
	}

	// A car driven by its VehicleAI: body, wheels, and the turret it looks from.
	static VehicleAI Vehicle(Vector3 at)
	{
		GameObject car = new GameObject("Car", typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource), typeof(VehicleAI), typeof(SimpleCar));
		car.transform.position = at;
		car.audio.clip = new AudioClip("engine", 1f);
		VehicleAI ai = car.GetComponent<VehicleAI>();
		SimpleCar driver = car.GetComponent<SimpleCar>();
		Transform[] parts = new Transform[6];
		// Index 0 holds the eyes, 1 the look position, and 2 to 5 the wheels at right/left (+x/-x)
		// and front/back (+z/-z).
		Vector3[] places = { new Vector3(0f, 2f, 0f), new Vector3(0f, 2f, 0f), new Vector3(1f, 0.25f, 1.5f), new Vector3(-1f, 0.25f, 1.5f), new Vector3(1f, 0.25f, -1.5f), new Vector3(-1f, 0.25f, -1.5f) };
		for (int i = 0; i < parts.Length; i++)
		{
			parts[i] = new GameObject("Part" + i).transform;
			parts[i].parent = car.transform;
			parts[i].localPosition = places[i];
		}
		// The AI and the driver share one eyes transform, tagged with the car's side.
		ai.lookFrom = driver.lookFrom = parts[0];
		ai.lookFrom.tag = "Enemy";
		driver.lookPosition = parts[1];
		driver.wheelFR = parts[2]; driver.wheelFL = parts[3]; driver.wheelBR = parts[4]; driver.wheelBL = parts[5];
		ai.runSpeed = 2f;
		return ai;
	}

	[Fact]
	public void Vehicle_AI_decisions()
	{
		GameObject player = null;
		VehicleAI car = null;
		Load(() =>
		{
			player = Level(new Vector3(0f, 0f, -100f));
			Waypoint(Vector3.zero, 1f);
			Waypoint(new Vector3(10f, 0f, 10f), 1f);
			car = Vehicle(Vector3.zero);
			// SimpleCar is removed so only VehicleAI's choices of speed and direction are tested,
			// with nothing driving the wheels.
			Object.Destroy(car.GetComponent<SimpleCar>());
		});
		Host.Frames(5);
		Assert.Equal(0f, car.speed);
		Host.Frames(70);
		// After the 1 s pause at its waypoint the car sets off at speed 1 toward (10, 0, 10).
		Assert.Equal(1f, car.speed);
		Assert.InRange(Angle(car.direction, new Vector3(10f, 0f, 10f)), 0f, 1f);
		player.transform.position = new Vector3(0f, 0f, 20f);
		Host.Frames(2);
		Assert.True(car.wasDetected);
		// A player in sight raises the speed to runSpeed, 2, heading straight at the player.
		Assert.Equal(2f, car.speed);
		Assert.InRange(Angle(car.direction, Vector3.forward), 0f, 1f);
		player.transform.position = new Vector3(3f, 0f, 0f);
		Host.Frames(2);
		// At 3 units the car is expected to stop and turn toward the player, +x.
		Assert.Equal(0f, car.speed);
		Assert.InRange(Angle(car.direction, Vector3.right), 0f, 1f);
		// After Disable the car stays stopped even with the player back in sight.
		car.SendMessage("Disable");
		player.transform.position = new Vector3(0f, 0f, 20f);
		Host.Frames(2);
		Assert.Equal(0f, car.speed);
		NoExceptions();
	}

	[Fact]
	public void AI_car_driving()
	{
		VehicleAI ai = null;
		Load(() =>
		{
			Level(new Vector3(0f, 0f, -100f));
			Waypoint(Vector3.zero, 1f);
			Waypoint(new Vector3(10f, 0f, 10f), 1f);
			ai = Vehicle(Vector3.zero);
		});
		Host.Frames(5);
		// The helper adds no WheelCollider, so the four found here are expected to come from the
		// four wheel transforms.
		WheelCollider[] wheels = ai.GetComponentsInChildren<WheelCollider>();
		Assert.Equal(4, wheels.Length);
		Assert.All(wheels, w => Assert.True(w.brakeTorque == 80f && w.motorTorque == 0f));
		Assert.False(ai.audio.isPlaying);
		// The shared eyes transform is expected to be detached from the car.
		Assert.Null(ai.GetComponent<SimpleCar>().lookFrom.parent);
		Host.Frames(130);
		Assert.All(wheels, w => Assert.True(w.brakeTorque == 0f && w.motorTorque == 400f));
		// wheels[0] and wheels[1] are the steered front pair turning toward (10, 0, 10); wheels[2]
		// is a rear wheel and stays straight.
		Assert.InRange(wheels[0].steerAngle, 9f, 10.1f);
		Assert.InRange(wheels[1].steerAngle, 9f, 10.1f);
		Assert.Equal(0f, wheels[2].steerAngle);
		Assert.True(ai.audio.isPlaying);
		ai.SendMessage("Disable");
		Host.Frames(1);
		Assert.All(wheels, w => Assert.Equal(0f, w.motorTorque));
		Assert.False(ai.audio.isPlaying);
		ai.transform.localEulerAngles = new Vector3(0f, 0f, -5f);
		Host.Frames(1);
		// A roll of -5 reads back as 355, because Euler angles come back in the 0 to 360 range.
		Assert.Equal(355f, ai.transform.localEulerAngles.z, 1);
		NoExceptions();
	}

	[Fact]
	public void Enemy_comes_back_from_a_respawn_and_fights_on()
	{
		GameObject npc = null;
		Load(() =>
		{
			Level(new Vector3(0f, 0f, 20f));
			// The checkpoint at x 10 is where the NPC is expected to reappear.
			new GameObject("Checkpoint", typeof(Respawn)).transform.position = new Vector3(10f, 0f, 0f);
			npc = Npc<EnemyAI>("Enemy", Vector3.zero);
			npc.GetComponent<CharacterDamage>().respawn = true;
			npc.GetComponent<CharacterDamage>().respawnTime = 1f;
		});
		Host.Frames(20);
		Assert.True(npc.GetComponent<AIAnimation>().crouch);
		// 500 explosion damage kills at once; with respawn on and respawnTime 1, the NPC is
		// expected to lose its target and stop firing while dead.
		npc.SendMessage("ApplyDamage", new DamageInfo(500, Vector3.zero, DamageType.Explosion, false));
		Host.Frames(2);
		Assert.False(npc.GetComponent<EnemyAI>().wasDetected);
		int bullets = Bullets(npc);
		Host.Frames(40);
		Assert.Equal(bullets, Bullets(npc));
		Host.Frames(60);
		// Back at the checkpoint, the NPC is expected to find the player again and spend rounds.
		Assert.Equal(10f, npc.transform.position.x, 1);
		Assert.True(npc.GetComponent<EnemyAI>().wasDetected && npc.GetComponent<AIAnimation>().aim);
		Assert.True(Bullets(npc) < bullets);
		NoExceptions();
	}

	[Fact]
	public void Enemy_fires_the_weapon_selected()
	{
		GameObject npc = null;
		UniversalGun rifle = null, pistol = null;
		Load(() =>
		{
			Level(new Vector3(0f, 0f, 10f));
			npc = Npc<EnemyAI>("Enemy", Vector3.zero);
			AIWeapons weapons = npc.GetComponent<AIWeapons>();
			rifle = weapons.universalWeapons[0];
			// A copy of the rifle, so it too starts with 30 rounds; a second animation set is
			// added below to match.
			pistol = Object.Instantiate(rifle) as UniversalGun;
			pistol.transform.parent = npc.transform;
			weapons.universalWeapons = new UniversalGun[] { rifle, pistol };
			npc.GetComponent<AIAnimation>().aiAnims = new AIAnims[] { new AIAnims { locomotionAnim = "locomotion" }, new AIAnims { locomotionAnim = "locomotion" } };
		});
		// Sent before any frame runs, so the NPC starts the fight with the second weapon.
		npc.BroadcastMessage("SelectWeapon", 1);
		Host.Frames(60);
		Assert.Equal(1, npc.GetComponent<AIWeapons>().weaponIndex);
		Assert.False(rifle.gameObject.activeSelf);
		// The rifle is put away unfired, while only the pistol spends rounds.
		Assert.Equal(30, rifle.bulletsLeft);
		Assert.True(pistol.bulletsLeft < 30);
		NoExceptions();
	}

	[Fact]
	public void Enemy_walks_the_AStar_path_it_is_given()
	{
		GameObject npc = null;
		Load(() =>
		{
			Level(new Vector3(0f, 0f, 40f));
			npc = Npc<EnemyAI>("Enemy", Vector3.zero);
			npc.GetComponent<EnemyAI>().usePathfinding = EnemyPathType.AStar;
			// Added after the path type is set; the NPC is expected to head along the path toward
			// the player at (0, 0, 40).
			npc.AddComponent<Pathnav>();
		});
		Host.Frames(22);
		Assert.InRange(Angle(Motor(npc).inputMoveDirection, new Vector3(0f, 0f, 40f) - npc.transform.position), 0f, 5f);
		NoExceptions();
	}
}
