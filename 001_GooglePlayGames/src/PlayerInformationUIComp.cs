/*
 * Drives the player profile panel: it finds its child widgets by path, wires three buttons and
 * fills in name, VIP level, invite code, level, experience bar and main pet. It also subscribes to
 * player and pet service events so that experience, level and main-pet changes refresh the panel
 * while it is open. A leader pet picked on the monster list and a successful rename are only held
 * locally, in mCurrentPetId and the name text. Both are sent together through
 * ChangePlayerInfoRequest when the close button is pressed. OnCompDestroy undoes the subscriptions
 * made in OnConstructor, guarding each service with IsNull.
 */
using System;
using UnityEngine;
using Cyterix;

public class PlayerInformationUIComp : CyterixComponent
{
    #region Variables

    BaseUI mBaseUI;

    EditText mPlayerName_Text;

    EditText mPetName_Text;

    EditText mVIPInfor_Text;

    EditText mIDInfor_Text;

    EditText mPlayerLevelIInfo_Text;

    EditText mIntervalMaxApInfor_Text;

    ProgressBar mExp_ProgressBar;

    PetIconComp mIconComp;

    SelectMonsterUIComp mSelectMonsterUIComp;

    ChangePlayerNameUIComp mChangePlayerNameUIComp;

    /// <summary>
    /// Pet id to send with ChangePlayerInfoRequest on close. It is taken from the current main pet
    /// at construction and replaced by OnSelectMainPet; it keeps the int default 0 if no main pet
    /// exists at construction.
    /// </summary>
    private int mCurrentPetId;

    #endregion

    #region Callback

    protected override void OnConstructor()
    {
        mBaseUI = GetComponent<BaseUI>();

        mPlayerName_Text = (EditText)mBaseUI.GetChild("Bg_Image/PlayerName_Text");

        mVIPInfor_Text = (EditText)mBaseUI.GetChild("Bg_Image/VIPTitle_Image/VIPInfor_Text");

        mIDInfor_Text = (EditText)mBaseUI.GetChild("Bg_Image/IDInfor_Text");

        mPlayerLevelIInfo_Text = (EditText)mBaseUI.GetChild("Bg_Image/LVTitle_Image/LVInfor_Text");

        mIntervalMaxApInfor_Text = (EditText)mBaseUI.GetChild("Bg_Image/ExpPercentage_ProgressBar/IntervalMaxApInfor_Text");

        mExp_ProgressBar = (ProgressBar)mBaseUI.GetChild("Bg_Image/ExpPercentage_ProgressBar");

        mPetName_Text = (EditText)mBaseUI.GetChild("Bg_Image/PlayeMainPetrName_Text");

        if(!InstanceService<GameSettingComp>.Instance._IsVIP)
        {
            mBaseUI.PlayEffectAnimation(GuiState.NoVIPVisible_Image);
        }

        mIconComp = mBaseUI.GetChild("Bg_Image/Grid_Image").GetComponent<PetIconComp>();
        
        Button tButton = (Button)mBaseUI.GetChild("Bg_Image/ChangePlayerName_Button");
        tButton.OnMouseClick = OnChangePlayerNameClick;

        tButton = (Button)mBaseUI.GetChild("Bg_Image/ChangeLeader_Button");
        tButton.OnMouseClick = OnChangePetHeaderClick;

        tButton = (Button)mBaseUI.GetChild("Bg_Image/Close_Button");
        tButton.OnMouseClick = OnCloseClick;

        // Fills every display field first. The next call then records the current main pet's id,
        // so closing without picking a new leader resends the same pet.
        UpdatePlayerInfo();

        SetCurrentPlayerNameAndPetHeader();

        if (InstanceService<GameSettingComp>.Instance._IsVIP)
        {
            mBaseUI.PlayEffectAnimation(GuiState.VIPVisible_Image);
        }
        else
        {
            mBaseUI.PlayEffectAnimation(GuiState.NoVIPVisible_Image);
        }

        InstanceService<PlayerDataService>.Instance.OnChangeMainPetNickName           += OnChangeMainPetNickName;
        InstanceService<PlayerDataService>.Instance.SelfPlayerData.OnPlayerExpChange  += OnPlayerExpChange;
        InstanceService<PlayerDataService>.Instance.SelfPlayerData.OnPlayerLevelChange += OnPlayerLevelChange;
        // The main pet can be null here, so the level-up subscription is skipped;
        // OnChangeMainPetNickName adds it later when a main pet exists.
        if (InstanceService<PlayerPetService>.Instance.SelfMainPet != null)
        {
            InstanceService<PlayerPetService>.Instance.SelfMainPet.OnLevelChange += OnPlayerPetLevelUp;
        }
    }
    
