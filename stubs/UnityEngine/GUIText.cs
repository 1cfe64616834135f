// Stand-in for UnityEngine.GUIText: a screen-space text (not drawn).
namespace UnityEngine
{
	/// <summary>
	/// Every property is plain storage, so setting one has no other effect.
	/// </summary>
	public sealed class GUIText : GUIElement
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
		public Vector2 pixelOffset { get; set; }
		public Color color { get; set; } = Color.white;
	}
}
