/*
 * Drives one effect object: controlled particle systems or model parts, timed sound clips,
 * straight-line movement and an optional life span. OnConstructor wraps each controlled GameObject
 * in an FxObj and builds the FxAudio and FxLife helpers. Play sets the playing flag, after which
 * OnUpdate advances audio, moves the transform and, with auto-destroy on, checks the life timer.
 * Destroy either removes the GameObject or, when IsRealDestroy is false, hides it and fires the
 * destroy callbacks instead.
 */
using UnityEngine;
using System;

namespace Cyterix
{
    public class FxComponent : AdvanceComponent {

        #region public类型
        /// <summary>
        /// One clip entry: Delay is seconds after playing starts, measured by FxAudio; a negative
        /// Delay means the clip never plays; Loop clips are stopped again by StopAudio.
        /// </summary>
        [Serializable]
        public class AudioData
        {
            public string Name;
            public float Volume;
            public float Delay;
            public bool Loop;
        }

        /// <summary>
        /// Speed is units per second, applied with Time.deltaTime; a Speed of zero or below
        /// disables movement. PosOffset is only read through GetPosOffset.
        /// </summary>
        [Serializable]
        public class Movement
        {
            public float Speed;
            public Vector3 MoveDirection;
            public float PosOffset;
        }
        #endregion

        #region  Inspector属性
        // 是否可控制
        public bool _Controllable;
        // 被控制的游戏物体
        public GameObject[] _GameObjects;

        //// 放完后是否销毁
        public bool _AutoDestroy;
        ////特效的生命周期，如果是控制特效类型的,也需要设置，这个时停止的时间
        public float _FxLifeTime;
        //// 是否马上播放
        public bool _PlayImmediately;

        public AudioData[] _Audios;
        public Movement _Movement;


        /// <summary>
        /// Two callback slots with the same signature; where callbacks fire, both are invoked,
        /// _OnDestoryHandle first.
        /// </summary>
        public delegate void OnDestoryFunPtr(FxComponent fxComponent);
        public OnDestoryFunPtr OnDestoryHandle;
        public OnDestoryFunPtr _OnDestoryHandle;


        #endregion


        #region 内部类型
        /// <summary>
        /// Wraps one controlled GameObject's ParticleSystem and FxModelComponent, either of which
        /// may be absent; every method skips a missing part, and a null GameObject makes all
        /// methods do nothing.
        /// </summary>
        private class FxObj
        {
            private readonly ParticleSystem mParticleSystem;
            private readonly FxModelComponent mModelComponent;
            /// <summary>
            /// Initial values are captured once so Scale always multiplies the original, never a
            /// scaled value: Scale(2) then Scale(3) leaves size at three times the original.
            /// </summary>
            private readonly float mParticleSystemInitStartSize;
            private readonly float mParticleSystemInitStartSpeed;
            private readonly float mParticleSystemInitStartRotation;
            private readonly Vector3 mModelComponentInitScale;

            public FxObj(GameObject go)
            {
                if (go == null)
                {
                    return;
                }

                mModelComponent = go.GetComponent<FxModelComponent>();
                mParticleSystem = go.GetComponent<ParticleSystem>();
                if (mParticleSystem != null)
                {
                    mParticleSystemInitStartSize = mParticleSystem.startSize;
                    mParticleSystemInitStartSpeed = mParticleSystem.startSpeed;
                    mParticleSystemInitStartRotation = mParticleSystem.startRotation;
                }
                if (mModelComponent != null)
                {
                    mModelComponentInitScale = mModelComponent.transform.localScale;
                }
            }

            public void Play()
            {
                if (mParticleSystem != null)
                {
                    mParticleSystem.Play();
                }

                if (mModelComponent != null)
                {
                    mModelComponent.MeshPrefabEnable(true);
                }
            }

            public void Stop()
            {
                if (mParticleSystem != null)
                {
                    mParticleSystem.Stop();
                }

                if (mModelComponent != null)
                {
                    mModelComponent.MeshPrefabEnable(false);
                }
            }

            /// <summary>
            /// Unlike Stop, Clear also removes particles already alive, so the effect vanishes at
            /// once.
            /// </summary>
            public void QuickStop()
            {
                if (mParticleSystem != null)
                {
                    mParticleSystem.Stop();
                    mParticleSystem.Clear();
                }

                if (mModelComponent != null)
                {
                    mModelComponent.MeshPrefabEnable(false);
                }
            }

            public void SetRenderQueue(int value)
            {
                if (mParticleSystem != null)
                {
                    // Changes only this particle system's renderer material; model parts are
                    // untouched.
                    mParticleSystem.GetComponent<ParticleSystemRenderer>().material.renderQueue = value;
                }
            }

            public void Scale(float ratio)
            {
                if (mParticleSystem != null)
                {
                    mParticleSystem.startSize = mParticleSystemInitStartSize * ratio;
                    mParticleSystem.startSpeed = mParticleSystemInitStartSpeed * ratio;
                    mParticleSystem.startRotation = mParticleSystemInitStartRotation * ratio;
                }

                if (mModelComponent != null)
                {
                    mModelComponent.transform.localScale = mModelComponentInitScale * ratio;
                }
            }

