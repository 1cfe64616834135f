/*
 * Runs the main-menu bar of function buttons: party, pet develop, summon, backpack, menu and
 * community. Each click first passes a TeachService gate when that service exists. It then asks
 * MenuMainUIComp to save and switch to the matching page, and for most buttons raises
 * GameUIEvent.OnMainFunctionClick with a FunctionButton value. Which buttons are enabled follows
 * PlayerDataService.CanOpenFunction and is recomputed at construction and on every player level
 * change. Service events keep two badges current, the free gashapon count on summon and the
 * inviter count on community, and OnCompDestroy removes every handler subscribed in OnConstructor
 * and OnInit.
 */
using Cyterix;
using UnityEngine;

public class MainFunctionUIComp : CyterixComponent
{
    /// <summary>
    /// Values handed to GameUIEvent.OnMainFunctionClick so listeners know which main function was
    /// clicked; this class sends main, party, develop, summon and backpack.
    /// </summary>
    public enum FunctionButton
    {
        main,
        adventure,
        party,
        develop,
        summon,
        backpack,
        arena,
    }

    private BaseUI mUI;
    private Button mSetParty_Button;
    private Button mPetDevelop_Button;
    private Button mSummon_Button;
    private Button mBackpack_Button;
    private Button mMenu_Button;
    private Button mCommunity_Button;
    private EditText mInviterCountText;
    private EditText mFreeGashaponCountText;
    /// <summary>
    /// Number of free gashapon types usable right now, rebuilt from zero on each update, so it
    /// ranges from 0 to 2.
    /// </summary>
    private int mFreeGashaponCount = 0;

    /// <summary>
    /// Finds the child widgets by name and binds the click handlers; the Count_Text badges are
    /// children of the community and summon buttons, so those buttons must be found first.
    /// </summary>
    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        mSetParty_Button = (Button)mUI.GetChild("SetParty_Button");
        mPetDevelop_Button = (Button)mUI.GetChild("PetDevelop_Button");
        mSummon_Button = (Button)mUI.GetChild("Summon_Button");
        mBackpack_Button = (Button)mUI.GetChild("Backpack_Button");
        mMenu_Button = (Button)mUI.GetChild("Menu_Button");
        mCommunity_Button = (Button)mUI.GetChild("Community_Button");
        mInviterCountText = (EditText)mCommunity_Button.GetChild("Count_Text");
        mFreeGashaponCountText = (EditText)mSummon_Button.GetChild("Count_Text");

        // Plain assignment replaces any handler already on OnMouseClick instead of adding to it.
        mSetParty_Button.OnMouseClick = OnSetPartyButtonClick;
        mPetDevelop_Button.OnMouseClick = OnPetDevelopButtonClick;
        mSummon_Button.OnMouseClick = OnSummonButtonClick;
        mBackpack_Button.OnMouseClick = OnBackpackButtonClick;
        mMenu_Button.OnMouseClick = OnMenuButtonClick;
        mCommunity_Button.OnMouseClick = OnCommunityButtonClick;

        // Reads PlayerDataService.Instance with no null check, so that service must exist when
        // this component is constructed.
        SetFunctionOpen();
        if (!InstanceService<PlayerDataService>.IsNull())
        {
            InstanceService<PlayerDataService>.Instance.SelfPlayerData.OnPlayerLevelChange += OnPlayerLevelChange;
        }

