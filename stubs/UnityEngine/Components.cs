// Stands in for Unity's built-in components and assets (UnityEngine): cameras, lights, renderers, sound,
// animation, HUD textures and texts, particles, line renderers, projectors and the navigation agent. They
// hold the state the game sets and reads; nothing is rendered or heard. A sound ends after its clip's
// length, an animation after its clip's (unless it loops), and the agent walks straight to its destination.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Most components here are plain fields for the game to set and read, while AudioSource,
	/// Animation and NavMeshAgent override EngineUpdate to advance their playback time or position
	/// by Time.deltaTime.
	/// </summary>
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum AnimationBlendMode { Blend, Additive }

	public class Texture : Object
	{
		public int width, height;
	}
	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
		public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * width - 0.5f, y = v * height - 0.5f;
			int x0 = (int)Mathf.Floor(x), y0 = (int)Mathf.Floor(y);
			float fx = x - x0, fy = y - y0;
			return Color.Lerp(Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx), Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx), fy);
		}
		/// <summary>
		/// Does nothing in this stub; in Unity, Apply uploads the pixels set since the last call to
		/// the graphics card, and until then the changes are not shown.
		/// </summary>
		public void Apply() { }
	}
	public class Shader : Object
	{
		internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
		public static void SetGlobalColor(string name, Color c) { globals[name] = c; }
		public static void SetGlobalFloat(string name, float f) { globals[name] = f; }
	}
	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Texture mainTexture;
		public Material() { }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Color GetColor(string property) { Color c; return colors.TryGetValue(property, out c) ? c : Color.white; }
		public void SetColor(string property, Color c) { colors[property] = c; }
		internal readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public void SetFloat(string property, float f) { properties[property] = f; }
		public void SetTexture(string property, Texture t) { properties[property] = t; if (property == "_MainTex") mainTexture = t; }
	}
	public class AudioClip : Object
	{
		public float length;
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}
	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, orthographicSize = 5f;
		public bool orthographic;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}
		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 s = WorldToScreenPoint(p);
			Rect r = pixelRect;
			return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z);
		}
		// The ray from the camera through a screen point (pixels from the bottom-left corner).
		public Ray ScreenPointToRay(Vector3 p)
		{
			Rect r = pixelRect;
			float sx = (p.x - r.x) / r.width * 2f - 1f, sy = (p.y - r.y) / r.height * 2f - 1f, aspect = r.width / r.height;
			if (orthographic) return new Ray(transform.TransformPoint(new Vector3(sx * orthographicSize * aspect, sy * orthographicSize, 0f)), transform.forward);
			float f = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Ray(transform.position, transform.TransformDirection(new Vector3(sx * f * aspect, sy * f, 1f)));
		}
		// Screen pixels from the bottom-left corner, z the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = transform.InverseTransformPoint(p);
			Rect r = pixelRect;
			float aspect = r.width / r.height, sx, sy;
			if (orthographic) { sx = v.x / (orthographicSize * aspect); sy = v.y / orthographicSize; }
			else
			{
				float f = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				float z = Mathf.Abs(v.z) < 1e-6f ? 1e-6f : v.z;
				sx = v.x * f / (aspect * z); sy = v.y * f / z;
			}
			return new Vector3(r.x + (sx + 1f) * 0.5f * r.width, r.y + (sy + 1f) * 0.5f * r.height, v.z);
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] materials = new Material[] { new Material() };
		public Material material
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set { if (materials.Length == 0) materials = new Material[1]; materials[0] = value; }
		}
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
	}
	public class MeshRenderer : Renderer { }
	public class LineRenderer : Renderer
	{
		internal Vector3[] positions = new Vector3[0];
		internal float startWidth, endWidth;
		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}
	public class Projector : Behaviour
	{
		public float orthographicSize = 10f;
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f, time;
		public bool loop, playOnAwake = true, ignoreListenerVolume;
		bool playing, paused;
		internal readonly List<AudioClip> oneShots = new List<AudioClip>();
		public bool isPlaying { get { return playing && !paused; } }
		public void Play() { playing = clip != null; paused = false; time = 0f; }
		public void Stop() { playing = false; paused = false; time = 0f; }
		public void Pause() { paused = true; }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
		/// <summary>
		/// volumeScale is ignored here and the clip is only recorded in oneShots; Unity plays the
		/// clip at the source's volume times volumeScale, on top of what the source is already
		/// playing.
		/// </summary>
		public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) oneShots.Add(c); }
		internal override void EngineUpdate()
		{
			if (!isPlaying || AudioListener.pause) return;
			time += Time.deltaTime * Mathf.Abs(pitch);
			if (time >= clip.length) { if (loop) time -= clip.length; else Stop(); }
		}
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time, speed = 1f, weight;
		public int layer;
		public bool enabled;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;
		internal readonly List<Transform> mixing = new List<Transform>();
		public float length { get { return clip.length; } }
		public void AddMixingTransform(Transform mix) { mixing.Add(mix); }
	}
	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		readonly List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				if (clip != null && GetState(clip.name) == null) AddClip(clip, clip.name);
				return GetState(name);
			}
		}
		AnimationState GetState(string name) { return states.Find(s => s.name == name); }
		public void AddClip(AnimationClip c, string name)
		{
			AnimationState s = GetState(name);
			if (s == null) { s = new AnimationState { name = name }; states.Add(s); }
			s.clip = c;
			s.wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode;
		}
		public bool isPlaying { get { return states.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) { Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!"); return false; }
			foreach (AnimationState o in states) if (o != s && o.layer == s.layer) { o.enabled = false; o.weight = 0f; }
			if (!s.enabled) s.time = 0f;
			s.enabled = true;
			s.weight = 1f;
			return true;
		}
		/// <summary>
		/// Plays the state at once in this stub, ignoring fadeLength; Unity fades it in over
		/// fadeLength seconds while fading out the other states of its layer.
		/// </summary>
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0f; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
		internal override void EngineUpdate()
		{
			if (!enabled) return;
			foreach (AnimationState s in states)
			{
				if (!s.enabled) continue;
				s.time += Time.deltaTime * s.speed;
				bool once = s.wrapMode == WrapMode.Once || s.wrapMode == WrapMode.Default;
				if (once && (s.speed >= 0f ? s.time >= s.length : s.time <= 0f)) { s.enabled = false; s.time = 0f; }
			}
		}
	}
	public class Animator : Behaviour
	{
		internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		internal readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		public float speed = 1f;
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		// Damped towards the value over dampTime, as Unity's animator does.
		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			float current = GetFloat(name);
			parameters[name] = dampTime > 0f ? Mathf.Lerp(current, value, deltaTime / dampTime) : value;
		}
		public void SetTrigger(string name) { parameters[name] = true; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		public void SetLayerWeight(int layer, float weight) { layerWeights[layer] = weight; }
	}

	public class GUIElement : Behaviour { }
	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
		// Screen pixels: the viewport position, the scale as a share of the screen around it, plus the inset.
		public Rect GetScreenRect()
		{
			Vector3 p = transform.position, s = transform.localScale;
			float w = s.x * Screen.width, h = s.y * Screen.height;
			return new Rect(p.x * Screen.width - w * 0.5f + pixelInset.x, p.y * Screen.height - h * 0.5f + pixelInset.y, w + pixelInset.width, h + pixelInset.height);
		}
		public bool HitTest(Vector3 screenPosition) { return enabled && GetScreenRect().Contains(screenPosition); }
	}
	public class GUIText : GUIElement
	{
		public string text = "";
		public int fontSize;
		public Material material = new Material();
		public Vector2 pixelOffset;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minSize = 0.1f, maxSize = 0.1f;
		public Vector3 worldVelocity, localVelocity, rndVelocity;
		public float angularVelocity, rndAngularVelocity;
		internal int emitted;
		/// <summary>
		/// Only counts the calls in this stub; Unity's emitter spawns particles on each call.
		/// </summary>
		public void Emit() { emitted++; }
	}

	public class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
	}
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f, stoppingDistance;
		public bool updatePosition = true, updateRotation = true;
		Vector3 target;
		bool hasTarget;
		public Vector3 destination { get { return hasTarget ? target : transform.position; } set { SetDestination(value); } }
		/// <summary>
		/// Always gives true in this stub; Unity's SetDestination gives false when the destination
		/// could not be requested.
		/// </summary>
		public bool SetDestination(Vector3 p) { target = p; hasTarget = true; return true; }
		public void ResetPath() { hasTarget = false; }
		public bool hasPath { get { return hasTarget; } }
		/// <summary>
		/// Always false in this stub, so a new path is ready at once; Unity gives true while a
		/// requested path is still being computed.
		/// </summary>
		public bool pathPending { get { return false; } }
		public float remainingDistance { get { return hasTarget ? Vector3.Distance(transform.position, target) : 0f; } }
		public Vector3 steeringTarget { get { return destination; } }
		public Vector3 velocity { get; private set; }
		public NavMeshPath path { get { return new NavMeshPath { corners = hasTarget ? new Vector3[] { transform.position, target } : new Vector3[0] }; } }
		internal override void EngineUpdate()
		{
			velocity = Vector3.zero;
			if (!enabled || !hasTarget) return;
			Vector3 to = target - transform.position;
			if (to.magnitude <= stoppingDistance) return;
			Vector3 step = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime) - transform.position;
			velocity = Time.deltaTime > 0f ? step / Time.deltaTime : Vector3.zero;
			if (updatePosition) transform.position += step;
			if (updateRotation && new Vector3(to.x, 0f, to.z).sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0f, to.z));
		}
	}
}
