// Stand-in for UnityEngine.MeshFilter: holds the mesh of a renderer.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		internal Mesh sharedMesh;

		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
	}
}
