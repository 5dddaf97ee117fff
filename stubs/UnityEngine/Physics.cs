// Stand-in for Unity's physics (Rigidbody, colliders, Collision, RaycastHit, Physics): bodies hold their values and
// move by their velocity on fixed steps; forces change velocity by ForceMode; rays hit enabled Box and Sphere colliders.
// No collisions are simulated: the host delivers them with SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
	[Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

	public class Rigidbody : Component
	{
		Vector3 m_velocity, m_angularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
		public bool isKinematic, useGravity = true;
		public RigidbodyConstraints constraints;
		public Vector3 centerOfMass;

		public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }
		public Vector3 angularVelocity { get { return m_angularVelocity; } set { m_angularVelocity = value; } }
		public bool freezeRotation {
			get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
			set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
		}
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

		public void WakeUp() { }

		// Velocity change of a force applied over one fixed step.
		Vector3 Change(Vector3 f, ForceMode mode, float m)
		{
			switch (mode) {
			case ForceMode.Force: return f * Time.fixedDeltaTime / m;
			case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
			case ForceMode.Impulse: return f / m;
			default: return f;
			}
		}
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) velocity = m_velocity + Change(force, mode, mass); }
		public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }
		// Rotational inertia is taken as the mass (a unit body).
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque(Vector3 torque, ForceMode mode) { if (!isKinematic) angularVelocity = m_angularVelocity + Change(torque, mode, mass); }
		public void AddTorque(float x, float y, float z, ForceMode mode) { AddTorque(new Vector3(x, y, z), mode); }
		public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}
		// Pushes away from the explosion (seen upwardsModifier lower), falling off linearly to nothing at radius.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force); }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 center = worldCenterOfMass, d = center - explosionPosition;
			float dist = d.magnitude, scale = 1f;
			if (explosionRadius > 0) {
				if (dist > explosionRadius) return;
				scale = 1f - dist / explosionRadius;
			}
			Vector3 dir = (center - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
			AddForce(dir * explosionForce * scale, mode);
		}

		internal void Step(float dt)
		{
			if (isKinematic) return;
			Vector3 v = m_velocity;
			if (useGravity) v += Physics.gravity * dt;
			v *= Mathf.Clamp01(1f - drag * dt);
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
			m_velocity = v;
			transform.position += v * dt;
			Vector3 w = Vector3.ClampMagnitude(m_angularVelocity * Mathf.Clamp01(1f - angularDrag * dt), maxAngularVelocity);
			if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
			if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
			if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
			m_angularVelocity = w;
			if (w.sqrMagnitude > 0) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Vector3 center;

		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; }
				return null;
			}
		}
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal virtual bool Hit(Ray ray, out float distance, out Vector3 normal) { distance = 0; normal = Vector3.zero; return false; }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (!Hit(ray, out float d, out Vector3 n) || d > distance) return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = this };
			return true;
		}
		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = bounds;
			return Vector3.Min(Vector3.Max(position, b.min), b.max);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
		public override Bounds bounds { get { return Physics.WorldBox(transform, center, size); } }

		// Slab test in the box's own space (the ray's parameter is the same there); rays starting inside miss.
		internal override bool Hit(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0; normal = Vector3.zero;
			Matrix4x4 w2l = transform.worldToLocalMatrix;
			Vector3 o = w2l.MultiplyPoint3x4(ray.origin), d = w2l.MultiplyVector(ray.direction);
			Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1; float sign = 0;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(d[i]) < 1e-12f) {
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				float near = Math.Min(t1, t2);
				if (near > tmin) { tmin = near; axis = i; sign = d[i] > 0 ? -1 : 1; }
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			if (axis < 0 || tmin > tmax || tmin < 0) return false;
			distance = tmin;
			normal = new Vector3(w2l[axis, 0], w2l[axis, 1], w2l[axis, 2]).normalized * sign;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
		public override Bounds bounds { get { float r = WorldRadius; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f); } }

		internal override bool Hit(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0; normal = Vector3.zero;
			Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
			if (q < 0) return false;
			float disc = b * b - q;
			if (disc < 0 || b > 0) return false;
			distance = -b - (float)Math.Sqrt(disc);
			normal = (ray.GetPoint(distance) - c).normalized;
			return true;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
		public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
		{
			this.point = point; this.normal = normal; this.thisCollider = thisCollider; this.otherCollider = otherCollider;
		}
	}

	// What OnCollisionEnter/Stay/Exit receive: the other collider and the contacts; made by the host.
	public class Collision
	{
		public Collision(Collider other, Vector3 relativeVelocity, params ContactPoint[] contacts)
		{
			collider = other; this.relativeVelocity = relativeVelocity; this.contacts = contacts ?? new ContactPoint[0];
		}
		public Collider collider { get; }
		public Vector3 relativeVelocity { get; }
		// The summed impact of the contacts (Unity 3.x); the host sets it when it delivers a collision.
		public Vector3 impactForceSum { get; set; }
		public ContactPoint[] contacts { get; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		// Called by the host after each fixed step.
		internal static void HostFixedStep(float dt)
		{
			foreach (Rigidbody r in Object.FindObjectsOfType(typeof(Rigidbody))) r.Step(dt);
		}

		internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
		{
			Matrix4x4 m = t.localToWorldMatrix;
			Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(m.MultiplyPoint3x4(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
			return b;
		}

		// Every hit of enabled colliders on active objects in the layer mask, nearest first.
		static List<RaycastHit> Cast(Ray ray, float distance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider))) {
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.Raycast(ray, out RaycastHit hit, distance)) hits.Add(hit);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Cast(ray, distance, layerMask).ToArray(); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return RaycastAll(new Ray(origin, direction), distance, layerMask); }
	}
}
