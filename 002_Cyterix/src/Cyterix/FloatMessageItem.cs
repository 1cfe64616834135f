/*
 * Drives one reusable floating message. A timer started by Reset keeps the attached BaseUI fully
 * visible for ShowTime, then fades its alpha to zero over FadeOutTime. The owner hooks delegates
 * to learn when the message has faded (OnDisappear) and when its total time has run out
 * (OnTimeUp), and to push new data into the view (OnRefreshUserData). IsUsed reports whether the
 * UI is shown, so a hidden item can be started again with Reset.
 */
using UnityEngine;
using System;

namespace Cyterix
{
    /// <summary>
    /// 浮动消息
    /// </summary>
    public class FloatMessageItem : AdvanceComponent
    {
        private BaseUI mUI;
        public BaseUI UI { get { return mUI; } }
        private float mTimer;
        public float Timer { get { return mTimer; } }
        //时间达到则设置为非激活, 当前采用淡出效果, 所以时间达到时还不会隐藏, 而是设置Alpha, 当Alpha为0时再隐藏
        public delegate void OnTimeUpFunPtr(FloatMessage ui);
        public OnTimeUpFunPtr OnTimeUp;
        //当前显示消息已结束
        public delegate void OnDisappearFunPtr(FloatMessageItem item);
        public OnDisappearFunPtr OnDisappear;
        //重置位置
        public delegate void OnRefreshPositionFunPtr(int idx);
        public OnRefreshPositionFunPtr OnRefreshPosition;
        private float mShowTime;
        public float ShowTime
        {
            get { return mShowTime; }
            // Negative values are clamped to zero here and in FadeOutTime, so the total set by
            // Reset is never negative.
            set { mShowTime = Math.Max(value, 0); }
        }
        private float mFadeOutTime;
        public float FadeOutTime
        {
            get { return mFadeOutTime; }
            set { mFadeOutTime = Math.Max(value, 0); }
        }
        //更新用户数据
        public delegate void OnRefreshUserDataFunPtr(object userData);
        public OnRefreshUserDataFunPtr OnRefreshUserData;

        protected override void OnConstructor()
        {
            // Every other member dereferences mUI, so this component must sit on the same object
            // as a BaseUI.
            mUI = GetComponent<BaseUI>();
            if (mUI != null)
                mUI.IsVisible = false;//初始隐藏

            if (mUI == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "can not find ui in FloatMessageItem");
            }
        }

        protected override void OnUpdate(float dt)
        {
            // A timer at zero means idle, either never started or stopped by DisappearImmediately,
            // so neither callback fires.
            if (mTimer <= 0) return;
            mTimer -= dt;
            //根据时间淡出效果
            if (mUI.IsVisible && mTimer <= FadeOutTime)
            {
                // Example with ShowTime 2 and FadeOutTime 1: the timer starts at 3 and the UI
                // stays opaque until the timer reaches 1. At 0.5 the alpha is 0.5, and once alpha
                // reaches 0, OnDisappear fires before the UI is hidden.
                mUI.Alpha = Mathf.Clamp(mTimer / FadeOutTime, 0, 1);
                if (mUI.Alpha <= 0)
                {
                    if (OnDisappear != null)
                        OnDisappear(this);
                    mUI.IsVisible = false;
                }
            }
            if (mTimer <= 0)//show message time up
            {
                // mUI is passed through an 'as' cast, so the callback receives null when the UI is
                // not a FloatMessage.
                if (OnTimeUp != null)
                    OnTimeUp(mUI as FloatMessage);
            }
        }

        /// <summary>
        /// 重置开始计时
        /// </summary>
        public void Reset()
        {
            mUI.Alpha = 1;
            mUI.IsVisible = true;
            // The timer spans the visible time plus the fade, and the fade begins once it falls to
            // FadeOutTime.
            mTimer = ShowTime + FadeOutTime;
        }

        /// <summary>
        /// 立即结束
        /// </summary>
        public void DisappearImmediately()
        {
            mUI.IsVisible = false;
            // Zeroing the timer makes OnUpdate return early, so OnTimeUp is not raised for a
            // message ended this way.
            mTimer = 0;
            if (OnDisappear != null)
                OnDisappear(this);
        }

        /// <summary>
        /// 刷新用户数据
        /// </summary>
        /// <param name="userData"></param>
        public void RefreshUserData(object userData)
        {
            if (OnRefreshUserData != null)
                OnRefreshUserData(userData);
        }

        /// <summary>
        /// 是否正在使用的显示
        /// </summary>
        public bool IsUsed { get { return mUI.IsVisible; } }
    }
}
