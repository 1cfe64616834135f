/*
 * Shows one arena opponent and its buttons, and works in two layouts told apart by which children
 * exist. With a TeamLeader child, SetOpponentData shows or hides the whole UI by whether data is
 * present, and Detail stores this opponent as ArenaDataService.SelectedOpponent before enabling
 * the detail event. With a TeamMember_Panel child it registers OnVisibleChange and reloads from
 * SelectedOpponent each time it becomes visible, filling the team panel; without TeamLeader the
 * leader is drawn into Leader_Image instead. Battle and Close both disable the detail event.
 */
using  Cyterix;
using UnityEngine;

/// <summary>
/// ArenaUIOpponentComp
/// </summary>
internal class ArenaUIOpponentComp : CyterixComponent
{
    #region Member Variables

    /// <summary>
    /// 当前对手数据
    /// </summary>
    private ArenaService.OpponentData mData;

    /// <summary>
    /// ui
    /// </summary>
    private BaseUI mUI;

    // 玩家名
    private EditText mPlayerName;
    // 竞技场得分
    private EditText mArenaPoint;
    // 战力
    private EditText mForce;
    // 对手队长
    private PetIconComp mTeamLeader;
    // 对手队伍
    private TeamMemberComp mTeamMember;

    /// <summary>
    /// Used only when no TeamLeader child exists; SetOpponentUI then draws the leader pet's model
    /// here.
    /// </summary>
    private Image mLeader;

    #endregion
    #region Inherit Member Method

    /// <summary>
    /// OnConstructor
    /// </summary>
    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        mPlayerName = mUI.GetChild("PlayerName_Text") as EditText;
        mArenaPoint = mUI.GetChild("ArenaPoint_Text") as EditText;
        mForce = mUI.GetChild("Force_Text") as EditText;

        InitButton("Detail_Button", OnDetailBtnClick);
        InitButton("Battle_Button", OnBattleBtnClick);
        InitButton("Close_Button", OnCloseBtnClick);

        BaseUI teamLeader = mUI.GetChild("TeamLeader");

        // Only one of mTeamLeader and mLeader is looked up; the other stays null, and mLeader is
        // also null if Leader_Image is missing.
        if (teamLeader != null)
        {
            mTeamLeader = teamLeader.GetComponent<PetIconComp>();
        }
        else
        {
            mLeader = mUI.GetChild("Leader_Image") as Image;
        }

        var team = mUI.GetChild("TeamMember_Panel");
        if (team != null)
        {
            mTeamMember = team.GetComponent<TeamMemberComp>();
            // Only layouts with a team panel react to visibility, so only they read the shared
            // SelectedOpponent.
            mUI.OnVisibleChange = OnVisibleChange;
        }
    }

    #endregion

    #region Member Method

    /// <summary>
    /// init button
    /// </summary>
    private void InitButton(string btnName, Button.OnButtonEventFunPtr call)
    {
        Button button = mUI.GetChild(btnName) as Button;
        if (button == null)
        {
            return;
        }

        button.OnMouseClick = call;
    }

    /// <summary>
    /// called when visible change
    /// </summary>
    private void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        if (isVisible && mTeamMember != null)
        {
            // Reads the value OnDetailBtnClick writes, so SelectedOpponent must be set before this
            // layout becomes visible.
            SetOpponentData(InstanceService<ArenaDataService>.Instance.SelectedOpponent);
        }
    }

    /// <summary>
    /// SetOpponentUI
    /// </summary>
    private void SetOpponentUI(ArenaService.OpponentData opponent)
    {
        // Null data leaves previously shown text and icons in place; only SetOpponentData's
        // visibility toggle reacts to it.
        if (opponent == null)
        {
            return;
        }
        mPlayerName.Text = opponent.Nickname;
        mArenaPoint.Text = opponent.ArenaPoint.ToString(string.Empty);
        mForce.Text = opponent.Force.ToString();

        if (mTeamLeader != null)
        {
            mTeamLeader.SetPetInfo(opponent.Leader, false);
        }

        if (mTeamMember != null)
        {
            mTeamMember.RefreshData(opponent.Pets);
        }

        // With a missing Leader row the image is not replaced and a warning naming the account id
        // is logged instead.
        if (mLeader != null)
        {
            if (opponent.Leader == null)
            {
                CyterixDebug.Log(
                    CyterixDebug.Type.CyterixComponent,
                    CyterixDebug.Level.Warn,
                    "ArenaUIOpponentComp SetOpponentUI Leader pet row == null, account id = "
                    + opponent.AccountId,
                    null,
                    true,
                    false);
            }
            else
            {
                InstanceService<PetService>.Instance.CreatePetImage(mLeader, opponent.Leader.model_id, true);
            }
        }
    }

    private void OnBattleBtnClick(Button btn)
    {
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_OpponentDetail", GuiState.Disable, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_ArenaBattleConfirm", GuiState.Enable, true);
    }

    private void OnDetailBtnClick(Button btn)
    {
        // Written before the enable so the team-panel layout's OnVisibleChange can read this
        // opponent when it appears.
        InstanceService<ArenaDataService>.Instance.SelectedOpponent = mData;
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_OpponentDetail", GuiState.Enable, true);
    }

    private void OnCloseBtnClick(Button btn)
    {
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_OpponentDetail", GuiState.Disable, true);
    }

    #endregion

    #region Interface Method

    /// <summary>
    /// SetOpponentData
    /// </summary>
    public void SetOpponentData(ArenaService.OpponentData data)
    {
        mData = data;

        if (mTeamLeader != null)
        {
            // Only layouts with a team leader icon hide themselves on null data.
            mUI.IsVisible = mData != null;
        }

        SetOpponentUI(mData);
    }

    #endregion
}
