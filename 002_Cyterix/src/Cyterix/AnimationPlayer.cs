/*
 * Plays legacy Animation components found on a game object or its children. Each component is
 * stored by object name, and one of them is the main part that the shorter PlayAnimation overloads
 * use. Until OnInit runs, added clips are queued and only the last play request is kept; both are
 * replayed once FindAnimation has filled the dictionary. Each successful play records the current
 * mapped state name and its Animation, which OnUpdate checks every frame. When the clip ends, or
 * when its own clock runs out while off screen, Stop samples the end pose, clears the current clip
 * and fires OnAnimationStop.
 */
using System;
using UnityEngine;
using CyterixSTL;

namespace Cyterix
{
	/// <summary>
	/// 處理單一物件的動畫播放
	/// </summary>
	public class AnimationPlayer : AdvanceComponent {

        /// <summary>
        /// Holds the state name after CheckName mapping, while mCurPlayAnimName holds the name the
        /// caller asked for. StopAnimation compares against the requested name, and OnAnimationStop
        /// receives it.
        /// </summary>
        private string mCurAnimName = "";//目前的動畫名稱 
        public string CurAnimName { get { return mCurAnimName; } }
        private string mCurPlayAnimName = "";
        public string CurPlayAnimName { get { return mCurPlayAnimName; } }
        /// <summary>
        /// Key into AnimationDic used by the overloads without a part and by AddAnimClip.
        /// FindAnimation and FindAllAnimation set it, and it stays unchanged when no Animation is
        /// found.
        /// </summary>
        private string mMainAnimationName = "";
        public string MainAnimationName { get { return mMainAnimationName; } set { mMainAnimationName = value; } }

        /// <summary>
        /// OnInit adds these clips to the main Animation and then clears the list.
        /// </summary>
        List<AnimactionClipData> animClipDataList = new List<AnimactionClipData>();//Init前，可記憶要加入的Clip，加入Init
        private UnityEngine.Animation mCurAnimation = null;
        private Dictionary<string, UnityEngine.Animation> mAnimationDic = new Dictionary<string, UnityEngine.Animation>();//動畫清單
        public Dictionary<string, UnityEngine.Animation> AnimationDic { get { return mAnimationDic; } set { mAnimationDic = value; } }
        /// <summary>
        /// An Animation is skipped by FindAllAnimation when its own object or any ancestor has one
        /// of these names. FindAnimation does not consult this list.
        /// </summary>
        private List<string> mExcludeObjectNames = new List<string>(); //要排除的物件名稱，避免這些物件一併撥放動畫
        /// <summary>
        /// Filled from the inspector name and speed pairs. PlayAnimation reads it only when the
        /// speed passed truncates to -1.
        /// </summary>
        private Dictionary<string, float> mAnimationSpeedDic = new Dictionary<string, float>(); //動畫速率
        public Dictionary<string, float> AnimationSpeedDic { get { return mAnimationSpeedDic; } set { mAnimationSpeedDic = value; } }

        /// <summary>
        /// Remembers the last requested name that had no state, so OnAnimationStop fires once for
        /// it. A successful play clears it.
        /// </summary>
        private string mForceStopAnimName = ""; //強制停止Animation事件            
        public delegate void OnAnimationStopFunPtr(string animName);//可外部呼叫的Event
        public OnAnimationStopFunPtr OnAnimationStop = null; //外部給予，Animation Stop後的處理

