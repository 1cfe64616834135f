/*
 * Keeps the arena header up to date: the time left until the arena closes, the ticket count
 * against its time-recovery cap, and a ticket recovery countdown. OnInit caches the two format
 * strings, draws both texts once and subscribes SetTicketText to the player data service's ticket
 * update event, which OnCompDestroy removes again. OnUpdate redraws the end time only when the UTC
 * minute changes, while the recovery countdown is rewritten every frame as long as its panel is
 * visible, a visibility that SetTicketText decides. The buy button hands off to the VIP service's
 * ticket purchase confirmation.
 */
using  Cyterix;

/// <summary>
/// ArenaUIHeadComp
/// </summary>
internal class ArenaUIHeadComp : AdvanceComponent
{
    #region Member Variables

    /// <summary>
    /// Seconds per day, hour and minute, used to split the remaining arena time in
    /// SetArenaEndTimeText.
    /// </summary>
    private const int ONE_DAY_FOR_SEC = 86400;
    private const int ONE_HOUR_FOR_SEC = 3600;
    private const int ONE_MINUTE_FOR_SEC = 60;

    /// <summary>
    /// arena end time ui
    /// </summary>
    private EditText mArenaEndTimeText;

    /// <summary>
    /// arena ticket time ui 
    /// </summary>
    private BaseUI mTicketTimeUi;

    /// <summary>
    /// arena ticket text ui
    /// </summary>
    private EditText mTicketText;

    /// <summary>
    /// arena ticket time text ui
    /// </summary>
    private EditText mTicketTimeText;

    /// <summary>
    /// day format text
    /// </summary>
    private string mDayFormat;

    /// <summary>
    /// time format text
    /// </summary>
    private string mTimeFormat;

    /// <summary>
    /// minute data for update
    /// </summary>
    private int mMinute;

    #endregion
    #region Inherit Member Method

    /// <summary>
    /// OnConstructor
    /// </summary>
    protected override void OnConstructor()
    {
        BaseUI ui = GetComponent<BaseUI>();
        mArenaEndTimeText = ui.GetChild("ArenaEndTime_Text") as EditText;
        mTicketTimeUi = ui.GetChild("ArenaTimeBg_Image");
        mTicketText = ui.GetChild("Ticket_Text") as EditText;
        mTicketTimeText = mTicketTimeUi.GetChild("TicketTime_Text") as EditText;

        Button button = ui.GetChild("Icon_Image/BuyAT_Button") as Button;
        button.OnMouseRelease = OnBuyArenaTicketRelease;
    }

    /// <summary>
    /// OnInit
    /// </summary>
    protected override void OnInit()
    {
        mDayFormat = TextService.Instance.GetText(TextForMatType.TextForMat_552);
        mTimeFormat = TextService.Instance.GetText(TextForMatType.TextForMat_553);
        // The starting minute is stored so OnUpdate can detect the next minute boundary and redraw
        // the end time at most once per minute.
        mMinute = CyterixUtils.GetUtcNow().Minute;
        // Current UTC time divided by 1000 and truncated to whole seconds, the unit that is
        // subtracted from ArenaEndTime.
        var now = (int)(CyterixUtils.GetUtcNowTime() / 1000);
        SetArenaEndTimeText(now);

        SetTicketText();
        // Subscribed after the first draw; OnCompDestroy removes this same handler, so the two
        // must be kept in step.
        InstanceService<PlayerDataService>.Instance.OnUpdateArenaTicket += SetTicketText;
    }

    /// <summary>
    /// OnCompDestroy
    /// </summary>
    protected override void OnCompDestroy()
    {
        // The IsNull guard keeps teardown from touching the player data service once it no longer
        // exists.
        if (!InstanceService<PlayerDataService>.IsNull())
        {
            InstanceService<PlayerDataService>.Instance.OnUpdateArenaTicket -= SetTicketText;
        }
    }

    /// <summary>
    /// OnUpdate
    /// </summary>
    protected override void OnUpdate(float dt)
    {
        var minute = CyterixUtils.GetUtcNow().Minute;
        var now = (int)(CyterixUtils.GetUtcNowTime() / 1000);
        if (mMinute != minute)
        {
            mMinute = minute;
            SetArenaEndTimeText(now);
        }

        // The countdown string comes straight from the arena data service and is only polled while
        // SetTicketText has left the panel visible.
        if (mTicketTimeUi.IsVisible)
        {
            mTicketTimeText.Text = InstanceService<ArenaDataService>.Instance.GetArenaTicketRemainTime();
        }
    }

    #endregion

    #region Member Method

    /// <summary>
    /// set arena end time text
    /// </summary>
    private void SetArenaEndTimeText(int now)
    {
        if (InstanceService<ArenaService>.Instance.IsInArenaTime())
        {
            // Remaining seconds; e.g. 5400 left is under a day, giving hour 1 and minute 30, shown
            // as "01" and "30" in the time format.
            int second = InstanceService<ArenaService>.Instance.ArenaEndTime - now;
            if (second < ONE_DAY_FOR_SEC)
            {
                int hour = second / ONE_HOUR_FOR_SEC;
                int min = (second % ONE_HOUR_FOR_SEC) / ONE_MINUTE_FOR_SEC;
                mArenaEndTimeText.Text = CyterixConvert.StringFormat(mTimeFormat, hour.ToString("00"), min.ToString("00"));
            }
            else
            {
                // A day or more shows only whole days: 90061 seconds gives day 1, and the leftover
                // hours are dropped.
                int day = second / ONE_DAY_FOR_SEC;
                mArenaEndTimeText.Text = CyterixConvert.StringFormat(mDayFormat, day);
            }
        }
        else
        {
            mArenaEndTimeText.Text = "----";
        }
    }

    /// <summary>
    /// set arena ticket text
    /// </summary>
    private void SetTicketText()
    {
        mTicketText.Text =
            InstanceService<ArenaDataService>.Instance.ArenaTicket +
            "/" +
            InstanceService<PlayerDataService>.Instance.ArenaTicketRecoverByTimeMaxValue;

        // Below the cap (e.g. 3 of 5) the countdown panel is shown with effect Event_12; at or
        // above it the panel is hidden, its text cleared so no stale countdown remains, and
        // Event_13 plays.
        if (InstanceService<ArenaDataService>.Instance.ArenaTicket <
            InstanceService<PlayerDataService>.Instance.ArenaTicketRecoverByTimeMaxValue)
        {
            mTicketTimeUi.IsVisible = true;

            mTicketText.PlayEffectAnimation(GuiState.Event_12);
        }
        else
        {
            mTicketTimeUi.IsVisible = false;
            mTicketTimeText.Text = string.Empty;

            mTicketText.PlayEffectAnimation(GuiState.Event_13);
        }
    }

    /// <summary>
    /// on buy arena ticket release
    /// </summary>
    private void OnBuyArenaTicketRelease(Button button)
    {
        InstanceService<VipService>.Instance.BuyArenaTicketConfirm();
    }

    #endregion
}
