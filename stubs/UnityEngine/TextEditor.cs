// Stand-in for UnityEngine.TextEditor: selection and copy of a text; Copy puts the selection on the stand-in's clipboard.
namespace UnityEngine
{
	public class TextEditor
	{
		int mSelectStart, mSelectEnd;

		// The last text copied by any TextEditor.
		public static string clipboard { get; private set; } = "";

		public GUIContent content { get; set; } = new GUIContent();

		public void SelectAll() { mSelectStart = 0; mSelectEnd = (content.text ?? "").Length; }
		public void Copy()
		{
			string t = content.text ?? "";
			int from = System.Math.Min(mSelectStart, t.Length), to = System.Math.Min(mSelectEnd, t.Length);
			if (to > from) clipboard = t.Substring(from, to - from);
		}
	}
}
