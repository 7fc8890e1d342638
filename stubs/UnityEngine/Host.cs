// Stands in for the Unity player's side (UnityEngine): the small host API that the example start and the
// tests use to register scene builders, load a scene, run frames, set the input, click GUI controls, read
// the controls drawn, and send the triggers and collisions that the physics engine would.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		public static string PrefsFile;
		public static readonly List<string> Log = new List<string>();
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static bool QuitRequested;

		// Scenes are numbered in the order they are registered, like a build's level list.
		public static void Scene(string name, Action build)
		{
			if (!Engine.builders.ContainsKey(name)) Engine.levelNames.Add(name);
			Engine.builders[name] = build;
		}
		public static void Load(string name) { Engine.Load(name, false); }
		public static void Frames(int count) { for (int i = 0; i < count; i++) Engine.Frame(); }

		// An object kept out of the scene, to be cloned with Instantiate (a prefab).
		public static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			go.isAsset = true;
			return go;
		}

		// Input for the next frame: a button, key ("escape") or mouse button ("mouse 0") pressed for one frame,
		// or held until released.
		public static void Press(string name) { Input.pressed.Add(name); }
		public static void Hold(string name, bool held) { if (held) Input.holding.Add(name); else Input.holding.Remove(name); }
		public static void Axis(string name, float value) { Input.axes[name] = value; }
		public static void Touch(Vector2 position, TouchPhase phase) { Input.nextTouches.Add(new Touch { position = position, phase = phase }); }

		// Clicks the GUI control (button, toggle, toolbar entry) with this text in the next frame, or sets the
		// slider that follows the label starting with this text.
		public static void Click(string text) { GUI.queued.Add(new KeyValuePair<string, float>(text, 0f)); }
		public static void Slide(string label, float value) { GUI.queued.Add(new KeyValuePair<string, float>(label, value)); }
		public static List<GuiControl> Controls { get { return GUI.lastFrame; } }

		// What the physics engine sends when two colliders meet: each side hears of the other's collider.
		public static void Trigger(GameObject a, GameObject b) { Trigger(a, b, "Enter"); }
		public static void Trigger(GameObject a, GameObject b, string phase)
		{
			Deliver(a, "OnTrigger" + phase, b.GetComponent<Collider>());
			Deliver(b, "OnTrigger" + phase, a.GetComponent<Collider>());
		}
		public static void Collide(GameObject a, GameObject b, Vector3 relativeVelocity) { Collide(a, b, relativeVelocity, "Enter"); }
		public static void Collide(GameObject a, GameObject b, Vector3 relativeVelocity, string phase)
		{
			Collider ca = a.GetComponent<Collider>(), cb = b.GetComponent<Collider>();
			Vector3 point = (a.transform.position + b.transform.position) * 0.5f;
			Deliver(a, "OnCollision" + phase, new Collision { collider = cb, relativeVelocity = relativeVelocity, contacts = new ContactPoint[] { new ContactPoint { point = point, normal = (a.transform.position - b.transform.position).normalized, thisCollider = ca, otherCollider = cb } } });
			Deliver(b, "OnCollision" + phase, new Collision { collider = ca, relativeVelocity = relativeVelocity, contacts = new ContactPoint[] { new ContactPoint { point = point, normal = (b.transform.position - a.transform.position).normalized, thisCollider = cb, otherCollider = ca } } });
		}
		static void Deliver(GameObject to, string message, object value)
		{
			if (value == null) return;
			Messages.Send(to, message, value, true);
			Collider own = to.GetComponent<Collider>();
			Rigidbody body = own != null ? own.attachedRigidbody : null;
			if (body != null && body.gameObject != to) Messages.Send(body.gameObject, message, value, true);
		}

		// A message the player sends to every script (OnApplicationFocus, OnApplicationPause, OnApplicationQuit).
		public static void Broadcast(string message, object value)
		{
			foreach (GameObject go in Engine.SceneObjects()) if (go.activeInHierarchy) Messages.Send(go, message, value, value != null);
		}

		// Back to a fresh player: no objects, scenes, saved prefs in memory, input or log.
		public static void Reset()
		{
			Engine.Reset();
			Time.Reset();
			Input.Reset();
			GUI.queued.Clear();
			GUI.lastFrame = new List<GuiControl>();
			PlayerPrefs.Forget();
			Physics.ignored.Clear();
			PrefsFile = null;
			Log.Clear();
			Exceptions.Clear();
			QuitRequested = false;
			Screen.width = 1024; Screen.height = 768; Screen.fullScreen = false; Screen.lockCursor = false; Screen.dpi = 0f;
			AudioListener.volume = 1f; AudioListener.pause = false;
			Application.platform = RuntimePlatform.WindowsPlayer;
			UnityEngine.Random.seed = 0;
		}
	}
}