            /// <summary>
            /// Restores the captured size, speed, rotation and scale, and lets the model component
            /// reset itself.
            /// </summary>
            public void Reset()
            {
                if (mParticleSystem != null)
                {
                    mParticleSystem.startSize = mParticleSystemInitStartSize;
                    mParticleSystem.startSpeed = mParticleSystemInitStartSpeed;
                    mParticleSystem.startRotation = mParticleSystemInitStartRotation;
                }

                if (mModelComponent != null)
                {
                    mModelComponent.transform.localScale = mModelComponentInitScale;
                    mModelComponent.Reset();
                }
            }
        }

        /// <summary>
        /// Plays each AudioData once after its delay, measured by accumulating frame time; mDelays
        /// is a working copy of the delays that StopAudio restores.
        /// </summary>
        private class FxAudio
        {
            private readonly string mName;
            private readonly AudioData[] mAudioDatas;
            private readonly int mLength;
            private readonly float[] mDelays;
            private float mDt;

            public FxAudio(string name, AudioData[] audioDatas)
            {
                mName = name;
                mAudioDatas = audioDatas;

                mLength = mAudioDatas.Length;
                mDelays = new float[mLength];

                InitDelays();
            }

            private void InitDelays()
            {
                for (var i = 0; i < mLength; i++)
                {
                    mDelays[i] = mAudioDatas[i].Delay;
                }
            }

            public void PlayAudio(float dt)
            {
                // Without an AudioService the method returns before adding dt, so the clip timer
                // does not advance.
                if (InstanceService<AudioService>.IsNull())
                {
                    return;
                }

                mDt += dt;
				for(var i = 0; i < mLength; i++)
                {
                    var delay = mDelays[i];
                    // Example: delays 0 and 0.5 with frames of 0.2 s play clip 0 on the first
                    // frame and clip 1 on the third, when the total reaches 0.6.
                    if (mDt < delay || delay < 0f)
                    {
                        continue;
                    }
                    mDelays[i] = -1f; //设置为不能播放

                    var data = mAudioDatas[i];
                    if (data.Loop == true)
                    {
                        // Looping clips are keyed by GameObject name plus clip name, the same key
                        // StopAudio uses to stop them; one-shot clips are not tracked.
                        var handle = InstanceService<AudioService>.Instance.PlayLoop(mName + "_" + data.Name, data.Name, false, 0f);
                        InstanceService<AudioService>.Instance.SetVolume(handle, data.Volume);
                    }
                    else
                    {
                        InstanceService<AudioService>.Instance.PlayOnce(data.Name, false, data.Volume);
                    }
                }
            }

