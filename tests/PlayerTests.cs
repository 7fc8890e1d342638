/*
 * Builds a playable first-person level in code and drives it frame by frame to check the player's
 * health, armour, oxygen, hunger, HUD, inventory, weapon and pickup rules. Level.Build assembles
 * the scene objects the player looks for at start-up. PlayerTests.Play runs Build and a test's
 * setup inside Load, so setup changes land before the first frame. It then advances two frames
 * before the test begins. Tests push input through Host.Press, Host.Trigger and direct calls or
 * messages, then step frames and assert on player, HUD and static game state.
 */
using UnityEngine;
using Xunit;

// A level as a designer builds it: GameStatus (one level), the pause menu, LevelStatus, the ground,
// the respawn point and the first-person player with its HUD and one SwitchWeapons holder per gun slot (slot 0 is
// the empty hand). The guns start inactive and unowned; Player.Awake turns on the current one.
static class Level
{
	public static Player Build(int guns)
	{
		// GameStatus settings are static, so they are set first and outlive each scene; tests that
		// need other values overwrite them in their own setup.
		GameStatus.gameType = GameType.FirstPerson;
		GameStatus.autoselectWeapon = false;
		new GameObject("GameStatus", typeof(GameStatus)).GetComponent<GameStatus>().levels = new Levels[] { new Levels { quests = new Quests[] { new Quests() } } };
		new GameObject("PauseMenu", typeof(PauseMenuGUI));
		new GameObject("Level", typeof(LevelStatus));
		// The box is 1 m tall centred at y = -1.5, so its top face lies at y = -1.
		GameObject ground = new GameObject("Ground", typeof(BoxCollider));
		ground.GetComponent<BoxCollider>().size = new Vector3(100, 1, 100);
		ground.transform.position = new Vector3(0, -1.5f, 0);
		// The static respawn point is cleared so that one left by an earlier scene is not kept
		// alongside the Respawn made on the next line.
		Respawn.currentRespawn = null;
		new GameObject("Respawn", typeof(Respawn));
		GameObject go = new GameObject("Player", typeof(CharacterController), typeof(AudioSource), typeof(CharacterMotor), typeof(FPSAnimation), typeof(Player), typeof(PlayerWeapons));
		go.tag = "Player";
		Player player = go.GetComponent<Player>();
		GameObject cam = new GameObject("Camera", typeof(Camera), typeof(FPSCamera));
		cam.tag = "MainCamera";
		cam.transform.parent = go.transform;
		// Slot 0 stays an empty Weapons entry for the bare hand, so a level with 3 guns gets an
		// array of 4 and gun i sits at weapons[i].
		player.weapons = new Weapons[guns + 1];
		player.weapons[0] = new Weapons();
		for (int i = 1; i <= guns; i++)
		{
			GameObject holder = new GameObject("Holder" + i, typeof(SwitchWeapons));
			holder.transform.parent = cam.transform;
			GameObject gun = new GameObject("Gun" + i, typeof(UniversalGun));
			gun.transform.parent = holder.transform;
			gun.SetActive(false);
			// Each gun starts with 2 clips; the HUD and pickup tests count from this value.
			gun.GetComponent<UniversalGun>().clips = 2;
			SwitchWeapons sw = holder.GetComponent<SwitchWeapons>();
			sw.primaryWeapon = gun; sw.primaryIndex = i; sw.secondaryIndex = i;
			player.weapons[i] = new Weapons { weapon = gun.GetComponent<UniversalGun>(), weaponName = "Gun" + i, weaponTexture = Tex("Gun" + i), ammoName = "Ammo" + i, ammoTexture = Tex("Ammo" + i) };
		}
		player.currentWeapon = 0;
		// The default inventory holds one empty medkit (amount 0) worth 50 points; several tests
		// replace the array in their setup.
		player.inventory = new Inventory[] { Item(PickupType.HealthBag, "Medkit", 0, 50) };
		player.playerHealth.armorTexture = Tex("Armor");
		player.playerHealth.lifeTexture = Tex("Life");
		PlayerGUI hud = player.playerGUI;
		hud.infoTextGUI = Hud<GUIText>("Info", typeof(TimedFadeText));
		// The info text needs a material of its own before TimedFadeText is used with it.
		hud.infoTextGUI.material = new Material();
		hud.healthGUI = Hud<GUITexture>("Health");
		// The health bar starts 100 px wide; the HUD test expects that width to end up equal to
		// the player's hit points.
		hud.healthGUI.pixelInset = new Rect(0, 0, 100, 10);
		hud.inventoryGUI = Hud<GUITexture>("Inventory");
		hud.invNameGUI = Hud<GUIText>("InvName");
		hud.invAmountGUI = Hud<GUIText>("InvAmount");
		hud.livesGUI = Hud<GUIText>("Lives");
		hud.bulletsLeftGUI = Hud<GUIText>("Bullets");
		hud.clipsGUI = Hud<GUIText>("Clips");
		hud.burstModeGUI = Hud<GUIText>("BurstMode");
		hud.enemiesGUI = Hud<GUIText>("Enemies");
		hud.scoreGUI = Hud<GUIText>("Money");
		return player;
	}

