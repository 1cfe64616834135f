/*
 * Builds the arena main screen: the player's own stats, rank and percentile, a team panel and
 * force value both requested with the argument 7, up to three rank reward icons, and either three
 * opponent slots or an end-of-combat panel depending on whether the arena is open. OnConstructor
 * caches child widgets, wires the four bottom buttons and subscribes SetRankText to
 * ArenaService.OnSelfRankChange, which OnCompDestroy unsubscribes. OnInit fills everything once;
 * afterwards only the rank texts are refreshed, through that event. The rank, reward and store
 * buttons switch screens by disabling the main and head UI events and enabling another one.
 */
using Cyterix;
using UnityEngine;

/// <summary>
/// ArenaUIMainComp
/// </summary>
internal class ArenaUIMainComp : CyterixComponent
{
    #region Member Variables

    /// <summary>
    /// ui
    /// </summary>
    private BaseUI mUi;

    private EditText mPlayerNameText;
    private EditText mArenaPointText;
    private EditText mArenaRankText;
    private EditText mArenaRankPercentText;
    private EditText mWinText;
    private EditText mFailText;
    private EditText mForceText;
    private TeamMemberComp mTeamMemberComp;
    /// <summary>
    /// Always three entries, taken from children RankReward_0 to RankReward_2 and matched
    /// one-to-one with a reward row's three type, id and value columns.
    /// </summary>
    private ArenaUIRewardIconComp[] mRewardIconComps;

    #endregion
    #region Inherit Member Method

    /// <summary>
    /// OnConstructor
    /// </summary>
    protected override void OnConstructor()
    {
        mUi = GetComponent<BaseUI>();

        BaseUI selfInfo = mUi.GetChild("ArenaPlayerInfo_Panel");
        mPlayerNameText = selfInfo.GetChild("PlayerName_Text") as EditText;
        mArenaPointText = selfInfo.GetChild("ArenaPoint_Text") as EditText;
        mArenaRankText = selfInfo.GetChild("ArenaRank_Text") as EditText;
        mArenaRankPercentText = selfInfo.GetChild("ArenaRankPercent_Text") as EditText;
        mWinText = selfInfo.GetChild("Win_Text") as EditText;
        mFailText = selfInfo.GetChild("Fail_Text") as EditText;
        mForceText = selfInfo.GetChild("Force_Text") as EditText;
        mTeamMemberComp = selfInfo.GetChild("TeamMember_Panel").GetComponent<TeamMemberComp>();

        mRewardIconComps = new ArenaUIRewardIconComp[3];
        for (int i = 0; i < 3; ++i)
        {
            mRewardIconComps[i] = selfInfo.GetChild("RankReward_" + i).GetComponent<ArenaUIRewardIconComp>();
        }

        InitButton("ArenaDownBg_Image/Return_Button", OnReturnBtnClick);
        InitButton("ArenaDownBg_Image/Rank_Button", OnRankBtnClick);
        InitButton("ArenaDownBg_Image/ArenaRule_Button", OnRankRewardClick);
        InitButton("ArenaDownBg_Image/ArenaShop_Button", OnStoreBtnClick);

        // Subscribed in the constructor rather than OnInit, so rank changes reach the text for the
        // component's whole life until OnCompDestroy.
        InstanceService<ArenaService>.Instance.OnSelfRankChange += SetRankText;
    }

    /// <summary>
    /// OnInit
    /// </summary>
    protected override void OnInit()
    {
        SetSelfText();
        SetRankText();

        SetRankReward();

        mTeamMemberComp.RefreshData(7);

        mForceText.Text = InstanceService<PlayerPetService>.Instance.GetForce(7).ToString();

        // Open arena shows the opponent slots; otherwise only the end-of-combat panel is enabled
        // and the slots are not filled.
        if (InstanceService<ArenaService>.Instance.IsInArenaTime())
        {
            //opponent ui
            InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_Opponent", GuiState.Enable, true);

            // When the array is null every slot receives null, and
            // ArenaUIOpponentComp.SetOpponentData hides slots that have a team leader icon; when
            // non-null, indices 0 to 2 are read directly, so it needs at least three entries.
            ArenaService.OpponentData[] data = InstanceService<ArenaService>.Instance.OpponentPlayers;

            BaseUI root = GetComponent<BaseUI>();
            BaseUI[] opponentUis = new BaseUI[3];
            for (int i = 0; i < 3; ++i)
            {
                opponentUis[i] = root.GetChild("Opponent_" + i);
                opponentUis[i].GetComponent<ArenaUIOpponentComp>().SetOpponentData(
                    data == null ?
                    null :
                    data[i]);
            }
        }
        else
        {
            //arena end fight ui
            InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_EndOfCombat", GuiState.Enable, true);
        }
    }

