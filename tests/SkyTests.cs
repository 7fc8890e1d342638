/*
 * Checks the sky dome's day cycle and several small lighting and distance components in scenes
 * built through the host. Strip makes one-row textures whose pixels give colours across the day,
 * and Sky and Dome wire a MobileSkySystem to those strips, its meshes, lights and billboards.
 * Bedroom adds a third-person player, pause menu and bed around the same dome. Each test loads its
 * scene, runs a set number of frames, then reads the clock, day count, render settings, light
 * states and active flags. The first day-cycle test shows each frame advancing 0.02 s.
 */
using UnityEngine;
using Xunit;

public class SkyTests : SceneTest
{
	/// <summary>
	/// Pixel i of the one-row texture is colors[i], so a three-colour strip gives a start, a middle
	/// and an end colour across its width.
	/// </summary>
	internal static Texture2D Strip(params Color[] colors)
	{
		Texture2D t = new Texture2D(colors.Length, 1);
		for (int i = 0; i < colors.Length; i++) t.SetPixel(i, 0, colors[i]);
		return t;
	}

	// A level with a main camera at the origin and a sky dome whose day lasts dayInterval seconds.
	internal static MobileSkySystem Sky(float time, float dayInterval = 20f)
	{
		new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
		new GameObject("Level", typeof(LevelStatus));
		return Dome(time, dayInterval);
	}
	internal static MobileSkySystem Dome(float time, float dayInterval)
	{
		GameObject dome = new GameObject("Sky Dome", typeof(MobileSkySystem));
		MobileSkySystem sky = dome.GetComponent<MobileSkySystem>();
		// Part makes a child of parent, or a root object when parent is null. The lights and
		// billboards stay at the root; the two meshes hang under the dome.
		Transform Part(string name, System.Type kind, Transform parent)
		{
			GameObject part = kind == null ? new GameObject(name) : new GameObject(name, kind);
			part.transform.parent = parent;
			return part.transform;
		}
		sky.clearSkyMesh = Part("Clear Sky", typeof(MeshRenderer), dome.transform);
		sky.cloudsMesh = Part("Clouds", typeof(MeshRenderer), dome.transform);
		sky.sunDirectLight = Part("Sun", typeof(Light), null);
		sky.moonDirectLight = Part("Moon", typeof(Light), null);
		sky.sunBillboard = Part("Sun Billboard", null, null);
		sky.moonBillboard = Part("Moon Billboard", null, null);
		// Morning is red, afternoon white, evening black and night blue, so the textures found on
		// the dome material show which two phases are being blended.
		sky.morningSky = Strip(Color.red); sky.afternoonSky = Strip(Color.white);
		sky.eveningSky = Strip(Color.black); sky.nightSky = Strip(Color.blue);
		// The three-pixel strips differ only in the middle; the tests expect the middle pixel near
		// time 0.5, for example white ambient light.
		sky.customAmbientLight = Strip(Color.black, Color.white, Color.black);
		sky.customFogColor = Strip(Color.blue, Color.cyan, Color.blue);
		sky.customCloudsTint = Strip(Color.clear, Color.white, Color.clear);
		sky.sunColorGradient = Strip(Color.black, Color.yellow, Color.black);
		sky.clouds = new[] { Strip(Color.white), Strip(Color.gray) };
		sky.dayInterval = dayInterval;
		sky.time = time;
		return sky;
	}