	// Owns the guns of these slots, the first in hand.
	public static void Own(Player player, params int[] slots)
	{
		foreach (int i in slots) player.weapons[i].hasWeapon = true;
		// slots[0] becomes the weapon in hand, so Own(p, 3, 1) holds gun 3 and also owns gun 1.
		player.currentWeapon = slots[0];
	}

	public static Inventory Item(PickupType type, string name, int amount, int points)
	{
		return new Inventory { inventoryType = type, inventoryName = name, inventoryTexture = Tex(name), amount = amount, points = points };
	}

	public static Texture2D Tex(string name) { Texture2D t = new Texture2D(8, 8); t.name = name; return t; }

	/// <summary>
	/// Creates a named object with component T plus any extra components in more, and returns the T
	/// component.
	/// </summary>
	static T Hud<T>(string name, params System.Type[] more) where T : Component
	{
		GameObject go = new GameObject(name, typeof(T));
		foreach (System.Type t in more) go.AddComponent(t);
		return go.GetComponent<T>();
	}
}

public class PlayerTests : SceneTest
{
	/// <summary>
	/// Setup runs inside the Load callback, before the first frame. The two frames afterwards let
	/// the new components start up before the test drives them.
	/// </summary>
	static Player Play(System.Action<Player> setup)
	{
		Player player = null;
		Load(() => { player = Level.Build(3); setup(player); });
		Host.Frames(2);
		return player;
	}

	/// <summary>
	/// Sends the ApplyDamage message to every component on the player, with the damage amount and
	/// type packed into a DamageInfo.
	/// </summary>
	static void Hit(Player player, float damage, DamageType type)
	{
		player.SendMessage("ApplyDamage", new DamageInfo(damage, Vector3.forward, type, false));
	}

