// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour, and the reflection that finds message methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject m_go;
		internal bool m_awoken, m_live;

		public GameObject gameObject { get { return m_go; } }
		public Transform transform { get { return m_go?.transform; } }
		public string tag { get { return m_go.tag; } set { m_go.tag = value; } }
		public bool CompareTag(string tag) { return m_go.CompareTag(tag); }

		/// <summary>Hooks for engine components (AudioSource, Animation): the component became live (first on an active object, and each
		/// time it is enabled/activated again) or stopped being live; and after Instantiate copied its fields.</summary>
		internal virtual void EngineEnable() { }
		internal virtual void EngineDisable() { }
		internal virtual void EngineCopied(Component source) { }

		public Component GetComponent(Type type) { return m_go.GetComponent(type); }
		public T GetComponent<T>() { return m_go.GetComponent<T>(); }
		public Component GetComponentInChildren(Type type) { return m_go.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return m_go.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type) { return m_go.GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_go.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_go.GetComponentsInChildren<T>(includeInactive); }

		public AudioSource audio { get { return m_go.audio; } }
		public Rigidbody rigidbody { get { return m_go.rigidbody; } }
		public Collider collider { get { return m_go.collider; } }
		public Renderer renderer { get { return m_go.renderer; } }
		public Light light { get { return m_go.light; } }
		public Camera camera { get { return m_go.camera; } }
		public Animation animation { get { return m_go.animation; } }
		public GUITexture guiTexture { get { return m_go.guiTexture; } }

		public void SendMessage(string methodName) { m_go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_go.SendMessage(methodName, value); }
	}

	public class Behaviour : Component {
		internal bool m_enabled = true;
		public bool enabled {
			get { return m_enabled; }
			set {
				if (m_enabled == value) return;
				m_enabled = value;
				if (m_go != null && m_go.activeInHierarchy && !m_destroyed) { if (value) Host.Wake(this); else Host.Sleep(this); }
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool m_started;
		internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			MethodInfo m = Messages.Find(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Coroutine.Start(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { foreach (Coroutine c in m_coroutines.ToArray()) if (c.m_method == methodName) c.Stop(); }
		public void StopAllCoroutines() { foreach (Coroutine c in m_coroutines.ToArray()) c.Stop(); }

		public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, -1f); }
	}

	/// <summary>Message methods by name, found by reflection like Unity: public or private, the most derived
	/// declaration wins (a derived class's method hides the base's; an override is one method).</summary>
	static class Messages {
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name) {
			if (cache.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && (found == null || m.GetParameters().Length == 0)) found = m;
				if (found != null) break;
			}
			return cache[(type, name)] = found;
		}

		/// <summary>Calls the message if the object has it; exceptions are logged like Unity does. Returns the routine
		/// when the method is a coroutine (Start can be).</summary>
		internal static object Call(Object target, string name, object arg = null) {
			MethodInfo m = Find(target.GetType(), name);
			if (m == null) return null;
			try {
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e, target);
			} catch (ArgumentException e) {
				Debug.LogException(e, target);
			}
			return null;
		}

		internal static bool Send(MonoBehaviour mb, string name, object arg) {
			if (Find(mb.GetType(), name) == null) return false;
			if (Call(mb, name, arg) is IEnumerator e) Coroutine.Start(mb, e, null);
			return true;
		}
	}
}
