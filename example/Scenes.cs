// The scenes a level designer would have built in the editor, made of the game's own components: the main
// menu, two levels (player, enemy, pickup, quest and its trigger), the score screen and the game-over screen.
using UnityEngine;

/// <summary>
/// Program calls Register before Host.Load(First), so every scene name must be handed to Host here
/// along with the builder that creates that scene's objects.
/// </summary>
static class Scenes
{
	public const string First = "MainMenu";

	public static void Register()
	{
		Host.Scene(First, MainMenu);
		// Both levels share one builder and differ only in the name passed in, which becomes
		// LevelStatus's level name and the start of the quest text, e.g. "Yard: clear the area".
		Host.Scene("Level01", delegate { Level("Yard"); });
		Host.Scene("Level02", delegate { Level("Harbour"); });
		// The Score and GameOver scenes need only a camera plus one object holding their screen
		// component.
		Host.Scene("Score", delegate { Camera(); new GameObject("Score", typeof(Score)); });
		Host.Scene("GameOver", delegate { Camera(); new GameObject("Game Over", typeof(GameOver)); });
	}

	static void MainMenu()
	{
		// Game Status carries the AudioSource whose clip is set next and the campaign list;
		// levels[0] pairs scene "Level01" with quest "Quest01".
		GameStatus status = new GameObject("Game Status", typeof(AudioSource), typeof(GameStatus)).GetComponent<GameStatus>();
		status.audio.clip = new AudioClip("Quest completed", 2f);
		status.levels = new Levels[] { Campaign("Level01", "Yard", "Quest01", "Clear the yard"), Campaign("Level02", "Harbour", "Quest02", "Hold the harbour") };
		GUISkin skin = new GUISkin();
		// One custom style named "quit", fixed at 40 by 40, and the same GUISkin instance serves
		// both phone and tablet.
		skin.customStyles = new GUIStyle[] { new GUIStyle { name = "quit", fixedWidth = 40f, fixedHeight = 40f } };
		status.mainMenu.phoneSkin = status.mainMenu.tabletSkin = skin;
		status.mainMenu.gameTitle = "Shooter";
		Camera();
		// Only this menu has isMainMenu set; the level scenes add a PauseMenuGUI that keeps its
		// default.
		new GameObject("Menu", typeof(PauseMenuGUI)).GetComponent<PauseMenuGUI>().isMainMenu = true;
	}

	static Levels Campaign(string level, string description, string quest, string task)
	{
		// The task text fills both questDescription and questTask, and every quest built here is
		// mandatory.
		Quests q = new Quests { level = quest, questDescription = task, questTask = task, isMandatory = true };
		return new Levels { level = level, levelDescription = description, levelTask = "Find the way out", quests = new Quests[] { q } };
	}

