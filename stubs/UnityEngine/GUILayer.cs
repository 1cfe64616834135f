// Stand-in for UnityEngine.GUILayer: the camera component that shows GUITextures and GUITexts.
namespace UnityEngine
{
	public sealed class GUILayer : Behaviour
	{
	}
}
