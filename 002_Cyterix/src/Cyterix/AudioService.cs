/*
 * Plays background music, one-shot effects, delayed sounds and indexed looping tracks, all as
 * AudioSource components added to one child object created in OnInit. Clips come from
 * GetAudioClip, which either loads a local resource or downloads by URL into the shared mResources
 * cache that OnWWWCallback fills. Tracks are addressed by their index in mTracks, and mTrackIdList
 * maps a caller's name to such an index so PlayLoop reuses one track per name. OnUpdate drives
 * background music fades and starts near-zero-length clips once loaded. OnChangedSceneComplete
 * stops and destroys every source so each scene starts empty.
 */
using System;
using System.Collections;

namespace Cyterix
{
	public class AudioService : ResourceService<AudioService>  
	{
		/// <summary>
		/// Holds AudioTrack entries, and a track id is its index here. Entries are only appended,
		/// and all of them are dropped together on scene change.
		/// </summary>
		private CyterixSTL.ArrayList mTracks = new CyterixSTL.ArrayList();
		private UnityEngine.GameObject mAudioListener;
		private UnityEngine.GameObject mAudioSourceObj;
		
		private UnityEngine.AudioSource mBackgroundMusic;
		
		private UnityEngine.AudioSource mOneShotSound;
		private UnityEngine.AudioSource mDelaySound;
		
		/// <summary>
		/// Maps a name given to PlayLoop to its track id. Only PlayLoop fills it, and it is cleared
		/// together with mTracks.
		/// </summary>
		private CyterixSTL.Dictionary<string, int> mTrackIdList;
		private bool mIsBackgroundMusicOn = true;
		private bool mIsSoundOn = true;
		
		private float mOneShotSoundPitch = 1f;
		
		private bool mIsPlayBackgroundMusic;
		/// <summary>
		/// Length of the running fade in seconds, where zero means no fade. mFadeOutTimer counts up
		/// toward it, and mIsFadeIn picks the direction.
		/// </summary>
		private float mFadeOutTime;
		private float mFadeOutTimer = 0f;
		private bool mIsFadeIn = false;
		private float mBackgroundMusicVolume = 1f;
		private float mBackgroundMusicTrackVolume = 1f;
		
		protected override ResourceGroupService.ResourceGroup GetResourceGroup()
		{
			return ResourceGroupService.ResourceGroup.Audio;
		}
	   	public bool IsMusicOn 
		{
			get
			{
				return mIsBackgroundMusicOn;
			}
			set
			{
				mIsBackgroundMusicOn = value;
			}
		}
		public bool IsSoundOn 
		{
			get
			{
				return mIsSoundOn;
			}
		}
		public bool IsListenerNull()
		{
			if(mAudioListener == null || mAudioSourceObj == null)
			{
				return true;
			}
			return false;
		}
		
		public float BackgroundMusicTime
		{
			get
			{
				return mBackgroundMusic.time;
			}
            set
            {
                mBackgroundMusic.time = value;
            }
		}
		
