using UnityEngine;
using Xunit;

public class GuiTests : SceneTest
{
	[Fact]
	public void FPS_counter()
	{
		FramesPerSecond fps = null;
		Load(() => fps = new GameObject("FPS", typeof(FramesPerSecond)).GetComponent<FramesPerSecond>());
		Host.Frames(30);
		Assert.Equal("", fps.guiText.text);
		Host.Press("0");
		Host.Frames(30);
		Assert.Equal((1f / 0.02f).ToString("f2"), fps.guiText.text);
		NoExceptions();
	}
}
