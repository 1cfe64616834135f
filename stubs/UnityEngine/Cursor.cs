// Stand-in for UnityEngine.Cursor: the hardware cursor's visibility.
namespace UnityEngine
{
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}
}
