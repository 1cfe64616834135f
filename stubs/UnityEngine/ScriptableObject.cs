// Stand-in for UnityEngine.ScriptableObject: a data object outside any scene.
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}
}
