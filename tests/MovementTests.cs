/*
 * Scene tests for the first-person player. Each test builds objects inside Load, then drives the
 * simulated Host by stepping frames and feeding axes, presses, trigger contacts and touches. It
 * then checks component state, HUD texture names and the host's log. FpsPlayer builds the player
 * on a floor, and Level wraps it in a level with status objects, a pause menu and a
 * ButtonController whose buttons come from Button and are touched through Tap. Static state such
 * as GameStatus, LevelStatus, FPSCamera.downSight and FPSAnimation.busy outlives a test, so Level
 * resets the flags it relies on.
 */
using UnityEngine;
using Xunit;

public class MovementTests : SceneTest
{
	// The first-person player as a level has it: controller, motor, animation, Player, and the FPSCamera
	// on a Camera child, standing on a floor whose top is at y = 0.
	internal static Player FpsPlayer()
	{
		// These match the 15° of yaw and 7.5° of pitch that the first test expects after one frame
		// of full mouse input. With gyro off, only the mouse axes steer the view.
		GameStatus.mouseSensitivityX = 15; GameStatus.mouseSensitivityY = 7.5f; GameStatus.useGyro = false;
		// A box 1 unit thick centred at y = -0.5 puts the floor's top at y = 0.
		new GameObject("Floor", typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(100, 1, 100);
		GameObject.Find("Floor").transform.position = new Vector3(0, -0.5f, 0);
		GameObject p = new GameObject("Player", typeof(AudioSource), typeof(CharacterMotor), typeof(FPSAnimation), typeof(Player));
		p.tag = "Player";
		// Standing height: the tests expect a grounded player to read exactly y = 1.
		p.transform.position = new Vector3(0, 1, 0);
		GameObject cam = new GameObject("Camera", typeof(Camera), typeof(FPSCamera));
		cam.transform.parent = p.transform;
		// Eye offset; the death test expects the camera back at this local position after respawn.
		cam.transform.localPosition = new Vector3(0, 0.8f, 0);
		Player player = p.GetComponent<Player>();
		// One empty weapon slot, selected as slot 0. Tests that need a gun assign it to
		// weapons[0].weapon later.
		player.weapons = new Weapons[] { new Weapons() };
		player.currentWeapon = 0;
		return player;
	}

	[Fact]
	public void Player_moves_looks_and_jumps()
	{
		// Assigned inside the Load callback, so it is null until Load runs.
		Player player = null;
		Load(() => player = FpsPlayer());
		// Loading the player alone is enough for the game type to read FirstPerson.
		Assert.Equal(GameType.FirstPerson, GameStatus.gameType);
		Host.Frames(5);
		// Five frames let the controller settle on the floor; height is compared to 3 decimals.
		Assert.True(player.cm.grounded);
		Assert.Equal(1f, player.transform.position.y, 3);

		// Fifty frames of full forward input, then twenty with none so the player stops. The
		// distance covered must fall between 2.8 and 3.4 along z.
		Host.Axis("Vertical", 1);
		Host.Frames(50);
		Host.Axis("Vertical", 0);
		Host.Frames(20);
		Assert.InRange(player.transform.position.z, 2.8f, 3.4f);

		// One frame of Mouse X +1 and Mouse Y −1 turns the body by 15° and the camera child by
		// 7.5°. Negative Mouse Y gives a positive local x angle, which tilts the view down. The
		// twenty idle frames show the angles hold.
		Host.Axis("Mouse X", 1);
		Host.Axis("Mouse Y", -1);
		Host.Frames(1);
		Host.Axis("Mouse X", 0);
		Host.Axis("Mouse Y", 0);
		Host.Frames(20);
		Assert.Equal(15f, player.transform.eulerAngles.y, 1);
		Assert.Equal(7.5f, player.camTransform.localEulerAngles.x, 1);

		// Forward input is released just before the jump, so the horizontal displacement measured
		// across the jump is carried through the air.
		Host.Axis("Vertical", 1);
		Host.Frames(20);
		Host.Axis("Vertical", 0);
		Vector3 from = player.transform.position;
		Host.Press("Jump");
		Host.Frames(10);
		// Ten frames in, the player is airborne at 1.5–2, that is 0.5–1 above standing height.
		// Forty more frames land it again.
		Assert.False(player.cm.grounded);
		Assert.InRange(player.transform.position.y, 1.5f, 2f);
		Host.Frames(40);
		Assert.True(player.cm.grounded);
		Assert.Equal(1f, player.transform.position.y, 3);
		Vector3 moved = player.transform.position - from;
		// Atan2(x, z) gives the heading from +z toward +x. A displacement with x ≈ 0.27 per unit
		// of z reads as 15°, the yaw set above; precision 0 rounds to whole degrees.
		Assert.Equal(15f, System.Math.Atan2(moved.x, moved.z) * Mathf.Rad2Deg, 0);
		NoExceptions();
	}

	[Fact]
	public void Jump_pad()
	{
		Player player = null;
		GameObject pad = null, crate = null;
		Load(() =>
		{
			player = FpsPlayer();
			pad = new GameObject("Pad", typeof(BoxCollider), typeof(AudioSource), typeof(Jumppad));
			// The pad is a trigger with a sound clip. Trampoline is switched off here, unlike the
			// next test, which keeps the component's own setting.
			pad.collider.isTrigger = true;
			pad.audio.clip = new AudioClip("boing", 1);
			pad.GetComponent<Jumppad>().trampoline = false;
			crate = new GameObject("Crate", typeof(BoxCollider));
		});
		Host.Frames(5);
		// With no phase given, as opposed to the "Stay" phase used later, this is an entering
		// contact. A crate entering must not start the sound; the player must.
		Host.Trigger(pad, crate);
		Assert.False(pad.audio.isPlaying);
		Host.Trigger(pad, player.gameObject);
		Assert.True(pad.audio.isPlaying);
		Host.Frames(50);
		// Fifty frames after the launch the player is between 5.8 and 6.01, about 5 above its
		// standing height. Sixty more frames bring it down.
		Assert.InRange(player.transform.position.y, 5.8f, 6.01f);
		Host.Frames(60);
		Assert.True(player.cm.grounded);
		// The launch must not log a message that no component on the receiving object handled.
		Assert.DoesNotContain(Host.Log, l => l.Contains("no receiver"));
		NoExceptions();
	}

	[Fact]
	public void Trampoline_keeps_throwing_while_the_player_is_on_it()
	{
		Player player = null;
		GameObject pad = null;
		Load(() =>
		{
			player = FpsPlayer();
			// There is no AudioSource, and jumpHeight 2 is the height passed to JumpSpeed in the
			// check below.
			pad = new GameObject("Trampoline", typeof(BoxCollider), typeof(Jumppad));
			pad.GetComponent<Jumppad>().jumpHeight = 2;
		});
		Host.Frames(5);
		// Entering the trigger alone still leaves the player grounded three frames later.
		Host.Trigger(pad, player.gameObject);
		Host.Frames(3);
		Assert.True(player.cm.grounded);
		// Three Stay contacts, each followed by a frame, keep throwing the player. The expected
		// vertical velocity is JumpSpeed(2) minus one frame of gravity, 10 × 0.02 = 0.2, so the
		// last Stay relaunched it.
		for (int i = 0; i < 3; i++) { Host.Trigger(pad, player.gameObject, "Stay"); Host.Frames(1); }
		Assert.Equal(player.cm.JumpSpeed(2) - 10 * 0.02f, player.cm.movement.velocity.y, 3);
		NoExceptions();
	}

	[Fact]
	public void Crosshair_spread()
	{
		Player player = null;
		GUITexture crosshair = null;
		UniversalGun gun = null;
		Load(() =>
		{
			// Level builds the full setup; its ButtonController result is not needed here.
			Level(out player);
			crosshair = new GameObject("Crosshair", typeof(CrosshairAnimator)).guiTexture;
			gun = new GameObject("Gun", typeof(UniversalGun)).GetComponent<UniversalGun>();
			gun.transform.parent = player.GetComponentInChildren<Camera>().transform;
			// The gun is loaded and placed under the camera in slot 0, so the Fire1 press below
			// has a loaded gun to act on.
			gun.bulletsLeft = 10;
			player.weapons[0].weapon = gun;
		});
		Host.Frames(60);
		// At rest the crosshair is 32 pixels wide. Thirty frames of strafing widen it to 64, and
		// sixty idle frames shrink it back to 32.
		Assert.Equal(32f, crosshair.pixelInset.width, 0);
		Host.Axis("Horizontal", 1);
		Host.Frames(30);
		Assert.Equal(64f, crosshair.pixelInset.width, 0);
		Host.Axis("Horizontal", 0);
		Host.Frames(60);
		Assert.Equal(32f, crosshair.pixelInset.width, 0);
		// Crouching changes the width within one frame; the settled crouch value is not checked
		// before sixty frames pass.
		Host.Press("Crouch");
		Host.Frames(1);
		Assert.True(crosshair.pixelInset.width > 32.5f);
		Host.Frames(60);
		Host.Press("Fire1");
		Host.Frames(1);
		// The width after one shot is (64 + 64 × baseInaccuracy × 0.5) × 1.25. For example, a
		// baseInaccuracy of 0.1 gives (64 + 3.2) × 1.25 = 84.
		Assert.Equal((64 + 64 * gun.baseInaccuracy * 0.5f) * 1.25f, crosshair.pixelInset.width, 3);
		// The inset's y offset is minus half the width, keeping the texture centred vertically as
		// it grows.
		Assert.Equal(-crosshair.pixelInset.width * 0.5f, crosshair.pixelInset.y);
		Host.Frames(60);
		Host.Press("Jump");
		Host.Frames(20);
		// Twenty frames into a jump the width is near the strafe value, between 60 and 64.
		Assert.InRange(crosshair.pixelInset.width, 60f, 64f);
		NoExceptions();
	}

	[Fact]
	public void Water_surface_interactions()
	{
		Player player = null;
		WaterInteractions water = null, crate = null;
		GameObject surface = null;
		AudioClip jumpSound = new AudioClip("jump in water", 1);
		Load(() =>
		{
			player = FpsPlayer();
			water = player.gameObject.AddComponent<WaterInteractions>();
			// Moving and standing effects get separate containers; only the moving one has audio,
			// the wading clip.
			water.movementContainer = new GameObject("Ripples", typeof(AudioSource), typeof(ParticleEmitter)).transform;
			water.movementContainer.audio.clip = new AudioClip("wading", 2);
			water.standingContainer = new GameObject("Rings", typeof(ParticleEmitter)).transform;
			// The splash prefab gets an AudioSource for the water-jump sound and a child Drops
			// emitter, which the jump below checks for one emitted particle.
			water.jumpParticle = Host.Prefab("Splash");
			water.jumpParticle.AddComponent<AudioSource>();
			new GameObject("Drops", typeof(ParticleEmitter)).transform.parent = water.jumpParticle.transform;
			water.waterJumpingSound = jumpSound;
			// Mask bit 4 matches the surface's layer 4.
			water.waterLayers = 1 << 4;
			surface = new GameObject("Water", typeof(BoxCollider));
			surface.tag = "Water";
			surface.layer = 4;
			surface.collider.isTrigger = true;
			// A 0.01-thick trigger centred at 1.195 has its top at 1.2. That is between the
			// player's feet at 1 and the camera at 1.8, so the player wades without being under
			// water.
			surface.GetComponent<BoxCollider>().size = new Vector3(100, 0.01f, 100);
			surface.transform.position = new Vector3(0, 1.195f, 0);
			new GameObject("Underwater", typeof(UnderwaterEffects)).GetComponent<UnderwaterEffects>().disableEffects = new string[0];
			crate = new GameObject("Crate", typeof(BoxCollider), typeof(WaterInteractions)).GetComponent<WaterInteractions>();
			// The crate uses one container for both moving and standing.
			crate.movementContainer = crate.standingContainer = new GameObject("Wake", typeof(AudioSource)).transform;
			crate.waterLayers = 1 << 4;
		});
		// This scene has no LevelStatus object, so the effects switch, current camera and
		// underwater script are set by hand after loading.
		GameStatus.enableWaterEffects = true;
		LevelStatus.currCamera = player.camTransform;
		LevelStatus.underwaterScript = Object.FindObjectOfType<UnderwaterEffects>();
		Host.Frames(5);
		Assert.False(water.on);
		Host.Trigger(surface, player.gameObject);
		Host.Frames(2);
		Assert.True(water.inWater && player.inWater);
		Assert.False(water.underWater);
		// Depth and the underwater script's level both read the surface top, 1.2; the rings sit
		// 0.01 above it at 1.21.
		Assert.Equal(1.2f, water.waterDepth, 3);
		Assert.Equal(1.2f, LevelStatus.underwaterScript.waterLevel, 3);
		Assert.True(water.standingContainer.particleEmitter.emit);
		Assert.Equal(1.21f, water.standingContainer.position.y, 3);
		Host.Trigger(surface, crate.gameObject);
		// With underwaterScript cleared for one frame, the crate still counts as under water,
		// since its unit box at the origin lies wholly below 1.2, and the player stays in water.
		// The script is restored afterwards.
		LevelStatus.underwaterScript = null;
		Host.Frames(1);
		Assert.True(crate.underWater && water.inWater);
		LevelStatus.underwaterScript = Object.FindObjectOfType<UnderwaterEffects>();

		// Twenty frames of strafing switch emission from the standing rings to the moving ripples
		// and play the wading sound above volume 0.1.
		Host.Axis("Horizontal", 1);
		Host.Frames(20);
		Host.Axis("Horizontal", 0);
		Assert.True(water.movementContainer.particleEmitter.emit);
		Assert.False(water.standingContainer.particleEmitter.emit);
		Assert.True(water.movementContainer.audio.isPlaying && water.movementContainer.audio.volume > 0.1f);

		// The jump spawns a splash clone that plays the water-jump clip exactly once and emits one
		// particle from its child.
		Host.Frames(30);
		Host.Press("Jump");
		Host.Frames(1);
		GameObject splash = GameObject.Find("Splash(Clone)");
		Assert.Equal(new[] { jumpSound }, splash.audio.oneShots);
		Assert.Equal(1, splash.GetComponentInChildren<ParticleEmitter>().emitted);

		Host.Frames(60);
		// Raising the surface to 2.505 puts it above the camera at 1.8, so the component and the
		// player both report under water, with the level at 2.5.
		surface.transform.position = new Vector3(0, 2.505f, 0);
		Host.Frames(2);
		Assert.True(water.underWater && player.underWater);
		Assert.Equal(2.5f, LevelStatus.underwaterScript.waterLevel, 3);

		// Dropping the surface to −5 takes the player out within one frame, clearing all three
		// flags and stopping both emitters.
		surface.transform.position = new Vector3(0, -5, 0);
		Host.Frames(1);
		Assert.False(water.inWater || water.underWater || water.on);
		Assert.False(water.movementContainer.particleEmitter.emit || water.standingContainer.particleEmitter.emit);
		NoExceptions();
	}

	// A level around the first-person player (with its PlayerWeapons): game and level status (locked
	// until the doors are opened), the pause menu, and a ButtonController for the touch HUD.
	static ButtonController Level(out Player player)
	{
		// Clears loading, fade and intro flags, the current task and the game type, which earlier
		// tests or loads may have left set.
		GameStatus.isLoading = GameStatus.fade = LevelStatus.introIsPlaying = false;
		GameStatus.currLevelTask = string.Empty;
		GameStatus.gameType = GameType.Undefined;
		Game.Status(1, 1);
		// This keeps the level locked; the touch test later unlocks it through
		// player.levelStateMachine.
		new GameObject("Level", typeof(LevelStatus)).GetComponent<LevelStatus>().needToOpenAllDoors = true;
		new GameObject("Pause Menu", typeof(PauseMenuGUI));
		player = FpsPlayer();
		player.gameObject.AddComponent<PlayerWeapons>();
		// The MainCamera tag makes the player's camera the one Camera.main returns.
		player.GetComponentInChildren<Camera>().tag = "MainCamera";
		return new GameObject("Buttons", typeof(ButtonController)).GetComponent<ButtonController>();
	}

	// A touch button at a viewport point, sending its message to the target when touched.
	static Joystick Button(string name, float x, float y, string message, GameObject target)
	{
		Joystick button = new GameObject(name, typeof(Joystick)).GetComponent<Joystick>();
		button.transform.position = new Vector3(x, y, 0);
		// With zero scale the GUITexture's pixelInset alone sets its size, here a 64 × 64 square
		// centred on the viewport point.
		button.transform.localScale = Vector3.zero;
		button.guiTexture.pixelInset = new Rect(-32, -32, 64, 64);
		button.guiTexture.texture = new Texture2D(64, 64) { name = name };
		// Tests tell button states apart by texture name: the plain name when idle, the name plus
		// " on" when active.
		button.touchedTexture = new Texture2D(64, 64) { name = name + " on" };
		button.joystickType = JoystickType.Button;
		button.message = message;
		button.target = target;
		return button;
	}

	static void Tap(Joystick button)
	{
		// Position is in viewport units, so multiplying by the screen size gives pixels; for
		// example, 0.9 on a 1000-pixel-wide screen is 900.
		Vector2 at = new Vector2(button.transform.position.x * Screen.width, button.transform.position.y * Screen.height);
		// The touch begins and ends one frame apart, and Tap returns only after both frames have
		// run.
		Host.Touch(at, TouchPhase.Began);
		Host.Frames(1);
		Host.Touch(at, TouchPhase.Ended);
		Host.Frames(1);
	}

	[Fact]
	public void Touch_HUD_button_states()
	{
		Player player = null;
		ButtonController buttons = null;
		Load(() =>
		{
			buttons = Level(out player);
			buttons.crouchButton = Button("Crouch", 0.9f, 0.1f, "Crouch", player.gameObject);
			buttons.walkRunButton = Button("Run", 0.8f, 0.1f, "Run", player.gameObject);
			buttons.aimButton = Button("Aim", 0.9f, 0.3f, "Aim", player.gameObject);
			// The fire button gets no message and no target.
			buttons.fireButton = Button("Fire", 0.9f, 0.5f, "", null);
			buttons.downSightButton = Button("Sight", 0.9f, 0.7f, "DownSight", player.GetComponentInChildren<Camera>().gameObject);
			buttons.pauseMenuButton = Button("Pause", 0.5f, 0.95f, "PauseGame", null);
			// The pause button targets the pause menu that Level created.
			buttons.pauseMenuButton.target = Object.FindObjectOfType<PauseMenuGUI>().gameObject;
		});
		// Level's load already makes the player's camera the current camera.
		Assert.Equal(player.camTransform, LevelStatus.currCamera);
		// Gyro and auto-aim are changed after loading, before the first frames run.
		GameStatus.useGyro = true;
		Object.FindObjectOfType<GameStatus>().autoAim.autoAiming = false;
		Host.Frames(2);
		Assert.Equal("Crouch", buttons.crouchButton.gui.texture.name);
		Assert.True(buttons.fireButton.touchExclusive);
		// Fire is touch-exclusive, and fire and sight stay hidden while slot 0 holds no weapon.
		Assert.False(buttons.fireButton.gameObject.activeSelf || buttons.downSightButton.gameObject.activeSelf);

		// Tapping crouch turns crouching on and swaps its texture. Pressing the Run input, not
		// tapping, also marks the run button, and a second crouch tap turns crouching off.
		Tap(buttons.crouchButton);
		Assert.True(player.fpsAnim.crouch);
		Assert.Equal("Crouch on", buttons.crouchButton.gui.texture.name);
		Host.Press("Run");
		Host.Frames(2);
		Assert.Equal("Run on", buttons.walkRunButton.gui.texture.name);
		Tap(buttons.aimButton);
		Assert.Equal("Aim on", buttons.aimButton.gui.texture.name);
		Tap(buttons.crouchButton);
		Assert.Equal("Crouch", buttons.crouchButton.gui.texture.name);

		// A gun with a sight target makes fire and sight appear on the next frame. With
		// CameraAimTargets.aimed set, tapping sight puts the camera in down-sight mode.
		UniversalGun gun = new GameObject("Gun", typeof(UniversalGun)).GetComponent<UniversalGun>();
		gun.sightTarget = gun.transform;
		player.weapons[0].weapon = gun;
		Host.Frames(1);
		Assert.True(buttons.fireButton.gameObject.activeSelf && buttons.downSightButton.gameObject.activeSelf);
		CameraAimTargets.aimed = true;
		Tap(buttons.downSightButton);
		Assert.True(FPSCamera.downSight);
		Assert.Equal("Sight on", buttons.downSightButton.gui.texture.name);

		Assert.Equal("Pause", buttons.pauseMenuButton.gui.texture.name);
		// Tapping pause pauses the game and hides its button. Unpausing shows it again, and
		// unlocking the level's state machine hides it once more.
		Tap(buttons.pauseMenuButton);
		Assert.True(LevelStatus.pauseMenu.IsGamePaused());
		Assert.False(buttons.pauseMenuButton.gameObject.activeSelf);
		LevelStatus.pauseMenu.UnPauseGame();
		Host.Frames(1);
		Assert.True(buttons.pauseMenuButton.gameObject.activeSelf);
		player.levelStateMachine.unlocked = true;
		Host.Frames(1);
		Assert.False(buttons.pauseMenuButton.gameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void Level_task_notification()
	{
		Player player = null;
		ButtonController buttons = null;
		AudioClip beep = new AudioClip("new task", 0.5f);
		Load(() =>
		{
			buttons = Level(out player);
			buttons.levelTaskButton = Button("Task", 0.1f, 0.9f, "ShowTask", null);
			buttons.levelTaskSound = beep;
		});
		Host.Frames(1);
		// The task applies only after a delay: 99 frames later it is still empty, and two frames
		// later it is set. At that point the button shows with its " on" texture and the player's
		// audio plays the beep once.
		buttons.SendMessage("SetNewTaskDelayed", "Find the key");
		Host.Frames(99);
		Assert.Equal(string.Empty, GameStatus.currLevelTask);
		Host.Frames(2);
		Assert.Equal("Find the key", GameStatus.currLevelTask);
		Assert.True(buttons.levelTaskButton.gameObject.activeSelf);
		Assert.Equal("Task on", buttons.levelTaskButton.gui.texture.name);
		Assert.Equal(new[] { beep }, player.audio.oneShots);

		// The ShowTask input draws a control with the task text and returns the button to its idle
		// texture.
		Host.Press("ShowTask");
		Host.Frames(2);
		Assert.Contains(Host.Controls, c => c.text == "Find the key");
		Assert.Equal("Task", buttons.levelTaskButton.gui.texture.name);

		// A repeated task plays no second beep and leaves the button idle.
		buttons.SendMessage("SetNewTaskDelayed", "Find the key");
		Host.Frames(110);
		Assert.Single(player.audio.oneShots);
		Assert.Equal("Task", buttons.levelTaskButton.gui.texture.name);
		// An empty task hides the button.
		buttons.SendMessage("SetNewTaskDelayed", "");
		Host.Frames(110);
		Assert.False(buttons.levelTaskButton.gameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void Level_task_set_before_its_delay_after_the_load_is_dropped()
	{
		ButtonController buttons = null;
		Load(() =>
		{
			buttons = Level(out Player player);
			buttons.levelTaskButton = Button("Task", 0.1f, 0.9f, "ShowTask", null);
		});
		Host.Frames(1);
		// A SetNewTask started one frame after loading is dropped: 200 frames later no task is
		// set.
		buttons.StartCoroutine(buttons.SetNewTask("Escape", false, 3));
		Host.Frames(200);
		Assert.Equal(string.Empty, GameStatus.currLevelTask);
		// The same call made now sets the task before StartCoroutine returns, with the button left
		// on its idle texture.
		buttons.StartCoroutine(buttons.SetNewTask("Escape", false, 3));
		Assert.Equal("Escape", GameStatus.currLevelTask);
		Assert.Equal("Task", buttons.levelTaskButton.gui.texture.name);
	}

	[Fact]
	public void Weapon_inventory_panel_switch()
	{
		Player player = null;
		ButtonController buttons = null;
		Load(() =>
		{
			buttons = Level(out player);
			buttons.weaponInventoryButton = Button("Panel", 0.1f, 0.1f, "SwitchWeaponInventory", null);
			player.playerGUI.weaponGUI = new GameObject("Weapon", typeof(GUITexture)).guiTexture;
			player.playerGUI.bulletsLeftGUI = new GameObject("Bullets", typeof(GUIText)).guiText;
			player.playerGUI.inventoryGUI = new GameObject("Inventory", typeof(GUITexture)).guiTexture;
			player.playerGUI.invNameGUI = new GameObject("Item", typeof(GUIText)).guiText;
			// Entry 0 has amount 1 and default fields; entry 1 is named Food with amount 2.
			player.inventory = new Inventory[] { new Inventory { amount = 1 }, new Inventory { inventoryType = PickupType.Food, inventoryName = "Food", amount = 2 } };
		});
		// The panel button's target is set after loading, to the ButtonController's own object.
		buttons.weaponInventoryButton.target = buttons.gameObject;
		PlayerGUI hud = player.playerGUI;
		Host.Frames(2);
		Assert.True(hud.weaponGUI.gameObject.activeSelf && hud.bulletsLeftGUI.gameObject.activeSelf);
		Assert.False(hud.inventoryGUI.gameObject.activeSelf || hud.invNameGUI.gameObject.activeSelf);
		Assert.Equal("Panel", buttons.weaponInventoryButton.gui.texture.name);
		// While the weapon panel shows, NextItem leaves the selection at 0.
		Host.Press("NextItem");
		Host.Frames(1);
		Assert.Equal(0, player.currentInventory);

		// ShowInventory swaps to the inventory panel and marks the button; NextItem then selects
		// entry 1 and shows its name.
		Host.Press("ShowInventory");
		Host.Frames(1);
		Assert.False(hud.weaponGUI.gameObject.activeSelf);
		Assert.True(hud.inventoryGUI.gameObject.activeSelf && hud.invNameGUI.gameObject.activeSelf);
		Assert.Equal("Panel on", buttons.weaponInventoryButton.gui.texture.name);
		Host.Press("NextItem");
		Host.Frames(2);
		Assert.Equal(1, player.currentInventory);
		Assert.Equal("Food", hud.invNameGUI.text);

		// Holding JoystickAxe6 at −1 switches back to the weapon panel. After a release, a further
		// push returns to the inventory.
		Host.Axis("JoystickAxe6", -1);
		Host.Frames(3);
		Assert.True(hud.weaponGUI.gameObject.activeSelf);
		Host.Axis("JoystickAxe6", 0);
		Host.Frames(1);
		Host.Axis("JoystickAxe6", -1);
		Host.Frames(1);
		Assert.True(hud.inventoryGUI.gameObject.activeSelf);
		Host.Axis("JoystickAxe6", 0);
		// Tapping the panel button switches back to weapons.
		Tap(buttons.weaponInventoryButton);
		Assert.True(hud.weaponGUI.gameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void Hits_kick_the_view_and_death_waits_for_its_animation()
	{
		Player player = null;
		AnimationClip hit = new AnimationClip { name = "hit", length = 0.4f }, death = new AnimationClip { name = "death", length = 1 };
		Load(() =>
		{
			Level(out player);
			player.gameObject.AddComponent<Animation>();
			player.GetComponent<FPSAnimation>().damageAnimation = hit;
			player.GetComponent<FPSAnimation>().deathAnimation = death;
			// Health does not regenerate between the two hits, and a Respawn point is registered
			// for after death.
			player.playerHealth.deadTime = 1;
			player.playerHealth.regenerateHealth = false;
			Respawn.currentRespawn = new GameObject("Respawn", typeof(Respawn)).GetComponent<Respawn>();
		});
		Host.Frames(2);
		// A 10-point hit from the right kicks the camera's inertialX above 2 at once, starts the
		// hit animation and marks FPSAnimation busy. Twenty-five frames later both have ended.
		player.SendMessage("ApplyDamage", new DamageInfo(10, Vector3.right, DamageType.Bullet, false));
		Assert.True(player.fpsCam.inertialX > 2);
		Assert.True(player.animation.IsPlaying("hit") && FPSAnimation.busy);
		Host.Frames(25);
		Assert.False(player.animation.IsPlaying("hit") || FPSAnimation.busy);

		// Crouching shrinks the CharacterController to height 1 before the lethal hit.
		Host.Press("Crouch");
		Host.Frames(10);
		Assert.Equal(1f, player.GetComponent<CharacterController>().height);
		// A 100-point hit kills: deathTime reads 1, control is taken away and the death animation
		// plays.
		player.SendMessage("ApplyDamage", new DamageInfo(100, Vector3.forward, DamageType.Bullet, false));
		Assert.Equal(1f, player.deathTime);
		Assert.False(player.cm.canControl);
		Assert.True(player.animation.IsPlaying("death"));
		// The camera child is still active 45 frames after death and inactive after 55.
		Host.Frames(45);
		Assert.True(player.camTransform.gameObject.activeSelf);
		Host.Frames(10);
		Assert.False(player.camTransform.gameObject.activeSelf);
		// Sixty frames later the player has respawned. It is alive, controllable and animated,
		// standing rather than crouched, with the camera back at its 0.8 offset.
		Host.Frames(60);
		Assert.False(player.isDead);
		Assert.True(player.cm.canControl && player.fpsAnim.enabled);
		Assert.False(player.fpsAnim.crouch || player.animation.IsPlaying("death"));
		Assert.Equal(new Vector3(0, 0.8f, 0), player.camTransform.localPosition);
		NoExceptions();
	}

	[Fact]
	public void Reloading_keeps_the_player_busy()
	{
		Player player = null;
		UniversalGun gun = null;
		Load(() =>
		{
			player = FpsPlayer();
			gun = new GameObject("Gun", typeof(UniversalGun)).GetComponent<UniversalGun>();
			gun.transform.parent = player.GetComponentInChildren<Camera>().transform;
			// Two spare clips; the reload below uses one.
			gun.clips = 2;
		});
		Host.Frames(1);
		// Reload marks the player busy before StartCoroutine returns. Busy and the clip count hold
		// for 99 frames, and two frames later busy clears and clips drop to 1.
		gun.StartCoroutine(gun.Reload());
		Assert.True(FPSAnimation.busy);
		Host.Frames(99);
		Assert.True(FPSAnimation.busy);
		Assert.Equal(2, gun.clips);
		Host.Frames(2);
		Assert.False(FPSAnimation.busy);
		Assert.Equal(1, gun.clips);
	}
}
