/*
 * Scene-flow tests that build small scenes through Host, start a GameStatus with Game.Status
 * inside Load, then step frames and check what a player would see. They cover fades, download
 * text, score and game-over screens, additive sections, scaled GUI, an on-screen button and music
 * crossfades. Host.Frames steps game time; as Score_screen shows, 50 frames count as one second.
 * Statics on GameStatus and LevelStatus are set directly between steps, so the order of writes and
 * frame steps in each test is part of what is checked.
 */
using UnityEngine;
using Xunit;

public class FlowTests : SceneTest
{
	/// <summary>
	/// Stands in for a menu object: the GUIButton test points its target here and counts each
	/// InGameMenu call that arrives.
	/// </summary>
	public class MenuProbe : MonoBehaviour
	{
		public int calls;
		public void InGameMenu() { calls++; }
	}

	[Fact]
	public void Fade_and_load_a_level()
	{
		GameStatus gs = null;
		Host.Scene("Level01", () => new GameObject("Street"));
		Host.Scene("Section01", () => new GameObject("Bunker"));
		// Level01 gets Section01 as its additional level and a red fade colour, so both the
		// additive load and the fade texture can be checked below.
		Load(() => { gs = Game.Status(2, 0); gs.levels[0].additionalLevel = "Section01"; gs.mainMenu.fadeColor = Color.red; });
		GameStatus.LoadLevelWithProgress("Level01", null);
		Assert.True(GameStatus.isLoading);
		// After 25 frames the fade is midway: its texture is filled with the red fade colour and
		// its alpha is expected between 0.3 and 0.7.
		Host.Frames(25);
		GUITexture fade = GameObject.Find("Fade").guiTexture;
		Assert.True(GameStatus.fade);
		Assert.Equal(Color.red, ((Texture2D)fade.texture).GetPixel(0, 0));
		Assert.InRange(fade.color.a, 0.3f, 0.7f);
		// 27 more frames (52 in all) finish the main load; the additional section needs three
		// further frames before it appears beside Street.
		Host.Frames(27);
		Assert.Equal("Level01", Application.loadedLevelName);
		Assert.False(GameStatus.isLoading);
		Assert.Equal(0, GameStatus.currLevelIndex);
		Host.Frames(3);
		Assert.Equal("Section01", GameStatus.addLevel);
		Assert.NotNull(GameObject.Find("Bunker"));
		Assert.NotNull(GameObject.Find("Street"));
		Assert.True(GameStatus.fade);
		// By 55 further frames the fade has ended and its object is gone, while the first
		// GameStatus is still the one in the scene.
		Host.Frames(55);
		Assert.False(GameStatus.fade);
		Assert.Null(GameObject.Find("Fade"));
		Assert.Same(gs, Object.FindObjectOfType(typeof(GameStatus)));
		NoExceptions();
	}

	[Fact]
	public void A_level_still_streaming_shows_its_download()
	{
		GameStatus gs = null;
		// Level01 is not yet registered with Host, so the level counts as still downloading: the
		// text shows 0% and no fade starts.
		Load(() => gs = Game.Status(1, 0));
		GameStatus.LoadLevelWithProgress("Level01", null);
		Host.Frames(2);
		Assert.Contains(Host.Controls, c => c.text == "Downloaded 0%");
		Assert.Null(GameObject.Find("Fade"));
		// Once the scene is registered the load goes on, the fade appears and percents drops to
		// -1.
		Host.Scene("Level01", () => { });
		Host.Frames(2);
		Assert.NotNull(GameObject.Find("Fade"));
		Assert.Equal(-1, gs.mainMenu.percents);
		NoExceptions();
	}

	[Fact]
	public void Score_screen()
	{
		GameStatus gs = null;
		Host.Scene("Score", () => new GameObject("Score", typeof(Score)));
		Host.Scene("Level02", () => new GameObject("Level 2"));
		Load(() => gs = Game.Status(2, 0));
		// ResetGame and ResetScore clear the counters before the level stats are set, so the
		// screen shows exactly these numbers.
		gs.ResetGame();
		gs.ResetScore(null);
		GameStatus.currentLevelName = "Harbour";
		GameStatus.enemiesOnLevel = 5;
		GameStatus.enemiesKilled = 3;
		GameStatus.levelScore = 400;
		// 65 * 50 frames are 65 seconds at 50 frames per second, which the screen formats as a
		// level time of 00:01:05.
		Host.Frames(65 * 50);
		// GetScore folds the level counters into the totals, which is why the total lines match
		// the level values here.
		gs.GetScore(null);
		GameStatus.LoadLevelWithProgress(gs.scoreLevel, null);
		Host.Frames(60);
		Assert.Equal("Score", Application.loadedLevelName);
		Host.Frames(1);
		string[] shown = Host.Controls.ConvertAll(c => c.text).ToArray();
		Assert.Contains("Harbour", shown);
		Assert.Contains("Enemies Killed: 3 from 5", shown);
		Assert.Contains("Level Time: 00:01:05", shown);
		Assert.Contains("Total Enemies Killed: 3 from 5", shown);
		Assert.Contains("Total Score: 400", shown);
		// No bosses were set, so the bosses line is expected to be left out entirely.
		Assert.DoesNotContain("Bosses Killed: 0", shown);
		// A press one frame after the screen appears is ignored; only the press after 60 more
		// frames moves on, to Level02, the next level GetScore picked.
		Host.Press("space");
		Host.Frames(1);
		Assert.False(GameStatus.isLoading);
		Host.Frames(60);
		Host.Press("space");
		Host.Frames(60);
		Assert.Equal("Level02", Application.loadedLevelName);
		NoExceptions();
	}