		public float BackgroundMusicLength
		{
			get
			{
				return mBackgroundMusic.clip.length;
			}
		}
		protected override void OnInit() 
		{
			// The listener sits at the service's local origin. Every AudioSource created later is
			// added to mAudioSourceObj, which OnChangedSceneComplete strips.
			mAudioListener = new UnityEngine.GameObject("AudioListener");
			mAudioListener.transform.parent = transform;
			mAudioListener.transform.localPosition = UnityEngine.Vector3.zero;
			mAudioListener.AddComponent(typeof(UnityEngine.AudioListener));
			
			mAudioSourceObj = new UnityEngine.GameObject("AudioSourceObj");
			mAudioSourceObj.transform.parent = transform;
			mAudioSourceObj.transform.localPosition = UnityEngine.Vector3.zero;
			
			mTrackIdList = new CyterixSTL.Dictionary<string, int>();
		}
		protected override void OnChangedSceneComplete() 
		{
			if(mBackgroundMusic != null)
			{
				mBackgroundMusic.Stop();
			}
			
			for(int i = 0; i < mTracks.Count; i++)
			{
				AudioService.AudioTrack audioTrack = mTracks[i] as AudioService.AudioTrack;
				audioTrack.audioSource.Stop();
			}
			mResources.Clear();
			
			//clear audio
			if(mAudioSourceObj != null)
			{
				// Destroys every AudioSource on the shared object, including the background and
				// one-shot sources. Their references are nulled below so they are recreated
				// lazily.
				UnityEngine.Component[] audioSources = mAudioSourceObj.GetComponents(typeof(UnityEngine.AudioSource));
				foreach(UnityEngine.Component audioSource in audioSources)
				{
					CyterixResources.DestroyImmediate(audioSource);
				}
			}
			mTracks.Clear();
			mTrackIdList.Clear();
			mBackgroundMusic = null;
			mOneShotSound = null;
		}
		protected override void OnWWWCallback(CyterixNetwork.WebData webData) 
		{
			string url = webData.userData as string;
			mResources[url] = webData.audioClip;
		}
		
		public UnityEngine.AudioClip GetAudioClip(string soundName, bool isUrlSound)
		{
			UnityEngine.AudioClip clip = null;
			// Any name containing "http" is used as a full URL. Otherwise isUrlSound prefixes the
			// UrlService audio base URL, and plain names are loaded from local resources. A
			// download runs as a coroutine, and OnWWWCallback stores its clip under the URL.
			if(soundName.Contains("http"))
			{
				if(!mResources.ContainsKey(soundName))
				{
					StartCoroutine(LoadFromUrl(soundName));
				}
				clip = mResources[soundName] as UnityEngine.AudioClip;
			}
			else if(isUrlSound)
			{
				string url = Singleton<UrlService>.Instance.AudioUrl + soundName;
				if(!mResources.ContainsKey(url))
				{
					StartCoroutine(LoadFromUrl(url));
				}
				clip = mResources[url] as UnityEngine.AudioClip;
			}
			else
			{
				Load(soundName);
				clip = mResources[soundName] as UnityEngine.AudioClip;
			}
			return clip;
		}
		
		/// <summary>
		/// Creates the background source only once. Later calls are ignored, including their
		/// volume, so use BackgroundMusicVolume to change it.
		/// </summary>
		public void InitBackgroundMusicTrack(float trackVolume, bool isLoop = true)
		{
			if(mBackgroundMusic == null)
			{
				mBackgroundMusic = mAudioSourceObj.AddComponent(typeof(UnityEngine.AudioSource)) as UnityEngine.AudioSource;
				mBackgroundMusic.loop = isLoop;
				mBackgroundMusic.playOnAwake = false;
				mBackgroundMusic.volume = trackVolume;
				mBackgroundMusicTrackVolume = trackVolume;
			}
		}
		
		public bool IsBackgroundMusicPlaying
		{
			get
			{
				return mBackgroundMusic.isPlaying;
			}
		}
		/// <summary>
		/// Does nothing before InitBackgroundMusicTrack or while music is off. With fadeTime above
		/// zero and the source idle, playback starts at volume 0 and OnUpdate raises it. For
		/// example, fadeTime 2 and track volume 0.8 give 0.8 * 0.5 / 2 = 0.2 after half a second.
		/// </summary>
		public void BackgroundMusicPlay(float fadeTime = 0f)
		{
			if(mBackgroundMusic != null && mIsBackgroundMusicOn)
			{
				mIsPlayBackgroundMusic = true;
				mFadeOutTime = fadeTime;
				mIsFadeIn = true;
				if (!mBackgroundMusic.isPlaying)
				{
					if (mFadeOutTime > 0)
					{
						mBackgroundMusic.volume = 0;
						mBackgroundMusicVolume = mBackgroundMusicTrackVolume;
					}
					else
					{
						mBackgroundMusic.volume = mBackgroundMusicTrackVolume;
					}
					mBackgroundMusic.Play();
				}
			}
		}
		public void BackgroundMusicPause()
		{
			if(mBackgroundMusic != null)
			{
				mBackgroundMusic.Pause();
			}
		}
		
