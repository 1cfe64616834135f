// Stand-in for UnityEngine.AudioClip: a blank clip (no samples), loaded and 0 seconds long.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get { return 0f; } }
		public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
	}
}
