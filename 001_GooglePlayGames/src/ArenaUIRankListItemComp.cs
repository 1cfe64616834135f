/*
 * Fills one row of the ranking list from an ArenaService.OpponentData handed in as list item data:
 * name, level, arena point, rank badge and leader pet icon. The Detail button asks the friend
 * service for that player's detail info using the data from the last refresh.
 */
using  Cyterix;

/// <summary>
/// ArenaUIRankListItemComp
/// </summary>
internal class ArenaUIRankListItemComp : CyterixComponent
{
    #region Member Variables

    private ArenaService.OpponentData mData;
    private EditText mRankText;
    private EditText mLevelText;
    private EditText mPlayerNameText;
    private EditText mArenaPointText;
    private PetIconComp mPetIconComp;
    private BaseUI mRankUI;

    #endregion
    #region Inherit Member Method

    /// <summary>
    /// OnConstructor
    /// </summary>
    protected override void OnConstructor()
    {
        BaseUI ui = GetComponent<BaseUI>();
        mRankUI = ui.GetChild("Rank_Image");
        mRankText = ui.GetChild("Rank_Text") as EditText;
        mLevelText = ui.GetChild("Level_Text") as EditText;
        mPlayerNameText = ui.GetChild("PlayerName_Text") as EditText;
        mArenaPointText = ui.GetChild("ArenaPoint_Text") as EditText;
        mPetIconComp = ui.GetChild("PetIcon").GetComponent<PetIconComp>();
        Button button = ui.GetChild("Detail_Button") as Button;
        if (button != null)
        {
            button.OnMouseClick = OnDetailClick;
        }
        // OnRefreshData is bound only when a ListItem component exists; without it the row is
        // never filled.
        ListItem item = GetComponent<ListItem>();
        if (item != null)
        {
            item.OnRefreshData = OnRefreshData;
        }
    }
    #endregion

    #region Member Method

    /// <summary>
    /// OnRefreshData
    /// </summary>
    private void OnRefreshData(object userData)
    {
        // Null data returns early, so the row keeps its previous content and mData.
        if (userData == null)
        {
            return;
        }
        mData = (ArenaService.OpponentData)userData;
        mPlayerNameText.Text = mData.Nickname;
        mLevelText.Text = mData.Level.ToString(string.Empty);
        mArenaPointText.Text = mData.ArenaPoint.ToString(string.Empty);

        // Ranks 1 to 3 hide the number and play badge Event_11 + rank, e.g. rank 2 plays Event_13;
        // rank 0 or below hides the number and plays nothing; rank 4 and up shows the number with
        // Event_15.
        if (mData.Rank <= 3)
        {
            mRankText.IsVisible = false;
            if (mData.Rank > 0)
            {
                mRankUI.PlayEffectAnimation(GuiState.Event_11 + mData.Rank);
            }
        }
        else
        {
            mRankText.Text = mData.Rank.ToString();
            mRankText.IsVisible = true;
            mRankUI.PlayEffectAnimation(GuiState.Event_15);
        }

        mPetIconComp.SetPetInfo(mData.Leader, false);
    }

    /// <summary>
    /// OnDetailClick
    /// </summary>
    private void OnDetailClick(Button button)
    {
        // Uses mData from the last refresh, so the row must have been refreshed before the button
        // is pressed.
        InstanceService<PlayerFriendService>.Instance.GetPlayerDetailInfo(
            mData.AccountId,
            CommunityUIComp.CommunityPageType.search,
            mData.Nickname,
            mData.Level);
    }
    #endregion
}
