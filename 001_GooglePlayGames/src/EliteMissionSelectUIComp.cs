/*
 * Runs the elite mission selection screen: it lists the player's elite missions sorted by boss
 * level and hands the chosen one to the mission content page. OnConstructor stores this instance
 * in the static mInstance, wires the UI callbacks, subscribes to MenuMainUIComp's sub-page events
 * and fills the list once; OnCompDestroy clears mInstance and unsubscribes. Choosing an item sets
 * StageService.CurrentPlayerMission, remembers the id and records the MissionContent sub-page.
 * OnRecordSubPage then refreshes the content for that id, hides this screen and clears the id.
 * De-recording the elite selection sub-page shows this screen again.
 */
using System.Collections.Generic;
using UnityEngine;
using Cyterix;
/// <summary>
/// 精英關卡選擇介面
/// </summary>
class EliteMissionSelectUIComp : CyterixComponent
{
    /// <summary>
    /// 精英關卡任務比較器
    /// </summary>
    class EliteMissionComparer:System.Collections.IComparer
    {
        #region IComparer 成員

        /// <summary>
        /// Sorts by last boss level from highest to lowest, breaking ties by mission id from
        /// highest to lowest. Boss levels 30 and 20 put 30 first, and two level-30 missions with
        /// ids 5 and 8 put 8 first. Non-row values or rows without a MissionRow compare as equal.
        /// </summary>
        public int Compare(object x, object y)
        {
            var mission_a = x as player_mission.row;
            var mission_b = y as player_mission.row;

            if (mission_a == null || mission_b == null)
                return 0;
            var a = mission_a.MissionRow;
            var b = mission_b.MissionRow;
            if (a == null || b == null)
                return 0;
            MissionEnemyData.EnemyInfo boss_info1 = a.GetEnemyData().LastBoss;
            MissionEnemyData.EnemyInfo boss_info2 = b.GetEnemyData().LastBoss;
            if (boss_info1.level == boss_info2.level)
                return -a.id.CompareTo(b.id);
            return -boss_info1.level.CompareTo(boss_info2.level);
        }

        #endregion
    }

    /// <summary>
    /// 精英關卡選擇介面
    /// </summary>
    static EliteMissionSelectUIComp mInstance;
    /// <summary>
    /// UI物件
    /// </summary>
    BaseUI mUi;
    /// <summary>
    /// 任務列表
    /// </summary>
    ListBox mListBox;
    /// <summary>
    /// 紀錄目前選擇的是哪一個任務Id
    /// </summary>
    int mRecordMissionConcentId;

    /// <summary>
    /// 精英關卡選擇介面
    /// </summary>
    /// <returns></returns>
    public static EliteMissionSelectUIComp GetInstance() { return mInstance; }

    /// <summary>
    /// 隱藏與顯示
    /// </summary>
    public bool IsVisible
    {
        get
        {
            return mUi.IsVisible;
        }
        set
        {
            mUi.IsVisible = value;
        }
    }

    protected override void OnConstructor()
    {
        // A later construction overwrites this static reference, and OnCompDestroy sets it back to
        // null.
        mInstance = this;
        mUi = GetComponent<BaseUI>();
        mUi.OnVisibleChange = OnVisibleChange;
        mUi.OnPlayAnimationFinish = OnPlayAnimationFinish;
        var sub_panel = mUi.GetChild("EliteMissions_Panel");
        mListBox = (ListBox)sub_panel.GetChild("EliteMission_Listbox");
        mListBox.SortComparer = new EliteMissionComparer();
        mListBox.OnItemExecute = OnItemExecute;
        // These subscriptions are undone in OnCompDestroy. Removing a new delegate with the same
        // target and method detaches the one added here.
        MenuMainUIComp.Instance.OnDeRecordSubPage += new MenuMainUIComp.OnDeRecordSubPageFptr(OnDeRecordSubPage);
        MenuMainUIComp.Instance.OnRecordSubPage += new MenuMainUIComp.OnRecordSubPageFptr(OnRecordSubPage);
        // The list is built only at construction, so later changes to the mission data are not
        // reflected here.
        UpdateEliteMission();
    }

