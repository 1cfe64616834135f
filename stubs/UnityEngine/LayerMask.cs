// Stand-in for UnityEngine.LayerMask: a bit mask of layers.
namespace UnityEngine
{
	public struct LayerMask
	{
		int mMask;

		public int value { get { return mMask; } set { mMask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.mMask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { mMask = intVal }; }
	}
}
