/*
 * Drives the player's guns, loot drops and sentry turrets in a scripted scene by stepping frames
 * and input through Host, then checks the resulting state. Armed builds the level inside Load,
 * gives every gun slot the shared bullet prefab and a small clip, and runs the caller's setup
 * last. Tests fire with Hold, which counts new Rigidbody objects as shots. The static bullet field
 * is written by Armed and read by Turret, so turrets are built from inside an Armed setup
 * callback.
 */
using UnityEngine;
using Xunit;

public class WeaponTests : SceneTest
{
	/// <summary>
	/// Written by every Armed call. Its Rigidbody is what Shots counts.
	/// </summary>
	static GameObject bullet;

	// The player holds gun 1 of three owned guns, each firing bullets, 5 to a clip.
	static Player Armed(System.Action<Player> setup) { return Armed(3, setup); }
	/// <summary>
	/// Slots are indexed from 1 to guns. Own is always given slots 1 to 3, whatever guns is.
	/// </summary>
	static Player Armed(int guns, System.Action<Player> setup)
	{
		Player player = null;
		Load(() =>
		{
			player = Level.Build(guns);
			Level.Own(player, 1, 2, 3);
			bullet = Host.Prefab("Bullet");
			// The Rigidbody makes each fired bullet show up in Shots, but every other Rigidbody in
			// the scene is counted as well.
			bullet.AddComponent<Rigidbody>();
			bullet.AddComponent<SphereCollider>();
			for (int i = 1; i <= guns; i++)
			{
				UniversalGun gun = player.weapons[i].weapon;
				gun.bullet = new GameObject[] { bullet };
				// A clip of 5 plus one spare clip gives 10 shots before the gun is dry, which
				// Gun_fire_and_reload counts out.
				gun.bulletsPerClip = gun.bulletsLeft = 5;
				gun.clips = 1;
				gun.reloadTime = 1;
			}
			// setup runs after the defaults, so it can override any of them.
			setup(player);
		});
		// Two frames let the scene start before tests read or drive it.
		Host.Frames(2);
		return player;
	}

	/// <summary>
	/// Hold reads the change in this count as the number of shots fired.
	/// </summary>
	static int Shots() { return (Object.FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[]).Length; }

	/// <summary>
	/// Holds the left button for the given frames and releases it. It then waits two more frames so
	/// late shots are counted.
	/// </summary>
	static int Hold(int frames)
	{
		int before = Shots();
		Host.Hold("mouse 0", true);
		Host.Frames(frames);
		Host.Hold("mouse 0", false);
		Host.Frames(2);
		return Shots() - before;
	}

	[Fact]
	public void Gun_fire_and_reload()
	{
		Player player = Armed(p => { });
		UniversalGun gun = player.weapons[1].weapon;
		// Thirty frames of holding empty the 5-round clip. The GUI is expected to show * for an
		// empty clip, and a further hold during the reload fires nothing.
		Assert.Equal(5, Hold(30));
		Assert.Equal(0, gun.bulletsLeft);
		Assert.Equal("*", player.playerGUI.bulletsLeftGUI.text);
		Assert.Equal(0, Hold(5));
		// Eighty frames are taken to span the reloadTime of 1, moving the one spare clip into
		// bulletsLeft.
		Host.Frames(80);
		Assert.Equal(5, gun.bulletsLeft);
		Assert.Equal(0, gun.clips);
		// Bullets are expected to travel along world z at bulletSpeed, checked to one decimal
		// place.
		Assert.Equal(gun.bulletSpeed, Object.FindObjectOfType<Rigidbody>().velocity.z, 1);
		Assert.Equal(5, Hold(30));
		// With clips at 0 no reload follows, so 10 shots in all is the gun's limit.
		Assert.Equal(0, Hold(100));
		Assert.Equal(0, gun.clips + gun.bulletsLeft);
		NoExceptions();
	}

	[Fact]
	public void No_fire_while_the_GUI_is_hidden_or_dead()
	{
		Player player = Armed(p => { });
		LevelStatus.pauseMenu.HideGUI(true);
		Assert.Equal(0, Hold(10));
		LevelStatus.pauseMenu.HideGUI(false);
		player.isDead = true;
		Assert.Equal(0, Hold(10));
	}

