// Stand-in for UnityEngine.GUIElement: base of the screen-space GUITexture and GUIText.
namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
	}
}