    protected override void OnCompDestroy()
    {
        mInstance = null;
        // Unity's bool conversion is false for a null or destroyed menu, so unsubscribing is
        // skipped when the menu has already gone during teardown.
        if (MenuMainUIComp.Instance)
        {
            MenuMainUIComp.Instance.OnDeRecordSubPage -= new MenuMainUIComp.OnDeRecordSubPageFptr(OnDeRecordSubPage);
            MenuMainUIComp.Instance.OnRecordSubPage -= new MenuMainUIComp.OnRecordSubPageFptr(OnRecordSubPage);
        }
    }

    void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        if (isVisible)
        {
            // The adventure title is set every time the screen becomes visible, because other
            // pages change it.
            AdventureUIComp.Instance.SetTitleText(Singleton<TextService>.Instance.GetText(TextConfig.EliteArea));
        }
    }

    void OnPlayAnimationFinish(GuiState state)
    {
        switch (state)
        {
            case GuiState.Hide:
                // Once the hide animation finishes, the waiting message box is closed.
                InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
                break;
        }
    }
    #region 任務清單
    /// <summary>
    /// 更新精英任務列表
    /// </summary>
    void UpdateEliteMission()
    {
        mListBox.CleanItem();
        // Without an elite area entry, the list stays empty after CleanItem.
        if (!InstanceService<StageService>.Instance.MissionDictionary.ContainsKey(StageService.EliteMissionAreaAndPlaceId))
            return;

        var mission_dictionay = InstanceService<StageService>.Instance.MissionDictionary[StageService.EliteMissionAreaAndPlaceId];
        // Items are added in dictionary order, and Sort then applies EliteMissionComparer.
        foreach (var id in mission_dictionay.Keys)
        {
            mListBox.AddItem(mission_dictionay[id]);
        }
        mListBox.Sort();
        mListBox.UpdateAllItem();
    }

    /// <summary>
    /// 選擇精英任務
    /// </summary>
    /// <param name="item"></param>
    /// <param name="userData"></param>
    void OnItemExecute(ListItem item, System.Object userData)
    {
        // userData is the mission id passed by EliteMissionListItemComp's ItemExecute.
        var player_mission = InstanceService<StageService>.Instance.GetMissionById((int)userData);
        InstanceService<StageService>.Instance.CurrentPlayerMission = player_mission;
        // The id is kept until OnRecordSubPage uses it to refresh the content page.
        mRecordMissionConcentId = (int)userData;
        //檢查選單
        MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.MissionContentUIVisible, true);
    }
    #endregion
    /// <summary>
    /// 關閉動畫
    /// </summary>
    public void Close()
    {
        // Clears whatever sub-page is current, then returns this panel to its normal state.
        MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.Instance.CurrentSubPage, false);
        mUi.PlayEffectAnimation(GuiState.NormalState);
    }
    /// <summary>
    /// 子面板回到精匹關卡選擇介面
    /// </summary>
    /// <param name="subPage"></param>
    void OnDeRecordSubPage(MenuMainUIComp.SubPageType subPage)
    {
        // Only the elite selection sub-page brings this screen back. Other sub-pages leave it as
        // it is.
        if (subPage.Equals(MenuMainUIComp.SubPageType.EliteMissionSelectUIVisible))
        {
            mUi.IsVisible = true;
        }
    }
    /// <summary>
    /// 記錄子面板
    /// </summary>
    /// <param name="subPage"></param>
    void OnRecordSubPage(MenuMainUIComp.SubPageType subPage)
    {
        //打開任務右側介面要同時更新關卡資訊
        if (mUi.IsVisible && subPage.Equals(MenuMainUIComp.SubPageType.MissionContentUIVisible) && mRecordMissionConcentId > 0)
        {
            InstanceService<StageService>.Instance.OnRefreshMissionContent.Invoke(mRecordMissionConcentId);
            mUi.IsVisible = false;
            // Clearing the id stops a later MissionContent record from reusing a stale selection.
            mRecordMissionConcentId = 0;
        }
    }
}
