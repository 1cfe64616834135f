// Stand-in for UnityEngine.GUIContent: what an IMGUI control shows.
namespace UnityEngine
{
	public class GUIContent
	{
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }

		public string text { get; set; } = "";
	}
}
