// Stand-in for Unity's immediate-mode GUILayout, Gizmos and Profiler: nothing is drawn, no control is ever pressed.
namespace UnityEngine
{
	public static class GUILayout
	{
		public static bool Button(string text) { return false; }
	}

	public static class Gizmos
	{
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public static class Profiler
	{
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
