using System.Collections.Generic;
using UnityEngine;

// The host's part of physics in a level (the engine stand-in simulates none): each fixed step, every moving body's
// collider against the other colliders, by their bounds (a sphere against a box). A solid one pushes the body out,
// takes away its speed into the contact (bouncing back above 2 m/s, shared by mass between two bodies) and sends
// OnCollisionEnter/Stay/Exit; a trigger sends OnTriggerEnter/Exit; to both objects, as Unity does.
public class Contacts : MonoBehaviour
{
	public float bounciness = 0.5f;
	HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(), inside = new HashSet<(Collider, Collider)>();

	void FixedUpdate()
	{
		var all = new List<Collider>();
		foreach (Collider c in FindObjectsOfType(typeof(Collider))) if (c.enabled && c.gameObject.layer == 0) all.Add(c); // the UI's are on its own layers
		var nowTouching = new HashSet<(Collider, Collider)>();
		var nowInside = new HashSet<(Collider, Collider)>();
		foreach (Collider body in all) {
			Rigidbody rb = body.attachedRigidbody;
			if (rb == null || rb.isKinematic || body.isTrigger) continue;
			foreach (Collider other in all) {
				if (other.transform.root == body.transform.root || !other.gameObject.activeInHierarchy || !body.gameObject.activeInHierarchy) continue;
				if (nowTouching.Contains((other, body)) || !Overlap(body, other.bounds, out Vector3 normal, out float depth)) continue;
				if (other.isTrigger) {
					if (nowInside.Add((body, other)) && !inside.Contains((body, other))) {
						Send(other, "OnTriggerEnter", body);
						Send(body, "OnTriggerEnter", other);
					}
					continue;
				}
				Rigidbody orb = other.attachedRigidbody;
				bool moving = orb != null && !orb.isKinematic;
				float w1 = 1f / rb.mass, w2 = moving ? 1f / orb.mass : 0f;
				Vector3 rel = rb.velocity - (moving ? orb.velocity : Vector3.zero);
				float into = Vector3.Dot(rel, normal), impulse = 0f;
				rb.position += normal * depth * w1 / (w1 + w2);
				if (moving) orb.position -= normal * depth * w2 / (w1 + w2);
				if (into < 0) {
					impulse = -into * (into < -2f ? 1f + bounciness : 1f) / (w1 + w2);
					rb.velocity += normal * impulse * w1;
					if (moving) orb.velocity -= normal * impulse * w2;
				}
				Vector3 point = other.ClosestPointOnBounds(body.bounds.center);
				string message = touching.Contains((body, other)) ? "OnCollisionStay" : "OnCollisionEnter";
				nowTouching.Add((body, other));
				Send(body, message, new Collision(other, rel, new ContactPoint(point, normal, body, other)) { impactForceSum = normal * impulse });
				Send(other, message, new Collision(body, -rel, new ContactPoint(point, -normal, other, body)) { impactForceSum = -normal * impulse });
			}
		}
		foreach (var pair in touching) if (!nowTouching.Contains(pair)) Leave(pair, "OnCollisionExit", true);
		foreach (var pair in inside) if (!nowInside.Contains(pair)) Leave(pair, "OnTriggerExit", false);
		touching = nowTouching;
		inside = nowInside;
	}

	void Leave((Collider, Collider) pair, string message, bool collision)
	{
		(Collider a, Collider b) = pair;
		if (a == null || b == null) return;
		Send(a, message, collision ? new Collision(b, Vector3.zero) : (object)b);
		Send(b, message, collision ? new Collision(a, Vector3.zero) : (object)a);
	}

	// to the collider's object and to its rigidbody's object
	static void Send(Collider to, string message, object arg)
	{
		to.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		Rigidbody rb = to.attachedRigidbody;
		if (rb != null && rb.gameObject != to.gameObject) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}

	// the body's collider against a box: the direction that pushes it out and how far
	static bool Overlap(Collider body, Bounds box, out Vector3 normal, out float depth)
	{
		Bounds b = body.bounds;
		Vector3 c = b.center;
		normal = Vector3.zero;
		depth = float.MaxValue;
		float r = 0f;
		if (body is SphereCollider) {
			r = b.extents.x;
			Vector3 d = c - Vector3.Min(Vector3.Max(c, box.min), box.max);
			if (d.sqrMagnitude > 1e-10f) {
				normal = d.normalized;
				depth = Mathf.Max(0f, r - d.magnitude);
				return d.magnitude <= r + 0.001f;
			}
			b = new Bounds(c, Vector3.zero); // the centre is inside: out through the nearest face
		}
		for (int i = 0; i < 3; i++) {
			float up = box.max[i] - b.min[i], down = b.max[i] - box.min[i];
			if (up < 0f || down < 0f) return false;
			if (Mathf.Min(up, down) < depth) {
				depth = Mathf.Min(up, down);
				normal = Vector3.zero;
				normal[i] = up <= down ? 1f : -1f;
			}
		}
		depth += r;
		return true;
	}
}
