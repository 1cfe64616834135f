using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// Tweens the properties of a widget: each queued AnimationObj moves the named properties of
    /// its Obj to ("To"), from ("From") or by ("By") the given values over Duration seconds, after
    /// its "delay". When every animation of a run has ended, a Once run sends the callback message
    /// to the callback object; a Loop run starts again from the first values.
    /// </summary>
    public class Animator : CyterixComponent
    {
        public class AnimationObj
        {
            public EffectMode EffectMode;
            public float Duration;
            public Hashtable Properties = new Hashtable();
            public object Obj;
            public string Cmd = "To";
            public object UserData;
            public bool isScaledDT = true;
        }

        /// <summary>
        /// One property of one running animation: where it starts, where it ends.
        /// </summary>
        private class Track
        {
            public AnimationObj Anim;
            public MemberInfo Member;
            public object From;
            public object To;
            public float Delay;
            public float Elapsed;
            public bool IsEnd;
        }

        #region Fields

        private CyterixSTL.List<AnimationObj> mAnimations = new CyterixSTL.List<AnimationObj>();
        private CyterixSTL.List<Track> mTracks = new CyterixSTL.List<Track>();
        private Ani.Animate mAnimateMode = Ani.Animate.Once;
        private bool mIsPlaying = false;
        private GameObject mCallbackObj;
        private object mCallbackMsg;
        private object mCallbackParams;

        #endregion

        public Ani.Animate AnimateMode
        {
            get { return mAnimateMode; }
        }

        #region Animate

        public void AnimateTo(BaseUI ui, float duration, GameObject callbackObj, object callbackMsg, object callbackParams, bool isScaledDT, params object[] args)
        {
            Animate("To", ui, duration, callbackObj, callbackMsg, callbackParams, isScaledDT, args);
        }

        public void AnimateFrom(BaseUI ui, float duration, GameObject callbackObj, object callbackMsg, object callbackParams, bool isScaledDT, params object[] args)
        {
            Animate("From", ui, duration, callbackObj, callbackMsg, callbackParams, isScaledDT, args);
        }

        public void AnimateBy(BaseUI ui, float duration, GameObject callbackObj, object callbackMsg, object callbackParams, bool isScaledDT, params object[] args)
        {
            Animate("By", ui, duration, callbackObj, callbackMsg, callbackParams, isScaledDT, args);
        }

        /// <summary>
        /// args are name and value pairs, as in ("Pos", new Vector2(10, 20), "delay", 0.5f).
        /// </summary>
        private void Animate(string cmd, BaseUI ui, float duration, GameObject callbackObj, object callbackMsg, object callbackParams, bool isScaledDT, object[] args)
        {
            AnimationObj anim = new AnimationObj();
            anim.EffectMode = EffectMode.transAnim;
            anim.Obj = ui;
            anim.Cmd = cmd;
            anim.Duration = duration;
            anim.isScaledDT = isScaledDT;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                anim.Properties[(string)args[i]] = args[i + 1];
            }
            AddAnimate(anim);
            StartAnimation(Ani.Animate.Once, callbackObj, callbackMsg, callbackParams);
        }

        public void AddAnimate(AnimationObj anim)
        {
            mAnimations.Add(anim);
        }

        public void StartAnimation(Ani.Animate animateMode, GameObject callbackObj, object callbackMsg, object callbackParams)
        {
            mAnimateMode = animateMode;
            mCallbackObj = callbackObj;
            mCallbackMsg = callbackMsg;
            mCallbackParams = callbackParams;
            BuildTracks();
            mIsPlaying = true;
        }

        public void StopAnimation()
        {
            mIsPlaying = false;
        }

        /// <summary>
        /// Drops every queued animation; the properties keep the values they have reached.
        /// </summary>
        public void ClearAnimation(GameObject obj)
        {
            mIsPlaying = false;
            mAnimations.Clear();
            mTracks = new CyterixSTL.List<Track>();
        }

        /// <summary>
        /// True while a run still has a track to play, so starting another one breaks it off; a run
        /// whose last value starts the next state (a State set at its end) is not broken off.
        /// </summary>
        public bool IsShowBreakOffMsg()
        {
            return mIsPlaying && mTracks.Exists(track => !track.IsEnd);
        }

        #endregion

        #region Tracks

        private void BuildTracks()
        {
            mTracks = new CyterixSTL.List<Track>();
            foreach (AnimationObj anim in mAnimations)
            {
                if (anim.Obj == null)
                    continue;
                float delay = anim.Properties.ContainsKey("delay") ? Convert.ToSingle(anim.Properties["delay"]) : 0f;
                foreach (DictionaryEntry entry in anim.Properties)
                {
                    string name = (string)entry.Key;
                    if (name == "delay" || entry.Value == null)
                        continue;
                    MemberInfo member = FindMember(anim.Obj.GetType(), name);
                    if (member == null)
                    {
                        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning, anim.Obj + " has no property " + name + " to animate");
                        continue;
                    }
                    Track track = new Track();
                    track.Anim = anim;
                    track.Member = member;
                    track.Delay = delay;
                    object current = GetValue(anim.Obj, member);
                    if (anim.Cmd == "From")
                    {
                        track.From = entry.Value;
                        track.To = current;
                    }
                    else if (anim.Cmd == "By")
                    {
                        track.From = current;
                        track.To = Add(current, entry.Value);
                    }
                    else
                    {
                        track.From = current;
                        track.To = entry.Value;
                    }
                    mTracks.Add(track);
                }
            }
        }

        private void Update()
        {
            if (!mIsPlaying)
                return;

            bool isAllEnd = true;
            CyterixSTL.List<Track> tracks = mTracks;
            foreach (Track track in tracks)
            {
                if (track.IsEnd)
                    continue;
                track.Elapsed += track.Anim.isScaledDT ? Time.deltaTime : Time.unscaledDeltaTime;
                float t = track.Anim.Duration <= 0f ? 1f : (track.Elapsed - track.Delay) / track.Anim.Duration;
                if (track.Elapsed < track.Delay)
                {
                    isAllEnd = false;
                    continue;
                }
                if (t >= 1f)
                {
                    t = 1f;
                    track.IsEnd = true;
                }
                else
                {
                    isAllEnd = false;
                }
                // A value that can't be blended (IsVisible) is set only when its run ends, so the
                // widget keeps what it is given meanwhile.
                object value = Lerp(track.From, track.To, t);
                if (value != null)
                    SetValue(track.Anim.Obj, track.Member, value);
                // A value that starts another run on this widget (IsVisible false playing its hide
                // state) ends this one and hands this frame to the new run.
                if (tracks != mTracks)
                {
                    Update();
                    return;
                }
            }

            if (!isAllEnd)
                return;

            if (mAnimateMode == Ani.Animate.Loop)
            {
                foreach (Track track in mTracks)
                {
                    track.Elapsed = 0f;
                    track.IsEnd = false;
                }
                return;
            }

            mIsPlaying = false;
            if (mCallbackObj != null && mCallbackMsg != null)
                mCallbackObj.SendMessage(mCallbackMsg.ToString(), mCallbackParams, SendMessageOptions.DontRequireReceiver);
        }

        private static MemberInfo FindMember(Type type, string name)
        {
            PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (property != null && property.CanRead && property.CanWrite)
                return property;
            return type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        }

        private static object GetValue(object obj, MemberInfo member)
        {
            if (member is PropertyInfo)
                return ((PropertyInfo)member).GetValue(obj, null);
            return ((FieldInfo)member).GetValue(obj);
        }

        private static void SetValue(object obj, MemberInfo member, object value)
        {
            if (member is PropertyInfo)
                ((PropertyInfo)member).SetValue(obj, value, null);
            else
                ((FieldInfo)member).SetValue(obj, value);
        }

        /// <summary>
        /// Numbers, vectors and colours move smoothly; any other value is set when the animation
        /// ends (null until then).
        /// </summary>
        private static object Lerp(object from, object to, float t)
        {
            if (to is float)
                return Mathf.Lerp(Convert.ToSingle(from), (float)to, t);
            if (to is int)
                return (int)Mathf.Round(Mathf.Lerp(Convert.ToSingle(from), (int)to, t));
            if (to is Vector2)
                return Vector2.Lerp((Vector2)from, (Vector2)to, t);
            if (to is Vector3)
                return Vector3.Lerp((Vector3)from, (Vector3)to, t);
            if (to is Color)
                return Color.Lerp((Color)from, (Color)to, t);
            return t >= 1f ? to : null;
        }

        private static object Add(object value, object by)
        {
            if (by is float)
                return Convert.ToSingle(value) + (float)by;
            if (by is int)
                return Convert.ToInt32(value) + (int)by;
            if (by is Vector2)
                return (Vector2)value + (Vector2)by;
            if (by is Vector3)
                return (Vector3)value + (Vector3)by;
            if (by is Color)
                return (Color)value + (Color)by;
            return by;
        }

        #endregion
    }
}
