// Stand-in for UnityEngine.GUITexture: a screen-space image (not drawn).
namespace UnityEngine
{
	public sealed class GUITexture : GUIElement
	{
		public Texture texture { get; set; }
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; }
	}
}