        private bool mIsVisible = true;
        /// <summary>
        /// Set true by each successful play and false once Stop clears the current clip. Stop
        /// returns at once while it is false, so a finished clip is stopped only once.
        /// </summary>
        private bool mIsCanStop = true;
        /// <summary>
        /// Private clock for a non-looping clip while off screen. It is zeroed on play, on stop and
        /// whenever the object is visible, and a zero value means not yet started.
        /// </summary>
        private float mAnimDt;
        /// <summary>
        /// When set, the next OnUpdate reloads speeds from the inspector arrays and resets this
        /// flag.
        /// </summary>
        public bool _ModifyResult = false; //Update Modify是否更新結果
        /// <summary>
        /// Paired by index with _AnimationSpeed, and only the first min(lengths) pairs are used.
        /// </summary>
        public string[] _AnimationName; //Inspector欄位，Animation名稱
        public float[] _AnimationSpeed; //Inspector欄位，Animation播出速度

        /// <summary>
        /// GetBlendLenth falls back to this when no pair matches. It is only consulted when
        /// _AnimationBlend is non-null and non-empty.
        /// </summary>
        public float _DefaultBlendTime = 0;
        [System.Serializable]
        public class AnimationBlend
        {
            /// <summary>
            /// Matched by clip name against the previous and next mapped state names, and the first
            /// matching entry wins.
            /// </summary>
            public AnimationClip animationName_from;
            public AnimationClip animationName_to;
            public float blendLenth;
        }
        public AnimationBlend[] _AnimationBlend;


        
        /// <summary>
        /// Holds the single deferred play request made before init, and a later request overwrites
        /// it.
        /// </summary>
        public class PlayAnimationData
        {
            public string playPart;
            public string animName;
            public float speed;
            public WrapMode mode;
            public float blendLenth;
        }
        private PlayAnimationData mPlayAnimationData = null;

		/// <summary>
		/// playPart "" targets the main part, "all" targets every part in AnimationDic, and any
		/// other value names one part. A blendLenth of 0 chooses the overloads that pass no blend.
		/// </summary>
		public class AnimationContent
		{
			public string playPart = "";
			public string animName = "";
			public float speed = 1.0f;
			public WrapMode mode;
			public float blendLenth = 0.0f;
		}

        /// <summary>
        /// 建構式
        /// </summary>
		protected override void OnConstructor()
		{
            // Fresh collections are created, then speeds are loaded from the inspector arrays.
            mAnimationDic      = new Dictionary<string, UnityEngine.Animation>();
            mExcludeObjectNames = new List<string>();
            mAnimationSpeedDic  = new Dictionary<string, float>();
            UpdateAnimationDefaultSpeed();
		}

        /// <summary>
        /// Supplies visibility each frame. If it is still null at OnInit, the first Renderer in the
        /// children is used instead.
        /// </summary>
        private UnityEngine.Renderer mRenderer;
        public void SetMainRenderer(UnityEngine.Renderer mainRenderer)
        {
            mRenderer = mainRenderer;
        }


        /// <summary>
        /// 初始化
        /// </summary>
		protected override void OnInit()
		{
            // Must run before the queued clips are added, because AddAnimClip indexes AnimationDic
            // by the main name that this sets.
            FindAnimation();
            if (mRenderer == null)
            {
                mRenderer = GetComponentInChildren<Renderer>();
            }

            // Set before the replay below so that AddAnimClip and PlayAnimation act immediately
            // instead of queueing again.
            mIsInited = true;
            foreach(AnimactionClipData data in animClipDataList)
            {
                AddAnimClip(data.clip, data.animName);                
            }
            animClipDataList.Clear();

            if (mPlayAnimationData != null)
            {
                // A request queued through the short overloads before init carried whatever main
                // name existed then, so an empty part is replaced with the name just found.
                if (mPlayAnimationData.playPart == "")
                {
                    mPlayAnimationData.playPart = mMainAnimationName;
                }
                PlayAnimation(mPlayAnimationData.playPart, mPlayAnimationData.animName, mPlayAnimationData.speed, mPlayAnimationData.mode, mPlayAnimationData.blendLenth);
                mPlayAnimationData = null;
            }
		}

