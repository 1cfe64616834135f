// Stand-in for UnityEngine.TextAlignment (text alignment).
namespace UnityEngine
{
	public enum TextAlignment { Left, Center, Right }
}
