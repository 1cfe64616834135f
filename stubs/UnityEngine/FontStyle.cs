// Stand-in for UnityEngine.FontStyle (font styles).
namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}