            public void StopAudio()
            {
                // Timer and delays are reset before the service check, so the schedule restarts
                // even without an AudioService.
                mDt = 0;
                InitDelays();
                if (InstanceService<AudioService>.IsNull())
                {
                    return;
                }
                for(var i = 0; i < mLength; i++)
                {
                    var data = mAudioDatas[i];

                    if (data.Loop == true)
                    {
                        InstanceService<AudioService>.Instance.Stop(mName + "_" + data.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Counts elapsed time against a life span; IsOver returns true once the accumulated time
        /// reaches it, so a life time of 0 ends on the first call.
        /// </summary>
        private class FxLife
        {
            private float mLifeTime;
            private float mDt;

            public FxLife(float life_time)
            {
                Reset(life_time);
            }

            public bool IsOver(float dt)
            {
                mDt += dt;

                return mDt >= mLifeTime;
            }

            public void Reset(float life_time = 0)
            {
                mDt = 0;
                mLifeTime = life_time;
            }
        }
        #endregion


        #region 接口
        public FxInitData FxInitData
        {
            get
            {
                return mFxInitData;
            }
        }

        /// <summary>
        /// Only stores the values in mFxInitData for readers of FxInitData; it does not move,
        /// reparent or time the effect.
        /// </summary>
        public void SetInitData(Transform parent, Vector3 pos, Vector3 moveDirection, float speed, float fxLifeTime)
        {
            mFxInitData.parent = parent;
            mFxInitData.pos = pos;
            mFxInitData.moveDirection = moveDirection;
            mFxInitData.speed = speed;
            mFxInitData.fxLifeTime = fxLifeTime;
        }
        #endregion


        #region  私有属性
        // fx名称
        string mFxName;

        // 自身播放特效
        FxObj[] mFXobjs;
        FxAudio mFxAudio;
        FxLife mFxLife;

        FxInitData mFxInitData;

        private int mLength = 0;

        private bool mIsPlaying;

        private bool mIsRealDestroy = true;

        #endregion


        #region 游戏逻辑
        /// <summary>
        /// With _Controllable false mLength stays 0, so no FxObj is made and Play, Stop, Scale and
        /// SetRenderQueue leave no parts to drive. _Audios is read for its length, so it must not
        /// be null.
        /// </summary>
        protected override void OnConstructor()
        {
            if (_Controllable == true)
            {
                mLength = _GameObjects.Length;
            }

            mFXobjs = new FxObj[mLength];
            for (var i = 0; i < mLength; i++)
            {
                mFXobjs[i] = new FxObj(_GameObjects[i]);
            }

            mFxAudio = new FxAudio(gameObject.name, _Audios);
            mFxLife = new FxLife(_FxLifeTime);
        }

        /// <summary>
        /// Uses the serialized _FxLifeTime, so a life time set through SetFxLifeTime is discarded.
        /// </summary>
        public void Reset()
        {
            mFxAudio.StopAudio();
            mFxLife.Reset(_FxLifeTime);

            for (var i = 0; i < mLength; i++)
            {
                mFXobjs[i].Reset();
            }
        }

        protected override void OnInit()
        {
            if (_PlayImmediately == true)
            {
                Play();
            }
        }

        protected override void OnCompDestroy()
        {
            // Without a name set through SetFxName nothing is removed from FxService and neither
            // callback fires.
            if (string.IsNullOrEmpty(mFxName) == true)
            {
                return;
            }
            if (InstanceService<FxService>.IsNull() == false)
            {
                InstanceService<FxService>.Instance.RemoveKey(mFxName);
            }
            if (_OnDestoryHandle != null)
            {
                _OnDestoryHandle(this);
            }
            if (OnDestoryHandle != null)
            {
                OnDestoryHandle(this);
            }
        }

        /// <summary>
        /// Only Play and the hide path of Destroy change mIsPlaying; Stop and QuickStop leave it
        /// set, so audio timing and movement keep running.
        /// </summary>
        protected override void OnUpdate(float dt)
        {
            if (mIsPlaying == false)
            {
                return;
            }

            mFxAudio.PlayAudio(dt);
            Move();

            // Short-circuit: the life timer only advances while _AutoDestroy is true.
            if ((_AutoDestroy == true) && (mFxLife.IsOver(dt) == true))
            {
                Destroy();
            }
        }

        void Move()
        {
            if (_Movement.Speed <= 0)
            {
                return;
            }

            // Uses Time.deltaTime, not the dt passed to OnUpdate.
            float speed = _Movement.Speed * Time.deltaTime;

            // Turning the transform toward the direction first makes the local-forward Translate
            // follow MoveDirection.
            transform.forward = _Movement.MoveDirection.normalized;
            transform.Translate(Vector3.forward * speed);
        }

        public bool IsRealDestroy
        {
            get
            {
                return mIsRealDestroy;
            }
            set
            {
                mIsRealDestroy = value;
            }
        }

        /// <summary>
        /// When IsRealDestroy is true only Unity's Destroy is called here; otherwise the object is
        /// hidden, stops updating and fires both callbacks here.
        /// </summary>
        public void Destroy()
        {
            mFxAudio.StopAudio();
            if (mIsRealDestroy == true)
            {
                Destroy(gameObject);
            }
            else
            {
                mIsPlaying = false;
                gameObject.SetActive(false);
                if (_OnDestoryHandle != null)
                {
                    _OnDestoryHandle(this);
                }
                if (OnDestoryHandle != null)
                {
                    OnDestoryHandle(this);
                }
            }
        }
        #endregion

        #region get && set

        public void SetFxName(string fxName)
        {
            mFxName = fxName;
        }

        /// <summary>
        /// Also restarts the elapsed time at 0.
        /// </summary>
        public void SetFxLifeTime(float time)
        {
            mFxLife.Reset(time);
        }

        public void SetSpeed(float speed)
        {
            _Movement.Speed = speed;
        }

        public void SetMoveDirection(Vector3 move_direction)
        {
            _Movement.MoveDirection = move_direction;
        }

        public float GetPosOffset()
        {
            return _Movement.PosOffset;
        }
        #endregion


        /// <summary>
        /// Calling Play again does not reset the audio schedule or the life timer.
        /// </summary>
        public void Play()
        {
            for (var i = 0; i < mLength; i++)
            {
                mFXobjs[i].Play();
            }
            mIsPlaying = true;
        }

        /// <summary>
        /// Like Stop but also clears live particles; both restart the audio schedule.
        /// </summary>
        public void QuickStop()
        {
            for (var i = 0; i < mLength; i++)
            {
                mFXobjs[i].QuickStop();
            }
            mFxAudio.StopAudio();
        }

        public void Stop()
        {
            for (var i = 0; i < mLength; i++)
            {
                mFXobjs[i].Stop();
            }

            mFxAudio.StopAudio();
        }

        public void SetRenderQueue(int value)
        {
            for (int i = 0; i < mLength; i++)
            {
                mFXobjs[i].SetRenderQueue(value);
            }
        }

        public void Scale(float ratio)
        {
            for (int i = 0; i < mLength; i++)
            {
                mFXobjs[i].Scale(ratio);
            }
        }
    }
}
