// Stand-in for UnityEngine.Skybox: a camera's own skybox material.
namespace UnityEngine
{
	public sealed class Skybox : Behaviour
	{
		public Material material { get; set; }
	}
}
