// Stand-in for Unity's Random (a generator shared by the whole engine).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random(System.Environment.TickCount);
		// 0 to 1, both inclusive.
		public static float value => s_Rng.Next(0x1000001) / (float)0x1000000;
		public static float Range(float min, float max) => min + (max - min) * value;
		// min inclusive, max exclusive; min when they are equal; (max, min] when max < min.
		public static int Range(int min, int max)
		{
			if (min < max) return (int)(min + s_Rng.NextInt64((long)max - min));
			if (min > max) return (int)(max + 1 + s_Rng.NextInt64((long)min - max));
			return min;
		}
	}
}
