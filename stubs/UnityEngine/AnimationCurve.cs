// Stand-in for UnityEngine.AnimationCurve: a blank curve (no keys), which evaluates to 0 everywhere.
namespace UnityEngine
{
	public sealed class AnimationCurve
	{
		public float Evaluate(float time) { return 0f; }
	}
}
