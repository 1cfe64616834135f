// Stand-in for UnityEngine.ParticleSystemRenderer.
namespace UnityEngine
{
	public class ParticleSystemRenderer : Renderer
	{
	}
}
