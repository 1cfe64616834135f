/*
 * Tracks which main menu page is open and which sub-pages are stacked on it, and switches them by
 * firing GuiService events named after the enum member plus "_Event" (index 1 on show and 2 on
 * hide in the defaults). ChangePage switches at once. ChangePageWithEffect first plays a fade on
 * the BaseUI and waits for OnPlayAnimationFinish to report the matching GuiState, then swaps the
 * page and plays the end fade. Requests made meanwhile are queued and run one at a time. Sub-pages
 * open through a coroutine that can wait one OnUpdate so a waiting box shows first. The current
 * page and sub-page list are static, so OnInit of a new instance can reopen mission selection from
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyterix;

/// <summary>
/// A single live instance is exposed through Instance, set in OnConstructor and cleared in
/// OnCompDestroy.
/// </summary>
public class MenuMainUIComp : AdvanceComponent
{
    /// <summary>
    /// Member names are turned into GUI event names with ToString, so renaming a member changes
    /// which event is fired.
    /// </summary>
    public enum PageType
    {
        None,
        WorldMapUIVisible,
        AreaSelectUIVisible,
        PlaceSelectUIVisible,
        SubMenuVisible,
        //------------ByPop------------
        ReceiveRewardWindowVisible,     //獎勵獲取
        DailyRewardWindowVisible,       //每日獎勵
        MonsterListPanelUIVisible,      //魔物列表
        TamePetUIVisible,               //馴服魔物
        BattleEndRewardSecondUIVisible, //戰鬥結算
        BackpackVisible,                //背包
        MonsterTrainUIVisible,          //魔物合成
        PetLevelUpPanelUIVisible,       //魔物升級
        GashaponMainUIVisible,          //扭蛋主頁面
        GashaponDetailUIVisible,        //扭蛋詳細列表
        GashaponDynamicShowUIVisible,   //扭蛋動態轉盤頁面
        GashaponResultUIVisible,        //扭蛋結果頁面
        TransactionUIVisible,           //寶石交易
        SystemSettingUIVisible,         //系統設定
        TeamSelectorUIVisible,          //隊伍調整
        PlayerLetterUIVisible,          //信箱
        CommunityUIVisible,             //討伐公會
        MonsterTrainInfoUIVisible,      //魔物訓練
        HumanWorldUIVisible             //人類界
    }

    /// <summary>
    /// Like PageType, each name becomes an event name; open sub-pages are kept in
    /// mCurrentSubPageList in the order they were opened.
    /// </summary>
    public enum SubPageType
    {
        None,
        MissionSelectUIVisible,
        MissionContentUIVisible,
        AdventurePreparationUIVisible,
        EliteMissionSelectUIVisible,
        ContinuityRaidsUI,
        BuyCoinVisible,
        DepositUIVisible,
        ChangePlayerNameVisible
    }

    /// <summary>
    /// PlayMainUIEffect maps each non-None value to one GuiState animation; None plays nothing, so
    /// the change step runs at once.
    /// </summary>
    public enum MainUIEffectState
    {
        None,
        FadeIn,
        FadeInNoSound,
        FadeOut,
        FadeOutAndCloseMainFunctionUI,
        FadeOutAndOpenMainFunctionUI,
        FadeOutAndCloseNormalityUI,
        FadeOutAndOpenNormalityUI,
        FadeOutAndOpenNormalityUIAndMainFunctionUI,
        FadeOutAndCloseNormalityUIAndMainFunctionUI
    }

    /// <summary>
    /// One effect-driven page change; mWaitState is the GuiState whose finish
    /// OnAnimationFinishChangePage waits for before the next step.
    /// </summary>
    private struct ChangeInfo
    {
        public PageType mNextPage;
        public bool mIsForce;
        public MainUIEffectState mStartState;
        public MainUIEffectState mEndState;
        public GuiState mWaitState;
        public int mShowEventIndex;
        public int mHideEventIndex;
        public OnChangePageWithEffectFinishedFunPtr mCallback;
        
        /// <summary>
        /// mWaitState starts as None and is only filled in when the request becomes current and its
        /// start effect is played.
        /// </summary>
        public ChangeInfo(PageType pageType, MainUIEffectState startState, MainUIEffectState endState, bool isForce, OnChangePageWithEffectFinishedFunPtr callback = null,
            int hideEventIndex = 2, int showEventIndex = 1)
        {
            mNextPage = pageType;
            mIsForce = isForce;
            mStartState = startState;
            mEndState = endState;
            mWaitState = GuiState.None;
            mShowEventIndex = showEventIndex;
            mHideEventIndex = hideEventIndex;
            mCallback = callback;
        }
    }

    private BaseUI mUI;
    /// <summary>
    /// Static, so the last page outlives this component; OnInit turns None into the world map.
    /// </summary>
    private static MenuMainUIComp.PageType mCurrentPage;
    private MenuMainUIComp.SubPageType mCurrentSubPage;
    /// <summary>
    /// Static list of open sub-pages, newest last; the last entry is the current sub-page.
    /// </summary>
    private static List<MenuMainUIComp.SubPageType> mCurrentSubPageList;
    /// <summary>
    /// FIFO queue of effect requests made while another effect runs; created on first use.
    /// </summary>
    private CyterixSTL.List<MenuMainUIComp.ChangeInfo> mChangeInfos;
    /// <summary>
    /// The request being animated; mNextPage is reset to None once the page has switched, which
    /// marks the second (end) phase.
    /// </summary>
    private ChangeInfo mCurrentChangeInfo = new ChangeInfo();
    /// <summary>
    /// Set by SaveAndChangePage and used once by Back.
    /// </summary>
    private MenuMainUIComp.PageType mLastPage;
    private player_item.row mSelectedPlayerItemRow;
    private static MenuMainUIComp mInstance;
    public delegate void OnChangePageWithEffectFinishedFunPtr();
    public delegate void OnPageChangeFptr(MenuMainUIComp.PageType pageType);

    public MenuMainUIComp.OnRecordSubPageFptr OnRecordSubPage;
    public event MenuMainUIComp.OnPageChangeFptr OnPageChange;
    public event MenuMainUIComp.OnDeRecordSubPageFptr OnDeRecordSubPage;
    public delegate void OnRecordSubPageFptr(MenuMainUIComp.SubPageType subPageType);

    public delegate void OnDeRecordSubPageFptr(MenuMainUIComp.SubPageType subPageType);

    /// <summary>
    /// Sub-pages this instance has shown at least once; nothing here removes entries. It lets a
    /// repeat show skip the waiting box and lets SetupEliteMissionSelectUI know a page has been
    /// shown.
    /// </summary>
    private List<MenuMainUIComp.SubPageType> mCreatedUIList;
    /// <summary>
    /// Gate for ShowSubPage coroutines: cleared when a sub-page is shown for the first time, set
    /// again by every OnUpdate.
    /// </summary>
    private bool mAllowCreateSubPage;
    /// <summary>
    /// True from the start of an effect change until ChangeToNextWaitPage; while true new requests
    /// are queued.
    /// </summary>
    private bool mIsUieffectRunning;

    public static MenuMainUIComp Instance
    {
        get
        {
            return MenuMainUIComp.mInstance;
        }
    }

    public MenuMainUIComp.PageType CurrentPage
    {
        get
        {
            return MenuMainUIComp.mCurrentPage;
        }
    }

    public MenuMainUIComp.SubPageType CurrentSubPage
    {
        get
        {
            return this.mCurrentSubPage;
        }
    }

    public player_item.row SelectedPlayerItemRow
    {
        get
        {
            return this.mSelectedPlayerItemRow;
        }
        set
        {
            this.mSelectedPlayerItemRow = value;
        }
    }

    protected override void OnConstructor()
    {
        MenuMainUIComp.mInstance = this;
        // ?? keeps an existing list, so sub-pages recorded before a reload are still visible to
        // OnInit.
        MenuMainUIComp.mCurrentSubPageList = MenuMainUIComp.mCurrentSubPageList ?? new List<MenuMainUIComp.SubPageType>();
        this.mCreatedUIList = new List<MenuMainUIComp.SubPageType>();
        this.mUI = this.GetComponent<Cyterix.BaseUI>();
        // Plain assignment replaces any earlier handler; effect changes only advance through this
        // callback.
        this.mUI.OnPlayAnimationFinish = new BaseUI.OnPlayAnimationFinishFunPtr(this.OnAnimationFinishChangePage);
    }

    protected override void OnInit()
    {
        // None is only seen before the first init; later inits keep the stored page.
        MenuMainUIComp.mCurrentPage = MenuMainUIComp.mCurrentPage.Equals(MenuMainUIComp.PageType.None) ? MenuMainUIComp.PageType.WorldMapUIVisible : MenuMainUIComp.mCurrentPage;
        InstanceService<GuiService>.Instance.TriggerGuiEvent(MenuMainUIComp.mCurrentPage.ToString() + "_Event", 1, true);
        if (OnPageChange != null)
        {
            OnPageChange(MenuMainUIComp.mCurrentPage);
        }
        // Elite mission select wins over plain mission select; any other sub-page is dropped.
        // Example: [MissionSelectUIVisible, EliteMissionSelectUIVisible] gives
        // EliteMissionSelectUIVisible.
        MenuMainUIComp.SubPageType subPageType = MenuMainUIComp.mCurrentSubPageList.Contains(MenuMainUIComp.SubPageType.EliteMissionSelectUIVisible) ? MenuMainUIComp.SubPageType.EliteMissionSelectUIVisible : MenuMainUIComp.mCurrentSubPageList.Contains(MenuMainUIComp.SubPageType.MissionSelectUIVisible) ? MenuMainUIComp.SubPageType.MissionSelectUIVisible : MenuMainUIComp.SubPageType.None;
        // Cleared so the reopened sub-pages are added afresh by ShowSubPage instead of being
        // skipped by the Contains check in RecordSubPageVisible.
        MenuMainUIComp.mCurrentSubPageList.Clear();
        switch (subPageType)
        {
            case MenuMainUIComp.SubPageType.EliteMissionSelectUIVisible:
                // Started by name, so renaming the method stops it from being found.
                this.StartCoroutine("SetupEliteMissionSelectUI");
                break;
            case MenuMainUIComp.SubPageType.MissionSelectUIVisible:
                // Mission select is reopened only if the selected place has an entry in
                // PlaceNewMissionCountDictionary, or the place id is -2 and the selected area has
                // an event mission.
                if (InstanceService<StageService>.Instance.PlaceNewMissionCountDictionary.ContainsKey(InstanceService<StageService>.Instance.SelectedPlaceId) || (InstanceService<StageService>.Instance.SelectedPlaceId == -2 && InstanceService<StageService>.Instance.HasEventMission(InstanceService<StageService>.Instance.SelectedAreaId)))
                {
                    this.RecordSubPageVisible(MenuMainUIComp.SubPageType.MissionSelectUIVisible, true, false);
                    if (OnRecordSubPage != null) OnRecordSubPage(mCurrentSubPage);
                }
                break;
        }
    }

    protected override void OnCompDestroy()
    {
        MenuMainUIComp.mInstance = null;
    }

    protected override void OnUpdate(float dt)
    {
        // Opens the gate every frame, so a ShowSubPage coroutine held by a first-time show
        // proceeds on the next frame.
        mAllowCreateSubPage = true;
    }

    /// <summary>
    /// Opens elite mission select, hides it, then opens mission content on top and refreshes it for
    /// the current mission. Each wait loop yields a frame until the gate is open and the previous
    /// page is in mCreatedUIList.
    /// </summary>
    private IEnumerator SetupEliteMissionSelectUI()
    {
        while (!mAllowCreateSubPage)
        {
            yield return false;
        }
        RecordSubPageVisible(SubPageType.EliteMissionSelectUIVisible, true, false);
        while (mAllowCreateSubPage == false || !mCreatedUIList.Contains(SubPageType.EliteMissionSelectUIVisible))
        {
            yield return false;
        }
        // The elite page stays in the sub-page list while hidden, so it remains under mission
        // content in the stack.
        EliteMissionSelectUIComp.GetInstance().IsVisible = false;
        RecordSubPageVisible(SubPageType.MissionContentUIVisible, true, false);
        while (mAllowCreateSubPage == false || !mCreatedUIList.Contains(SubPageType.MissionContentUIVisible))
        {
            yield return false;
        }
        InstanceService<StageService>.Instance.OnRefreshMissionContent(InstanceService<StageService>.Instance.CurrentPlayerMission.mission_id);
    }

    public void ChangePage(PageType pageType, bool isForce = false, int hideEventIndex = 2, int showEventIndex = 1)
    {
        if (isForce == true)
        {
            // Runs from newest to oldest because each call removes its entry; forced removal fires
            // hide events but skips OnDeRecordSubPage.
            for (int i = mCurrentSubPageList.Count - 1; i >= 0; --i)
            {
                SubPageType subPageType = mCurrentSubPageList[i];
                RecordSubPageVisible(subPageType, false, true);
            }
        }
        // The old page's hide event fires before the new page's show event; if pageType equals the
        // current page both go to the same event name.
        InstanceService<GuiService>.Instance.TriggerGuiEvent(mCurrentPage.ToString() + "_Event", hideEventIndex, true);
        mCurrentPage = pageType;
        InstanceService<GuiService>.Instance.TriggerGuiEvent(mCurrentPage.ToString() + "_Event", showEventIndex, true);
        // Skipped while a teaching mission has started.
        if (!InstanceService<StageService>.Instance.IsStartTeachMission())
        {
            ShowActiveAdsUIorHiddenStoreMsg();
        }
    }

    public void RecordSubPageVisible(SubPageType subPage, bool isVisible, bool isForce = false)
    {
        if (isVisible == true)
        {
            // Contains stops a duplicate entry, but a non-zero ActiveAdsPlaceId lets the page be
            // shown again.
            if (!mCurrentSubPageList.Contains(subPage) || InstanceService<StageService>.Instance.ActiveAdsPlaceId != 0)
            {
                // These four sub-pages never get the waiting box and open the gate themselves, so
                // their coroutine runs at once without waiting for OnUpdate.
                if (subPage != SubPageType.ChangePlayerNameVisible && subPage != SubPageType.DepositUIVisible && subPage != SubPageType.BuyCoinVisible && subPage != SubPageType.ContinuityRaidsUI)
                {
                    // Other pages wait one frame behind the waiting box only the first time this
                    // instance shows them.
                    if (!mCreatedUIList.Contains(subPage))
                    {
                        InstanceService<GameMessageBox>.Instance.Show(GameMessage.Waiting, GameMessageBox.Type.none, 0f);
                        mAllowCreateSubPage = false;
                    }
                }
                else
                {
                    mAllowCreateSubPage = true;
                }
                StartCoroutine("ShowSubPage", subPage);
            }
            return;
        }
        // The hide event fires only with isForce; otherwise only the bookkeeping changes. The
        // current sub-page falls back to the last remaining entry, e.g. removing B from [A, B, C]
        // leaves C current, and removing C from [A, C] makes A current.
        if (mCurrentSubPageList.Contains(subPage))
        {
            if (isForce)
            {
                InstanceService<GuiService>.Instance.TriggerGuiEvent(subPage.ToString() + "_Event", 2, true);
            }
            mCurrentSubPageList.Remove(subPage);
            int count = mCurrentSubPageList.Count;
            if (count != 0)
            {
                mCurrentSubPage = mCurrentSubPageList[count - 1];
            }
            else
            {
                mCurrentSubPage = SubPageType.None;
            }
            if (OnDeRecordSubPage != null && !isForce)
            {
                OnDeRecordSubPage(mCurrentSubPage);
            }
        }
    }

    /// <summary>
    /// Waits for the gate, fires the show event and records the page in both lists before notifying
    /// OnRecordSubPage.
    /// </summary>
    private IEnumerator ShowSubPage(SubPageType subPage)
    {
        while (!mAllowCreateSubPage)
        {
            yield return false;
        }
        InstanceService<GuiService>.Instance.TriggerGuiEvent(subPage.ToString() + "_Event", 1, true);
        mCurrentSubPageList.Add(subPage);
        mCreatedUIList.Add(subPage);
        mCurrentSubPage = subPage;

        if (OnRecordSubPage != null)
        {
            OnRecordSubPage(mCurrentSubPage);
        }
    }

    /// <summary>
    /// When idle, stores the target and plays the start effect; with no start effect the change
    /// completes synchronously through the call below. When busy, a request for the page already
    /// targeted is dropped if nothing is queued, and one equal to the last queued page is dropped.
    /// Example: while fading to BackpackVisible, a second BackpackVisible call is ignored, and
    /// WorldMapUIVisible twice queues only once.
    /// </summary>
    public void ChangePageWithEffect(PageType pageType, MainUIEffectState startState = MainUIEffectState.None, MainUIEffectState endState = MainUIEffectState.None, bool isForce = true, OnChangePageWithEffectFinishedFunPtr callback = null,
        int hideEventIndex = 2, int showEventIndex = 1)
    {
        if (!mIsUieffectRunning)
        {
            mIsUieffectRunning = true;
            mCurrentChangeInfo.mNextPage = pageType;
            mCurrentChangeInfo.mEndState = endState;
            mCurrentChangeInfo.mIsForce = isForce;
            mCurrentChangeInfo.mWaitState = PlayMainUIEffect(startState);
            mCurrentChangeInfo.mShowEventIndex = showEventIndex;
            mCurrentChangeInfo.mHideEventIndex = hideEventIndex;
            mCurrentChangeInfo.mCallback = callback;
            // Passing GuiState.None matches the stored wait state, so the page switches in this
            // call.
            if (mCurrentChangeInfo.mWaitState == GuiState.None)
                OnAnimationFinishChangePage(GuiState.None);
        }
        else
        {
            if (mCurrentChangeInfo.mNextPage == pageType)
            {
                if (mChangeInfos == null || mChangeInfos.Count == 0)
                {
                    return;
                }
            }
            ChangeInfo item = new ChangeInfo(pageType, startState, endState, isForce, callback);
            if (mChangeInfos == null)
            {
                mChangeInfos = new CyterixSTL.List<ChangeInfo>();
            }
            if (mChangeInfos.Count > 0)
            {
                if (mChangeInfos[mChangeInfos.Count - 1].mNextPage == pageType)
                {
                    return;
                }
            }
            mChangeInfos.Add(item);
        }
    }

    /// <summary>
    /// Returns the GuiState that OnAnimationFinishChangePage must see next; GuiState.None means no
    /// animation was started.
    /// </summary>
    private GuiState PlayMainUIEffect(MainUIEffectState type)
    {
        switch (type)
        {
        case MainUIEffectState.FadeIn:
            mUI.PlayEffectAnimation(GuiState.ShowState);
            return GuiState.ShowState;
        case MainUIEffectState.FadeInNoSound:
            mUI.PlayEffectAnimation(GuiState.ShowStateNoSound);
            return GuiState.ShowStateNoSound;
        case MainUIEffectState.FadeOut:
            mUI.PlayEffectAnimation(GuiState.HideState);
            return GuiState.HideState;
        case MainUIEffectState.FadeOutAndOpenMainFunctionUI:
            mUI.PlayEffectAnimation(GuiState.HideAndShowMainUIState);
            return (GuiState.HideAndShowMainUIState);
        case MainUIEffectState.FadeOutAndCloseMainFunctionUI:
            mUI.PlayEffectAnimation(GuiState.HideAndCloseMainUIState);
            return (GuiState.HideAndCloseMainUIState);
        case MainUIEffectState.FadeOutAndCloseNormalityUI:
            mUI.PlayEffectAnimation(GuiState.HideAndCloseNormalityUIState);
            return (GuiState.HideAndCloseNormalityUIState);
        case MainUIEffectState.FadeOutAndOpenNormalityUI:
            mUI.PlayEffectAnimation(GuiState.HideAndShowNormalityUIState);
            return (GuiState.HideAndShowNormalityUIState);
        case MainUIEffectState.FadeOutAndOpenNormalityUIAndMainFunctionUI:
            mUI.PlayEffectAnimation(GuiState.HideAndShowNormalityUIAndMainUIState);
            return (GuiState.HideAndShowNormalityUIAndMainUIState);
        case MainUIEffectState.FadeOutAndCloseNormalityUIAndMainFunctionUI:
            mUI.PlayEffectAnimation(GuiState.HideAndCloseNormalityUIAndMainUIState);
            return (GuiState.HideAndCloseNormalityUIAndMainUIState);
        default:
            return GuiState.None;
        }
    }

    /// <summary>
    /// Finishes of any other GuiState are ignored. In the first phase it switches the page and
    /// plays the end effect; in the second (mNextPage already None) it starts the next queued
    /// request.
    /// </summary>
    private void OnAnimationFinishChangePage(GuiState guiState)
    {
        if (mCurrentChangeInfo.mWaitState == guiState)
        {
            //chaing page
            if (mCurrentChangeInfo.mNextPage != PageType.None)//not only to close
            {
                //變更頁面前
                PageType changPageType = mCurrentChangeInfo.mNextPage;
                // Cleared before switching so the end effect's finish takes the else branch, even
                // when start and end effects report the same GuiState.
                mCurrentChangeInfo.mNextPage = PageType.None;
                if (OnPageChange != null)
                {
                    // Listeners hear the new page before ChangePage fires its events; the callback
                    // runs after.
                    OnPageChange(changPageType);
                }
                ChangePage(changPageType, mCurrentChangeInfo.mIsForce, mCurrentChangeInfo.mHideEventIndex, mCurrentChangeInfo.mShowEventIndex);
                //變更頁面後
                if (mCurrentChangeInfo.mCallback != null)
                {
                    mCurrentChangeInfo.mCallback();
                }
                mCurrentChangeInfo.mWaitState = PlayMainUIEffect(mCurrentChangeInfo.mEndState);
                // With no end effect the queue is advanced at once.
                if (mCurrentChangeInfo.mWaitState == GuiState.None)//NO Effect
                {
                    ChangeToNextWaitPage();
                }
            }
            else
            {
                ChangeToNextWaitPage();
            }
            // Raised after either phase that matched the wait state.
            if (GameUIEvent.OnMainEffectFinish != null)
            {
                GameUIEvent.OnMainEffectFinish(guiState);
            }
        }
    }

    private void ChangeToNextWaitPage()
    {
        // Cleared first, so the ChangePageWithEffect call below starts the request instead of
        // queuing it again.
        mIsUieffectRunning = false;
        if (mChangeInfos != null && mChangeInfos.Count > 0)
        {
            // Only the head is taken; later entries wait until this one finishes.
            ChangeInfo rChangeInfo = mChangeInfos[0];
            mChangeInfos.RemoveAt(0);
            ChangePageWithEffect(rChangeInfo.mNextPage, rChangeInfo.mStartState, rChangeInfo.mEndState, rChangeInfo.mIsForce, rChangeInfo.mCallback);
        }
    }

    public void SaveAndChangePage(PageType pageType, MainUIEffectState startState = MainUIEffectState.None, MainUIEffectState endState = MainUIEffectState.None, bool isForce = true,
        OnChangePageWithEffectFinishedFunPtr callback = null, int hideEventIndex = 2, int showEventIndex = 1)
    {
        // Stored even when the effect request below is queued rather than run, so it holds the
        // page open at call time.
        mLastPage = mCurrentPage;
        if (startState != MainUIEffectState.None || endState != MainUIEffectState.None)//with Effect
        {
            ChangePageWithEffect(pageType, startState, endState, isForce, callback, hideEventIndex, showEventIndex);
        }
        else
        {
            ChangePage(pageType, isForce, hideEventIndex, showEventIndex);
        }
    }

    public void Back(MainUIEffectState startState = MainUIEffectState.None, MainUIEffectState endState = MainUIEffectState.None, bool isForce = true,
        OnChangePageWithEffectFinishedFunPtr callback = null, int hideEventIndex = 2, int showEventIndex = 1)
    {
        // One level only: mLastPage is reset after use, so a second Back does nothing until
        // SaveAndChangePage runs again.
        if (mLastPage.Equals(PageType.None))
        {
            return;
        }
        if (startState != MainUIEffectState.None || endState != MainUIEffectState.None)
        {
            ChangePageWithEffect(mLastPage, startState, endState, isForce, callback, hideEventIndex, showEventIndex);
        }
        else
        {
            ChangePage(mLastPage, isForce, hideEventIndex, showEventIndex);
        }
        mLastPage = PageType.None;
    }

    public void ShowDailyRewardUI()
    {
        if (InstanceService<DailyRewardService>.Instance.CanGetDailyReward())
        {
            // Fires the window event directly; it is not recorded as the current page.
            InstanceService<GuiService>.Instance.TriggerGuiEvent("DailyRewardWindowVisible_Event", 1, true);
        }
    }

    public void ShowActiveAdsUIAutomatic()
    {
        // Only on the world map, outside a teaching mission, with ActiveAdService present and
        // CanGetDailyReward equal to 0.
        if (mCurrentPage == MenuMainUIComp.PageType.WorldMapUIVisible && !InstanceService<StageService>.Instance.IsStartTeachMission() && !InstanceService<ActiveAdService>.IsNull() && InstanceService<PlayerDataService>.Instance.SelfPlayerData.CanGetDailyReward == 0)
        {
            ShowActiveAdsUIorHiddenStoreMsg();
        }
    }

    /// <summary>
    /// The object parameter lets this serve as a GameMessageBox button callback, as NormalityUIComp
    /// uses it. The menu message box layout is set before loading starts and the scene changes.
    /// </summary>
    public void OnBackToMenu(object userdata)
    {
        GameMessageBox.LayoutName = NameConvention.GetGameMessageBoxLayoutName(CustomSceneConfig.Menu);
        InstanceService<LoadingService>.Instance.Show(LoadingType.BackgroundAndCircle, 0f, false);
        InstanceService<LoadingService>.Instance.SetLoadingText(0, "0");
        InstanceService<SceneService>.Instance.ChangeScene(CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.Menu));
    }

    public void IsNeedCloseNormalityUI(bool isNeedClose)
    {
        if (isNeedClose)
        {
            // Plays directly on the BaseUI, outside the ChangeInfo queue.
            mUI.PlayEffectAnimation(GuiState.ShowNormalityState);
        }
        else
        {
            mUI.PlayEffectAnimation(GuiState.HideNormalityState);
        }
    }

    public void ShowActiveAdsUIorHiddenStoreMsg()
    {
        // With a non-empty limited store list, the store info replaces the ads only on the place
        // select or world map page; otherwise the first-login ads are shown.
        if (!InstanceService<TransactionService>.IsNull() && InstanceService<TransactionService>.Instance.OpenLimitStoreList != null && InstanceService<TransactionService>.Instance.OpenLimitStoreList.Count > 0)
        {
            if (CurrentPage == MenuMainUIComp.PageType.PlaceSelectUIVisible || CurrentPage == MenuMainUIComp.PageType.WorldMapUIVisible)
            {
                InstanceService<TransactionService>.Instance.ShowLimitStoreInfo(null);
                return;
            }
        }
        InstanceService<ActiveAdService>.Instance.ShowActiveAdsTodayFirstTimeLogin();
    }
}
