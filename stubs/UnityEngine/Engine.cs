// Stands in for the Unity player's frame loop (UnityEngine): it calls the scripts' Awake, OnEnable, Start,
// FixedUpdate, Update, LateUpdate and OnGUI, runs coroutines and Invoke, destroys objects at frame end and
// loads the scenes that the host registered. Time, Application, PlayerPrefs and Debug live here too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	internal static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		internal static readonly List<string> levelNames = new List<string>();
		internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static string levelName = "";
		internal static int levelIndex = -1;
		internal static string pendingLevel;
		static bool pendingAdditive;
		static AsyncOperation pendingOperation;
		internal static int suspendAwake;
		internal const float frameStep = 0.02f;

		class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static GameObject[] SceneObjects() { return objects.FindAll(g => Object.Alive(g)).ToArray(); }

		internal static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (Object.Alive(go) && go.transform.parent == null) DestroyNow(go);
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
			levelNames.Clear(); builders.Clear();
			levelName = ""; levelIndex = -1; pendingLevel = null; pendingOperation = null; suspendAwake = 0;
		}

		// Awake and OnEnable: at once for a script added in play, after the whole tree for a scene or a clone.
		internal static void Added(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null) return;
			behaviours.Add(mb);
			if (suspendAwake == 0 && mb.gameObject.activeInHierarchy) Wake(mb);
		}
		static void Wake(MonoBehaviour mb)
		{
			mb.awoken = true;
			Serialized.Fill(mb, 0);
			Messages.Call(mb, "Awake");
			if (Object.Alive(mb) && mb.enabled && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnEnable");
		}
		internal static void WakeDeferred()
		{
			if (suspendAwake > 0) return;
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.awoken && Object.Alive(mb) && mb.gameObject.activeInHierarchy) Wake(mb);
		}
		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || !Object.Alive(mb)) continue;
				if (nowActive)
				{
					if (!mb.awoken) { if (suspendAwake == 0) Wake(mb); }
					else if (mb.enabled) Messages.Call(mb, "OnEnable");
				}
				else
				{
					StopCoroutines(mb, null);
					if (mb.awoken && mb.enabled) Messages.Call(mb, "OnDisable");
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeFlag) ActivationChanged(child.gameObject, nowActive);
		}

		internal static void QueueDestroy(Object obj, float at) { destroys.Add(new KeyValuePair<Object, float>(obj, at)); }
		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				bool active = go.activeInHierarchy;
				foreach (Component c in go.components.ToArray()) DestroyComponent(c, active);
				go.destroyed = true;
				if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
				objects.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				DestroyComponent(comp, comp.gameObject.activeInHierarchy);
				comp.gameObject.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}
		static void DestroyComponent(Component c, bool active)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				StopCoroutines(mb, null);
				CancelInvoke(mb, null);
				if (mb.awoken && active && mb.enabled) Messages.Call(mb, "OnDisable");
				if (mb.awoken) Messages.Call(mb, "OnDestroy");
				behaviours.Remove(mb);
			}
			c.destroyed = true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine co = new Coroutine { routine = routine, owner = owner, methodName = name };
			Step(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}
		static void Step(Coroutine co)
		{
			co.steppedFrame = Time.frameCount;
			try
			{
				if (!co.routine.MoveNext()) { co.done = true; return; }
			}
			catch (Exception e)
			{
				co.done = true;
				ReportException(e, co.owner, "coroutine");
				return;
			}
			co.waitFor = co.routine.Current;
			WaitForSeconds w = co.waitFor as WaitForSeconds;
			if (w != null) co.resumeAt = Time.time + w.seconds;
		}
		static bool Ready(Coroutine co)
		{
			if (co.waitFor is WaitForSeconds) return Time.time >= co.resumeAt;
			if (co.waitFor is Coroutine) return ((Coroutine)co.waitFor).done;
			if (co.waitFor is AsyncOperation) return ((AsyncOperation)co.waitFor).isDone;
			return true;
		}
		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == (object)owner && (name == null || co.methodName == name)) co.done = true;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		}

		internal static void RequestLoad(string name, bool additive, AsyncOperation op)
		{
			if (!builders.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			pendingLevel = name;
			pendingAdditive = additive;
			pendingOperation = op;
		}
		internal static void Load(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in objects.ToArray())
					if (Object.Alive(go) && go.transform.parent == null && !go.persistent && !go.isAsset) DestroyNow(go);
				levelName = name;
				levelIndex = levelNames.IndexOf(name);
				Time.sinceLoad = 0f;
			}
			suspendAwake++;
			try { builders[name](); }
			catch (Exception e) { ReportException(e, null, "scene " + name); }
			finally { suspendAwake--; }
			WakeDeferred();
			if (!additive)
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (Object.Alive(mb) && mb.gameObject.activeInHierarchy) Messages.Send(mb.gameObject, "OnLevelWasLoaded", levelIndex, true);
		}

		static bool Runs(MonoBehaviour mb) { return Object.Alive(mb) && mb.enabled && mb.gameObject.activeInHierarchy; }
		static void Pass(string method)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && Runs(mb) && Messages.Find(mb.GetType(), method, false) != null) Messages.Call(mb, method);
		}

		internal static void Frame()
		{
			Time.Advance(frameStep);
			Input.BeginFrame();
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.started && mb.awoken && Runs(mb)) { mb.started = true; Messages.Call(mb, "Start"); }
			Pass("FixedUpdate");
			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy) foreach (Component c in go.components.ToArray()) if (Object.Alive(c)) c.EngineUpdate();
			Pass("Update");
			foreach (Invocation i in invokes.ToArray())
			{
				if (!Object.Alive(i.owner)) { invokes.Remove(i); continue; }
				if (Time.time < i.at || !i.owner.gameObject.activeInHierarchy) continue;
				if (i.repeat >= 0f) i.at += i.repeat; else invokes.Remove(i);
				Messages.Call(i.owner, i.method);
			}
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (!co.done && (!Object.Alive(co.owner) || !co.owner.gameObject.activeInHierarchy)) co.done = true;
				if (co.done) { coroutines.Remove(co); continue; }
				if (co.steppedFrame != Time.frameCount && Ready(co)) Step(co);
			}
			Pass("LateUpdate");
			GUI.BeginFrame();
			Pass("OnGUI");
			GUI.EndFrame();
			foreach (KeyValuePair<Object, float> d in destroys.ToArray())
				if (Time.time >= d.Value) { destroys.Remove(d); DestroyNow(d.Key); }
			if (pendingLevel != null)
			{
				string name = pendingLevel;
				AsyncOperation op = pendingOperation;
				pendingLevel = null;
				pendingOperation = null;
				Load(name, pendingAdditive);
				if (op != null) op.isDone = true;
			}
		}

		internal static void ReportException(Exception e, MonoBehaviour mb, string where)
		{
			Host.Exceptions.Add(e);
			Debug.LogError(e.GetType().Name + " in " + (mb != null ? mb.GetType().Name + "." : "") + where + ": " + e.Message + "\n" + e.StackTrace);
		}
	}

	public sealed class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// This reports 0.9 until the load is done and nothing in between, while Unity's value
		/// rises as the load proceeds.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0.9f; } }
	}

	public static class Time
	{
		internal static float now, sinceLoad, real, delta;
		internal static int frames;
		public static float deltaTime { get { return delta; } }
		public static float time { get { return now; } }
		public static float timeSinceLevelLoad { get { return sinceLoad; } }
		/// <summary>
		/// This advances by each frame's fixed step and ignores timeScale, rather than reading the
		/// wall clock as Unity does.
		/// </summary>
		public static float realtimeSinceStartup { get { return real; } }
		public static int frameCount { get { return frames; } }
		public static float timeScale = 1f;
		/// <summary>
		/// Nothing here reads fixedDeltaTime: each frame advances by the fixed 0.02 step and calls
		/// FixedUpdate exactly once, whereas Unity runs FixedUpdate zero or more times per frame to
		/// keep pace with fixedDeltaTime.
		/// </summary>
		public static float fixedDeltaTime = 0.02f;
		internal static void Advance(float step)
		{
			frames++;
			delta = step * timeScale;
			now += delta;
			sinceLoad += delta;
			real += step;
		}
		internal static void Reset() { now = sinceLoad = real = delta = 0f; frames = 0; timeScale = 1f; fixedDeltaTime = 0.02f; }
	}

	public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, WindowsWebPlayer, OSXWebPlayer, OSXDashboardPlayer, Android, IPhonePlayer, WindowsEditor, OSXEditor }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
		public static string absoluteURL = "";
		/// <summary>
		/// Fixed to false in this stub, whereas Unity returns true when running inside the Editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static string loadedLevelName { get { return Engine.levelName; } }
		public static bool isLoadingLevel { get { return Engine.pendingLevel != null; } }
		static string Name(int index) { return index >= 0 && index < Engine.levelNames.Count ? Engine.levelNames[index] : "#" + index; }
		public static void LoadLevel(string name) { Engine.RequestLoad(name, false, null); }
		public static void LoadLevelAdditive(string name) { Engine.RequestLoad(name, true, null); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { AsyncOperation op = new AsyncOperation(); Engine.RequestLoad(name, true, op); return op; }
		public static AsyncOperation LoadLevelAsync(string name) { AsyncOperation op = new AsyncOperation(); Engine.RequestLoad(name, false, op); return op; }
		public static bool CanStreamedLevelBeLoaded(string name) { return Engine.builders.ContainsKey(name); }
		/// <summary>
		/// Only 0 or 1 here, depending on whether a builder is registered for the name; Unity
		/// reports the level's streaming download progress.
		/// </summary>
		public static float GetStreamProgressForLevel(string name) { return CanStreamedLevelBeLoaded(name) ? 1f : 0f; }
		/// <summary>
		/// Fixed to false, whereas Unity reports whether a Pro license is in use.
		/// </summary>
		public static bool HasProLicense() { return false; }
		/// <summary>
		/// This only raises the host's flag and logs; unlike Unity, which closes the player,
		/// nothing here stops the frame loop.
		/// </summary>
		public static void Quit() { Host.QuitRequested = true; Debug.Log("Application.Quit"); }
		/// <summary>
		/// This only logs the URL; Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
	}

	// Kept in the plain file that the host names (Host.PrefsFile), written at each change.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string loadedFrom;

		static Dictionary<string, object> Values()
		{
			if (loadedFrom != Host.PrefsFile)
			{
				values.Clear();
				loadedFrom = Host.PrefsFile;
				if (loadedFrom != null && File.Exists(loadedFrom))
					foreach (string line in File.ReadAllLines(loadedFrom))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
						values[key] = p[0] == "i" ? (object)int.Parse(v) : p[0] == "f" ? (object)float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : v;
					}
			}
			return values;
		}
		static void Write()
		{
			if (loadedFrom == null) return;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float ? ((float)kv.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString();
				lines.Add(type + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(v));
			}
			File.WriteAllLines(loadedFrom, lines);
		}
		static T Get<T>(string key, T defaultValue) { object v; return Values().TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }
		static void Set(string key, object value) { Values()[key] = value; Write(); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static bool HasKey(string key) { return Values().ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values().Remove(key)) Write(); }
		internal static void Forget() { values.Clear(); loadedFrom = null; }
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Log.Add(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Host.Log.Add("Warning: " + message); }
		public static void LogError(object message) { Host.Log.Add("Error: " + message); }
		/// <summary>
		/// The context object is dropped; Unity uses it to link the message to that object in the
		/// Editor.
		/// </summary>
		public static void LogError(object message, Object context) { LogError(message); }
		/// <summary>
		/// Both draw methods have empty bodies, where Unity draws the line or ray in the Scene
		/// view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
