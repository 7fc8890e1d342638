using UnityEngine;
using Xunit;

public class CameraTests : SceneTest
{
	// A gun held right of the first-person camera, aiming by the camera's targets.
	static AimWeapons Gun(Player player)
	{
		Transform cam = player.GetComponentInChildren<Camera>().transform;
		GameObject gun = new GameObject("Gun", typeof(UniversalGun), typeof(AimWeapons));
		gun.transform.parent = cam;
		gun.transform.localPosition = new Vector3(0.3f, -0.2f, 0.5f);
		player.weapons[0].weapon = gun.GetComponent<UniversalGun>();
		player.weapons[0].hasWeapon = true;
		AimWeapons aim = gun.GetComponent<AimWeapons>();
		aim.targetType = Target.CameraAimTarget;
		CameraAimTargets targets = cam.gameObject.AddComponent<CameraAimTargets>();
		targets.angleFrom = targets.distanceFrom = gun.transform;
		targets.aimTarget = new GameObject("Aim Target").transform;
		return aim;
	}

	static GameObject Wall(Vector3 position)
	{
		GameObject wall = new GameObject("Wall", typeof(BoxCollider));
		wall.GetComponent<BoxCollider>().size = new Vector3(20, 20, 1);
		wall.transform.position = position;
		return wall;
	}

	static void NoAutoAim() { PlayerSpeech.autoAim = false; PlayerSpeech.downSight = false; PlayerSpeech.enemy = null; }

	[Fact]
	public void Camera_aim_targets()
	{
		Player player = null;
		CameraAimTargets targets = null;
		Load(() =>
		{
			player = MovementTests.FpsPlayer();
			Gun(player);
			targets = player.GetComponentInChildren<CameraAimTargets>();
			Wall(new Vector3(0, 0, 10.5f));
		});
		NoAutoAim();
		Host.Frames(2);
		Assert.Equal(new Vector3(0, 1.8f, 10), CameraAimTargets.aimTargetPos);
		Assert.Equal(new Vector3(0, 1.8f, 50), CameraAimTargets.fixedTargetPos);
		Assert.Equal(CameraAimTargets.aimTargetPos, targets.aimTarget.position);
		Assert.True(CameraAimTargets.aimed);
		Assert.False(CameraAimTargets.tooClose);

		Host.Axis("Mouse Y", 1);
		Host.Frames(1);
		Host.Axis("Mouse Y", 0);
		Host.Frames(20);
		Assert.Equal(1.8f + 10 * Mathf.Tan(7.5f * Mathf.Deg2Rad), CameraAimTargets.aimTargetPos.y, 2);

		Wall(new Vector3(0, 1.5f, 1.2f));
		Host.Frames(1);
		Assert.True(CameraAimTargets.tooClose);
		Assert.False(CameraAimTargets.aimed);
		NoExceptions();
	}

	[Fact]
	public void Weapon_aiming()
	{
		Player player = null;
		AimWeapons gun = null;
		Load(() =>
		{
			player = MovementTests.FpsPlayer();
			gun = Gun(player);
			Wall(new Vector3(0, 0, 5.5f));
		});
		NoAutoAim();
		Host.Frames(30);
		Vector3 toTarget = (new Vector3(0, 1.8f, 5) - gun.transform.position).normalized;
		Assert.True(Vector3.Angle(gun.transform.forward, toTarget) < 0.5f);

		gun.targetType = Target.CameraFixedTarget;
		Host.Frames(30);
		toTarget = new Vector3(0, 1.8f, 50) - gun.transform.position;
		Assert.Equal(Mathf.Atan2(toTarget.x, toTarget.z) * Mathf.Rad2Deg, Mathf.DeltaAngle(0, gun.transform.eulerAngles.y), 1);

		Wall(new Vector3(0, 1.5f, 1.2f));
		Host.Frames(60);
		Assert.True(Quaternion.Angle(Quaternion.identity, gun.transform.localRotation) < 0.5f);
		NoExceptions();
	}

