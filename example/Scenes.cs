// The scenes a level designer would have built in the editor, made of the game's own components.
using UnityEngine;

static class Scenes
{
	public const string First = "Start";

	public static void Register()
	{
		Host.Scene(First, delegate
		{
			GameObject camera = new GameObject("Main Camera", typeof(Camera));
			camera.tag = "MainCamera";
			GameObject fps = new GameObject("FPS", typeof(FramesPerSecond));
			fps.GetComponent<FramesPerSecond>().show = true;
			new GameObject("Message", typeof(TimedFadeText));
			GameObject cube = new GameObject("Cube", typeof(BoxCollider), typeof(ObjectRotator));
			cube.transform.position = new Vector3(0f, 0f, 5f);
		});
	}
}
