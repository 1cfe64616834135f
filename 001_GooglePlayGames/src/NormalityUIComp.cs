/*
 * Shows the player's action points, gems and coins and opens the screens that buy them. Values are
 * read from PlayerDataService at init, then kept current by handlers this component installs on
 * PlayerDataService and the player-level event; OnCompDestroy removes them. While AP is below the
 * maximum, each frame redraws the AP count and the regeneration countdown. Buy buttons go through
 * MenuMainUIComp's sub-page stack when a menu instance exists and otherwise fire the GUI events
 * directly.
 */
using Cyterix;

public class NormalityUIComp : AdvanceComponent
{
    /// <summary>
    /// Cached PlayerMaxAP, refreshed only on OnInit and player level change.
    /// </summary>
    private int mMax_Ap;

    private float mTime_left;

    private float update_time;

    private PlayerData mPlayerData;

    private BaseUI mUI;

    private EditText mAPInfo_Text;

    private EditText mLeftTime_Text;

    private Button mBuyAP_Button;

    private EditText mGemCount_Text;

    private Button mBuyGem_Button;

    private EditText mCoinCount_Text;

    private Button mBuyCoin_Button;

    private Image mLeftTimeBg_Image;

    private CyterixSTL.Dictionary<int, vip.row> mApVipDictionary;

    /// <summary>
    /// Supplies RemainTime for the AP countdown.
    /// </summary>
    private PlayerResource mPlayerResource;

    protected override void OnConstructor()
    {
        this.mUI = this.GetComponent<Cyterix.BaseUI>();
        // Children are found by path; "as" gives null if the child is of another type.
        this.mAPInfo_Text = this.mUI.GetChild("APInfo_Image/APInfo_Text") as EditText;
        this.mLeftTimeBg_Image = this.mUI.GetChild("LeftTimeBg_Image") as Image;
        this.mLeftTime_Text = this.mUI.GetChild("LeftTimeBg_Image/LeftTime_Text") as EditText;
        this.mBuyAP_Button = this.mUI.GetChild("APInfo_Image/BuyAP_Button") as Button;
        this.mGemCount_Text = this.mUI.GetChild("Gem_Image/GemCount_Text") as EditText;
        this.mBuyGem_Button = this.mUI.GetChild("Gem_Image/BuyGem_Button") as Button;
        this.mCoinCount_Text = this.mUI.GetChild("Coin_Image/CoinCount_Text") as EditText;
        this.mBuyCoin_Button = this.mUI.GetChild("Coin_Image/BuyCoin_Button") as Button;
        // The coin button is enabled only once the buycoin function is unlocked;
        // OnPlayerLevelChange checks again.
        this.mBuyCoin_Button.IsEnable = InstanceService<PlayerDataService>.Instance.CanOpenFunction(global::ActiveFuctionType.buycoin);
        this.mBuyAP_Button.OnMouseClick = new Button.OnButtonEventFunPtr(this.OnBuyApButtonClick);
        this.mBuyGem_Button.OnMouseClick = new Button.OnButtonEventFunPtr(this.OnBuyGemButtonClick);
        this.mBuyCoin_Button.OnMouseClick = new Button.OnButtonEventFunPtr(this.OnBuyCoinButtonClick);
        InstanceService<PlayerDataService>.Instance.SelfPlayerData.OnPlayerLevelChange += new PlayerData.PlayerLevelChangeFunPtr(this.OnPlayerLevelChange);
        // These are plain assignments, so this component replaces any handler set before it, and
        // OnCompDestroy sets them to null.
        InstanceService<PlayerDataService>.Instance.OnRefreshNormalityInfoAP = new PlayerDataService.OnRefreshNormalityInfoAPFptr(this.OnRefreshNormalityInfoAP);
        InstanceService<PlayerDataService>.Instance.OnUpdateNormalityGem = new PlayerDataService.OnUpdateNormalityGemFptr(this.OnUpdateNormalityGem);
        InstanceService<PlayerDataService>.Instance.OnUpdateNormalityCoin = new PlayerDataService.OnUpdateNormalityCoinFptr(this.OnUpdateNormalityCoin);
        // Subscribed only when the ad service exists; the same check guards the unsubscribe.
        if (!InstanceService<ActiveAdService>.IsNull())
        {
            InstanceService<ActiveAdService>.Instance.OnActiveAdsActionLink += new ActiveAdService.OnActiveAdsActionLinkFptr(this.OnActiveAdsActionLink);
        }
    }

