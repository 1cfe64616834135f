// Stand-in for UnityEngine.BoxCollider: a box given in the object's local space.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds { get { return Physics.ToWorld(transform, center, size); } }
	}
}
