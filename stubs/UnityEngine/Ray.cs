// Stand-in for UnityEngine.Ray: an origin and a normalised direction.
namespace UnityEngine
{
	public struct Ray
	{
		readonly Vector3 mOrigin, mDirection;

		public Ray(Vector3 origin, Vector3 direction) { mOrigin = origin; mDirection = direction.normalized; }

		public Vector3 origin { get { return mOrigin; } }
		public Vector3 direction { get { return mDirection; } }
		public override string ToString() { return "Origin: " + mOrigin + ", Dir: " + mDirection; }
	}
}
