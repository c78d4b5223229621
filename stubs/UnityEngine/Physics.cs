// Stand-in for the game engine's physics and camera rays, plain: box colliders are oriented boxes
// (the transform's rotation and lossy scale), spheres are spheres, capsules are boxes. Queries see
// active, enabled colliders of scene objects (not prefabs), triggers too unless the query says
// Ignore, and not a collider the ray starts inside; the default layer mask leaves out layer 2
// ("Ignore Raycast"). SphereCast is a ray against shapes grown by its radius. Each fixed step a
// Rigidbody gets gravity and its forces, moves by its velocity and, if one of its solid colliders
// sinks below the surface found by a downward ray, is put back on it and loses the velocity into
// it. Then trigger pairs (a rigidbody's collider and another's, one of them a trigger) that
// overlap are told OnTriggerEnter/Stay/Exit(Collider other) on both objects. No other contacts.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Unity's QueryTriggerInteraction also has Collide, which this stub leaves out; UseGlobal hits
	/// triggers here, and only Ignore skips them.
	/// </summary>
	public enum QueryTriggerInteraction { UseGlobal, Ignore }

	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		/// <summary>
		/// This field is internal here, so game code cannot read hit.collider, unlike Unity, where
		/// RaycastHit.collider is a public property.
		/// </summary>
		internal Collider collider;
		// the rigidbody's transform when the collider has one, as in the engine
		public Transform transform {
			get {
				if (collider == null) return null;
				Rigidbody rb = collider.attachedRigidbody;
				return rb != null ? rb.transform : collider.transform;
			}
		}
	}

	public abstract class Collider : Component {
		static int serial;
		internal readonly int id = ++serial;
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;

		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
		internal bool Live { get { return enabled && !destroyed && !go.prefab && go.activeInHierarchy; } }

		// World shape: a sphere (radius > 0) or an oriented box (half extents along rot's axes).
		internal struct Shape {
			internal Vector3 c, half;
			internal Quaternion rot, inv;
			internal float radius, bound;
			internal Collider col;
			internal Rigidbody rb;
		}
		internal abstract Vector3 LocalHalf();
		internal virtual float Radius(Vector3 s) { return 0; }
		Shape cache;
		int cacheEpoch = -1;
		Vector3 cacheCenter, cacheHalf;
		internal Shape World() {
			Vector3 h = LocalHalf();
			if (cacheEpoch == Transform.epoch && h.x == cacheHalf.x && h.y == cacheHalf.y && h.z == cacheHalf.z
				&& center.x == cacheCenter.x && center.y == cacheCenter.y && center.z == cacheCenter.z) return cache;
			Transform t = transform;
			Vector3 s = t.lossyScale;
			s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
			var sh = new Shape { c = t.TransformPoint(center), rot = t.rotation, col = this };
			sh.radius = Radius(s);
			sh.half = sh.radius > 0 ? new Vector3(sh.radius, sh.radius, sh.radius) : Vector3.Scale(h, s);
			sh.inv = Quaternion.Inverse(sh.rot);
			sh.bound = sh.radius > 0 ? sh.radius : sh.half.magnitude;
			cache = sh; cacheEpoch = Transform.epoch; cacheHalf = h; cacheCenter = center;
			return sh;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalHalf() { return size * 0.5f; }
	}

	public class SphereCollider : Collider {
		public float radius = 0.5f;
		internal override Vector3 LocalHalf() { return new Vector3(radius, radius, radius); }
		internal override float Radius(Vector3 s) { return radius * Math.Max(s.x, Math.Max(s.y, s.z)); }
	}

	public class CapsuleCollider : Collider {
		public float radius = 0.5f, height = 2;
		// upright: the height along y
		internal override Vector3 LocalHalf() { return new Vector3(radius, Math.Max(radius, height * 0.5f), radius); }
	}

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public float mass = 1, drag;
		public bool useGravity = true, isKinematic;
		internal Vector3 force;

		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void AddForce(Vector3 f) { force += f / mass; }
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = ~0;
		/// <summary>
		/// Gravity is fixed in this stub; in Unity, Physics.gravity is a property that can be set.
		/// </summary>
		public static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
		static Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();

		internal static void Reset() { touching.Clear(); }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) {
			return SphereCast(origin, 0, direction, out hitInfo, maxDistance, layerMask, q);
		}
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) {
			List<RaycastHit> hits = Cast(origin, radius, direction, maxDistance, layerMask, q, null);
			hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
			return hits.Count > 0;
		}
		// nearest first
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity) {
			// Unity's RaycastAll promises no order for its hits; this stub sorts them by distance.
			return Cast(ray.origin, 0, ray.direction, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal, null).ToArray();
		}

		static IEnumerable<Collider> LiveColliders() {
			foreach (Collider c in Engine.colliders) if (c.Live) yield return c;
		}

		static List<RaycastHit> Cast(Vector3 o, float r, Vector3 dir, float max, int mask, QueryTriggerInteraction q, Rigidbody skip) {
			var hits = new List<RaycastHit>();
			Vector3 d = dir.normalized;
			if (d.sqrMagnitude == 0) return hits;
			foreach (Collider c in Engine.colliders) {
				if ((mask & (1 << c.go.layer)) == 0 || (c.isTrigger && q == QueryTriggerInteraction.Ignore)) continue;
				Collider.Shape s = c.World();
				RaycastHit h;
				if (!Hit(s, o, d, r, max, out h) || !c.Live) continue;
				if (skip == null || c.attachedRigidbody != skip) hits.Add(h);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		static bool Hit(Collider.Shape s, Vector3 o, Vector3 d, float grow, float max, out RaycastHit h) {
			h = default(RaycastHit);
			float ox = s.c.x - o.x, oy = s.c.y - o.y, oz = s.c.z - o.z, b = s.bound + grow;
			float along = ox * d.x + oy * d.y + oz * d.z, oc2 = ox * ox + oy * oy + oz * oz;
			if (along - b > max || oc2 - along * along > b * b) return false;
			float t;
			Vector3 n;
			if (s.radius > 0) {
				float R = s.radius + grow, cc = oc2 - R * R;
				if (cc <= 0) return false;
				float disc = along * along - cc;
				if (disc < 0) return false;
				t = along - (float)Math.Sqrt(disc);
				if (t < 0) return false;
				n = (o + d * t - s.c).normalized;
			} else {
				Vector3 lo = s.inv * (o - s.c), ld = s.inv * d, hh = s.half + new Vector3(grow, grow, grow);
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				var ln = Vector3.zero;
				for (int i = 0; i < 3; i++) {
					if (Math.Abs(ld[i]) < 1e-9f) {
						if (Math.Abs(lo[i]) > hh[i]) return false;
						continue;
					}
					float t1 = (-hh[i] - lo[i]) / ld[i], t2 = (hh[i] - lo[i]) / ld[i];
					float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
					if (near > tmin) { tmin = near; ln = Vector3.zero; ln[i] = t1 < t2 ? -1 : 1; }
					tmax = Math.Min(tmax, far);
					if (tmin > tmax) return false;
				}
				if (tmin < 0) return false;
				t = tmin;
				n = (s.rot * ln).normalized;
			}
			if (t > max) return false;
			h.distance = t;
			h.normal = n;
			h.point = o + d * t - n * grow;
			h.collider = s.col;
			return true;
		}

		// ---- the fixed step ----

		internal static void Simulate(float dt) {
			foreach (Rigidbody rb in Engine.Live<Rigidbody>()) {
				if (rb.isKinematic || !rb.gameObject.activeInHierarchy || rb.gameObject.prefab) { rb.force = Vector3.zero; continue; }
				Move(rb, dt);
			}
			Triggers();
		}

		static void Move(Rigidbody rb, float dt) {
			if (rb.useGravity) rb.velocity += gravity * dt;
			rb.velocity += rb.force * dt;
			rb.force = Vector3.zero;
			if (rb.drag > 0) rb.velocity *= Mathf.Clamp01(1 - rb.drag * dt);
			Transform t = rb.transform;
			t.position += rb.velocity * dt;
			float w = rb.angularVelocity.magnitude;
			if (w > 0) t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, rb.angularVelocity) * t.rotation;
			float drop = Math.Max(0, -rb.velocity.y * dt);
			foreach (Collider c in rb.GetComponentsInChildren<Collider>()) {
				if (!c.Live || c.isTrigger || c.attachedRigidbody != rb) continue;
				Collider.Shape s = c.World();
				float ext = Aabb(s).y;
				List<RaycastHit> hits = Cast(s.c + Vector3.up * drop, 0, Vector3.down, drop + ext, AllLayers, QueryTriggerInteraction.Ignore, rb);
				if (hits.Count == 0) continue;
				float low = s.c.y - ext;
				if (hits[0].point.y <= low) continue;
				t.position += Vector3.up * (hits[0].point.y - low);
				Vector3 n = hits[0].normal;
				float into = Vector3.Dot(rb.velocity, n);
				if (into < 0) rb.velocity -= n * into;
			}
		}

		// half size of the world axis-aligned box around a shape
		static Vector3 Aabb(Collider.Shape s) {
			if (s.radius > 0) return s.half;
			Vector3 x = s.rot * new Vector3(s.half.x, 0, 0), y = s.rot * new Vector3(0, s.half.y, 0), z = s.rot * new Vector3(0, 0, s.half.z);
			return new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
		}

		static bool Overlap(Collider.Shape a, Collider.Shape b) {
			if (a.radius <= 0 && b.radius > 0) { Collider.Shape x = a; a = b; b = x; }
			if (a.radius > 0) {
				if (b.radius > 0) return (a.c - b.c).magnitude < a.radius + b.radius;
				Vector3 l = b.inv * (a.c - b.c);
				Vector3 cl = new Vector3(Mathf.Clamp(l.x, -b.half.x, b.half.x), Mathf.Clamp(l.y, -b.half.y, b.half.y), Mathf.Clamp(l.z, -b.half.z, b.half.z));
				return (l - cl).magnitude < a.radius;
			}
			Vector3 ea = Aabb(a), eb = Aabb(b), d = a.c - b.c;
			return Math.Abs(d.x) < ea.x + eb.x && Math.Abs(d.y) < ea.y + eb.y && Math.Abs(d.z) < ea.z + eb.z;
		}

		static void Triggers() {
			var all = new List<Collider.Shape>();
			foreach (Collider c in LiveColliders()) {
				Collider.Shape s = c.World();
				s.rb = c.attachedRigidbody;
				all.Add(s);
			}
			var now = new Dictionary<long, Collider[]>();
			foreach (Collider.Shape a in all) {
				if (a.rb == null) continue;
				foreach (Collider.Shape b in all) {
					float dx = a.c.x - b.c.x, dy = a.c.y - b.c.y, dz = a.c.z - b.c.z, r = a.bound + b.bound;
					if (dx * dx + dy * dy + dz * dz >= r * r) continue;
					if ((object)b.rb == a.rb || (!a.col.isTrigger && !b.col.isTrigger)) continue;
					if (b.rb != null && b.col.id < a.col.id) continue;
					if (!Overlap(a, b)) continue;
					Collider lo = a.col.id < b.col.id ? a.col : b.col, hi = lo == a.col ? b.col : a.col;
					now[((long)lo.id << 32) | (uint)hi.id] = new[] { lo, hi };
				}
			}
			var before = touching;
			touching = now;
			foreach (var p in now) Send(p.Value, before.ContainsKey(p.Key) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var p in before) {
				if (!now.ContainsKey(p.Key) && p.Value[0].Live && p.Value[1].Live) Send(p.Value, "OnTriggerExit");
			}
		}

		static void Send(Collider[] pair, string message) {
			for (int i = 0; i < 2; i++) {
				Collider self = pair[i], other = pair[1 - i];
				if (self.destroyed || other.destroyed) return;
				foreach (MonoBehaviour mb in self.gameObject.GetComponents<MonoBehaviour>()) {
					if (!mb.destroyed) Engine.Call(mb, message, other);
				}
			}
		}
	}

	// Plain perspective: a vertical field of view of 60 degrees, the aspect from Screen.
	public class Camera : Behaviour {
		/// <summary>
		/// These are constants here; Unity's Camera lets fieldOfView and nearClipPlane be set, and
		/// these values are only its defaults.
		/// </summary>
		const float fieldOfView = 60, nearClipPlane = 0.3f;
		public static Camera main {
			get {
				foreach (Camera c in Engine.Live<Camera>()) if (c.isActiveAndEnabled && !c.go.prefab && c.tag == "MainCamera") return c;
				return null;
			}
		}
		static float aspect { get { return (float)Screen.width / Screen.height; } }
		public Ray ScreenPointToRay(Vector3 p) {
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			var local = new Vector3((2 * p.x / Screen.width - 1) * t * aspect, (2 * p.y / Screen.height - 1) * t, 1);
			Vector3 d = transform.rotation * local;
			return new Ray(transform.position + d * nearClipPlane, d);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (Math.Abs(l.z) < 1e-6f) l.z = 1e-6f;
			return new Vector3((l.x / (l.z * t * aspect) + 1) * 0.5f * Screen.width, (l.y / (l.z * t) + 1) * 0.5f * Screen.height, l.z);
		}
	}

	public static class LayerMask {
		public static int NameToLayer(string name) {
			switch (name) {
				case "Default": return 0;
				case "TransparentFX": return 1;
				case "Ignore Raycast": return 2;
				case "Glow": return 10;
				// Unity also defines the built-in layers Water (4) and UI (5); this stub gives -1
				// for those names and for any other name it does not list.
				default: return -1;
			}
		}
	}
}