    /// <summary>
    /// OnCompDestroy
    /// </summary>
    protected override void OnCompDestroy()
    {
        // Guarded so destroying the screen after ArenaService has gone does not touch it.
        if (!InstanceService<ArenaService>.IsNull())
        {
            InstanceService<ArenaService>.Instance.OnSelfRankChange -= SetRankText;
        }
    }

    #endregion

    #region Member Method

    /// <summary>
    /// init button
    /// </summary>
    private void InitButton(string btnName, Button.OnButtonEventFunPtr call)
    {
        // Missing buttons are skipped silently, so a layout without one of the four paths still
        // builds.
        Button button = mUi.GetChild(btnName) as Button;
        if (button == null)
        {
            return;
        }

        button.OnMouseClick = call;
    }

    /// <summary>
    /// SetSelfText
    /// </summary>
    private void SetSelfText()
    {
        mPlayerNameText.Text = InstanceService<PlayerDataService>.Instance.SelfName;
        // The arena point is read from the current player record in PlayerDataService, while win
        // and loss counts come from ArenaDataService.
        mArenaPointText.Text = InstanceService<PlayerDataService>.Instance.SelfPlayerData.CurrentPlayerData.arena_point.ToString(string.Empty);
        mWinText.Text = InstanceService<ArenaDataService>.Instance.WinCount.ToString();
        mFailText.Text = InstanceService<ArenaDataService>.Instance.LoseCount.ToString();
    }

    /// <summary>
    /// SetRankText
    /// </summary>
    private void SetRankText()
    {
        int rank = InstanceService<ArenaService>.Instance.SelfRank;
        // A rank of zero or less counts as unranked and shows "--".
        mArenaRankText.Text = rank > 0 ? rank.ToString() : "--";

        float percent = InstanceService<ArenaDataService>.Instance.SelfRankPercent;
        // The percentile shows "--%" when it is NaN or the player is unranked; otherwise up to two
        // decimals are kept, e.g. 12.5 gives "12.5%" and 3 gives "3%".
        mArenaRankPercentText.Text = (float.IsNaN(percent) || rank <= 0) ? "--%" : (percent.ToString("0.##") + "%");
    }

    /// <summary>
    /// on return button release
    /// </summary>
    private void OnReturnBtnClick(Button btn)
    {
        // The message box layout is switched to the menu's before the loading animation starts and
        // the scene change is requested.
        GameMessageBox.LayoutName = NameConvention.GetGameMessageBoxLayoutName(CustomSceneConfig.Menu);
        InstanceService<LoadingService>.Instance.Show(LoadingType.InOrOutAnimation);
        InstanceService<SceneService>.Instance.ChangeScene(
            CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.Menu));
    }

    /// <summary>
    /// on rank button release
    /// </summary>
    private void OnRankBtnClick(Button btn)
    {
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_MainUI", GuiState.Disable, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_HeadUI", GuiState.Disable, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_RankUI", GuiState.Enable, true);
    }

    /// <summary>
    /// on reward button release
    /// </summary>
    private void OnRankRewardClick(Button btn)
    {
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_MainUI", GuiState.Disable, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_HeadUI", GuiState.Disable, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_RankRewardUI", GuiState.Enable, true);
    }

    /// <summary>
    /// on pvp store button release
    /// </summary>
    private void OnStoreBtnClick(Button btn)
    {
        // The store id is set before the store UI is enabled.
        InstanceService<TransactionService>.Instance.SelectedStoreId = 2;
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_MainUI", GuiState.Disable, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_HeadUI", GuiState.Disable, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_ArenaStoreUI", GuiState.Enable, true);
    }

    /// <summary>
    /// set rank reward
    /// </summary>
    private void SetRankReward()
    {
        rank_reward.row row = InstanceService<ArenaDataService>.Instance.GetRankReward();

        // num counts icons that actually show something; each SetRewardIcon call returns 0 or 1.
        int num = 0;

        // No reward row hides all three icons and leaves num at 0, so no layout animation plays.
        if (row == null)
        {
            mRewardIconComps[0].Hide();
            mRewardIconComps[1].Hide();
            mRewardIconComps[2].Hide();
        }
        else
        {
            num +=
                mRewardIconComps[0].SetRewardIcon(
                    row.type_0, row.ref_id_0, row.value_0);
            num +=
                mRewardIconComps[1].SetRewardIcon(
                    row.type_1, row.ref_id_1, row.value_1);
            num +=
                mRewardIconComps[2].SetRewardIcon(
                    row.type_2, row.ref_id_2, row.value_2);
        }
        
        if (num > 0)
        {
            // The effect is chosen by icon count: one icon plays Event_12, two play Event_13,
            // three play Event_14.
            mUi.PlayEffectAnimation(GuiState.Event_12 + num - 1);
        }
    }

    #endregion
}