	[Fact]
	public void Game_over_screen_and_high_score()
	{
		PlayerPrefs.SetInt("rec", 100);
		GameStatus gs = null;
		Host.Scene("MainMenu", () => { Game.Status(2, 0); new GameObject("Title"); });
		Load(() => { gs = Game.Status(2, 0); new GameObject("Game Over", typeof(GameOver)); });
		// A total of 250 beats the stored record of 100, so the screen shows both the new and the
		// previous high score.
		GameStatus.totalScore = 250;
		Host.Frames(2);
		Assert.Contains(Host.Controls, c => c.text == "Your New High Score: 250");
		Assert.Contains(Host.Controls, c => c.text == "Your Previous High Score: 100");
		Host.Frames(60);
		// Confirming after 60 frames stores 250 under "rec", resets totalScore and returns to
		// MainMenu, whose own GameStatus must not replace gs.
		Host.Press("space");
		Host.Frames(1);
		Assert.Equal(250, PlayerPrefs.GetInt("rec"));
		Assert.Equal(250, gs.previousRecord);
		Assert.Equal(0, GameStatus.totalScore);
		Host.Frames(60);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Same(gs, Object.FindObjectOfType(typeof(GameStatus)));

		Host.Scene("Test", () => { Game.Status(2, 0); new GameObject("Game Over", typeof(GameOver)); });
		Host.Load("Test");
		// With 90 below the record of 250, the plain score and high score lines are shown instead.
		GameStatus.totalScore = 90;
		Host.Frames(2);
		Assert.Contains(Host.Controls, c => c.text == "Your Score: 90");
		Assert.Contains(Host.Controls, c => c.text == "Your High Score: 250");
		NoExceptions();
	}

	[Fact]
	public void Additive_section_loader()
	{
		GameStatus gs = null;
		GameObject player = null, first = null;
		// Section02 is an additive scene whose root registers itself for destruction and carries
		// the name "North Wing".
		Host.Scene("Section02", () =>
		{
			GameObject root = new GameObject("Section02");
			AdditionalLevelStatus status = root.AddComponent<AdditionalLevelStatus>();
			status.levelToDestroy = root;
			status.levelNameToShow = "North Wing";
		});
		Load(() =>
		{
			gs = Game.Status(1, 0);
			new GameObject("Level", typeof(LevelStatus));
			first = new GameObject("Section01");
			first.AddComponent<AdditionalLevelStatus>().levelToDestroy = first;
			player = new GameObject("Player", typeof(BoxCollider));
			player.SetActive(false);
			player.AddComponent<Player>();
			new GameObject("Loader", typeof(BoxCollider), typeof(AdditionalLevel)).GetComponent<AdditionalLevel>().levelToLoad = "Section02";
		});
		// The pause menu is added after Load, and setting addLevel marks Section01 as the section
		// currently loaded.
		Game.Menu();
		GameStatus.addLevel = "Section01";
		Host.Frames(2);
		Assert.Same(first, LevelStatus.addLevelToDestroy);
		// A trigger between the player and the Loader requests Section02; three frames later the
		// old section is destroyed and the new one is in.
		Host.Trigger(player, GameObject.Find("Loader"));
		Assert.Equal("Section02", GameStatus.addLevel);
		Host.Frames(3);
		Assert.Null(GameObject.Find("Section01"));
		Assert.NotNull(GameObject.Find("Section02"));
		Host.Frames(2);
		Assert.Same(GameObject.Find("Section02"), LevelStatus.addLevelToDestroy);
		// Requesting Section02 again must replace it rather than stack a copy, leaving a single
		// AdditionalLevelStatus.
		Host.Trigger(player, GameObject.Find("Loader"));
		Host.Frames(3);
		Assert.Single(Object.FindObjectsOfType(typeof(AdditionalLevelStatus)));
		NoExceptions();
	}

