// Stand-in for UnityEngine.AudioDataLoadState (the load state of an AudioClip).
namespace UnityEngine
{
	public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
}
