using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// The sound of a widget: a layout's audio effect sets which sound to play (once, after a
    /// delay, or looping under the widget's name) and which looping sound to stop, and plays it
    /// through the AudioService.
    /// </summary>
    public class GuiAudio : CyterixComponent
    {
        #region Fields

        private string mPlaySound = "";
        private string mStopSound = "";
        private float mDelaySound = 0f;
        private bool mIsSoundLoop = false;

        #endregion

        #region Properties

        public string PlaySound
        {
            get { return mPlaySound; }
            set { mPlaySound = value; }
        }

        public string StopSound
        {
            get { return mStopSound; }
            set { mStopSound = value; }
        }

        public float DelaySound
        {
            get { return mDelaySound; }
            set { mDelaySound = value; }
        }

        public bool IsSoundLoop
        {
            get { return mIsSoundLoop; }
            set { mIsSoundLoop = value; }
        }

        #endregion

        /// <summary>
        /// Takes the sound settings the effect carries (PlaySound, StopSound, DelaySound,
        /// IsSoundLoop), then stops and plays.
        /// </summary>
        public void PlayAudio(Animator.AnimationObj anim)
        {
            foreach (System.Collections.DictionaryEntry entry in anim.Properties)
            {
                switch ((string)entry.Key)
                {
                    case "PlaySound":
                        mPlaySound = (string)entry.Value;
                        break;
                    case "StopSound":
                        mStopSound = (string)entry.Value;
                        break;
                    case "DelaySound":
                        mDelaySound = System.Convert.ToSingle(entry.Value);
                        break;
                    case "IsSoundLoop":
                        mIsSoundLoop = (bool)entry.Value;
                        break;
                }
            }

            if (AudioService.IsNull())
                return;

            if (!string.IsNullOrEmpty(mStopSound))
                AudioService.Instance.Stop(mStopSound);

            if (string.IsNullOrEmpty(mPlaySound))
                return;

            if (mIsSoundLoop)
                AudioService.Instance.PlayLoop(mPlaySound, mPlaySound, false, mDelaySound);
            else if (mDelaySound > 0f)
                AudioService.Instance.StartCoroutine(AudioService.Instance.PlayDelaySound(mPlaySound, mDelaySound, false));
            else
                AudioService.Instance.PlayOnce(mPlaySound, false);
        }
    }
}
