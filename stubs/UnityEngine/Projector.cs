// Stand-in for UnityEngine.Projector: projects a material (nothing is drawn).
namespace UnityEngine
{
	public sealed class Projector : Behaviour
	{
		public Material material { get; set; }
	}
}
