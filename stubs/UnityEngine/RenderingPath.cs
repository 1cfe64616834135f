// Stand-in for UnityEngine.RenderingPath (camera rendering paths).
namespace UnityEngine
{
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }
}