	// The third-person player: TPSAnimation on the root, the TPSCamera (with the aim targets) orbiting
	// the camera target, a head for the first-person view, and a gun aiming by the camera's targets.
	internal static Player TpsPlayer()
	{
		GameStatus.mouseSensitivityX = 15; GameStatus.mouseSensitivityY = 7.5f; GameStatus.useGyro = GameStatus.headsetMode = false;
		TPSCamera.downSight = false;
		new GameObject("Floor", typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(100, 1, 100);
		GameObject.Find("Floor").transform.position = new Vector3(0, -0.5f, 0);
		GameObject p = new GameObject("Player", typeof(AudioSource), typeof(CharacterMotor), typeof(TPSAnimation), typeof(Player));
		p.tag = "Player";
		p.layer = 8;
		p.transform.position = new Vector3(0, 1, 0);
		GameObject cam = new GameObject("Camera", typeof(Camera), typeof(TPSCamera), typeof(CameraAimTargets));
		cam.GetComponent<CameraAimTargets>().aimRaycastMask = cam.GetComponent<TPSCamera>().lineOfSightMask = ~(1 << 8);
		cam.tag = "MainCamera";
		TPSCamera tpsCam = cam.GetComponent<TPSCamera>();
		tpsCam.cameraR = cam.camera;
		tpsCam.fstTarget = new GameObject("Head").transform;
		tpsCam.thdTarget = new GameObject("Camera Target").transform;
		GameObject gun = new GameObject("Gun", typeof(UniversalGun), typeof(AimWeapons));
		gun.GetComponent<AimWeapons>().targetType = Target.CameraAimTarget;
		foreach (Transform child in new Transform[] { cam.transform, tpsCam.fstTarget, tpsCam.thdTarget, gun.transform }) child.parent = p.transform;
		tpsCam.fstTarget.localPosition = new Vector3(0, 0.7f, 0.1f);
		tpsCam.thdTarget.localPosition = new Vector3(0, 0.6f, 0);
		gun.transform.localPosition = new Vector3(0.3f, 0.4f, 0.4f);
		cam.GetComponent<CameraAimTargets>().angleFrom = cam.GetComponent<CameraAimTargets>().distanceFrom = gun.transform;
		new GameObject("Crosshair", typeof(CrosshairAnimator));
		Player player = p.GetComponent<Player>();
		player.weapons = new Weapons[] { new Weapons { weapon = gun.GetComponent<UniversalGun>(), hasWeapon = true } };
		player.currentWeapon = 0;
		return player;
	}

	[Fact]
	public void Third_person_camera()
	{
		Player player = null;
		Load(() => player = TpsPlayer());
		LevelStatus.player = player;
		NoAutoAim();
		Transform cam = player.tpsCam.transform, target = player.tpsCam.thdTarget;
		Host.Frames(5);
		Assert.Equal(GameType.ThirdPerson, GameStatus.gameType);
		Assert.Equal(target.position + new Vector3(0.6f, 0.3f, -2.4f), cam.position);

		Host.Axis("Mouse X", 1);
		Host.Frames(1);
		Host.Axis("Mouse X", 0);
		Host.Frames(40);
		Quaternion yaw = Quaternion.Euler(0, 15, 0);
		Assert.Equal(15f, cam.eulerAngles.y, 1);
		Assert.Equal(target.position + yaw * new Vector3(0.6f, 0.3f, -2.4f), cam.position);

		Host.Axis("Vertical", 1);
		Host.Frames(50);
		Host.Axis("Vertical", 0);
		Assert.Equal(15f, player.transform.eulerAngles.y, 1);
		Assert.InRange(player.transform.position.z, 1.5f, 2.1f);

		GameObject wall = new GameObject("Wall", typeof(BoxCollider));
		wall.GetComponent<BoxCollider>().size = new Vector3(20, 20, 1);
		wall.transform.position = target.position + yaw * new Vector3(0, 0, -1.5f);
		Host.Frames(2);
		Assert.InRange(Vector3.Distance(cam.position, target.position), 0.6f, 1.2f);

		Host.Hold("Fire3", true);
		Host.Frames(60);
		Assert.Equal(45f, player.tpsCam.cameraR.fieldOfView, 0);
		Host.Hold("Fire3", false);

		Host.Press("Camera");
		Host.Frames(2);
		Assert.Equal(player.tpsCam.fstTarget, cam.parent);
		Assert.True(Vector3.Distance(player.tpsCam.fstTarget.position, cam.position) < 0.02f);
		Assert.Equal(15f, cam.eulerAngles.y, 1);
		NoExceptions();
	}

	static UniversalGun Scope(Player player)
	{
		UniversalGun gun = player.weapons[0].weapon;
		gun.sightTarget = new GameObject("Sight").transform;
		gun.sightTarget.parent = gun.transform;
		gun.sightTarget.localPosition = new Vector3(0, 0.1f, 0);
		gun.scopeTexture = new Texture2D(4, 4);
		return gun;
	}

	[Fact]
	public void Aim_down_sight_and_scope()
	{
		Player player = null;
		UniversalGun gun = null;
		Load(() => { player = TpsPlayer(); gun = Scope(player); });
		LevelStatus.player = player;
		NoAutoAim();
		Camera cam = player.tpsCam.cameraR;
		Host.Frames(2);
		Host.Press("DownSight");
		Host.Frames(2);
		Assert.True(TPSCamera.downSight);
		Assert.True(Vector3.Distance(gun.sightTarget.position, cam.transform.position) < 0.02f);
		Host.Frames(40);
		Assert.Equal(gun.scopeFOV, cam.fieldOfView);
		Assert.True(gun.inScope);

		Host.Press("DownSight");
		Host.Frames(2);
		Assert.False(TPSCamera.downSight);
		Assert.False(gun.inScope);
		Host.Frames(100);
		Assert.Equal(60f, cam.fieldOfView, 0);

		TPSAnimation.busy = true;
		Host.Press("DownSight");
		Host.Frames(1);
		Assert.False(TPSCamera.downSight);
		NoExceptions();
	}

	[Fact]
	public void First_person_sight_and_scope()
	{
		Player player = null;
		UniversalGun gun = null;
		Load(() => { player = MovementTests.FpsPlayer(); Gun(player); gun = Scope(player); });
		NoAutoAim();
		Camera cam = player.camTransform.camera;
		Host.Frames(2);
		Host.Press("DownSight");
		Host.Frames(40);
		Assert.True(FPSCamera.downSight);
		Assert.Equal(gun.scopeFOV, cam.fieldOfView);
		Assert.True(gun.inScope);
		Host.Press("DownSight");
		Host.Frames(100);
		Assert.False(gun.inScope);
		Assert.Equal(60f, cam.fieldOfView, 0);
		gun.scopeTexture = null;
		Host.Press("DownSight");
		Host.Frames(100);
		Assert.True(FPSCamera.downSight);
		Assert.Equal(45f, cam.fieldOfView, 0);
		FPSAnimation.busy = true;
		Host.Press("DownSight");
		Host.Frames(1);
		Host.Press("DownSight");
		Host.Frames(100);
		Assert.False(FPSCamera.downSight);
		Assert.Equal(60f, cam.fieldOfView, 0);
		NoExceptions();
	}

	class BlurEffect : MonoBehaviour { }
	class GlowEffect : MonoBehaviour { }

	[Fact]
	public void Underwater_effects()
	{
		Camera cam = null, other = null;
		UnderwaterEffects water = null;
		LevelStatus level = null;
		GameObject birds = null;
		AudioClip under = new AudioClip("bubbles", 3), above = new AudioClip("wind", 3);
		RenderSettings.fogMode = FogMode.Linear; RenderSettings.fogDensity = 0.01f; RenderSettings.fogColor = Color.gray;
		GameStatus.enableEffects = true;
		Load(() =>
		{
			cam = new GameObject("Camera", typeof(Camera), typeof(AudioSource), typeof(BlurEffect), typeof(GlowEffect)).camera;
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0, 1.8f, 0);
			other = new GameObject("Other Camera", typeof(Camera), typeof(AudioSource)).camera;
			water = new GameObject("Water", typeof(UnderwaterEffects)).GetComponent<UnderwaterEffects>();
			water.waterLevel = 1;
			water.underwaterEffects = new string[] { "BlurEffect" };
			water.disableEffects = new string[] { "GlowEffect" };
			water.uAudio = under; water.aAudio = above;
			water.uColor = Color.blue; water.uDensity = 0.05f;
			water.waterSurface = new GameObject("Surface", typeof(MeshRenderer)).renderer;
			water.underwaterSurface = new GameObject("Underside", typeof(MeshRenderer)).renderer;
			water.waterSurface.transform.position = new Vector3(0, 1, 0);
			birds = new GameObject("Birds");
			water.aAudioObject = birds;
			level = new GameObject("Level", typeof(LevelStatus)).GetComponent<LevelStatus>();
		});
		Host.Frames(2);
		Assert.False(water.belowWater);
		Assert.Equal(above, cam.audio.clip);
		Assert.True(cam.audio.isPlaying && cam.audio.loop);
		Assert.False(cam.GetComponent<BlurEffect>().enabled);
		Assert.True(water.waterSurface.enabled && !water.underwaterSurface.enabled);
		Assert.Equal(FogMode.Linear, RenderSettings.fogMode);

		cam.transform.position = new Vector3(0, 0.5f, 0);
		Host.Frames(1);
		Assert.True(water.belowWater);
		Assert.Equal(under, cam.audio.clip);
		Assert.Equal(FogMode.ExponentialSquared, RenderSettings.fogMode);
		Assert.Equal(0.05f, RenderSettings.fogDensity);
		Assert.Equal(Color.blue, RenderSettings.fogColor);
		Assert.True(cam.GetComponent<BlurEffect>().enabled);
		Assert.False(cam.GetComponent<GlowEffect>().enabled);
		Assert.True(!water.waterSurface.enabled && water.underwaterSurface.enabled);
		Assert.False(birds.activeSelf);

		cam.transform.position = new Vector3(0, 1.8f, 0);
		Host.Frames(1);
		Assert.Equal(0.01f, RenderSettings.fogDensity);
		Assert.Equal(Color.gray, RenderSettings.fogColor);
		Assert.True(cam.GetComponent<GlowEffect>().enabled);
		Assert.True(birds.activeSelf);

		other.transform.position = new Vector3(0, 0.2f, 0);
		level.ChangeCamera(other.transform);
		Assert.False(cam.audio.isPlaying);
		Host.Frames(1);
		Assert.Equal(under, other.audio.clip);
		NoExceptions();
	}
}
