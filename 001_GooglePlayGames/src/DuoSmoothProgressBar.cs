/*
 * Animates a two-layer progress bar: child Bar_0 is the front bar that moves first, and Bar_1 is a
 * rear bar that trails it. Each layer is a ProgressData struct that OnUpdate advances once per
 * frame. SetBarInitData sets the range and links the rear layer to the front bar, and SetDelta
 * then shifts both targets. The front layer moves over 1 second with no delay, and the rear over
 * 1.5 seconds after a 0.5 second delay, so a loss leaves the rear bar showing the old value
 * briefly.
 */
using UnityEngine;
using Cyterix;

public class DuoSmoothProgressBar : AdvanceComponent
{
    /// <summary>
    /// These structs are updated in place through the array element, as in
    /// mDuoProgressDatas[i].Update, so copying one into a local would lose its changes.
    /// </summary>
    private ProgressData[] mDuoProgressDatas;
    private TimeConfig[] mTimeConfigs;

    public ProgressBar mFrontBar;

    protected override void OnConstructor()
    {
        mTimeConfigs = new TimeConfig[2];
        mTimeConfigs[0] = new TimeConfig(1);
        mTimeConfigs[1] = new TimeConfig(1.5f, .5f);
        var thisUi = GetComponent<BaseUI>();
        mDuoProgressDatas = new ProgressData[2];
        for (var i = 0; i < mDuoProgressDatas.Length; i++)
        {
            mDuoProgressDatas[i].bar = (ProgressBar)thisUi.GetChild("Bar_" + i);
        }
        mFrontBar = mDuoProgressDatas[0].bar;
    }

    protected override void OnInit()
    {
    }

    protected override void OnCompDestroy()
    {
    }

    protected override void OnUpdate(float dt)
    {
        for (var i = 0; i < mDuoProgressDatas.Length; i++)
        {
            mDuoProgressDatas[i].Update(dt);
        }
    }

    public void SetBarInitData(float max, float current)
    {
        for (var i = 0; i < mDuoProgressDatas.Length; i++)
        {
            // Set is called without its delay argument, so both layers start with delay_time 0,
            // and their first Update only draws the initial percent.
            mDuoProgressDatas[i].Set(max, current, mTimeConfigs[i].interval_time, i == 0 ? null : mFrontBar);
        }
    }

    public void SetDelta(float delta)
    {
        for (var i = 0; i < mDuoProgressDatas.Length; i++)
        {
            // On a decrease, an idle rear layer first snaps to the front layer's current value.
            // Layer 0's SetDelta has not moved that value yet, so the trailing gap starts from
            // what was on screen.
            if (i > 0 && delta < 0 && !mDuoProgressDatas[i].is_playing)
            {
                mDuoProgressDatas[i].SetCurrent(mDuoProgressDatas[0].current_value);
            }
            mDuoProgressDatas[i].SetDelta(delta, mTimeConfigs[i].delay_time);
        }
    }

    public int GetFrontBarTargetvalue()
    {
        return (int) mDuoProgressDatas[0].target_value;
    }

    private struct ProgressData
    {
        public ProgressBar bar;
        public ProgressBar front_bar;

        public float delay_time;
        public float interval_time;
        public float max_value;
        public float current_value;
        public float target_value;
        public float source_value;

        public bool is_playing;

        public void Update(float dt)
        {
            // Runs while a delay is pending on a bar or while the layer is animating. Once
            // delay_time is negative and playing stops, the layer idles until SetDelta rearms the
            // delay.
            if (bar != null && delay_time >= 0
            || is_playing)
            {
                delay_time -= dt;
                if (delay_time < 0)
                {
                    is_playing = true;

                    // The rate is linear: the whole change from source to target takes
                    // interval_time seconds.
                    var step_value = (target_value - source_value)*dt/interval_time;

                    // rear bar start to show, have to wait front bar clear
                    if (step_value > 0 && IsRearBar)
                    {
                        // A rising rear layer chases the front bar's displayed value instead of
                        // its own target. It stops with delay_time -1 when the front bar is not
                        // ahead of it.
                        if (front_bar.Percent > bar.Percent)
                        {
                            step_value = (GetFrontBarCurrent() - source_value)*dt/interval_time;
                        }
                        else
                        {
                            is_playing = false;
                            delay_time = -1;
                            return;
                        }
                    }

                    var current_per = current_value/max_value;
                    var remain_value = target_value - current_value;
                    var interval_value = max_value/100;

                    if (step_value > 0)
                    {
                        // Each step is at least 1% of max but never passes the target. For
                        // example, with max 1000, a move from 500 to 400, interval 1 and dt 0.016,
                        // the raw step of -1.6 is raised to -10. The last step then lands exactly
                        // on 400 and ends playback.
                        step_value = Mathf.Clamp(step_value, (remain_value < interval_value) ? remain_value : interval_value, remain_value);
                    }
                    else if (step_value < 0)
                    {
                        step_value = Mathf.Clamp(step_value, remain_value, (remain_value > -interval_value) ? remain_value : -interval_value);
                    }
                        

                    current_value += step_value;
                    if (current_value == target_value)
                    {
                        is_playing = false;
                        source_value = target_value;
                    }
                    current_per = current_value/max_value;
                    // Any nonzero fill below 3% is drawn as 3% so it stays visible; SetCurrent
                    // skips this floor.
                    if (current_per > 0 && current_per < 0.03)
                    {
                        current_per = 0.03f;
                    }
                    bar.Percent = current_per;
                }
            }
        }

        public void Set(float max, float current, float interval, ProgressBar frontBar, float delay = 0)
        {
            max_value = max;
            source_value = current;
            current_value = current;
            target_value = current;
            interval_time = interval;
            front_bar = frontBar;
            delay_time = delay;
        }

        public void SetCurrent(float current)
        {
            current_value = current;
            bar.Percent = current_value/max_value;
        }
        public void SetDelta(float delta, float delay)
        {
            source_value = current_value;
            target_value += delta;
            // Targets are kept within 0..max, so repeated deltas cannot push the bar past either
            // end.
            target_value = Mathf.Clamp(target_value, 0, max_value);
            if (delay_time < 0 && !is_playing)
            {
                delay_time = delay;
            }
        }

        public bool IsRearBar
        {
            get { return front_bar != null; }
        }

        private float GetFrontBarCurrent()
        {
            return front_bar.Percent*max_value;
        }
    }

    private struct TimeConfig
    {
        public float delay_time;
        public float interval_time;

        public TimeConfig(float interval, float delay = 0)
        {
            interval_time = interval;
            delay_time = delay;
        }
    }
}