		public void BackgroundMusicVolume(float volume)
		{
			if(mBackgroundMusic != null)
			{
				mBackgroundMusic.volume = volume;
				mBackgroundMusicTrackVolume = volume;
			}
		}
		
		/// <summary>
		/// Clears the fade state first, and pauses rather than stops a near-zero-length clip. With
		/// fadeOutTime above zero the music keeps playing while OnUpdate lowers it from its current
		/// volume. At volume 1 and fadeOutTime 2 it is 0.25 after 1.5 seconds, and after that it is
		/// stopped and reset to the track volume.
		/// </summary>
		public void BackgroundMusicStop(float fadeOutTime = 0f)
		{
			if(mBackgroundMusic != null)
			{
				mIsPlayBackgroundMusic = false;
				mFadeOutTime = 0;
				mFadeOutTimer = 0f;
				mIsFadeIn = false;
				if (mBackgroundMusic.clip != null && mBackgroundMusic.clip.length < 0.0001f)
				{
					mBackgroundMusic.Pause();
					return;
				}
				
				if (fadeOutTime <= 0)
				{
					mBackgroundMusic.Stop();
				}
				else
				{
					mFadeOutTime = fadeOutTime;
					mBackgroundMusicVolume = mBackgroundMusic.volume;
				}
			}
		}
		
		/// <summary>
		/// Returns early when the current clip's name equals soundName, so the same music is not
		/// restarted. The new clip is only assigned, and BackgroundMusicPlay must be called to hear
		/// it.
		/// </summary>
		public void BackgroundMusicChangeClip(string soundName, bool isUrlSound = false)
		{
			if(mBackgroundMusic != null)
			{
				if(mBackgroundMusic.clip != null && mBackgroundMusic.clip.name == soundName)
				{
					return;
				}
				mBackgroundMusic.Stop();
				mBackgroundMusic.clip = GetAudioClip(soundName, isUrlSound);
			}
		}
		
		
		public int Init2DTrack(string soundName, bool isUrlSound, bool isLoop, float trackVolume) 
		{
			AudioService.AudioTrack track = new AudioService.AudioTrack();
			UnityEngine.AudioSource audioSource = mAudioSourceObj.AddComponent(typeof(UnityEngine.AudioSource)) as UnityEngine.AudioSource;
			audioSource.loop = isLoop;
			audioSource.playOnAwake = false;
			audioSource.volume = trackVolume;
			audioSource.clip = GetAudioClip(soundName, isUrlSound);
			
		    track.audioSource = audioSource;
			track.isPlay = false;
			mTracks.Add(track);
			return mTracks.Count - 1;
		}
		
		public void SetVolume(int trackId, float trackVolume)
		{
			if(trackId < mTracks.Count && trackId >= 0)
			{
				UnityEngine.AudioSource audioSource = (mTracks[trackId] as AudioService.AudioTrack).audioSource;
				audioSource.volume = trackVolume;
			}
		}
		
		public void PlayOnce(string soundName, bool isUrlSound = false)
		{	
			PlayOnce(soundName, isUrlSound, 1.0f);
		}
		
		/// <summary>
		/// Nothing plays while Time.timeScale is zero or below. All one-shots share one lazily
		/// created source, so StopOneShot stops every one of them.
		/// </summary>
		public void PlayOnce(string soundName, bool isUrlSound, float volumn)
		{	
			if(UnityEngine.Time.timeScale <= 0)
			{
				return;
			}
			if(mIsSoundOn)
			{
                if (mOneShotSound == null)
				{
					mOneShotSound = mAudioSourceObj.AddComponent(typeof(UnityEngine.AudioSource)) as UnityEngine.AudioSource;
				}
				mOneShotSound.pitch = mOneShotSoundPitch;
				mOneShotSound.PlayOneShot(GetAudioClip(soundName, isUrlSound), volumn); 
			}
		}
		
