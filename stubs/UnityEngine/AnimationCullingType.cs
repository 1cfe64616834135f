// Stand-in for UnityEngine.AnimationCullingType (when an Animation is updated).
namespace UnityEngine
{
	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }
}
