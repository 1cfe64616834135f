// Stand-in for UnityEngine.Mesh: plain vertex data; its bounds follow the vertices.
namespace UnityEngine
{
	/// <summary>
	/// Bounds are recomputed only when vertices are set, and no vertices give a zero box.
	/// </summary>
	public sealed class Mesh : Object
	{
		Vector3[] mVertices = new Vector3[0];

		public Vector3[] vertices
		{
			get { return (Vector3[])mVertices.Clone(); }
			set
			{
				mVertices = value ?? new Vector3[0];
				Vector3 min = Vector3.zero, max = Vector3.zero;
				for (int i = 0; i < mVertices.Length; i++)
				{
					min = i == 0 ? mVertices[i] : Vector3.Min(min, mVertices[i]);
					max = i == 0 ? mVertices[i] : Vector3.Max(max, mVertices[i]);
				}
				bounds = new Bounds((min + max) * 0.5f, max - min);
			}
		}
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Bounds bounds { get; private set; }
	}
}