    protected override void OnInit()
    {
        // Player data and max AP must be set before the refresh calls below, which read them.
        this.mPlayerResource = InstanceService<PlayerDataService>.Instance.GetPlayerResource(ResourceType.action_point);
        this.mPlayerData = InstanceService<PlayerDataService>.Instance.SelfPlayerData;
        this.mMax_Ap = this.mPlayerData.PlayerMaxAP;
        this.OnRefreshNormalityInfoAP();
        this.OnUpdateNormalityGem();
        this.OnUpdateNormalityCoin();
    }

    protected override void OnCompDestroy()
    {
        // Guarded so teardown works when the service no longer exists.
        if (!InstanceService<PlayerDataService>.IsNull())
        {
            // A new delegate for the same method and target compares equal, so -= removes the
            // earlier subscription.
            InstanceService<PlayerDataService>.Instance.SelfPlayerData.OnPlayerLevelChange -= new PlayerData.PlayerLevelChangeFunPtr(this.OnPlayerLevelChange);
            InstanceService<PlayerDataService>.Instance.OnRefreshNormalityInfoAP = null;
            InstanceService<PlayerDataService>.Instance.OnUpdateNormalityGem = null;
            InstanceService<PlayerDataService>.Instance.OnUpdateNormalityCoin = null;
        }
        if (!InstanceService<ActiveAdService>.IsNull())
        {
            InstanceService<ActiveAdService>.Instance.OnActiveAdsActionLink -= new ActiveAdService.OnActiveAdsActionLinkFptr(this.OnActiveAdsActionLink);
        }
    }

    protected override void OnUpdate(float dt)
    {
        // Example: AP 37 of 50 shows "37 / 50" and the countdown; at 50 the countdown background
        // is hidden and the text is left as OnRefreshNormalityInfoAP set it.
        if (this.mPlayerData.PlayerAp < this.mMax_Ap)
        {
            this.mLeftTimeBg_Image.IsVisible = true;
            this.mAPInfo_Text.Text = string.Format("{0} / {1}", this.mPlayerData.PlayerAp, this.mMax_Ap);
            this.mLeftTime_Text.Text = NameConvention.GetCountdownTimerString(this.mPlayerResource.RemainTime);
            // While the continuity raids sub-page is current, its AP display is refreshed every
            // frame as well.
            if (MenuMainUIComp.Instance != null && MenuMainUIComp.Instance.CurrentSubPage == MenuMainUIComp.SubPageType.ContinuityRaidsUI)
            {
                InstanceService<StageService>.Instance.OnRefreshContinuityRaidsAp();
            }
        }
        else
        {
            this.mLeftTimeBg_Image.IsVisible = false;
        }
    }

    private void OnBuyApButtonClick(Button button)
    {
        // Purchases are blocked while teaching runs.
        if (!InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTeaching())
        {
            return;
        }
        InstanceService<VipService>.Instance.BuyAPConfirm(null);
    }

    private void OnPlayerLevelChange(int level)
    {
        // A new level can raise max AP and unlock coin buying, so both are recomputed.
        this.mMax_Ap = this.mPlayerData.PlayerMaxAP;
        this.OnRefreshNormalityInfoAP();
        this.mBuyCoin_Button.IsEnable = InstanceService<PlayerDataService>.Instance.CanOpenFunction(global::ActiveFuctionType.buycoin);
    }

