// Stand-in for UnityEngine.Transform: parent/children, local and world pose.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		Vector3 m_pos, m_scale = Vector3.one;
		Quaternion m_rot = Quaternion.identity;

		internal Transform() { }

		public Vector3 localPosition { get { return m_pos; } set { m_pos = value; } }
		public Quaternion localRotation { get { return m_rot; } set { m_rot = value; } }
		public Vector3 localScale { get { return m_scale; } set { m_scale = value; } }

		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 m = Matrix4x4.TRS(m_pos, m_rot, m_scale);
				return m_parent == null ? m : m_parent.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 position {
			get { return m_parent == null ? m_pos : m_parent.TransformPoint(m_pos); }
			set { m_pos = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return m_parent == null ? m_rot : m_parent.rotation * m_rot; }
			set { m_rot = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 lossyScale {
			get { return m_parent == null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale); }
		}
		public Vector3 localEulerAngles { get { return m_rot.eulerAngles; } set { m_rot = Quaternion.Euler(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }

		/// <summary>Rotates by Euler angles about the local axes.</summary>
		public void Rotate(Vector3 eulerAngles) { m_rot = m_rot * Quaternion.Euler(eulerAngles); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		// --- hierarchy ---
		public Transform parent {
			get { return m_parent; }
			set {
				if (value == m_parent) return;
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				bool was = m_go.activeInHierarchy;
				AttachTo(value);
				position = pos;
				rotation = rot;
				if (value != null) { Vector3 ps = value.lossyScale; scale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z)); }
				m_scale = scale;
				if (was != m_go.activeInHierarchy) Host.ActivationChanged(m_go, !was);
			}
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		/// <summary>Sets the parent without touching the local pose or firing activation messages.</summary>
		internal void AttachTo(Transform p) {
			m_parent?.m_children.Remove(this);
			m_parent = p;
			p?.m_children.Add(this);
		}

		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int GetChildCount() { return m_children.Count; }
		public Transform GetChild(int index) { return m_children[index]; }

		/// <summary>A child by name, or by a path of names ("a/b"), inactive ones too.</summary>
		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				if (part.Length == 0) continue;
				t = t.m_children.Find(c => c.m_go.m_name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
	}
}