	[Fact]
	public void Fire_mode_switch()
	{
		UniversalGun npcGun = null;
		Player player = Armed(p =>
		{
			p.weapons[1].weapon.bulletsPerClip = p.weapons[1].weapon.bulletsLeft = 30;
			npcGun = new GameObject("NpcGun", typeof(UniversalGun)).GetComponent<UniversalGun>();
		});
		UniversalGun gun = player.weapons[1].weapon;
		// The first press moves the player's gun to Single. The separate NPC gun, held by no
		// player, keeps Auto.
		Host.Press("BurstMode");
		Host.Frames(2);
		Assert.Equal(BurstMode.Single, gun.burstMode);
		Assert.Equal(BurstMode.Auto, npcGun.burstMode);
		Assert.Equal("Single", player.playerGUI.burstModeGUI.text);
		// Single gives one shot per hold however long it lasts, and Burst gives three.
		Assert.Equal(1, Hold(40));
		Assert.Equal(1, Hold(40));
		Host.Press("BurstMode");
		Host.Frames(1);
		Assert.Equal(BurstMode.Burst, gun.burstMode);
		Assert.Equal(3, Hold(40));
		Host.Press("BurstMode");
		Host.Frames(1);
		Assert.Equal(BurstMode.Auto, gun.burstMode);
		// With useSingleFire cleared, the cycle is expected to be Burst then Auto, skipping
		// Single.
		gun.useSingleFire = false;
		Host.Press("BurstMode");
		Host.Frames(1);
		Assert.Equal(BurstMode.Burst, gun.burstMode);
		Host.Press("BurstMode");
		Host.Frames(1);
		Assert.Equal(BurstMode.Auto, gun.burstMode);
	}

	[Fact]
	public void Weapon_flashlight()
	{
		Light light = null;
		Player player = Armed(p =>
		{
			light = new GameObject("Flashlight", typeof(Light)).light;
			light.transform.parent = p.weapons[1].weapon.transform;
			light.enabled = false;
			p.weapons[1].weapon.flashlight = light;
		});
		// An ambient level of 0.5 is expected to become the flashlight intensity.
		RenderSettings.ambientLight = new Color(0.5f, 0.5f, 0.5f);
		Host.Press("LaserSight");
		Host.Frames(1);
		Assert.True(light.enabled && player.flashlight);
		Assert.Equal(0.5f, light.intensity, 3);
		// Switching away and back re-enables the light, because the player's flashlight flag stays
		// on even though the light was switched off by hand.
		player.playerWeapons.NextWeapon();
		light.enabled = false;
		player.playerWeapons.PreviousWeapon();
		Assert.True(light.enabled);
		player.weapons[1].weapon.SendMessage("TurnOff");
		Assert.False(light.enabled || player.flashlight);
	}

	[Fact]
	public void Weapon_switching_steps_over_unowned_slots_and_the_other_mode()
	{
		// Slot 2 is made unowned. The grenades in slot 4 are moved under Holder1 as its secondary
		// weapon with index 4.
		Player player = Armed(4, p =>
		{
			p.weapons[2].hasWeapon = false;
			GameObject holder = GameObject.Find("Holder1"), grenades = p.weapons[4].weapon.gameObject;
			// DestroyImmediate removes the old parent's SwitchWeapons before the next lines and
			// the first frame run.
			Object.DestroyImmediate(grenades.transform.parent.gameObject.GetComponent<SwitchWeapons>());
			grenades.transform.parent = holder.transform;
			holder.GetComponent<SwitchWeapons>().secondaryWeapon = grenades;
			holder.GetComponent<SwitchWeapons>().secondaryIndex = 4;
		});
		PlayerWeapons weapons = player.playerWeapons;
		// Next skips unowned slot 2. From slot 3 it does not reach slot 4, which is now a
		// secondary, so the player stays on 3.
		weapons.NextWeapon();
		Assert.Equal(3, player.currentWeapon);
		Assert.True(player.weapons[3].weapon.gameObject.activeSelf && !player.weapons[1].weapon.gameObject.activeSelf);
		weapons.NextWeapon();
		Assert.Equal(3, player.currentWeapon);
		weapons.PreviousWeapon();
		Assert.Equal(1, player.currentWeapon);
		// Each holder swaps between primary and secondary, putting the player on grenade slot 4
		// out of primary mode.
		foreach (SwitchWeapons sw in player.switchWeapons) sw.PrimarySecondary();
		Assert.Equal(4, player.currentWeapon);
		Assert.False(player.primary);
		Assert.True(player.weapons[4].weapon.gameObject.activeSelf && !player.weapons[1].weapon.gameObject.activeSelf);
		// Previous from the secondary lands on slot 3 and returns to primary mode.
		weapons.PreviousWeapon();
		Assert.Equal(3, player.currentWeapon);
		Assert.True(player.primary);
		// A scroll of -0.1 steps from 3 back to 1. The flag is reset to false afterwards.
		GameStatus.scrollSelectsWeapons = true;
		Host.Axis("Mouse ScrollWheel", -0.1f);
		Host.Frames(1);
		GameStatus.scrollSelectsWeapons = false;
		Assert.Equal(1, player.currentWeapon);
	}

