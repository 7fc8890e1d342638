/*
 * Tests PlayerSpeech, the player's voice lines and its links to aiming and to the AI. Player
 * builds the ground, GameStatus and a player with a camera and a gun, and it stores them in the
 * LevelStatus statics that other components read. Npc builds a friendly or enemy AI with eyes.
 * Tests set clips, step frames and check which clip name the AudioSource holds, or read static
 * state on PlayerSpeech such as autoAim, enemy and targetDir.
 */
using UnityEngine;
using Xunit;

public class SpeechTests : SceneTest
{
	/// <summary>
	/// Wraps one 1 s clip named after the line. The assertions identify speech by that clip name.
	/// </summary>
	static AudioClip[] Say(string line) { return new AudioClip[] { new AudioClip(line, 1f) }; }

	// The ground, GameStatus, and the first-person player with his camera, his gun and his speech.
	static PlayerSpeech Player()
	{
		GameObject ground = new GameObject("Ground", typeof(BoxCollider));
		ground.GetComponent<BoxCollider>().size = new Vector3(400f, 1f, 400f);
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		new GameObject("Game Status", typeof(GameStatus));
		GameObject go = new GameObject("Player", typeof(CharacterController), typeof(CharacterMotor), typeof(AudioSource), typeof(FPSAnimation), typeof(Player), typeof(PlayerSpeech));
		go.tag = "Player";
		// The player sits on layer 8, and the speech layerMask below clears only bit 8, so the
		// speech's raycasts skip the player's own collider.
		go.layer = 8;
		go.GetComponent<CharacterController>().center = Vector3.up;
		GameObject cam = new GameObject("Camera", typeof(Camera), typeof(FPSCamera));
		cam.transform.parent = go.transform;
		cam.transform.localPosition = new Vector3(0f, 1.6f, 0f);
		GameObject gun = new GameObject("Gun", typeof(UniversalGun));
		gun.transform.parent = cam.transform;
		gun.GetComponent<UniversalGun>().sightTarget = cam.transform;
		gun.GetComponent<UniversalGun>().bulletsLeft = 30;
		// A single owned weapon slot, selected as weapon 0, with 30 bullets so that Fire can
		// shoot.
		go.GetComponent<Player>().weapons = new Weapons[] { new Weapons { weapon = gun.GetComponent<UniversalGun>(), hasWeapon = true } };
		go.GetComponent<Player>().currentWeapon = 0;
		// These statics are how other components find the player and the active camera. Player
		// must run before anything that reads them.
		LevelStatus.playerObject = go;
		LevelStatus.currCamera = cam.transform;
		PlayerSpeech speech = go.GetComponent<PlayerSpeech>();
		speech.layerMask = ~(1 << 8);
		return speech;
	}

	// An NPC of a side, standing on the ground: the player sees and hits its controller.
	static GameObject Npc<T>(string tag, Vector3 at) where T : MonoBehaviour
	{
		GameObject npc = new GameObject(tag, typeof(CharacterController), typeof(CharacterMotor), typeof(AudioSource), typeof(CharacterDamage), typeof(AIWeapons), typeof(AIAnimation), typeof(T), typeof(Animator));
		npc.tag = tag;
		npc.transform.position = at;
		npc.GetComponent<CharacterController>().center = Vector3.up;
		npc.GetComponent<AIAnimation>().hasWeapon = false;
		// One default AIAnims entry gives AIAnimation an animation set to use.
		npc.GetComponent<AIAnimation>().aiAnims = new AIAnims[] { new AIAnims() };
		Transform eyes = new GameObject("Eyes").transform;
		eyes.parent = npc.transform;
		eyes.localPosition = new Vector3(0f, 1.6f, 0f);
		// The eyes are set by reflection because both FriendlyAI and EnemyAI are used here. T must
		// declare a public field named lookFrom, or GetField returns null and SetValue throws.
		typeof(T).GetField("lookFrom").SetValue(npc.GetComponent<T>(), eyes);
		return npc;
	}

	[Fact]
	public void Player_voice_reactions_and_friend_chat()
	{
		PlayerSpeech speech = null;
		GameObject friend = null;
		Load(() =>
		{
			speech = Player();
			speech.friendDetectionSound = Say("hi");
			speech.conversationSound = Say("how are you");
			speech.conversationInterval = 1f;
			friend = Npc<FriendlyAI>("Friend", new Vector3(0f, 0f, 3f));
			friend.GetComponent<FriendlyAI>().conversationSound = Say("fine");
			// The friend starts inactive, so the player only sees it once it is switched on after
			// 60 frames.
			friend.SetActive(false);
		});
		Host.Frames(60);
		friend.SetActive(true);
		Host.Frames(30);
		Assert.Equal("hi", speech.audio.clip.name);
		Host.Frames(30);
		// The greeting plays within 30 frames of the friend appearing. The chat line follows 30
		// frames later, and at that point the friend has not yet answered.
		Assert.Equal("how are you", speech.audio.clip.name);
		Assert.False(friend.audio.isPlaying);
		Host.Frames(50);
		// The friend's reply comes within the next 50 frames.
		Assert.Equal("fine", friend.audio.clip.name);
		NoExceptions();
	}

	static GameObject Box(string tag, Vector3 at)
	{
		GameObject box = new GameObject(tag, typeof(BoxCollider));
		box.tag = tag;
		box.transform.position = at;
		return box;
	}

