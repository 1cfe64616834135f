// Stand-in for UnityEngine.Events.UnityAction: a parameterless callback.
namespace UnityEngine.Events
{
	public delegate void UnityAction();
}
