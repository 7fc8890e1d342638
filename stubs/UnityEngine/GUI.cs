// Stands in for Unity's immediate-mode GUI (UnityEngine): GUI and GUILayout record every control drawn in
// the frame (kind, text, rect) for the host to read; a Button, Toggle, Toolbar or slider returns what
// the host queued for the control with that text (Host.Click, Host.Slide), else its input value.
using System.Collections.Generic;

namespace UnityEngine
{

	public struct GuiControl
	{
		public string kind, text;
		public Rect rect;
		public override string ToString() { return kind + " \"" + text + "\""; }
	}

	public class RectOffset { public int left, right, top; }
	public class GUIStyleState { public Color textColor = Color.black; public Texture2D background; }
	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
		public RectOffset padding = new RectOffset(), margin = new RectOffset();
		public string name = "";
		public int fontSize;
		public float fixedWidth, fixedHeight;
		public GUIStyle() { }
		// A style named by a string is looked up in the current skin, as in Unity.
		public static implicit operator GUIStyle(string name)
		{
			foreach (GUIStyle s in GUI.skin.customStyles) if (s.name == name) return s;
			return new GUIStyle { name = name };
		}
		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
			hover = new GUIStyleState { textColor = other.hover.textColor, background = other.hover.background };
			active = new GUIStyleState { textColor = other.active.textColor, background = other.active.background };
			name = other.name; padding = other.padding; margin = other.margin;
			fontSize = other.fontSize; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
		}
	}
	public class GUISkin : Object
	{
		public GUIStyle button = new GUIStyle(), window = new GUIStyle(), toggle = new GUIStyle();
		public GUIStyle[] customStyles = new GUIStyle[0];
	}
	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		internal string Text { get { return !string.IsNullOrEmpty(text) ? text : image != null ? image.name : ""; } }
	}
	public sealed class GUILayoutOption { }

	public static class GUI
	{
		internal static readonly List<GuiControl> drawn = new List<GuiControl>();
		internal static List<GuiControl> lastFrame = new List<GuiControl>();
		internal static readonly List<KeyValuePair<string, float>> queued = new List<KeyValuePair<string, float>>();
		static List<KeyValuePair<string, float>> thisFrame = new List<KeyValuePair<string, float>>();
		static string lastLabel = "";
		static GUISkin defaultSkin;

		public static GUISkin skin
		{
			get { if (defaultSkin == null) defaultSkin = new GUISkin(); return defaultSkin; }
			set { defaultSkin = value; }
		}
		public static Color color = Color.white;
		public static bool enabled = true;
		public static Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);

		internal static void BeginFrame()
		{
			drawn.Clear();
			thisFrame = new List<KeyValuePair<string, float>>(queued);
			queued.Clear();
			lastLabel = "";
			color = Color.white;
			enabled = true;
		}
		// The frame's controls, then the text of every GUIText on screen.
		internal static void EndFrame()
		{
			foreach (GUIText t in (GUIText[])Object.FindObjectsOfType(typeof(GUIText)))
				if (t.enabled && !string.IsNullOrEmpty(t.text)) drawn.Add(new GuiControl { kind = "GUIText", text = t.text });
			lastFrame = new List<GuiControl>(drawn);
		}
		internal static string Record(string kind, string text, Rect rect)
		{
			drawn.Add(new GuiControl { kind = kind, text = text ?? "", rect = rect });
			if (kind == "Label") lastLabel = text ?? "";
			return text;
		}
		// The value the host queued for this control, if any (taken once).
		internal static bool Take(string text, out float value)
		{
			value = 0f;
			if (!enabled || string.IsNullOrEmpty(text)) return false;
			for (int i = 0; i < thisFrame.Count; i++)
				if (thisFrame[i].Key == text)
				{
					value = thisFrame[i].Value;
					thisFrame.RemoveAt(i);
					return true;
				}
			return false;
		}
		internal static bool Clicked(string kind, string text, Rect rect)
		{
			float v;
			Record(kind, text, rect);
			return Take(text, out v);
		}
		internal static float Slider(float value, Rect rect)
		{
			float v;
			string label = lastLabel;
			Record("Slider", label, rect);
			foreach (KeyValuePair<string, float> q in thisFrame)
				if (label.StartsWith(q.Key) && Take(q.Key, out v)) return v;
			return value;
		}

		public static void Label(Rect r, string text) { Record("Label", text, r); }
		/// <summary>
		/// The style is ignored, as in every styled overload in this stub, while Unity draws the
		/// control with it.
		/// </summary>
		public static void Label(Rect r, string text, GUIStyle style) { Record("Label", text, r); }
		public static void DrawTexture(Rect r, Texture image) { Record("Texture", image != null ? image.name : "", r); }
		public static bool Button(Rect r, string text, GUIStyle style) { return Clicked("Button", text, r); }
		public static bool Button(Rect r, GUIContent content, GUIStyle style) { return Clicked("Button", content.Text, r); }
	}

	public static class GUILayout
	{
		static readonly Rect none = new Rect();
		/// <summary>
		/// Layout options carry no value here, so width, height and expansion never affect
		/// anything, whereas Unity sizes the control by them.
		/// </summary>
		public static GUILayoutOption Width(float w) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }

		/// <summary>
		/// Areas and horizontal or vertical groups do no layout in this stub, so GUILayout controls
		/// are recorded with an empty rect instead of the position Unity would give them.
		/// </summary>
		public static void BeginArea(Rect r) { }
		public static void BeginArea(Rect r, string text) { if (!string.IsNullOrEmpty(text)) GUI.Record("Area", text, r); }
		public static void BeginArea(Rect r, string text, GUIStyle style) { BeginArea(r, text); }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		/// <summary>
		/// This returns the scroll position unchanged; Unity returns the position after the user
		/// scrolls.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scroll, params GUILayoutOption[] options) { return scroll; }
		public static void EndScrollView() { }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Record("Label", text, none); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("Label", text, none); }
		public static void Label(Texture image, params GUILayoutOption[] options) { GUI.Record("Label", image != null ? image.name : "", none); }
		public static void Box(string text, params GUILayoutOption[] options) { GUI.Record("Box", text, none); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked("Button", text, none); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked("Button", text, none); }
		public static bool Button(Texture image, params GUILayoutOption[] options) { return GUI.Clicked("Button", image != null ? image.name : "", none); }
		public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return Button(image); }
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked("Button", content.Text, none); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Clicked(value ? "Toggle on" : "Toggle off", text, none) ? !value : value; }
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options)
		{
			int chosen = selected;
			for (int i = 0; i < texts.Length; i++) if (GUI.Clicked("Toolbar", texts[i], none)) chosen = i;
			return chosen;
		}
		/// <summary>
		/// The left and right bounds are ignored, so a queued value comes back unclamped, whereas
		/// Unity keeps the slider's value within them.
		/// </summary>
		public static float HorizontalSlider(float value, float left, float right, params GUILayoutOption[] options) { return GUI.Slider(value, none); }
	}
}
