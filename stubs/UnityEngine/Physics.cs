// A plain stand-in for Unity's engine, not Unity: bodies, colliders, joints and a simple physics step
// (no rotational dynamics; bodies linked by joints move as one group).
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public enum ForceMode { Force, Acceleration, Impulse }

	public class Rigidbody : Component {
		public float mass = 1f;
		public float drag;
		public bool useGravity = true;
		public bool isKinematic;
		public Vector3 velocity;
		[NonSerialized] internal Vector3 force, impulse;
		[NonSerialized] internal Vector3 contactVelocity;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode) {
			switch (mode) {
				case ForceMode.Force: force += f; break;
				case ForceMode.Acceleration: force += f * mass; break;
				case ForceMode.Impulse: impulse += f; break;
				// Every ForceMode this enum declares has its own case above, so this branch is not
				// reached.
				default: impulse += f * mass; break;
			}
		}
		/// <summary>No rotation is simulated, so the force acts on the body as a whole.</summary>
		public void AddForceAtPosition(Vector3 f, Vector3 worldPosition) { AddForce(f, ForceMode.Force); }
		/// <summary>Pushes away from the centre, falling off linearly to nothing at the radius.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) {
			AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force);
		}
		/// <summary>
		/// upwardsModifier is ignored here, whereas Unity uses it to move the apparent centre of
		/// the explosion down so that objects are lifted.
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode) {
			Vector3 d = position - explosionPosition;
			float dist = d.magnitude;
			if (explosionRadius > 0 && dist > explosionRadius) return;
			float falloff = explosionRadius > 0 ? 1f - dist / explosionRadius : 1f;
			Vector3 dir = dist > 1e-5f ? d / dist : Vector3.up;
			AddForce(dir * explosionForce * falloff, mode);
		}
	}

	public class Collider : Component {
		public bool isTrigger;
		[SerializeField] bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		internal static Bounds TransformBounds(Matrix4x4 m, Bounds local) {
			Vector3 min = local.min, max = local.max;
			Bounds b = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
			return b;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return TransformBounds(transform.localToWorldMatrix, new Bounds(center, size)); } }
	}

	/// <summary>Collides as the box around its mesh.</summary>
	public class MeshCollider : Collider {
		public Mesh sharedMesh;
		public override Bounds bounds {
			get { return sharedMesh == null ? base.bounds : TransformBounds(transform.localToWorldMatrix, sharedMesh.bounds); }
		}
	}

	public class WheelCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		/// <summary>
		/// Nothing in this stub reads brakeTorque, unlike Unity, where it slows the wheel.
		/// </summary>
		public float brakeTorque;

		/// <summary>Revolutions per minute that rolling at its body's speed along the wheel's forward gives.</summary>
		public float rpm {
			get {
				Rigidbody rb = attachedRigidbody;
				if (rb == null || radius <= 0) return 0f;
				float speed = Vector3.Dot(rb.velocity, transform.forward);
				return speed / (2f * Mathf.PI * radius) * 60f;
			}
		}
		public override Bounds bounds { get { return TransformBounds(transform.localToWorldMatrix, new Bounds(center, Vector3.one * radius * 2)); } }
	}

	public class Joint : Component {
		public Rigidbody connectedBody;
		public Vector3 anchor;
		public bool autoConfigureConnectedAnchor = true;
	}

	public class FixedJoint : Joint { }

	public class ConfigurableJoint : Joint {
		/// <summary>
		/// Nothing reads targetRotation in this stub, unlike Unity, which drives the joint toward
		/// that rotation.
		/// </summary>
		public Quaternion targetRotation = Quaternion.identity;
	}

	public struct RaycastHit {
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	public class Collision {
		public Vector3 relativeVelocity;
		public Rigidbody rigidbody;
		public Collider collider;
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		static HashSet<long> contacts = new HashSet<long>();
		static readonly Dictionary<long, Collider[]> contactPairs = new Dictionary<long, Collider[]>();

		static List<Collider> LiveColliders() {
			List<Collider> list = new List<Collider>();
			foreach (Component c in PlayerLoop.components)
				if (c is Collider col && col.enabled && !col.destroyed && col.gameObject.activeInHierarchy) list.Add(col);
			return list;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
		/// <summary>The nearest collider box along the ray; one that holds the ray's origin is not hit.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit();
			float best = maxDistance;
			bool hit = false;
			foreach (Collider c in LiveColliders()) {
				int layer = c.gameObject.layer;
				if (layer == 2 || ((1 << layer) & layerMask) == 0) continue;
				Bounds b = c.bounds;
				if (b.Contains(ray.origin)) continue;
				if (b.IntersectRay(ray, out float d) && d <= best) {
					best = d;
					hit = true;
					hitInfo.collider = c;
					hitInfo.distance = d;
					hitInfo.point = ray.GetPoint(d);
					hitInfo.normal = FaceNormal(b, hitInfo.point);
				}
			}
			return hit;
		}

		static Vector3 FaceNormal(Bounds b, Vector3 p) {
			Vector3 e = b.extents, d = p - b.center;
			float nx = e.x > 0 ? Mathf.Abs(d.x) / e.x : 0, ny = e.y > 0 ? Mathf.Abs(d.y) / e.y : 0, nz = e.z > 0 ? Mathf.Abs(d.z) / e.z : 0;
			if (nx >= ny && nx >= nz) return new Vector3(Mathf.Sign(d.x), 0, 0);
			if (ny >= nz) return new Vector3(0, Mathf.Sign(d.y), 0);
			return new Vector3(0, 0, Mathf.Sign(d.z));
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
			List<Collider> list = new List<Collider>();
			foreach (Collider c in LiveColliders())
				if (((1 << c.gameObject.layer) & layerMask) != 0 && c.bounds.SqrDistance(position) <= radius * radius) list.Add(c);
			return list.ToArray();
		}

		/// <summary>One step: joint groups integrate forces and gravity, rest on static colliders met
		/// from above, then contact messages are sent.</summary>
		internal static void Simulate(float dt) {
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (Component c in PlayerLoop.components)
				if (c is Rigidbody rb && !rb.destroyed && rb.gameObject.activeInHierarchy) bodies.Add(rb);
			Dictionary<Rigidbody, Rigidbody> group = Groups(bodies);
			List<Collider> colliders = LiveColliders();

			Dictionary<Rigidbody, List<Rigidbody>> members = new Dictionary<Rigidbody, List<Rigidbody>>();
			foreach (Rigidbody rb in bodies) {
				Rigidbody root = group[rb];
				if (!members.TryGetValue(root, out List<Rigidbody> list)) members[root] = list = new List<Rigidbody>();
				list.Add(rb);
			}

			foreach (List<Rigidbody> g in members.Values) {
				bool kinematic = g.Exists(b => b.isKinematic);
				float mass = 0, dragMass = 0;
				Vector3 momentum = Vector3.zero, force = Vector3.zero, impulse = Vector3.zero;
				bool gravity = false;
				foreach (Rigidbody b in g) {
					mass += b.mass;
					dragMass += b.drag * b.mass;
					momentum += b.velocity * b.mass;
					force += b.force;
					impulse += b.impulse;
					gravity |= b.useGravity;
					b.force = b.impulse = Vector3.zero;
				}
				if (kinematic || mass <= 0) { foreach (Rigidbody b in g) b.contactVelocity = b.isKinematic ? Vector3.zero : b.velocity; continue; }
				Vector3 v = (momentum + impulse) / mass + (force / mass + (gravity ? Physics.gravity : Vector3.zero)) * dt;
				v *= 1f / (1f + dt * dragMass / mass);
				Vector3 delta = v * dt;
				Move(g, delta);

				// Rest on static colliders that the group came down onto.
				float lift = 0;
				foreach (Collider c in colliders) {
					if (c.isTrigger || !Has(g, c.attachedRigidbody)) continue;
					Bounds b = c.bounds;
					float prevBottom = b.min.y - delta.y;
					foreach (Collider s in colliders) {
						if (s.isTrigger || s.attachedRigidbody != null) continue;
						Bounds sb = s.bounds;
						if (!b.Intersects(sb)) continue;
						float top = sb.max.y;
						if (prevBottom >= top - 0.05f && b.min.y < top) lift = Mathf.Max(lift, top - b.min.y);
					}
				}
				foreach (Rigidbody b in g) b.contactVelocity = v;
				if (lift > 0) {
					Move(g, new Vector3(0, lift, 0));
					if (v.y < 0) v.y = 0;
				}
				foreach (Rigidbody b in g) b.velocity = v;
			}
			Contacts(colliders, group);
		}

		static bool Has(List<Rigidbody> g, Rigidbody rb) { return rb != null && g.Contains(rb); }

		static void Move(List<Rigidbody> g, Vector3 delta) {
			foreach (Rigidbody b in g) {
				bool carried = false;
				for (Transform t = b.transform.parent; t != null && !carried; t = t.parent) {
					Rigidbody other = t.gameObject.GetComponent<Rigidbody>();
					carried = other != null && g.Contains(other);
				}
				if (!carried) b.transform.position += delta;
			}
		}

		static Dictionary<Rigidbody, Rigidbody> Groups(List<Rigidbody> bodies) {
			Dictionary<Rigidbody, Rigidbody> parent = new Dictionary<Rigidbody, Rigidbody>();
			foreach (Rigidbody b in bodies) parent[b] = b;
			Func<Rigidbody, Rigidbody> find = null;
			find = b => parent[b] == b ? b : (parent[b] = find(parent[b]));
			foreach (Component c in PlayerLoop.components) {
				if (!(c is Joint j) || j.destroyed || j.connectedBody == null || !j.gameObject.activeInHierarchy) continue;
				Rigidbody own = j.GetComponent<Rigidbody>();
				if (own == null || !parent.ContainsKey(own) || !parent.ContainsKey(j.connectedBody)) continue;
				parent[find(own)] = find(j.connectedBody);
			}
			Dictionary<Rigidbody, Rigidbody> result = new Dictionary<Rigidbody, Rigidbody>();
			foreach (Rigidbody b in bodies) result[b] = find(b);
			return result;
		}

		/// <summary>
		/// Only Enter and Exit messages are sent; unlike Unity, OnCollisionStay and OnTriggerStay
		/// never are.
		/// </summary>
		static void Contacts(List<Collider> colliders, Dictionary<Rigidbody, Rigidbody> group) {
			HashSet<long> now = new HashSet<long>();
			Bounds[] bounds = new Bounds[colliders.Count];
			Rigidbody[] body = new Rigidbody[colliders.Count];
			for (int i = 0; i < colliders.Count; i++) { bounds[i] = colliders[i].bounds; body[i] = colliders[i].attachedRigidbody; }
			for (int i = 0; i < colliders.Count; i++) {
				for (int k = i + 1; k < colliders.Count; k++) {
					Collider a = colliders[i], b = colliders[k];
					Rigidbody ra = body[i], rb = body[k];
					if (ra == null && rb == null) continue;
					if (ra != null && rb != null && group.ContainsKey(ra) && group.ContainsKey(rb) && group[ra] == group[rb]) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic))) continue;
					if (!bounds[i].Intersects(bounds[k])) continue;
					long key = Key(a, b);
					now.Add(key);
					if (contacts.Contains(key)) continue;
					contactPairs[key] = new[] { a, b };
					if (trigger) { Tell(a, ra, "OnTriggerEnter", b); Tell(b, rb, "OnTriggerEnter", a); }
					else {
						Vector3 va = ra != null ? ra.contactVelocity : Vector3.zero, vb = rb != null ? rb.contactVelocity : Vector3.zero;
						Tell(a, ra, "OnCollisionEnter", new Collision { relativeVelocity = va - vb, rigidbody = rb, collider = b });
						Tell(b, rb, "OnCollisionEnter", new Collision { relativeVelocity = vb - va, rigidbody = ra, collider = a });
					}
				}
			}
			foreach (long key in contacts) {
				if (now.Contains(key) || !contactPairs.TryGetValue(key, out Collider[] pair)) continue;
				contactPairs.Remove(key);
				Collider a = pair[0], b = pair[1];
				if (a == null || b == null) continue;
				if (a.isTrigger || b.isTrigger) { Tell(a, a.attachedRigidbody, "OnTriggerExit", b); Tell(b, b.attachedRigidbody, "OnTriggerExit", a); }
				else {
					Tell(a, a.attachedRigidbody, "OnCollisionExit", new Collision { rigidbody = b.attachedRigidbody, collider = b });
					Tell(b, b.attachedRigidbody, "OnCollisionExit", new Collision { rigidbody = a.attachedRigidbody, collider = a });
				}
			}
			contacts = now;
		}

		static long Key(Collider a, Collider b) {
			long x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
		}

		static void Tell(Collider c, Rigidbody body, string message, object arg) {
			if (c.destroyed) return;
			c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (body != null && !body.destroyed && body.gameObject != c.gameObject)
				body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