	[Fact]
	public void Additive_section_registration_and_name()
	{
		GameObject root = null;
		Load(() =>
		{
			Game.Status(1, 0);
			root = new GameObject("Section02");
			AdditionalLevelStatus status = root.AddComponent<AdditionalLevelStatus>();
			status.levelToDestroy = root;
			status.levelNameToShow = "North Wing";
		});
		Game.Menu();
		// Clearing the registration first proves that the section in this scene registers itself
		// within two frames; one more frame shows its name.
		LevelStatus.addLevelToDestroy = null;
		Host.Frames(2);
		Assert.Same(root, LevelStatus.addLevelToDestroy);
		Host.Frames(1);
		Assert.Equal("North Wing", GameStatus.currentLevelName);
		NoExceptions();
	}

	[Fact]
	public void GUI_scaling()
	{
		// A 2048-pixel-wide screen gives a GUI multiplier of 2, so offset (10,-5) becomes
		// (20,-10), font size 18 becomes 36 and inset (1,2,30,40) becomes (2,4,60,80).
		Screen.width = 2048;
		GUIText text = null;
		GUITexture picture = null;
		Load(() =>
		{
			Game.Status(1, 0).mainMenu.defaultFontSize = 18;
			GameObject hud = new GameObject("HUD");
			GameObject label = new GameObject("Ammo");
			label.transform.parent = hud.transform;
			text = label.AddComponent<GUIText>();
			text.pixelOffset = new Vector2(10, -5);
			picture = hud.AddComponent<GUITexture>();
			picture.pixelInset = new Rect(1, 2, 30, 40);
			GUIScaling scaling = hud.AddComponent<GUIScaling>();
			scaling.texts = new GUIText[0];
			scaling.textures = new GUITexture[0];
		});
		Assert.Equal(new Vector2(20, -10), text.pixelOffset);
		Assert.Equal(36, text.fontSize);
		Assert.Equal(new Rect(2, 4, 60, 80), picture.pixelInset);
		NoExceptions();
	}

	[Fact]
	public void On_screen_GUI_button()
	{
		GUIButton button = null;
		MenuProbe probe = null;
		Load(() =>
		{
			Game.Status(1, 0);
			probe = new GameObject("Menu").AddComponent<MenuProbe>();
			button = new GameObject("Button").AddComponent<GUIButton>();
			button.text = "Menu";
			button.target = probe.gameObject;
		});
		Host.Frames(1);
		Assert.Contains(Host.Controls, c => c.text == "Menu");
		// Clicking the button sends InGameMenu to its target exactly once.
		Host.Click("Menu");
		Host.Frames(1);
		Assert.Equal(1, probe.calls);
		// With time stopped the button is hidden unless showWhenPaused is set.
		Time.timeScale = 0;
		Host.Frames(1);
		Assert.DoesNotContain(Host.Controls, c => c.text == "Menu");
		button.showWhenPaused = true;
		Host.Frames(1);
		Assert.Contains(Host.Controls, c => c.text == "Menu");
		NoExceptions();
	}

	[Fact]
	public void Combat_background_music()
	{
		AudioSource fight = null, back = null;
		GameStatus gs = null;
		Load(() =>
		{
			gs = Game.Status(1, 0);
			gs.gameObject.AddComponent<AudioSource>().clip = new AudioClip("Quest done", 1f);
			GameObject go = new GameObject("Music");
			BackgroundMusic music = go.AddComponent<BackgroundMusic>();
			music.fightMusic = new AudioClip[] { new AudioClip("Fight", 60f) };
			music.backMusic = new AudioClip[] { new AudioClip("Calm", 60f) };
			music.fightMusicSource = fight = go.AddComponent<AudioSource>();
			music.backMusicSource = back = new GameObject("Back").AddComponent<AudioSource>();
			// The GameStatus object carries a one-second quest-done clip, each music list holds
			// one 60-second clip, and crossfades take 0.1 s.
			music.mixTime = 0.1f;
		});
		GameStatus.musicVolume = 0.5f;
		LevelStatus.fight = false;
		LevelStatus.introIsPlaying = false;
		// 100 frames are two seconds, well past the 0.1 s mix, so calm music plays at the full
		// music volume of 0.5 and fight music is silent.
		Host.Frames(100);
		Assert.True(back.isPlaying);
		Assert.Equal(0.5f, back.volume, 2);
		Assert.False(fight.isPlaying);
		// Switching to fight swaps the two: fight music reaches 0.5 while the calm source fades to
		// 0.
		LevelStatus.fight = true;
		Host.Frames(100);
		Assert.True(fight.isPlaying);
		Assert.Equal(0.5f, fight.volume, 2);
		Assert.Equal(0f, back.volume, 2);

		// The quest-done clip interrupts fight music; 60 frames, 1.2 s, outlast the one-second
		// clip, so fight music resumes.
		gs.StartCoroutine(gs.QuestCompletedMusic());
		Host.Frames(2);
		Assert.True(gs.audio.isPlaying);
		Assert.False(fight.isPlaying);
		Host.Frames(60);
		Assert.True(fight.isPlaying);

		// A music volume of 0 stops playback rather than playing silently.
		GameStatus.musicVolume = 0;
		Host.Frames(1);
		Assert.False(fight.isPlaying);
		NoExceptions();
	}
}
