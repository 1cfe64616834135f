// Stand-in for UnityEngine.CameraClearFlags (how a camera clears its view).
namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
}
