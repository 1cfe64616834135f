/*
 * Counts down a duration set by SetTime, subtracting the elapsed time passed to each Update call;
 * a negative timer means stopped or finished. When an Update takes the timer below zero,
 * OnCountDownFinish fires every time and the callback given to SetTime fires once.
 */
using UnityEngine;

//倒數計時處理
public class CountDownTimer
{
    //時間倒數結束時的回傳
    public delegate void CountDownFinishFunPtr();
    public CountDownFinishFunPtr OnCountDownFinish;
    //持續時間
    public float mTime;
    //計時器
    public float mTimer = -1f;
    //倒數結束回傳
    CountDownFinishFunPtr mCallBack;

    //設置持續時間
    public void SetTime(float time, bool startCountDown = false, CountDownFinishFunPtr callBack = null)
    {
        mTime = time;
        mCallBack = callBack;

        if (startCountDown)
        {
            Start();
        }
    }
    //開啟計時器
    public void Start()
    {
        // Start does nothing while a countdown is running, whereas Restart always resets to the
        // full duration.
        if (IsTimeUp())
        {
            mTimer = mTime;
        }
    }
    //關閉計時器
    public void Stop()
    {
        mTimer = -1;
    }
    //重啟計時器
    public void Restart()
    {
        mTimer = mTime;
    }
    //是否等於零
    public bool IsTimeUp()
    {
        // A timer at exactly 0 is not yet up; it finishes on the Update that takes it below zero.
        return (mTimer < 0);
    }
    //更新
    public void Update(float dt)
    {
        if(IsTimeUp() == false)
        {
            mTimer -= dt;

            if(IsTimeUp())
            {
                if(OnCountDownFinish != null)
                {
                    OnCountDownFinish();
                }

                if(mCallBack != null)
                {
                    CountDownFinishFunPtr callBack = mCallBack;
                    // Cleared before the call, so a one-shot callback never runs again on a later
                    // restart.
                    mCallBack = null;
                    callBack();
                }
            }
        }
    }
    //取出時間百分比
    public float GetPercent(bool isReverse = false)
    {
        if(isReverse)
        {
            return 1 - GetDiffPercent();
        }

        return GetDiffPercent();
    }
    float GetDiffPercent()
    {
        // With mTime 10 and mTimer 4 this gives 0.6, or 0.4 reversed; a stopped timer at -1 clamps
        // to 1.
        return Mathf.Clamp((mTime - mTimer) / mTime, 0, 1);
    }
}
