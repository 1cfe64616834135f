/*
 * Measures frame rate over repeating intervals and keeps the latest reading as a formatted string,
 * logged on every update. Each frame adds one scaled per-frame rate and counts the frame. When the
 * interval runs out, it forms two readings: the mean of those per-frame rates, and the frame count
 * divided by the game time elapsed. Then it resets the counters. Show and Hide only gate this
 * accumulation; they leave the counters as they are.
 */
using UnityEngine;

namespace Cyterix
{
    public class FPSService : InstanceService<FPSService>
    {
        public float _UpdateInterval = 0.5f;
        public int _ShowSceneLogTime = 30;
        private int mShowSceneLogTimer = 0;
        private bool _IsPrintSceneObject = false;

        private string mFPSFormat = "";
        public string FPS
        {
            get { return mFPSFormat; }
        }

        private float mAccum = 0.0f;
        private int mFrames = 0;
        private float mTimeLeft;
        private float mLastInterval = 0.0f; 

        protected override void OnInit()
        {
            mTimeLeft = _UpdateInterval;
        }
        private bool _IsEnable = true;
        /// <summary>
        /// While hidden, mLastInterval stays put, so the first frames-over-time reading after Show
        /// also covers the hidden span.
        /// </summary>
        protected override void OnUpdate(float dt)
        {
            if (!_IsEnable)
                return;

            mTimeLeft -= Time.deltaTime;
            // Adds timeScale divided by deltaTime; for example, timeScale 1 with deltaTime 0.02
            // adds 50, so the mean stays a per-frame rate.
            mAccum += Time.timeScale / Time.deltaTime;
            ++mFrames;
            
            if (mTimeLeft <= 0.0)
            {
                float curTime = Time.time;
                float fps = mAccum / mFrames;
                // For example, 30 frames over 0.5 units of Time.time gives 60.
                float pfps = mFrames / (curTime - mLastInterval);
                mFPSFormat = CyterixConvert.StringFormat("[{0:F2}] [{1:F2}] FPS", fps, pfps);
                mTimeLeft = _UpdateInterval;
                mAccum = 0.0f;
                mFrames = 0;
                mLastInterval = curTime;
                if (_IsPrintSceneObject)
                {
                    ++mShowSceneLogTimer;
                    // Counts completed intervals; with the defaults of 30 intervals of 0.5, the
                    // names print once per 15 units of game time.
                    if (mShowSceneLogTimer >= _ShowSceneLogTime)
                    {
                        DetectLeaks.PrintAllSceneGameObjectNames();
                        mShowSceneLogTimer = 0;
                    }
                }
            }
            // Runs every frame, not only when an interval ends, and repeats the last reading; it
            // is empty until the first interval completes.
            DebugConsole.Log(mFPSFormat);
        }

        public void Show()
        {
            _IsEnable = true;
        }

        public void Hide()
        {
            _IsEnable = false;
        }
    }
}
