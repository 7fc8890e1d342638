/*
 * Drives the HUD and GUI behaviours through the scene host and checks their output frame by frame.
 * Each test builds its objects inside Load, advances time with Host.Frames and asserts on the
 * GUIText or GUITexture state. The expected numbers rest on each host frame advancing time by 0.02
 * s, as the FPS expectation shows. The cases cover the frame counter, aspect-based texture choice,
 * full-screen scaling, the HUD bar fade and timed info messages.
 */
using UnityEngine;
using Xunit;

public class GuiTests : SceneTest
{
	/// <summary>
	/// Names the texture so assertions can tell which image a component picked by its name alone.
	/// </summary>
	static Texture2D Tex(string name, int width, int height) { Texture2D t = new Texture2D(width, height); t.name = name; return t; }

	[Fact]
	public void FPS_counter()
	{
		FramesPerSecond fps = null;
		Load(() => fps = new GameObject("FPS", typeof(FramesPerSecond)).GetComponent<FramesPerSecond>());
		Host.Frames(30);
		// The counter draws nothing until it is switched on, so its text stays empty after 30
		// frames.
		Assert.Equal("", fps.guiText.text);
		Host.Press("0");
		Host.Frames(30);
		// The "0" key turns the counter on; with 0.02 s per frame the expected reading is 1/0.02 =
		// 50, formatted as "50.00".
		Assert.Equal((1f / 0.02f).ToString("f2"), fps.guiText.text);
		NoExceptions();
	}

	[Fact]
	public void Aspect_based_texture_choice()
	{
		// 1280/720 ≈ 1.78 lies between the 1.7 and 2.3 entries, and the test expects the 16x9
		// image for it.
		Screen.width = 1280; Screen.height = 720;
		GUITexture splash = null;
		Load(() =>
		{
			GameObject go = new GameObject("Splash", typeof(GUITexture), typeof(GUITextureSelector));
			go.GetComponent<GUITextureSelector>().imageSelect = new ImageSelect[] {
				new ImageSelect { aspectRatio = 1.25f, image = Tex("5x4", 5, 4) },
				new ImageSelect { aspectRatio = 1.7f, image = Tex("16x9", 16, 9) },
				new ImageSelect { aspectRatio = 2.3f, image = Tex("21x9", 21, 9) } };
			splash = go.guiTexture;
			// A selector without a GUITexture must not throw; NoExceptions checks this.
			new GameObject("No GUITexture", typeof(GUITextureSelector));
		});
		Assert.Equal("16x9", splash.texture.name);
		NoExceptions();
	}

	[Fact]
	public void Full_screen_GUITexture()
	{
		GUITexture bg = null;
		Load(() => { bg = new GameObject("Background", typeof(FullscreenGUITexture)).guiTexture; bg.texture = Tex("bg", 200, 100); });
		Host.Frames(1);
		// The texture is centred in viewport space and pushed back to z = -1.
		Assert.Equal(new Vector3(0.5f, 0.5f, -1f), bg.transform.position);
		// The expected inset is centred (x = -width/2, y = -height/2) and keeps the 200x100
		// texture's 2:1 ratio at the default screen size.
		Assert.Equal(new Rect(-512f, -256f, 1024f, 512f), bg.pixelInset);
		Screen.SetResolution(1280, 720, false);
		Host.Frames(1);
		// At 1280x720 the inscribed image fits the width: 1280 wide gives 640 tall, which is less
		// than 720.
		Assert.Equal(new Rect(-640f, -320f, 1280f, 640f), bg.pixelInset);
	}

