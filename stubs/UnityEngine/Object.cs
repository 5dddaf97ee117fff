// Stand-in for UnityEngine.Object (lifetime, Instantiate, Destroy, Find) and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal static int s_nextId;
		internal int m_id = ++s_nextId;
		internal string m_name = "";
		internal bool m_destroyed, m_destroyQueued;

		public Object() {
			if (!(this is GameObject) && !(this is Component)) Host.TrackAsset(this);
		}

		public string name {
			get { return this is Component c && c.m_go != null ? c.m_go.m_name : m_name; }
			set { if (this is Component c && c.m_go != null) c.m_go.m_name = value; else m_name = value; }
		}
		public HideFlags hideFlags { get; set; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o == null ? m_destroyed : o is Object x && this == x; }
		public override int GetHashCode() { return m_id; }

		/// <summary>Copy of a non-scene object (Material, Mesh, Texture...); Material and Texture override it where deep state needs copying.</summary>
		internal virtual Object EngineClone() { return (Object)MemberwiseClone(); }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Cloner.Clone(original, position, rotation);
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) {
			if (IsNull(obj)) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
			Host.QueueDestroy(obj, Time.time + t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) {
			if (!IsNull(obj)) Host.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.m_go;
			if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
		}

		public static Object FindObjectOfType(Type type) {
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type) {
			var list = new List<Object>();
			foreach (GameObject go in Host.objects.ToArray()) {
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.m_components) if (type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}
	}

	public class ScriptableObject : Object {
		public static ScriptableObject CreateInstance(Type type) {
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Messages.Call(so, "Awake");
			Messages.Call(so, "OnEnable");
			return so;
		}
	}

	/// <summary>Instantiate's deep copy: a GameObject hierarchy with its components' serialized fields, references
	/// into the copied hierarchy remapped to the copy.</summary>
	static class Cloner {
		public static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.m_go;
			if (srcRoot == null) {
				Object o = original.EngineClone();
				o.m_name = original.m_name + "(Clone)";
				o.m_id = ++Object.s_nextId;
				o.m_destroyQueued = false;
				Host.TrackAsset(o);
				return o;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = null;
			Host.Defer(() => {
				root = CopyTree(srcRoot, null, map);
				root.m_name = srcRoot.m_name + "(Clone)";
				Transform t = root.transform, st = srcRoot.transform;
				t.localPosition = position ?? st.position;
				t.localRotation = rotation ?? st.rotation;
				t.localScale = st.localScale;
				foreach (var pair in new List<KeyValuePair<object, object>>(map))
					if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
				if (root.activeInHierarchy) Host.ActivationChanged(root, true);
			});
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map) {
			var go = new GameObject(src.m_name);
			map[src] = go;
			go.m_active = src.m_active;
			go.m_tag = src.m_tag;
			go.layer = src.layer;
			go.hideFlags = src.hideFlags;
			Transform t = go.transform, st = src.transform;
			map[st] = t;
			if (parent != null) t.AttachTo(parent);
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (Component c in src.m_components) {
				if (c is Transform) continue;
				Component nc = go.CreateComponent(c.GetType());
				if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
				map[c] = nc;
			}
			foreach (Transform child in st.m_children) CopyTree(child.m_go, t, map);
			return go;
		}

		// Scripts: Unity's serialized fields (public or [SerializeField], not static/readonly/[NonSerialized]).
		// Engine components: all their state.
		static void CopyFields(Component src, Component dst, Dictionary<object, object> map) {
			bool engine = IsEngineType(src.GetType());
			for (Type t = src.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (engine) f.SetValue(dst, CopyEngineValue(f.GetValue(src), map));
					else if (IsSerialized(f) && SerializableType(f.FieldType)) f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
				}
			}
			dst.EngineCopied(src);
		}

		static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		// A new script's null serialized fields get what Unity's serializer gives them: "", empty arrays and lists,
		// new instances of the game's [Serializable] classes.
		internal static void InitSerialized(Component c) {
			if (IsEngineType(c.GetType())) return;
			for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!IsSerialized(f) || !SerializableType(f.FieldType) || f.GetValue(c) != null) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(c, "");
					else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (!typeof(Object).IsAssignableFrom(ft) && !IsEngineType(ft) && !ft.IsValueType
						&& ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
						f.SetValue(c, Activator.CreateInstance(ft, true));
				}
		}

		static bool IsSerialized(FieldInfo f) {
			return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		static bool SerializableType(Type t) {
			if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (IsEngineType(t)) return true; // Vector3, Color, AnimationCurve, LayerMask...
			// the game's own [Serializable] classes and structs (not object, Hashtable, delegates...)
			return t.Assembly != typeof(object).Assembly && !t.IsAbstract && !t.IsInterface && !t.IsGenericType
				&& (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth) {
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || IsEngineType(v.GetType()) && v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			Type t = v.GetType();
			if (IsEngineType(t)) return CopyEngineValue(v, map);
			if (depth > 7) return null;
			if (v is Array a) {
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (v is IList l && t.IsGenericType) {
				var nl = (IList)Activator.CreateInstance(t);
				foreach (object e in l) nl.Add(CopyValue(e, map, depth + 1));
				return nl;
			}
			object copy = t.IsValueType ? v : Activator.CreateInstance(t, true);
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f) && SerializableType(f.FieldType)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
			return copy;
		}

		// Engine state: Objects remapped, collections and engine-internal objects (AnimationState, AnimationCurve...)
		// copied once each (so back-references stay inside the copy), anything else shared.
		static object CopyEngineValue(object v, Dictionary<object, object> map) {
			if (v == null || v is string || v is Delegate || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v.GetType().IsValueType) return v;
			if (map.TryGetValue(v, out object m)) return m;
			if (v is Object) return v;
			Type t = v.GetType();
			if (v is Array a) {
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyEngineValue(a.GetValue(i), map), i);
				return na;
			}
			if (t.IsGenericType && (v is IList || v is IDictionary)) {
				object nc = Activator.CreateInstance(t);
				map[v] = nc;
				if (v is IList l) foreach (object e in l) ((IList)nc).Add(CopyEngineValue(e, map));
				else foreach (DictionaryEntry e in (IDictionary)v) ((IDictionary)nc)[CopyEngineValue(e.Key, map)] = CopyEngineValue(e.Value, map);
				return nc;
			}
			if (!IsEngineType(t)) return v;
			object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			map[v] = copy;
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(copy, CopyEngineValue(f.GetValue(v), map));
			return copy;
		}
	}
}
