// Stand-in for Unity's physics (the Unity engine is not available here): plain shapes, no motion.
// OverlapSphere and Raycast test the active, enabled colliders by distance and bounds and by layer mask;
// OnTriggerEnter (or OnCollisionEnter when neither collider is a trigger) is sent once when two colliders start to overlap,
// as in Unity only when at least one of them has a Rigidbody, and not when both belong to the same one.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class Collider : Component {
		[NonSerialized] internal bool enabledRaw = true;
		public bool isTrigger;

		public bool enabled {
			get { return enabledRaw; }
			set { enabledRaw = value; }
		}

		public Rigidbody attachedRigidbody {
			get { return GetComponentInParent<Rigidbody>(); }
		}

		public virtual Bounds bounds {
			get { return new Bounds(transform.position, transform.lossyScale); }
		}

		internal virtual float SqrDistance(Vector3 point) {
			return bounds.SqrDistance(point);
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds {
			get {
				Vector3 s = Vector3.Scale(transform.lossyScale, size) * 0.5f;
				Quaternion r = transform.rotation;
				Vector3 ext = Vector3.zero;
				foreach (Vector3 axis in new[] { new Vector3(s.x, 0, 0), new Vector3(0, s.y, 0), new Vector3(0, 0, s.z) }) {
					Vector3 a = r * axis;
					ext += new Vector3(Mathf.Abs(a.x), Mathf.Abs(a.y), Mathf.Abs(a.z));
				}
				return new Bounds(transform.TransformPoint(center), ext * 2f);
			}
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;

		internal Vector3 worldCenter {
			get { return transform.TransformPoint(center); }
		}

		internal float worldRadius {
			get {
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		public override Bounds bounds {
			get { return new Bounds(worldCenter, Vector3.one * worldRadius * 2f); }
		}

		internal override float SqrDistance(Vector3 point) {
			float d = Mathf.Max(0f, Vector3.Distance(point, worldCenter) - worldRadius);
			return d * d;
		}
	}

	public class CapsuleCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;

		public override Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				// This stub ignores the transform's rotation, so a tilted capsule still gets an
				// upright box, unlike Unity, where Collider.bounds is the world-space box around
				// the rotated shape.
				return new Bounds(transform.TransformPoint(center), new Vector3(radius * 2f * Mathf.Abs(s.x), height * Mathf.Abs(s.y), radius * 2f * Mathf.Abs(s.z)));
			}
		}
	}

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112, FreezeAll = 126 }

	/// <summary>
	/// The numeric values differ from Unity's (Force 0, Impulse 1, VelocityChange 2, Acceleration
	/// 5), so an int cast to or from ForceMode gives another mode here.
	/// </summary>
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	// Keeps what the game sets; bodies do not move by themselves here.
	public class Rigidbody : Component {
		public Vector3 velocity;
		public float mass = 1f;
		public bool isKinematic;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;

		public void AddForce(Vector3 force) {
			AddForce(force, ForceMode.Force);
		}

		public void AddForce(Vector3 force, ForceMode mode) {
			// In this stub Force acts like Impulse (force / mass) and Acceleration acts like
			// VelocityChange, with no time step, and isKinematic and constraints are ignored; in
			// Unity, Force and Acceleration are spread over the physics step, and kinematic bodies
			// take no force.
			velocity += mode == ForceMode.VelocityChange || mode == ForceMode.Acceleration ? force : force / mass;
		}
	}

	public class Collision {
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public struct RaycastHit {
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	[Serializable]
	public struct LayerMask {
		static readonly string[] names = new string[32];
		public int value;

		static LayerMask() {
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			names[8] = "Hero";
			names[9] = "Enemy";
			names[10] = "Chest";
			names[11] = "Invulnerable";
			names[15] = "Wall";
		}

		public static int NameToLayer(string layerName) {
			return Array.IndexOf(names, layerName);
		}

		public static string LayerToName(int layer) {
			return names[layer] ?? "";
		}

		public static implicit operator int(LayerMask mask) {
			return mask.value;
		}

		public static implicit operator LayerMask(int value) {
			return new LayerMask { value = value };
		}
	}

	public static class Physics {
		public const int AllLayers = -1;
		public const int DefaultRaycastLayers = -5;
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static List<Collider> Active(int layerMask) {
			var list = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if (c.enabledRaw && (layerMask & (1 << c.gameObject.layer)) != 0)
					list.Add(c);
			return list;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) {
			return OverlapSphere(position, radius, AllLayers);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
			return Active(layerMask).FindAll(c => c.SqrDistance(position) <= radius * radius).ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) {
			return Raycast(origin, direction, out RaycastHit hit, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			hitInfo = default(RaycastHit);
			Vector3 dir = direction.normalized;
			float best = maxDistance;
			bool found = false;
			foreach (Collider c in Active(layerMask)) {
				// Every collider is hit as its axis-aligned bounds, spheres included, and a ray
				// starting inside a box hits it at distance 0; Unity hits the real shape and skips
				// colliders that contain the ray's origin.
				float d = RayBox(origin, dir, c.bounds);
				if (d >= 0f && d <= best) {
					best = d;
					found = true;
					hitInfo = new RaycastHit { collider = c, distance = d, point = origin + dir * d };
				}
			}
			return found;
		}

		static float RayBox(Vector3 o, Vector3 d, Bounds b) {
			float tmin = 0f, tmax = float.MaxValue;
			Vector3 min = b.min, max = b.max;
			for (int i = 0; i < 3; i++) {
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
				if (Mathf.Abs(di) < 1e-8f) {
					if (oi < lo || oi > hi)
						return -1f;
					continue;
				}
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
				tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
				if (tmin > tmax)
					return -1f;
			}
			return tmin;
		}

		static bool Overlap(Collider a, Collider b) {
			if (a is SphereCollider sa)
				return b.SqrDistance(sa.worldCenter) <= sa.worldRadius * sa.worldRadius;
			if (b is SphereCollider sb)
				return a.SqrDistance(sb.worldCenter) <= sb.worldRadius * sb.worldRadius;
			return a.bounds.Intersects(b.bounds);
		}

		// Called once a frame: sends the enter messages for pairs that began to overlap.
		internal static void Step() {
			List<Collider> all = Active(AllLayers);
			var now = new HashSet<(Collider, Collider)>();
			var began = new List<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++) {
					Collider a = all[i], b = all[j];
					if (a.gameObject == b.gameObject || !Overlap(a, b))
						continue;
					Rigidbody ra = a.attachedRigidbody;
					// Both bodies being null also skips the pair, so at least one Rigidbody is
					// needed; unlike Unity, a kinematic body still gets OnCollisionEnter here.
					if (ra == b.attachedRigidbody)
						continue;
					now.Add((a, b));
					if (!touching.Contains((a, b)))
						began.Add((a, b));
				}
			touching = now;
			// Only enter messages are sent in this stub, unlike Unity, which also sends the Stay
			// and Exit messages for triggers and collisions.
			foreach (var (a, b) in began) {
				if (!a || !b || !a.enabledRaw || !b.enabledRaw || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy)
					continue;
				bool trigger = a.isTrigger || b.isTrigger;
				Send(a, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? (object)b : new Collision { collider = b });
				Send(b, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? (object)a : new Collision { collider = a });
			}
		}

		// As in Unity, the message goes to the collider's object and to the object of its rigidbody.
		static void Send(Collider to, string message, object other) {
			to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = to.attachedRigidbody;
			if (body != null && body.gameObject != to.gameObject)
				body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}

		internal static void ResetState() {
			touching.Clear();
		}
	}
}
