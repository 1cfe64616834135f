// Stand-in for UnityEngine.GUIStyle: how an IMGUI control would look (nothing is drawn).
namespace UnityEngine
{
	public class GUIStyle
	{
		public GUIStyleState normal { get; } = new GUIStyleState();
		public Font font { get; set; }
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }
		public bool wordWrap { get; set; }
	}
}
