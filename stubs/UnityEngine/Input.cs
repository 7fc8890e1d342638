// Stands in for Unity's Input (UnityEngine): per-frame buttons, keys, axes, mouse, touches and gyro that the
// host sets through Host (Press, Hold, Axis, Touch...).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, UpArrow, DownArrow, LeftArrow, RightArrow, Mouse0, Mouse1 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
		public int tapCount;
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
		static readonly HashSet<string> down = new HashSet<string>(), held = new HashSet<string>(), up = new HashSet<string>(), heldBefore = new HashSet<string>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly List<Touch> nextTouches = new List<Touch>();
		static Touch[] touchList = new Touch[0];
		public static Vector3 mousePosition;
		public static readonly Gyroscope gyro = new Gyroscope();

		// What the host pressed or held for this frame becomes this frame's state.
		internal static void BeginFrame()
		{
			down.Clear(); up.Clear();
			heldBefore.Clear(); heldBefore.UnionWith(held);
			held.Clear(); held.UnionWith(holding); held.UnionWith(pressed);
			foreach (string n in held) if (!heldBefore.Contains(n) || pressed.Contains(n)) down.Add(n);
			foreach (string n in heldBefore) if (!held.Contains(n)) up.Add(n);
			pressed.Clear();
			touchList = nextTouches.ToArray();
			nextTouches.Clear();
		}
		internal static void Reset()
		{
			pressed.Clear(); holding.Clear(); down.Clear(); held.Clear(); up.Clear(); axes.Clear(); nextTouches.Clear();
			touchList = new Touch[0];
			mousePosition = Vector3.zero;
		}

		static string Key(KeyCode k)
		{
			switch (k)
			{
				case KeyCode.Escape: return "escape";
				case KeyCode.Space: return "space";
				case KeyCode.Return: return "return";
				case KeyCode.UpArrow: return "up";
				case KeyCode.DownArrow: return "down";
				case KeyCode.LeftArrow: return "left";
				case KeyCode.RightArrow: return "right";
				case KeyCode.Mouse0: return "mouse 0";
				case KeyCode.Mouse1: return "mouse 1";
				default: return k.ToString().ToLowerInvariant();
			}
		}
		public static bool GetButton(string name) { return held.Contains(name); }
		public static bool GetButtonDown(string name) { return down.Contains(name); }
		public static bool GetButtonUp(string name) { return up.Contains(name); }
		public static bool GetKey(string name) { return held.Contains(name); }
		public static bool GetKeyDown(string name) { return down.Contains(name); }
		public static bool GetKeyUp(string name) { return up.Contains(name); }
		public static bool GetKey(KeyCode key) { return held.Contains(Key(key)); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(Key(key)); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(Key(key)); }
		public static bool GetMouseButton(int button) { return held.Contains("mouse " + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains("mouse " + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains("mouse " + button); }
		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
		public static float GetAxisRaw(string name) { return GetAxis(name); }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static Touch GetTouch(int index) { return touchList[index]; }
	}
}
