// Stand-in for UnityEngine.Random: seeded pseudo-random numbers (deterministic runs).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random sRandom = new System.Random(0);

		public static int seed { set { sRandom = new System.Random(value); } }
		public static float value { get { return (float)sRandom.NextDouble(); } }
		public static float Range(float min, float max) { return min + (float)sRandom.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : sRandom.Next(min, max); }
		public static Vector2 insideUnitCircle
		{
			get { float a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
		}
	}
}
