// Stand-in for the UnityEngine.UI namespace: the code imports it but uses none of its types, so it only has to exist.
namespace UnityEngine.UI
{
	public static class UnityEngineUINamespacePlaceholder
	{
	}
}
