/*
 * Shows the player level-up window. When the root UI becomes visible, ShowPlayerInfo fills in the
 * before and after level, max AP from the level table and the AP gift. GetCurrentNewFunctionName
 * then hides the three unlock slots and queues a message for each function opened at the new
 * level. When the panel's Background_Image animation finishes, queued messages are dealt into the
 * slots, and each slot's widget is fetched from its trigger event on first use and cached. The OK
 * button plays the closing animation, starts battle-end music and invokes the OnCloceButtonClicked
 * subscribers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cyterix;
using System.Linq;

public class PlayerLevelUpUIComp : CyterixComponent
{
    #region Variables

    BaseUI mUI;

    /// <summary>
    /// PlayerLevelUp Window
    /// </summary>
    Panel mLevelUpPanel;
    
    /// All - LevelUpPanel-----------------
    /// <summary>
    /// 原本等級
    /// </summary>
    EditText mSourceLevel_Text;

    /// <summary>
    /// 升到的等級
    /// </summary>
    EditText mDestinationLevel_Text;

    /// <summary>
    /// 原本 Action Point
    /// </summary>
    EditText mSourceAp_Text;

    /// <summary>
    /// 升到的 Action Point
    /// </summary>
    EditText mDestinationAp_Text;

    /// <summary>
    /// 原本 Max Level
    /// </summary>
    EditText mSourceMaxPetLevel_Text;

    /// <summary>
    /// 升到的 Max Level
    /// </summary>
    EditText mDestinationMaxPetLevel_Text;

    /// <summary>
    /// 玩家升級之後加的ActionPoint 數值
    /// </summary>
    EditText mGiveActionPointCountText;

    /// / All - LevelUpPanel-----------------

    BaseUI[] mLockPanel = new BaseUI[3];
    /// <summary>
    /// Parallel to mLockPanel: entry i is the EditText found under slot i's widget, and both arrays
    /// are filled lazily.
    /// </summary>
    EditText[] mOpenFunction_Text = new EditText[3];

    /// <summary>
    /// Queue of unlock messages, consumed from the front when the background animation ends.
    /// </summary>
    List<string> mUnlockFunctionStrings;

    Image mBackgroundImg;
    #endregion

    #region Callback

    public delegate void OnCloceButtonClickedFunPtr();
    /// <summary>
    /// 關閉視窗按下去的事件
    /// </summary>
    public OnCloceButtonClickedFunPtr OnCloceButtonClicked;

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();

        mLevelUpPanel = (Panel)mUI.GetChild("LevelUpPanel");

        // Slots are filled only after this animation callback reports Background_Image, not when
        // the panel opens.
        mLevelUpPanel.OnPlayAnimationFinish = OnPlayLevelUpAnimationFinish;

        mSourceLevel_Text = (EditText)mLevelUpPanel.GetChild("SourceLevel_Image/SourceLevel_Text");
        mDestinationLevel_Text = (EditText)mLevelUpPanel.GetChild("SourceLevel_Image/DestinationLevel_Image/DestinationLevel_Text");

        mSourceAp_Text = (EditText)mLevelUpPanel.GetChild("ApTitle_Image/SourceAp_Text");
        // The destination AP and max pet level texts are children of their source texts, not of
        // the panel.
        mDestinationAp_Text = (EditText)mSourceAp_Text.GetChild("DestinationAp_Text");

        mSourceMaxPetLevel_Text = (EditText)mLevelUpPanel.GetChild("DestinationMaxPetLevel_Title_Text/SourceMaxPetLevel_Text");
        mDestinationMaxPetLevel_Text = (EditText)mSourceMaxPetLevel_Text.GetChild("DestinationMaxPetLevel_Text");

        mGiveActionPointCountText = (EditText)mLevelUpPanel.GetChild("APGift_Image/APGift_EditText");

        Button oKButton = (Button)mLevelUpPanel.GetChild("OK_Button");
        oKButton.OnMouseClick = OnCloseLevelUpWindow;

        mUI.OnVisibleChange = OnPlayerLevelUpUIVisibleChange;

        mBackgroundImg = (Image)mUI.GetChild("LevelUpPanel/Background_Image");

        mUnlockFunctionStrings = new List<string>();
    }

    protected override void OnInit()
    {
        // The animation state is NoVIPVisible_Image offset by the player's Gender value, so each
        // gender value selects a different state. Background music is stopped here and restarted
        // by OnCloseLevelUpWindow.
        mBackgroundImg.PlayEffectAnimation(GuiState.NoVIPVisible_Image + InstanceService<PlayerDataService>.Instance.SelfPlayerData.Gender);

        InstanceService<GameAudioService>.Instance.StopBackGroundMusic();
    }

    void OnPlayLevelUpAnimationFinish(GuiState state)
    {
        if (state == GuiState.Background_Image)
        {
            // Shows at most one message per slot. With 5 queued and 3 slots, 3 are shown and
            // removed and 2 stay queued until the next Clear.
            int tCount = Math.Min(mUnlockFunctionStrings.Count, mLockPanel.Length);
            for (int i = 0; i < tCount;++i)
            {
                BaseUI tBaseUI = mLockPanel[i];
                if (tBaseUI == null)
                {
                    // Event value 1 is used here, while GetCurrentNewFunctionName uses 2 to hide
                    // the slots. On the first trigger the returned widget and its child EditText
                    // are cached for later openings.
                    tBaseUI = mLevelUpPanel.TriggerGuiEvent(string.Format("UnlockFunction{0}_Event", i), 1, true);

                    mLockPanel[i] = tBaseUI;
                    mOpenFunction_Text[i] = tBaseUI.GetComponentInChildren<EditText>();
                }
                else
                {
                    mLevelUpPanel.TriggerGuiEvent(string.Format("UnlockFunction{0}_Event", i), 1, true);
                }
                                
                // Always takes index 0 and then removes it, so slot i receives the i-th queued
                // message.
                mOpenFunction_Text[i].Text = mUnlockFunctionStrings[0];
                mUnlockFunctionStrings.RemoveAt(0);
            }
        }
    }
    #endregion

    #region Click 
    private void OnCloseLevelUpWindow(Button button)
    {
        mLevelUpPanel.PlayEffectAnimation(GuiState.OK_Button);

        InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.BattleEnd, 0.5f);

        // With no subscribers the delegate is null, hence the check.
        if (OnCloceButtonClicked != null)
            OnCloceButtonClicked();
    }
    #endregion

    #region Feature

    void OnPlayerLevelUpUIVisibleChange(BaseUI ui,bool isVisible)
    {
        if (isVisible)
        {
            ShowPlayerInfo();
        }
    }

    /// <summary>
    /// Show Player New Data
    /// </summary>
    void ShowPlayerInfo()
    {
        // LastLevel is the level before the gain and PlayerLevel the level after. The gift shown
        // below is Give_Ap_When_Level_Up times the levels gained; for example, 5 per level from
        // level 3 to 5 gives 10.
        int tSourceLevel = InstanceService<PlayerDataService>.Instance.SelfPlayerData.LastLevel;
        int tDestinationLevel = InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerLevel;
        TableService.Table tLevelTable = InstanceService<TableService>.Instance.GetTable(typeof(level));

        /// show player level
        mSourceLevel_Text.Text = tSourceLevel.ToString();
        mDestinationLevel_Text.Text =  tDestinationLevel.ToString();


        /// show player max ap
        TableService.TableRow tRow = tLevelTable.Find(tDestinationLevel);
        // If the table has no row for a level, that side's AP and max pet level texts keep their
        // previous values.
        level.row tLevelRow = tRow as level.row;

        if(tLevelRow != null)
        {
            mDestinationAp_Text.Text = tLevelRow.max_ap.ToString();
            // The max pet level text shows the player level itself; an empty format string formats
            // the same as ToString().
            mDestinationMaxPetLevel_Text.Text = tDestinationLevel.ToString(string.Empty);
        }

        tRow = tLevelTable.Find(tSourceLevel);

        tLevelRow = tRow as level.row;

        if (tLevelRow != null)
        {
            mSourceAp_Text.Text = tLevelRow.max_ap.ToString();
            mSourceMaxPetLevel_Text.Text = tSourceLevel.ToString(string.Empty);

        }

        GetCurrentNewFunctionName();

        /// Show Get Ap Text
        mGiveActionPointCountText.Text = (Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Give_Ap_When_Level_Up) * (tDestinationLevel - tSourceLevel)).ToString();
    }

    /// <summary>
    /// Reads the active_function rows grouped under the current player level. Each row that passes
    /// CanOpenFunction is queued as a FunctionOpen message built from the row's text id.
    /// </summary>
    public void GetCurrentNewFunctionName()
    {
        TableService.Table tActiveFunctionTable = InstanceService<TableService>.Instance.GetTable(typeof(active_function));
        // tips : 玩家升等會增加 新的功能

        // step 1 : Get Current Function Name

        List<TableService.TableRow> tFunctionList = tActiveFunctionTable.GetCategory(InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerLevel);

        // step 2 : Hide all UnlockPanel

        for (int i = 0; i < mLockPanel.Length; ++i)
            mLevelUpPanel.TriggerGuiEvent(string.Format("UnlockFunction{0}_Event", i), 2, true);

        // Clearing after the slots are hidden means leftovers from an earlier level-up never reach
        // the new window.
        mUnlockFunctionStrings.Clear();

        // With no category for this level, the slots stay hidden and the queue stays empty.
        if (tFunctionList == null)
            return;

        for (int i = 0;i < tFunctionList.Count; ++i)
        {
            active_function.row tRow = tFunctionList[i] as active_function.row;

            if (InstanceService<PlayerDataService>.Instance.CanOpenFunction(tRow))
            {
                mUnlockFunctionStrings.Add(NameConvention.GetMessageStr(TextConfig.FunctionOpen, false, Singleton<TextService>.Instance.GetText(tRow.text)));
            }
        }
    }

    /// <summary>
    /// Adds rather than replaces, so repeated calls stack handlers and every one runs on each
    /// close.
    /// </summary>
    public void SetCloseButtonEventFunctonCall(OnCloceButtonClickedFunPtr funCall)
    {
        OnCloceButtonClicked += funCall;
    }

    #endregion
}
