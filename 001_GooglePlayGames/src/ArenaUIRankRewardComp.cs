/*
 * Fills the rank reward screen: a list box of all rank rewards and a text block built from format
 * strings plus the arena start and end configuration. Each configuration is a comma-separated
 * triple of a flag, a day number and an hour:minute value; the flag adds the TextForMat_579 prefix
 * and the day number selects a day text counted from TextForMat_573. A configuration that does not
 * split into exactly three parts is left out of the text. Close re-enables the head and main UIs
 * and disables this panel.
 */
using  Cyterix;

/// <summary>
/// ArenaUIRankRewardComp
/// </summary>
internal class ArenaUIRankRewardComp : CyterixComponent
{
    #region Member Variables

    private EditText mContentText;

    #endregion
    #region Inherit Member Method

    /// <summary>
    /// OnConstructor
    /// </summary>
    protected override void OnConstructor()
    {
        BaseUI ui = GetComponent<BaseUI>();
        mContentText = ui.GetChild("Content") as EditText;
        Button button = ui.GetChild("Close_Button") as Button;
        if (button != null)
        {
            button.OnMouseClick = OnReturnBtnClick;
        }
    }

    /// <summary>
    /// OnInit
    /// </summary>
    protected override void OnInit()
    {
        ListBox box = GetComponent<BaseUI>().GetChild("ArenaReward_Listbox").GetComponent<ListBox>();
        // Rewards are added in OnInit, so each initialisation adds the full reward table to the
        // list box.
        box.AddItems(InstanceService<ArenaDataService>.Instance.GetRankRewards());

        string stContentText = TextService.Instance.GetText(TextForMatType.TextForMat_569) + "\n";

        string[] startConfigs =
            CyterixConvert.ToStringArray(
                MiscellaneousService.Instance.GetValue<string>(MiscellaneousConfig.Arena_Start_Time), ',');
        string[] endConfigs =
            CyterixConvert.ToStringArray(
                MiscellaneousService.Instance.GetValue<string>(MiscellaneousConfig.Arena_End_Time), ',');

        if (startConfigs.Length == 3)
        {
            bool isStrTodayOrTomorrow = CyterixConvert.ToBool(startConfigs[0]);
            int strDay = CyterixConvert.ToInt(startConfigs[1]);
            // Day 1 maps to TextForMat_573 and day 3 to TextForMat_575; the day number is not
            // range-checked here.
            int strDayTextEnum = TextForMatType.TextForMat_573 + strDay - 1;
            string strDayText = (isStrTodayOrTomorrow ? TextService.Instance.GetText(TextForMatType.TextForMat_579) + " " : string.Empty) +
                TextService.Instance.GetText(strDayTextEnum);

            // The third field must contain a colon, since hour and minute are read directly as
            // parts 0 and 1 and inserted as strings, e.g. "20:00" gives "20" and "00".
            string[] stHourAndMin = CyterixConvert.ToStringArray(startConfigs[2], ':');
            stContentText += string.Format(
                TextService.Instance.GetText(TextForMatType.TextForMat_570) + "\n",
                strDayText,
                stHourAndMin[0],
                stHourAndMin[1]);
        }

        if (endConfigs.Length == 3)
        {
            bool isEndTodayOrTomorrow = CyterixConvert.ToBool(endConfigs[0]);
            int endDay = CyterixConvert.ToInt(endConfigs[1]);
            int endDayTextEnum = TextForMatType.TextForMat_573 + endDay - 1;
            string endDayText = (isEndTodayOrTomorrow ? TextService.Instance.GetText(TextForMatType.TextForMat_579) + " " : string.Empty) +
                TextService.Instance.GetText(endDayTextEnum);

            string[] endHourAndMin = CyterixConvert.ToStringArray(endConfigs[2], ':');
            // The end line is followed by a blank line before the closing text.
            stContentText += string.Format(
                TextService.Instance.GetText(TextForMatType.TextForMat_571) + "\n\n",
                endDayText,
                endHourAndMin[0],
                endHourAndMin[1]);
        }

        // The closing text is appended whether or not either configuration produced a line.
        stContentText += TextService.Instance.GetText(TextForMatType.TextForMat_572);

        mContentText.Text = stContentText;
    }

    /// <summary>
    /// on return button release
    /// </summary>
    private void OnReturnBtnClick(Button btn)
    {
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_HeadUI", GuiState.Enable, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_MainUI", GuiState.Enable, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_RankRewardUI", GuiState.Disable, true);
    }

    #endregion
}
