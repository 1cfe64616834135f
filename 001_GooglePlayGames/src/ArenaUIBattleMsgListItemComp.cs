/*
 * One row of the arena battle history list. The constructor finds the row's children and registers
 * OnRefreshData with the ListItem. The list passes a history row as user data, and the refresh
 * looks up the opponent's name, level and leader pet in the cached BattleMessage and sets the
 * result from is_win. The detail button opens that player's details using the row stored by the
 * last refresh.
 */
using Cyterix;

// 戰持訊-好友明細
internal class ArenaUIBattleMsgListItemComp : CyterixComponent
{
    private EditText mPlayerNameText;
    private Image mResultImage;    //戰鬥結果
    private EditText mArenaPointText;
    private EditText mLevelText;
    private PetIconComp mPetIconComp;

    private player_battle_history.row mHistoryRow;
    private ArenaService.BattleMsgPlayer mPlayer;

    protected override void OnConstructor()
    {
        BaseUI ui = GetComponent<BaseUI>();
        mPlayerNameText = (EditText)ui.GetChild("PlayerName_Text");
        mResultImage = (Image)ui.GetChild("Result_Image");
        mArenaPointText = (EditText)ui.GetChild("ArenaPoint_Image/ArenaPoint_Text");
        mLevelText = (EditText)ui.GetChild("Level_Text");

        Button detailButton = (Button)ui.GetChild("Detail_Button");
        detailButton.OnMouseClick = OnDetailBtnClick;

        mPetIconComp = ui.GetChild("TeamLeader").GetComponent<PetIconComp>();

        ListItem listItem = ui.GetComponent<ListItem>();
        if (listItem != null)
        {
            listItem.OnRefreshData = OnRefreshData;
        }
    }


    private void OnRefreshData(object userData)
    {
        // A null item leaves the previous contents in place.
        if (userData == null)
        {
            return;
        }

        ArenaService.BattleMsgData battleMsgData = InstanceService<ArenaDataService>.Instance.BattleMessage;

        // The cast requires the user data to be a player_battle_history.row.
        mHistoryRow = (player_battle_history.row)userData;
        mPlayer = battleMsgData.GetBattleMsgPlayer(mHistoryRow.account_id);

        mPlayerNameText.Text = mPlayer.nickname;
        mLevelText.Text = mPlayer.level.ToString();
        mPetIconComp.SetPetInfo(InstanceService<PetService>.Instance.GetPetTableRow(mPlayer.leader_id), false);

        SetResultText(mHistoryRow.is_win);

    }

    private void SetResultText(int result)
    {
        // A negative is_win plays offset 1 and shows BattleMsgWinPoint; a positive one plays
        // offset 0 and shows BattleMsgLosePoint. Zero leaves the image and point text unchanged.
        if (result < 0)
        {
            mResultImage.PlayEffectAnimation(GuiState.AdvSceneGuiStateUpdate + 1);
            mArenaPointText.PlayEffectAnimation(GuiState.AdvSceneGuiStateUpdate + 1);
            SetPointText(InstanceService<ArenaDataService>.Instance.BattleMsgWinPoint);
        }
        else if (result > 0)
        {
            mResultImage.PlayEffectAnimation(GuiState.AdvSceneGuiStateUpdate + 0);
            mArenaPointText.PlayEffectAnimation(GuiState.AdvSceneGuiStateUpdate + 0);


            SetPointText(InstanceService<ArenaDataService>.Instance.BattleMsgLosePoint);
        }
    }

    private void SetPointText(int point)
    {
        // Positive values get a "+", e.g. 20 shows "+20"; zero or negative values print as they
        // are, e.g. -10 shows "-10".
        mArenaPointText.Text = point > 0 ? string.Format("+{0}", point) : point.ToString(string.Empty);
    }

    private void OnDetailBtnClick(Button button)
    {
        // Relies on the row and player stored by OnRefreshData, so the item must have been
        // refreshed before the button is clicked.
        InstanceService<PlayerFriendService>.Instance.GetPlayerDetailInfo(mHistoryRow.account_id, CommunityUIComp.CommunityPageType.search, mPlayer.nickname, mPlayer.level);
    }
}
