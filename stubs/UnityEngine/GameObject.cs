// Stand-in for UnityEngine.GameObject: components, activation, tags and layers, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_active = true, m_dontDestroy, m_dying;
		internal string m_tag = "Untagged";
		readonly Transform m_transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			m_name = name;
			m_transform = (Transform)CreateComponent(typeof(Transform));
			Host.objects.Add(this);
		}
		public GameObject(string name, params Type[] components) : this(name) {
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag {
			get { return m_tag; }
			set { m_tag = value; }
		}
		public bool CompareTag(string tag) { return m_tag == tag; }

		// --- activation ---
		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy {
			get {
				for (Transform t = m_transform; t != null; t = t.m_parent) if (!t.m_go.m_active || t.m_go.m_dying) return false;
				return !m_destroyed;
			}
		}
		/// <summary>Unity 3.x: reads activeInHierarchy, writes SetActive.</summary>
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value) {
			if (m_active == value) return;
			bool was = activeInHierarchy;
			m_active = value;
			if (was != activeInHierarchy) Host.ActivationChanged(this, !was);
		}
		public void SetActiveRecursively(bool state) {
			if (!state && activeInHierarchy) { m_active = false; Host.ActivationChanged(this, false); }
			SetFlags(state);
			if (state && activeInHierarchy) Host.ActivationChanged(this, true); // waking is idempotent
		}
		void SetFlags(bool state) {
			m_active = state;
			foreach (Transform c in m_transform.m_children) c.m_go.SetFlags(state);
		}

		// --- components ---
		internal Component CreateComponent(Type t) {
			var c = (Component)Activator.CreateInstance(t, true);
			Cloner.InitSerialized(c);
			c.m_go = this;
			m_components.Add(c);
			return c;
		}

		public Component AddComponent(Type componentType) {
			if (m_destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (!r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			if (typeof(Transform).IsAssignableFrom(componentType) && GetComponent(componentType) != null) return null;
			Component c = CreateComponent(componentType);
			if (activeInHierarchy) Host.Wake(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) {
			foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponentInChildren(Type type) {
			Component[] all = GetComponentsInChildren(type, false);
			return all.Length > 0 ? all[0] : null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) {
			var list = new List<Component>();
			Collect(type, includeInactive, list);
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
		}
		void Collect(Type type, bool includeInactive, List<Component> list) {
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
			foreach (Transform t in m_transform.m_children) t.m_go.Collect(type, includeInactive, list);
		}

		// Unity 3.x shortcuts
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		// --- messages ---
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			bool found = false;
			foreach (Component c in m_components.ToArray())
				if (c is MonoBehaviour mb && !c.m_destroyed) found |= Messages.Send(mb, methodName, value);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// --- finding ---
		public static GameObject Find(string name) {
			if (name.Contains("/")) {
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in Host.objects)
					if (go.m_transform.m_parent == null && go.m_name == parts[0] && go.activeInHierarchy) {
						if (parts.Length == 1) return go;
						Transform t = go.m_transform.Find(parts[1]);
						if (t != null && t.m_go.activeInHierarchy) return t.m_go;
					}
				return null;
			}
			foreach (GameObject go in Host.objects) if (go.m_name == name && go.activeInHierarchy) return go;
			return null;
		}
	}
}
