// Stand-in for UnityEngine.Screen: a fixed-size screen (1280x720 unless the host sets it).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static int sleepTimeout { get; set; }
	}
}
