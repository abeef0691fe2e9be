// Stand-in for Unity's physics (UnityEngine): Rigidbody integration, colliders as bounding spheres, trigger/collision messages, ray and sphere casts.
using System.Collections.Generic;

namespace UnityEngine {

	public class PhysicMaterial : Object {}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		public RigidbodyInterpolation interpolation;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce (Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce (Vector3 force, ForceMode mode) {
			if (isKinematic) return;
			velocity += Change(force, mode, mass);
		}
		public void AddForce (float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
		public void AddRelativeForce (Vector3 force) { AddForce(transform.TransformDirection(force), ForceMode.Force); }
		public void AddRelativeForce (Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }
		public void AddTorque (Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque (Vector3 torque, ForceMode mode) {
			if (isKinematic) return;
			// a solid sphere of the colliders' size: I = 2/5 m r^2
			float r = 0f;
			foreach (Collider c in gameObject.GetComponentsInChildren<Collider>()) if (c.attachedRigidbody == this) r = Mathf.Max(r, c.WorldRadius);
			if (r <= 0f) r = 1f;
			angularVelocity += Change(torque, mode, 0.4f * mass * r * r);
		}

		static Vector3 Change (Vector3 f, ForceMode mode, float inertia) {
			switch (mode) {
				case ForceMode.Impulse: return f / inertia;
				case ForceMode.VelocityChange: return f;
				case ForceMode.Acceleration: return f * Time.deltaTime;
				default: return f / inertia * Time.deltaTime;
			}
		}

		public Vector3 ClosestPointOnBounds (Vector3 position) {
			Vector3 best = transform.position;
			float bestD = float.MaxValue;
			foreach (Collider c in gameObject.GetComponentsInChildren<Collider>()) {
				if (c.attachedRigidbody != this) continue;
				Vector3 p = c.ClosestPointOnBounds(position);
				float d = (p - position).sqrMagnitude;
				if (d < bestD) { bestD = d; best = p; }
			}
			return best;
		}

		/// <summary>
		/// Moves the body by its velocity with no collision response, so bodies pass through each
		/// other in this stub, while Unity's solver would push them apart; overlaps here only
		/// produce the messages sent in Step.
		/// </summary>
		internal void Integrate (float dt) {
			if (isKinematic) return;
			if (useGravity) velocity += Physics.gravity * dt;
			velocity *= Mathf.Clamp01(1f - drag * dt);
			Transform t = transform;
			t.position += velocity * dt;
			if (freezeRotation) { angularVelocity = Vector3.zero; return; }
			angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			if (angularVelocity.magnitude > 7f) angularVelocity = angularVelocity.normalized * 7f;
			float w = angularVelocity.magnitude;
			if (w > 0f) t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * t.rotation;
		}
	}

	// every collider is its bounding sphere, centred on its world centre
	public class Collider : Component {
		internal bool m_enabled = true;
		public bool isTrigger;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual float LocalRadius { get { return 0.5f; } }
		internal Vector3 WorldCenter { get { return transform.TransformPoint(LocalCenter); } }
		internal float WorldRadius {
			get {
				Vector3 s = transform.lossyScale;
				return LocalRadius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
		/// <summary>
		/// This is the cube around the bounding sphere, so for a box or capsule it is larger than
		/// the axis-aligned box Unity reports for the real shape.
		/// </summary>
		public Bounds bounds {
			get { float r = WorldRadius; return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f); }
		}
		/// <summary>
		/// Projects onto the bounding sphere rather than onto the axis-aligned bounds box that
		/// Unity uses for this call; a point inside the sphere comes back unchanged.
		/// </summary>
		public Vector3 ClosestPointOnBounds (Vector3 position) {
			Vector3 c = WorldCenter;
			Vector3 d = position - c;
			float r = WorldRadius;
			return d.magnitude <= r ? position : c + d.normalized * r;
		}
		internal bool Usable { get { return m_enabled && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override float LocalRadius { get { return radius; } }
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override float LocalRadius { get { return size.magnitude * 0.5f; } }
	}

	public class CapsuleCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override float LocalRadius { get { return Mathf.Max(radius, height * 0.5f); } }
	}

	public class MeshCollider : Collider {
		public Mesh sharedMesh;
		public bool convex;
		internal override Vector3 LocalCenter { get { return sharedMesh == null ? Vector3.zero : sharedMesh.Center; } }
		internal override float LocalRadius { get { return sharedMesh == null ? 0.5f : sharedMesh.Radius; } }
	}

	public struct ContactPoint {
		internal Vector3 m_point, m_normal;
		internal Collider m_this, m_other;
		public Vector3 point { get { return m_point; } }
		public Vector3 normal { get { return m_normal; } }
		public Collider thisCollider { get { return m_this; } }
		public Collider otherCollider { get { return m_other; } }
	}

	public class Collision {
		internal Collider m_collider;
		internal Vector3 m_relativeVelocity;
		internal ContactPoint[] m_contacts;
		public Collider collider { get { return m_collider; } }
		/// <summary>
		/// Gives the hit collider's own object, whereas Unity gives the object of the other side's
		/// rigidbody when that collider is attached to a rigidbody on another object; transform
		/// below does the same.
		/// </summary>
		public GameObject gameObject { get { return m_collider.gameObject; } }
		public Transform transform { get { return m_collider.transform; } }
		public Rigidbody rigidbody { get { return m_collider.attachedRigidbody; } }
		public Vector3 relativeVelocity { get { return m_relativeVelocity; } }
		public ContactPoint[] contacts { get { return m_contacts; } }
	}

	public struct RaycastHit {
		internal Collider m_collider;
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider { get { return m_collider; } }
		public Transform transform { get { return m_collider == null ? null : m_collider.transform; } }
		public Rigidbody rigidbody { get { return m_collider == null ? null : m_collider.attachedRigidbody; } }
	}

	public static class Physics {
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();

		internal static void Reset () {
			ignored.Clear();
			touching.Clear();
			gravity = new Vector3(0f, -9.81f, 0f);
		}

		public static void IgnoreCollision (Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
		public static void IgnoreCollision (Collider collider1, Collider collider2, bool ignore) {
			if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
			else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
		}

		static List<Collider> AllColliders () {
			var r = new List<Collider>();
			foreach (GameObject g in EngineHost.objects)
				if (g.activeInHierarchy)
					foreach (Component c in g.components) {
						Collider k = c as Collider;
						if (k != null && k.m_enabled) r.Add(k);
					}
			return r;
		}

		static Rigidbody RootBody (Collider c) {
			Rigidbody r = null;
			for (Transform t = c.transform; t != null; t = t.parent) r = t.GetComponent<Rigidbody>() ?? r;
			return r;
		}

		// ---- the step: integrate, then find overlaps and send the messages ----
		internal static void Step (float dt) {
			foreach (GameObject g in EngineHost.objects.ToArray())
				if (g.activeInHierarchy) {
					Rigidbody r = g.GetComponent<Rigidbody>();
					if (r != null) r.Integrate(dt);
				}
			List<Collider> all = AllColliders();
			var now = new Dictionary<(Collider, Collider), bool>();
			var events = new List<KeyValuePair<(Collider, Collider), string>>();
			int n = all.Count;
			Rigidbody[] bodies = new Rigidbody[n];
			Vector3[] centers = new Vector3[n];
			float[] radii = new float[n];
			Rigidbody[] roots = new Rigidbody[n];
			for (int i = 0; i < n; i++) {
				bodies[i] = all[i].attachedRigidbody;
				roots[i] = RootBody(all[i]);
				centers[i] = all[i].WorldCenter;
				radii[i] = all[i].WorldRadius;
			}
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++) {
					// Only one side needs a rigidbody, and a kinematic one counts too, so two
					// kinematic bodies or a kinematic body and a static collider get collision
					// messages here, which Unity sends only when a non-kinematic body takes part.
					if (bodies[i] == null && bodies[j] == null) continue;
					float rr = radii[i] + radii[j];
					// Spheres that only touch, with the centre distance equal to the summed radii,
					// do not count as overlapping.
					if ((centers[i] - centers[j]).sqrMagnitude >= rr * rr) continue;
					Collider a = all[i], b = all[j];
					// parts of one body (under one outermost rigidbody) do not touch each other
					if ((object)roots[i] == roots[j] || ignored.Contains((a, b))) continue;
					var key = (a, b);
					bool trigger = a.isTrigger || b.isTrigger;
					now[key] = trigger;
					bool was;
					if (touching.TryGetValue(key, out was) && was == trigger) events.Add(new KeyValuePair<(Collider, Collider), string>(key, trigger ? "OnTriggerStay" : "OnCollisionStay"));
					else events.Add(new KeyValuePair<(Collider, Collider), string>(key, trigger ? "OnTriggerEnter" : "OnCollisionEnter"));
				}
			foreach (var old in touching)
				if (!now.ContainsKey(old.Key) && old.Key.Item1.Usable && old.Key.Item2.Usable)
					events.Add(new KeyValuePair<(Collider, Collider), string>(old.Key, old.Value ? "OnTriggerExit" : "OnCollisionExit"));
			touching = now;
			foreach (var e in events) {
				Collider a = e.Key.Item1, b = e.Key.Item2;
				if (e.Value.StartsWith("OnTrigger")) {
					Deliver(a, e.Value, b);
					Deliver(b, e.Value, a);
				} else {
					Deliver(a, e.Value, Contact(a, b));
					Deliver(b, e.Value, Contact(b, a));
				}
			}
		}

		static Collision Contact (Collider self, Collider other) {
			Vector3 c = self.WorldCenter, o = other.WorldCenter;
			Vector3 n = (c - o).normalized;
			Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
			Vector3 vs = rs == null ? Vector3.zero : rs.velocity, vo = ro == null ? Vector3.zero : ro.velocity;
			ContactPoint p = new ContactPoint { m_point = o + n * other.WorldRadius, m_normal = n, m_this = self, m_other = other };
			return new Collision { m_collider = other, m_relativeVelocity = vo - vs, m_contacts = new ContactPoint[] { p } };
		}

		// to the scripts on the collider's object, and on its rigidbody's object when that is another one
		static void Deliver (Collider to, string message, object arg) {
			if (!to.Usable) return;
			SendTo(to.gameObject, message, arg);
			Rigidbody r = to.attachedRigidbody;
			if (r != null && r.gameObject != to.gameObject) SendTo(r.gameObject, message, arg);
		}
		static void SendTo (GameObject g, string message, object arg) {
			foreach (Component c in g.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awoken && !mb.destroyed) Messages.Send(mb, message, arg);
			}
		}

		// ---- queries ----
		static bool InMask (Collider c, int layerMask) { return ((1 << c.gameObject.layer) & layerMask) != 0; }

		// hits of a sphere of radius `radius` swept along the ray, nearest first; colliders around the origin are not hit
		static List<RaycastHit> Cast (Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask) {
			var hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return hits;
			foreach (Collider c in AllColliders()) {
				if (!InMask(c, layerMask)) continue;
				Vector3 center = c.WorldCenter;
				float r = c.WorldRadius + radius;
				Vector3 oc = origin - center;
				float b = Vector3.Dot(oc, d);
				float disc = b * b - (oc.sqrMagnitude - r * r);
				if (disc < 0f) continue;
				float t = -b - Mathf.Sqrt(disc);
				if (t < 0f || t > maxDistance) continue;
				Vector3 at = origin + d * t;
				Vector3 n = (at - center).normalized;
				hits.Add(new RaycastHit { m_collider = c, distance = t, normal = n, point = center + n * c.WorldRadius });
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits;
		}

		public static bool Raycast (Vector3 origin, Vector3 direction) { return Cast(origin, direction, 0f, Mathf.Infinity, DefaultRaycastLayers).Count > 0; }
		public static bool Raycast (Vector3 origin, Vector3 direction, float distance) { return Cast(origin, direction, 0f, distance, DefaultRaycastLayers).Count > 0; }
		public static bool Raycast (Vector3 origin, Vector3 direction, float distance, int layerMask) { return Cast(origin, direction, 0f, distance, layerMask).Count > 0; }
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return First(Cast(origin, direction, 0f, distance, layerMask), out hitInfo); }
		public static bool Raycast (Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }
		public static RaycastHit[] RaycastAll (Vector3 origin, Vector3 direction, float distance, int layerMask) { return Cast(origin, direction, 0f, distance, layerMask).ToArray(); }
		public static RaycastHit[] RaycastAll (Ray ray, float distance, int layerMask) { return RaycastAll(ray.origin, ray.direction, distance, layerMask); }
		public static bool Linecast (Vector3 start, Vector3 end) { RaycastHit h; return Linecast(start, end, out h, DefaultRaycastLayers); }
		public static bool Linecast (Vector3 start, Vector3 end, out RaycastHit hitInfo) { return Linecast(start, end, out hitInfo, DefaultRaycastLayers); }
		public static bool Linecast (Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) {
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}
		public static bool SphereCast (Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) {
			return First(Cast(origin, direction, radius, distance, layerMask), out hitInfo);
		}
		public static bool SphereCast (Ray ray, float radius, out RaycastHit hitInfo, float distance, int layerMask) { return SphereCast(ray.origin, radius, ray.direction, out hitInfo, distance, layerMask); }
		public static RaycastHit[] SphereCastAll (Vector3 origin, float radius, Vector3 direction, float distance, int layerMask) { return Cast(origin, direction, radius, distance, layerMask).ToArray(); }
		public static RaycastHit[] SphereCastAll (Ray ray, float radius, float distance, int layerMask) { return SphereCastAll(ray.origin, radius, ray.direction, distance, layerMask); }
		static bool First (List<RaycastHit> hits, out RaycastHit hitInfo) {
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		public static Collider[] OverlapSphere (Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
		public static Collider[] OverlapSphere (Vector3 position, float radius, int layerMask) {
			var r = new List<Collider>();
			foreach (Collider c in AllColliders()) {
				float rr = c.WorldRadius + radius;
				if (InMask(c, layerMask) && (c.WorldCenter - position).sqrMagnitude < rr * rr) r.Add(c);
			}
			return r.ToArray();
		}
		public static bool CheckSphere (Vector3 position, float radius) { return OverlapSphere(position, radius, DefaultRaycastLayers).Length > 0; }
		public static bool CheckSphere (Vector3 position, float radius, int layerMask) { return OverlapSphere(position, radius, layerMask).Length > 0; }
	}
}