        /// <summary>
        /// 模擬Modify，動畫速度返回初始數值
        /// </summary>
        protected override void OnUpdate(float dt)
        {
            if (_ModifyResult)
            {
                UpdateAnimationDefaultSpeed();
                _ModifyResult = false;
            }
            
            // The renderer's isVisible is used first, and IsVisibleFun, when set, overrides it.
            if (mRenderer != null)
            {
                mIsVisible = mRenderer.isVisible;
            }
            if(IsVisibleFun != null)
                mIsVisible = IsVisibleFun();
            
            if (!string.IsNullOrEmpty(mCurAnimName))
            {
                if (!mIsVisible)
                {
                    AnimationState animState = mCurAnimation.GetComponent<Animation>()[mCurAnimName];
                    if(animState != null)
                    {
                        // Only clips that can end are clocked, because Loop and PingPong states
                        // never reach a finish.
                        if (animState.wrapMode != WrapMode.Loop && animState.wrapMode != WrapMode.PingPong)
                        {
                            // The clock is seeded from the state's time. For example, with time
                            // 0.4, length 1.2 and dt 0.1, the first frame gives 0.5, and seven
                            // more frames reach 1.2 and trigger Stop.
                            if (mAnimDt <= 0)
                            {
                                mAnimDt = animState.time;
                            }

                            if (mAnimDt >= 0)
                            {
                                mAnimDt += dt;                                
                            }
                            
                            // If the tracked clock has not started, the state's own time is
                            // compared with the length instead.
                            bool bFinish = mAnimDt > 0 ? mAnimDt >= animState.length: animState.time >= animState.length;
                            
                            if (bFinish)
                            {
                                Stop(mCurAnimName,false,false);
                            }
                        }
                    }
                }
                else
                {
                    // While visible the clock is zeroed, so the next off-screen spell reseeds it
                    // from the state's time.
                    mAnimDt = 0;
                }


                // This catches a clip the Animation no longer reports as playing. Stop clears
                // mCurAnimName and mIsCanStop, so this check passes only once per play.
                if (mIsCanStop && IsAnimationFinish())
                {
                    Stop(mCurAnimName,false,false);
                    return;
                }
            }
        }
        /// <summary>
        /// 改變動畫默認速度
        /// </summary>
	    private void UpdateAnimationDefaultSpeed()
	    {
            // When _AnimationSpeed is null the dictionary keeps its previous contents.
            if (_AnimationSpeed != null)
            {
                mAnimationSpeedDic.Clear();
                for (int i = 0; i < _AnimationSpeed.Length; ++i)
                {
                    // Stops at the shorter array, so extra speeds are never read.
                    if (i >= _AnimationName.Length)
                    {
                        return;
                    }
                    // Dictionary.Add throws on a name repeated in _AnimationName.
                    mAnimationSpeedDic.Add(_AnimationName[i], _AnimationSpeed[i]);
                    // The clip already playing under this name is restarted with its new speed,
                    // always as Loop.
                    if (mCurAnimName == _AnimationName[i])
                    {
                        this.PlayAnimation(mCurAnimName, _AnimationSpeed[i], WrapMode.Loop);
                    }
                }
            }
	    }

        /// <summary>
        /// 是否含有排除名稱Component
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        private bool ContainsExcludeName(Transform transform)
        {
            // Walks up the parent chain recursively and returns true at the first name in the
            // exclusion list.
            if (mExcludeObjectNames.Contains(transform.name))
                return true;
            if (transform.parent != null)
                return ContainsExcludeName(transform.parent);
            return false;
        }

