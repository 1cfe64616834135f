/*
 * Runs a pet team editing screen: one team at a time sits in a drag-and-drop slot grid, an
 * information panel shows the selected member, and a monster list panel is built on first use to
 * fill a slot, sort owned pets or toggle their locks. mMonsterList keeps one MonsterData wrapper
 * per owned pet, and team slots point at the same wrappers, so isSelected and hasJoined flags show
 * in both views. Slot edits set mIsTeamMemberChanged and are saved for the shown team before it
 * changes or the screen closes. mTeamSelectInnerPageList records which inner pages are open so
 * that showing the screen again restores the right page. Long presses in the monster list are
 * timed in OnUpdate and cancelled by the move check in OnMouseMoved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cyterix;

public class TeamSelectorUIComp : AdvanceComponent
{
    public enum MonsterDataType
    {
        Detail,
        Skill
    }

    private const int mThreeEquip = 3;

    private Cyterix.BaseUI mButtonSetUI;

    private Cyterix.Button mDetailInfoBtn;
    private Cyterix.Button mRemoveMemberBtn;
    private Cyterix.Button mChangeMemberBtn;
    private Cyterix.Button mLockButton;

    private Cyterix.EditText mTeamBtnEditText;
    private Cyterix.Button mLastTeamBtn;
    private Cyterix.Button mNextTeamBtn;

    /// <summary>
    /// Read once when the component object is created; CheckIsShowArenaTeam later replaces it with
    /// the service total or with 6.
    /// </summary>
    private int mTeamCount = InstanceService<PlayerPetService>.Instance.TotalTeamCount;

    private BaseUI mTeamSelectorUIPanel;
    private BaseUI mMonsterListPanel;

    private Button mMonsterListPanelBackButton;

    /// <summary>
    /// Hold time a monster list press needs before the pet detail page opens. It is compared
    /// against the sum of the dt values passed to OnUpdate.
    /// </summary>
    private float mMonsterListMouseDownTime = 1f;
    /// <summary>
    /// Grows by dt each frame while a monster list press is held; MonsterListResetLongPressStatus
    /// sets it back to zero.
    /// </summary>
    private float mMonsterListMouseDownContinueTime;
    /// <summary>
    /// Pet under the current monster list press, opened by OnUpdate once the hold time is reached.
    /// </summary>
    private MonsterData mMonsterListMonsterData;
    /// <summary>
    /// Pointer position at the start of the press; OnMouseMoved measures movement from here.
    /// </summary>
    private Vector2 mMonsterListPressPos = Vector2.zero;
    /// <summary>
    /// Squared distance, so the press turns into a drag once the pointer moves more than 10 units
    /// (10 squared is 100) away from mMonsterListPressPos.
    /// </summary>
    private float mMinSqlDistance = 100;

    private TeamMember_ListItemComp mCursorComp;

    /// <summary>
    /// Sorted in place by the sort buttons and loaded into mMonsterListBox in that order.
    /// </summary>
    private CyterixSTL.List<object> mMonsterList;
    private ListBox mMonsterListBox;
    /// <summary>
    /// Set by OnMouseMoved. It cancels the long press and makes OnMonsterListItemExecute ignore the
    /// release that ends the drag.
    /// </summary>
    private bool mMonsterListBox_IsMouseDrag;
    /// <summary>
    /// Set when a monster list row reports a press; cleared when the left button goes up or a long
    /// press resets.
    /// </summary>
    private bool mMonsterListBox_IsMouseDown;
    private Image mPetCountImage;
    private EditText mPetCountEditText;
    private EditText mPetMaxCountEditText;

    private int mFrontBlankItemCount = 8;
    /// <summary>
    /// The pet count image switches to its second state when owned pets reach the maximum minus
    /// this margin. With a maximum of 50, 48 pets trigger it and 47 do not.
    /// </summary>
    private int mPetBeingFullDistance = 2;

    private ListBoxDragController mListBoxDragController;
    private bool mIsShowArenaTeam = false;
    /// <summary>
    /// One-based team number; when the arena team is shown it is the last number, equal to
    /// mTeamCount.
    /// </summary>
    private int mNowShowTeam = 1;
    private int mDefaultShowTeamNum = 1;
    /// <summary>
    /// Slot contents of the shown team, with null for an empty slot, built by GetPetInTeam.
    /// </summary>
    private CyterixSTL.List<object> mCurrentTeamData;
    /// <summary>
    /// Index of the selected slot in the drag controller's data.
    /// </summary>
    private int mTeamDeploySelectedIndex;
    /// <summary>
    /// -1 means no pending slot. A long press on an empty slot stores its index here, so the pet
    /// then chosen in the monster list goes into that slot.
    /// </summary>
    private int mNextTeamSelectedIndex = -1;

    private Button mSortSelectButton;
    private EditText mSortEdtiText;
    private Button mSortButtonBackGroundButton;
    private Button mNowSortButton;
    /// <summary>
    /// mSortMethodCount is static, so it is initialized before this instance initializer runs, and
    /// the array gets 11 entries even though the count is declared below it.
    /// </summary>
    private Button[] mSortButtons = new Button[mSortMethodCount];
    private static int mSortMethodCount = 11;

    /// <summary>
    /// Dirty flag for the shown team; SavePlayerPetTeamData only sends data while it is set and
    /// clears it afterwards.
    /// </summary>
    private bool mIsTeamMemberChanged = false;
    /// <summary>
    /// Fewest members the arena team may keep; OnRemoveRelease refuses a removal that would go
    /// below it.
    /// </summary>
    private int mArenaMemberMinCount = 1;

    private EditText mPetNameEditText;
    private Image mPetHeadImage;
    private Image mPetRaceImage;
    private BaseUI mIinformationUI;
    private PetInformationUIComp mPetInformationUIComp;
    private PetStarComp mPetStarComp;
    private DetailInfoComp mDetailInfoComp;
    
    /// <summary>
    /// Ordered record of the inner pages opened from this screen. An empty list tells the
    /// visibility handler that the screen is being entered fresh.
    /// </summary>
    private CyterixSTL.List<TeamSelectInnerPage> mTeamSelectInnerPageList = new CyterixSTL.List<TeamSelectInnerPage>();
    private enum TeamSelectInnerPage
    {
        PetDetail,
        MonsterSelect,
        TrainInfoUI
    }
    /// <summary>
    /// Pet shown in the information panel, and the target of the lock button and of OpenTrainUI.
    /// </summary>
    private MonsterData mSelectedMonsterData = null;
    private MonsterTrainInfoUIComp mMonsterTrainInfoUIComp;

    private Button mChangeLockAllPetButton;

    /// <summary>
    /// True when mMonsterList was rebuilt since the list box was last filled; the next open of the
    /// monster list re-applies the current sort, which refills the box.
    /// </summary>
    private bool mIsNeedUpdate = true;

    private SelectTeamButtonListUIComp mSelectTeamButtonList;

    /// <summary>
    /// Looks up the screen's child widgets and wires their callbacks. OnSetNowShowTeam and
    /// OnTeachDialogClose are assigned with =, replacing any earlier handler, while pet add and
    /// remove use +=. The monster list is built last so that it exists before OnInit's ChangeTeam,
    /// because GetPetInTeam reads it without a null check.
    /// </summary>
    protected override void OnConstructor()
    {
        mTeamSelectorUIPanel = GetComponent<BaseUI>();
        mTeamSelectorUIPanel.OnVisibleChange = OnTeamSelectorPanelVisibleChange;
        BaseUI ui = mTeamSelectorUIPanel.GetChild("BottomBg_Image");
        Button button = (Button)ui.GetChild("Back_Btn");
        button.OnMouseClick = OnBackClick;

        button = (Button)ui.GetChild("Team_Btn");
        button.OnMouseRelease = OnTeamRelease;
        mTeamBtnEditText = (EditText)button.GetChild("TeamBg_Image/TeamButton_Text");

        //右方左方換組按鈕
        mLastTeamBtn = (Button)button.GetChild("LastTeam_Btn");
        mLastTeamBtn.OnMouseRelease = OnLastTeamRelease;
        mNextTeamBtn = (Button)button.GetChild("NextTeam_Btn");
        mNextTeamBtn.OnMouseRelease = OnNextTeamRelease;

        //右方資訊
        mIinformationUI = mTeamSelectorUIPanel.GetChild("Information_Panel");
        mPetInformationUIComp = mIinformationUI.GetChild("Data_Panel").GetComponent<PetInformationUIComp>();
        mDetailInfoBtn = (Button)mIinformationUI.GetChild("DetailInfo_Btn");
        mDetailInfoBtn.OnMouseRelease = OnDetailInfoRelease;
        mRemoveMemberBtn = (Button)mIinformationUI.GetChild("Remove_Btn");
        mRemoveMemberBtn.OnMouseRelease = OnRemoveRelease;
        mChangeMemberBtn = (Button)mIinformationUI.GetChild("ChangeMember_Btn");
        mChangeMemberBtn.OnMouseRelease = OnChangeMemberRelease;
        mLockButton = (Button)mIinformationUI.GetChild("Data_Panel/AdditionalFunctionBg/Lock_Btn");
        mLockButton.OnMouseClick = OnLockButtonClick;

        ListBox box = mIinformationUI.GetChild("TeamBg_Image/MonsterGrid_Listbox").GetComponent<ListBox>();
        mListBoxDragController = box.GetComponent<ListBoxDragController>();
        mListBoxDragController.SetListBox(box);
        mListBoxDragController.OnItemDraged = OnTeamMemberDraged;
        mListBoxDragController.OnItemSelected = OnTeamMemberSelected;
        mListBoxDragController.OnItemSwapResult = OnTeamMemberSwapResult;
        mListBoxDragController.OnItemLongPress = OnLongPressShowDetailInformation;
        mListBoxDragController.OnItemLongPressNoPetPosition = OnLongPressNoPetPosition;

        BaseUI monsterHeadPanel = mIinformationUI.GetChild("MonsterHead_Panel");
        mPetHeadImage = (Image)monsterHeadPanel.GetChild("MonsterHead_Image");
        mPetRaceImage = (Image)monsterHeadPanel.GetChild("PetRace_Image");
        mPetStarComp = monsterHeadPanel.GetChild("PetStar").GetComponent<PetStarComp>();
        mPetNameEditText = (EditText)monsterHeadPanel.GetChild("PetNameBoard/PetName_Text");

        InstanceService<StageService>.Instance.OnSetNowShowTeam = SetNowShowTeam;
        InstanceService<PlayerPetService>.Instance.OnAddPet += OnAddPet;
        InstanceService<PlayerPetService>.Instance.OnRemovePet += OnRemovePet;
        GameUIEvent.OnTeachDialogClose = SavePlayerPetTeamData;
        mMonsterList = GetPlayerPetMonsterList();
    }


    /// <summary>
    /// Shows the current team first, then decides whether the arena team is offered. Input and VIP
    /// events are subscribed only when those services exist, matching the checks in OnCompDestroy.
    /// </summary>
    protected override void OnInit()
    {
        BaseUI ui = mIinformationUI.GetChild("TeamBg_Image/MonsterGrid_Listbox/Focus_Panel");
        mListBoxDragController.SetFocus(ui);

        ChangeTeam(mNowShowTeam);
        mListBoxDragController.IsLock = false;
        CheckIsShowArenaTeam();
        if (!InstanceService<InputService>.IsNull())
        {
            InstanceService<InputService>.Instance.OnMouseMoved += OnMouseMoved;
        }
        if (!InstanceService<VipService>.IsNull())
        {
            InstanceService<VipService>.Instance.OnPetExpansion += OnPetExpansion;
        }
    }

    /// <summary>
    /// Drives the monster list long press. Releasing the left button clears both press flags. While
    /// pressed, a drag or an active tutorial resets the press. Otherwise dt accumulates, and at one
    /// second (about 60 frames at a dt of 0.0167) the press resets and the pet detail page opens
    /// for the pressed pet.
    /// </summary>
    protected override void OnUpdate(float dt)
    {
        if (InstanceService<MouseService>.Instance.GetMouseState(Mouse.LeftButton) == MouseState.Up)
        {
            if (mMonsterListBox_IsMouseDown)
            {
                mMonsterListBox_IsMouseDown = false;
            }
            if (mMonsterListBox_IsMouseDrag)
            {
                mMonsterListBox_IsMouseDrag = false;
            }
        }
        if (mMonsterListBox_IsMouseDown)
        {
            if (mMonsterListBox_IsMouseDrag || (!InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTeaching()))
            {
                MonsterListResetLongPressStatus();
            }
            mMonsterListMouseDownContinueTime += dt;
            if (mMonsterListMouseDownContinueTime >= mMonsterListMouseDownTime)
            {
                MonsterListResetLongPressStatus();
                OpenMonsterDetailInformation(mMonsterListMonsterData);
            }
        }

    }

    /// <summary>
    /// Removes the handlers added with += in OnConstructor and OnInit, checking each service first
    /// so teardown works after a service is gone.
    /// </summary>
    protected override void OnCompDestroy()
    {
        if (!InstanceService<InputService>.IsNull())
        {
            InstanceService<InputService>.Instance.OnMouseMoved -= OnMouseMoved;
        }
        if (!InstanceService<PlayerPetService>.IsNull())
        {
            InstanceService<PlayerPetService>.Instance.OnAddPet -= OnAddPet;
            InstanceService<PlayerPetService>.Instance.OnRemovePet -= OnRemovePet;
        }
        if (!InstanceService<VipService>.IsNull())
        {
            InstanceService<VipService>.Instance.OnPetExpansion -= OnPetExpansion;
        }
    }

    /// <summary>
    /// Turns a held press into a drag once the pointer has moved far enough. Movement is sampled
    /// only between press and drag, from the first touch on mobile and from the mouse elsewhere.
    /// </summary>
    private void OnMouseMoved(int index, Vector2 pos)
    {
        if (mMonsterListBox_IsMouseDown && !mMonsterListBox_IsMouseDrag)
        {
            Vector2 touchPos = Vector2.zero;
            if (Application.isMobilePlatform)
            {
                touchPos = InstanceService<InputService>.Instance.GetTouchPosition(0);
            }
            else
            {
                touchPos = InstanceService<InputService>.Instance.MousePosition;
            }
            if ((touchPos - mMonsterListPressPos).sqrMagnitude > mMinSqlDistance)
            {
                mMonsterListBox_IsMouseDrag = true;
            }
        }
    }


    /// <summary>
    /// On show, an empty page record means a fresh entry: the default team is reloaded and arena
    /// access is checked again. Otherwise the screen is returning from an inner page; after the
    /// train page it reopens the pet detail page, and in other cases it refreshes the information
    /// panel. On hide, pending lock changes are handed to the pet service.
    /// </summary>
    private void OnTeamSelectorPanelVisibleChange(BaseUI ui, bool isVisible)
    {
        if (isVisible)
        {
            if (mTeamSelectInnerPageList.Count == 0)
            {
                mNowShowTeam = mDefaultShowTeamNum;
                CheckIsShowArenaTeam();
                ChangeTeam(mNowShowTeam);
            }
            else
            {
                if (mTeamSelectInnerPageList.Contains(TeamSelectInnerPage.TrainInfoUI))
                {
                    OpenPetDetailUI(mSelectedMonsterData);
                }
                else
                {
                    SetInformationContent(mSelectedMonsterData);
                }
            }
        }
        else
        {
            InstanceService<PlayerPetService>.Instance.ChangePlayerPetLock();
        }


    }

    private void OnMonsterListPanelVisibleChange(BaseUI ui, bool isVisible)
    {
    }

    /// <summary>
    /// When the arena is unlocked, the service's team total is used and the last team number
    /// becomes the arena team, whose data is requested from the server. When it is locked, only six
    /// teams can be browsed.
    /// </summary>
    private void CheckIsShowArenaTeam()
    {
        if (InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.arena))
        {
            mTeamCount = InstanceService<PlayerPetService>.Instance.TotalTeamCount;
            mIsShowArenaTeam = true;
            InstanceService<PlayerPetService>.Instance.SendGetArenaTeam();

        }
        else
        {
            mTeamCount = 6;
            mIsShowArenaTeam = false;
        }
    }

    private void OnLongPressShowDetailInformation(int index)
    {
        ShowDetailInformationPanel(index);
    }

    /// <summary>
    /// Remembers the empty slot before opening the list, so OnMonsterListItemExecute places the
    /// chosen pet there instead of replacing the selected member.
    /// </summary>
    private void OnLongPressNoPetPosition(int index)
    {
        mNextTeamSelectedIndex = index;
        OpenMonsterList();
    }

    /// <summary>
    /// Selects the first occupied slot, marking both its drag entry and its pet as selected. If
    /// every slot is empty, the panel is cleared and mTeamDeploySelectedIndex keeps its earlier
    /// value.
    /// </summary>
    private void SetDefaultChoosePet()
    {
        MonsterData monsterData = null;
        for (int i = 0; i < mListBoxDragController.GetDragDataCount(); i++)
        {
            DragData tmp = mListBoxDragController.GetDragData(i);
            MonsterData data = (MonsterData)tmp.userData;
            if (data != null)
            {
                tmp.isSelected = true;
                mListBoxDragController.RefreashData(i);
                mTeamDeploySelectedIndex = i;
                monsterData = (MonsterData)tmp.userData;
                monsterData.isSelected = true;
                break;
            }
        }
        SetInformationContent(monsterData);
    }

    /// <summary>
    /// Fills or clears the information panel and records the pet as the selection. The race state
    /// is NormalState plus the race value, so race 3 plays NormalState + 3. The element state is
    /// NormalState + 7 + element, so element 2 plays NormalState + 9. The screen plays state 1 when
    /// it shows a pet and state 2 when it shows none.
    /// </summary>
    private void SetInformationContent(MonsterData monsterData)
    {
        if (monsterData != null && monsterData.petData != null)
        {
			(mIinformationUI).IsVisible = true;
            mPetInformationUIComp.ShowInfotData(monsterData.petData, InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerLevel);
            mPetNameEditText.Text = Cyterix.Singleton<TextService>.Instance.GetText(monsterData.petData.PetRow.text);
            InstanceService<PetService>.Instance.CreatePetImage(mPetHeadImage, monsterData.petData.PetRow.model_id);
            mPetRaceImage.IsVisible = true;
            mPetRaceImage.PlayEffectAnimation(GuiState.NormalState + 1 + (int)monsterData.petData.PetRow.race - 1);
            mPetRaceImage.PlayEffectAnimation(GuiState.NormalState + 7 + (int)monsterData.petData.PetRow.element);
            mPetStarComp.ShowOrHide(true);
            mPetStarComp.SetStar(monsterData.petData.PlayerPetRow.star_level);
            
            mTeamSelectorUIPanel.PlayEffectAnimation(GuiState.NormalState + 1);
        }
        else
        {
            mPetInformationUIComp.HideInfotData();
            mPetNameEditText.Text = string.Empty;
            mPetHeadImage.TextureName = string.Empty;
            mPetRaceImage.IsVisible = false;
            mTeamSelectorUIPanel.PlayEffectAnimation(GuiState.NormalState + 2);
            mPetStarComp.ShowOrHide(false);
        }
        // The lock button then plays NormalState + 1 when nothing is selected or the pet is
        // unlocked, and NormalState + 2 when is_lock is 1.
        mSelectedMonsterData = monsterData;
        (mLockButton).PlayEffectAnimation(GuiState.NormalState + 1 + (mSelectedMonsterData != null ? mSelectedMonsterData.petData.PlayerPetRow.is_lock : 0));
    }

    private void OpenMonsterDetailInformation(MonsterData data)
    {
        OpenPetDetailUI(data);
    }

    /// <summary>
    /// Coming back from the train page removes TrainInfoUI, because PetDetail is already recorded
    /// there; OpenTrainUI only opens when PetDetail is the top page. Any other entry records
    /// PetDetail. Both the team screen and the monster list are closed, so the detail page replaces
    /// whichever was showing.
    /// </summary>
    private void OpenPetDetailUI(MonsterData data)
    {
        if (mTeamSelectInnerPageList.Contains(TeamSelectInnerPage.TrainInfoUI))
        {
            mTeamSelectInnerPageList.Remove(TeamSelectInnerPage.TrainInfoUI);
        }
        else
        {
            mTeamSelectInnerPageList.Add(TeamSelectInnerPage.PetDetail);
        }

        InstanceService<GuiService>.Instance.TriggerGuiEvent("TeamSelectorUIVisible_Event", (int)BaseUI.ButtonEffect.CloseUI, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("MonsterListPanelUIVisible", (int)BaseUI.ButtonEffect.CloseUI, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("DetailInformationUIVisible_Event", (int)BaseUI.ButtonEffect.OpenUI, true);
        // The detail component is fetched and its return hook set on first use only.
        if (mDetailInfoComp == null)
        {
            mDetailInfoComp = InstanceService<GuiService>.Instance.GetWidget("DetailInformation2_Panel").GetComponent<DetailInfoComp>();
            mDetailInfoComp.OnReturn = OnReturnTeamSelector;
        }
        // With null data the detail panel opens without new content.
        if (data != null)
        {
            mDetailInfoComp.ShowDetailInformationPanel(data, InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerLevel);
        }
    }

    

    /// <summary>
    /// Returns to the monster list if the detail page was opened from it, and to the team screen
    /// otherwise.
    /// </summary>
    private void OnReturnTeamSelector()
    {
        if(mTeamSelectInnerPageList.Contains(TeamSelectInnerPage.MonsterSelect))
        {
            InstanceService<GuiService>.Instance.TriggerGuiEvent("MonsterListPanelUIVisible", (int)BaseUI.ButtonEffect.OpenUI, true);
        }
        else
        {
            InstanceService<GuiService>.Instance.TriggerGuiEvent("TeamSelectorUIVisible_Event", (int)BaseUI.ButtonEffect.OpenUI, true);
        }
        // PetDetail is removed only after the reopen event, so if the team screen's visibility
        // handler runs during that event, the record is still non-empty and the handler refreshes
        // the panel instead of reloading the default team.
        mTeamSelectInnerPageList.Remove(TeamSelectInnerPage.PetDetail);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("DetailInformationUIVisible_Event", (int)BaseUI.ButtonEffect.CloseUI, true);

    }

    /// <summary>
    /// Ends a pending long press; the drag flag is left for the button-up check in OnUpdate.
    /// </summary>
    private void MonsterListResetLongPressStatus()
    {
        mMonsterListBox_IsMouseDown = false;
        mMonsterListMouseDownContinueTime = 0;
    }

    private CyterixSTL.List<object> GetPlayerPetMonsterList()
    {
        CyterixSTL.List<object> monsterList = new CyterixSTL.List<object>();
        // Wraps every owned pet in key order. A pet already wrapped in mMonsterList keeps its
        // wrapper and flags; new wrappers start with isSelected and hasJoined false.
        foreach (int key in InstanceService<PlayerPetService>.Instance.PetDataList.SortedKey)
        {

            PetData petData = InstanceService<PlayerPetService>.Instance.PetDataList[key];
            // Each lookup scans the previous list, so a rebuild does work that grows with the
            // square of the pet count.
            MonsterData data = FindMonsterData(petData);
            if (data == null)
            {
                data = new MonsterData();
                data.petData = petData;
                data.isSelected = false;
                data.hasJoined = false;
            }
            monsterList.Add(data);
        }
        return monsterList;
    }

    /// <summary>
    /// Matches by PetData reference. Returns null while mMonsterList is unset, which is the case
    /// during the first build in OnConstructor.
    /// </summary>
    private MonsterData FindMonsterData(PetData petData)
    {
        if (mMonsterList != null)
        {
            for (int i = 0; i < mMonsterList.Count; i++)
            {
                MonsterData monsterData = (MonsterData)mMonsterList[i];
                if (monsterData.petData == petData)
                {
                    return monsterData;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Turns the service's team dictionary into slot entries in key enumeration order. A null pet
    /// keeps its place as a null slot. A pet with no wrapper in mMonsterList adds no entry, so
    /// later members move up one slot. Found wrappers are marked as joined. A null dictionary gives
    /// an empty list.
    /// </summary>
    private CyterixSTL.List<object> GetPetInTeam(int teamNumber)
    {
        CyterixSTL.List<object> petDatas = new CyterixSTL.List<object>();
        CyterixSTL.Dictionary<int, PetData> datas = InstanceService<PlayerPetService>.Instance.GetPlayerTeam(teamNumber);
        if (datas != null)
        {
            
            foreach (int i in datas.Keys)
            {
                PetData data = datas[i];
                if (data == null)
                {
                    MonsterData monsterData = null;
                    petDatas.Add(monsterData);
                }
                else
                {
                    for (int j = 0; j < mMonsterList.Count; j++)
                    {
                        MonsterData monsterData = (MonsterData)mMonsterList[j];
                        if (monsterData.petData == data)
                        {
                            monsterData.hasJoined = true;
                            petDatas.Add(monsterData);
                            break;
                        }
                    }
                }
            }
        }
        return petDatas;
    }

    /// <summary>
    /// Opens the drag cursor widget on each drag. On the first drag it is registered with the
    /// controller and its component cached; then it is loaded with the dragged pet, or null for an
    /// empty slot, and the slot index.
    /// </summary>
    private void OnTeamMemberDraged(DragData dragData, int index)
    {
        MonsterData monsterData = null;
        if (dragData.userData != null)
        {
            monsterData = (MonsterData)dragData.userData;
        }

        BaseUI cursor = mListBoxDragController.ListBox.TriggerGuiEvent("TeamMemberCursorVisible_Event", (int)BaseUI.ButtonEffect.OpenUI, true);
        if (mCursorComp == null)
        {
            mListBoxDragController.SetCursor(cursor);
            mCursorComp = cursor.GetComponent<TeamMember_ListItemComp>();
        }
        if (mCursorComp != null)
        {
            mCursorComp.ChangeData(monsterData, index);
        }
    }

    /// <summary>
    /// The old pet's selected flag is cleared and its list row redrawn first. Only when the tapped
    /// slot holds a pet do the old slot frame, the selected index and the panel move to it. Tapping
    /// an empty slot leaves the index and frame where they were.
    /// </summary>
    private void OnTeamMemberSelected(DragData dragData, int index)
    {
        if (dragData != null)
        {
            (mIinformationUI).IsVisible = true;
            //Unselecte old Data

            DragData tmpDragData = mListBoxDragController.GetDragData(mTeamDeploySelectedIndex);
            if (tmpDragData.userData != null)
            {
                MonsterData monsterData = (MonsterData)tmpDragData.userData;
                monsterData.isSelected = false;
                if (mMonsterListBox != null)
                {
                    mMonsterListBox.UpdateItem(monsterData);
                }
            }

            if (dragData.userData != null)
            {
                tmpDragData.isSelected = false;
                mListBoxDragController.RefreashData(mTeamDeploySelectedIndex);

                //Select New Data
                mTeamDeploySelectedIndex = index;

                MonsterData monsterData = (MonsterData)dragData.userData;
                monsterData.isSelected = true;
                dragData.isSelected = true;

                mListBoxDragController.RefreashData(mTeamDeploySelectedIndex);
                if (mMonsterListBox != null)
                {
                    mMonsterListBox.UpdateItem(monsterData);
                }
                SetInformationContent(monsterData);
            }
        }
    }

    /// <summary>
    /// Keeps the selection on the same pet after a successful swap. With slot 2 selected, a swap
    /// from 2 to 4 moves the selection to 4, and a swap from 0 to 2 moves it to 0. The team is
    /// marked changed even when the swap failed.
    /// </summary>
    private void OnTeamMemberSwapResult(bool isSuccess, int fromIndex, int toIndex)
    {
        if (!InstanceService<AudioService>.IsNull())
        {
            string effectName = NameConvention.GetSwapSoundEffectName(isSuccess);
            InstanceService<GameAudioService>.Instance.PlayEffectAudio(effectName);
        }


        if (isSuccess)
        {
            if (mTeamDeploySelectedIndex == fromIndex)
            {
                mTeamDeploySelectedIndex = toIndex;
            }
            else if (mTeamDeploySelectedIndex == toIndex)
            {
                mTeamDeploySelectedIndex = fromIndex;
            }
        }
        ChangedTeamMember();
    }

    private void ChangedTeamMember()
    {
        mIsTeamMemberChanged = true;
    }

    /// <summary>
    /// Opens the monster list panel and wires it once; the returned panel is kept so later opens
    /// skip this step. The expansion button reacts only when that function is unlocked.
    /// </summary>
    private void InitMonsterListPanel()
    {
        mMonsterListPanel = InstanceService<GuiService>.Instance.TriggerGuiEvent("MonsterListPanelUIVisible", (int)BaseUI.ButtonEffect.OpenUI, true);
        mMonsterListPanel.OnVisibleChange = OnMonsterListPanelVisibleChange;
        mMonsterListPanelBackButton = (Button)mMonsterListPanel.GetChild("Board_Image/Back_Btn");
        mMonsterListPanelBackButton.OnMouseRelease = OnMonsterListPanelBackButtonRelease;
        mMonsterListBox = (ListBox)mMonsterListPanel.GetChild("MonsterList_Listbox");
        mMonsterListBox.OnItemExecute = OnMonsterListItemExecute;
        mChangeLockAllPetButton = (Button)mMonsterListPanel.GetChild("Board_Image/LockPet_Btn");
        mChangeLockAllPetButton.OnMouseRelease = OnLockPetBtnRelease;
        BaseUI topPanel = mMonsterListPanel.GetChild("Top_Panel");
        mPetCountImage = (Image)topPanel.GetChild("ForceBg2_Image");
		mPetCountEditText = (EditText)mPetCountImage.GetChild("PetCount_EditText");
		mPetMaxCountEditText = (EditText)mPetCountImage.GetChild("PetMaxCount_EditText");
        Button btn = (Button)mMonsterListPanel.GetChild("PetExpansion_Button");
        if (btn != null)
        {
            if (InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.pet_expansion))
            {
                btn.IsEnable = true;
                btn.OnMousePress = OnPetExpansionPress;
            }
            else
            {
                btn.IsEnable = false;
            }
        }

        //排序功能
        mSortSelectButton = (Button)mMonsterListPanel.GetChild("Board_Image/Sort_Btn");
        mSortEdtiText = (EditText)mSortSelectButton.GetChild("SortBtn_EditText");
        mSortButtonBackGroundButton = (Button)mMonsterListPanel.GetChild("MonsterListSortButton_Panel");
        mSortButtonBackGroundButton.OnMouseClick = OnSortButtonBackGroundButtonClick;
        // Sort buttons are found by NameConvention names for 1 through 11. The first one is the
        // default, and OnSortButtonsRelease picks the comparer from the button name.
        for (int i = 0; i < mSortMethodCount; i++)
        {
            mSortButtons[i] = (Button)mSortButtonBackGroundButton.GetChild(NameConvention.GetSortButtonName(i + 1));
            mSortButtons[i].OnMouseRelease = OnSortButtonsRelease;
        }
        mNowSortButton = mSortButtons[0];
    }

    
    /// <summary>
    /// Ignores the event that ends a drag. With CustomValue 1 the list is in lock editing mode: a
    /// click flips the pet's lock locally and queues its ID with the pet service, and a press does
    /// nothing. In normal mode a press starts long-press timing. Any other state puts the pet into
    /// a team slot.
    /// </summary>
    private void OnMonsterListItemExecute(ListItem item, object data)
    {
        if (mMonsterListBox_IsMouseDrag)
        {
            return;
        }
        MonsterDragState monsterDragState = (MonsterDragState)data;
        if (mMonsterListBox.CustomValue == 1)
        {
            if (monsterDragState.mDragItemState == DragItemState.click)
            {
                MonsterData monsterData = monsterDragState.mMonsterData;
                InstanceService<PlayerPetService>.Instance.AddChangePetLock(monsterData.petData.PlayerPetID);
                monsterData.petData.PlayerPetRow.is_lock = monsterData.petData.PlayerPetRow.is_lock > 0 ? 0 : 1;
                mMonsterListBox.UpdateItem(monsterData);
            }
            return;
        }
        if (monsterDragState.mDragItemState == DragItemState.press)
        {
            mMonsterListMonsterData = monsterDragState.mMonsterData;
            mMonsterListBox_IsMouseDown = true;
            if (Application.isMobilePlatform)
            {
                mMonsterListPressPos = InstanceService<InputService>.Instance.GetTouchPosition(0);
            }
            else
            {
                mMonsterListPressPos = InstanceService<InputService>.Instance.MousePosition;
            }

        }
        else
        {
            // Placing a pet: the old slot loses its selection first, then the target slot is
            // chosen.
            mMonsterListBox_IsMouseDown = false;
            mMonsterListPressPos = Vector2.zero;
            DragData tmpDragData = mListBoxDragController.GetDragData(mTeamDeploySelectedIndex);
            //Reset old data
            tmpDragData.isSelected = false;
            mListBoxDragController.RefreashData(mTeamDeploySelectedIndex);
            MonsterData oldMonsterData = (MonsterData)tmpDragData.userData;
            if (oldMonsterData != null)
            {
                oldMonsterData.isSelected = false;
            }

            // A pending empty slot becomes the target and the current member stays in the team.
            // Without one, the pet in the selected slot is replaced, so it loses hasJoined.
            if (mNextTeamSelectedIndex != -1)
            {
                mTeamDeploySelectedIndex = mNextTeamSelectedIndex;
                mNextTeamSelectedIndex = -1;
            }
            else if (oldMonsterData != null)
            {
                oldMonsterData.hasJoined = false;
            }
            //inster new data
            tmpDragData = mListBoxDragController.GetDragData(mTeamDeploySelectedIndex);
            tmpDragData.isSelected = true;
            mListBoxDragController.RefreashData(mTeamDeploySelectedIndex);

            MonsterData newMonsterData = monsterDragState.mMonsterData;
            newMonsterData.hasJoined = true;
            newMonsterData.isSelected = true;
            tmpDragData.userData = newMonsterData;
            // The team data, the drag entry and the monster list flags are all updated, so views
            // built from any of them agree.
            mCurrentTeamData[mTeamDeploySelectedIndex] = newMonsterData;

            //RefreashData
            SetInformationContent(newMonsterData);
            mMonsterListBox.UpdateAllItem();
            ChangedTeamMember();
            mListBoxDragController.RefreashData(mTeamDeploySelectedIndex);

            InstanceService<GuiService>.Instance.TriggerGuiEvent("TeamSelectorUIVisible_Event", (int)BaseUI.ButtonEffect.OpenUI, true);
            InstanceService<GuiService>.Instance.TriggerGuiEvent("MonsterListPanelUIVisible", (int)BaseUI.ButtonEffect.CloseUI, true);
            // The external hook gets the row index within the monster list, not the team slot.
            if (GameUIEvent.OnBackpackPetClick != null)
            {
                GameUIEvent.OnBackpackPetClick.Invoke(item.Index);
            }

            // The list closes here, so MonsterSelect is removed from the page record.
            mTeamSelectInnerPageList.Remove(TeamSelectInnerPage.MonsterSelect);
        }
    }
    #region For Button

    /// <summary>
    /// Blocked only during the final step of the team tutorial. Otherwise it goes back to the main
    /// UI, clears the selection and saves edits to the shown team.
    /// </summary>
    private void OnBackClick(Button btn)
    {
        if (!InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTeaching() && InstanceService<TeachService>.Instance.CurrentTeach.id == TeachService.TeachSelectTeamPetFinalMissionStep)
        {
            return;
        }

        MenuMainUIComp.Instance.Back(MenuMainUIComp.MainUIEffectState.FadeIn
        , MenuMainUIComp.MainUIEffectState.FadeOutAndOpenNormalityUIAndMainFunctionUI);

        mSelectedMonsterData = null;

        SavePlayerPetTeamData();
    }

    /// <summary>
    /// The team picker widget is opened and hooked on first use; later presses only toggle its
    /// visibility. Disabled during any tutorial.
    /// </summary>
    private void OnTeamRelease(Button btn)
    {
        if (!InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTeaching())
        {
            return;
        }
        if (mSelectTeamButtonList == null)
        {
            BaseUI ui = InstanceService<GuiService>.Instance.TriggerGuiEvent("SelectTeamButtonListUIVisible", (int)BaseUI.ButtonEffect.OpenUI, true);
            mSelectTeamButtonList = ui.GetComponent<SelectTeamButtonListUIComp>();
            if (mSelectTeamButtonList != null)
            {
                mSelectTeamButtonList.OnSelectedTeam = OnSelectedTeam;
                mSelectTeamButtonList.ChangeTeamButtonsStatus(mNowShowTeam);
            }
        }
        else
        {
            mSelectTeamButtonList.SwitchVisible();
        }
    }

    /// <summary>
    /// Steps back one team and wraps from 1 to the last team. Leaving an empty arena team is
    /// refused. Edits are saved before mNowShowTeam changes, because the save is stored under the
    /// team number shown at that moment.
    /// </summary>
    private void OnLastTeamRelease(Button btn)
    {
        if (!InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTeaching())
        {
            return;
        }
        if (mIsShowArenaTeam && mNowShowTeam == mTeamCount && CheckArenaTeamMemberEmpty())
        {
            string text = Cyterix.Singleton<TextService>.Instance.GetText(TextForMatType.DriectText_ArenaTeamNumberShort);
            Cyterix.InstanceService<GameMessageBox>.Instance.Show(text, GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            return;
        }
        SavePlayerPetTeamData();
        mNowShowTeam--;
        if (mNowShowTeam < 1)
        {
            mNowShowTeam = mTeamCount;
        }
        ChangeTeam(mNowShowTeam);
    }
    /// <summary>
    /// Steps forward and wraps from the last team to 1; with seven teams, 7 goes to 1. Uses the
    /// same tutorial block, arena check and save-first order as OnLastTeamRelease.
    /// </summary>
    private void OnNextTeamRelease(Button btn)
    {
        if (!InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTeaching())
        {
            return;
        }
        if (mIsShowArenaTeam && mNowShowTeam == mTeamCount && CheckArenaTeamMemberEmpty())
        {
            string text = Cyterix.Singleton<TextService>.Instance.GetText(TextForMatType.DriectText_ArenaTeamNumberShort);
            Cyterix.InstanceService<GameMessageBox>.Instance.Show(text, GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            return;
        }
        SavePlayerPetTeamData();
        mNowShowTeam++;
        if (mNowShowTeam > mTeamCount)
        {
            mNowShowTeam = 1;
        }
        ChangeTeam(mNowShowTeam);
    }

    /// <summary>
    /// True when every slot of mCurrentTeamData is null, and also when the list has no slots.
    /// </summary>
    private bool CheckArenaTeamMemberEmpty()
    {
        bool isEmpty = true;
        for (int i = 0; i < mCurrentTeamData.Count; i++)
        {
            if (mCurrentTeamData[i] != null)
            {
                isEmpty = false;
                break;
            }
        }
        return isEmpty;
    }




    /// <summary>
    /// Does nothing unless the team changed. Builds one entry per drag slot in slot order, using
    /// the pet row ID or 0 for an empty slot; slots holding A (ID 12), nothing and B (ID 5) send
    /// 12, 0, 5. The data is stored under mNowShowTeam and the dirty flag is cleared. It also runs
    /// when a tutorial dialog closes.
    /// </summary>
    private void SavePlayerPetTeamData()
    {
        if (mIsTeamMemberChanged)
        {
            int[] teamPetData = new int[mListBoxDragController.GetDragDataCount()];
            for (int i = 0; i < teamPetData.Length; i++)
            {
                object obj = mListBoxDragController.GetDragData(i).userData;
                if (obj == null || ((MonsterData)obj).petData == null)
                {
                    teamPetData[i] = 0;
                }
                else
                {
                    teamPetData[i] = ((MonsterData)mListBoxDragController.GetDragData(i).userData).petData.PlayerPetRow.id;
                }
            }
            InstanceService<PlayerPetService>.Instance.SavePlayerPetTeamData(mNowShowTeam, teamPetData);
            mIsTeamMemberChanged = false;
        }
    }

    private void SendPlayerPetLockData()
    {
        InstanceService<PlayerPetService>.Instance.ChangePlayerPetLock();
    }

    private void OnDetailInfoRelease(Button btn)
    {
        if (!InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTeaching() && InstanceService<TeachService>.Instance.CurrentTeach.id == TeachService.TeachSelectTeamPetFinalMissionStep)
        {
            return;
        }
        ShowDetailInformationPanel(mTeamDeploySelectedIndex);
    }

    /// <summary>
    /// Opens the detail page only when the slot holds a pet.
    /// </summary>
    private void ShowDetailInformationPanel(int index)
    {
        DragData tmpDragData = mListBoxDragController.GetDragData(index);
        if ((MonsterData)tmpDragData.userData != null)
        {
            OpenPetDetailUI((MonsterData)tmpDragData.userData);
        }
    }


    /// <summary>
    /// On the arena team, removal is refused when the member count equals the minimum of 1; the
    /// warning text is formatted with that minimum.
    /// </summary>
    private void OnRemoveRelease(Button btn)
    {
        if (!InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTeaching() && InstanceService<TeachService>.Instance.CurrentTeach.id == TeachService.TeachSelectTeamPetFinalMissionStep)
        {
            return;
        }
        if (mIsShowArenaTeam && mNowShowTeam == mTeamCount && mListBoxDragController.GetUserDataCount() == mArenaMemberMinCount)
        {
            string text = string.Format(Cyterix.Singleton<TextService>.Instance.GetText(TextForMatType.DriectText_ArenaTeamNumberShort), mArenaMemberMinCount);
            Cyterix.InstanceService<GameMessageBox>.Instance.Show(text, GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            return;
        }
        // The removed pet has both flags cleared, its slot is emptied and its monster list row
        // redrawn, if the list exists.
        DragData tmpDragData = mListBoxDragController.GetDragData(mTeamDeploySelectedIndex);
        MonsterData md = (MonsterData)tmpDragData.userData;
        InstanceService<GuiService>.Instance.TriggerGuiEvent("SelectFrameVisible_Event", (int)BaseUI.ButtonEffect.CloseUI, true);
        if (md != null)
        {
            md.isSelected = false;
            md.hasJoined = false;
            tmpDragData.userData = null;
            tmpDragData.isSelected = false;
            mListBoxDragController.RefreashData(mTeamDeploySelectedIndex);

            if (mMonsterListBox != null)
            {
                mMonsterListBox.UpdateItem(md);
            }
        }

        // Searches for the next occupied slot, wrapping over six slots starting after the removed
        // one. With slot 4 removed it checks 5, 0, 1, 2, 3 and then 4, which is now empty. If none
        // is found, the panel clears and the index stays.
        MonsterData newMd = null;
        for (int i = 1; i <= 6; i++)
        {
            int j = mTeamDeploySelectedIndex + i;
            j = j % 6;
            tmpDragData = mListBoxDragController.GetDragData(j);
            newMd = (MonsterData)tmpDragData.userData;
            if (newMd != null)
            {
                newMd.isSelected = true;
                mTeamDeploySelectedIndex = j;
                tmpDragData.isSelected = true;
                mListBoxDragController.RefreashData(j);
                break;
            }
        }
        SetInformationContent(newMd);
        // The team is marked changed even when the selected slot was already empty.
        ChangedTeamMember();
    }


    private void OnChangeMemberRelease(Button btn)
    {
        if (!InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTeaching() && InstanceService<TeachService>.Instance.CurrentTeach.id == TeachService.TeachSelectTeamPetFinalMissionStep)
        {
            return;
        }
        OpenMonsterList();
    }

    /// <summary>
    /// Flips the selected pet's lock locally and queues its ID with the pet service. The change is
    /// sent when ChangeTeam runs or the screen hides. The monster list row and the team slot are
    /// redrawn, and the button plays NormalState + 1 + is_lock.
    /// </summary>
    private void OnLockButtonClick(Button button)
    {
        if (mSelectedMonsterData != null)
        {
            mSelectedMonsterData.petData.PlayerPetRow.is_lock = mSelectedMonsterData.petData.PlayerPetRow.is_lock > 0 ? 0 : 1;
            InstanceService<PlayerPetService>.Instance.AddChangePetLock(mSelectedMonsterData.petData.PlayerPetID);
            UpdateSelectedMonsterInMonsterList();
            
            mListBoxDragController.ListBox.UpdateItem(mTeamDeploySelectedIndex);
        }
        button.PlayEffectAnimation(GuiState.NormalState + 1 + (mSelectedMonsterData != null ? mSelectedMonsterData.petData.PlayerPetRow.is_lock : 0));
    }

    /// <summary>
    /// Redraws the selected pet's row, but only after the monster list panel has been built.
    /// </summary>
    public void UpdateSelectedMonsterInMonsterList()
    {
        if (mSelectedMonsterData != null && mMonsterListBox != null)
        {
            mMonsterListBox.UpdateItem(mSelectedMonsterData);
        }
    }

    /// <summary>
    /// Opens only when the pet detail page is the most recent inner page, a pet with data is
    /// selected and no tutorial is running. The train component is fetched on first use; the effect
    /// value 3 is passed as it stands.
    /// </summary>
    public void OpenTrainUI(MonsterData selectMonsterData)
    {
        if (mTeamSelectInnerPageList.Count == 0 || mTeamSelectInnerPageList[mTeamSelectInnerPageList.Count - 1] != TeamSelectInnerPage.PetDetail)
        {
            return;
        }

        if (mSelectedMonsterData == null || mSelectedMonsterData.petData == null)
        {
            return;
        }
        if (!InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTeaching())
        {
            return;
        }
        if (mMonsterTrainInfoUIComp == null)
        {
            BaseUI ui = InstanceService<GuiService>.Instance.TriggerGuiEvent("MonsterTrainInfoUIVisible_Event", 3, true);
            if (ui != null)
            {
                mMonsterTrainInfoUIComp = ui.GetComponent<MonsterTrainInfoUIComp>();
            }
        }
        // The given pet becomes the selection, so the team screen's visibility handler reopens its
        // detail page on return.
        mSelectedMonsterData = selectMonsterData;
        mMonsterTrainInfoUIComp.SetMonsterData(selectMonsterData, MenuMainUIComp.PageType.TeamSelectorUIVisible);
        MenuMainUIComp.Instance.ChangePageWithEffect(MenuMainUIComp.PageType.MonsterTrainInfoUIVisible, 
        MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOutAndCloseMainFunctionUI);

        // TrainInfoUI is recorded after PetDetail; OpenPetDetailUI removes it when the screen is
        // shown again.
        mTeamSelectInnerPageList.Add(TeamSelectInnerPage.TrainInfoUI);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("DetailInformationUIVisible_Event", (int)BaseUI.ButtonEffect.CloseUI, true);

    }

    /// <summary>
    /// Toggles lock editing mode in the monster list. Entering plays NormalState + 1. Leaving plays
    /// NormalState + 2, redraws the team slots if any lock changed, and hands the changes to the
    /// pet service.
    /// </summary>
    private void OnLockPetBtnRelease(Button button)
    {

        mMonsterListBox.CustomValue = mMonsterListBox.CustomValue > 0 ? 0 : 1;
        if (mMonsterListBox.CustomValue > 0)
        {
            
            button.PlayEffectAnimation(GuiState.NormalState + 1);
        }
        else
        {
            button.PlayEffectAnimation(GuiState.NormalState + 2);
            if (InstanceService<PlayerPetService>.Instance.PetChangedLockList.Count > 0)
            {
                mListBoxDragController.ListBox.UpdateAllItem();
            }
            SendPlayerPetLockData();
        }

    }

    /// <summary>
    /// The first open shows a waiting message and delays the panel build by 0.1 seconds, so the
    /// message is on screen during the build; later opens run at once.
    /// </summary>
    private void OpenMonsterList()
    {
        if (mMonsterListPanel == null)
        {
            InstanceService<GameMessageBox>.Instance.Show(GameMessage.Waiting, GameMessageBox.Type.none, 0f);
            DelayMethod(_OpenMonsterList, 0.1f);
        }
        else
        {
            _OpenMonsterList();
        }
    }

    /// <summary>
    /// Builds the panel if needed and refills it through the current sort when pets were added or
    /// removed. It always starts in normal mode (CustomValue 0), updates the count label, and
    /// switches pages, recording MonsterSelect. The waiting message is hidden only on the call that
    /// built the panel, which is the call where OpenMonsterList showed it.
    /// </summary>
    private void _OpenMonsterList()
    {
        bool isWaiting = (mMonsterListPanel == null);
        if (mMonsterListPanel == null)
        {
            InitMonsterListPanel();
        }

        if (mIsNeedUpdate)
        {
            OnSortButtonsRelease(mNowSortButton);
        }
        mMonsterListBox.CustomValue = 0;
        
        int petCount = mMonsterList.Count;
        mPetCountEditText.Text = petCount.ToString();
        int maxPetCount = InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMaxPetCount;
        // With a maximum of 50 and a margin of 2, 48 or more pets play the warning state
        // (NormalState + 2), and 47 plays NormalState + 1.
        if (petCount >= (maxPetCount - mPetBeingFullDistance))
        {
            mPetCountImage.PlayEffectAnimation(GuiState.NormalState + 2);
        }
        else
        {
            mPetCountImage.PlayEffectAnimation(GuiState.NormalState + 1);
        }
        mPetMaxCountEditText.Text = "/" + maxPetCount;
        InstanceService<GuiService>.Instance.TriggerGuiEvent("MonsterListPanelUIVisible", (int)BaseUI.ButtonEffect.OpenUI, true);
        mTeamSelectInnerPageList.Add(TeamSelectInnerPage.MonsterSelect);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("TeamSelectorUIVisible_Event", (int)BaseUI.ButtonEffect.CloseUI, true);
        
        if (isWaiting)
        {
            InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        }
    }
    /// <summary>
    /// Closes the list, shows the team screen again and saves any slot edits.
    /// </summary>
    private void OnListBackButtonRelease(Button btn)
    {
        InstanceService<GuiService>.Instance.TriggerGuiEvent("MonsterListPanelUIVisible", (int)BaseUI.ButtonEffect.CloseUI, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("TeamSelectorUIVisible_Event", (int)BaseUI.ButtonEffect.OpenUI, true);
        SavePlayerPetTeamData();
    }

    /// <summary>
    /// Called by the team picker. Picking the shown team does nothing, leaving an empty arena team
    /// is refused, and edits are saved before the number changes.
    /// </summary>
    private void OnSelectedTeam(int teamId)
    {
        if (teamId == mNowShowTeam)
        {
            return;
        }
        if (mIsShowArenaTeam && mNowShowTeam == mTeamCount && CheckArenaTeamMemberEmpty())
        {
            string text = Cyterix.Singleton<TextService>.Instance.GetText(TextForMatType.DriectText_ArenaTeamNumberShort);
            Cyterix.InstanceService<GameMessageBox>.Instance.Show(text, GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            return;
        }
        SavePlayerPetTeamData();
        mNowShowTeam = teamId;
        ChangeTeam(mNowShowTeam);
    }

    /// <summary>
    /// Leaving the list clears any pending empty slot and, if another pet became the selection,
    /// points the selection back at the pet in the selected slot.
    /// </summary>
    private void OnMonsterListPanelBackButtonRelease(Button btn)
    {
        mNextTeamSelectedIndex = -1;
        MonsterData oldMonsterData = (MonsterData)mListBoxDragController.GetDragData(mTeamDeploySelectedIndex).userData;
        if (oldMonsterData != null && mSelectedMonsterData != null && mSelectedMonsterData.petData.PlayerPetID != oldMonsterData.petData.PlayerPetID)
        {
            mSelectedMonsterData = oldMonsterData;
        }
        InstanceService<GuiService>.Instance.TriggerGuiEvent("TeamSelectorUIVisible_Event", (int)BaseUI.ButtonEffect.OpenUI, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("MonsterListPanelUIVisible", (int)BaseUI.ButtonEffect.CloseUI, true);

        //還原isLock
        if (InstanceService<PlayerPetService>.Instance.PetChangedLockList.Count > 0)
        {
            for (int i = 0; i < InstanceService<PlayerPetService>.Instance.PetChangedLockList.Count; i++)
            {
                PetData petData = InstanceService<PlayerPetService>.Instance.GetPetData(InstanceService<PlayerPetService>.Instance.PetChangedLockList[i]);
                petData.PlayerPetRow.is_lock = petData.PlayerPetRow.is_lock > 0 ? 0 : 1;
            }
            InstanceService<PlayerPetService>.Instance.ClearChangePetLockList();
            mMonsterListBox.UpdateAllItem();
        }
        // Edit mode and its button state are reset, so the next open starts in normal mode.
        mMonsterListBox.CustomValue = 0;
        mChangeLockAllPetButton.PlayEffectAnimation(GuiState.NormalState + 2);

        mTeamSelectInnerPageList.Remove(TeamSelectInnerPage.MonsterSelect);
    }

    /// <summary>
    /// Clicking the backdrop behind the sort buttons closes the sort popup.
    /// </summary>
    private void OnSortButtonBackGroundButtonClick(Button button)
    {
        mSortButtonBackGroundButton.IsVisible = false;
    }

    /// <summary>
    /// Clears the rebuild flag, empties the list box and moves the highlight from the previous sort
    /// button (NormalState + 1) to this one (NormalState + 2). It sorts the shared wrappers in
    /// place by the comparer that the button name selects and sets the matching label. An unknown
    /// name keeps the current order but still reloads the box.
    /// </summary>
    private void OnSortButtonsRelease(Button btn)
    {
        mIsNeedUpdate = false;
        mMonsterListBox.CleanItem();
        mNowSortButton.PlayEffectAnimation(GuiState.NormalState + 1);
        mNowSortButton = btn;
        btn.PlayEffectAnimation(GuiState.NormalState + 2);
        switch (btn.gameObject.name)
        {
            case "Sort1_Button":
                mMonsterList.Sort(RankComparer.Instance);
                mSortEdtiText.TextId = TextConfig.SortRank;
                break;
            case "Sort2_Button":
                mMonsterList.Sort(HPComparer.Instance);
                mSortEdtiText.TextId = TextConfig.SortHp;
                break;
            case "Sort3_Button":
                mMonsterList.Sort(StarComparer.Instance);
                mSortEdtiText.TextId = TextConfig.SortStar;
                break;
            case "Sort4_Button":
                mMonsterList.Sort(AtkComparer.Instance);
                mSortEdtiText.TextId = TextConfig.SortAtk;
                break;
            case "Sort5_Button":
                mMonsterList.Sort(LevelComparer.Instance);
                mSortEdtiText.TextId = TextConfig.SortLevel;
                break;
            case "Sort6_Button":
                mMonsterList.Sort(MatkComparer.Instance);
                mSortEdtiText.TextId = TextConfig.SortMatk;
                break;
            case "Sort7_Button":
                mMonsterList.Sort(ElementComparer.Instance);
                mSortEdtiText.TextId = TextConfig.SortElement;
                break;
            case "Sort8_Button":
                mMonsterList.Sort(DefComparer.Instance);
                mSortEdtiText.TextId = TextConfig.SortDef;
                break;
            case "Sort9_Button":
                mMonsterList.Sort(RaceComparer.Instance);
                mSortEdtiText.TextId = TextConfig.SortRace;
                break;
            case "Sort10_Button":
                mMonsterList.Sort(SpdComparer.Instance);
                mSortEdtiText.TextId = TextConfig.SortSpd;
                break;
            case "Sort11_Button":
                mMonsterList.Sort(TimeComparer.Instance);
                mSortEdtiText.TextId = TextConfig.SortTime;
                break;
            default:
                break;
        }
        mMonsterListBox.AddItems(mMonsterList);
        mSortButtonBackGroundButton.IsVisible = false;
    }
    /// <summary>
    /// Hands the purchase to the VIP service's confirmation step, if that service exists.
    /// </summary>
    public void OnPetExpansionPress(Button btn)
    {
        if (!InstanceService<VipService>.IsNull())
        {
            InstanceService<VipService>.Instance.BuyPetExpansionConfirm();
        }

    }

    #endregion
    
    #region For team function

    /// <summary>
    /// Hands pending lock changes to the pet service first. With the arena shown, teams 1 to
    /// mTeamCount - 1 use the pet team label and the last one uses the arena label; with mTeamCount
    /// 7, team 7 is the arena team. The label uses teamNum, but the members are loaded for
    /// mNowShowTeam.
    /// </summary>
    private void ChangeTeam(int teamNum)
    {
        InstanceService<PlayerPetService>.Instance.ChangePlayerPetLock();
        if (mIsShowArenaTeam)
        {
            if (teamNum >= 1 && teamNum <= mTeamCount - 1)
            {
                mTeamBtnEditText.Text = string.Format(Cyterix.Singleton<TextService>.Instance.GetText(TextForMatType.PetTeamIndex), teamNum);
            }
            else
            {
                mTeamBtnEditText.Text = string.Format(Cyterix.Singleton<TextService>.Instance.GetText(TextForMatType.ArenaTeamIndex), teamNum);
            }
        }
        else
        {
            mTeamBtnEditText.Text = string.Format(Cyterix.Singleton<TextService>.Instance.GetText(TextForMatType.PetTeamIndex), teamNum);
        }
        // The previous team's pets lose their joined and selected flags, so the monster list marks
        // only members of the new team.
        if (mCurrentTeamData != null)
        {
            for (int i = 0; i < mCurrentTeamData.Count; i++)
            {
                MonsterData tmpData = (MonsterData)mCurrentTeamData[i];
                if (tmpData != null)
                {
                    ((MonsterData)mCurrentTeamData[i]).hasJoined = false;
                    ((MonsterData)mCurrentTeamData[i]).isSelected = false;
                }
            }
        }
        mCurrentTeamData = GetPetInTeam(mNowShowTeam);
        if (mCurrentTeamData != null)
        {
            for (int i = 0; i < mCurrentTeamData.Count; i++)
            {
                MonsterData tmpData = (MonsterData)mCurrentTeamData[i];
                if (tmpData != null)
                {
                    ((MonsterData)mCurrentTeamData[i]).hasJoined = true;
                }
            }
        }
        InstanceService<GuiService>.Instance.TriggerGuiEvent("SelectFrameVisible_Event", (int)BaseUI.ButtonEffect.CloseUI, true);
        // The new slots are loaded and all redrawn (-1), the selection is cleared, and the first
        // occupied slot is picked.
        mListBoxDragController.SetData(mCurrentTeamData);
        mListBoxDragController.RefreashData(-1);
        mSelectedMonsterData = null;
        SetDefaultChoosePet();

        if (mSelectTeamButtonList != null)
        {
            mSelectTeamButtonList.ChangeTeamButtonsStatus(mNowShowTeam);
        }

        if (mMonsterListBox != null)
        {
            mMonsterListBox.UpdateAllItem();
        }
    }

    /// <summary>
    /// Reloads the drag data for mNowShowTeam; teamNum is not read.
    /// </summary>
    private void ChangeTeamMember(int teamNum)
    {
        mListBoxDragController.SetData(GetPetInTeam(mNowShowTeam));
    }


    /// <summary>
    /// Set from the stage service. The team is only stored until mMonsterList exists, because
    /// ChangeTeam needs the wrappers.
    /// </summary>
    private void SetNowShowTeam(int teamNum)
    {
        mNowShowTeam = teamNum;
        if (mMonsterList != null)
        {
            ChangeTeam(mNowShowTeam);
        }
    }

    private void OnAddPet(PetData petData)
    {
        // Rebuilding reuses existing wrappers, so the current team keeps sharing objects with the
        // list.
        mIsNeedUpdate = true;
        mMonsterList = GetPlayerPetMonsterList();
    }

    /// <summary>
    /// A removed pet's wrapper is dropped from the rebuilt list, and the box is refilled the next
    /// time the monster list opens.
    /// </summary>
    private void OnRemovePet(int player_pet_id)
    {
        mIsNeedUpdate = true;
        mMonsterList = GetPlayerPetMonsterList();
    }

    /// <summary>
    /// Updates only the maximum label, and only once the monster list panel exists; the count
    /// warning state is recomputed at the next open.
    /// </summary>
    private void OnPetExpansion()
    {
        if (mPetMaxCountEditText != null)
        {
            mPetMaxCountEditText.Text = "/" + InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMaxPetCount;
        }
    }

    #endregion

}
