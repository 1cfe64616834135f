// Stand-in for UnityEngine.AsyncOperation: the stand-in's operations finish at once.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public bool allowSceneActivation { get; set; } = true;
	}
}
