// Stand-in for UnityEngine.GUISkin: the styles IMGUI controls use by default.
namespace UnityEngine
{
	public sealed class GUISkin : Object
	{
		public GUISettings settings { get; } = new GUISettings();
		public GUIStyle textArea { get; set; } = new GUIStyle();
	}
}
