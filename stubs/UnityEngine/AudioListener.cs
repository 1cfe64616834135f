// Stand-in for UnityEngine.AudioListener: the component that would hear audio.
namespace UnityEngine
{
	public sealed class AudioListener : Behaviour
	{
	}
}
