// Stand-in for UnityEngine.Time: game time advanced by Host.Frame in fixed steps.
namespace UnityEngine
{
	public static class Time
	{
		static float sTimeScale = 1f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time; } }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get { return sTimeScale; } set { sTimeScale = value < 0f ? 0f : value; } }

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			unscaledTime += step;
			deltaTime = step * sTimeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
			frameCount = 0;
			sTimeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
