/*
 * Sets up a player, a radar with an overhead orthographic camera, route lines, target markers and
 * recruitable friends, then steps frames to check what the radar and the recruit menu show.
 * RadarTests.Build wires the radar to the player's view transform, so the minimap follows the
 * player's position and view heading. Icons and Drawn count or look for controls that Host records
 * from the frame's GUI. Host.Press, Host.Click and direct changes to positions, targets and
 * GameStatus flags drive each test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RadarTests : SceneTest
{
	// The level's player (scripts asleep, its camera turned to the view), the pause menu and a radar over
	// the player, its orthographic camera 50 m up with an icon child.
	static Radar Build(GameObject player, PathType route)
	{
		Player scripts = DamageTests.DormantPlayer();
		GameObject view = new GameObject("View");
		view.transform.parent = player.transform;
		// The same view transform becomes both the player's camera and the level's current camera,
		// so turning it turns the radar.
		scripts.camTransform = LevelStatus.currCamera = view.transform;
		GameObject menu = new GameObject("Menu");
		menu.SetActive(false);
		LevelStatus.pauseMenu = menu.AddComponent<PauseMenuGUI>();
		GameStatus.showRadar = true; GameStatus.headsetMode = GameStatus.realMode = GameStatus.fade = false;
		Radar.radarScale = 1;
		Radar radar = new GameObject("Radar").AddComponent<Radar>();
		GameObject eye = new GameObject("Radar camera", typeof(Camera));
		eye.transform.parent = radar.transform;
		eye.transform.localPosition = new Vector3(0, 50, 0);
		eye.camera.orthographic = true;
		eye.camera.orthographicSize = 20;
		// Only the width and right edge of this rect survive; the radar resizes its height and
		// keeps the top at 0.95.
		eye.camera.rect = new Rect(0.75f, 0.7f, 0.2f, 0.25f);
		new GameObject("Icon").transform.parent = eye.transform;
		radar.radarCamera = eye.transform;
		radar.routePathfinding = route;
		radar.friendsTexture = new Texture2D(8, 8) { name = "friend" };
		radar.enemiesTexture = new Texture2D(8, 8) { name = "enemy" };
		return radar;
	}

	static GameObject Unit(string tag, Vector3 at)
	{
		GameObject unit = new GameObject(tag) { tag = tag };
		unit.transform.position = at;
		return unit;
	}

	/// <summary>
	/// Counts the textured controls drawn this frame whose text equals the texture's name, given as
	/// "friend", "enemy" or "goal" in Build.
	/// </summary>
	static int Icons(string texture) { return Host.Controls.FindAll(c => c.kind == "Texture" && c.text == texture).Count; }

	[Fact]
	public void Radar_minimap_and_unit_icons()
	{
		Radar radar = null;
		GameObject player = null;
		Texture ground = new Texture2D(1, 1), roof = new Texture2D(1, 1);
		Load(() =>
		{
			player = DamageTests.Level(new Vector3(10, 0, 10));
			radar = Build(player, PathType.None);
			radar.mapMaterial = new Material();
			// Floor heights pick the map texture by the player's height: at y = 0 the -100 floor
			// (ground) applies, and at y = 10 the 5 m floor (roof).
			radar.floors = new[] { new Floors { floorHeight = -100, floorTexture = ground }, new Floors { floorHeight = 5, floorTexture = roof } };
			Unit("Friend", new Vector3(15, 0, 10));
			Unit("Enemy", new Vector3(10, 0, 0));
			// From the player at (10, 0, 10) the friend is 5 m away and the enemies 10 m and 25 m
			// away; at orthographic size 20 only the nearer enemy shows.
			Unit("Enemy", new Vector3(10, 0, 35));
		});
		player.transform.GetChild(0).rotation = Quaternion.Euler(0, 30, 0);
		Host.Frames(60);
		Camera eye = radar.radarCamera.camera;
		Assert.Equal(new Vector3(10, 0, 10), radar.transform.position);
		Assert.Equal(30, radar.radarCamera.eulerAngles.y, 1);
		// Height is width scaled by a 1024 x 768 screen: 0.2 * 1024 / 768 ≈ 0.2667. With the top
		// at 0.95 the bottom sits near 0.683.
		Assert.Equal(0.2f * 1024 / 768, eye.rect.height, 4);
		Assert.Equal(0.95f, eye.rect.yMax, 4);
		Assert.Equal(1, Icons("friend"));
		Assert.Equal(1, Icons("enemy"));
		Assert.Same(ground, radar.mapMaterial.mainTexture);
		// One press of ";" doubles the view to size 40 and the icons to scale 2, which brings the
		// enemy 25 m away into view.
		Host.Press(";");
		player.transform.position = new Vector3(10, 10, 10);
		Host.Frames(30);
		Assert.Equal(40, eye.orthographicSize);
		Assert.Equal(Vector3.one * 2, radar.radarCamera.GetChild(0).localScale);
		Assert.Equal(2, Icons("enemy"));
		Assert.Same(roof, radar.mapMaterial.mainTexture);
		// Three more presses, four in all, bring the size back to 20.
		for (int i = 0; i < 3; i++) { Host.Press(";"); Host.Frames(1); }
		Assert.Equal(20, eye.orthographicSize);
		// Turning the radar off disables its camera and stops drawing any icons.
		GameStatus.showRadar = false;
		Host.Frames(1);
		Assert.False(eye.enabled);
		Assert.Equal(0, Icons("enemy"));
		NoExceptions();
	}

	[Fact]
	public void Radar_route_line_and_objective_marker()
	{
		Radar radar = null;
		GameObject player = null, goal = null;
		LineRenderer line = null;
		Load(() =>
		{
			player = DamageTests.Level(Vector3.zero);
			radar = Build(player, PathType.Internal);
			LevelStatus.player.gameObject.AddComponent<NavMeshAgent>();
			line = new GameObject("Route", typeof(LineRenderer)).GetComponent<LineRenderer>();
			line.transform.parent = radar.transform;
			line.transform.localPosition = new Vector3(0, 40, 0);
			radar.arrow = new GameObject("Arrow", typeof(MeshRenderer)).transform;
			radar.arrow.parent = radar.transform;
			radar.targetTexture = new Texture2D(8, 8) { name = "goal" };
			// From the player at the origin the goal lies 50 m away at (30, 0, 40), so the
			// normalised direction is (0.6, 0, 0.8).
			goal = Unit("Goal", new Vector3(30, 0, 40));
		});
		Host.Frames(10);
		Assert.False(line.enabled);
		Assert.False(radar.arrow.gameObject.activeSelf);
		radar.target = goal.transform;
		Host.Frames(60);
		Assert.True(line.enabled);
		// Both route points sit at the line's local height of 40, one above the player and one
		// above the goal.
		Assert.Equal(new[] { new Vector3(0, 40, 0), new Vector3(30, 40, 40) }, line.positions);
		Assert.Equal(4, line.startWidth);
		Assert.True(radar.arrow.gameObject.activeSelf);
		// The arrow's back faces the goal. Its full opacity while the goal is far contrasts with
		// the fading once the goal is 5 m away.
		Assert.Equal(new Vector3(0.6f, 0, 0.8f), -radar.arrow.forward);
		Assert.True(radar.arrow.renderer.material.GetColor("_TintColor").a > 0.99f);
		Assert.Equal(0, Icons("goal"));
		// At (3, 0, 4) the goal is 5 m away, inside the radar view, so its icon is drawn and the
		// arrow fades out.
		goal.transform.position = new Vector3(3, 0, 4);
		Host.Frames(100);
		Assert.True(radar.arrow.renderer.material.GetColor("_TintColor").a < 0.2f);
		Assert.Equal(1, Icons("goal"));
		// Clearing the target hides the line and the arrow and leaves the NavMeshAgent with no
		// path.
		radar.target = null;
		Host.Frames(1);
		Assert.False(line.enabled);
		Assert.False(radar.arrow.gameObject.activeSelf);
		Assert.False(LevelStatus.player.GetComponent<NavMeshAgent>().hasPath);
		NoExceptions();
	}

	[Fact]
	public void Radar_route_from_the_path_finder()
	{
		Radar radar = null;
		GameObject player = null;
		LineRenderer line = null;
		Load(() =>
		{
			// Level.Build(0) gives a full player with only the bare-hand slot, which Pathnav runs
			// on.
			player = Level.Build(0).gameObject;
			player.AddComponent<Pathnav>();
			radar = Build(player, PathType.AStar);
			line = new GameObject("Route", typeof(LineRenderer)).GetComponent<LineRenderer>();
			line.transform.parent = radar.transform;
			radar.target = Unit("Goal", new Vector3(30, 0, 40)).transform;
		});
		// Ten frames are too few for a route to appear; the test waits 60 more before reading its
		// points.
		Host.Frames(10);
		Assert.False(line.enabled);
		Host.Frames(60);
		// This line has no height offset, so the points lie on the ground from the origin to the
		// goal.
		Assert.Equal(new[] { Vector3.zero, new Vector3(30, 0, 40) }, line.positions);
		radar.target = null;
		Host.Frames(1);
		Assert.False(line.enabled);
		NoExceptions();
	}

	static FriendlyAI Friend(string name, Vector3 at)
	{
		GameObject go = DamageTests.Kit<FriendlyAI>(new GameObject(name));
		go.tag = "Friend";
		go.transform.position = at;
		FriendlyAI friend = go.GetComponent<FriendlyAI>();
		friend.friendName = name;
		friend.avatar = new Texture2D(8, 8) { name = name + " face" };
		return friend;
	}

	/// <summary>
	/// True when any control recorded this frame carries that text, whether it is a button label or
	/// a texture name.
	/// </summary>
	static bool Drawn(string text) { return Host.Controls.Exists(c => c.text == text); }

	[Fact]
	public void Recruit_command_menu()
	{
		PauseMenuGUI menu = null;
		FriendlyAI bob = null, tom = null;
		GameObject player = null;
		Load(() =>
		{
			GameStatus.isLoading = GameStatus.fade = GameStatus.headsetMode = false;
			GameStatus.guiMult = 1;
			GameStatus.gameType = GameType.FirstPerson;
			LevelStatus.introIsPlaying = false;
			new GameObject("Game Status", typeof(GameStatus)).GetComponent<GameStatus>().mainMenu.backGuiStyle = "window";
			new GameObject("Level Status", typeof(LevelStatus)).GetComponent<LevelStatus>().needToCompleteQuests = true;
			player = new GameObject("Player", typeof(CharacterController), typeof(AudioSource), typeof(CharacterMotor), typeof(FPSAnimation), typeof(Player), typeof(PlayerSpeech), typeof(RecruitFriend));
			player.tag = "Player";
			GameObject cam = new GameObject("FPS Camera", typeof(Camera), typeof(FPSCamera));
			cam.tag = "MainCamera";
			cam.transform.parent = player.transform;
			new GameObject("Weapons", typeof(PlayerWeapons)).transform.parent = cam.transform;
			player.GetComponent<Player>().weapons = new Weapons[] { new Weapons(), new Weapons() };
			menu = new GameObject("Menu").AddComponent<PauseMenuGUI>();
			GameObject ground = new GameObject("Ground", typeof(BoxCollider));
			ground.transform.position = new Vector3(0, -1.5f, 0);
			ground.GetComponent<BoxCollider>().size = new Vector3(300, 1, 300);
			bob = Friend("Bob", new Vector3(3, 0, 0));
			tom = Friend("Tom", new Vector3(0, 0, 60));
		});
		Host.Frames(2);
		// Bob starts 3 m from the player and is recruited within two frames, while Tom, 60 m away,
		// is not.
		Assert.Equal(new[] { bob }, LevelStatus.recruitFriend.recruitedFriends);
		Assert.True(bob.isRecruit && LevelStatus.recruitFriend.activated);
		Assert.True(Drawn("Bob face") && !Drawn("All"));
		player.GetComponent<PlayerSpeech>().commands.navmeshMask = Physics.AllLayers;
		// A wall 10 m ahead along z stands in Bob's path for the Move to order.
		new GameObject("Wall", typeof(BoxCollider)).transform.position = new Vector3(0, 0, 10);
		Host.Click("Bob face");
		Host.Frames(2);
		Host.Click("Move to ...");
		Host.Frames(2);
		// The mouse at (512, 384) is the centre of a 1024 x 768 screen, so the click picks the
		// point straight ahead.
		Input.mousePosition = new Vector3(512, 384, 0);
		Host.Press("mouse 0");
		Host.Frames(200);
		// Bob is expected to stop short of the wall, between 7 and 9.5 m along z.
		Assert.InRange(bob.transform.position.z, 7, 9.5f);
		// At z = 57 the player is 3 m from Tom, so Tom joins and the "All" entry appears.
		player.transform.position = new Vector3(0, 0, 57);
		Host.Frames(2);
		Assert.True(Drawn("All") && Drawn("Tom face"));
		Host.Click("Tom face");
		Host.Frames(2);
		Assert.True(Drawn("To Tom") && Drawn("Cease Fire") && !Drawn("Bob face"));
		Host.Click("Dismiss");
		Host.Frames(2);
		Assert.False(tom.isRecruit);
		// A dismissed friend keeps a playerLostDistance of 6 and does not join again until the
		// player has gone away (to z = 80) and come back.
		Assert.Equal(6, tom.playerLostDistance);
		Assert.Equal(new[] { bob }, LevelStatus.recruitFriend.recruitedFriends);
		Assert.True(Drawn("Bob face") && !Drawn("Tom face"));
		Host.Frames(10);
		Assert.False(tom.isRecruit);
		player.transform.position = new Vector3(0, 0, 80);
		Host.Frames(2);
		player.transform.position = new Vector3(0, 0, 57);
		Host.Frames(2);
		Assert.True(tom.isRecruit);
		// "All" addresses every recruit at once; dismissing them empties the list and switches
		// recruiting off.
		Host.Click("All");
		Host.Frames(2);
		Assert.True(Drawn("To all recruits"));
		Host.Click("Dismiss");
		Host.Frames(2);
		Assert.Empty(LevelStatus.recruitFriend.recruitedFriends);
		Assert.False(LevelStatus.recruitFriend.activated || bob.isRecruit || Drawn("Bob face"));
		NoExceptions();
	}
}
