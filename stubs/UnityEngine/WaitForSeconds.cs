// Stand-in for UnityEngine.WaitForSeconds: a coroutine resumes once Time.time has advanced by the given seconds.
namespace UnityEngine
{
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}
}