	[Fact]
	public void Player_damage_death_respawn_lives()
	{
		// The ragdoll carries its own TPSCamera, so the death can be checked by the current camera
		// switching to RagdollCamera and back.
		Player player = Play(p =>
		{
			Level.Own(p, 2);
			p.playerHealth.lives = 2;
			p.playerHealth.deadTime = 1;
			GameObject ragdoll = Host.Prefab("Ragdoll");
			TPSCamera view = new GameObject("RagdollCamera", typeof(Camera), typeof(TPSCamera)).GetComponent<TPSCamera>();
			view.transform.parent = ragdoll.transform;
			view.ragdollCamera = true;
			view.cameraR = view.camera;
			view.thdTarget = ragdoll.transform;
			view.playerMesh = ragdoll.AddComponent<MeshRenderer>();
			p.playerHealth.deadReplacement = ragdoll.transform;
		});
		player.transform.position = new Vector3(5, 0, 5);
		// 30 damage from full health leaves 100 - 30 = 70; the next 80 takes it below zero, and
		// the player dies and loses one of the 2 lives.
		Hit(player, 30, DamageType.Bullet);
		Assert.Equal(70f, player.playerHealth.hitPoints);
		Hit(player, 80, DamageType.Bullet);
		Host.Frames(1);
		Assert.True(player.isDead);
		Assert.Equal(1, player.playerHealth.lives);
		Assert.Equal("You are dead", player.playerGUI.infoTextGUI.text);
		Assert.True(player.hidePlayer && LevelStatus.pauseMenu.hideGUI);
		// The Respawn object was built at the origin, so the dead player is expected at
		// Vector3.zero rather than at (5, 0, 5).
		Assert.Equal(Vector3.zero, player.transform.position);
		Assert.Equal("RagdollCamera", LevelStatus.currCamera.name);
		// A hit while dead must not change the death-and-respawn sequence that the next assertions
		// check.
		Hit(player, 10, DamageType.Bullet);
		Host.Frames(55);
		Assert.False(player.isDead || player.hidePlayer || LevelStatus.pauseMenu.hideGUI);
		Assert.Equal("One life used", player.playerGUI.infoTextGUI.text);
		Assert.Equal("Camera", LevelStatus.currCamera.name);
		Assert.Equal(100f, player.playerHealth.hitPoints);
		Assert.True(player.weapons[2].weapon.gameObject.activeSelf);
		// With 1 life left, this explosion kills the player again and leaves 0 lives, so the pause
		// menu goes to game over and time stops.
		Hit(player, 200, DamageType.Explosion);
		Host.Frames(160);
		Assert.Equal(0, player.playerHealth.lives);
		Assert.True(LevelStatus.pauseMenu.gameOver);
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void Armor_takes_its_share_of_each_hit_until_used_up()
	{
		GameObject vest = null;
		Player player = Play(p =>
		{
			vest = new GameObject("Vest");
			vest.transform.parent = p.transform;
			p.playerHealth.armorObject = vest;
			p.playerHealth.hasArmor = true;
			p.playerHealth.armor = 100;
		});
		// From 100 armour a 20-point strike takes 13 armour and 7 health; the next 20-point bullet
		// takes 16 armour and only 4 health, so the split depends on damage type.
		Hit(player, 20, DamageType.Strike);
		Assert.Equal(87f, player.playerHealth.armor);
		Assert.Equal(93f, player.playerHealth.hitPoints);
		Hit(player, 20, DamageType.Bullet);
		Assert.Equal(71f, player.playerHealth.armor);
		Assert.Equal(89f, player.playerHealth.hitPoints);
		// 150 explosive damage drains the remaining 71 armour and kills the player. With the
		// armour gone, the vest object is switched off too.
		Hit(player, 150, DamageType.Explosion);
		Assert.False(player.playerHealth.hasArmor || vest.activeSelf);
		Assert.Equal(0f, player.playerHealth.armor);
		Assert.Equal(0f, player.playerHealth.hitPoints);
	}

	[Fact]
	public void Oxygen_and_hunger()
	{
		Player player = Play(p =>
		{
			UnderwaterEffects water = new GameObject("Water", typeof(UnderwaterEffects)).GetComponent<UnderwaterEffects>();
			// The water surface at y = 5 is above the player standing on the ground, so the player
			// counts as under water from the first frames.
			water.waterLevel = 5;
			water.disableEffects = new string[0];
			p.playerHealth.oxigenSpeed = 50;
			p.playerHealth.hungerDamage = true;
			// A food reserve of 1 with hungerDamage on empties within the first 100 frames, so
			// hunger adds to the drowning damage.
			p.playerHealth.foodAmount = 1;
		});
		Host.Frames(100);
		Assert.True(player.underWater);
		Assert.Equal(0f, player.playerHealth.oxigenAmount);
		Assert.Equal(0f, player.playerHealth.foodAmount);
		Host.Frames(50);
		// After both oxygen and food have run out, another 50 frames are expected to cost between
		// 51 and 54 hit points.
		Assert.InRange(player.playerHealth.hitPoints, 46f, 49f);
		// Dropping the water to y = 0 brings the player out, after which oxygen is expected to
		// rise back to about 20 within 25 frames.
		LevelStatus.underwaterScript.waterLevel = 0;
		Host.Frames(25);
		Assert.False(player.underWater);
		Assert.Equal(20f, player.playerHealth.oxigenAmount, 1);
		Host.Frames(50 * 50);
		Assert.True(player.isDead);
	}

	[Fact]
	public void Player_HUD_update()
	{
		Player player = Play(p =>
		{
			Level.Own(p, 1);
			// With an empty magazine the bullets field is expected to show "*", while clips still
			// show the 2 given by Level.Build.
			p.weapons[1].weapon.bulletsLeft = 0;
			p.weapons[1].weapon.scopeTexture = Level.Tex("Scope");
			p.weapons[1].weapon.sightTarget = p.weapons[1].weapon.transform;
			p.weapons[1].crosshairTexture = Level.Tex("Cross");
			p.playerGUI.crosshairGUI = new GameObject("Crosshair", typeof(GUITexture)).guiTexture;
			p.playerGUI.scopeGUI = new GameObject("ScopeOverlay", typeof(GUITexture)).guiTexture;
			p.inventory = new Inventory[] { Level.Item(PickupType.HealthBag, "Medkit", 2, 50) };
			p.playerHealth.hitPoints = 40;
			// Regeneration is off so the health bar width stays at the 40 set here until it is
			// read.
			p.playerHealth.regenerateHealth = false;
		});
		GameStatus.levelScore = 250;
		GameStatus.enemiesKilled = 3;
		Host.Frames(1);
		PlayerGUI hud = player.playerGUI;
		Assert.Equal(40f, hud.healthGUI.pixelInset.width);
		// Lives are never set in this test, so "3" is the player's own starting value.
		Assert.Equal("3", hud.livesGUI.text);
		Assert.Equal("*", hud.bulletsLeftGUI.text);
		Assert.Equal("2", hud.clipsGUI.text);
		Assert.Equal("Auto", hud.burstModeGUI.text);
		Assert.Equal("Money: 250", hud.scoreGUI.text);
		Assert.Equal("Enemies: 3", hud.enemiesGUI.text);
		Assert.Equal("Medkit", hud.invNameGUI.text);
		Assert.Equal("Medkit", hud.inventoryGUI.texture.name);
		Assert.Equal("2", hud.invAmountGUI.text);
		Assert.Equal("Cross", hud.crosshairGUI.texture.name);
		Assert.False(hud.scopeGUI.enabled);
		// DownSight is pressed once to raise the scope, which shows within 60 frames, and pressed
		// again to lower it.
		Host.Press("DownSight");
		Host.Frames(60);
		Assert.True(hud.scopeGUI.enabled);
		Assert.Equal("Scope", hud.scopeGUI.texture.name);
		Host.Press("DownSight");
		Host.Frames(2);
		Assert.False(hud.scopeGUI.enabled);
		// enemiesKilled is a static on GameStatus and lives past this scene, so it is put back to
		// 0.
		GameStatus.enemiesKilled = 0;
	}

	[Fact]
	public void Inventory_select_and_use()
	{
		Player player = Play(p =>
		{
			p.inventory = new Inventory[] { Level.Item(PickupType.HealthBag, "Medkit", 1, 50), Level.Item(PickupType.Food, "Bread", 1, 30), Level.Item(PickupType.Item, "Bags", 0, 1) };
			p.playerHealth.hitPoints = 70;
			p.playerHealth.regenerateHealth = false;
			p.playerHealth.foodAmount = 50;
		});
		// A 50-point medkit used at 70 health gives only the 30 needed to reach 100, and keeps the
		// remaining 20 points.
		Host.Press("UseInventory");
		Host.Frames(1);
		Assert.Equal("Health + 30", player.playerGUI.infoTextGUI.text);
		Assert.Equal(100f, player.playerHealth.hitPoints);
		Assert.Equal(20, player.inventory[0].points);
		Host.Press("NextItem");
		Host.Frames(1);
		Assert.Equal(1, player.currentInventory);
		// Bread lowers hunger from 50 by 30 points. Its amount then reaches 0 and the selection
		// falls back to item 0.
		Host.Press("UseInventory");
		Host.Frames(1);
		Assert.Equal("Hunger - 30", player.playerGUI.infoTextGUI.text);
		Assert.Equal(0, player.inventory[1].amount);
		Assert.Equal(0, player.currentInventory);
		// FoundItem(2, 1) credits the "Bags" item at index 2. Index 3 lies past the three-item
		// inventory, and itemsFound is expected to stay at 1.
		player.FoundItem(2, 1);
		Assert.Equal("Bags found", player.playerGUI.infoTextGUI.text);
		Assert.Equal(1, GameStatus.itemsFound);
		player.FoundItem(3, 1);
		Assert.Equal(1, GameStatus.itemsFound);
		NoExceptions();
	}

	[Fact]
	public void Drugs_slow_time_for_a_while()
	{
		SlowMo slowMo = null;
		Player player = Play(p =>
		{
			slowMo = new GameObject("SlowMo", typeof(SlowMo)).GetComponent<SlowMo>();
			p.inventory = new Inventory[] { Level.Item(PickupType.Drugs, "Pills", 1, 20) };
		});
		Host.Press("UseInventory");
		Host.Frames(1);
		Assert.Equal("Pills used", player.playerGUI.infoTextGUI.text);
		// Pills slow time to a quarter at once; after 3100 frames the multiplier is expected to be
		// back at 1.
		Assert.Equal(0.25f, slowMo.timeMultiplier);
		Assert.Equal(0, player.inventory[0].amount);
		Host.Frames(3100);
		Assert.Equal(1f, slowMo.timeMultiplier);
	}

	[Fact]
	public void Health_bag_gives_nothing_without_oxygen_or_at_full_health()
	{
		Player player = Play(p =>
		{
			p.inventory = new Inventory[] { Level.Item(PickupType.HealthBag, "Medkit", 1, 50) };
			p.playerHealth.regenerateHealth = false;
			p.playerHealth.underwaterDamage = false;
		});
		// Using the medkit at full health leaves its 50 points untouched.
		Host.Press("UseInventory");
		Host.Frames(1);
		Assert.Equal(50, player.inventory[0].points);
		player.playerHealth.hitPoints = 40;
		// With no oxygen left the medkit heals 0. underwaterDamage is off, so the empty oxygen
		// does not also cost health.
		player.playerHealth.oxigenAmount = 0;
		Host.Press("UseInventory");
		Host.Frames(1);
		Assert.Equal("Health + 0", player.playerGUI.infoTextGUI.text);
		Assert.Equal(40f, player.playerHealth.hitPoints);
	}

	[Fact]
	public void Weapon_drop_and_ownership_helpers()
	{
		// One dropped-gun prefab serves as the droppable body for all three slots, so the single
		// clone found by name is whichever gun was dropped.
		GameObject dropped = Host.Prefab("DroppedGun");
		dropped.AddComponent<Rigidbody>();
		dropped.AddComponent<BoxCollider>().isTrigger = true;
		dropped.AddComponent<Pickup>().pickupType = PickupType.Weapon;
		Player player = Play(p =>
		{
			Level.Own(p, 3, 1);
			for (int i = 1; i <= 3; i++) { p.weapons[i].droppableWeapon = dropped.rigidbody; p.weapons[i].dropPosition = p.transform; }
		});
		Assert.Equal(2, player.GetWeaponsCount());
		// Dropping the gun in hand (slot 3) hands control to the other owned gun, slot 1.
		player.Drop(3, true);
		Host.Frames(1);
		Assert.False(player.weapons[3].hasWeapon || player.weapons[3].weapon.gameObject.activeSelf);
		Assert.Equal(1, player.currentWeapon);
		Assert.True(player.weapons[1].weapon.gameObject.activeSelf);
		GameObject gun = GameObject.Find("DroppedGun(Clone)");
		Assert.Equal(0, gun.GetComponent<Pickup>().amount);
		Assert.Equal(3f, gun.rigidbody.velocity.magnitude, 0);
		// Slot 1 is now the only gun owned, so this drop is expected to leave it in the player's
		// hands.
		player.Drop(1, true);
		Assert.True(player.weapons[1].hasWeapon);
		// The pickup's index is changed to 3 so that walking into it gives gun 3 back, and the
		// pickup object is then removed.
		gun.GetComponent<Pickup>().index = 3;
		Host.Trigger(gun, player.gameObject);
		Host.Frames(1);
		Assert.True(player.weapons[3].hasWeapon);
		Assert.Null(GameObject.Find("DroppedGun(Clone)"));
	}

	[Fact]
	public void Picked_up_weapon_replaces_the_one_in_hand_when_no_more_can_be_carried()
	{
		Pickup pickup = null;
		Player player = Play(p =>
		{
			Level.Own(p, 1);
			p.maxCarriedWeapons = 1;
			p.weapons[1].droppableWeapon = Host.Prefab("Dropped1").AddComponent<Rigidbody>();
			p.weapons[1].dropPosition = p.transform;
			pickup = new GameObject("Gun3Pickup", typeof(BoxCollider), typeof(Pickup)).GetComponent<Pickup>();
			pickup.pickupType = PickupType.Weapon;
			pickup.index = 3;
			pickup.amount = 2;
		});
		// Level.Build set autoselectWeapon to false, so this checks that it reads true once the
		// level has started.
		Assert.True(GameStatus.autoselectWeapon);
		Host.Trigger(pickup.gameObject, player.gameObject);
		Host.Frames(1);
		Assert.False(player.weapons[1].hasWeapon);
		Assert.NotNull(GameObject.Find("Dropped1(Clone)"));
		Assert.Equal(3, player.currentWeapon);
		Assert.True(player.weapons[3].weapon.gameObject.activeSelf);
		// The picked-up gun starts with 2 clips and the pickup adds its amount of 2, for 4.
		Assert.Equal(4, player.weapons[3].weapon.clips);
		Assert.Equal("Gun3 found", player.playerGUI.infoTextGUI.text);
	}

	static Pickup Drop(PickupType type, int index, int amount)
	{
		Pickup pickup = new GameObject(type + "Pickup", typeof(BoxCollider), typeof(Pickup)).GetComponent<Pickup>();
		pickup.pickupType = type; pickup.index = index; pickup.amount = amount;
		return pickup;
	}

	static bool Take(Player player, Pickup pickup)
	{
		Host.Trigger(pickup.gameObject, player.gameObject);
		Host.Frames(1);
		// Unity's overloaded == reports a destroyed object as null, so true means the pickup was
		// used up and false means it stayed.
		return pickup == null;
	}

	[Fact]
	public void Pickups_hand_over_their_item_or_stay_when_it_cannot_be_carried()
	{
		Player player = Play(p =>
		{
			Level.Own(p, 1);
			p.weapons[1].weaponMaxClips = 3;
			p.inventory = new Inventory[] { Level.Item(PickupType.HealthBag, "Medkit", 1, 50), Level.Item(PickupType.FirstKey, "Red key", 0, 1), Level.Item(PickupType.Item, "Disk", 0, 1) };
			p.playerHealth.regenerateHealth = false;
		});
		// 2 clips plus 5 would be 7, but weaponMaxClips caps the gun at 3; a second ammo pickup
		// then finds it full and stays in the scene.
		Assert.True(Take(player, Drop(PickupType.Ammo, 1, 5)));
		Assert.Equal(3, player.weapons[1].weapon.clips);
		Assert.False(Take(player, Drop(PickupType.Ammo, 1, 5)));
		// The medkit count goes from 1 to 2 even though the pickup carries 3, and a further health
		// bag is refused.
		Assert.True(Take(player, Drop(PickupType.HealthBag, 0, 3)));
		Assert.Equal(2, player.inventory[0].amount);
		Assert.False(Take(player, Drop(PickupType.HealthBag, 0, 1)));
		Assert.True(Take(player, Drop(PickupType.FirstKey, 0, 1)));
		Assert.True(player.hasFirstKey);
		Assert.Equal(1, player.inventory[1].amount);
		Assert.True(Take(player, Drop(PickupType.Item, 2, 1)));
		Assert.Equal(1, GameStatus.itemsFound);
		// At full health a health pickup is refused; at 90 it is taken but only adds 10, enough to
		// reach 100.
		Assert.False(Take(player, Drop(PickupType.Health, 0, 25)));
		player.playerHealth.hitPoints = 90;
		Assert.True(Take(player, Drop(PickupType.Health, 0, 25)));
		Assert.Equal("Health + 10", player.playerGUI.infoTextGUI.text);
		Assert.True(Take(player, Drop(PickupType.Life, 0, 1)));
		Assert.Equal(4, player.playerHealth.lives);
		// The first armour pickup gives 100 armour; a second, while armour is full, stays in the
		// scene.
		Assert.True(Take(player, Drop(PickupType.Armor, 0, 1)));
		Assert.True(player.playerHealth.hasArmor);
		Assert.Equal(100f, player.playerHealth.armor);
		Assert.False(Take(player, Drop(PickupType.Armor, 0, 1)));
		NoExceptions();
	}

	[Fact]
	public void Bags_are_carried_as_a_weapon_slot_of_their_own()
	{
		Player player = Play(p =>
		{
			Level.Own(p, 1);
			p.inventory = new Inventory[] { Level.Item(PickupType.Item, "Bags", 0, 1) };
			CarringTheBags bags = p.gameObject.AddComponent<CarringTheBags>();
			bags.bagsWeaponIndex = 3;
			// Slot 3 has no gun of its own, so carrying the bags has to show the slot's holder
			// object instead.
			p.weapons[3].weapon = null;
		});
		// Read before the bags are found, to compare its active state later.
		GameObject bagsObject = player.switchWeapons[2].primaryWeapon;
		player.FoundItem(0, 1);
		Host.Frames(1);
		Assert.Equal(3, player.currentWeapon);
		Assert.True(bagsObject.activeSelf);
		Assert.False(player.weapons[1].weapon.gameObject.activeSelf);
		// When the bag count goes to 0, slot 3 is given up and the player goes back to gun 1.
		player.inventory[0].amount = 0;
		Host.Frames(1);
		Assert.Equal(1, player.currentWeapon);
		Assert.False(player.weapons[3].hasWeapon || bagsObject.activeSelf);
		Assert.True(player.weapons[1].weapon.gameObject.activeSelf);
	}
}
