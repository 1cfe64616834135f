// Stand-in for UnityEngine.TextMesh: 3D text; nothing is drawn, but its size is estimated from the text for Renderer.bounds.
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
		public bool richText { get; set; } = true;
		public Color color { get; set; } = Color.white;
		public TextAnchor anchor { get; set; }

		// A line is characterSize * size/10 high (size 13 when fontSize is 0) and a character half as wide; an empty text is one line.
		internal Vector3 LocalSize()
		{
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = System.Math.Max(longest, l.Length);
			float h = characterSize * (fontSize > 0 ? fontSize : 13) * 0.1f;
			return new Vector3(longest * h * 0.5f, h + (lines.Length - 1) * h * lineSpacing, 0f);
		}

		// The box centre relative to the anchor point.
		internal Vector3 LocalCenter()
		{
			Vector3 s = LocalSize();
			int col = (int)anchor % 3, row = (int)anchor / 3;
			return new Vector3((1 - col) * s.x * 0.5f, (row - 1) * s.y * 0.5f, 0f);
		}
	}
}
