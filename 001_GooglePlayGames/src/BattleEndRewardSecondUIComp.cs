/*
 * Runs the end-of-battle reward screen as a state machine that advances once per frame.
 * SetRewardContent reads the mission end data, sets the starting level and experience, and sorts
 * rewards into pet and item lists plus one coin total and one gem total. The root panel's Green or
 * Red entry animation then starts the run Pet, Item, Exp, ExpLuckySoulFly, CheckPlayerLevelUp,
 * Resources, LuckySoulFly, Done. ChangeState does each state's entry work and may chain on at
 * once. Lucky soul bonuses fly in as UI pieces whose animation callbacks bump per-kind counters (0
 * experience, 1 coin, 2 gem) that decide when each bonus is added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cyterix;

/// <summary>
/// Owns the whole reward sequence for one showing of the panel. ResetUI returns every per-run field
/// to its start so that the next time the panel becomes visible the sequence starts again from
/// fresh mission data.
/// </summary>
public class BattleEndRewardSecondUIComp : AdvanceComponent
{
    private const int mItemContentMaxLength = 50;

    #region Define public delegate

    /// <summary>
    /// OnCloseMouseClick invokes this only when the player is neither in a raid nor already in the
    /// menu scene. It is the way out for callers that handle closing themselves.
    /// </summary>
    public delegate void OnBattleEndRewardUICloseFunPtr();
    public OnBattleEndRewardUICloseFunPtr OnBattleEndRewardUIClose;

    #endregion

    /// <summary>
    /// At run time the states are entered in the order Pet, Item, Exp, ExpLuckySoulFly,
    /// CheckPlayerLevelUp, Resources, LuckySoulFly, Done, which is not the order they are declared
    /// in. None is the idle state after a reset.
    /// </summary>
    private enum AnimationState
    {
        None,
        Exp,             // 階級跟經驗條動畫
        CheckPlayerLevelUp,

        ExpLuckySoulFly,        //刷副能力等級提升訊息
        Pet,             // 剰餘寵物飛入
        Item,            // 剰餘道具飛入
        ExtraItem,       // 特別獎勵
        Resources,       // 金幣鑽石動畫
        LuckySoulFly,   //刷副能力動畫
        LuckySoulAdd,   //刷副能力數字累加
        Done             // 全部結束
    }

    private Cyterix.Panel mRootPanel;                                                  // 根畫板 
    private Cyterix.ProgressBar mExpProgressBar;                                       // 經驗條的Progress
   

    /// <summary>
    /// These totals are summed from the mission's lucky_soul_value entries in SetLuckySoul. They
    /// are then used up as each flying piece takes its capped share, and any remainder is folded
    /// into the last piece's starting value.
    /// </summary>
    private float mLuckySoulTotalExp;                                               //副能力刷到的經驗總和
    private int mLuckySoulTotalCoin;                                                //副能力刷到的金幣
    private int mLuckySoulTotalGem;                                                 //副能力刷到的鑽石

    private MissionEndData mMissionEndData;                                         //任務結算
    private Cyterix.ListBox mPetListBox;

    private Cyterix.ListBox mItemListBox;
    /// <summary>
    /// SetReward fills both lists. They are pushed into their list boxes only when the Pet and Item
    /// states are entered.
    /// </summary>
    private CyterixSTL.List<RewardInfo> mRewardPetList = new CyterixSTL.List<RewardInfo>();
    private CyterixSTL.List<RewardInfo> mRewardItemList = new CyterixSTL.List<RewardInfo>();


    private float mFlyPetTime = 0.4f;                                               //飛入寵物所需時間
    private float mFlyItemTime = 0.4f;                                              //飛入道具所需時間

    private bool mIsSetFirstExtraReward = false;                                    //是否已經設定額外道具
    /// <summary>
    /// This holds the elapsed time per lucky soul kind during LuckySoulFly. Only the coin slot (1)
    /// and the gem slot (2) advance; the experience pieces are timed with mAnimationContinueTime
    /// instead.
    /// </summary>
    private float[] mLuckySoulFlyInContinueTime = new float[3];                     //副能力等級提升訊息所需時間

    private Cyterix.EditText mCoinEditText;
   
    private Cyterix.EditText mGemEditText;
   

    private Cyterix.BaseUI mPlayerImage;


    /// <summary>
    /// The main mission experience animation, created in SetLevelExp. It stays null if the player's
    /// level row is missing, and the Exp state then moves straight on.
    /// </summary>
    private ValueSetting mExpValueSetting = null;
    private ValueSetting mCoinValueSetting = null;
    private ValueSetting mGemValueSetting = null;

    /// <summary>
    /// These lists are created fresh by SetLuckySoul when ExpLuckySoulFly is entered, so they are
    /// null until the first run reaches that state. AddExp checks for that null.
    /// </summary>
    private CyterixSTL.List<ValueSetting> mLuckySoulExpValueSettingList;
    private CyterixSTL.List<ValueSetting> mLuckySoulCoinValueSettingList;
    private CyterixSTL.List<ValueSetting> mLuckySoulGemValueSettingList;


    private Cyterix.Button mCloseButton;

    private float mAddResourceTime = 0.5f;                                          //累加資源數量所需時間

    private level.row mLevelRow;
    private Cyterix.EditText mMaxExpValueEditText;
    private Cyterix.EditText mLevelEditText;
    private float mAnimationContinueTime = 0;
    private AnimationState mNowAnimationState = AnimationState.None;
    private bool mIsLevelUp = false;
    private bool mIsMaxLevel = false;
    /// <summary>
    /// The configured level cap. At or above it the experience bar is shown full and no more
    /// experience is counted.
    /// </summary>
    private Integer mMaxLevel = 0;

    /// <summary>
    /// Each three-slot array is indexed 0 experience, 1 coin, 2 gem. The count of pieces whose
    /// Flyback animation has finished limits how far the bonus values may be added.
    /// </summary>
    private int[] mLuckySoulFlyDone = new int[3];                                   //刷副能力是否結束飛入
    private int[] mLuckySoulAddfinishCount = new int[3];                            //刷副能力非滿值計算幾個
    /// <summary>
    /// The index of the next piece of each kind to launch. Its matching mLuckySoulAddfinishCount
    /// entry is the index of the bonus value currently counting up.
    /// </summary>
    private int[] mLuckySoulFlyIndex = new int[3];                                  //刷副能力播放到幾個
    private float mLuckySoulDelayTime = 0.3f;                                       //刷副能力生成每個間隔時間
    private Cyterix.BaseUI mColliderPanel;
    private Cyterix.Panel mContentPanel;

    /// <summary>
    /// Only the array's length is read in this code: it bounds the random start-path index that is
    /// used to pick a StartPos_n property.
    /// </summary>
    private Vector2[] mLuckySoulOffset = { new Vector2(0, 0), new Vector2(50, 0), new Vector2(0, 50), new Vector2(0, -50) };
    /// <summary>
    /// The start path last chosen for each kind. The value -1 means none has been chosen yet, so
    /// the first random draw is always accepted.
    /// </summary>
    private int[] mLuckySoulLastPath = { -1, -1, -1 };

    /// <summary>
    /// This counts the pieces whose entry animation (Green, Red or Yellow SquareIn) has finished. A
    /// piece is launched only once its index is below this count.
    /// </summary>
    private int[] mChangeLuckySoulViewFinishCount = new int[3];                 //刷副能力轉換狀態結束數量
    private CyterixSTL.List<BattleEndLuckySoulUIComp> mExpUICompList = new CyterixSTL.List<BattleEndLuckySoulUIComp>();
    private CyterixSTL.List<BattleEndLuckySoulUIComp> mCoinUICompList = new CyterixSTL.List<BattleEndLuckySoulUIComp>();
    private CyterixSTL.List<BattleEndLuckySoulUIComp> mGemUICompList = new CyterixSTL.List<BattleEndLuckySoulUIComp>();

    /// <summary>
    /// The root panel's CustomValue picks the entry animation: 1 plays Green, 2 plays Red.
    /// </summary>
    private int mCustomValue = 0;

    /// <summary>
    /// Running coin and gem totals awarded so far. Each coin or gem lucky soul value counts up from
    /// the total reached before it, and then adds its own amount to the total.
    /// </summary>
    private int mMoney = 0;
    private int mGem = 0;

    /// <summary>
    /// Set by SetLuckySoul to show whether any lucky soul of each kind appeared. A false entry
    /// makes ChangeState skip that kind's fly state.
    /// </summary>
    private bool[] mHasLuckySoul = null;
    private TipUIComp mTipUIcomp;
    /// <summary>
    /// True only between OnInit and the first visibility change. Because OnInit has already built
    /// the content, that first show must not build it again.
    /// </summary>
    private bool mIsFirstSet = false;
    /// <summary>
    /// The live level and experience. SetLevelExp sets them, and AddExp moves them forward while
    /// the bar animates. SetLuckySoul reads them as the base for the experience bonuses.
    /// </summary>
    private int mBeforePlayerLevel;
    private int mBeforePlayerExp;

    /// <summary>
    /// Finds the child widgets and wires their callbacks. It then builds the reward content before
    /// starting the entry animation, because that animation's finish callback enters the Pet state
    /// and Pet reads the filled lists.
    /// </summary>
    protected override void OnInit()
    {
        mRootPanel = GetComponent<Panel>();

        mRootPanel.OnVisibleChange = OnRootPanelVisibleChange;

        mRootPanel.OnPlayAnimationFinish = OnRootPanelAnimationFinish;

        mContentPanel = (Panel)mRootPanel.GetChild("Content_Panel");

        mPetListBox = (ListBox)mContentPanel.GetChild("Pet_Listbox");

        mPetListBox.OnItemExecute = OnPetListBoxItemExecute;

        mPetListBox.OnIntoItemIndexEdge = OnPetListBoxIntoItemIndexEdge;

        mPetListBox.TriggerEventIndex = 1;

        mItemListBox = (ListBox)mContentPanel.GetChild("Item_Listbox");

        mItemListBox.OnItemExecute = OnItemListBoxItemExecute;

        mItemListBox.OnIntoItemIndexEdge = OnItemListBoxIntoItemIndexEdge;

        mItemListBox.TriggerEventIndex = 1;

        mCoinEditText = (EditText)mContentPanel.GetChild("Coin_Image/Coin_EditText");

        mGemEditText = (EditText)mContentPanel.GetChild("GemNum_Image/GemNum_EditText");

        mPlayerImage = mContentPanel.GetChild("Player_Image");

        mLevelEditText = (EditText)mPlayerImage.GetChild("LvValue_EditText");

        mExpProgressBar = (ProgressBar)mPlayerImage.GetChild("Exp_ProgressBar");

        mMaxExpValueEditText = (EditText)mPlayerImage.GetChild("ExpValue_EditText");

        // Adds the player's gender to RedSquareIn, so this depends on the GuiState members after
        // RedSquareIn being laid out one per gender value.
        mPlayerImage.PlayEffectAnimation((GuiState)((int)GuiState.RedSquareIn + InstanceService<PlayerDataService>.Instance.SelfPlayerData.Gender));

        mCloseButton = (Button)mRootPanel.GetChild("Close_Button");

        mCloseButton.OnMouseClick = OnCloseMouseClick;

        mCloseButton.IsVisible = false;

        mColliderPanel = mContentPanel.GetChild("Collider_Panel");

        // The tip widget is optional here. If the child is missing, mTipUIcomp stays null.
        BaseUI mProtoTip = mRootPanel.GetChild("TipInfo_ProtoTip");

        if (mProtoTip != null)
        {
            mTipUIcomp = mProtoTip.GetComponent<TipUIComp>();
        }

        mMaxLevel = (Integer)Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Max_Level);

		SetRewardContent();

        // Tells OnRootPanelVisibleChange that the content for this first showing is already built.
        mIsFirstSet = true;

        mCustomValue = mRootPanel.CustomValue;

        // Nothing more happens until the entry animation finishes; OnRootPanelAnimationFinish then
        // switches to Pet.
        StartAnimation(mCustomValue);
    }

    protected override void OnCompDestroy()
    {
    }

    /// <summary>
    /// Does nothing while the panel is hidden. None, CheckPlayerLevelUp and Done have no per-frame
    /// work: they wait for callbacks or for the close button.
    /// </summary>
    protected override void OnUpdate(float dt)
    {
        if (!mRootPanel.IsVisible)
        {
            return;
        }

        switch(mNowAnimationState)
        {
            case AnimationState.Exp:

                // A null setting, left when the level row is missing, counts as finished, so the
                // run moves on to the lucky soul stage.
                if (mExpValueSetting != null && !mExpValueSetting.is_finish)
                {
                    AddExp(dt, mExpValueSetting);
                }
                else
                {
                    // Stops the looping sound that ChangeState started on entering Exp.
                    string soundName = NameConvention.GetAddingSoundEffect("exp");
                    InstanceService<AudioService>.Instance.Stop(soundName);
                    ChangeState(AnimationState.ExpLuckySoulFly);
                }

                break;
            case AnimationState.ExpLuckySoulFly:

                // AddExp sets mIsMaxLevel when it is called on a player already at the cap. In
                // that case the experience bonuses are skipped.
                if (mIsMaxLevel)
                {
                    ChangeState(AnimationState.CheckPlayerLevelUp);
                }
                else
                {
                    // Launches the experience pieces one by one. Piece n starts once the elapsed
                    // time reaches n × 0.3 s and at least n+1 entry animations have finished; with
                    // three ready pieces they start at 0, 0.3 and 0.6 s.
                    if (mAnimationContinueTime >= mLuckySoulFlyIndex[0] * mLuckySoulDelayTime && mLuckySoulFlyIndex[0] < mChangeLuckySoulViewFinishCount[0] && !mIsMaxLevel)
                    {
                        BattleEndLuckySoulUIComp expLuckySoulUI = mExpUICompList[mLuckySoulFlyIndex[0]];
                        expLuckySoulUI.StartFlyIn();
                        mLuckySoulFlyIndex[0]++;

                    }

                    // This may switch to CheckPlayerLevelUp, which resets the timer before the
                    // line below adds this frame's dt.
                    AddExpLuckySoulValue(dt);

                    mAnimationContinueTime += dt;
                }


                break;
            case AnimationState.Pet:

                // After 0.4 s the list box's CustomValue, set to 1 when Pet was entered, is put
                // back to 0 and Item starts. The Item state below follows the same pattern.
                mAnimationContinueTime += dt;

                if (mAnimationContinueTime >= mFlyPetTime)
                {
                    //先設置回原樣
                    mPetListBox.CustomValue = 0;

                    ChangeState(AnimationState.Item);


                }

                break;
            case AnimationState.Item:
                mAnimationContinueTime += dt;

                if (mAnimationContinueTime >= mFlyItemTime)
                {
                    //先設置回原樣
                    mItemListBox.CustomValue = 0;

                    ChangeState(AnimationState.Exp);


                }

                break;
            case AnimationState.Resources:

                // Coin and gem count up at the same time. The state ends only when each of them is
                // either null or finished.
                bool isAllFinish = true;

                if (mCoinValueSetting != null && !mCoinValueSetting.is_finish)
                {
                    AddResource(dt, mCoinEditText, mCoinValueSetting);
                    isAllFinish = false;
                }

                if (mGemValueSetting != null && !mGemValueSetting.is_finish)
                {
                    AddResource(dt, mGemEditText, mGemValueSetting);
                    isAllFinish = false;
                }

                if (isAllFinish)
                {
                    string soundName = NameConvention.GetAddingSoundEffect("coin");
                    InstanceService<AudioService>.Instance.Stop(soundName);
                    ChangeState(AnimationState.LuckySoulFly);
                }

                break;
            case AnimationState.LuckySoulFly:

                // Coin and gem pieces keep separate timers and indexes, so the two kinds launch
                // independently, each spaced 0.3 s apart.
                if (mLuckySoulFlyInContinueTime[1] >= mLuckySoulFlyIndex[1] * mLuckySoulDelayTime && mLuckySoulFlyIndex[1] < mChangeLuckySoulViewFinishCount[1])
                {
                    BattleEndLuckySoulUIComp coinLuckySoulUI = mCoinUICompList[mLuckySoulFlyIndex[1]];
                    coinLuckySoulUI.StartFlyIn();
                    mLuckySoulFlyIndex[1]++;

                }

                if (mLuckySoulFlyInContinueTime[2] >= mLuckySoulFlyIndex[2] * mLuckySoulDelayTime && mLuckySoulFlyIndex[2] < mChangeLuckySoulViewFinishCount[2])
                {
                    BattleEndLuckySoulUIComp gemLuckySoulUI = mGemUICompList[mLuckySoulFlyIndex[2]];
                    gemLuckySoulUI.StartFlyIn();
                    mLuckySoulFlyIndex[2]++;


                }

                mLuckySoulFlyInContinueTime[1] += dt;

                mLuckySoulFlyInContinueTime[2] += dt;

                AddLuckySoulValue(dt);

                break;
        }
    }

    /// <summary>
    /// Stores the new state first and then does its entry work. Some entries call ChangeState again
    /// at once, so one call can pass through several states. The timer reset at the end runs in
    /// every call.
    /// </summary>
    private void ChangeState(AnimationState state)
    {

        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.CertainOne,
            "BattleEndREwardSecondUIComp => ChangeState : mNowAnimationState = " + mNowAnimationState + "  state = " + state);

        mNowAnimationState = state;

        switch(state)
        {

            case AnimationState.Exp:

                string soundName = NameConvention.GetAddingSoundEffect("exp");

                // The loop is stopped in OnUpdate when the Exp state finishes.
                InstanceService<AudioService>.Instance.PlayLoop(soundName, soundName, false);

                break;


            case AnimationState.CheckPlayerLevelUp:

                // If any level was gained, this raises the level-up panel and waits for its close
                // callback to continue to Resources. When there was no level-up, or the panel or
                // its component cannot be found, it goes straight on.
                if (mIsLevelUp)
                {
                    InstanceService<GuiService>.Instance.TriggerGuiEvent("PlayerLevelUpVisible_Event", 1, true);

                    BaseUI playerLevelUp = InstanceService<GuiService>.Instance.GetWidget("PlayerLevelUp_Panel");

                    if (playerLevelUp != null)
                    {
                        PlayerLevelUpUIComp playerLevelUpComp = playerLevelUp.GetComponent<PlayerLevelUpUIComp>();

                        if (playerLevelUpComp != null)
                        {
                            playerLevelUpComp.SetCloseButtonEventFunctonCall(OnLevelUpPanelClosed);
                        }
                        else
                        {
                            ChangeState(AnimationState.Resources);
                        }
                    }
                    else
                    {
                        ChangeState(AnimationState.Resources);
                    }
                }
                else
                {
                    ChangeState(AnimationState.Resources);
                }
                break;


            case AnimationState.Pet:

                // Setting CustomValue to 1 here is undone after mFlyPetTime in OnUpdate.
                mPetListBox.CustomValue = 1;
                for (int index = 0; index < mRewardPetList.Count; ++index)
                {
                    RewardInfo rewardInfo = mRewardPetList[index];

                    mPetListBox.AddItem(rewardInfo);
                }

                DisaplayPetArrow();

                break;
            case AnimationState.Item:

                mItemListBox.CustomValue = 1;
                for (int index = 0; index < mRewardItemList.Count; ++index)
                {
                    RewardInfo rewardInfo = mRewardItemList[index];

                    mItemListBox.AddItem(rewardInfo);
                }

                DisaplayItemArrow();
                break;
            case AnimationState.ExpLuckySoulFly:
                // The lucky soul data is built here, not at init, because it reads the level,
                // level row and experience that the main Exp animation has just finished moving.
                mHasLuckySoul = SetLuckySoul();

                if (!mHasLuckySoul[0])
                {
                    ChangeState(AnimationState.CheckPlayerLevelUp);
                }
                break;  
            case AnimationState.LuckySoulFly:
                // Clears the coin and gem launch timers. If neither kind appeared, the run ends at
                // once.
                mLuckySoulFlyInContinueTime[0] = 0;
                mLuckySoulFlyInContinueTime[1] = 0;
                mLuckySoulFlyInContinueTime[2] = 0;

                if (!mHasLuckySoul[1] && !mHasLuckySoul[2])
                {
                    ChangeState(AnimationState.Done);
                }
                break;
            case AnimationState.Done:

                // The close button is shown but does not take clicks until its GreenSquareIn
                // animation ends. OnCloseButtonAnimationFinish then turns clicks on and removes
                // itself.
                mColliderPanel.IsVisible = false;

                mCloseButton.IsVisible = true;

                mCloseButton.IsEnableMouseEvent = false;

                mCloseButton.OnPlayAnimationFinish += OnCloseButtonAnimationFinish;

                mCloseButton.PlayEffectAnimation(GuiState.GreenSquareIn);

                InstanceService<RewardService>.Instance.ShowOverMaxResourceMsg();

                break;


            case AnimationState.Resources:

                string soundCoinName = NameConvention.GetAddingSoundEffect("coin");

                InstanceService<AudioService>.Instance.PlayLoop(soundCoinName, soundCoinName, false);

                break;
        }

        // Runs after any chained ChangeState calls, so the state that ends up current always
        // starts with a zero timer.
        mAnimationContinueTime = 0;
    }

    private void OnPetListBoxIntoItemIndexEdge()
    {
        DisaplayPetArrow();
    }

    private void OnItemListBoxIntoItemIndexEdge()
    {
        DisaplayItemArrow();
    }

    /// <summary>
    /// Acts only when there are more pets than the list box shows across (DisplayItemCount.x). It
    /// sets TriggerEventIndex from whether the list is at its first item or its slider is at the
    /// last index.
    /// </summary>
    private void DisaplayPetArrow()
    {
        if (mRewardPetList.Count > (int)mPetListBox.DisplayItemCount.x)
        {
            if (mPetListBox.CurrentItemIndex == 0)
            {
                mPetListBox.TriggerEventIndex = mPetListBox.MaxItemIndex - 1;

            }
            else if (mPetListBox.MaxItemIndex == mPetListBox.CurrentSliderIndex)
            {
                mPetListBox.TriggerEventIndex = 1;
            }
        }
    }

    private void DisaplayItemArrow()
    {
        if (mRewardItemList.Count > (int)mItemListBox.DisplayItemCount.x)
        {
            if (mItemListBox.CurrentItemIndex == 0)
            {
                mItemListBox.TriggerEventIndex = mItemListBox.MaxItemIndex - 1;

            }
            else if (mItemListBox.MaxItemIndex == mItemListBox.CurrentSliderIndex)
            {
                mItemListBox.TriggerEventIndex = 1;
            }
        }
    }


    /// <summary>
    /// Counts up the experience bonuses one at a time, in order. The current entry may count only
    /// after its piece has flown back; for example, with two entries and one piece landed, entry 1
    /// waits until mLuckySoulFlyDone[0] reaches 2. An empty list finishes at once.
    /// </summary>
    private void AddExpLuckySoulValue(float dt)
    {
        bool isAllFinish = true;

        if (mLuckySoulAddfinishCount[0] < mLuckySoulExpValueSettingList.Count)
        {
            if (mLuckySoulAddfinishCount[0] < mLuckySoulFlyDone[0])
            {
                if (!mLuckySoulExpValueSettingList[mLuckySoulAddfinishCount[0]].is_finish)
                {
                    AddExp(dt, mLuckySoulExpValueSettingList[mLuckySoulAddfinishCount[0]]);
                }
                else
                {
                    // Moves on to the next bonus on a later frame. Once the index reaches the
                    // list's Count, the check above fails and the state changes.
                    mLuckySoulAddfinishCount[0]++;
                }
            }

            isAllFinish = false;


        }

        if (isAllFinish)
        {
            ChangeState(AnimationState.CheckPlayerLevelUp);
        }
    }

    /// <summary>
    /// Works the same way as AddExpLuckySoulValue, but runs the coin list and the gem list side by
    /// side. Done is entered only when both lists are used up.
    /// </summary>
    private void AddLuckySoulValue(float dt)
    {
        bool isAllFinish = true;

        if (mLuckySoulAddfinishCount[1] < mLuckySoulCoinValueSettingList.Count)
        {
            if (mLuckySoulAddfinishCount[1] < mLuckySoulFlyDone[1])
            {
                if (!mLuckySoulCoinValueSettingList[mLuckySoulAddfinishCount[1]].is_finish)
                {
                    AddResource(dt, mCoinEditText, mLuckySoulCoinValueSettingList[mLuckySoulAddfinishCount[1]]);
                }
                else
                {
                    mLuckySoulAddfinishCount[1]++;
                }
            }
            isAllFinish = false;


        }

        if (mLuckySoulAddfinishCount[2] < mLuckySoulGemValueSettingList.Count)
        {
            if (mLuckySoulAddfinishCount[2] < mLuckySoulFlyDone[2])
            {
                if (!mLuckySoulGemValueSettingList[mLuckySoulAddfinishCount[2]].is_finish)
                {
                    AddResource(dt, mGemEditText, mLuckySoulGemValueSettingList[mLuckySoulAddfinishCount[2]]);
                }
                else
                {
                    mLuckySoulAddfinishCount[2]++;
                }
            }
            isAllFinish = false;

        }

        if (isAllFinish)
        {
            ChangeState(AnimationState.Done);
        }
    }

    /// <summary>
    /// When the panel is shown again after ResetUI, this rebuilds the content from the latest
    /// mission data and replays the entry animation chosen by CustomValue.
    /// </summary>
    private void OnRootPanelVisibleChange(BaseUI ui, bool isVisible)
    {
        if (isVisible)
        {
            if (!mIsFirstSet)
            {
                SetRewardContent();
            }
            else
            {
                mIsFirstSet = false;
            }

            mCustomValue = mRootPanel.CustomValue;

            StartAnimation(mCustomValue);

            InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.BattleEnd);
        }
    }

    private void OnCloseButtonAnimationFinish(GuiState state)
    {
        mCloseButton.OnPlayAnimationFinish -= OnCloseButtonAnimationFinish;

        mCloseButton.IsEnableMouseEvent = true;
    }

    /// <summary>
    /// Only the Green and Red entry animations start the sequence. The YellowSquareIn that ResetUI
    /// plays is ignored.
    /// </summary>
    private void OnRootPanelAnimationFinish(GuiState state)
    {
        if (state == GuiState.GreenSquareIn || state == GuiState.RedSquareIn)
        {
            InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.BattleEnd);

            ChangeState(AnimationState.Pet);
        }
    }

    private void OnLevelUpPanelClosed()
    {
        ChangeState(AnimationState.Resources);
    }

    /// <summary>
    /// An entry animation finishing allows the piece to be launched. The Flyback animation
    /// finishing starts its bow and allows its value to be added. The coin and gem handlers below
    /// do the same for slots 1 and 2.
    /// </summary>
    private void OnExpUICompAnimationFinish(BattleEndLuckySoulUIComp uiComp, GuiState state)
    {
        if (state == GuiState.GreenSquareIn || state == GuiState.RedSquareIn || state == GuiState.YellowSquareIn)
        {
            mChangeLuckySoulViewFinishCount[0]++;
        }
        else if(state == GuiState.Flyback)
        {
            uiComp.StartBow();

            mLuckySoulFlyDone[0]++;
        }
    }

    private void OnCoinUICompAnimationFinish(BattleEndLuckySoulUIComp uiComp, GuiState state)
    {
        if (state == GuiState.GreenSquareIn || state == GuiState.RedSquareIn || state == GuiState.YellowSquareIn)
        {
            mChangeLuckySoulViewFinishCount[1]++;
        }
        else if (state == GuiState.Flyback)
        {
            uiComp.StartBow();

            mLuckySoulFlyDone[1]++;
        }
    }

    private void OnGemUICompAnimationFinish(BattleEndLuckySoulUIComp uiComp, GuiState state)
    {


        if (state == GuiState.GreenSquareIn || state == GuiState.RedSquareIn || state == GuiState.YellowSquareIn)
        {
            mChangeLuckySoulViewFinishCount[2]++;
        }
        else if (state == GuiState.Flyback)
        {
            uiComp.StartBow();


            mLuckySoulFlyDone[2]++;
        }
    }

    #region Resources

    /// <summary>
    /// A raid always clears IsRaids. ChangeToMenu acts only in the menu scene, so outside the menu
    /// this branch changes nothing else on screen.
    /// </summary>
    private void OnCloseMouseClick(Button btn)
    {
        string audioName = "button_001";

        InstanceService<GameAudioService>.Instance.PlayEffectAudio(audioName, false);

        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.CertainOne,
            "AdvSystemMainUIComp => OnCloseMouseClick : CurrentScene = " + InstanceService<SceneService>.Instance.CurrentScene);

        if (InstanceService<StageService>.Instance.IsRaids)
        {

            ChangeToMenu();
            InstanceService<StageService>.Instance.IsRaids = false;
        }
        else if (InstanceService<SceneService>.Instance.CurrentScene == CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.Menu).ToString())
        {

            ChangeToMenu();

        }
        else if (OnBattleEndRewardUIClose != null)
        {

            OnBattleEndRewardUIClose();

        }
    }

    /// <summary>
    /// Resets this panel, switches the music and calls the main menu's Back. It then records the
    /// mission-selection sub page as visible again: the elite page for place 1, the normal page
    /// otherwise.
    /// </summary>
    private void ChangeToMenu()
    {
        if (InstanceService<SceneService>.Instance.CurrentScene == CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.Menu).ToString())
        {

            ResetUI();

            InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.Menu, 0);

            MenuMainUIComp.Instance.Back(MenuMainUIComp.MainUIEffectState.None, MenuMainUIComp.MainUIEffectState.None, true);

            //返回顯示Mission
            if (InstanceService<StageService>.Instance.SelectedPlaceId == 1)
            {
                MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.EliteMissionSelectUIVisible, true, false);

                // The elite page is recorded as visible, but its component itself is hidden here.
                EliteMissionSelectUIComp.GetInstance().IsVisible = false;

                if (MenuMainUIComp.Instance.OnRecordSubPage != null)
                    MenuMainUIComp.Instance.OnRecordSubPage(MenuMainUIComp.SubPageType.EliteMissionSelectUIVisible);

            }
            else
            {
                MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.MissionSelectUIVisible, true, false);

                if (MenuMainUIComp.Instance.OnRecordSubPage != null)
                    MenuMainUIComp.Instance.OnRecordSubPage(MenuMainUIComp.SubPageType.MissionSelectUIVisible);
            }

            // For place 1 or a raid, this also reopens the mission content page and refreshes it
            // for the current mission id.
            if (InstanceService<StageService>.Instance.SelectedPlaceId == 1 || InstanceService<StageService>.Instance.IsRaids)
            {
                MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.MissionContentUIVisible, true, false);

                InstanceService<StageService>.Instance.OnRefreshMissionContent(InstanceService<StageService>.Instance.CurrentPlayerMission.mission_id);
            }
        }
    }


    #endregion



    /// <summary>
    /// Returns every per-run field to its start state. Clearing mCoinValueSetting and
    /// mGemValueSetting matters because SetReward adds onto any setting that already exists.
    /// </summary>
    private void ResetUI()
    {
       

        mPetListBox.CleanItem();

        mItemListBox.CleanItem();

        // OnRootPanelAnimationFinish ignores YellowSquareIn, so playing it here does not start a
        // new reward run.
        mRootPanel.PlayEffectAnimation(GuiState.YellowSquareIn);

        //ResetLuckySoul
        mLuckySoulTotalExp = 0;
        mLuckySoulTotalCoin = 0;
        mLuckySoulTotalGem = 0;
        mAnimationContinueTime = 0;
        mLuckySoulFlyInContinueTime = new float[3];
        mLuckySoulFlyDone = new int[3];
        mLuckySoulAddfinishCount = new int[3];
        mLuckySoulFlyIndex = new int[3];
        mLuckySoulLastPath = new int[3] { -1, -1, -1 };
        mMoney = 0;
        mGem = 0;
        mChangeLuckySoulViewFinishCount = new int[3];
        mHasLuckySoul = null;
        mCoinUICompList.Clear();
        mExpUICompList.Clear();
        mGemUICompList.Clear();
        mIsSetFirstExtraReward = false;
        mExpValueSetting = null;
        mCoinValueSetting = null;
        mGemValueSetting = null;
        mLuckySoulGemValueSettingList.Clear();
        mLuckySoulExpValueSettingList.Clear();
        mLuckySoulCoinValueSettingList.Clear();
        // With this false, the next visibility change calls SetRewardContent again.
        mIsFirstSet = false;
        mIsLevelUp = false;
        mNowAnimationState = AnimationState.None;
        mCloseButton.IsVisible = false;
        mCloseButton.IsEnableMouseEvent = false;
        mColliderPanel.IsVisible = true;

    }

    /// <summary>
    /// Clears the lucky soul counters, pieces and lists, then re-enters Exp. mExpValueSetting is
    /// already finished, so Exp passes straight to ExpLuckySoulFly, which rebuilds the data through
    /// SetLuckySoul.
    /// </summary>
    private void TestReplayLuckySoul()
    {


        mLuckySoulFlyIndex[0] = 0;
        mLuckySoulFlyIndex[1] = 0;
        mLuckySoulFlyIndex[2] = 0;
        mChangeLuckySoulViewFinishCount[0] = 0;
        mChangeLuckySoulViewFinishCount[1] = 0;
        mChangeLuckySoulViewFinishCount[2] = 0;
        mLuckySoulAddfinishCount[0] = 0;
        mLuckySoulAddfinishCount[1] = 0;
        mLuckySoulAddfinishCount[2] = 0;
        mLuckySoulFlyInContinueTime[0] = 0;
        mLuckySoulFlyInContinueTime[1] = 0;
        mLuckySoulFlyInContinueTime[2] = 0;

        mCoinUICompList.Clear();
        mExpUICompList.Clear();
        mGemUICompList.Clear();

        mLuckySoulGemValueSettingList.Clear();
        mLuckySoulExpValueSettingList.Clear();
        mLuckySoulCoinValueSettingList.Clear();

        mLuckySoulFlyDone[0] = 0;
        mLuckySoulFlyDone[1] = 0;
        mLuckySoulFlyDone[2] = 0;

        ChangeState(AnimationState.Exp);
    }

    /// <summary>
    /// Counts a value up in a straight line over about mAddResourceTime, with at least 1 added per
    /// frame. When it reaches the full amount it is clamped and marked finished. The text shows
    /// now_value, the total reached before this value, plus what has been added so far.
    /// </summary>
    private void AddResource(float dt, EditText editText, ValueSetting valueSetting)
    {
        // Example: add_value 1000 with dt 0.016 gives 1000 × 0.032 = 32 per frame, about 32
        // frames. add_value 10 gives 0.32, which is raised to 1, so it takes 10 frames.
        float tempAddValue = valueSetting.add_value * (dt / mAddResourceTime);

        int addValue = tempAddValue < 1 ? 1 : (int)tempAddValue;

        valueSetting.already_add_value += addValue;

        if (valueSetting.already_add_value >= valueSetting.add_value)
        {
            valueSetting.already_add_value = valueSetting.add_value;

            int value = valueSetting.already_add_value + valueSetting.now_value;

            // The "#,0" format adds group separators, for example 12345 becomes "12,345" with the
            // current culture's separator.
            editText.Text = "+" + value.ToString("#,0");

            valueSetting.is_finish = true;
        }
        else
        {
            int value = valueSetting.already_add_value + valueSetting.now_value;

            editText.Text = "+" + value.ToString("#,0");
        }
    }

    #region MissionResultSleeve

    /// <summary>
    /// This must run before the Pet state. SetLevelExp also fixes the starting experience that the
    /// lucky soul bonuses build on.
    /// </summary>
    private void SetRewardContent()
    {
        mMissionEndData = InstanceService<StageService>.Instance.MissionEndData;

        SetLevelExp();

        SetReward();
    }

    /// <summary>
    /// Any value other than 1 or 2 plays nothing. The sequence then never starts, because it waits
    /// for a Green or Red finish.
    /// </summary>
    private void StartAnimation(int value)
    {
        if (value == 1)
        {
            mRootPanel.PlayEffectAnimation(GuiState.GreenSquareIn);
        }
        else if (value == 2)
        {
            mRootPanel.PlayEffectAnimation(GuiState.RedSquareIn);
        }
    }

    /// <summary>
    /// Shows the starting level and its experience ratio; for example 30 of 100 gives 0.3. The bar
    /// stays full at the cap or when max_exp is 0. Without a level row it returns early and
    /// mExpValueSetting stays null.
    /// </summary>
    private void SetLevelExp()
    {
        mBeforePlayerExp = mMissionEndData.before_player_exp;

        mBeforePlayerLevel = mMissionEndData.before_player_level;

        InstanceService<PlayerDataService>.Instance.SelfPlayerData.LastLevel = mBeforePlayerLevel;

        mLevelEditText.Text = mBeforePlayerLevel.ToString();

        float progressValue = 1f;

        mLevelRow = InstanceService<PlayerDataService>.Instance.GetLevelData(mBeforePlayerLevel);

        if (mLevelRow == null)
        {
            return;
        }

        if (mBeforePlayerLevel < mMaxLevel)
        {
            mMaxExpValueEditText.Text = mBeforePlayerExp + "/" + mLevelRow.max_exp;

            if (mLevelRow.max_exp > 0)
                progressValue = (float)mBeforePlayerExp / mLevelRow.max_exp;
        }
        else
        {
            mPlayerImage.PlayEffectAnimation(GuiState.GreenSquareIn);
        }

        mExpProgressBar.Percent = progressValue;

        mExpValueSetting = new ValueSetting(mBeforePlayerExp, mLevelRow.max_exp, mMissionEndData.exp, mBeforePlayerLevel);

        // Moves the base past the mission experience so that later bonus settings start after it.
        // AddExp also overwrites this while it animates.
        mBeforePlayerExp += mMissionEndData.exp;
    }

    /// <summary>
    /// Rebuilds the pet and item lists. Coin and gem resource rewards are merged into one setting
    /// each; for example, coin entries of 100 and 50 give add_value 150 and mMoney 150. Other
    /// resource ids and all other types go to the item list.
    /// </summary>
    private void SetReward()
    {
        mRewardPetList.Clear();
        mRewardItemList.Clear();

        // A tutorial trace adds the main pet as the first pet reward and clears the flag, so this
        // happens only once.
        if (!InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTraceTeach)
        {
            InstanceService<TeachService>.Instance.IsTraceTeach = false;

            RewardInfo rewardInfo;

            rewardInfo = new RewardInfo();
            rewardInfo.type = ItemType.pet;
            rewardInfo.ref_id = PlayerPetService.MainPetId;
            mRewardPetList.Add(rewardInfo);
        }

        // With no reward info this returns before the pet experience items are sorted and before
        // the two texts are reset to "+0".
        if (mMissionEndData.rewardinfo == null)
        {
            return;
        }

        for (int i = 0; i < mMissionEndData.rewardinfo.Length; ++i)
        {
            switch (mMissionEndData.rewardinfo[i].type)
            {
                case ItemType.pet:

					mRewardPetList.Add(mMissionEndData.rewardinfo[i]);

                    break;
                case ItemType.resource:

                    if (mMissionEndData.rewardinfo[i].ref_id == (int)ResourceType.coin)
                    {
                        // Each further coin entry replaces the setting with one that adds the old
                        // add_value to the new count, always starting from 0.
                        if (mCoinValueSetting == null)
                        {
                            mCoinValueSetting = new ValueSetting(0, mMissionEndData.rewardinfo[i].count);
                        }
                        else
                        {
                            mCoinValueSetting = new ValueSetting(0, mMissionEndData.rewardinfo[i].count + mCoinValueSetting.add_value);
                        }

                        mMoney += mMissionEndData.rewardinfo[i].count;
                        
                    }
                    else if (mMissionEndData.rewardinfo[i].ref_id == (int)ResourceType.gem)
                    {

                        if (mGemValueSetting == null)
                        {
                            mGemValueSetting = new ValueSetting(0, mMissionEndData.rewardinfo[i].count);
                        }
                        else
                        {
                            mGemValueSetting = new ValueSetting(0, mMissionEndData.rewardinfo[i].count + mGemValueSetting.add_value);
                        }

                        mGem += mMissionEndData.rewardinfo[i].count;
                    }
                    else
                    {
                        mRewardItemList.Add(mMissionEndData.rewardinfo[i]);
                    }

                    break;
                default:

                    mRewardItemList.Add(mMissionEndData.rewardinfo[i]);
                    break;
            }
        }

        // Pet experience items are split by type: pets go to the pet list, everything else to the
        // item list.
        for (int i = 0; mMissionEndData.pet_exp_items != null && i < mMissionEndData.pet_exp_items.Length; ++i)
        {
            RewardInfo rewardInfo = mMissionEndData.pet_exp_items[i];

            if (rewardInfo.type == ItemType.pet)
            {
                mRewardPetList.Add(rewardInfo);
            }
            else
            {
                mRewardItemList.Add(rewardInfo);
            }
        }

        mGemEditText.Text = "+" + 0;
        mCoinEditText.Text = "+" + 0;
    }
    #endregion


    /// <summary>
    /// Returns three flags (experience, coin, gem) showing which kinds appeared. The mission's
    /// lucky_soul_type and lucky_soul_value arrays are read as pairs by index. With no
    /// lucky_soul_type, all three lists stay empty and every flag is false.
    /// </summary>
    private bool[] SetLuckySoul()
    {

        bool[] isExistLuckySoul = new bool[3];

        Cyterix.TableService.Table luckySoultable = InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(lucky_soul));

        mLuckySoulExpValueSettingList = new CyterixSTL.List<ValueSetting>();
        mLuckySoulCoinValueSettingList = new CyterixSTL.List<ValueSetting>();
        mLuckySoulGemValueSettingList = new CyterixSTL.List<ValueSetting>();


        CyterixSTL.List<int> luckySoulContents = InstanceService<StageService>.Instance.LuckySoulContent;

        if (mMissionEndData.lucky_soul_type != null)
        {

            //CalculateValue
            for (int i = 0; i < mMissionEndData.lucky_soul_type.Length; i++)
            {
                lucky_soul.row luckySoulInfo = (lucky_soul.row)luckySoultable.Find(mMissionEndData.lucky_soul_type[i]);



                if (luckySoulInfo != null)
                {
                    switch (luckySoulInfo.attribute)
                    {
                        case lucky_soul.LuckySoulAttribute.increase_exp_rate:

                            mLuckySoulTotalExp += mMissionEndData.lucky_soul_value[i];

                            break;
                        case lucky_soul.LuckySoulAttribute.add_coin_value:
                            mLuckySoulTotalCoin += mMissionEndData.lucky_soul_value[i];

                            break;
                        case lucky_soul.LuckySoulAttribute.add_gem_value:
                            mLuckySoulTotalGem += mMissionEndData.lucky_soul_value[i];
                            break;
                    }

                }
            }

            //given random lucky soul UI
            for (int i = 0; i < luckySoulContents.Count; i++)
            {
                // One flying piece is made for each entry in StageService's LuckySoulContent. Each
                // piece takes the row's share of its kind, capped at what is left of that kind's
                // total.
                lucky_soul.row luckySoulInfo = (lucky_soul.row)luckySoultable.Find(luckySoulContents[i]);

                if (luckySoulInfo != null)
                {
                    switch (luckySoulInfo.attribute)
                    {
                        case lucky_soul.LuckySoulAttribute.increase_exp_rate:

                            isExistLuckySoul[0] = true;

                            int levelValue = mBeforePlayerLevel;

                            // Reloads the row for the level the main Exp animation reached, so the
                            // bonus setting uses that level's max_exp.
                            mLevelRow = InstanceService<PlayerDataService>.Instance.GetLevelData(mBeforePlayerLevel);

                            // The row value is a percentage of the mission experience, cut down to
                            // an int; for example 15% of 33 is 4.95, which becomes 4. Example of
                            // the cap: with a total of 50 and shares of 20, the pieces get 20, 20,
                            // then 10.
                            int expValue = (int)((luckySoulInfo.value / 100f ) * mMissionEndData.exp);

                            if (expValue > mLuckySoulTotalExp)
                            {
                                expValue = (int)mLuckySoulTotalExp;
                            }

                            mLuckySoulTotalExp -= expValue;

                            // Each bonus counts up from where the last one ended, because
                            // mBeforePlayerExp is moved forward by every share.
                            ValueSetting val0 = new ValueSetting(mBeforePlayerExp, mLevelRow.max_exp, expValue, levelValue);

                            mLuckySoulExpValueSettingList.Add(val0);

                            mBeforePlayerExp += expValue;

                            BaseUI expLuckySoulUI = InstanceService<LayoutService>.Instance.LoadLayout("BattleEndRewardLuckySoulUI", null, "expLuckySoul");

                            BattleEndLuckySoulUIComp expLuckySoulUIComp = expLuckySoulUI.GetComponent<BattleEndLuckySoulUIComp>();

                            mExpUICompList.Add(expLuckySoulUIComp);

                            Vector2 expEndPos = expLuckySoulUI.GetCustomProperty<Vector2>("ExpEndPos");

                            int expPathIndex = mLuckySoulLastPath[0];

                            // Draws again until the path differs from the last one chosen for this
                            // kind, so two pieces in a row never share a start path.
                            while (expPathIndex == mLuckySoulLastPath[0])
                            {
                                expPathIndex = CyterixUtils.Random(0, mLuckySoulOffset.Length - 1);
                            }

                            mLuckySoulLastPath[0] = expPathIndex;

                            // StartPos_n is an offset from the piece's end position, which is why
                            // the end position is added to it.
                            Vector2 expStartPos = expLuckySoulUI.GetCustomProperty<Vector2>(string.Format("StartPos_{0}", expPathIndex.ToString()));

                            expStartPos += expEndPos;

                            expLuckySoulUIComp.SetData(luckySoulInfo.effect_lv, val0.add_value, OnExpUICompAnimationFinish, expStartPos, expEndPos);

                            break;

                        case lucky_soul.LuckySoulAttribute.add_coin_value:

                            isExistLuckySoul[1] = true;

                            // Coin and gem shares are flat table values. They count up from mMoney
                            // or mGem; for example ValueSetting(150, 30) shows 150 rising to 180.
                            int coinValue = luckySoulInfo.value;

                            if (coinValue > mLuckySoulTotalCoin)
                            {
                                coinValue = mLuckySoulTotalCoin;
                            }

                            mLuckySoulTotalCoin -= coinValue;

                            ValueSetting val1 = new ValueSetting(mMoney, coinValue);

                            mLuckySoulCoinValueSettingList.Add(val1);

                            mMoney += coinValue;

                            BaseUI coinLuckySoulUI = InstanceService<LayoutService>.Instance.LoadLayout("BattleEndRewardLuckySoulUI", null, "coinLuckySoul");

                            BattleEndLuckySoulUIComp coinLuckySoulUIComp = coinLuckySoulUI.GetComponent<BattleEndLuckySoulUIComp>();

                            mCoinUICompList.Add(coinLuckySoulUIComp);

                            Vector2 coinEndPos = coinLuckySoulUI.GetCustomProperty<Vector2>("CoinEndPos");

                            int coinPathIndex = mLuckySoulLastPath[1];

                            while (coinPathIndex == mLuckySoulLastPath[1])
                            {
                                coinPathIndex = CyterixUtils.Random(0, mLuckySoulOffset.Length - 1);
                            }

                            mLuckySoulLastPath[1] = coinPathIndex;

                            Vector2 coinStartPos = coinLuckySoulUI.GetCustomProperty<Vector2>(string.Format("StartPos_{0}", coinPathIndex.ToString()));

                            coinStartPos += coinEndPos;

                            coinLuckySoulUIComp.SetData(luckySoulInfo.effect_lv, val1.add_value, OnCoinUICompAnimationFinish, coinStartPos, coinEndPos);

                            break;
                        case lucky_soul.LuckySoulAttribute.add_gem_value:

                            isExistLuckySoul[2] = true;

                            int gemValue = luckySoulInfo.value;

                            if (gemValue > mLuckySoulTotalGem)
                            {
                                gemValue = mLuckySoulTotalGem;
                            }

                            mLuckySoulTotalGem -= gemValue;

                            ValueSetting val2 = new ValueSetting(mGem, gemValue);

                            mLuckySoulGemValueSettingList.Add(val2);


                            mGem += gemValue;

                            BaseUI gemLuckySoulUI = InstanceService<LayoutService>.Instance.LoadLayout("BattleEndRewardLuckySoulUI", null, "gemLuckySoul");

                            BattleEndLuckySoulUIComp gemLuckySoulUIComp = gemLuckySoulUI.GetComponent<BattleEndLuckySoulUIComp>();

                            mGemUICompList.Add(gemLuckySoulUIComp);

                            Vector2 gemEndPos = gemLuckySoulUI.GetCustomProperty<Vector2>("GemEndPos");

                            int gemPathIndex = mLuckySoulLastPath[2];

                            while (gemPathIndex == mLuckySoulLastPath[2])
                            {
                                gemPathIndex = CyterixUtils.Random(0, mLuckySoulOffset.Length - 1);
                            }

                            mLuckySoulLastPath[2] = gemPathIndex;

                            Vector2 gemStartPos = gemLuckySoulUI.GetCustomProperty<Vector2>(string.Format("StartPos_{0}", gemPathIndex.ToString()));

                            gemStartPos += gemEndPos;

                            gemLuckySoulUIComp.SetData(luckySoulInfo.effect_lv, val2.add_value, OnGemUICompAnimationFinish, gemStartPos, gemEndPos);

                            break;

                    }

                }



            }

            // Whatever part of a total no piece took is added to the last entry's now_value, so it
            // shows at once as a higher starting number. For example, 20 coin left over turns
            // 150→180 into 170→200.
            if (mLuckySoulExpValueSettingList.Count != 0)
            {
                mLuckySoulExpValueSettingList[mLuckySoulExpValueSettingList.Count - 1].now_value += (int)mLuckySoulTotalExp;
            }

            if (mLuckySoulCoinValueSettingList.Count != 0)
            {
                mLuckySoulCoinValueSettingList[mLuckySoulCoinValueSettingList.Count - 1].now_value += mLuckySoulTotalCoin;
            }

            if (mLuckySoulGemValueSettingList.Count != 0)
            {
                mLuckySoulGemValueSettingList[mLuckySoulGemValueSettingList.Count - 1].now_value += mLuckySoulTotalGem;
            }

        }

        return isExistLuckySoul;
    }

    /// <summary>
    /// Moves one experience setting forward by a frame's step, at most one level-up per call. It
    /// updates the level text, the bar and the max-exp text. A player already at the cap is marked
    /// max level, the bar is filled, and the setting finishes at once.
    /// </summary>
    private void AddExp(float dt, ValueSetting valueSetting)
    {
        if (valueSetting.is_finish)
        {
            return;
        }

        if (mBeforePlayerLevel < mMaxLevel)
        {
            // The step is sized so that add_value takes about value_add_time to count up, and it
            // is never less than 1.
            float tempAddValue = valueSetting.add_value * (dt / valueSetting.value_add_time);

            int addValue = ((tempAddValue < 1) ? 1 : (int)tempAddValue);

            // A step bigger than a whole level is replaced by max_exp divided by
            // CyterixUtils.Random(2, 4), so the bar never jumps past a level in one frame.
            if (addValue > mLevelRow.max_exp)
            {
                addValue = mLevelRow.max_exp / CyterixUtils.Random(2, 4);
            }

            valueSetting.already_add_value += addValue;

            valueSetting.now_value += addValue;

            // Takes the overshoot back out of now_value, so the total added equals add_value
            // exactly.
            if (valueSetting.already_add_value >= valueSetting.add_value)
            {
                valueSetting.now_value -= valueSetting.already_add_value - valueSetting.add_value;

                valueSetting.is_finish = true;

            }

            float progressValue = 1f;

            // Example: now_value 90 with max_exp 100 and a step of 15 gives 105, which becomes 5
            // at the next level.
            if (mLevelRow.max_exp > 0 && valueSetting.now_value >= mLevelRow.max_exp)
            {
                valueSetting.now_value -= mLevelRow.max_exp;

                // The queued bonus settings took their starting values before this level-up.
                // Subtracting max_exp from them keeps those starts measured within the new level.
                if (mLuckySoulExpValueSettingList != null)
                {
                    for (int i = 0; i < mLuckySoulExpValueSettingList.Count; i++)
                    {
                        if (valueSetting == mLuckySoulExpValueSettingList[i])
                        {
                            continue;
                        }

                        mLuckySoulExpValueSettingList[i].now_value -= mLevelRow.max_exp;

                    }
                }

                mBeforePlayerLevel++;

                // Reaching the cap ends this setting and clears its value. The bar stays full
                // because progressValue is left at 1.
                if (mBeforePlayerLevel >= mMaxLevel)
                {
                    mPlayerImage.PlayEffectAnimation(GuiState.GreenSquareIn);

                    valueSetting.now_value = 0;

                    valueSetting.is_finish = true;
                }
                else
                {
                    // Reads the next level's row straight from the level table. Its max_exp
                    // governs the rest of this count and any later ones.
                    TableService.Table levelInfoTable = InstanceService<TableService>.Instance.GetTable(typeof(level));

                    mLevelRow = (level.row)levelInfoTable.Find(mBeforePlayerLevel);

                    mMaxExpValueEditText.Text = valueSetting.now_value + "/" + mLevelRow.max_exp;

                    progressValue = (float)valueSetting.now_value / mLevelRow.max_exp;
                }

                mLevelEditText.Text = mBeforePlayerLevel.ToString();

                // CheckPlayerLevelUp reads this flag to decide whether to show the level-up panel.
                mIsLevelUp = true;
            }
            else
            {
                progressValue = (float)valueSetting.now_value / mLevelRow.max_exp;
            }

            mBeforePlayerExp = valueSetting.now_value;

            mExpProgressBar.Percent = progressValue;

            if (mBeforePlayerLevel >= mMaxLevel)
            {
                mPlayerImage.PlayEffectAnimation(GuiState.GreenSquareIn);
            }
            else
            {
                mMaxExpValueEditText.Text = valueSetting.now_value + "/" + mLevelRow.max_exp;
            }
        }
        else
        {
            mIsMaxLevel = true;

            mPlayerImage.PlayEffectAnimation(GuiState.GreenSquareIn);

            valueSetting.now_value = mLevelRow.max_exp;

            valueSetting.is_finish = true;

            mExpProgressBar.Percent = 1;

            mBeforePlayerExp = 0;
        }
    }

    /// <summary>
    /// 飛入Pet的ListBox執行時用的
    /// </summary>
    #region OnItemExecute
    private void OnPetListBoxItemExecute(Cyterix.ListItem item, object data)
    {
        // Pressing a pet shows its tip at the button's position relative to the root panel. Any
        // other item state hides the tip.
        PetListItemData petListItemData = (PetListItemData)data;

        if (petListItemData.itemState == DragItemState.press)
        {


            Cyterix.Button itemButton = item.GetComponent<Button>();

            if (itemButton != null)
            {
                mTipUIcomp.SetTip(itemButton.RealPos - mRootPanel.RealPos, petListItemData.pet_row);
            }
        }
        else
        {
            mTipUIcomp.IsVisible = false;
        }
    }

    private void OnItemListBoxItemExecute(Cyterix.ListItem item, object data)
    {
        ItemListItemData itemListItemData = (ItemListItemData)data;

        if (itemListItemData.itemState == DragItemState.press)
        {

            

            // The tip is set only when it is not already visible, so holding a press does not
            // reposition it. Reward data is looked up from the item's type and ref_id.
            if (!mTipUIcomp.IsVisible)
            {
                IItem itemRow = InstanceService<RewardService>.Instance.GetRewardInfo(itemListItemData.reward.type, itemListItemData.reward.ref_id);

                Cyterix.Button itemButton = item.GetComponent<Button>();

                if (itemButton != null)
                {
                    mTipUIcomp.SetTip(itemButton.RealPos - mRootPanel.RealPos, itemRow);
                }
            }

        }
        else if (itemListItemData.itemState == DragItemState.release)
        {
            // Only a release hides the item tip; other drag states leave it as it is.
            mTipUIcomp.IsVisible = false;
        }



    }
    #endregion
}