        /// <summary>
        /// 尋找子物件中所有動畫
        /// </summary>
        public bool FindAnimation()
		{
            // Clears the dictionary and stores only the first Animation found: on this object,
            // then on each direct child in order, then recursively inside each child. Returns
            // false and leaves the dictionary empty when none exists.
            return FindAnimation(this.gameObject, true);
		}
        private bool FindAnimation(GameObject gameObj, bool bFindSelf)
        {
            this.AnimationDic.Clear();

            var ani = gameObj.GetComponent<UnityEngine.Animation>();
            // Recursive calls pass false because the parent's child loop already checked that
            // object.
            if (bFindSelf && ani != null)
            {
                this.AnimationDic.Add(gameObj.name, ani);
                this.mMainAnimationName = gameObj.name;
                return true;
            }
            for (int i = 0; i < gameObj.transform.childCount; ++i)
            {
                var tran = gameObj.transform.GetChild(i);
                ani = tran.GetComponent<UnityEngine.Animation>();
                if (ani != null)
                {
                    this.AnimationDic.Add(tran.gameObject.name, ani);
                    this.mMainAnimationName = tran.gameObject.name;
                    return true;
                }
            }

            for (int i = 0; i < gameObj.transform.childCount; ++i)
            {
                if (FindAnimation(gameObj.transform.GetChild(i).gameObject, false))
                    return true;
            }

            return false;
        }

        //尋找子物件中所有動畫
        public void FindAllAnimation(GameObject gameObj)
        {
            this.AnimationDic.Clear();
            // The non-generic GetComponentsInChildren also returns gameObj's own component.
            // Objects with the same name keep only the first component found.
            var aniList = gameObj.GetComponentsInChildren(typeof(UnityEngine.Animation));
            for (int i = 0; i < aniList.Length; ++i)
            {
                if (!ContainsExcludeName(aniList[i].transform))
                {
                    // The main name is set from the first component that passes the
                    // exclusion check.
                    if (this.AnimationDic.Count == 0)
                        mMainAnimationName = aniList[i].gameObject.name;
                    if (!this.AnimationDic.ContainsKey(aniList[i].gameObject.name))
                        this.AnimationDic.Add(aniList[i].gameObject.name, (UnityEngine.Animation)aniList[i]);
                }
            }
        }

