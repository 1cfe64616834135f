// Stand-in for UnityEngine.Time: game time advanced by Host.Frame in fixed steps.
namespace UnityEngine
{
	public static class Time
	{
		static float sTimeScale = 1f;
		static double sTime, sUnscaledTime;

		public static float time { get { return (float)sTime; } }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get { return (float)sUnscaledTime; } }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Follows the stepped unscaled clock here, not wall time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get { return sTimeScale; } set { sTimeScale = value < 0f ? 0f : value; } }

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			sUnscaledTime += step;
			deltaTime = step * sTimeScale;
			sTime += (double)step * sTimeScale;
		}

		internal static void Reset()
		{
			sTime = sUnscaledTime = 0;
			deltaTime = unscaledDeltaTime = 0f;
			frameCount = 0;
			sTimeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
