// Stand-in for UnityEngine.GUIStyleState: a style's look in one state.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}
}
