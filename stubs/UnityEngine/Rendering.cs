// Stand-in for Unity's rendering objects (Mesh, Shader, Material, Renderer, MeshFilter, Light, GUITexture, ParticleEmitter): they hold their values, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
	public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }

	public class Mesh : Object
	{
		// Arrays are copied in and out, as Unity's are, so a copy of a mesh may share them.
		Vector3[] m_vertices = new Vector3[0], m_normals = new Vector3[0];
		Vector2[] m_uv = new Vector2[0], m_uv2 = new Vector2[0];
		Color[] m_colors = new Color[0];
		Vector4[] m_tangents = new Vector4[0];
		int[] m_triangles = new int[0];
		public Bounds bounds;

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
		public Vector3[] vertices { get { return Copy(m_vertices); } set { m_vertices = Copy(value); } }
		public Vector3[] normals { get { return Copy(m_normals); } set { m_normals = Copy(value); } }
		public Vector4[] tangents { get { return Copy(m_tangents); } set { m_tangents = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_uv); } set { m_uv = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(m_uv2); } set { m_uv2 = Copy(value); } }
		public Color[] colors { get { return Copy(m_colors); } set { m_colors = Copy(value); } }
		public Color32[] colors32 { get { return Array.ConvertAll(m_colors, c => (Color32)c); } set { m_colors = value == null ? new Color[0] : Array.ConvertAll(value, c => (Color)c); } }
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
			m_vertices = new Vector3[0]; m_normals = new Vector3[0]; m_tangents = new Vector4[0];
			m_uv = new Vector2[0]; m_uv2 = new Vector2[0]; m_colors = new Color[0]; m_triangles = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_vertices[0], Vector3.zero);
			foreach (Vector3 v in m_vertices) b.Encapsulate(v);
			bounds = b;
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_vertices.Length];
			for (int t = 0; t + 2 < m_triangles.Length; t += 3) {
				int a = m_triangles[t], b = m_triangles[t + 1], c = m_triangles[t + 2];
				Vector3 f = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
				n[a] += f; n[b] += f; n[c] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_normals = n;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		internal static readonly Dictionary<string, object> s_globals = new Dictionary<string, object>();
		public static int globalMaximumLOD = int.MaxValue;
		public int maximumLOD = int.MaxValue;
		public int renderQueue = 2000;
		public bool isSupported { get { return true; } }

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
		public static void SetGlobalColor(string propertyName, Color color) { s_globals[propertyName] = color; }
		public static void SetGlobalFloat(string propertyName, float value) { s_globals[propertyName] = value; }
		public static void SetGlobalVector(string propertyName, Vector4 vec) { s_globals[propertyName] = vec; }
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
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		T Get<T>(string key, T def) { return m_props.TryGetValue(key, out object v) && v is T t ? t : def; }
		public bool HasProperty(string propertyName) { return m_props.ContainsKey(propertyName); }
		public void SetColor(string propertyName, Color color) { m_props[propertyName] = color; }
		// A colour the shader's defaults would give: white.
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public void SetTexture(string propertyName, Texture texture) { m_props[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetFloat(string propertyName, float value) { m_props[propertyName] = value; }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public void SetVector(string propertyName, Vector4 vector) { m_props[propertyName] = vector; }
		public Vector4 GetVector(string propertyName) { return Get(propertyName, Vector4.zero); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_props[propertyName + "_ST.offset"] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "_ST.offset", Vector2.zero); }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_props[propertyName + "_ST.scale"] = scale; }
		public Vector2 GetTextureScale(string propertyName) { return Get(propertyName + "_ST.scale", Vector2.one); }
		public void CopyPropertiesFromMaterial(Material mat) { m_props = new Dictionary<string, object>(mat.m_props); }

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
		public bool castShadows = true, receiveShadows = true;
		public int lightmapIndex = -1;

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
		public Material[] materials {
			get { Instance(); return sharedMaterials; }
			set { sharedMaterials = value; m_instanced = true; }
		}
		void Instance()
		{
			if (m_instanced) return;
			m_shared = (Material[])m_shared.Clone();
			for (int i = 0; i < m_shared.Length; i++)
				if (m_shared[i] != null) m_shared[i] = new Material(m_shared[i]) { name = m_shared[i].name + " (Instance)" };
			m_instanced = true;
		}

		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		// World-space box around the mesh (MeshFilter) or a point at the transform when there is none.
		public Bounds bounds {
			get {
				MeshFilter f = GetComponent<MeshFilter>();
				Mesh m = f != null ? f.sharedMesh : null;
				if (m == null) return new Bounds(transform.position, Vector3.zero);
				return Physics.WorldBox(transform, m.bounds.center, m.bounds.size);
			}
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		bool m_instanced;
		public Mesh mesh {
			get {
				if (!m_instanced && sharedMesh != null) { Mesh m = (Mesh)Instantiate(sharedMesh); m.name = sharedMesh.name + " Instance"; sharedMesh = m; }
				m_instanced = true;
				return sharedMesh;
			}
			set { sharedMesh = value; m_instanced = true; }
		}
	}

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f, range = 10f, spotAngle = 30f, shadowStrength = 1f;
		public LightShadows shadows = LightShadows.None;
		public int cullingMask = -1;
	}

	// A GUI element placed in viewport coordinates by its transform (position 0..1, scale as a fraction of the screen).
	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;

		public Rect GetScreenRect() { return GetScreenRect(null); }
		public Rect GetScreenRect(Camera camera)
		{
			Rect view = camera != null ? camera.pixelRect : new Rect(0, 0, Screen.width, Screen.height);
			Vector3 p = transform.position, s = transform.localScale;
			float w = s.x * view.width + pixelInset.width, h = s.y * view.height + pixelInset.height;
			float x = view.x + p.x * view.width - s.x * view.width * 0.5f + pixelInset.x;
			float y = view.y + p.y * view.height - s.y * view.height * 0.5f + pixelInset.y;
			return new Rect(x, y, w, h);
		}
		public bool HitTest(Vector3 screenPosition) { return HitTest(screenPosition, null); }
		public bool HitTest(Vector3 screenPosition, Camera camera)
		{
			return enabled && gameObject.activeInHierarchy && GetScreenRect(camera).Contains(new Vector2(screenPosition.x, screenPosition.y));
		}
	}

	// Legacy particles: the emitter counts what it would emit, nothing is simulated.
	public class ParticleEmitter : Component
	{
		public bool emit = true, enabled = true, useWorldSpace = true;
		public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3f, maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
		internal int m_count;
		public int particleCount { get { return m_count; } }
		public void Emit() { m_count += (int)Random.Range(minEmission, maxEmission); }
		public void Emit(int count) { m_count += count; }
		public void ClearParticles() { m_count = 0; }
	}
}