		/// <summary>
		/// A coroutine, so run it through StartCoroutine. It waits frame by frame while the
		/// previous delayed sound plays, so delayed sounds queue on one source instead of cutting
		/// each other off.
		/// </summary>
		public IEnumerator PlayDelaySound(string soundName, float delayTime, bool isUrlSound = false)
		{	
			if(mIsSoundOn)
			{
				if(mDelaySound == null)
				{
					mDelaySound = mAudioSourceObj.AddComponent(typeof(UnityEngine.AudioSource)) as UnityEngine.AudioSource;
				}
				while(mDelaySound.isPlaying)
				{
					yield return false;
				}
				mDelaySound.clip = GetAudioClip(soundName, isUrlSound);
				mDelaySound.volume = 1.0f;
				mDelaySound.Stop();
				mDelaySound.PlayDelayed(delayTime); 
			}
		}
		
		/// <summary>
		/// Marks the track as requested even if it is already playing, and calls PlayDelayed only
		/// when the source is idle. Ignored while sound is off.
		/// </summary>
		public void Play(int trackId, float delayTime = 0f)
		{
			if(trackId < mTracks.Count && trackId >= 0 && mIsSoundOn)
			{
				AudioService.AudioTrack audioTrack = mTracks[trackId] as AudioService.AudioTrack;
				audioTrack.isPlay = true;
				if(!audioTrack.audioSource.isPlaying)
				{
					audioTrack.audioSource.PlayDelayed(delayTime);
				}
			}
		}
		
		/// <summary>
		/// Returns -1 while sound is off. The first call for a name creates a looping full-volume
		/// track and remembers its id. Later calls replay that track and ignore soundName.
		/// isRealPlay marks the track for PlayAll and SwitchSound to resume.
		/// </summary>
		public int PlayLoop(string name, string soundName, bool isUrlSound = false, float delayTime = 0f)
		{
			if(!mIsSoundOn) return -1;
			int id = 0;
			if(mTrackIdList.ContainsKey(name))
			{
				id = mTrackIdList[name];
				Play(id, delayTime);
			}
			else
			{
				id = Init2DTrack(soundName, isUrlSound, true, 1f);
				mTrackIdList.Add(name, id);
				Play(id, delayTime);
			}
			(mTracks[id] as AudioService.AudioTrack).isRealPlay = true;
			return id;
		}
		