	static void Camera()
	{
		GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener));
		camera.tag = "MainCamera";
	}

	static void Level(string name)
	{
		GameObject ground = new GameObject("Ground", typeof(BoxCollider));
		// A 200 by 1 by 200 box centred at y -0.5 puts the ground's top face at y 0, below the
		// player and respawn point at y 1.
		ground.GetComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		new GameObject("Respawn", typeof(Respawn)).transform.position = new Vector3(0f, 1f, 0f);

		LevelStatus level = new GameObject("Level Status", typeof(LevelStatus)).GetComponent<LevelStatus>();
		level.levelNameToShow = name;
		level.needToCompleteQuests = true;
		level.useLevelGoal = false;
		Player player = Player();
		new GameObject("Pause Menu", typeof(PauseMenuGUI));

		Enemy(new Vector3(40f, 0f, 40f));
		// The medkit's trigger box has no rigidbody, so Program.Triggers reports it only when a
		// moving collider such as the player's CharacterController overlaps it.
		GameObject medkit = new GameObject("Medkit", typeof(BoxCollider), typeof(Pickup));
		medkit.GetComponent<BoxCollider>().isTrigger = true;
		medkit.GetComponent<Pickup>().pickupType = PickupType.HealthBag;
		medkit.transform.position = new Vector3(2f, 0.5f, 4f);

		GameObject quest = new GameObject("Quest", typeof(QuestStatus));
		QuestStatus questStatus = quest.GetComponent<QuestStatus>();
		questStatus.questNameToShow = name + ": clear the area";
		questStatus.needToKillAllEnemies = true;
		questStatus.questEnemies = 1;
		questStatus.questCompletionReward = 100;
		// The quest starts inactive and is handed to the trigger below as its actionObject;
		// questEnemies of 1 matches the single soldier placed at (40, 0, 40).
		quest.SetActive(false);
		Trigger start = new GameObject("Quest Trigger", typeof(Trigger)).GetComponent<Trigger>();
		start.triggerType = TriggerType.FromStart;
		start.fromStartDelay = 1f;
		start.actionType = ActionType.ActivateQuest;
		start.foundItemNumber = 0;
		start.actionObject = quest;
		start.oneTimeUse = true;
		// The inventory is filled after Player() returns, and its only slot's inventoryType
		// matches the medkit's pickupType HealthBag.
		player.inventory = new Inventory[] { new Inventory { inventoryType = PickupType.HealthBag, inventoryName = "Medkit", points = 30 } };
	}

	// The first-person player: controller, motor, animation, weapons, the camera with the gun, and the HUD.
	static Player Player()
	{
		GameObject go = new GameObject("Player", typeof(CharacterController), typeof(AudioSource), typeof(CharacterMotor), typeof(FPSAnimation), typeof(Player), typeof(PlayerWeapons));
		go.tag = "Player";
		go.transform.position = new Vector3(0f, 1f, 0f);
		Player player = go.GetComponent<Player>();
		GameObject camera = new GameObject("FPS Camera", typeof(Camera), typeof(AudioListener), typeof(FPSCamera));
		camera.tag = "MainCamera";
		// Parented at 0.8 above the player's origin, the camera sits at world y 1.8 while the
		// player stands at y 1.
		camera.transform.parent = go.transform;
		camera.transform.localPosition = new Vector3(0f, 0.8f, 0f);

		GameObject holder = new GameObject("Rifle Holder", typeof(SwitchWeapons));
		holder.transform.parent = camera.transform;
		holder.transform.localPosition = Vector3.zero;
		GameObject rifle = new GameObject("Rifle", typeof(AudioSource), typeof(UniversalGun));
		rifle.transform.parent = holder.transform;
		rifle.transform.localPosition = new Vector3(0.2f, -0.2f, 1.2f);
		UniversalGun gun = rifle.GetComponent<UniversalGun>();
		gun.bulletsPerClip = 30;
		// The clip starts full at 30 bullets, with 3 spare clips.
		gun.bulletsLeft = 30;
		gun.clips = 3;
		gun.bullet = new GameObject[] { Bullet() };
		SwitchWeapons switcher = holder.GetComponent<SwitchWeapons>();
		switcher.primaryWeapon = rifle;
		// weapons[0] is an empty Weapons entry, so index 1 is the rifle slot; primaryIndex,
		// secondaryIndex and currentWeapon all point to it.
		switcher.primaryIndex = switcher.secondaryIndex = 1;
		player.weapons = new Weapons[] { new Weapons(), new Weapons { weapon = gun, hasWeapon = true, weaponName = "Rifle", ammoName = "Rifle ammo" } };
		player.currentWeapon = 1;

		// Each HUD field gets a separate root object from Hud, and only the info text gets a
		// TimedFadeText.
		PlayerGUI hud = player.playerGUI;
		hud.infoTextGUI = Hud<GUIText>("Info");
		hud.infoTextGUI.gameObject.AddComponent<TimedFadeText>();
		hud.healthGUI = Hud<GUITexture>("Health");
		hud.healthGUI.pixelInset = new Rect(10f, 10f, 100f, 10f);
		hud.livesGUI = Hud<GUIText>("Lives");
		hud.bulletsLeftGUI = Hud<GUIText>("Bullets");
		hud.clipsGUI = Hud<GUIText>("Clips");
		hud.scoreGUI = Hud<GUIText>("Money");
		hud.enemiesGUI = Hud<GUIText>("Enemies");
		hud.invNameGUI = Hud<GUIText>("Item");
		hud.invAmountGUI = Hud<GUIText>("Item amount");
		hud.inventoryGUI = Hud<GUITexture>("Item icon");
		return player;
	}

	// The rifle's bullet: a small trigger that flies straight on and kills what it meets (the game's own
	// projectile script is not among its files), gone after two seconds.
	static GameObject Bullet()
	{
		// The object returned by Host.Prefab serves as the gun's bullet template in gun.bullet
		// rather than as a scene object.
		GameObject bullet = Host.Prefab("Bullet");
		bullet.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
		bullet.AddComponent<InstantDeathCollider>().Reset();
		moveThis flight = bullet.AddComponent<moveThis>();
		flight.translationSpeedY = 0f;
		// The bullet's only motion is along z, and TimedObjectDestructor's timeOut of 2 limits how
		// long it exists.
		flight.translationSpeedZ = 40f;
		bullet.AddComponent<TimedObjectDestructor>().timeOut = 2f;
		return bullet;
	}

	static T Hud<T>(string name) where T : Component
	{
		// Each HUD element also receives a HideGuiWhenPaused component.
		return new GameObject(name, typeof(T), typeof(HideGuiWhenPaused)).GetComponent<T>();
	}

	// An enemy soldier as the designer puts one together: the parts its AI and animation need, eyes and a gun.
	static void Enemy(Vector3 at)
	{
		GameObject npc = new GameObject("Soldier", typeof(CharacterController), typeof(CharacterMotor), typeof(AudioSource), typeof(CharacterDamage), typeof(AIWeapons), typeof(AIAnimation), typeof(EnemyAI), typeof(Animation), typeof(LegController), typeof(LegAnimator));
		npc.tag = "Enemy";
		npc.transform.position = at;
		// Raising the capsule's centre one unit lifts the controller so it is not centred on the
		// soldier's feet.
		npc.GetComponent<CharacterController>().center = Vector3.up;
		npc.GetComponent<CharacterDamage>().isEnemy = true;
		// The clip's name must equal the locomotionAnim string that AIAnimation is given on the
		// next line.
		npc.animation.AddClip(new AnimationClip { name = "locomotion", wrapMode = WrapMode.Loop }, "locomotion");
		npc.GetComponent<AIAnimation>().aiAnims = new AIAnims[] { new AIAnims { locomotionAnim = "locomotion" } };
		GameObject eyes = new GameObject("Eyes");
		eyes.transform.parent = npc.transform;
		// EnemyAI reads this 1.6 as its standing eye height in Start, and Crouch swaps it with the
		// crouched value.
		eyes.transform.localPosition = new Vector3(0f, 1.6f, 0f);
		npc.GetComponent<EnemyAI>().lookFrom = eyes.transform;
		GameObject rifle = new GameObject("Rifle", typeof(UniversalGun));
		rifle.transform.parent = npc.transform;
		rifle.transform.localPosition = new Vector3(0f, 1.4f, 0.5f);
		// AIWeapons.weaponIndex defaults to 0, so this rifle, the only entry, is the gun
		// EnemyAI.Shoot fires.
		rifle.GetComponent<UniversalGun>().bulletsLeft = 30;
		npc.GetComponent<AIWeapons>().universalWeapons = new UniversalGun[] { rifle.GetComponent<UniversalGun>() };
	}
}