        if (!InstanceService<ActiveAdService>.IsNull())
        {
            InstanceService<ActiveAdService>.Instance.OnActiveAdsActionLink += OnActiveAdsActionLink;
        }
    }


    /// <summary>
    /// Unlike the constructor, these subscriptions assume the gashapon and friend services and
    /// MenuMainUIComp.Instance are present.
    /// </summary>
    protected override void OnInit()
    {
        InstanceService<PlayerGashaponService>.Instance.OnUpdateUIFreeRT += OnUpdateUIFreeRT;
        InstanceService<PlayerFriendService>.Instance.OnRefreshInviterCount += OnRefreshInviterCount;
        MenuMainUIComp.Instance.OnRecordSubPage += OnRecordSubPage;

        // Fills the summon badge once at start; the handler checks both free gashapon types
        // whatever type it is given.
        OnUpdateUIFreeRT(ResourceType.normal_free_gashapon);
   
    }

    /// <summary>
    /// Each unsubscribe is guarded because a service or MenuMainUIComp may already be gone when
    /// this component is destroyed.
    /// </summary>
    protected override void OnCompDestroy()
    {
        if (!InstanceService<PlayerGashaponService>.IsNull())
        {
            InstanceService<PlayerGashaponService>.Instance.OnUpdateUIFreeRT -= OnUpdateUIFreeRT;
        }

        if (!InstanceService<ActiveAdService>.IsNull())
        {
            InstanceService<ActiveAdService>.Instance.OnActiveAdsActionLink -= OnActiveAdsActionLink;
        }

        if (!InstanceService<PlayerFriendService>.IsNull())
        {
            InstanceService<PlayerFriendService>.Instance.OnRefreshInviterCount -= OnRefreshInviterCount;
        }

        if (MenuMainUIComp.Instance != null)
        {
            MenuMainUIComp.Instance.OnRecordSubPage -= OnRecordSubPage;
        }

        if (!InstanceService<PlayerDataService>.IsNull())
        {
            InstanceService<PlayerDataService>.Instance.SelfPlayerData.OnPlayerLevelChange -= OnPlayerLevelChange;
        }
    }

    private void OnSetPartyButtonClick(Button button)
    {
        // During a tutorial TeachService can block this button; with no TeachService the click
        // always goes through.
        if (!InstanceService<TeachService>.IsNull() && !InstanceService<TeachService>.Instance.AllowSetPartyFunctionBtn)
        {
            return;
        }
        // This page uses the fade-out state that also closes the normality UI, while the other
        // buttons close only the main function UI.
        MenuMainUIComp.Instance.SaveAndChangePage(MenuMainUIComp.PageType.TeamSelectorUIVisible,
               MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOutAndCloseNormalityUIAndMainFunctionUI, true, null,
               AudioCueID.CueID2, AudioCueID.AudioBankID1);
        MainFunctionClick(FunctionButton.party);
    }

    private void OnPetDevelopButtonClick(Button button)
    {
        if (!InstanceService<TeachService>.IsNull() && !InstanceService<TeachService>.Instance.AllowPetRaisingFunctionBtn)
        {
            return;
        }
        MenuMainUIComp.Instance.SelectedPlayerItemRow = null;
        // The page switch and click event wait for the train item list to arrive in this callback;
        // the list itself is not read here.
        InstanceService<PlayerItemService>.Instance.GetPlayerItem(ItemType.train,(list)=> 
        {
            MenuMainUIComp.Instance.SaveAndChangePage(MenuMainUIComp.PageType.MonsterTrainUIVisible,
            MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOutAndCloseMainFunctionUI, true, null,
            AudioCueID.CueID2, AudioCueID.AudioBankID1);
            MainFunctionClick(FunctionButton.develop);
        });
    }

    private void OnSummonButtonClick(Button button)
    {
        SummonAction();
    }

    /// <summary>
    /// Shared by the summon button and the ad link handler, so both paths apply the same tutorial
    /// and unlock checks.
    /// </summary>
    private void SummonAction()
    {
        if (!InstanceService<TeachService>.IsNull() && !InstanceService<TeachService>.Instance.AllowSummonFunctionBtn)
        {
            return;
        }

        // Checks the unlock again because OnActiveAdsActionLink can reach here even while the
        // summon button is disabled.
        if (!InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.gashapon))
        {
            return;
        }

        // Shows the active ads UI on the normality layer before switching to the gashapon page,
        // which plays from AudioBankID3 rather than AudioBankID1.
        InstanceService<GuiService>.Instance.TriggerGuiEvent("ActiveAdsUIVisible_Event", (int)GuiLayer.Normality, true);
        MenuMainUIComp.Instance.SaveAndChangePage(MenuMainUIComp.PageType.GashaponMainUIVisible,
       MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOutAndCloseMainFunctionUI, true, null,
       AudioCueID.CueID2, AudioCueID.AudioBankID3);
        MainFunctionClick(FunctionButton.summon);      
    }

    private void OnBackpackButtonClick(Button button)
    {
        if (!InstanceService<TeachService>.IsNull() && !InstanceService<TeachService>.Instance.AllowBackPackFunctionBtn)
        {
            return;
        }
        MenuMainUIComp.Instance.SaveAndChangePage(MenuMainUIComp.PageType.BackpackVisible,
               MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOutAndCloseMainFunctionUI, true, null,
               AudioCueID.CueID2, AudioCueID.AudioBankID1);
        MainFunctionClick(FunctionButton.backpack);
    }

    /// <summary>
    /// When a mission select or elite mission select subpage is recorded, the menu button is
    /// enabled regardless of its unlock state and plays its ON effect, so it then serves as the way
    /// out of that subpage.
    /// </summary>
    private void OnRecordSubPage(MenuMainUIComp.SubPageType subPageType)
    {
        switch (subPageType)
        {
            case MenuMainUIComp.SubPageType.MissionSelectUIVisible:
            case MenuMainUIComp.SubPageType.EliteMissionSelectUIVisible:
                mMenu_Button.IsEnable = true;
                mMenu_Button.PlayEffectAnimation(GuiState.ON);
                break;
            default:
                break;
        }
    }

    private void OnMenuButtonClick(Button button)
    {
        // During any tutorial the menu button does nothing, unlike the other buttons, which are
        // gated by per-button flags.
        if (!InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTeaching())
        {
            return;
        }

        // Inside a mission select subpage the click closes that page, restores the unlock-based
        // enabled state with the OFF effect and requests the mission list, raising no main
        // function event.
        if (MenuMainUIComp.Instance.CurrentSubPage == MenuMainUIComp.SubPageType.EliteMissionSelectUIVisible)
        {
            EliteMissionSelectUIComp.GetInstance().Close();
            mMenu_Button.IsEnable = InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.mainmenu);
            mMenu_Button.PlayEffectAnimation(GuiState.OFF);
            InstanceService<StageService>.Instance.SendGetPlayerMissionListRequest(-1);
        }
        else if (MenuMainUIComp.Instance.CurrentSubPage == MenuMainUIComp.SubPageType.MissionSelectUIVisible)
        {
            MissionSelectUIComp.GetInstance().Close();
            mMenu_Button.IsEnable = InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.mainmenu);
            mMenu_Button.PlayEffectAnimation(GuiState.OFF);
            InstanceService<StageService>.Instance.SendGetPlayerMissionListRequest(-1);
        }
        else
        {
            // Outside those subpages the click opens the in-game menu on the dynamic layer.
            InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_InGameMenuUI", (int)GuiLayer.Dynamic, true);
            MainFunctionClick(FunctionButton.main);
        }
    }

    /// <summary>
    /// The callers have already switched page, so when AllowMainFunctionBtn is false the page still
    /// changes but listeners get no event.
    /// </summary>
    private void MainFunctionClick(FunctionButton functionButton)
    {
        if (!InstanceService<TeachService>.IsNull() && !InstanceService<TeachService>.Instance.AllowMainFunctionBtn)
        {
            return;
        }
        if (GameUIEvent.OnMainFunctionClick != null)
        {
            GameUIEvent.OnMainFunctionClick(functionButton);
        }
    }

    private void OnCommunityButtonClick(Button button)
    {
        if (!InstanceService<TeachService>.IsNull() && !InstanceService<TeachService>.Instance.AllowSocialFunctionBtn)
        {
            return;
        }
        // The community button switches page but raises no main function event.
        MenuMainUIComp.Instance.SaveAndChangePage(MenuMainUIComp.PageType.CommunityUIVisible,
               MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOutAndCloseMainFunctionUI, true, null,
               AudioCueID.CueID2, AudioCueID.AudioBankID1);
    }

    private void OnRefreshInviterCount(int count)
    {
        // The badge hides for counts of zero or below, but its text is still updated so it is
        // current when shown again.
        mInviterCountText.IsVisible = count > 0;
        mInviterCountText.Text = count.ToString();
    }

    private void OnUpdateUIFreeRT(ResourceType resourceType)
    {   
        // Counts each usable free gashapon type: normal usable and advance not gives 1, so the
        // badge shows 1; with neither usable it hides.
        mFreeGashaponCount = 0;
        if (InstanceService<PlayerGashaponService>.Instance.CanDoFreeGashapon((int)ResourceType.normal_free_gashapon))
        {
            mFreeGashaponCount++;
        }

        if (InstanceService<PlayerGashaponService>.Instance.CanDoFreeGashapon((int)ResourceType.advance_free_gashapon))
        {
            mFreeGashaponCount++;
        }
        mFreeGashaponCountText.IsVisible = mFreeGashaponCount > 0;
        mFreeGashaponCountText.Text = mFreeGashaponCount.ToString();
    }

    private void OnPlayerLevelChange(int level)
    {
        SetFunctionOpen();
    }

    private void SetFunctionOpen()
    {
        // Runs at construction and on each level change; the menu button line here also resets the
        // enable that OnRecordSubPage forced on.
        mSummon_Button.IsEnable = InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.gashapon);
        mPetDevelop_Button.IsEnable = InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.train);
        mSetParty_Button.IsEnable = InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.team);
        mBackpack_Button.IsEnable = InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.backpack);
        mMenu_Button.IsEnable = InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.mainmenu);
        mCommunity_Button.IsEnable = InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.community);
    }

    private void OnActiveAdsActionLink(AdRegionalType type, string value)
    {
        // Only a gashapon ad link acts, taking the same path as a summon click; the value string
        // is not read.
        switch (type)
        {
            case AdRegionalType.gashapon:
                SummonAction();
                break;
            default:
                break;
        }
    }
}
