// Stand-in for UnityEngine.AnimationClip: a blank clip (no curves), so it lasts 0 seconds.
namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public WrapMode wrapMode { get; set; }
		public float length { get { return 0f; } }
	}
}
