// Stand-in for UnityEngine.AudioSource: play state over Time.time (nothing is heard); a clip plays for its length, or forever when looping.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		bool mPlaying;
		float mStart, mPausedAt = -1f;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		public bool isPlaying
		{
			get
			{
				if (!mPlaying || mPausedAt >= 0f || clip == null) return false;
				if (loop || Time.time < mStart) return true;
				if (Time.time - mStart < clip.length / Mathf.Max(pitch, 0.0001f)) return true;
				mPlaying = false;
				return false;
			}
		}

		// Seconds into the clip.
		public float time
		{
			get
			{
				if (!mPlaying) return 0f;
				float t = ((mPausedAt >= 0f ? mPausedAt : Time.time) - mStart) * pitch;
				return clip != null && clip.length > 0f && loop ? t % clip.length : Mathf.Max(0f, t);
			}
			set { mStart = (mPausedAt >= 0f ? mPausedAt : Time.time) - value / Mathf.Max(pitch, 0.0001f); }
		}

		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay)
		{
			mPlaying = true;
			mPausedAt = -1f;
			mStart = Time.time + delay;
		}
		public void Pause() { if (mPlaying && mPausedAt < 0f) mPausedAt = Time.time; }
		public void Stop() { mPlaying = false; mPausedAt = -1f; }
		/// <summary>
		/// Empty here, so nothing changes isPlaying or time, while Unity plays the clip once
		/// alongside the current one.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
