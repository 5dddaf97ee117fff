// Stand-in for Unity's rendering objects (Mesh, Shader, Material, Renderer, MeshFilter, Light, GUITexture, ParticleEmitter): they hold their values, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }

	public class Mesh : Object
	{
		// Arrays are copied in and out, as Unity's are, so a copy of a mesh may share them.
		Vector3[] m_vertices = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		Color[] m_colors = new Color[0];
		int[] m_triangles = new int[0];
		public Bounds bounds;

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
		public Vector3[] vertices { get { return Copy(m_vertices); } set { m_vertices = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_uv); } set { m_uv = Copy(value); } }
		public Color[] colors { get { return Copy(m_colors); } set { m_colors = Copy(value); } }
		public int[] triangles {
			get { return Copy(m_triangles); }
			set {
				foreach (int i in value ?? new int[0])
					if (i < 0 || i >= m_vertices.Length) throw new ArgumentException("Mesh.triangles: some indices reference out of bounds vertices");
				m_triangles = Copy(value);
			}
		}
		public int vertexCount { get { return m_vertices.Length; } }

		public void Clear() { Clear(true); }
		public void Clear(bool keepVertexLayout)
		{
			m_vertices = new Vector3[0];
			m_uv = new Vector2[0]; m_colors = new Color[0]; m_triangles = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_vertices[0], Vector3.zero);
			foreach (Vector3 v in m_vertices) b.Encapsulate(v);
			bounds = b;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		internal static readonly Dictionary<string, object> s_globals = new Dictionary<string, object>();
		public static int globalMaximumLOD = int.MaxValue;
		public int renderQueue = 2000;

		// Every shader name is known: the stand-in has no shader files to miss.
		public static Shader Find(string name)
		{
			if (!s_shaders.TryGetValue(name, out Shader s)) {
				s = new Shader { name = name };
				if (name.Contains("Transparent") || name.Contains("Particles") || name.StartsWith("GUI")) s.renderQueue = 3000;
				s_shaders[name] = s;
			}
			return s;
		}
		public static void SetGlobalTexture(string propertyName, Texture tex) { s_globals[propertyName] = tex; }
	}

	public class Material : Object
	{
		Dictionary<string, object> m_props = new Dictionary<string, object>();
		int m_queue = -1;
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_queue = source.m_queue;
			m_props = new Dictionary<string, object>(source.m_props);
		}

		public int renderQueue { get { return m_queue >= 0 || shader == null ? m_queue : shader.renderQueue; } set { m_queue = value; } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		T Get<T>(string key, T def) { return m_props.TryGetValue(key, out object v) && v is T t ? t : def; }
		public void SetColor(string propertyName, Color color) { m_props[propertyName] = color; }
		public void SetTexture(string propertyName, Texture texture) { m_props[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetFloat(string propertyName, float value) { m_props[propertyName] = value; }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_props[propertyName + "_ST.offset"] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "_ST.offset", Vector2.zero); }

		internal override Object EngineClone()
		{
			Material m = (Material)base.EngineClone();
			m.m_props = new Dictionary<string, object>(m_props);
			return m;
		}
	}

	public class Renderer : Component
	{
		Material[] m_shared = new Material[0];
		bool m_instanced;
		public bool enabled = true;

		public Material sharedMaterial {
			get { return m_shared.Length > 0 ? m_shared[0] : null; }
			set { if (m_shared.Length == 0) m_shared = new Material[1]; else m_shared = (Material[])m_shared.Clone(); m_shared[0] = value; m_instanced = false; }
		}
		public Material[] sharedMaterials {
			get { return (Material[])m_shared.Clone(); }
			set { m_shared = value == null ? new Material[0] : (Material[])value.Clone(); m_instanced = false; }
		}
		// The first access makes copies of the shared materials that belong to this renderer only.
		public Material material {
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; m_instanced = true; }
		}
		void Instance()
		{
			if (m_instanced) return;
			m_shared = (Material[])m_shared.Clone();
			for (int i = 0; i < m_shared.Length; i++)
				if (m_shared[i] != null) m_shared[i] = new Material(m_shared[i]) { name = m_shared[i].name + " (Instance)" };
			m_instanced = true;
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Light : Behaviour
	{
		public float intensity = 1f, shadowStrength = 1f;
	}

	// A GUI element placed in viewport coordinates by its transform (position 0..1, scale as a fraction of the screen).
	public class GUITexture : Behaviour
	{
		public Rect pixelInset;

		public Rect GetScreenRect(Camera camera)
		{
			Rect view = camera != null ? camera.pixelRect : new Rect(0, 0, Screen.width, Screen.height);
			Vector3 p = transform.position, s = transform.localScale;
			float w = s.x * view.width + pixelInset.width, h = s.y * view.height + pixelInset.height;
			float x = view.x + p.x * view.width - s.x * view.width * 0.5f + pixelInset.x;
			float y = view.y + p.y * view.height - s.y * view.height * 0.5f + pixelInset.y;
			return new Rect(x, y, w, h);
		}
		public bool HitTest(Vector3 screenPosition, Camera camera)
		{
			return enabled && gameObject.activeInHierarchy && GetScreenRect(camera).Contains(new Vector2(screenPosition.x, screenPosition.y));
		}
	}

	// Legacy particles: nothing is simulated.
	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}
}
