// Stand-in for UnityEngine.AnimationState: one clip's playback inside an Animation; its time runs with Time.time while enabled.
namespace UnityEngine
{
	public sealed class AnimationState
	{
		float mTime, mStamp;
		bool mEnabled;

		internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }

		public AnimationClip clip { get; private set; }
		public string name { get; private set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }

		public bool enabled
		{
			get { return mEnabled; }
			set { Catch(); mEnabled = value; }
		}
		public float time
		{
			get { Catch(); return mTime; }
			set { Catch(); mTime = value; }
		}
		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		// Brings the time up to Time.time.
		void Catch()
		{
			if (mEnabled) mTime += (Time.time - mStamp) * speed;
			mStamp = Time.time;
		}

		// Playing means enabled and, for Once/Default/Clamp, not yet past the end.
		internal bool IsPlaying(WrapMode animationWrap)
		{
			WrapMode w = wrapMode != WrapMode.Default ? wrapMode : animationWrap;
			if (!enabled) return false;
			if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
			if (time >= length) { enabled = false; return false; }
			return true;
		}
	}
}
