// Stand-in for Unity's immediate-mode GUI, GUILayout, Gizmos and Profiler: nothing is drawn, no control is ever pressed.
namespace UnityEngine
{
	public static class GUI
	{
		public static Color color = Color.white;
		public static bool enabled = true;
		public static bool Button(Rect position, string text) { return false; }
		public static void Label(Rect position, string text) { }
		public static void Box(Rect position, string text) { }
	}

	public static class GUILayout
	{
		public static bool Button(string text) { return false; }
		public static void Label(string text) { }
		public static void Space(float pixels) { }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class Profiler
	{
		public static bool enabled;
		// A plain estimate: the bytes of the pixels, mesh arrays or samples the object holds.
		public static int GetRuntimeMemorySize(Object o)
		{
			if (o is Texture t) return t.PixelBytes();
			if (o is Mesh m) return m.vertexCount * (12 + 12 + 8 + 8 + 16) + m.triangles.Length * 2;
			if (o is AudioClip c) return c.samples * c.channels * 2;
			return o == null ? 0 : 64;
		}
	}
}
