// Stands in for Unity's Input (UnityEngine): per-frame buttons, keys, axes, mouse, touches and gyro that the
// host sets through Host (Press, Hold, Axis, Touch...).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	/// <summary>
	/// Only two keys exist here, and GetKeyDown(KeyCode) reads them as the names "up" and "down";
	/// Unity's KeyCode lists every key on the keyboard, mouse and joystick.
	/// </summary>
	public enum KeyCode { UpArrow, DownArrow }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public class Gyroscope
	{
		public bool enabled;
		public Quaternion attitude = Quaternion.identity;
		public Vector3 rotationRateUnbiased;
	}

	public static class Input
	{
		internal static readonly HashSet<string> pressed = new HashSet<string>(), holding = new HashSet<string>();
		static readonly HashSet<string> down = new HashSet<string>(), held = new HashSet<string>(), heldBefore = new HashSet<string>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly List<Touch> nextTouches = new List<Touch>();
		static Touch[] touchList = new Touch[0];
		// Unity's default input settings: the keys and mouse buttons behind the buttons the game reads.
		static readonly Dictionary<string, string[]> buttonKeys = new Dictionary<string, string[]>
		{
			{ "Fire1", new string[] { "mouse 0", "left ctrl" } }, { "Fire2", new string[] { "mouse 1", "left alt" } },
			{ "Fire3", new string[] { "mouse 2", "left shift" } }, { "Jump", new string[] { "space" } }
		};
		public static Vector3 mousePosition;
		public static readonly Gyroscope gyro = new Gyroscope();

		// What the host pressed or held for this frame becomes this frame's state.
		internal static void BeginFrame()
		{
			down.Clear();
			heldBefore.Clear(); heldBefore.UnionWith(held);
			held.Clear(); held.UnionWith(holding); held.UnionWith(pressed);
			foreach (string n in held) if (!heldBefore.Contains(n) || pressed.Contains(n)) down.Add(n);
			pressed.Clear();
			touchList = nextTouches.ToArray();
			nextTouches.Clear();
		}
		internal static void Reset()
		{
			pressed.Clear(); holding.Clear(); down.Clear(); held.Clear(); axes.Clear(); nextTouches.Clear();
			touchList = new Touch[0];
			mousePosition = Vector3.zero;
		}

		static string Key(KeyCode k) { return k == KeyCode.UpArrow ? "up" : "down"; }
		/// <summary>
		/// A button or key name that nothing ever pressed simply gives false here; Unity throws an
		/// ArgumentException for a button not set up in its input settings or a key name it does
		/// not know.
		/// </summary>
		static bool Button(HashSet<string> state, string name)
		{
			string[] keys;
			return state.Contains(name) || buttonKeys.TryGetValue(name, out keys) && System.Array.Exists(keys, state.Contains);
		}
		public static bool GetButton(string name) { return Button(held, name); }
		public static bool GetButtonDown(string name) { return Button(down, name); }
		public static bool GetKeyDown(string name) { return down.Contains(name); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(Key(key)); }
		public static bool GetMouseButton(int button) { return held.Contains("mouse " + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains("mouse " + button); }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		/// <summary>
		/// The value comes back exactly as the host set it, and an unknown axis gives 0; Unity
		/// smooths keyboard axes over several frames and throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static Touch GetTouch(int index) { return touchList[index]; }
	}
}
