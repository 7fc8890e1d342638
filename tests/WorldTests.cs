/*
 * Drives several world and prop scripts in a scripted scene by building their objects inside Load,
 * stepping frames and input through Host, then checking Time, Physics, Shader and GameObject
 * state. Physics.ignored and Shader.globals are read as records of the collider pairs and values
 * the scripts set, and Input.mousePosition is assigned directly. Painter builds the shared camera,
 * ground, marker and prop prefabs for the two painter tests.
 */
using UnityEngine;
using Xunit;

public class WorldTests : SceneTest
{
	[Fact]
	public void Slow_motion()
	{
		SlowMo slowMo = null;
		AudioSource music = null;
		Load(() =>
		{
			slowMo = new GameObject("Slow Motion", typeof(SlowMo)).GetComponent<SlowMo>();
			music = new GameObject("Music", typeof(AudioSource)).audio;
		});
		// After 50 frames timeScale is only between 0.5 and 0.6, so it eases toward the target
		// rather than jumping. Music pitch is expected to match timeScale.
		slowMo.timeMultiplier = 0.25f;
		Host.Frames(50);
		Assert.InRange(Time.timeScale, 0.5f, 0.6f);
		Assert.Equal(Time.timeScale, music.pitch);
		// Two presses take the multiplier from 0.25 through 0.5 to 1. Then 300 frames let
		// timeScale ease fully back to 1.
		Host.Press("[+]");
		Host.Frames(1);
		Host.Press("[+]");
		Host.Frames(300);
		Assert.Equal(1f, slowMo.timeMultiplier);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1f, music.pitch);
	}

	[Fact]
	public void Slow_motion_keys_clamp_and_wait_while_paused()
	{
		SlowMo slowMo = null;
		Load(() => slowMo = new GameObject("Slow Motion", typeof(SlowMo)).GetComponent<SlowMo>());
		// Four presses end at 0.125, so repeated presses stop at that floor.
		for (int i = 0; i < 4; i++) { Host.Press("[-]"); Host.Frames(1); }
		Assert.Equal(0.125f, slowMo.timeMultiplier);
		// With timeScale at 0, as when paused, a press must change neither timeScale nor the
		// multiplier.
		Time.timeScale = 0f;
		Host.Press("[+]");
		Host.Frames(20);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0.125f, slowMo.timeMultiplier);
	}

	[Fact]
	public void Random_NPC_outfit()
	{
		GameObject npc = null;
		RandomCharacter outfit = null;
		Load(() =>
		{
			npc = new GameObject("Citizen", typeof(RandomCharacter));
			outfit = npc.GetComponent<RandomCharacter>();
			// Creates count children named name plus an index under the NPC.
			GameObject[] Parts(string name, int count)
			{
				GameObject[] parts = new GameObject[count];
				for (int i = 0; i < count; i++) { parts[i] = new GameObject(name + i); parts[i].transform.parent = npc.transform; }
				return parts;
			}
			outfit.faces = Parts("face", 3); outfit.hairs = Parts("hair", 4); outfit.tops = Parts("top", 2);
			// pants is empty, so no pants entry is expected among the shown parts.
			outfit.pants = new GameObject[0]; outfit.shoes = Parts("shoes", 1);
		});
		Host.Frames(1);
		// GetComponentsInChildren without includeInactive lists only active objects, so this
		// returns the root and the parts left shown.
		string[] Shown() { return System.Array.ConvertAll(npc.GetComponentsInChildren<Transform>(), t => t.name); }
		string[] chosen = Shown();
		// Trimming the index digits checks that exactly one part from each non-empty group stays
		// active, in creation order.
		Assert.Equal(new[] { "Citizen", "face", "hair", "top", "shoes" }, System.Array.ConvertAll(chosen, n => n.TrimEnd('0', '1', '2', '3')));
		// Every part is reactivated while the root is off, then the root is re-enabled. The
		// earlier choice is expected to come back, not a new one.
		npc.SetActive(false);
		foreach (Transform part in npc.transform) part.gameObject.SetActive(true);
		npc.SetActive(true);
		Assert.Equal(chosen, Shown());
		NoExceptions();
	}

	[Fact]
	public void Simple_timed_destroy()
	{
		GameObject shell = null;
		Load(() => shell = new GameObject("Shell", typeof(destroyThisTimed)));
		// The shell should still exist at 245 frames and be destroyed by 255. A destroyed object
		// converts to false.
		Host.Frames(245);
		Assert.True(shell);
		Host.Frames(10);
		Assert.False(shell);
	}

	[Fact]
	public void Ladder_top_blocker()
	{
		GameObject ladder = null, top = null;
		Load(() =>
		{
			ladder = new GameObject("Ladder", typeof(Ladder));
			top = new GameObject("Ladder Top");
			ladder.GetComponent<Ladder>().ladderTop = top;
		});
		// The top is expected to start hidden, and each ToggleTop flips it.
		Host.Frames(1);
		Assert.False(top.activeSelf);
		ladder.SendMessage("ToggleTop");
		Assert.True(top.activeSelf);
		ladder.SendMessage("ToggleTop");
		Assert.False(top.activeSelf);
	}

	static ControllerColliderHit Hit(GameObject player, GameObject obstacle)
	{
		// The normal points forward, so any push off the obstacle goes toward -z.
		return new ControllerColliderHit { controller = player.GetComponent<CharacterController>(), collider = obstacle.collider, normal = Vector3.forward };
	}

	[Fact]
	public void Unstick_from_barriers()
	{
		GameObject player = null, fence = null;
		Load(() =>
		{
			player = new GameObject("Player", typeof(CharacterController), typeof(BarrierTeleporter));
			fence = new GameObject("Fence", typeof(BoxCollider));
			fence.tag = "Barrier";
		});
		CharacterController controller = player.GetComponent<CharacterController>();
		// The player is expected to move 1.5 back along the normal and 1.5 up. The controller and
		// its collisions stay off for between 45 and 55 frames.
		player.SendMessage("OnControllerColliderHit", Hit(player, fence));
		Assert.Equal(new Vector3(0f, 1.5f, -1.5f), player.transform.position);
		Assert.False(controller.enabled || controller.detectCollisions);
		Host.Frames(45);
		Assert.False(controller.enabled);
		Host.Frames(10);
		Assert.True(controller.enabled && controller.detectCollisions);
	}

	[Fact]
	public void Barrier_teleport_skips_rigidbodies_and_other_tags()
	{
		GameObject player = null, crate = null, wall = null;
		Load(() =>
		{
			player = new GameObject("Player", typeof(CharacterController), typeof(BarrierTeleporter));
			crate = new GameObject("Crate", typeof(BoxCollider), typeof(Rigidbody));
			crate.tag = "Barrier";
			wall = new GameObject("Wall", typeof(BoxCollider));
		});
		// The crate is tagged Barrier but has a Rigidbody, and the wall has no tag. Neither hit
		// may move the player or disable its controller.
		player.SendMessage("OnControllerColliderHit", Hit(player, crate));
		player.SendMessage("OnControllerColliderHit", Hit(player, wall));
		Assert.Equal(Vector3.zero, player.transform.position);
		Assert.True(player.GetComponent<CharacterController>().enabled);
	}

	[Fact]
	public void Ignore_collision_by_layer()
	{
		GameObject grenade = null, debris = null, enemy = null;
		Load(() =>
		{
			grenade = new GameObject("Grenade", typeof(SphereCollider), typeof(IgnoreCollisionByLayer));
			// The mask 1 << 9 covers layer 9 only, so debris on 9 is ignored and the enemy on 8 is
			// not.
			grenade.GetComponent<IgnoreCollisionByLayer>().layersToIgnore = 1 << 9;
			debris = new GameObject("Debris", typeof(BoxCollider));
			debris.layer = 9;
			enemy = new GameObject("Enemy", typeof(BoxCollider));
			enemy.layer = 8;
		});
		// Reset is also expected to leave the grenade's rigidbody kinematic.
		grenade.SendMessage("Reset");
		Host.Trigger(debris, grenade);
		Host.Trigger(enemy, grenade);
		// The record must hold exactly one pair, the debris and the grenade.
		Assert.Equal(new[] { new System.Collections.Generic.KeyValuePair<Collider, Collider>(debris.collider, grenade.collider) }, Physics.ignored);
		Assert.True(grenade.rigidbody.isKinematic);
	}

	[Fact]
	public void Ignore_collision_by_tag()
	{
		GameObject ball = null, thing = null, wall = null;
		Load(() =>
		{
			ball = new GameObject("Ball", typeof(SphereCollider), typeof(IgnoreCollisionByTag));
			thing = new GameObject("Cup", typeof(BoxCollider));
			thing.tag = "Thing";
			wall = new GameObject("Wall", typeof(BoxCollider));
		});
		ball.SendMessage("Reset");
		Host.Trigger(thing, ball);
		Host.Trigger(wall, ball);
		// Only the Thing-tagged cup is ignored, not the untagged wall.
		Assert.Equal(new[] { new System.Collections.Generic.KeyValuePair<Collider, Collider>(thing.collider, ball.collider) }, Physics.ignored);
		Assert.True(ball.rigidbody.isKinematic);
	}

	static Raycast Painter(out GameObject marker)
	{
		Raycast painter = null;
		GameObject m = null;
		Load(() =>
		{
			new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
			GameObject ground = new GameObject("Ground", typeof(BoxCollider));
			// The box is 1 deep at z 10, so its near face is at z 9.5, where hits land.
			ground.transform.position = new Vector3(0f, 0f, 10f);
			ground.GetComponent<BoxCollider>().size = new Vector3(8f, 8f, 1f);
			m = new GameObject("Marker");
			GameObject[] props = new GameObject[3];
			// Clones keep the Respawn tag, so a tag search counts the props placed.
			for (int i = 0; i < 3; i++) { props[i] = Host.Prefab("Prop" + i); props[i].tag = "Respawn"; }
			painter = new GameObject("Painter", typeof(Raycast)).GetComponent<Raycast>();
			painter.moveThis = m; painter.createThis = props;
			painter.writeThis = new GameObject("Index", typeof(GUIText)).guiText;
		});
		marker = m;
		return painter;
	}

	[Fact]
	public void Mouse_prefab_painter()
	{
		GameObject marker;
		Raycast painter = Painter(out marker);
		// A ray from this point hits the ground's near face, at (0,0,9.5).
		Input.mousePosition = new Vector3(512f, 384f, 0f);
		// Up moves the selected prop from index 0 to 1.
		Host.Press("up");
		Host.Frames(10);
		Assert.Equal(new Vector3(0f, 0f, 9.5f), marker.transform.position);
		Assert.Equal("1", painter.writeThis.text);
		// Twenty-five frames of holding are expected to place 5 clones of Prop1, all at the hit
		// point.
		Host.Hold("mouse 0", true);
		Host.Frames(25);
		GameObject[] made = GameObject.FindGameObjectsWithTag("Respawn");
		Assert.Equal(5, made.Length);
		Assert.All(made, p => Assert.Equal("Prop1(Clone)", p.name));
		Assert.Equal(new Vector3(0f, 0f, 9.5f), made[4].transform.position);
	}

	[Fact]
	public void Prefab_painter_wraps_waits_and_needs_a_hit()
	{
		GameObject marker;
		Raycast painter = Painter(out marker);
		Host.Frames(1);
		Assert.Equal("0", painter.writeThis.text);
		// Down from index 0 wraps to the last index, 2.
		Host.Press("down");
		Host.Frames(10);
		Assert.Equal("2", painter.writeThis.text);
		Host.Press("space");
		Host.Frames(1);
		Host.Press("space");
		Host.Frames(10);
		Assert.Equal("0", painter.writeThis.text);
		// A point near the screen corner misses the 8 by 8 ground, so nothing is placed and the
		// marker stays at the origin.
		Input.mousePosition = new Vector3(10f, 700f, 0f);
		Host.Hold("mouse 0", true);
		Host.Frames(10);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Respawn"));
		Assert.Equal(Vector3.zero, marker.transform.position);
	}

	[Fact]
	public void Vegetation_wind_shader_globals()
	{
		// After 50 frames the setup script is expected to have written its vegetation globals.
		Load(() => new GameObject("Vegetation Setup", typeof(setupAtsMobileVegetationShaders)));
		Host.Frames(50);
		Assert.Equal(new Color(0.73f, 0.85f, 0.4f, 1f), Shader.globals["_VertexLitTranslucencyColor"]);
		Assert.Equal(2f, Shader.globals["_VertexLitWaveScale"]);
		Color wind = (Color)Shader.globals["_GrassWind"];
		Assert.Equal(0.85f * Mathf.Sin(1.5f), wind.r, 3);
		Assert.Equal(0.5f, wind.a);
	}
}