	[Fact]
	public void Auto_aim_target_selection()
	{
		PlayerSpeech speech = null;
		GameObject enemy = null, wall = null;
		Load(() =>
		{
			speech = Player();
			speech.enemyDetectionSound = Say("contact");
			enemy = Box("Enemy", new Vector3(2f, 1f, 10f));
			Box("Enemy", new Vector3(-2f, 1f, 20f));
			// A 10 × 5 × 1 wall at z 5 stands between the player and both enemies. While it
			// stands, the first check expects no auto-aim.
			wall = Box("Untagged", new Vector3(0f, 1f, 5f));
			wall.GetComponent<BoxCollider>().size = new Vector3(10f, 5f, 1f);
		});
		FPSAnimation fpsAnim = speech.GetComponent<FPSAnimation>();
		fpsAnim.aim = true;
		// Both the FPSAnimation aim flag and the static CameraAimTargets.aimed are raised so that
		// auto-aim can engage.
		CameraAimTargets.aimed = true;
		Host.Frames(5);
		Assert.False(PlayerSpeech.autoAim || fpsAnim.stopWaiting);
		wall.SetActive(false);
		Host.Frames(40);
		// Once the wall is hidden, the nearer enemy at z 10 is chosen over the one at z 20.
		Assert.Equal(enemy.transform, PlayerSpeech.enemy);
		// The expected direction is the chosen enemy's position (2, 1, 10) with its height set to
		// 0.
		Assert.Equal(new Vector3(2f, 0f, 10f), PlayerSpeech.targetDir);
		Assert.True(PlayerSpeech.autoAim && PlayerSpeech.fpsView && fpsAnim.stopWaiting);
		Assert.Equal("contact", speech.audio.clip.name);
		fpsAnim.aim = false;
		Host.Frames(1);
		// Releasing aim clears autoAim within one frame.
		Assert.False(PlayerSpeech.autoAim);
		NoExceptions();
	}

	[Fact]
	public void Reporting_player_shots_and_spotted_enemies_to_AI()
	{
		PlayerSpeech speech = null;
		GameObject friend = null, enemy = null;
		Load(() =>
		{
			speech = Player();
			speech.friendlyShootSound = Say("sorry");
			friend = Npc<FriendlyAI>("Friend", new Vector3(3f, 0f, 0f));
			enemy = Npc<EnemyAI>("Enemy", new Vector3(0f, 0f, 15f));
			friend.GetComponent<FriendlyAI>().lookFromLayerMask = enemy.GetComponent<EnemyAI>().lookFromLayerMask = 0;
		});
		UniversalGun gun = speech.GetComponentInChildren<UniversalGun>();
		Host.Frames(5);
		Assert.False(enemy.GetComponent<EnemyAI>().wasDetected || friend.GetComponent<FriendlyAI>().wasDetected);
		// One shot is enough for the enemy 15 m away to learn of the player within 3 frames. The
		// friend 3 m to the side is only reported after about 60 more frames.
		gun.SendMessage("Fire");
		Host.Frames(3);
		Assert.True(enemy.GetComponent<EnemyAI>().wasDetected);
		Assert.False(friend.GetComponent<FriendlyAI>().wasDetected);
		Host.Frames(60);
		Assert.True(friend.GetComponent<FriendlyAI>().wasDetected);

		// The friend is moved to z 5, in the line of the next shot, so that shot puts it in danger
		// and the player apologises within 10 frames.
		friend.transform.position = new Vector3(0f, 0f, 5f);
		gun.SendMessage("Fire");
		Host.Frames(1);
		Assert.True(friend.GetComponent<FriendlyAI>().danger);
		Host.Frames(10);
		Assert.Equal("sorry", speech.audio.clip.name);
		NoExceptions();
	}

	[Fact]
	public void Speech_on_request()
	{
		PlayerSpeech speech = null;
		Load(() =>
		{
			speech = Player();
			speech.getHealthSound = Say("medkit");
			speech.getItemSound = new AudioClip[] { new AudioClip("one", 1f), new AudioClip("two", 1f) };
			speech.commands.numberedSound = new AudioClip[] { new AudioClip("all", 0.5f), new AudioClip("first", 0.5f) };
			speech.commands.moveToSound = new AudioClip("move to", 1f);
			speech.commands.thereSound = new AudioClip("there", 1f);
		});
		Host.Frames(2);
		speech.SendMessage("GetHealth");
		Host.Frames(20);
		Assert.Equal("medkit", speech.audio.clip.name);
		// With itemsFound at 2, the second of the two item clips is expected.
		GameStatus.itemsFound = 2;
		speech.SendMessage("GetItem");
		Host.Frames(55);
		Assert.Equal("two", speech.audio.clip.name);
		// With arguments 1 and -1, SayCommand first says numberedSound[0], a 0.5 s clip, and then
		// the move-to clip within 30 frames.
		speech.StartCoroutine(speech.SayCommand(1, -1));
		Host.Frames(1);
		Assert.Equal("all", speech.audio.clip.name);
		Host.Frames(30);
		Assert.Equal("move to", speech.audio.clip.name);
		// SayCommandWhere is expected to end on the there clip within 20 frames.
		speech.StartCoroutine(speech.SayCommandWhere());
		Host.Frames(20);
		Assert.Equal("there", speech.audio.clip.name);
		NoExceptions();
	}
}