	[Fact]
	public void Loot_drop()
	{
		Droppable loot = null;
		Load(() =>
		{
			// The ground's top face is at y 0.1, where the drop is expected to come to rest.
			new GameObject("Ground", typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(20, 0.2f, 20);
			GameObject medkit = Host.Prefab("Medkit");
			medkit.AddComponent<BoxCollider>().isTrigger = true;
			medkit.AddComponent<Pickup>().pickupType = PickupType.Health;
			GameObject ragdoll = new GameObject("Ragdoll");
			// The ragdoll stays inactive until Droppable is fully set, so it is configured before
			// it becomes active.
			ragdoll.SetActive(false);
			loot = ragdoll.AddComponent<Droppable>();
			loot.dropPrefab = new DroppableMover[] { medkit.AddComponent<DroppableMover>() };
			loot.delay = 0.5f;
			ragdoll.SetActive(true);
		});
		// Twenty-four frames fall short of the 0.5 delay and 26 pass it. The drop first appears
		// between 1.5 and 2 units up, then settles and stops moving.
		Host.Frames(24);
		Assert.Null(GameObject.Find("Medkit(Clone)"));
		Host.Frames(2);
		Transform drop = GameObject.Find("Medkit(Clone)").transform;
		Assert.InRange(drop.position.y, 1.5f, 2.0f);
		Host.Frames(100);
		Assert.Equal(0.1f, drop.position.y, 3);
		Vector3 rest = drop.position;
		Host.Frames(10);
		Assert.Equal(rest, drop.position);
		// With delay 0, Detonate drops at once, making a second mover. Probability 0 then makes
		// none.
		loot.delay = 0;
		loot.SendMessage("Detonate");
		Assert.Equal(2, Object.FindObjectsOfType(typeof(DroppableMover)).Length);
		loot.probability = 0;
		loot.SendMessage("Detonate", new DamageInfo(0, Vector3.zero, DamageType.Bullet, true));
		Assert.Equal(2, Object.FindObjectsOfType(typeof(DroppableMover)).Length);
		NoExceptions();
	}

	/// <summary>
	/// The root turns horizontally, and the child barrel turns vertically and sights. Bursts are
	/// fixed at 5.
	/// </summary>
	static SentryGun Turret(int bullets, int clips)
	{
		GameObject turret = new GameObject("Turret", typeof(AudioSource), typeof(SentryGun));
		SentryGun sentry = turret.GetComponent<SentryGun>();
		GameObject gun = new GameObject("Barrel", typeof(UniversalGun));
		gun.transform.parent = turret.transform;
		sentry.hRotationObject = turret.transform;
		sentry.vRotationObject = sentry.lookFrom = gun.transform;
		sentry.burstTimeMin = sentry.burstTimeMax = 5;
		// Uses the bullet prefab from the last Armed call.
		gun.GetComponent<UniversalGun>().bullet = new GameObject[] { bullet };
		gun.GetComponent<UniversalGun>().bulletsLeft = bullets;
		gun.GetComponent<UniversalGun>().clips = clips;
		return sentry;
	}

	[Fact]
	public void Sentry_gun_turret()
	{
		SentryGun sentry = null, empty = null;
		Player player = Armed(p =>
		{
			// The sentry sits at the origin, so it should aim along (3,0,10) to within 5 degrees.
			p.transform.position = new Vector3(3, 0, 10);
			sentry = Turret(30, 0);
			empty = Turret(0, 0);
			// This turret at (6,0,0) faces (-3,0,10), straight at the player. With no rounds,
			// lastFireTime is expected to be set once and then stay unchanged.
			empty.transform.position = new Vector3(6, 0, 0);
			empty.transform.rotation = Quaternion.LookRotation(new Vector3(-3, 0, 10));
		});
		Host.Frames(100);
		Vector3 aim = sentry.vRotationObject.forward;
		Assert.True(Vector3.Angle(aim, new Vector3(3, 0, 10)) < 5f);
		// Of 30 rounds, between 10 and 25 should remain after 100 frames.
		Assert.InRange(sentry.GetComponentInChildren<UniversalGun>().bulletsLeft, 10, 25);
		UniversalGun emptyGun = empty.GetComponentInChildren<UniversalGun>();
		float fired = emptyGun.lastFireTime;
		Assert.True(fired > 0);
		Host.Frames(20);
		Assert.Equal(fired, emptyGun.lastFireTime);
		// After Disable, the count of rounds left must not change.
		sentry.SendMessage("Disable");
		int left = sentry.GetComponentInChildren<UniversalGun>().bulletsLeft;
		Host.Frames(20);
		Assert.Equal(left, sentry.GetComponentInChildren<UniversalGun>().bulletsLeft);
	}
}
