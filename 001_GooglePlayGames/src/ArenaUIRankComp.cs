/*
 * Runs the arena ranking screen: the player's name, arena point and rank, plus a list box filled
 * with rank entries delivered by ArenaService events. OnConstructor subscribes four ArenaService
 * events and OnCompDestroy removes them; OnInit draws the player's fields and requests rank data,
 * which arrives later through OnGetRankData and is appended to the list. Dragging the list over
 * its item index range asks the service for further entries, and closing the screen re-enables the
 * head and main UIs.
 */
using  Cyterix;
using System.Collections;

/// <summary>
/// ArenaUIRankComp
/// </summary>
internal class ArenaUIRankComp : CyterixComponent
{
    #region Member Variables

    private BaseUI mUI;
    private ListBox mListBox;
    private EditText mArenaPointText;
    private EditText mRankText;
    private EditText mPlayerNameText;

    #endregion
    #region Inherit Member Method

    /// <summary>
    /// OnConstructor
    /// </summary>
    protected override void OnConstructor()
    {
        BaseUI ui = GetComponent<BaseUI>();
        Button button = ui.GetChild("Close_Button") as Button;
        if (button != null)
        {
            button.OnMouseClick = OnReturnBtnClick;
        }

        mArenaPointText = ui.GetChild("ArenaPoint_Text") as EditText;
        mRankText = ui.GetChild("Rank_Text") as EditText;
        mPlayerNameText = ui.GetChild("PlayerNameText") as EditText;
        mListBox = ui.GetChild("ArenaRank_Listbox").GetComponent<ListBox>();
        mListBox.OnDragOverItemIndexRange = OnDragOverItemIndexRange;
        mUI = ui;

        InstanceService<ArenaService>.Instance.OnGetRankData += OnGetRankData;
        InstanceService<ArenaService>.Instance.OnRankDataClear += OnRankDataClear;
        InstanceService<ArenaService>.Instance.OnSelfRankChange += OnSelfRankChange;
        InstanceService<ArenaService>.Instance.OnRankDataLevelChange += OnRankDataLevelChange;
    }

    /// <summary>
    /// OnInit
    /// </summary>
    protected override void OnInit()
    {
        OnSelfArenaPointChange();
        OnSelfRankChange();

        // The request is sent after the constructor's subscriptions exist, so its results can
        // reach OnGetRankData.
        InstanceService<ArenaService>.Instance.GetAllRankData();

        mPlayerNameText.Text = InstanceService<PlayerDataService>.Instance.SelfName;
    }

    /// <summary>
    /// OnCompDestroy
    /// </summary>
    protected override void OnCompDestroy()
    {
        if (!InstanceService<ArenaService>.IsNull())
        {
            InstanceService<ArenaService>.Instance.OnGetRankData -= OnGetRankData;
            InstanceService<ArenaService>.Instance.OnRankDataClear -= OnRankDataClear;
            InstanceService<ArenaService>.Instance.OnSelfRankChange -= OnSelfRankChange;
            InstanceService<ArenaService>.Instance.OnRankDataLevelChange -= OnRankDataLevelChange;
        }
    }

    #endregion

    #region Member Method

    private void OnGetRankData(ICollection userDataList)
    {
        // A null or empty batch adds nothing and plays Event_12; a non-empty batch plays Event_13
        // and is appended, not replacing earlier items.
        if (userDataList == null || userDataList.Count == 0)
        {
            mUI.PlayEffectAnimation(GuiState.Event_12);
        }
        else
        {
            mUI.PlayEffectAnimation(GuiState.Event_13);
            mListBox.AddItems(userDataList);
        }
    }

    private void OnRankDataClear()
    {
        // Empties the list box whenever the service signals that its rank data was cleared.
        mListBox.CleanItem();
    }

    private void OnReturnBtnClick(Button btn)
    {
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_RankUI", GuiState.Disable, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_HeadUI", GuiState.Enable, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_MainUI", GuiState.Enable, true);
    }

    private void OnSelfArenaPointChange()
    {
        mArenaPointText.Text = InstanceService<ArenaDataService>.Instance.SelfArenaPoint.ToString();
    }

    private void OnSelfRankChange()
    {
        int rank = InstanceService<ArenaService>.Instance.SelfRank;
        // Zero or negative counts as unranked and shows "--".
        mRankText.Text = rank > 0 ? rank.ToString() : "--";
    }

    private void OnRankDataLevelChange(ArenaService.OpponentData player)
    {
        // Only the matching entry is refreshed in place instead of reloading the list.
        mListBox.UpdateItem(player);
    }

    private void OnDragOverItemIndexRange()
    {
        // Further entries are loaded on demand and arrive through OnGetRankData like the first
        // batch.
        InstanceService<ArenaService>.Instance.GetOtherRankData();
    }

    #endregion
}
