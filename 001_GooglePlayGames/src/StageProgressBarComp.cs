/*
 * Sizes three child bars by mapping a value onto a width through piecewise-linear segments.
 * Construction reads the segment count from the limit bar's CustomValue and stores each segment
 * end's width as a fraction of the limit bar's designed width. SetLimitBarValues supplies the
 * value at each segment end. SetLimitBar, SetChangedBar and SetCurrentBar then resize their own
 * bar through SetBarByValue.
 */
using UnityEngine;
using System;
using Cyterix;

public class StageProgressBarComp : CyterixComponent
{
    BaseUI mUi = null;
    BaseUI mLimitBar = null;
    BaseUI mChangedBar = null;
    BaseUI mCurrentBar = null;
    float[] mLimitBarSizePercents = null;
    int[] mLimitBarValues = null;
    int mCurrentStage = 0;
    Vector2 mMaxSize = new Vector2();

    public BaseUI LimitBar { get { return mLimitBar; } }
    public BaseUI ChangedBar { get { return mChangedBar; } }
    public BaseUI CurrentBar { get { return mCurrentBar; } }

    protected override void OnConstructor()
    {
        mUi = GetComponent<BaseUI>();
        mLimitBar = mUi.GetChild("Limit_Bar");
        mChangedBar = mUi.GetChild("Changed_Bar");
        mCurrentBar = mUi.GetChild("Current_Bar");
        
        int stage_num = mLimitBar.CustomValue;

        // With zero segments, a single segment ending at full width is used.
        if(stage_num == 0)
        {
            mMaxSize = mLimitBar.Size;
            mLimitBarSizePercents = new float[] { 1.0f };
        }
        else
        {
            mMaxSize = mLimitBar.Size;

            mLimitBarSizePercents = new float[stage_num];

            for(int i = 0; i < stage_num ; ++i)
            {
                Vector2 to_size = mLimitBar.GetCustomProperty<Vector2>("LimitBarSize_" + i);
                // For example, a LimitBarSize_0 width of 150 on a 300-wide bar gives 0.5.
                mLimitBarSizePercents[i] = to_size.x / mMaxSize.x;
            }
        }
    }

    /// <summary>
    /// Finds the segment that contains the value and interpolates inside it. With percents {0.5,
    /// 1.0}, values {100, 300} and value 200, the start is (100, 0.5) and the end is (300, 1.0).
    /// The width is 300 * (100/200 * 0.5 + 0.5) = 225.
    /// </summary>
    void SetBarByValue(BaseUI bar , int value)
    {
        float map_value_start = 0.0f;
        float map_value_end = 0.0f;

        float map_percent_start = 0.0f;
        float map_percent_end = 0.0f;

        if (mLimitBarValues != null)
        {
            var min_length = Mathf.Min(mLimitBarSizePercents.Length,mLimitBarValues.Length);
            for(int i = 0; i < min_length  ; ++i)
            {
                if (value > mLimitBarValues[i])
                {
                    map_value_start = mLimitBarValues[i];
                    map_percent_start = mLimitBarSizePercents[i];
                }
                else
                {
                    map_value_end = mLimitBarValues[i];
                    map_percent_end = mLimitBarSizePercents[i];
                    break;
                }
            }
        }
        
        // The starting value is a float, so the division here is not integer division.
        float map_value = mMaxSize.x * ( 
            ((value - map_value_start) / (map_value_end - map_value_start)) * 
            (map_percent_end - map_percent_start) + map_percent_start);
        
        Vector2 size = new Vector2(map_value, mMaxSize.y);

        bar.Size = size;
    }

    public void SetLimitBarValues(int[] limit_values)
    {
        mLimitBarValues = limit_values;
    }

    public void SetLimitBar(int value)
    {
        SetBarByValue(mLimitBar, value);
    }
    
    public void SetChangedBar(int value)
    {
        Vector2 size_now = mChangedBar.Size;
        // Plays ON (value > 0) or OFF only while the bar has zero width, so it animates only when
        // it first changes from empty.
        if (size_now.x.Equals(0.0f))
        {
            mChangedBar.PlayEffectAnimation(value > 0 ? GuiState.ON : GuiState.OFF);
        }

        SetBarByValue(mChangedBar, value);
    }

    public void SetCurrentBar(int value)
    {
        SetBarByValue(mCurrentBar, value);
    }

}
