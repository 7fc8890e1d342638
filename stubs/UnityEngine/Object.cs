// Stands in for Unity's object model (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour,
// coroutines and Invoke, SendMessage by name, Instantiate and Destroy. The frame loop that calls the
// game's scripts is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }

	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	// Adds the named components when the script is added, as Unity does.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public class Object
	{
		internal bool destroyed;
		string objectName = "";
		public virtual string name { get { return objectName; } set { objectName = value; } }

		internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null) return !Alive(b);
			if ((object)b == null) return !Alive(a);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Unity's ToString uses the full type name, as in "Cube (UnityEngine.GameObject)"; this
		/// stub uses the short name and gives "Cube (GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (Alive(obj)) Engine.QueueDestroy(obj, Time.time + t); }
		public static void DestroyImmediate(Object obj) { if (Alive(obj)) Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
			if (go != null) go.transform.root.gameObject.persistent = true;
		}
		public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		// The array is of the asked type, so callers can cast it with `as X[]`.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) { found.Add(go); continue; }
				foreach (Component c in go.components) if (type.IsInstanceOfType(c) && Alive(c)) found.Add(c);
			}
			Array array = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
			return (Object[])array;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true, persistent, isAsset;
		/// <summary>
		/// Any string is accepted as a tag here, and CompareTag, FindWithTag and
		/// FindGameObjectsWithTag just match it; Unity reports an error for a tag that is not
		/// defined in its tag manager.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is stored here; Unity only allows layers 0 to 31 and logs an error for other
		/// values.
		/// </summary>
		public int layer;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			transform = (Transform)Attach(typeof(Transform));
			Engine.Register(this);
			foreach (Type t in types) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy
		{
			get
			{
				Transform p = transform.parent;
				return activeFlag && !destroyed && (p == null ? !isAsset : p.gameObject.activeInHierarchy);
			}
		}
		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			bool was = activeInHierarchy;
			activeFlag = value;
			if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
		}
		public bool CompareTag(string t) { return tag == t; }

		internal Component Attach(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			return c;
		}
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			Component c = Attach(type);
			if (c is Behaviour) Engine.Added((Behaviour)c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && Alive(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in components) if (c.GetType().Name == type && Alive(c)) return c;
			return null;
		}
		public Component[] GetComponents(Type type)
		{
			List<Component> l = new List<Component>();
			foreach (Component c in components) if (type.IsInstanceOfType(c) && Alive(c)) l.Add(c);
			return Typed<Component>(type, l);
		}
		public Component GetComponentInChildren(Type type)
		{
			Component[] all = GetComponentsInChildren(type, false);
			return all.Length > 0 ? all[0] : null;
		}
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> l = new List<Component>();
			Collect(type, includeInactive, l);
			return Typed<Component>(type, l);
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return (T[])GetComponentsInChildren(typeof(T), false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return (T[])GetComponentsInChildren(typeof(T), includeInactive); }
		void Collect(Type type, bool includeInactive, List<Component> l)
		{
			if (!includeInactive && !activeInHierarchy && !isAsset) return;
			if (!includeInactive && !activeFlag) return;
			foreach (Component c in components) if (type.IsInstanceOfType(c) && Alive(c)) l.Add(c);
			foreach (Transform child in transform.children) child.gameObject.Collect(type, includeInactive, l);
		}
		internal static T[] Typed<T>(Type type, List<Component> l)
		{
			Array a = Array.CreateInstance(type, l.Count);
			for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i);
			return (T[])(object)a;
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, method, value, value != null) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}
		public void SendMessageUpwards(string method, SendMessageOptions options) { SendMessageUpwards(method, null, options); }
		public void SendMessageUpwards(string method, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = transform; t != null; t = t.parent) received |= Messages.Send(t.gameObject, method, value, value != null);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
		}
		public void BroadcastMessage(string method) { BroadcastMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string method, object value) { BroadcastMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string method, SendMessageOptions options) { BroadcastMessage(method, null, options); }
		public void BroadcastMessage(string method, object value, SendMessageOptions options)
		{
			if (!Broadcast(method, value) && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + method + " has no receiver!");
		}
		bool Broadcast(string method, object value)
		{
			if (!activeInHierarchy) return false;
			bool received = Messages.Send(this, method, value, value != null);
			foreach (Transform child in transform.children.ToArray()) received |= child.gameObject.Broadcast(method, value);
			return received;
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (name.Contains("/"))
				{
					string path = name.TrimStart('/');
					int cut = path.IndexOf('/');
					if (go.transform.parent == null && go.name == path.Substring(0, cut))
					{
						Transform t = go.transform.Find(path.Substring(cut + 1));
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				}
				else if (go.name == name) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in Engine.SceneObjects()) if (go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> l = new List<GameObject>();
			foreach (GameObject go in Engine.SceneObjects()) if (go.activeInHierarchy && go.tag == tag) l.Add(go);
			return l.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) { return go.tag == t; }

		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Collider collider { get { return go.collider; } }
		public AudioSource audio { get { return go.audio; } }
		public Animation animation { get { return go.animation; } }
		public Camera camera { get { return go.camera; } }
		public Light light { get { return go.light; } }
		public Renderer renderer { get { return go.renderer; } }
		public GUITexture guiTexture { get { return go.guiTexture; } }
		public GUIText guiText { get { return go.guiText; } }
		public ParticleEmitter particleEmitter { get { return go.particleEmitter; } }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() where T : Component { return (T[])go.GetComponents(typeof(T)); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string method) { go.SendMessage(method); }
		public void SendMessage(string method, object value) { go.SendMessage(method, value); }
		public void SendMessage(string method, SendMessageOptions options) { go.SendMessage(method, options); }
		public void SendMessage(string method, object value, SendMessageOptions options) { go.SendMessage(method, value, options); }
		public void SendMessageUpwards(string method, SendMessageOptions options) { go.SendMessageUpwards(method, options); }
		public void SendMessageUpwards(string method, object value, SendMessageOptions options) { go.SendMessageUpwards(method, value, options); }
		public void BroadcastMessage(string method) { go.BroadcastMessage(method); }
		public void BroadcastMessage(string method, object value) { go.BroadcastMessage(method, value); }
		public void BroadcastMessage(string method, SendMessageOptions options) { go.BroadcastMessage(method, options); }
		public void BroadcastMessage(string method, object value, SendMessageOptions options) { go.BroadcastMessage(method, value, options); }

		// Per-frame work of the engine's own components (sound ending, animation time, agents walking).
		internal virtual void EngineUpdate() { }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (this is MonoBehaviour && go.activeInHierarchy && ((MonoBehaviour)this).awoken)
					Messages.Call((MonoBehaviour)this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal string methodName;
		internal object waitFor;
		internal float resumeAt;
		internal int steppedFrame;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			// A method name with no such method makes this return null silently; Unity logs that
			// the coroutine couldn't be started.
			IEnumerator e = Messages.Invoke(this, methodName, value, value != null) as IEnumerator;
			return e == null ? null : Engine.StartCoroutine(this, e, methodName);
		}
		public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
	}

	// Calls a script's methods by name, as Unity's messages do.
	internal static class Messages
	{
		static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

		internal static MethodInfo Find(Type type, string name, bool withArg)
		{
			string key = type.FullName + ":" + name + ":" + withArg;
			MethodInfo found;
			if (cache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					int n = m.GetParameters().Length;
					if (n == 1 && withArg) { found = m; break; }
					if (n == 0 && found == null) found = m;
					if (n == 1 && found == null && !withArg) found = m;
				}
			cache[key] = found;
			return found;
		}

		// Calls the method (a receiver returning IEnumerator starts as a coroutine); false when there is none.
		internal static bool Call(MonoBehaviour mb, string name, object value, bool withArg, out object result)
		{
			result = null;
			MethodInfo m = Find(mb.GetType(), name, withArg);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 1 && !withArg)
			{
				Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": calling function " + name + " with no parameters but the function requires 1.");
				return true;
			}
			Type want = ps.Length == 1 ? ps[0].ParameterType : null;
			if (want != null && value != null && !want.IsInstanceOfType(value))
			{
				// A number is passed on to a parameter of another number type; anything else is refused.
				if (!value.GetType().IsPrimitive || !want.IsPrimitive)
				{
					Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": the parameter is not a " + want.Name + ".");
					return true;
				}
				value = Convert.ChangeType(value, want);
			}
			try
			{
				result = m.Invoke(mb, ps.Length == 0 ? null : new object[] { value });
			}
			catch (TargetInvocationException e)
			{
				Engine.ReportException(e.InnerException, mb, name);
			}
			return true;
		}
		internal static object Invoke(MonoBehaviour mb, string name, object value, bool withArg)
		{
			object result;
			Call(mb, name, value, withArg, out result);
			return result;
		}
		internal static void Call(MonoBehaviour mb, string name)
		{
			object result;
			if (Call(mb, name, null, false, out result) && result is IEnumerator) mb.StartCoroutine((IEnumerator)result);
		}
		internal static bool Send(GameObject go, string name, object value, bool withArg)
		{
			if (!go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || !Object.Alive(mb)) continue;
				object result;
				if (Call(mb, name, value, withArg, out result))
				{
					received = true;
					if (result is IEnumerator) mb.StartCoroutine((IEnumerator)result);
				}
			}
			return received;
		}
	}

	// What Unity's serializer guarantees a script's fields when it wakes: no serialized string, array, list
	// or serializable class is left null (an empty string, an empty array, a new instance).
	internal static class Serialized
	{
		internal static bool Field(FieldInfo f) { return !f.IsStatic && !f.IsInitOnly && ((f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), false)); }
		static bool Plain(Type t) { return t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false); }

		internal static void Fill(object o, int depth)
		{
			if (depth > 7) return;
			for (Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Field(f)) continue;
					Type ft = f.FieldType;
					object v = f.GetValue(o);
					if (v == null)
					{
						if (ft == typeof(string)) v = "";
						else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
						else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
						else if (Plain(ft)) v = New(ft);
						else continue;
						f.SetValue(o, v);
					}
					IList list = v as IList;
					Type element = ft.IsArray ? ft.GetElementType() : ft.IsGenericType ? ft.GetGenericArguments()[0] : null;
					if (list != null && element != null && Plain(element))
						for (int i = 0; i < list.Count; i++)
						{
							if (list[i] == null) list[i] = New(element);
							Fill(list[i], depth + 1);
						}
					else if (Plain(ft)) Fill(v, depth + 1);
				}
		}
		// Like the serializer, a class with no parameterless constructor is made without one.
		static object New(Type t) { return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
	}

	// Instantiate: clones a GameObject tree with its components; references inside the tree point at the clones.
	internal static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			if (original is Component || original is GameObject)
			{
				GameObject source = original as GameObject ?? ((Component)original).gameObject;
				Dictionary<object, object> map = new Dictionary<object, object>();
				Engine.suspendAwake++;
				GameObject copy;
				try
				{
					copy = CloneTree(source, null, map);
					copy.name = source.name + "(Clone)";
					foreach (KeyValuePair<object, object> pair in map)
						if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
					if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation; }
				}
				finally { Engine.suspendAwake--; }
				Engine.WakeDeferred();
				return (Object)map[original];
			}
			// Any other Object is copied shallowly with MemberwiseClone, so its arrays, lists and
			// class fields are shared with the original; Unity's Instantiate copies the serialized
			// data into a separate object.
			Object clone = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
			clone.name = original.name + "(Clone)";
			return clone;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeFlag = source.activeFlag;
			map[source] = copy;
			if (parent != null) copy.transform.SetParentLocal(parent);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (!Object.Alive(c)) continue;
				Component cc = c is Transform ? copy.transform : copy.Attach(c.GetType());
				map[c] = cc;
				if (cc is Behaviour && !(cc is Transform)) Engine.Added((Behaviour)cc);
			}
			foreach (Transform child in source.transform.children) CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (t == typeof(Transform) || t == typeof(MonoBehaviour)) continue;
					bool engineType = t.Namespace == "UnityEngine";
					bool serialized = engineType || (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), false);
					if (serialized && !f.IsInitOnly) f.SetValue(to, CloneValue(f.GetValue(from), map));
				}
		}

		static object CloneValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (t.IsArray)
			{
				Array a = (Array)v, b = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(CloneValue(a.GetValue(i), map), i);
				return b;
			}
			if (v is IList && t.IsGenericType)
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object o in (IList)v) l.Add(CloneValue(o, map));
				return l;
			}
			if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t != typeof(string))
			{
				object copy = Activator.CreateInstance(t, true);
				CopyFields(v, copy, map);
				return copy;
			}
			return v;
		}
	}
}

namespace UnityEngine.Internal
{
	// The namespace that AIAnimation.cs opens; Unity keeps its documentation attributes here.
	[AttributeUsage(AttributeTargets.All)] public sealed class ExcludeFromDocsAttribute : Attribute { }
}
