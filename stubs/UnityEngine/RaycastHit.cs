// Stand-in for UnityEngine.RaycastHit: what a Physics ray met and where.
namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider mCollider;
		internal float mDistance;

		public Collider collider { get { return mCollider; } }
		public Transform transform { get { return mCollider != null ? mCollider.transform : null; } }
		public float distance { get { return mDistance; } }
	}
}
