/*
 * Opens the cheat panel when its button is clicked three times within three seconds of the first
 * click.
 */
using Cyterix;



public class CheatButtonComp : AdvanceComponent
{
    const int mConitionPressCount = 3;
    const float mConitionPressTime = 3f;
    
    Panel mPanel;
    Button mButton;

    int mPressCount;
    float mPressTime;
    bool mPressTrigger;
    

    #region Life Cycle
    protected override void OnConstructor()
    {
        mPanel = GetComponent<Panel>();
        mButton = (Button)mPanel.GetChild("Cheat_Button");

        mButton.OnMouseClick += OnClick;
    }
    protected override void OnCompDestroy()
    {
        mButton.OnMouseClick -= OnClick;
    }
    /// <summary>
    /// Ends the window three seconds after the first click and resets the count, so slow clicks
    /// never add up.
    /// </summary>
    protected override void OnUpdate(float dt)
    {
        if (mPressTrigger == true)
        {
            mPressTime += dt;
            if (mPressTime >= mConitionPressTime)
            {
                mPressTime = 0;
                mPressCount = 0;
                mPressTrigger = false;
            }
        }   
    }
    #endregion

    void OnClick(Button button)
    {
        if (mPressTrigger == false)
        {
            mPressTrigger = true;
            mPressTime = 0;
            mPressCount = 1;
        }
        else
        {
            mPressCount++;
            // Clicks at 0, 1 and 2.5 seconds trigger; with a third click at 3.2 the window has
            // already reset, so that click starts a new count of 1.
            if (mPressCount >= mConitionPressCount && mPressTime <= mConitionPressTime)
            {
                mPressTime = 0;
                mPressCount = 0;
                mPressTrigger = false;

                InstanceService<GuiService>.Instance.TriggerGuiEvent("CheatTrigger", 1, true);
            }
        }
        
    }
} 
