// Stand-in for UnityEngine.Animation: named AnimationStates over blank clips; Play/Stop/IsPlaying follow the states' time.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		readonly List<AnimationState> mStates = new List<AnimationState>();

		public WrapMode wrapMode { get; set; }
		public AnimationCullingType cullingType { get; set; }
		AnimationClip mClip;
		/// <summary>The default clip, which is also one of the animation's clips (by its name).</summary>
		public AnimationClip clip { get { return mClip; } set { mClip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); } }

		public AnimationState this[string name] { get { return mStates.Find(s => s.name == name); } }

		public void AddClip(AnimationClip clip, string newName)
		{
			mStates.RemoveAll(s => s.name == newName);
			mStates.Add(new AnimationState(clip, newName) { wrapMode = clip != null ? clip.wrapMode : WrapMode.Default });
		}

		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.IsPlaying(wrapMode); }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = this[animation];
			if (state == null) return false;
			Stop();
			state.enabled = true;
			state.time = 0f;
			state.weight = 1f;
			return true;
		}
		/// <summary>
		/// fadeLength is ignored: the stub switches at once, where Unity blends over fadeLength
		/// seconds.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

		public void Stop() { foreach (AnimationState s in mStates) Stop(s); }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) Stop(s); }
		static void Stop(AnimationState s) { s.enabled = false; s.time = 0f; }

		/// <summary>
		/// Does nothing here, unlike Unity, which applies the current state of the animations.
		/// </summary>
		public void Sample() { }
	}
}