    protected override void OnInit()
    {
        // Reverses the vertical direction of the right-hand bar image inside the experience
        // progress bar.
        Image hig = (Image)mExp_ProgressBar.GetChild("RightExpBar_Image");
        hig.IsVerticalReverse = true;
    }

    protected override void OnCompDestroy()
    {
        // Services may already be gone when this component is destroyed, so each unsubscription is
        // guarded by IsNull.
        if (!InstanceService<PlayerDataService>.IsNull())
        {
            InstanceService<PlayerDataService>.Instance.OnChangeMainPetNickName   -= OnChangeMainPetNickName;
            InstanceService<PlayerDataService>.Instance.SelfPlayerData.OnPlayerExpChange -= OnPlayerExpChange;
            InstanceService<PlayerDataService>.Instance.SelfPlayerData.OnPlayerLevelChange -= OnPlayerLevelChange;
        }

        if (!InstanceService<PlayerPetService>.IsNull() && InstanceService<PlayerPetService>.Instance.SelfMainPet != null)
        {
            InstanceService<PlayerPetService>.Instance.SelfMainPet.OnLevelChange -= OnPlayerPetLevelUp;
        }
    }

    #endregion

    #region Feature

    /// <summary>
    /// Full refresh. UpdatePlayerExpInfo covers levels below the maximum and UpdatePlayerLeveInfo
    /// covers exactly the maximum, so together they set the bar in both cases.
    /// </summary>
    void UpdatePlayerInfo()
    {
        PlayerData tData = InstanceService<PlayerDataService>.Instance.SelfPlayerData;
        mPlayerName_Text.Text = InstanceService<PlayerDataService>.Instance.SelfName;

        mVIPInfor_Text.Text = tData.PlayerVipLevel.ToString();
        // The ID field shows the player's invite code, not a numeric id.
        mIDInfor_Text.Text = InstanceService<PlayerDataService>.Instance.SelfPlayerData.CurrentPlayerData.GetSelfInviteCode();
        mPlayerLevelIInfo_Text.Text = tData.PlayerLevel.ToString();
        UpdatePlayerExpInfo();

        UpdatePlayerLeveInfo();
        SetMainPetInfo(InstanceService<PlayerPetService>.Instance.SelfMainPet);

    }

    void SetCurrentPlayerNameAndPetHeader()
    {
        if (InstanceService<PlayerPetService>.Instance.SelfMainPet != null) {
            mCurrentPetId = InstanceService<PlayerPetService>.Instance.SelfMainPet.PlayerPetID;
        }
        mPlayerName_Text.Text = InstanceService<PlayerDataService>.Instance.SelfName;
    }

    /// <summary>
    /// A null pet leaves the previous name and icon untouched. The pet's display name comes from
    /// its PetRow cast to IItem.
    /// </summary>
    void SetMainPetInfo(PetData petData)
    {
        if(petData != null)
        {
            mPetName_Text.Text = ((IItem)petData.PetRow).Text;
            mIconComp.SetPetInfo(petData.PlayerPetRow, 0);
        }
        
    }

