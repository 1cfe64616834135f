// Stand-in for UnityEngine.MeshRenderer.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
