// Stand-in for UnityEngine.Random: seeded pseudo-random numbers (deterministic runs).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random sRandom = new System.Random(0);

		public static int seed { set { sRandom = new System.Random(value); } }
		/// <summary>
		/// Never returns max; Unity's float Range can.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)sRandom.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max > min ? sRandom.Next(min, max) : min; }
	}
}