	[Fact]
	public void Full_screen_cover_follows_its_camera()
	{
		GUITexture bg = null;
		Camera main = null, other = null;
		Load(() =>
		{
			main = new GameObject("Main Camera", typeof(Camera)).camera;
			main.tag = "MainCamera";
			other = new GameObject("Cutscene Camera", typeof(Camera)).camera;
			bg = new GameObject("Background", typeof(FullscreenGUITexture)).guiTexture;
			bg.texture = Tex("bg", 200, 100);
			// With inscribed off the image covers the screen, so the expected inset is 768 tall
			// and 2 × 768 = 1536 wide.
			bg.GetComponent<FullscreenGUITexture>().inscribed = false;
		});
		Host.Frames(1);
		Assert.Equal(new Rect(-768f, -384f, 1536f, 768f), bg.pixelInset);
		// Bound to a camera other than the main one, the cover is expected to disable itself.
		bg.GetComponent<FullscreenGUITexture>().onlySpecificCamera = other;
		Host.Frames(1);
		Assert.False(bg.enabled);
		bg.GetComponent<FullscreenGUITexture>().onlySpecificCamera = main;
		Host.Frames(1);
		Assert.True(bg.enabled);
	}

	[Fact]
	public void HUD_bar_fade()
	{
		FadeGUITexture bar = null;
		Load(() => bar = new GameObject("Oxygen", typeof(FadeGUITexture)).GetComponent<FadeGUITexture>());
		Host.Frames(1);
		for (int i = 0; i < 12; i++) { bar.Fade(false); Host.Frames(1); }
		// From full 0.5 alpha, 12 fade-out steps of 0.02 give 0.5 − 0.24 = 0.26.
		Assert.Equal(0.26f, bar.guiTexture.color.a, 3);
		for (int i = 0; i < 20; i++) { bar.Fade(false); Host.Frames(1); }
		// 20 more steps would pass zero, so the alpha must clamp at 0.
		Assert.Equal(0f, bar.guiTexture.color.a, 3);
		for (int i = 0; i < 30; i++) { bar.Fade(true); Host.Frames(1); }
		// 30 fade-in steps of 0.02 would reach 0.6, so the alpha must clamp at 0.5.
		Assert.Equal(0.5f, bar.guiTexture.color.a, 3);
	}

	[Fact]
	public void Info_text_messages()
	{
		TimedFadeText info = null;
		Load(() => info = new GameObject("Info", typeof(TimedFadeText)).GetComponent<TimedFadeText>());
		info.Fade("Exit Unlocked");
		// 250 frames is 5 s; the message is still drawn at full alpha.
		Host.Frames(250);
		Assert.Contains(Host.Controls, c => c.text == "Exit Unlocked");
		Assert.Equal(1f, info.guiText.material.color.a);
		Host.Frames(50);
		// One second later the alpha is expected to be about halfway down.
		Assert.Equal(0.5f, info.guiText.material.color.a, 1);
		Host.Frames(52);
		// Once the fade ends the text is cleared and the alpha reset to 1, ready for the next
		// message.
		Assert.Equal("", info.guiText.text);
		Assert.Equal(1f, info.guiText.material.color.a);
	}

	[Fact]
	public void Info_text_needs_a_material_and_restarts_on_each_message()
	{
		TimedFadeText info = null, broken = null;
		Load(() =>
		{
			info = new GameObject("Info", typeof(TimedFadeText)).GetComponent<TimedFadeText>();
			broken = new GameObject("No material", typeof(TimedFadeText)).GetComponent<TimedFadeText>();
			broken.guiText.material = null;
		});
		// With no material the component logs an error and disables itself instead of fading.
		Assert.False(broken.enabled);
		Assert.Contains("TimedFadeText script requires a material assigned to GUIText component!", Host.Log);
		info.Fade("Money + 50");
		Host.Frames(300);
		// This second message arrives 6 s after the first, past the point where the first would
		// have faded out.
		info.Fade("Key found");
		Host.Frames(200);
		Assert.Equal("Key found", info.guiText.text);
		// 4 s into the new message it is still at full alpha, which shows the timer restarted.
		Assert.Equal(1f, info.guiText.material.color.a);
	}
}
