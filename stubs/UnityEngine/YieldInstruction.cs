// Stand-in for UnityEngine.YieldInstruction: base of the values a coroutine can yield.
namespace UnityEngine
{
	public class YieldInstruction { }
}