        //主要的Animation是否播放
        public bool IsPlaying(string animName)
        {
            // Returns false with a log before init or when no clip is current. Otherwise it asks
            // the current Animation, which may not be the main one, using animName unmapped.
            if (!mIsInited)
            {
                CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, this.name + " IsPlaying(" + animName + ") error!!!", null, true, false);
                return false;
            }
            if (mMainAnimationName == "" || mCurAnimation == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, this.name + " IsPlaying(" + animName + ") error!!!",null,true,false);
                return false;
            }
            return mCurAnimation.IsPlaying(animName);
        }


        //主要動畫調用
        public void PlayAnimation(string animName)
        {
            // Main part at speed 1, looping, with no blend.
            PlayAnimation(mMainAnimationName, animName, 1, WrapMode.Loop);

        }
        //主要動畫帶屬性調用
        public void PlayAnimation(string animName, float speed, WrapMode mode)
        {
            PlayAnimation(mMainAnimationName, animName, speed, mode);
        }
        //主要動畫帶屬性的漸變調用
        public void PlayAnimation(string animName, float speed, WrapMode mode, float blendLenth)
        {
            PlayAnimation(mMainAnimationName, animName, speed, mode, blendLenth);
        }

        //全部動畫調用
        public void PlayAllAnimation(string animName, float speed, WrapMode mode, float blendLenth)
        {
            // Every part receives the same arguments. The current clip and Animation end up as
            // those of the last part in enumeration order.
            foreach (string animationName in mAnimationDic.Keys)
            {
                PlayAnimation(animationName, animName, speed, mode, blendLenth);
            }
        }
        //全部動畫帶屬性的漸變調用
        public void PlayAllAnimation(string animName, float speed, WrapMode mode)
        {
            PlayAllAnimation(animName, speed, mode, 0);
        }


        //播放動畫
        public void PlayAnimation(string playPart, string animName, float speed, WrapMode mode, float blendLenth)
        {
            // Before init, only this latest request is kept, and OnInit replays it.
            if (!mIsInited)
            {
                mPlayAnimationData = new PlayAnimationData();
                mPlayAnimationData.playPart = playPart;
                mPlayAnimationData.animName = animName;
                mPlayAnimationData.speed = speed;
                mPlayAnimationData.mode = mode;
                mPlayAnimationData.blendLenth = blendLenth;
                return;
            }
            if (playPart == "")
            {
                CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Error, "PlayAnimation error!!!", null, true, false);
                return;
            }
            if (!AnimationDic.ContainsKey(playPart))
            {
                CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Error, "There's no playPart in AnimationDic: " + playPart, null, true, false);
                return;
            }

            // The caller's name is kept for callbacks and mCurPlayAnimName, while the mapped name
            // is used for the state lookup.
            string checkedAnimName = animName;
            animName = CheckName(animName);

            UnityEngine.Animation targetAnimation = AnimationDic[playPart];
            AnimationState targetAnimationState = targetAnimation[animName];
            if (targetAnimationState == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Error, "There's no animation: " + animName + " in " + playPart, null, true, false);

                if (OnAnimationStop != null)
                {
                    // The stop callback fires once for a missing name; repeated requests for
                    // the same missing name stay silent.
                    if (!checkedAnimName.Equals(mForceStopAnimName))
                    {
                        mForceStopAnimName = checkedAnimName;
                        OnAnimationStop(checkedAnimName);
                    }
                }
                return;
            }
            mForceStopAnimName = "";
            mCurPlayAnimName = checkedAnimName;            
            mAnimDt = 0;
            
            // A state at or past its end is rewound so the play starts from the beginning instead
            // of holding the last frame.
            if (targetAnimationState.normalizedTime >= 1.0f)
                targetAnimationState.normalizedTime = 0f;

            // When a blend table exists and the clip changes, the table's result replaces the
            // caller's blendLenth. For example, a caller passing 0.3 with no matching pair and
            // _DefaultBlendTime 0 gets a hard cut.
            if (_AnimationBlend != null && mCurAnimName != animName)
            {
                blendLenth = GetBlendLenth(mCurAnimName,animName);
            }

            // Off screen, or with no blend time, the clip starts immediately with Play and skips
            // the cross-fade.
            if (mIsVisible && blendLenth > 0)
            {
                targetAnimation.CrossFade(animName, blendLenth, PlayMode.StopAll);
            }
            else
            {
                targetAnimation.Play(animName, PlayMode.StopAll);
            }
            
            mCurAnimName = animName;            
            mCurAnimation = targetAnimation;
            mIsCanStop = true;
            

            // The cast truncates, so -1.5 also counts as -1 and selects the inspector speed. Any
            // other value plays forward at its absolute value: -2 gives speed 2, and -1 with no
            // entry gives speed 1.
            if ((int)speed == -1 && mAnimationSpeedDic.ContainsKey(animName))
            {
                targetAnimationState.speed = mAnimationSpeedDic[animName];
            }
            else
            {
                //非倒著播
                targetAnimationState.speed = Math.Abs(speed);
            }
            
            // The wrap mode is set on the whole Animation component. WrapMode.Default takes the
            // clip's own wrap mode.
            if (mode != WrapMode.Default)
                targetAnimation.wrapMode = mode;
            else
                targetAnimation.wrapMode = targetAnimationState.clip.wrapMode;
        }

        /// <summary>
        /// Returns the first table pair whose from and to clip names equal the given names.
        /// Otherwise it returns _DefaultBlendTime, which is 0 when unset.
        /// </summary>
        private float GetBlendLenth(string fromAnimName, string toAnimName)
        {
            if (_AnimationBlend == null || _AnimationBlend.Length == 0)
            {
                return 0f;
            }

            for(int i = 0; i < _AnimationBlend.Length; ++i)
            {
                var trunk = _AnimationBlend[i];

                if( trunk.animationName_from != null && trunk.animationName_to != null &&
                    trunk.animationName_from.name == fromAnimName && trunk.animationName_to.name == toAnimName)
                {
                    return trunk.blendLenth;
                }
            }

            if (_DefaultBlendTime != 0)
            {
                return _DefaultBlendTime;
            }

            return 0f;
        }


        //主要動畫調用
        public void PlayAnimation(string playPart, string animName, float speed, WrapMode mode)
        {
            PlayAnimation(playPart, animName, speed, mode, 0);
        }

		/// <summary>
		/// Chooses the overload from playPart and whether blendLenth is zero.
		/// </summary>
		public void PlayAnimation(AnimationContent value)
		{
			if (value.playPart == "")
			{
				if (value.blendLenth == 0)
				{
					PlayAnimation(value.animName, value.speed, value.mode);
				}
				else
				{
					PlayAnimation(value.animName, value.speed, value.mode, value.blendLenth);
				}
			}
			else if (value.playPart == "all")
			{
				if (value.blendLenth == 0)
				{
					PlayAllAnimation(value.animName, value.speed, value.mode);
				}
				else
				{
					PlayAllAnimation(value.animName, value.speed, value.mode, value.blendLenth);
				}
			}
			else
			{
				if (value.blendLenth == 0)
				{
					PlayAnimation(value.playPart, value.animName, value.speed, value.mode);
				}
				else
				{
					PlayAnimation(value.playPart, value.animName, value.speed, value.mode, value.blendLenth);
				}
			}
		}


        //取得動畫長度
        public float GetAnimationLength(string aniName)
        {
            // Returns 0 when the part or the state is missing. The name is looked up without
            // CheckName mapping.
            return GetAnimationLength(mMainAnimationName, aniName);
        }

        //取得動畫長度
        public float GetAnimationLength(string playPart, string aniName)
        {
            if (!AnimationDic.ContainsKey(playPart))
                return 0;

            UnityEngine.Animation targetAnimation = AnimationDic[playPart];
            AnimationState targetAnimationState = targetAnimation[aniName];
            if (targetAnimationState != null)
                return targetAnimationState.length;
            return 0;
        }

        //設定是第frame個frame停下來的 firstFrame == true，會顯示第normalizedTime == 0 的時候，else,會顯示第normalizedTime == 1 的時候
        private void Stop(string animName, bool firstFrame, bool all)
        {
            // Does nothing after the current clip has already been stopped or before any play. The
            // callback fires only when animName is the current clip.
            if (!mIsCanStop || mCurAnimation == null)
                return;
            if (OnAnimationStop != null && mCurAnimName == animName)
            {
                OnAnimationStop(mCurPlayAnimName);                
            }
            mAnimDt = 0;

            UnityEngine.Animation ani = mCurAnimation.GetComponent<UnityEngine.Animation>();


            if (ani[animName] != null)
            {
                AnimationState aniState = ani[animName];

				if (aniState.length > 0)
				{
					// Culling is forced to AlwaysAnimate so that Sample writes the first or last
					// pose even while the object is culled. The previous culling type is restored
					// afterwards.
					AnimationCullingType preCullingType = ani.cullingType;
					ani.cullingType = AnimationCullingType.AlwaysAnimate;
					if (firstFrame == true)
						aniState.normalizedTime = 0.0f;
					else
						aniState.normalizedTime = 1.0f;
					// The state is enabled at full weight for the sample, then its enabled flag is
					// restored, while its weight stays at 1.
					bool tempEnable = aniState.enabled;
					aniState.enabled = true;
					aniState.weight = 1;
					ani.Sample();
					aniState.enabled = tempEnable;
					ani.cullingType = preCullingType;
				}

                // Only looping states are stopped explicitly. With all set, every state on this
                // Animation stops, not just animName.
                if (aniState.wrapMode == WrapMode.Loop || aniState.wrapMode == WrapMode.PingPong)
                {
                    if (all)
                        ani.Stop();
                    else
						ani.Stop(animName);
                }
            }
            // Clearing these values lets IsAnimationFinish report true and blocks further Stop
            // calls until the next successful play.
            if (mCurAnimName == animName)
            {
                mCurAnimName = "";
                mCurPlayAnimName = "";
                mCurAnimation = null;
                mIsCanStop = false;
            }


        }
        //停止單一動畫
        public void StopAnimation(string animName)
        {
            // Compares the caller's unmapped name, so only the clip started under that name is
            // stopped. It is then mapped to find the state.
            if (mCurPlayAnimName != animName)
                return;
            animName = CheckName(animName);
            Stop(animName, false, false);
        }
        //停止所有動畫
        public void StopAllAnimation()
        {
            // Shows the first frame and, for a looping clip, stops every state on the current
            // Animation. With no current clip, Stop returns at once.
            Stop(mCurAnimName, true, true);
        }

        //加入排除動畫清單項目
        public void AddExcludeObjectName(string name)
        {
            mExcludeObjectNames.Add(name);
        }


        /// <summary>
        /// 檢查動畫是否結束，可在update中做使用
        /// </summary>
        /// <returns></returns>
        public bool IsAnimationFinish()
        {
            // No current clip counts as finished. PlayAnimation sets mCurAnimation together with
            // the name, and Stop clears both together.
            if (string.IsNullOrEmpty(mCurAnimName))
                return true;
            
            return !mCurAnimation.IsPlaying(mCurAnimName);
        }

        public bool IsAnimationLoop()
        {
            if (!string.IsNullOrEmpty(mCurAnimName))
            {
                AnimationState animState = mCurAnimation.GetComponent<Animation>()[mCurAnimName];
                if (animState != null)
                {
                    if (animState.wrapMode == WrapMode.Loop || animState.wrapMode == WrapMode.PingPong)
                        return true;
                }
            }
            return false;
        }

        public delegate bool BoolFunPtr();
        /// <summary>
        /// When set, its result replaces the renderer's visibility every frame.
        /// </summary>
        public BoolFunPtr IsVisibleFun = null;

        /// <summary>
        /// 由另持有AnimationPlayer的腳本，去自行增加Clip
        /// </summary>
        /// <param name="clip"></param>
        /// <param name="animName"></param>
        public void AddAnimClip(AnimationClip clip, string animName)
        {
            // Before init the clip is queued. After init it goes straight onto the main part's
            // Animation under animName.
            if (!mIsInited)
            {
                AnimactionClipData data = new AnimactionClipData();
                data.clip = clip;
                data.animName = animName;
                animClipDataList.Add(data);
                return;
            }
            AnimationDic[mMainAnimationName].AddClip(clip, animName);
        }

        #region Name Define
        [System.Serializable]
        public struct NameData
        {
            public string Name_from;
            public string Name_to;
        }
        public NameData[] _NameDefineData;

        /// <summary>
        /// 檢查Name，如果存在於NameDefine，則返回mapping過後的Name
        /// </summary>
        /// <param name="name"></param>
        public string CheckName(string name)
        {
            // Returns the target of the first entry whose Name_from equals name. An empty target
            // logs a warning and keeps the original name, and no match returns the name unchanged.
            if (_NameDefineData == null)
            {
                return name;
            }
            for (int i = 0; i < _NameDefineData.Length; ++i)
            {
                if (_NameDefineData[i].Name_from.Equals(name))
                {
                    if (string.IsNullOrEmpty(_NameDefineData[i].Name_to))
                    {
                        CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "AnimationPlayer Check Name change name = null or empty,  name = " + name, null, true, false);
                        return name;
                    }
                    return _NameDefineData[i].Name_to;
                }
            }
            return name;
        }
        #endregion

        public class AnimactionClipData
        {
            public AnimationClip clip;
            public string animName;
        }

	}
	
}