    private void OnUpdateNormalityGem()
    {
        InstanceService<ResourceService>.Instance.SetResourceCount(this.mGemCount_Text, global::ResourceType.gem);
    }

    private void OnUpdateNormalityCoin()
    {
        InstanceService<ResourceService>.Instance.SetResourceCount(this.mCoinCount_Text, global::ResourceType.coin);
    }

    private void OnRefreshNormalityInfoAP()
    {
        this.mAPInfo_Text.Text = this.mPlayerData.PlayerAp + "/" + this.mMax_Ap;
        // Full AP plays ShowState on the AP text; below full it plays HideState.
        if (this.mPlayerData.PlayerAp >= this.mMax_Ap)
        {
            this.mAPInfo_Text.PlayEffectAnimation(GuiState.ShowState);
        }
        else
        {
            this.mAPInfo_Text.PlayEffectAnimation(GuiState.HideState);
        }
    }

    private void OnBuyGemButtonClick(Button button)
    {
        if (!InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTeaching())
        {
            return;
        }
        if (MenuMainUIComp.Instance != null)
        {
            // DepositUIVisible is one of the sub-pages that skips the waiting box, so it opens
            // without waiting a frame.
            MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.DepositUIVisible, true, false);
            return;
        }
        // Without a menu instance, the deposit screen is shown and the coin screen hidden
        // directly.
        InstanceService<GuiService>.Instance.TriggerGuiEvent(MenuMainUIComp.SubPageType.DepositUIVisible.ToString() + "_Event", 1, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent(MenuMainUIComp.SubPageType.BuyCoinVisible.ToString() + "_Event", 2, true);
    }

    private void OnBuyCoinButtonClick(Button button)
    {
        if (!InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTeaching())
        {
            return;
        }
        // The function checked here comes from the button's CustomValue.
        if (InstanceService<PlayerDataService>.Instance.CanOpenFunction((ActiveFuctionType)button.CustomValue))
        {
            if (MenuMainUIComp.Instance != null)
            {
                MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.BuyCoinVisible, true, false);
                return;
            }
            InstanceService<GuiService>.Instance.TriggerGuiEvent(MenuMainUIComp.SubPageType.BuyCoinVisible.ToString() + "_Event", 1, true);
            InstanceService<GuiService>.Instance.TriggerGuiEvent(MenuMainUIComp.SubPageType.DepositUIVisible.ToString() + "_Event", 2, true);
            return;
        }
        else
        {
            // The warning includes the level that unlocks the function; its OK button returns to
            // the menu scene when a menu instance exists.
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.FunctionIsNotOpen, false, new object[]
            {
                InstanceService<PlayerDataService>.Instance.GetOpenFunctionLevel((ActiveFuctionType)button.CustomValue)
            }), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, (MenuMainUIComp.Instance != null) ? new GameMessageBox.OnGameMessageBoxButtonClickFunPtr(MenuMainUIComp.Instance.OnBackToMenu) : null, null);
            return;
        }
    }

    private void OnActiveAdsActionLink(AdRegionalType type, string value)
    {
        AdRegionalType adType = type;
        // Only deposit links are handled: the ads UI is hidden, then the deposit screen opens as
        // from the gem button.
        if (adType != AdRegionalType.deposit)
        {
            return;
        }
        InstanceService<GuiService>.Instance.TriggerGuiEvent("ActiveAdsUIVisible_Event", 2, true);
        if (MenuMainUIComp.Instance != null)
        {
            MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.DepositUIVisible, true, false);
            return;
        }
        InstanceService<GuiService>.Instance.TriggerGuiEvent(MenuMainUIComp.SubPageType.DepositUIVisible.ToString() + "_Event", 1, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent(MenuMainUIComp.SubPageType.BuyCoinVisible.ToString() + "_Event", 2, true);
        return;
    }
}
