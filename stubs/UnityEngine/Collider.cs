// Stand-in for UnityEngine.Collider: a shape that Physics queries can hit.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		// World-space axis-aligned box around the shape.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}
}
