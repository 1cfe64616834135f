// Stand-in for UnityEngine.FogMode (fog falloff modes).
namespace UnityEngine
{
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
}
