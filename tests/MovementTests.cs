using UnityEngine;
using Xunit;

public class MovementTests : SceneTest
{
	// The first-person player as a level has it: controller, motor, animation, Player, and the FPSCamera
	// on a Camera child, standing on a floor whose top is at y = 0.
	internal static Player FpsPlayer()
	{
		GameStatus.mouseSensitivityX = 15; GameStatus.mouseSensitivityY = 7.5f; GameStatus.useGyro = false;
		new GameObject("Floor", typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(100, 1, 100);
		GameObject.Find("Floor").transform.position = new Vector3(0, -0.5f, 0);
		GameObject p = new GameObject("Player", typeof(AudioSource), typeof(CharacterMotor), typeof(FPSAnimation), typeof(Player));
		p.tag = "Player";
		p.transform.position = new Vector3(0, 1, 0);
		GameObject cam = new GameObject("Camera", typeof(Camera), typeof(FPSCamera));
		cam.transform.parent = p.transform;
		cam.transform.localPosition = new Vector3(0, 0.8f, 0);
		Player player = p.GetComponent<Player>();
		player.weapons = new Weapons[] { new Weapons() };
		player.currentWeapon = 0;
		return player;
	}

	[Fact]
	public void Player_moves_looks_and_jumps()
	{
		Player player = null;
		Load(() => player = FpsPlayer());
		Assert.Equal(GameType.FirstPerson, GameStatus.gameType);
		Host.Frames(5);
		Assert.True(player.cm.grounded);
		Assert.Equal(1f, player.transform.position.y, 3);

		Host.Axis("Vertical", 1);
		Host.Frames(50);
		Host.Axis("Vertical", 0);
		Host.Frames(20);
		Assert.InRange(player.transform.position.z, 2.8f, 3.4f);

		Host.Axis("Mouse X", 1);
		Host.Axis("Mouse Y", -1);
		Host.Frames(1);
		Host.Axis("Mouse X", 0);
		Host.Axis("Mouse Y", 0);
		Host.Frames(20);
		Assert.Equal(15f, player.transform.eulerAngles.y, 1);
		Assert.Equal(7.5f, player.camTransform.localEulerAngles.x, 1);

		Host.Axis("Vertical", 1);
		Host.Frames(20);
		Host.Axis("Vertical", 0);
		Vector3 from = player.transform.position;
		Host.Press("Jump");
		Host.Frames(10);
		Assert.False(player.cm.grounded);
		Assert.InRange(player.transform.position.y, 1.5f, 2f);
		Host.Frames(40);
		Assert.True(player.cm.grounded);
		Assert.Equal(1f, player.transform.position.y, 3);
		Vector3 moved = player.transform.position - from;
		Assert.Equal(15f, Mathf.Atan2(moved.x, moved.z) * Mathf.Rad2Deg, 0);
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
			pad.collider.isTrigger = true;
			pad.audio.clip = new AudioClip("boing", 1);
			pad.GetComponent<Jumppad>().trampoline = false;
			crate = new GameObject("Crate", typeof(BoxCollider));
		});
		Host.Frames(5);
		Host.Trigger(pad, crate);
		Assert.False(pad.audio.isPlaying);
		Host.Trigger(pad, player.gameObject);
		Assert.True(pad.audio.isPlaying);
		Host.Frames(50);
		Assert.InRange(player.transform.position.y, 5.8f, 6.01f);
		Host.Frames(60);
		Assert.True(player.cm.grounded);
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
			pad = new GameObject("Trampoline", typeof(BoxCollider), typeof(Jumppad));
			pad.GetComponent<Jumppad>().jumpHeight = 2;
		});
		Host.Frames(5);
		Host.Trigger(pad, player.gameObject);
		Host.Frames(3);
		Assert.True(player.cm.grounded);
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
			player = FpsPlayer();
			crosshair = new GameObject("Crosshair", typeof(CrosshairAnimator)).guiTexture;
			gun = new GameObject("Gun", typeof(UniversalGun)).GetComponent<UniversalGun>();
			gun.transform.parent = player.camTransform;
			gun.bulletsLeft = 10;
			player.weapons[0].weapon = gun;
		});
		LevelStatus.player = player;
		LevelStatus.currCamera = player.camTransform;
		Host.Frames(60);
		Assert.Equal(32f, crosshair.pixelInset.width, 0);
		Host.Axis("Horizontal", 1);
		Host.Frames(30);
		Assert.Equal(64f, crosshair.pixelInset.width, 0);
		Host.Axis("Horizontal", 0);
		Host.Frames(60);
		Assert.Equal(32f, crosshair.pixelInset.width, 0);
		Host.Press("Crouch");
		Host.Frames(1);
		Assert.True(crosshair.pixelInset.width > 32.5f);
		Host.Press("Jump");
		Host.Frames(20);
		Assert.InRange(crosshair.pixelInset.width, 60f, 64f);
		Assert.Equal(-crosshair.pixelInset.width * 0.5f, crosshair.pixelInset.y);
		NoExceptions();
	}

	[Fact]
	public void Water_surface_interactions()
	{
		Player player = null;
		WaterInteractions water = null;
		GameObject surface = null;
		AudioClip jumpSound = new AudioClip("jump in water", 1);
		Load(() =>
		{
			player = FpsPlayer();
			water = player.gameObject.AddComponent<WaterInteractions>();
			water.movementContainer = new GameObject("Ripples", typeof(AudioSource), typeof(ParticleEmitter)).transform;
			water.movementContainer.audio.clip = new AudioClip("wading", 2);
			water.standingContainer = new GameObject("Rings", typeof(ParticleEmitter)).transform;
			water.jumpParticle = Host.Prefab("Splash");
			water.jumpParticle.AddComponent<AudioSource>();
			new GameObject("Drops", typeof(ParticleEmitter)).transform.parent = water.jumpParticle.transform;
			water.waterJumpingSound = jumpSound;
			water.waterLayers = 1 << 4;
			surface = new GameObject("Water", typeof(BoxCollider));
			surface.tag = "Water";
			surface.layer = 4;
			surface.collider.isTrigger = true;
			surface.GetComponent<BoxCollider>().size = new Vector3(100, 0.01f, 100);
			surface.transform.position = new Vector3(0, 1.195f, 0);
			new GameObject("Underwater", typeof(UnderwaterEffects)).GetComponent<UnderwaterEffects>().disableEffects = new string[0];
		});
		GameStatus.enableWaterEffects = true;
		LevelStatus.currCamera = player.camTransform;
		LevelStatus.underwaterScript = Object.FindObjectOfType<UnderwaterEffects>();
		Host.Frames(5);
		Assert.False(water.on);
		Host.Trigger(surface, player.gameObject);
		Host.Frames(2);
		Assert.True(water.inWater && player.inWater);
		Assert.False(water.underWater);
		Assert.Equal(1.2f, water.waterDepth, 3);
		Assert.Equal(1.2f, LevelStatus.underwaterScript.waterLevel, 3);
		Assert.True(water.standingContainer.particleEmitter.emit);
		Assert.Equal(1.21f, water.standingContainer.position.y, 3);

		Host.Axis("Horizontal", 1);
		Host.Frames(20);
		Host.Axis("Horizontal", 0);
		Assert.True(water.movementContainer.particleEmitter.emit);
		Assert.False(water.standingContainer.particleEmitter.emit);
		Assert.True(water.movementContainer.audio.isPlaying && water.movementContainer.audio.volume > 0.1f);

		Host.Frames(30);
		Host.Press("Jump");
		Host.Frames(1);
		GameObject splash = GameObject.Find("Splash(Clone)");
		Assert.Equal(new[] { jumpSound }, splash.audio.oneShots);
		Assert.Equal(1, splash.GetComponentInChildren<ParticleEmitter>().emitted);

		Host.Frames(60);
		surface.transform.position = new Vector3(0, 2.505f, 0);
		Host.Frames(2);
		Assert.True(water.underWater && player.underWater);
		Assert.Equal(2.5f, LevelStatus.underwaterScript.waterLevel, 3);

		surface.transform.position = new Vector3(0, -5, 0);
		Host.Frames(1);
		Assert.False(water.inWater || water.underWater || water.on);
		Assert.False(water.movementContainer.particleEmitter.emit || water.standingContainer.particleEmitter.emit);
		NoExceptions();
	}
}
