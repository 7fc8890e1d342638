// Stands in for Unity's physics (UnityEngine): colliders with world bounds, rigidbodies that hold their
// state, raycasts, linecasts and sphere overlaps against the bounds of enabled colliders (with layer masks),
// and a character controller whose Move moves it and stands it on the colliders below. Triggers and
// collisions are not simulated: the host sends them (Host.Trigger, Host.Collide).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Stub physics for UnityEngine types, where queries read whichever scene colliders are live at
	/// the moment they are asked.
	/// </summary>
	[System.Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { LayerMask m; m.value = v; return m; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public Vector3 size { get { return extents * 2f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		internal Vector3 Closest(Vector3 p) { Vector3 a = min, b = max; return new Vector3(Mathf.Clamp(p.x, a.x, b.x), Mathf.Clamp(p.y, a.y, b.y), Mathf.Clamp(p.z, a.z, b.z)); }
		// Slab test: the entry distance along a normalised ray, with the normal of the face entered.
		internal bool Enter(Ray ray, out float distance, out Vector3 normal)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			normal = Vector3.zero;
			Vector3 a = min, b = max;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i];
				if (Mathf.Abs(d) < 1e-8f) { if (o < a[i] || o > b[i]) { distance = 0f; return false; } continue; }
				float t1 = (a[i] - o) / d, t2 = (b[i] - o) / d;
				Vector3 n = Vector3.zero;
				n[i] = d > 0f ? -1f : 1f;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tmin) { tmin = t1; normal = n; }
				if (t2 < tmax) tmax = t2;
			}
			distance = tmin;
			return tmin <= tmax && tmin >= 0f;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}
	public class Collision
	{
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts = new ContactPoint[0];
		public Collider collider;
		public Transform transform { get { return collider.transform; } }
	}
	public class ControllerColliderHit
	{
		public CharacterController controller;
		public Collider collider;
		public Vector3 normal;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
		}
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }
		// World axis-aligned bounds of the local box.
		public Bounds bounds
		{
			get
			{
				Vector3 c = LocalCenter, h = LocalSize * 0.5f;
				Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
					lo = new Vector3(Mathf.Min(lo.x, p.x), Mathf.Min(lo.y, p.y), Mathf.Min(lo.z, p.z));
					hi = new Vector3(Mathf.Max(hi.x, p.x), Mathf.Max(hi.y, p.y), Mathf.Max(hi.z, p.z));
				}
				return new Bounds((lo + hi) * 0.5f, hi - lo);
			}
		}
	}
	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return Vector3.one * radius * 2f; } }
	}
	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f); } }
	}

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f, stepOffset = 0.3f;
		public bool detectCollisions = true;
		bool grounded;
		public bool isGrounded { get { return grounded; } }
		public Vector3 velocity { get; private set; }
		public CollisionFlags collisionFlags { get; private set; }
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f); } }

		// Moves by the motion; when falling onto a solid collider's top it stands on it, when rising into one it stops under it.
		public CollisionFlags Move(Vector3 motion)
		{
			// Unlike Unity's Move, this one never stops at walls or reports Sides, and it sends no
			// OnControllerColliderHit; only the tops and undersides of colliders change the final
			// position.
			Vector3 start = transform.position;
			transform.position = start + motion;
			grounded = false;
			collisionFlags = CollisionFlags.None;
			if (motion.y <= 0f)
			{
				Bounds me = bounds;
				float foot = me.min.y;
				foreach (Collider c in Physics.All())
				{
					if (c == this || c.isTrigger || c.transform.IsChildOf(transform)) continue;
					Bounds b = c.bounds;
					if (me.center.x < b.min.x || me.center.x > b.max.x || me.center.z < b.min.z || me.center.z > b.max.z) continue;
					if (foot <= b.max.y + 0.01f && foot >= b.max.y - (-motion.y + stepOffset + 0.01f))
					{
						transform.position += new Vector3(0f, b.max.y - foot, 0f);
						foot = b.max.y;
						grounded = true;
						collisionFlags = CollisionFlags.Below;
					}
				}
			}
			else
			{
				// Rising into a solid collider's underside stops at it.
				Bounds me = bounds;
				float head = me.max.y;
				foreach (Collider c in Physics.All())
				{
					if (c == this || c.isTrigger || c.transform.IsChildOf(transform)) continue;
					Bounds b = c.bounds;
					if (me.center.x < b.min.x || me.center.x > b.max.x || me.center.z < b.min.z || me.center.z > b.max.z) continue;
					if (head >= b.min.y - 0.01f && head - motion.y <= b.min.y + 0.01f)
					{
						transform.position -= new Vector3(0f, head - b.min.y, 0f);
						head = b.min.y;
						collisionFlags = CollisionFlags.Above;
					}
				}
			}
			velocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
			return collisionFlags;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
		public bool useGravity = true, isKinematic, freezeRotation;
		/// <summary>
		/// This changes the velocity at once, where Unity applies forces during the next physics
		/// step. Nothing here moves the body by its velocity, gravity or drag.
		/// </summary>
		public void AddForce(Vector3 force) { velocity += force / mass * Time.fixedDeltaTime; }
		/// <summary>
		/// This divides by mass, where Unity scales torque by the inertia tensor.
		/// </summary>
		public void AddRelativeTorque(Vector3 torque) { angularVelocity += transform.TransformDirection(torque) / mass * Time.fixedDeltaTime; }
		public void AddRelativeTorque(float x, float y, float z) { AddRelativeTorque(new Vector3(x, y, z)); }
		public Vector3 GetPointVelocity(Vector3 p) { return velocity + Vector3.Cross(angularVelocity, p - transform.position); }
	}

	public struct JointSpring { public float spring, damper; }
	public struct WheelHit
	{
		public Vector3 point, normal;
		public Collider collider;
	}
	public class WheelCollider : Collider
	{
		public float motorTorque, brakeTorque, steerAngle, radius = 0.5f, suspensionDistance = 0.1f, mass = 1f;
		public JointSpring suspensionSpring;
		internal override Vector3 LocalSize { get { return new Vector3(0.01f, radius * 2f, radius * 2f); } }
		public float rpm
		{
			// Unity takes rpm from the simulated wheel; this stub derives it from the body's speed
			// along the wheel's forward axis, and motorTorque, brakeTorque and steerAngle have no
			// effect.
			get { Rigidbody r = attachedRigidbody; return r == null ? 0f : Vector3.Dot(r.velocity, transform.forward) / (2f * Mathf.PI * radius) * 60f; }
		}
		// Grounded when a solid collider lies within the radius plus the suspension below the wheel.
		public bool GetGroundHit(out WheelHit hit)
		{
			// This sets only point, normal and collider; Unity's WheelHit also carries force and
			// slip values.
			hit = new WheelHit();
			RaycastHit r;
			if (!Physics.Raycast(transform.position, -transform.up, out r, radius + suspensionDistance, Physics.DefaultRaycastLayers)) return false;
			hit.point = r.point; hit.normal = r.normal; hit.collider = r.collider;
			return true;
		}
	}

	public static class Physics
	{
		public const int AllLayers = -1, DefaultRaycastLayers = ~4;
		internal static readonly HashSet<KeyValuePair<Collider, Collider>> ignored = new HashSet<KeyValuePair<Collider, Collider>>();

		internal static List<Collider> All()
		{
			List<Collider> all = new List<Collider>();
			foreach (GameObject go in Engine.SceneObjects())
				if (go.activeInHierarchy) foreach (Component c in go.components) if (c is Collider && ((Collider)c).enabled && Object.Alive(c)) all.Add((Collider)c);
			return all;
		}
		static bool InMask(Collider c, int mask) { return (mask & (1 << c.gameObject.layer)) != 0; }

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int mask)
		{
			hit = new RaycastHit();
			bool found = false;
			hit.distance = float.PositiveInfinity;
			ray = new Ray(ray.origin, ray.direction);
			foreach (Collider c in All())
			{
				float d;
				Vector3 n;
				if (!InMask(c, mask) || !c.bounds.Enter(ray, out d, out n) || d > distance || d >= hit.distance) continue;
				found = true;
				hit.distance = d; hit.point = ray.GetPoint(d); hit.normal = n; hit.collider = c;
			}
			if (!found) hit.distance = 0f;
			return found;
		}
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int mask) { return Raycast(new Ray(origin, direction), out hit, distance, mask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int mask) { RaycastHit hit; return Raycast(new Ray(origin, direction), out hit, distance, mask); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int mask) { return Raycast(new Ray(start, end - start), out hit, Vector3.Distance(start, end), mask); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit) { return Linecast(start, end, out hit, DefaultRaycastLayers); }
		public static bool Linecast(Vector3 start, Vector3 end, int mask) { RaycastHit hit; return Linecast(start, end, out hit, mask); }
		public static bool Linecast(Vector3 start, Vector3 end) { RaycastHit hit; return Linecast(start, end, out hit, DefaultRaycastLayers); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int mask)
		{
			return All().FindAll(c => InMask(c, mask) && (c.bounds.Closest(position) - position).sqrMagnitude <= radius * radius).ToArray();
		}
		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
		public static void IgnoreCollision(Collider a, Collider b) { IgnoreCollision(a, b, true); }
		public static void IgnoreCollision(Collider a, Collider b, bool ignore)
		{
			KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(a, b);
			// The pair is ordered, so (a, b) and (b, a) are separate entries; Unity treats the
			// pair the same either way round.
			if (ignore) ignored.Add(pair); else ignored.Remove(pair);
		}
	}
}
