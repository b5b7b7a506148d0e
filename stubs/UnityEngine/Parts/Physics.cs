// Stand-in for the Unity engine (physics: Rigidbody, colliders, Collision, Physics queries, LayerMask): plain integration, sphere-vs-box/sphere bounces, real ray and sphere casts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		Vector3 m_Velocity, m_AngularVelocity, m_Force;
		bool m_Sleeping;
		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; m_Sleeping = false; } }
		public Vector3 angularVelocity
		{
			get { return m_AngularVelocity; }
			set { m_AngularVelocity = Vector3.ClampMagnitude(value, maxAngularVelocity); m_Sleeping = false; }
		}
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public float maxAngularVelocity { get; set; } = 7f;
		public bool detectCollisions { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode)
		{
			if (isKinematic) return;
			m_Sleeping = false;
			switch (mode)
			{
				case ForceMode.Force: m_Force += f / mass; break;
				case ForceMode.Acceleration: m_Force += f; break;
				case ForceMode.Impulse: m_Velocity += f / mass; break;
				default: m_Velocity += f; break;
			}
		}
		public void Sleep() { m_Sleeping = true; m_Velocity = Vector3.zero; m_AngularVelocity = Vector3.zero; }
		internal bool Dynamic { get { return !isKinematic && !m_Sleeping; } }

		internal void Integrate(float h, Vector3 g)
		{
			Vector3 v = m_Velocity + (m_Force + (useGravity ? g : Vector3.zero)) * h;
			if (drag > 0) v *= Mathf.Max(0f, 1f - drag * h);
			var c = constraints;
			if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
			if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
			if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
			m_Velocity = v;
			transform.position = transform.position + v * h;
		}

		internal void EndStep(float dt)
		{
			m_Force = Vector3.zero;
			Vector3 w = m_AngularVelocity;
			if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
			if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
			if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
			float m = w.magnitude;
			if (m > 1e-6f) transform.rotation = Quaternion.AngleAxis(m * dt * Mathf.Rad2Deg, w / m) * transform.rotation;
			if (angularDrag > 0) m_AngularVelocity *= Mathf.Max(0f, 1f - angularDrag * dt);
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	public class Collision
	{
		public Vector3 relativeVelocity { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public Collider collider { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null; } }
		public Transform transform { get { var g = gameObject; return g != null ? g.transform : null; } }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct Ray
	{
		Vector3 m_Origin, m_Direction;
		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
		public override string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
	}

	public struct LayerMask
	{
		static readonly string[] names = new string[32];
		/// <summary>
		/// Layer names are fixed here; Unity takes them from the project's layer settings.
		/// </summary>
		static LayerMask()
		{
			string[] n = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "wall", "wall_far", "enemy", "ground", "player", "knight" };
			for (int i = 0; i < n.Length; i++) names[i] = n[i];
		}
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask m) { return m.m_Mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { m_Mask = i }; }
		public static int NameToLayer(string name) { return name == null ? -1 : Array.IndexOf(names, name); }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public static bool queriesHitTriggers = true;
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

		/// <summary>Clears tracked contacts and settings (for EngineHost.ResetAll).</summary>
		public static void ResetState() { contacts.Clear(); gravity = new Vector3(0f, -9.81f, 0f); queriesHitTriggers = true; }

		// ---------- shapes ----------
		internal struct Shape
		{
			public bool sphere;
			public Vector3 c, half;   // centre; box half extents (box local axes)
			public Quaternion rot, inv;
			public float r;           // sphere radius
			public Vector3 Local(Vector3 p) { return inv * (p - c); }
			public Vector3 Extents()
			{
				if (sphere) return new Vector3(r, r, r);
				Vector3 ax = rot * new Vector3(half.x, 0, 0), ay = rot * new Vector3(0, half.y, 0), az = rot * new Vector3(0, 0, half.z);
				return new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			}
			public Vector3 Closest(Vector3 p)
			{
				if (sphere) { Vector3 d = p - c; float m = d.magnitude; return m <= r ? p : c + d * (r / m); }
				Vector3 l = Local(p);
				l = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
				return c + rot * l;
			}
			/// <summary>Signed distance from p to the surface.</summary>
			public float Sdf(Vector3 p)
			{
				if (sphere) return (p - c).magnitude - r;
				Vector3 l = Local(p);
				float qx = Math.Abs(l.x) - half.x, qy = Math.Abs(l.y) - half.y, qz = Math.Abs(l.z) - half.z;
				float ox = Math.Max(qx, 0), oy = Math.Max(qy, 0), oz = Math.Max(qz, 0);
				return (float)Math.Sqrt(ox * ox + oy * oy + oz * oz) + Math.Min(Math.Max(qx, Math.Max(qy, qz)), 0f);
			}
			/// <summary>Outward surface normal at (or nearest to) p.</summary>
			public Vector3 Normal(Vector3 p)
			{
				if (sphere) { Vector3 d = p - c; return d.sqrMagnitude > 1e-12f ? d.normalized : Vector3.up; }
				Vector3 q = Closest(p), d2 = p - q;
				if (d2.sqrMagnitude > 1e-10f) return d2.normalized;
				Vector3 l = Local(p);
				float px = half.x - Math.Abs(l.x), py = half.y - Math.Abs(l.y), pz = half.z - Math.Abs(l.z);
				Vector3 n = px <= py && px <= pz ? new Vector3(Math.Sign(l.x) >= 0 ? 1 : -1, 0, 0)
					: py <= pz ? new Vector3(0, Math.Sign(l.y) >= 0 ? 1 : -1, 0) : new Vector3(0, 0, Math.Sign(l.z) >= 0 ? 1 : -1);
				return rot * n;
			}
		}

		static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

		internal static Shape ShapeOf(Collider col)
		{
			Transform t = col.transform;
			Vector3 s = Abs(t.lossyScale);
			var sh = new Shape { rot = t.rotation };
			sh.inv = Quaternion.Inverse(sh.rot);
			if (col is SphereCollider sc)
			{
				sh.sphere = true; sh.c = t.TransformPoint(sc.center);
				sh.r = Math.Abs(sc.radius) * Math.Max(s.x, Math.Max(s.y, s.z));
			}
			else if (col is BoxCollider bc) { sh.c = t.TransformPoint(bc.center); sh.half = Vector3.Scale(Abs(bc.size), s) * 0.5f; }
			else { sh.c = t.position; sh.half = s * 0.5f; }
			return sh;
		}

		static bool Live(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

		// ---------- simulation ----------
		class Target { public Collider col; public Rigidbody body; public Shape shape; public Vector3 min, max; }

		/// <summary>One physics step, called by EngineHost.Step after the Invoke timers.</summary>
		public static void Simulate(float dt)
		{
			if (dt <= 0f) return;
			var targets = new List<Target>();
			var movers = new Dictionary<Rigidbody, List<SphereCollider>>();
			var bodies = new List<Rigidbody>();
			// Only sphere colliders on awake dynamic bodies move and collide, and only against
			// colliders not on such bodies. So two dynamic bodies pass through each other, and box
			// colliders on them never collide; Unity collides all of these. Bodies also never fall
			// asleep on their own here, unlike Unity.
			foreach (var col in EngineHost.LiveComponents<Collider>())
			{
				if (!col.enabled) continue;
				var rb = col.attachedRigidbody;
				if (rb != null && !rb.detectCollisions) continue;
				if (rb != null && rb.Dynamic)
				{
					if (col is SphereCollider sc)
					{
						if (!movers.TryGetValue(rb, out var l)) movers[rb] = l = new List<SphereCollider>();
						l.Add(sc);
					}
					continue;
				}
				var sh = ShapeOf(col); Vector3 e = sh.Extents();
				targets.Add(new Target { col = col, body = rb, shape = sh, min = sh.c - e, max = sh.c + e });
			}
			foreach (var rb in EngineHost.LiveComponents<Rigidbody>()) if (rb.Dynamic) bodies.Add(rb);

			var now = new HashSet<(Collider, Collider)>();
			foreach (var rb in bodies)
			{
				if (!rb || !rb.Dynamic) continue;
				movers.TryGetValue(rb, out var spheres);
				float minR = float.MaxValue;
				var offs = new List<(SphereCollider, Vector3, float)>();
				if (spheres != null)
					foreach (var sc in spheres) { var sh = ShapeOf(sc); offs.Add((sc, sh.c - rb.transform.position, sh.r)); minR = Math.Min(minR, sh.r); }
				Vector3 vEst = rb.velocity + gravity * dt;
				float travel = Math.Max(rb.velocity.magnitude, vEst.magnitude) * dt;
				int n = offs.Count == 0 || minR <= 0f ? 1 : Mathf.Clamp(Mathf.CeilToInt(travel / (0.5f * minR)), 1, 256);
				float h = dt / n;
				for (int step = 0; step < n && rb && rb.Dynamic && rb.gameObject.activeInHierarchy; step++)
				{
					rb.Integrate(h, gravity);
					foreach (var (sc, off, r) in offs)
					{
						if (!Live(sc)) continue;
						Vector3 c = rb.transform.position + off;
						foreach (var t in targets)
						{
							if (c.x + r < t.min.x || c.x - r > t.max.x || c.y + r < t.min.y || c.y - r > t.max.y || c.z + r < t.min.z || c.z - r > t.max.z) continue;
							if (Touch(rb, sc, c, r, t, now)) c = rb.transform.position + off;
						}
					}
				}
				if (rb) rb.EndStep(dt);
			}
			contacts = now;
		}

		/// <summary>Handles one sphere/target pair; true when the body was moved or its velocity changed.</summary>
		static bool Touch(Rigidbody rb, SphereCollider sc, Vector3 c, float r, Target t, HashSet<(Collider, Collider)> now)
		{
			// Only OnTriggerEnter and OnCollisionEnter are sent; Unity also sends the Stay and
			// Exit messages.
			if (!Live(t.col) || !Live(sc)) return false;
			float d = t.shape.Sdf(c);
			if (d > r + 1e-4f) return false;
			var key = (sc as Collider, t.col);
			bool fresh = !contacts.Contains(key) && !now.Contains(key);
			now.Add(key);
			bool trigger = sc.isTrigger || t.col.isTrigger;
			if (trigger)
			{
				if (fresh) { Send(sc, "OnTriggerEnter", t.col); Send(t.col, "OnTriggerEnter", sc); }
				return fresh;
			}
			Vector3 nrm = t.shape.Normal(c);
			Vector3 point = t.shape.Closest(c);
			if (d < r) rb.transform.position = rb.transform.position + nrm * (r - d);
			Vector3 v = rb.velocity, vOther = t.body != null ? t.body.velocity : Vector3.zero;
			float vn = Vector3.Dot(v, nrm);
			if (vn < 0f)
			{
				var c2 = rb.constraints;
				// A fresh contact reflects the normal velocity fully and later contacts only
				// cancel it, whatever the mass or material. The other body's velocity and all
				// angular velocities are left unchanged. Unity's default physics material has no
				// bounce, and its contacts also apply friction.
				Vector3 nv = fresh ? v - 2f * vn * nrm : v - vn * nrm;
				if ((c2 & RigidbodyConstraints.FreezePositionX) != 0) nv.x = 0;
				if ((c2 & RigidbodyConstraints.FreezePositionY) != 0) nv.y = 0;
				if ((c2 & RigidbodyConstraints.FreezePositionZ) != 0) nv.z = 0;
				rb.velocity = nv;
			}
			if (!fresh) return true;
			var mine = new Collision
			{
				collider = t.col, rigidbody = t.body, relativeVelocity = vOther - v,
				contacts = new[] { new ContactPoint { point = point, normal = nrm, thisCollider = sc, otherCollider = t.col } }
			};
			var theirs = new Collision
			{
				collider = sc, rigidbody = rb, relativeVelocity = v - vOther,
				contacts = new[] { new ContactPoint { point = point, normal = -nrm, thisCollider = t.col, otherCollider = sc } }
			};
			Send(sc, "OnCollisionEnter", mine);
			Send(t.col, "OnCollisionEnter", theirs);
			return true;
		}

		static void Send(Collider to, string msg, object arg)
		{
			if (!to) return;
			GameObject g = to.gameObject;
			EngineHost.SendMessageToAll(g, msg, arg);
			var rb = to.attachedRigidbody;
			if (rb != null && rb.gameObject != g) EngineHost.SendMessageToAll(rb.gameObject, msg, arg);
		}

		// ---------- queries ----------
		/// <summary>Casts a sphere of radius r (0 = ray) against one shape; starting overlaps don't count, as in Unity.</summary>
		internal static bool Cast(Shape s, Collider col, Vector3 o, Vector3 dir, float r, float max, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			dir = dir.normalized;
			if (dir.sqrMagnitude < 0.5f) return false;
			float t;
			if (s.sphere)
			{
				float R = s.r + r; Vector3 m = o - s.c;
				float b = Vector3.Dot(m, dir), cc = Vector3.Dot(m, m) - R * R;
				if (cc <= 0f) return false;
				float disc = b * b - cc;
				if (disc < 0f || b > 0f) return false;
				t = -b - (float)Math.Sqrt(disc);
			}
			else if (r <= 0f)
			{
				Vector3 lo = s.Local(o), ld = s.inv * dir;
				float tmin = 0f, tmax = float.MaxValue;
				for (int i = 0; i < 3; i++)
				{
					float oi = i == 0 ? lo.x : i == 1 ? lo.y : lo.z, di = i == 0 ? ld.x : i == 1 ? ld.y : ld.z, hi = i == 0 ? s.half.x : i == 1 ? s.half.y : s.half.z;
					if (Math.Abs(di) < 1e-9f) { if (oi < -hi || oi > hi) return false; continue; }
					float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
					if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
					tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
					if (tmin > tmax) return false;
				}
				if (s.Sdf(o) <= 0f) return false;
				t = tmin;
			}
			else
			{
				if (s.Sdf(o) - r <= 0f) return false;
				t = 0f;
				int i = 0;
				for (; i < 512; i++)
				{
					float d = s.Sdf(o + dir * t) - r;
					if (d < 1e-4f) break;
					t += d;
					if (t > max) return false;
				}
				if (i == 512) return false;
			}
			if (t > max) return false;
			Vector3 p = o + dir * t;
			Vector3 n = s.Normal(p);
			hit = new RaycastHit { point = r > 0f ? s.Closest(p) : p, normal = n, distance = t, collider = col };
			return true;
		}

		static bool CastOne(Vector3 o, Vector3 dir, float r, float max, int mask, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			bool any = false;
			foreach (var c in EngineHost.LiveComponents<Collider>())
			{
				if (!c.enabled || (mask & (1 << c.gameObject.layer)) == 0 || c.isTrigger && !queriesHitTriggers) continue;
				RaycastHit h;
				if (Cast(ShapeOf(c), c, o, dir, r, max, out h) && (!any || h.distance < hit.distance)) { hit = h; any = true; }
			}
			return any;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{ RaycastHit h; return CastOne(origin, direction, 0f, maxDistance, layerMask, out h); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{ return CastOne(origin, direction, 0f, maxDistance, layerMask, out hitInfo); }
		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{ RaycastHit h; return CastOne(ray.origin, ray.direction, 0f, maxDistance, layerMask, out h); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{ return CastOne(ray.origin, ray.direction, 0f, maxDistance, layerMask, out hitInfo); }
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{ return CastOne(origin, direction, radius, maxDistance, layerMask, out hitInfo); }
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{ return CastOne(ray.origin, ray.direction, radius, maxDistance, layerMask, out hitInfo); }
	}
}