		/// <summary>
		/// Returns false for unknown names. Unlike Stop(int), it also clears isRealPlay, so PlayAll
		/// and SwitchSound no longer resume the loop.
		/// </summary>
		public bool Stop(string name)
		{
			if(mTrackIdList.ContainsKey(name))
			{
				Stop(mTrackIdList[name]);
				(mTracks[mTrackIdList[name]] as AudioService.AudioTrack).isRealPlay = false;
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Clears isPlay so OnUpdate no longer starts the track. A near-zero-length clip is paused
		/// instead of stopped.
		/// </summary>
		public void Stop(int trackId)
		{
			if(trackId < mTracks.Count && trackId >= 0)
			{
				AudioService.AudioTrack audioTrack = mTracks[trackId] as AudioService.AudioTrack;
				audioTrack.isPlay = false;
				
				if(audioTrack.audioSource == null)
				{
					return;
				}
				if (audioTrack.audioSource.clip.length < 0.0001f)
				{
					audioTrack.audioSource.Pause();
					return;
				}
				audioTrack.audioSource.Stop();
			}
		}
		
		public void StopOneShot(string name)
		{
            if (mOneShotSound != null)
			{
                mOneShotSound.Stop();
			}
		}
		
		public void Pause(string name)
		{
			if(mTrackIdList.ContainsKey(name))
			{
				Pause(mTrackIdList[name]);
			}
		}
		
		public void Pause(int trackId)
		{
			if(trackId < mTracks.Count && trackId >= 0)
			{
				UnityEngine.AudioSource audioSource = (mTracks[trackId] as AudioService.AudioTrack).audioSource;
				audioSource.Pause();
			}
		}
		
		public void PauseAll()
		{
			if(mTrackIdList != null && mTrackIdList.Count > 0)
			{
				foreach(int trackId in mTrackIdList.Values)
				{
					Pause(trackId);
				}
			}
		}
		
		public void PlayAll()
		{
			if(!mIsSoundOn) return;
			if(mTrackIdList != null && mTrackIdList.Count > 0)
			{
				foreach(int trackId in mTrackIdList.Values)
				{
					if((mTracks[trackId] as AudioService.AudioTrack).isRealPlay)
					{
						Play(trackId);
					}
				}
			}
		}
		
		/// <summary>
		/// Turning sound off stops every track but keeps isRealPlay, so turning it back on resumes
		/// exactly the loops that were marked.
		/// </summary>
		public void SwitchSound(bool bSwitch)
		{
			mIsSoundOn = bSwitch;
			if(!mIsSoundOn)
			{
				for(int i = 0; i < mTracks.Count; i++)
				{
					Stop(i);
				}
			}
			else
			{
				for(int i = 0; i < mTracks.Count; i++)
				{
					if((mTracks[i] as AudioService.AudioTrack).isRealPlay)
					{
						Play(i);
					}
				}
			}
		}
		
		protected override void OnUpdate(float dt)
		{
			if(mIsBackgroundMusicOn)
			{
				if(mBackgroundMusic != null && mBackgroundMusic.clip != null)
				{
					if(mIsPlayBackgroundMusic && mBackgroundMusic.clip.length < 0.0001f && !mBackgroundMusic.isPlaying && mBackgroundMusic.clip.loadState == UnityEngine.AudioDataLoadState.Loaded)
					{
						mBackgroundMusic.Play();
					}
					if (mFadeOutTime > 0)
					{
						mFadeOutTimer += dt;
						if (mFadeOutTimer > mFadeOutTime)
						{
							if (!mIsFadeIn)
							{
								mBackgroundMusic.Stop();
							}
							
							mFadeOutTime = 0;
							mFadeOutTimer = 0;
							mBackgroundMusic.volume = mBackgroundMusicTrackVolume;
						}
						else
						{
							// A linear ramp: timer / time for a fade-in and 1 minus that for a
							// fade-out, scaled by mBackgroundMusicVolume.
							mBackgroundMusic.volume = mBackgroundMusicVolume * (mIsFadeIn ? (mFadeOutTimer / mFadeOutTime) : (1f - mFadeOutTimer / mFadeOutTime));
						}
					}
				}
			}
			
			if(mIsSoundOn)
			{
				for(int i = 0; i < mTracks.Count; i++)
				{
					AudioService.AudioTrack audioTrack = mTracks[i] as AudioService.AudioTrack;
					if(audioTrack.isPlay && audioTrack.audioSource.clip.length < 0.0001f && !audioTrack.audioSource.isPlaying && audioTrack.audioSource.clip.loadState == UnityEngine.AudioDataLoadState.Loaded)
					{
						audioTrack.audioSource.Play();
					}
				}
			}
		}
		
		public void SetOneShotSoundPitch(float pitch)
		{
			mOneShotSoundPitch = pitch;
			if(mOneShotSound != null)
			{
				mOneShotSound.pitch = pitch;
			}
		}
		
		public void SetBackgroundMusicPitch(float pitch)
		{
			if(mBackgroundMusic != null)
			{
				mBackgroundMusic.pitch = pitch;
			}
		}
		public void SetBackgroundMusicLoop(bool isLoop)
		{
			if(mBackgroundMusic != null)
			{
				mBackgroundMusic.loop = isLoop;
			}
		}
		/// <summary>
		/// isPlay means playback was requested and is cleared by any Stop. isRealPlay is set only
		/// by PlayLoop and cleared by Stop(string).
		/// </summary>
		public class AudioTrack
		{
			public UnityEngine.AudioSource audioSource;
			public bool isPlay;
			public bool isRealPlay; // is need play audio
		}
	}
}
