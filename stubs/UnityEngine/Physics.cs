// Stand-in of Unity's physics: Rigidbody, BoxCollider, Physics.gravity and the fixed step with swept trigger tests (engine stand-in; see README)
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody : Component {
		Vector3 v, w;
		bool kinematic;
		[NonSerialized] internal bool resting;
		public float mass = 1;

		public Vector3 velocity { get => v; set { v = value; resting = false; } }
		public bool isKinematic { get => kinematic; set { kinematic = value; v = w = Vector3.zero; resting = false; } }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
		public bool IsSleeping() => kinematic || resting;

		static Vector3 Change(Vector3 f, ForceMode mode, float mass) =>
			mode == ForceMode.VelocityChange ? f : mode == ForceMode.Impulse ? f / mass
			: mode == ForceMode.Acceleration ? f * Time.fixedDeltaTime : f * (Time.fixedDeltaTime / mass);
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
			if (kinematic) return;
			v += Change(force, mode, mass);
			resting = false;
		}
		// inertia is taken as mass about every axis; the spin is capped at 7 rad/s as in Unity
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
			if (kinematic) return;
			w = Vector3.ClampMagnitude(w + transform.rotation * Change(torque, mode, mass), 7);
			resting = false;
		}
		public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeTorque(new Vector3(x, y, z), mode);
		internal Vector3 spin => w;
	}

	public class Collider : Component {
		public bool enabled = true;
		internal virtual Vector3 center0 => Vector3.zero;
		internal virtual Vector3 size0 => Vector3.zero;
		internal bool Live => enabled && !destroyed && go.activeInHierarchy;
		// the nearest Rigidbody on this object or a parent, as in Unity
		internal Rigidbody Body {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody b = t.gameObject.GetComponent<Rigidbody>();
					if (b != null) return b;
				}
				return null;
			}
		}
		// world-space axis-aligned box (empty when disabled, as in Unity)
		public Bounds bounds {
			get {
				if (!Live) return new Bounds();
				Physics.Box b = Physics.BoxOf(this);
				Vector3 e = Vector3.zero;
				for (int j = 0; j < 3; j++)
					for (int i = 0; i < 3; i++) e[i] += Math.Abs(b.axis[j][i]) * b.half[j];
				return new Bounds(b.center, e * 2);
			}
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Vector3 center0 => center;
		internal override Vector3 size0 => size;
	}

	public static class Physics {
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
		const float SleepEnergy = 0.005f;
		const int MaxSubsteps = 200;

		// pairs of colliders overlapping after the last step (lower creation id first)
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static Physics() { Engine.ResetHook += () => touching.Clear(); }

		// the layer collision matrix of the project's settings (set by the host): pairs of layers that never touch
		static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) {
			var k = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
			if (ignore) ignored.Add(k); else ignored.Remove(k);
		}

		internal struct Box {
			internal Vector3 center, half;
			internal Vector3[] axis;
		}
		internal static Box BoxOf(Collider c) {
			Transform t = c.transform;
			Quaternion r = t.rotation;
			Vector3 s = Vector3.Scale(c.size0, t.lossyScale) * 0.5f;
			return new Box {
				center = t.TransformPoint(c.center0),
				half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)),
				axis = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward }
			};
		}
		// separating axis test of two oriented boxes; touching counts as overlapping
		static bool Overlap(Box a, Box b) {
			Vector3 d = b.center - a.center;
			for (int i = 0; i < 15; i++) {
				Vector3 l = i < 3 ? a.axis[i] : i < 6 ? b.axis[i - 3] : Vector3.Cross(a.axis[(i - 6) / 3], b.axis[(i - 6) % 3]);
				if (l.sqrMagnitude < 1e-8f) continue;
				float ra = 0, rb = 0;
				for (int k = 0; k < 3; k++) {
					ra += Math.Abs(Vector3.Dot(a.axis[k], l)) * a.half[k];
					rb += Math.Abs(Vector3.Dot(b.axis[k], l)) * b.half[k];
				}
				if (Math.Abs(Vector3.Dot(d, l)) > (ra + rb) * 1.0001f + 1e-6f) return false;
			}
			return true;
		}

		class Motion {
			internal Rigidbody body;
			internal Vector3 p0, p1;
			internal Quaternion r0, r1;
			internal bool moving = true;
		}

		// one fixed step: gravity and velocity move the non-kinematic bodies; OnTriggerEnter is sent when a
		// body's collider starts to overlap another collider, tested at sub-steps along the motion
		internal static void Simulate(float dt) {
			var cols = new List<Collider>();
			foreach (Collider c in Engine.Components<Collider>()) if (c.Live) cols.Add(c);
			cols.Sort((a, b) => a.id.CompareTo(b.id));
			var bodyOf = new Dictionary<Collider, Rigidbody>();
			foreach (Collider c in cols) bodyOf[c] = c.Body;
			touching.RemoveWhere(p => !p.Item1.Live || !p.Item2.Live);

			var motions = new Dictionary<Rigidbody, Motion>();
			foreach (Rigidbody b in Engine.Components<Rigidbody>()) {
				if (b.isKinematic || !b.gameObject.activeInHierarchy) continue;
				b.velocity += gravity * dt;
				Transform t = b.transform;
				var m = new Motion { body = b, p0 = t.position, r0 = t.rotation };
				m.p1 = m.p0 + b.velocity * dt;
				float spin = b.spin.magnitude;
				m.r1 = spin > 1e-6f ? Quaternion.AngleAxis(spin * dt * Mathf.Rad2Deg, b.spin / spin) * m.r0 : m.r0;
				b.resting = 0.5f * (b.velocity.sqrMagnitude + spin * spin) < SleepEnergy;
				motions[b] = m;
			}

			// sub-steps no longer than half the thinnest collider
			float thin = float.MaxValue;
			foreach (Collider c in cols) {
				Box x = BoxOf(c);
				for (int i = 0; i < 3; i++) if (x.half[i] > 1e-4f) thin = Math.Min(thin, x.half[i]);
			}
			int n = 1;
			foreach (Motion m in motions.Values)
				n = Math.Max(n, (int)Math.Min(MaxSubsteps, Math.Ceiling((m.p1 - m.p0).magnitude / thin)));

			var boxes = new Box[cols.Count];
			for (int k = 1; k <= n; k++) {
				foreach (Motion m in motions.Values)
					if (m.moving) {
						m.body.transform.position = Vector3.LerpUnclamped(m.p0, m.p1, (float)k / n);
						m.body.transform.rotation = Quaternion.Slerp(m.r0, m.r1, (float)k / n);
					}
				for (int i = 0; i < cols.Count; i++) boxes[i] = BoxOf(cols[i]);
				var started = new List<(Collider, Collider)>();
				for (int i = 0; i < cols.Count; i++)
					for (int j = i + 1; j < cols.Count; j++) {
						Rigidbody bi = bodyOf[cols[i]], bj = bodyOf[cols[j]];
						if (bi == null && bj == null || bi == bj) continue;
						int li = cols[i].gameObject.layer, lj = cols[j].gameObject.layer;
						if (ignored.Contains((Math.Min(li, lj), Math.Max(li, lj)))) continue;
						if (k > 1 && !Moving(motions, bi) && !Moving(motions, bj)) continue;
						if (!cols[i].Live || !cols[j].Live) continue;
						var pair = (cols[i], cols[j]);
						if (!Overlap(boxes[i], boxes[j])) touching.Remove(pair);
						else if (touching.Add(pair)) started.Add(pair);
					}
				// in creation order (cols is sorted, so the pairs are too)
				foreach (var (a, b) in started) {
					Enter(a, bodyOf[a], b);
					Enter(b, bodyOf[b], a);
				}
				// a body stopped (made kinematic) or switched off by a message stays where the contact happened
				foreach (Motion m in motions.Values)
					if (m.moving && (m.body.destroyed || m.body.isKinematic || !m.body.gameObject.activeInHierarchy)) m.moving = false;
			}
		}
		static bool Moving(Dictionary<Rigidbody, Motion> motions, Rigidbody b) => b != null && motions.TryGetValue(b, out Motion m) && m.moving;

		static void Enter(Collider self, Rigidbody body, Collider other) {
			if (!self.Live || !other.Live) return;
			Engine.Send(self.gameObject, "OnTriggerEnter", other);
			if (body != null && body.gameObject != self.gameObject && !body.destroyed) Engine.Send(body.gameObject, "OnTriggerEnter", other);
		}
	}

	public static class Physics2D {
		public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
	}
}