    /// <summary>
    /// Below max level the bar is exp divided by max exp and the label is the remaining exp; for
    /// example 30 of 120 gives 0.25 and "90". The float cast avoids integer division, which would
    /// give 0. At max level this method changes nothing.
    /// </summary>
    void UpdatePlayerExpInfo()
    {
        if(InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerLevel < Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Max_Level))
        {
            mExp_ProgressBar.Percent = InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerExp / (float)InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMaxExp;
            mIntervalMaxApInfor_Text.Text = (InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMaxExp - InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerExp).ToString();

        }
    }

    /// <summary>
    /// At exactly max level the bar is forced full and the remaining label reads "0". The level
    /// text is updated in every case.
    /// </summary>
    void UpdatePlayerLeveInfo()
    {
        if (InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerLevel == Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Max_Level))
        {
            mExp_ProgressBar.Percent = 1;
            mIntervalMaxApInfor_Text.Text = "0";
        }

        mPlayerLevelIInfo_Text.Text = InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerLevel.ToString();
    }

    #endregion

    #region Callback

    /// <summary>
    /// Marks the rename sub page visible in MenuMainUIComp. The rename component is looked up by
    /// widget name only once, and its success callback only changes the name text here; the name is
    /// submitted on close.
    /// </summary>
    void OnChangePlayerNameClick(Button button)
    {
        MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.ChangePlayerNameVisible, true);
        if (mChangePlayerNameUIComp == null)
        {
            Image tImage = (Image)InstanceService<GuiService>.Instance.GetWidget("ChangePlayerNameUI_BgPanel");
            mChangePlayerNameUIComp = tImage.GetComponent<ChangePlayerNameUIComp>();

            mChangePlayerNameUIComp.OnChangePlayerNameSuccess = OnChangePlayerNameSuccess;
        }
    }

    void OnChangePetHeaderClick(Button button)
    {
        // Switches to the monster list page and binds the list's main-pet callback on first use.
        // It then fires PlayerInformationVisible_Event with value 2, while OnSelectMainPet fires
        // the same event with value 1.
        MenuMainUIComp.Instance.ChangePage(MenuMainUIComp.PageType.MonsterListPanelUIVisible, false, 2, 1);
        if (mSelectMonsterUIComp == null)
        {
            BaseUI tImage = InstanceService<GuiService>.Instance.GetWidget("MonsterList_Panel");
            mSelectMonsterUIComp = tImage.GetComponent<SelectMonsterUIComp>();

            mSelectMonsterUIComp.OnSelectMainPet = OnSelectMainPet;
        }
        InstanceService<GuiService>.Instance.TriggerGuiEvent("PlayerInformationVisible_Event", 2, true);
    }

    void OnCheckVIPClick(Button button)
    {
        // Only writes a log entry.
        CyterixDebug.Log(CyterixDebug.Type.GameLogic, "PlayerInformationUIComp => OnCheckVIPClick");
    }

    void OnChangePlayerNameSuccess(string name)
    {
        mPlayerName_Text.Text = name;
    }

    void OnCloseClick(Button button)
    {
        // The displayed name and pending pet id are sent first. SelfMainPet is checked and its
        // level-up handler removed only if the request returns true. The panel hides whatever the
        // result.
        if (InstanceService<PlayerDataService>.Instance.ChangePlayerInfoRequest(mPlayerName_Text.Text, mCurrentPetId) && InstanceService<PlayerPetService>.Instance.SelfMainPet != null)
        {
            InstanceService<PlayerPetService>.Instance.SelfMainPet.OnLevelChange -= OnPlayerPetLevelUp;
        }

        mBaseUI.IsVisible = false;

        if (mSelectMonsterUIComp != null)
        {
            // The monster list sort is reset only if that list was opened from this panel.
            mSelectMonsterUIComp.ResetSort();
        }
    }

    /// <summary>
    /// Changes only the displayed pet and the pending id; the choice is committed by OnCloseClick.
    /// </summary>
    void OnSelectMainPet(PetData petData)
    {
        InstanceService<GuiService>.Instance.TriggerGuiEvent("PlayerInformationVisible_Event", 1, true);

        SetMainPetInfo(petData);

        mCurrentPetId = petData.PlayerPetID;
    }

    /// <summary>
    /// The event argument is ignored; values are re-read from PlayerDataService.
    /// </summary>
    void OnPlayerExpChange(int exp)
    {
        UpdatePlayerExpInfo();
    }

    void OnPlayerLevelChange(int level)
    {
        UpdatePlayerLeveInfo();
    }

    /// <summary>
    /// Re-reads the current main pet's row so the icon shows its new level.
    /// </summary>
    void OnPlayerPetLevelUp()
    {
        mIconComp.SetPetInfo(InstanceService<PlayerPetService>.Instance.SelfMainPet.PlayerPetRow, 0);
    }

    /// <summary>
    /// Re-subscribes to the current main pet's level change, pairing with the removal in
    /// OnCloseClick. It then refreshes the pet and player name and hides the panel.
    /// </summary>
    void OnChangeMainPetNickName()
    {
        if (InstanceService<PlayerPetService>.Instance.SelfMainPet != null)
        {
            InstanceService<PlayerPetService>.Instance.SelfMainPet.OnLevelChange += OnPlayerPetLevelUp;
        }
        SetMainPetInfo(InstanceService<PlayerPetService>.Instance.SelfMainPet);
        mPlayerName_Text.Text = InstanceService<PlayerDataService>.Instance.SelfName;
        mBaseUI.IsVisible = false;
    }

    #endregion
}