	static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", got " + actual); }

	[Fact]
	public void Day_night_sky_cycle()
	{
		GameStatus.enableLights = true;
		MobileSkySystem sky = null;
		Terrain terrain = null;
		Load(() =>
		{
			sky = Sky(0.1f);
			sky.affectTerrain = true;
			terrain = new GameObject("Terrain", typeof(Terrain)).GetComponent<Terrain>();
		});
		Material dome = sky.clearSkyMesh.renderer.material, clouds = sky.cloudsMesh.renderer.material;
		Host.Frames(100);
		// 100 frames moved the clock 0.1 of a 20 s day, that is 2 s, or 0.02 s per frame.
		Assert.Equal(0.2f, sky.time, 3);
		// At 0.2 the dome blends the night picture into the morning one with _Blend 0.8.
		Assert.Equal(new object[] { sky.nightSky, sky.morningSky }, new[] { dome.properties["_MainTex"], dome.properties["_Texture2"] });
		Assert.Equal(0.8f, (float)dome.properties["_Blend"], 3);
		Assert.True(sky.moonDirectLight.light.enabled && !sky.sunDirectLight.light.enabled);
		Assert.Contains(clouds.mainTexture, sky.clouds);
		// Cleared so that a later non-null texture proves a new cloud picture was picked.
		clouds.mainTexture = null;
		Host.Frames(300);
		// 300 more frames are 6 s, or 0.3 of the day, bringing the time to 0.5. The sun is on and
		// the moon off, ambient red and fog green come from the white and cyan middle pixels, and
		// sun green is 0.92 from Unity's Color.yellow.
		Assert.True(sky.sunDirectLight.light.enabled && !sky.moonDirectLight.light.enabled);
		Assert.Equal(1f, RenderSettings.ambientLight.r, 2);
		Assert.Equal(RenderSettings.ambientLight, terrain.terrainData.wavingGrassTint);
		Assert.Equal(1f, RenderSettings.fogColor.g, 2);
		Assert.Equal(0.92f, sky.sunDirectLight.light.color.g, 2);
		Assert.Null(clouds.mainTexture);
		// 550 frames are 11 s, or 0.55 of the day, so the clock passes 1.0 into day 2 at about
		// 0.05, and the clouds get a picture again at the turn of the day.
		Host.Frames(550);
		Assert.Equal(2, sky.day);
		Assert.InRange(sky.time, 0.04f, 0.06f);
		Assert.Contains(clouds.mainTexture, sky.clouds);
		NoExceptions();
	}

	[Fact]
	public void Game_clock_API()
	{
		MobileSkySystem sky = null;
		Load(() => sky = Sky(0.4f));
		// A negative argument formats the current time: 0.4 × 24 h is 9.6 h, shown as 09:36.
		// Likewise 0.0035 × 86 400 s is 302.4 s, shown as 00:05:02.
		Assert.Equal("09:36", sky.GetTime(-1f, false));
		Assert.Equal("18:00:00", sky.GetTime(0.75f, true));
		Assert.Equal("00:05:02", sky.GetTime(0.0035f, true));
		Material clouds = sky.cloudsMesh.renderer.material;
		// Setting 0.25 while the time is 0.4 goes backwards, which counts as day 2 and picks
		// clouds; the sun then points along -x.
		sky.SetTime(0.25f);
		Assert.Equal(2, sky.day);
		Assert.Contains(clouds.mainTexture, sky.clouds);
		Near(Vector3.left, sky.sunDirectLight.forward);
		clouds.mainTexture = null;
		// Moving forward from 0.25 to 0.5 stays on day 2 and leaves the clouds alone. At noon the
		// sun points straight down, its billboard 900 above and the moon's 900 below.
		sky.SetTime(0.5f);
		Assert.Equal(2, sky.day);
		Assert.Null(clouds.mainTexture);
		Near(Vector3.down, sky.sunDirectLight.forward);
		Assert.Equal(900f, sky.sunBillboard.position.y, 1);
		Assert.Equal(-900f, sky.moonBillboard.position.y, 1);
	}

	[Fact]
	public void Sky_colours_from_the_sky_pictures_underwater_fog_and_lights_off()
	{
		GameStatus.enableLights = false;
		MobileSkySystem sky = null;
		Load(() =>
		{
			// Time 0.625 lies between the white afternoon and black evening pictures; with
			// useSkyForEffects set, the asserted ambient red near 0.5 comes from these pictures.
			sky = Sky(0.625f);
			sky.useSkyForEffects = true;
			UnderwaterEffects water = new GameObject("Water", typeof(UnderwaterEffects)).GetComponent<UnderwaterEffects>();
			// The camera at y 0 is under waterLevel 10, so the fog follows uColor: red 0, and
			// green half the ambient green to match uColor's 0.5.
			water.waterLevel = 10f;
			water.uColor = new Color(0f, 0.5f, 1f);
		});
		Host.Frames(2);
		// Lights are turned back on only after the frames, so the sun and moon still show what the
		// sky did while lights were off.
		GameStatus.enableLights = true;
		Assert.Equal(0.5f, RenderSettings.ambientLight.r, 1);
		Assert.Equal(0f, RenderSettings.fogColor.r, 2);
		Assert.Equal(RenderSettings.ambientLight.g * 0.5f, RenderSettings.fogColor.g, 3);
		Assert.False(sky.sunDirectLight.light.enabled || sky.moonDirectLight.light.enabled);
		NoExceptions();
	}

	[Fact]
	public void Clouds_keep_their_picture_while_the_tint_shows()
	{
		MobileSkySystem sky = null;
		Load(() =>
		{
			sky = Sky(0.99f);
			// The tint is white at every time. Crossing from 0.99 into day 2 after 30 frames (0.03
			// of the day) leaves the clouds without a picture.
			sky.customCloudsTint = Strip(Color.white);
		});
		Host.Frames(30);
		Assert.Equal(2, sky.day);
		Assert.Null(sky.cloudsMesh.renderer.material.mainTexture);
	}

	[Fact]
	public void Muzzle_explosion_light_fade()
	{
		GameStatus.enableLights = true;
		GameObject flash = null;
		Load(() =>
		{
			flash = new GameObject("Muzzle Flash", typeof(Light), typeof(FadeLight));
			flash.light.intensity = 2f;
		});
		Light light = flash.light;
		// The light holds intensity 2 for 15 frames (0.3 s), is near half after 13 more, and is
		// switched off within 15 after that.
		Host.Frames(15);
		Assert.Equal(2f, light.intensity);
		Host.Frames(13);
		Assert.InRange(light.intensity, 0.9f, 1.1f);
		Host.Frames(15);
		Assert.False(light.enabled);
		// Deactivating restores intensity 2 at once, and reactivating replays the same hold and
		// fade: still on at 15 frames, off by 43.
		flash.SetActive(false);
		Assert.Equal(2f, light.intensity);
		flash.SetActive(true);
		Host.Frames(15);
		Assert.True(light.enabled);
		Assert.Equal(2f, light.intensity);
		Host.Frames(28);
		Assert.False(light.enabled);
	}

	[Fact]
	public void Fade_light_gives_way_when_lights_are_off_or_missing()
	{
		GameStatus.enableLights = true;
		GameObject flash = null, noLight = null;
		Load(() =>
		{
			flash = new GameObject("Muzzle Flash", typeof(Light), typeof(FadeLight));
			noLight = new GameObject("Smoke", typeof(FadeLight));
		});
		Host.Frames(1);
		// A FadeLight on an object with no Light removes itself after the first frame.
		Assert.Null(noLight.GetComponent<FadeLight>());
		// Re-enabled while lights are off, both the light and the FadeLight end up disabled, and
		// they stay so once the flag is set back.
		GameStatus.enableLights = false;
		flash.SetActive(false);
		flash.SetActive(true);
		GameStatus.enableLights = true;
		Assert.False(flash.light.enabled || flash.GetComponent<FadeLight>().enabled);
	}

	[Fact]
	public void Flickering_light()
	{
		GameStatus.enableLights = true;
		GameObject lamp = null, quiet = null;
		Load(() =>
		{
			lamp = new GameObject("Lamp", typeof(AudioSource), typeof(FlickeringLight));
			FlickeringLight f = lamp.GetComponent<FlickeringLight>();
			// A dim frame has red between 0.1 and 0.3, base ± amplitude; probability 0.3 over 100
			// frames is expected to give 15 to 45 dim frames.
			f.@base = 0.2f; f.amplitude = 0.1f; f.flickeringProbability = 0.3f;
			f.sounds = new[] { new AudioClip("buzz", 0.1f) };
			lamp.light.color = new Color(1f, 0.5f, 0f);
			lamp.audio.volume = 0.7f;
			// This lamp has no AudioSource yet still has to flicker, and to do so without
			// throwing.
			quiet = new GameObject("Quiet Lamp", typeof(FlickeringLight));
			quiet.GetComponent<FlickeringLight>().flickeringProbability = 0.3f;
		});
		int dim = 0, quietDim = 0;
		for (int i = 0; i < 100; i++)
		{
			Host.Frames(1);
			float r = lamp.light.color.r;
			if (r < 1f) { dim++; Assert.InRange(r, 0.1f, 0.3f); }
			if (quiet.light.color.r != 1f) quietDim++;
			// The volume is only ever 0 or the set 0.7, and the buzz plays as one-shots.
			Assert.Contains(lamp.audio.volume, new[] { 0f, 0.7f });
		}
		Assert.InRange(dim, 15, 45);
		Assert.NotEmpty(lamp.audio.oneShots);
		Assert.True(quietDim > 0);
		// One frame with lights off leaves the lamp disabled even after the flag is set back.
		GameStatus.enableLights = false;
		Host.Frames(1);
		GameStatus.enableLights = true;
		Assert.False(lamp.light.enabled);
		NoExceptions();
	}

	[Fact]
	public void Billboard_toward_camera()
	{
		Transform cam = null, sprite = null;
		Load(() =>
		{
			cam = new GameObject("Main Camera", typeof(Camera)).transform;
			cam.tag = "MainCamera";
			new GameObject("Level", typeof(LevelStatus));
			sprite = new GameObject("Glow", typeof(PropEffectsLookAt)).transform;
			sprite.position = new Vector3(10f, 0f, 10f);
		});
		Host.Frames(1);
		// From (10, 0, 10) the sprite faces the camera at the origin, along the normalised (-1, 0,
		// -1).
		Near(new Vector3(-1f, 0f, -1f).normalized, sprite.forward);
		// While invisible it stops turning, so moving the camera changes nothing. After
		// OnBecameVisible it faces up toward the camera at (10, 10, 10).
		sprite.SendMessage("OnBecameInvisible");
		cam.position = new Vector3(10f, 10f, 10f);
		Host.Frames(1);
		Near(new Vector3(-1f, 0f, -1f).normalized, sprite.forward);
		sprite.SendMessage("OnBecameVisible");
		Host.Frames(1);
		Near(Vector3.up, sprite.forward);
	}

	[Fact]
	public void Deactivate_object_by_camera_distance()
	{
		Transform cam = null;
		GameObject lamp = null, sign = null;
		DeactivateOnDistance empty = null;
		Load(() =>
		{
			cam = new GameObject("Main Camera", typeof(Camera)).transform;
			cam.tag = "MainCamera";
			new GameObject("Level", typeof(LevelStatus));
			lamp = new GameObject("Street Lamp");
			lamp.transform.position = new Vector3(0f, 0f, 50f);
			new GameObject("Lamp Culler", typeof(DeactivateOnDistance)).GetComponent<DeactivateOnDistance>().objectToDeactivate = lamp;
			sign = new GameObject("Sign");
			sign.transform.position = new Vector3(0f, 0f, 150f);
			DeactivateOnDistance signCuller = new GameObject("Sign Culler", typeof(DeactivateOnDistance)).GetComponent<DeactivateOnDistance>();
			signCuller.objectToDeactivate = sign;
			signCuller.checkOnEnable = true;
			empty = new GameObject("Empty Culler", typeof(DeactivateOnDistance)).GetComponent<DeactivateOnDistance>();
			empty.checkOnEnable = true;
		});
		// Right after loading, the lamp 50 away is already off; within 50 frames it is back on.
		Assert.False(lamp.activeSelf);
		Host.Frames(1);
		// The sign 150 away is off after the first frame, and the culler with no object has
		// disabled itself.
		Assert.False(sign.activeSelf);
		Assert.False(empty.enabled);
		Host.Frames(50);
		Assert.True(lamp.activeSelf);
		LevelStatus.currCamera = null;
		Host.Frames(50);
		LevelStatus.currCamera = cam;
		// From z 200 the lamp is 150 away and goes off, while the sign, now 50 away, comes on. The
		// cut-off lies between 50 and 150.
		cam.position = new Vector3(0f, 0f, 200f);
		Host.Frames(50);
		Assert.False(lamp.activeSelf);
		Assert.True(sign.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void Renderer_collider_LOD_by_distance()
	{
		Transform cam = null;
		GameObject house = null, crate = null, shed = null;
		Load(() =>
		{
			cam = new GameObject("Main Camera", typeof(Camera)).transform;
			cam.tag = "MainCamera";
			new GameObject("Level", typeof(LevelStatus));
			house = new GameObject("House", typeof(MeshRenderer), typeof(BoxCollider), typeof(LevelOfDetail));
			house.transform.position = new Vector3(0f, 0f, 50f);
			crate = new GameObject("Crate", typeof(MeshRenderer), typeof(BoxCollider), typeof(Rigidbody), typeof(LevelOfDetail));
			crate.transform.position = new Vector3(0f, 0f, 150f);
			crate.GetComponent<LevelOfDetail>().checkOnEnable = true;
			(shed = new GameObject("Shed", typeof(MeshRenderer))).SetActive(false);
			shed.AddComponent<LevelOfDetail>().thisTransform = shed.transform;
			shed.SetActive(true);
		});
		// At load the house 50 away has its renderer and collider off. The crate 150 away, the one
		// with a Rigidbody, loses its renderer but keeps its collider.
		Assert.False(house.renderer.enabled || house.collider.enabled || crate.renderer.enabled);
		Assert.True(crate.collider.enabled);
		Host.Frames(50);
		Assert.True(house.renderer.enabled && house.collider.enabled && shed.renderer.enabled);
		LevelStatus.currCamera = null;
		Host.Frames(50);
		LevelStatus.currCamera = cam;
		cam.position = new Vector3(0f, 0f, 200f);
		Host.Frames(50);
		// From z 200 the house is 150 away and off, while the crate is 50 away and on.
		Assert.False(house.renderer.enabled || house.collider.enabled);
		Assert.True(crate.renderer.enabled);
		NoExceptions();
	}

	[Fact]
	public void Randomised_tree_with_optional_LOD()
	{
		Transform cam = null;
		RandomTree tree = null, bush = null;
		Material oak = new Material { name = "oak" }, birch = new Material { name = "birch" };
		Load(() =>
		{
			cam = new GameObject("Main Camera", typeof(Camera)).transform;
			cam.tag = "MainCamera";
			new GameObject("Level", typeof(LevelStatus));
			tree = new GameObject("Tree", typeof(RandomTree)).GetComponent<RandomTree>();
			tree.transform.position = new Vector3(0f, 0f, 90f);
			GameObject trunk = new GameObject("Trunk", typeof(MeshRenderer), typeof(CapsuleCollider));
			trunk.transform.parent = tree.transform;
			trunk.transform.localScale = new Vector3(2f, 2f, 2f);
			tree.treeTransform = trunk.transform; tree.treeRenderer = trunk.renderer; tree.treeCollider = trunk.collider;
			tree.materials = new[] { oak, birch };
			tree.checkDistance = true;
			tree.activeDistance = 80f;
			bush = new GameObject("Bush", typeof(MeshRenderer), typeof(RandomTree)).GetComponent<RandomTree>();
			bush.treeTransform = bush.transform; bush.treeRenderer = bush.renderer;
		});
		// The trunk starts at scale 2 and ends within 2 to 4 after randomising, with no tilt about
		// x and one of the two materials.
		Assert.InRange(tree.treeTransform.localScale.x, 2f, 4f);
		Assert.Equal(0f, tree.treeTransform.localEulerAngles.x, 3);
		Assert.Contains(tree.treeRenderer.material, new[] { oak, birch });
		// The tree at z 90 is past activeDistance 80 from the camera at the origin, so it starts
		// hidden. At 40 away it shows, and at 110 away it hides again.
		Assert.False(tree.treeRenderer.enabled || tree.treeCollider.enabled);
		cam.position = new Vector3(0f, 0f, 50f);
		Host.Frames(50);
		Assert.True(tree.treeRenderer.enabled && tree.treeCollider.enabled);
		LevelStatus.currCamera = null;
		Host.Frames(50);
		LevelStatus.currCamera = cam;
		cam.position = new Vector3(0f, 0f, 200f);
		Host.Frames(50);
		Assert.False(tree.treeRenderer.enabled || tree.treeCollider.enabled);
		// The bush does not check distance, so it stays visible.
		Assert.True(bush.treeRenderer.enabled);
		NoExceptions();
	}

	// A level with a third-person player at the origin, the pause menu, the sky at this time (a day
	// lasts 1000 s) and a bed at (3, 0, 3) with its pillow.
	static GoSleep Bedroom(float time, out Player player)
	{
		GoSleep bed = null;
		Player p = null;
		// Static game state is set before Load so it is in place when the scene's components run.
		GameStatus.gameType = GameType.ThirdPerson;
		GameStatus.useGyro = GameStatus.isLoading = GameStatus.fade = false;
		GameStatus.currLevelIndex = 0;
		GameStatus.currQuestIndex = -1;
		Load(() =>
		{
			new GameObject("Level", typeof(LevelStatus));
			// One level holding one quest; with currQuestIndex -1, no quest is current at first.
			new GameObject("Game Status", typeof(GameStatus)).GetComponent<GameStatus>().levels = new[] { new Levels { quests = new[] { new Quests { level = "Cellar" } } } };
			new GameObject("Pause Menu", typeof(PauseMenuGUI));
			new GameObject("Slow Motion", typeof(SlowMo));
			new GameObject("Crosshair", typeof(CrosshairAnimator));
			new GameObject("Floor", typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(100f, 0f, 100f);
			GameObject body = new GameObject("Player", typeof(AudioSource), typeof(CharacterMotor), typeof(TPSAnimation), typeof(Player));
			body.tag = "Player";
			body.transform.position = new Vector3(0f, 1f, 0f);
			p = body.GetComponent<Player>();
			p.weapons = new Weapons[] { new Weapons() };
			p.currentWeapon = 0;
			p.playerGUI.infoTextGUI = new GameObject("Info", typeof(GUIText), typeof(TimedFadeText)).guiText;
			p.playerGUI.infoTextGUI.material = new Material();
			TPSCamera cam = new GameObject("Camera", typeof(Camera), typeof(TPSCamera)).GetComponent<TPSCamera>();
			cam.tag = "MainCamera";
			cam.cameraR = cam.camera;
			cam.rotateTransform = cam.transform;
			// Each child sits 0.8 above and 2 behind the player's origin.
			Transform Child(string name, Transform t) { t.name = name; t.parent = body.transform; t.localPosition = new Vector3(0f, 0.8f, -2f); return t; }
			Child("Camera", cam.transform);
			cam.fstTarget = Child("Eyes", new GameObject().transform);
			cam.thdTarget = Child("Shoulder", new GameObject().transform);
			cam.playerMesh = Child("Body", new GameObject("Body", typeof(MeshRenderer)).transform).renderer;
			// With a 1000 s day, each 0.02 s frame is 0.00002 of a day.
			Dome(time, 1000f);
			bed = new GameObject("Bed", typeof(BoxCollider), typeof(AudioSource), typeof(GoSleep)).GetComponent<GoSleep>();
			bed.transform.position = new Vector3(3f, 0f, 3f);
			bed.enemyText = new[] { "Enemies are near!" };
			bed.dialogText = new[] { "Sleep till morning?" };
			bed.playerHideSound = new AudioClip("yawn", 1f);
			bed.touchObject = new GameObject("Pillow", typeof(BoxCollider), typeof(MeshRenderer));
			bed.touchObject.transform.position = new Vector3(3f, 1f, 3f);
			bed.saveMaterial = new Material();
			bed.noSaveMaterial = new Material();
		});
		player = p;
		return bed;
	}

	[Fact]
	public void Sleep_to_skip_the_night()
	{
		Player player;
		GoSleep bed = Bedroom(0.9f, out player);
		MobileSkySystem sky = LevelStatus.skySystem;
		player.playerHealth.hitPoints = 20f;
		Host.Frames(50);
		LevelStatus.fight = true;
		Host.Trigger(player.gameObject, bed.gameObject);
		Assert.Equal("Enemies are near!", player.playerGUI.infoTextGUI.text);
		LevelStatus.fight = false;
		Host.Trigger(player.gameObject, bed.gameObject);
		Host.Press("Action");
		// After Action the player is hidden 1.5 from the pillow at (3, 1, 3), and the yawn plays.
		Host.Frames(100);
		Assert.True(player.hidePlayer);
		Assert.Equal(1.5f, Vector3.Distance(new Vector3(3f, 1f, 3f), player.transform.position), 1);
		Assert.True(bed.audio.isPlaying);
		Host.Frames(100);
		// The fade starts with a single GUITexture named Fade while the day is still 1. 80 frames
		// later it is gone, the day is 2 and the info text shows a time from 08:0.
		Assert.True(GameStatus.fade);
		Assert.Single(System.Array.FindAll(Object.FindObjectsOfType(typeof(GUITexture)), g => g.name == "Fade"));
		Assert.Equal(1, sky.day);
		Host.Frames(80);
		Assert.False(GameStatus.fade);
		Assert.Equal(2, sky.day);
		Assert.StartsWith("08:0", player.playerGUI.infoTextGUI.text);
		Assert.Null(GameObject.Find("Fade"));
		// Saving comes after the fade. resumeLevelIndex is still absent here; 100 frames later
		// resumeQuestIndex holds -1, the currQuestIndex set by Bedroom.
		Assert.False(PlayerPrefs.HasKey("resumeLevelIndex"));
		Host.Frames(100);
		Assert.False(player.hidePlayer);
		// Sleep raised hit points from 20 to 100 and showed the player again; time 0.333 to 0.34
		// is 08:00 to about 08:10.
		Assert.Equal(100f, player.playerHealth.hitPoints);
		Assert.Equal(-1, PlayerPrefs.GetInt("resumeQuestIndex", 5));
		Assert.InRange(sky.time, 0.333f, 0.34f);
		NoExceptions();
	}

	[Fact]
	public void Sleep_by_the_pillow_through_the_dialog_only_at_night_and_in_peace()
	{
		Player player;
		GoSleep bed = Bedroom(0.5f, out player);
		PauseMenuGUI menu = LevelStatus.pauseMenu;
		GameObject pillow = bed.touchObject;
		bed.useDialog = true;
		Transform cam = LevelStatus.currCamera;
		LevelStatus.currCamera = null;
		Host.Frames(60);
		LevelStatus.currCamera = cam;
		Host.Frames(60);
		Host.Trigger(player.gameObject, bed.gameObject);
		Host.Frames(2);
		// At time 0.5 the pillow stays inactive and touching the bed opens no dialog.
		Assert.False(pillow.activeSelf || menu.showDialog);
		// At 0.8 with the flashlight on, the moon light is off and the pillow shows with
		// saveMaterial.
		LevelStatus.skySystem.SetTime(0.8f);
		player.flashlight = true;
		Host.Frames(60);
		Assert.False(LevelStatus.skySystem.moonDirectLight.light.enabled);
		Assert.True(pillow.activeSelf);
		Assert.Equal(bed.saveMaterial, pillow.renderer.material);
		// An activated current quest switches the pillow to noSaveMaterial.
		LevelStatus.gameStatus.levels[0].quests[0].questState = QuestState.Activated;
		GameStatus.currQuestIndex = 0;
		Host.Frames(50);
		Assert.Equal(bed.noSaveMaterial, pillow.renderer.material);
		LevelStatus.fight = true;
		Host.Trigger(player.gameObject, bed.gameObject);
		Host.Frames(2);
		// During a fight, touching the bed opens a dialog with only the enemy text and Ok.
		Assert.Equal(new[] { "Enemies are near!", "Ok" }, Host.Controls.ConvertAll(c => c.text));
		Host.Click("Ok");
		Host.Frames(2);
		LevelStatus.fight = false;
		Host.Press("Action");
		Host.Frames(2);
		// Out of the fight, Action asks the sleep question with Ok and Cancel.
		Assert.Equal(new[] { "Sleep till morning?", "Ok", "Cancel" }, Host.Controls.ConvertAll(c => c.text));
		Host.Click("Ok");
		Host.Frames(60);
		Assert.True(player.tpsAnim.deactivate);
		// While sleeping, touching the bed again opens no dialog; 500 frames later the day is 2
		// and the player is shown again.
		Host.Trigger(player.gameObject, bed.gameObject);
		Host.Frames(2);
		Assert.False(menu.showDialog);
		Host.Frames(500);
		Assert.Equal(2, LevelStatus.skySystem.day);
		Assert.False(player.hidePlayer);
		NoExceptions();
	}
}
