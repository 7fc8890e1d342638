// Stands in for Unity's device and render settings (UnityEngine): Screen, SystemInfo, QualitySettings,
// RenderSettings, Handheld, Terrain and the editor-only Gizmos. Plain state, with the values of a desktop
// machine; nothing is drawn.
namespace UnityEngine
{
	public enum FogMode { Linear = 1, Exponential, ExponentialSquared }
	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public struct Resolution
	{
		public int width, height;
	}

	public static class Screen
	{
		public static int width = 1024, height = 768, sleepTimeout = -2;
		public static bool fullScreen, lockCursor;
		public static float dpi;
		public static Resolution[] resolutions = new Resolution[] {
			new Resolution { width = 800, height = 600 },
			new Resolution { width = 1024, height = 768 },
			new Resolution { width = 1280, height = 720 } };
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class SystemInfo
	{
		public static int systemMemorySize = 2048, graphicsMemorySize = 512, processorCount = 2;
		public static string processorType = "x86_64", graphicsDeviceName = "Stand-in GPU", graphicsDeviceVendor = "Stand-in", graphicsDeviceVersion = "OpenGL 2.1";
		public static bool supportsGyroscope, supportsImageEffects = true, supportsRenderTextures = true, supportsShadows = true;
	}

	public static class QualitySettings
	{
		static int level = 3;
		/// <summary>
		/// A fixed list of six levels; Unity takes the names from the project's quality settings.
		/// </summary>
		public static string[] names { get { return new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int GetQualityLevel() { return level; }
		public static void IncreaseLevel() { level = Mathf.Min(level + 1, names.Length - 1); }
		public static void DecreaseLevel() { level = Mathf.Max(level - 1, 0); }
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f), fogColor = Color.gray;
		public static float fogDensity = 0.01f;
		public static FogMode fogMode = FogMode.ExponentialSquared;
	}

	public static class Handheld
	{
		public static void PlayFullScreenMovie(string path, Color background, FullScreenMovieControlMode control, FullScreenMovieScalingMode scaling)
		{
			// Only logs the path; Unity plays the movie full screen on handheld devices.
			Debug.Log("Handheld.PlayFullScreenMovie " + path);
		}
	}

	public class TerrainData : Object
	{
		public Color wavingGrassTint;
	}
	public class Terrain : Behaviour
	{
		public TerrainData terrainData = new TerrainData();
		public static Terrain activeTerrain { get { return (Terrain)Object.FindObjectOfType(typeof(Terrain)); } }
	}

	// Editor-only drawing: nothing to do outside the editor.
	public static class Gizmos
	{
		public static Color color;
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
