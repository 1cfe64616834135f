/*
 * Runs the battle screen's HUD. OnInit looks up child widgets and their companion components, sets
 * up the buttons by teaching mode, unlocked functions and arena or non-arena region, wires the
 * party list drag controller, and subscribes to BattleService events that OnCompDestroy
 * unsubscribes. Those events (members added, seat changes, special skill buffs, coop skill
 * readiness, RP changes) are mapped onto list slots, opponent panels and effect images. Public
 * calls such as PlayLargeEffect, PlaySpecialEffect and StartCoopSkill store one pending callback
 * in a field and hand the effect component an internal finish method that calls it later. A second
 * call before the first finishes therefore replaces the earlier callback.
 */
using UnityEngine;
using Cyterix;
using System;
using CyterixSTL;

/// <summary>
/// 戰鬥主UI元件
/// </summary>
public class BattleMainUIComp : AdvanceComponent
{
    // Event_SetUIVisible trigger indexes: All shows the whole battle UI, HeadBlood only the HP bars.
    public enum ControlType { All = 1, HeadBlood = 3 }
    /// <summary>
    /// Invoked by OnBattleEndShowFinish once the victory or defeat show ends. It is separate from
    /// the callback passed to PlayLargeEffect.
    /// </summary>
    public delegate void OnBattleEndShowFinishFunPtr();
    public OnBattleEndShowFinishFunPtr OnBattleEndShowFinishHandle;

    /// <summary>
    /// Each field below holds only one pending callback. Each PlayLargeEffect, PlaySpecialEffect or
    /// CanelSpecialEffect call overwrites its field, even with null.
    /// </summary>
    public delegate void OnPlayFinishFunPtr();
    private OnPlayFinishFunPtr OnLargeEffectPlayFinish;
    private OnPlayFinishFunPtr OnSpecialEffectPlayFinish;
    

    // Define ===================
    private Panel mUI;
    /// <summary>
    /// Holds the drag data for the member slots, one per list index. Its callbacks route taps and
    /// swaps back into this component.
    /// </summary>
    private ListBoxDragController mListBoxDragController;
    private LargeEffectUIComp mLargeEffectUIComp;
    private FormationUIComp mFormationComp;
    private SpecialEffectUIComp mSpecialEffectComp;
    
    
    
    /// <summary>
    /// Cursor item that follows a drag. OnItemDraged points it at the dragged pet.
    /// </summary>
    private BattleMember_ListItemComp mCursorComp;
    /// <summary>
    /// Indexed by seat minus one and filled by OnAddOpponent. Only the first MAX_OPPONENT_NUM seats
    /// get a panel.
    /// </summary>
    private OpponentHpApItemComp[] mOpponentComps;
    private BattleSightButtonComp[] mBattleSightButtonComps;
    private BossHpApItemComp mBossComp;
    // Region Button ===================
    private Button mAutoBtn;
    private Button mAccelerateBtn;
    private Button mItemBtn;
    private Button mMenuButton;
    private Image mArenaBuffEffectImage;
    // Region CoopSkill UI ==============
    private Panel mCoopSkillNormalUI;
    private CoopSkillNormalUIComp mCoopSkillNormalUIComp;
    private Panel mCoopSkillMagicUI;
    private CoopSkillMagicUIComp mCoopSkillMagicUIComp;
    /// <summary>
    /// Shown or hidden by SetCanUseCoopSkillBgVisible when BattleService reports that a coop skill
    /// can or can no longer be used.
    /// </summary>
    public Image mCanUseCoopSkillBg;
    /// <summary>
    /// Six RP-full images. Element i belongs to seat i+1, so elements 3 to 5 are the back seats 4
    /// to 6.
    /// </summary>
    public BaseUI[] mShowRpMaxEffectUI;
    /// <summary>
    /// Created on the first OnRpEffectChange call. It remembers the last coop type shown for seats
    /// 4 to 6, so the type animation replays only when the type changes.
    /// </summary>
    private CoopSkillType[] mBackSeatCoopSkillType;

    // Define ===================
    private static int MAX_BATTLE_MEMBER_NUM = 6;
    private static int MAX_OPPONENT_NUM = 3;

    public delegate void OnCoopSkillTimeUpFunPtr();
    public OnCoopSkillTimeUpFunPtr OnCoopSkillTimeUpHandle;

    // Property =========================
    private static BattleMainUIComp mInstance;
    /// <summary>
    /// Set in OnConstructor and not cleared anywhere here, so it keeps pointing at the last
    /// constructed component.
    /// </summary>
    public static BattleMainUIComp Instance
    {
        get
        {
            return mInstance;
        }
    }

    protected override void OnConstructor()
    {
        mInstance = this;
    }

    protected override void OnInit()
    {
        // Every child lookup below is relative to this panel, except the large-effect panel, which
        // comes from GuiService as a global widget.
        mUI = this.GetComponent<Panel>();

        // Init area effect UI
        var panel = (Panel)InstanceService<GuiService>.Instance.GetWidget("LargeEffectUI_Panel");// 壓UI
        mLargeEffectUIComp = panel.GetComponent<LargeEffectUIComp>();

        // Init formation UI
        panel = (Panel)mUI.GetChild("FormationUI_Panel");    // 進場UI
        mFormationComp = panel.GetComponent<FormationUIComp>();

        // Init special effect UI
        panel = (Panel)mUI.GetChild("SpecialEffectUI_Panel");// 特效UI
        mSpecialEffectComp = panel.GetComponent<SpecialEffectUIComp>();

        // Init buttons
        mAutoBtn = (Button)mUI.GetChild("Battle_BgPanel/Auto_Button");
        BaseUI tmpUI;
        mAutoBtn.OnMouseClick = OnAutoBtnClick;
        // The auto button starts enabled only outside teaching missions and only once the
        // autofighting function is unlocked. The block further down may still disable it.
        mAutoBtn.IsEnable = (!InstanceService<StageService>.Instance.IsTeachMission && InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.autofighting) );
        
        mAccelerateBtn = (Button)mUI.GetChild("Battle_BgPanel/Accelerate_Button");
        mAccelerateBtn.OnMousePress = OnAcceleratePress;
        mAccelerateBtn.IsEnable = ( !InstanceService<StageService>.Instance.IsTeachMission && InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.speedup));
        mMenuButton =  (Button)mUI.GetChild("Battle_BgPanel/Menu_Button");
        mMenuButton.OnMouseClick = OnMenuClick;
        
        // Arena battles show the opponent info panel, hide the friend button and show the
        // win-streak buff button. Other regions wire the item button instead, so mItemBtn stays
        // null in the arena.
        if (InstanceService<BattleContentService>.Instance.RegionalType == RegionalLevel.Arena)
        {
            // 顯示對戰玩家資訊面板
            InstanceService<GuiService>.Instance.TriggerGuiEvent("ArenaBattleOpponentInfo_Event", 1);

            tmpUI = mUI.GetChild("Battle_BgPanel/Friend_Button");
            tmpUI.IsVisible = false;

            var arenaBuffButton = (Button)mUI.GetChild("Battle_BgPanel/ArenaBuffButton");
            var keepWinText = (EditText)arenaBuffButton.GetChild("KeepWin_Image/KeepWin_Text");
            var keepWin = InstanceService<PlayerDataService>.Instance.SelfPlayerData.ArenaCWinCount;
            // A streak of 0 shows empty text and a streak of 3 shows "3".
            keepWinText.Text = (keepWin == 0) ? string.Empty : keepWin.ToString();
            arenaBuffButton.IsVisible = true;
            var buffs = InstanceService<ArenaService>.Instance.GetArenaWinBuffs();
            // The buff button reacts to press, release and exit only when there is a streak and at
            // least one buff. Otherwise it is disabled and mArenaBuffEffectImage stays null.
            if (keepWin > 0 && buffs != null && buffs.Length > 0)
            {
                mArenaBuffEffectImage = (Image)arenaBuffButton.GetChild("light_Image");
                mArenaBuffEffectImage.IsVisible = true;
                arenaBuffButton.OnMousePress = OnArenaBuffButtonPress;
                arenaBuffButton.OnMouseRelease = OnArenaBuffButtonRelease;
                arenaBuffButton.OnMouseExit = OnArenaBuffButtonExit;
            }
            else 
            {
                arenaBuffButton.IsEnable = false;
            }
        }
        else 
        {
            mItemBtn = (Button)mUI.GetChild("Battle_BgPanel/Item_Button");
            mItemBtn.OnMouseClick = OnItemBtnClick;
        }

        InstanceService<LayoutService>.Instance.LoadLayout("FrameUI", null, string.Empty);

        // With BattleService present and no TeachService, the auto button's focus mirrors AutoPlay
        // and the speed animation is synced. When a TeachService exists, all three buttons are
        // disabled, whatever was set above.
        if (!InstanceService<BattleService>.IsNull())
        {
            if (InstanceService<TeachService>.IsNull())
            {
                mAutoBtn.IsFocus = InstanceService<BattleService>.Instance.AutoPlay;
                PlayAccelerateBtnAction();
            }
            else
            {
                mAutoBtn.IsEnable = false;
                mAccelerateBtn.IsEnable = false;
                mMenuButton.IsEnable = false;
            }
        }

        
        BaseUI pcBattleMembersUI = mUI.GetChild("BattleMembers/BattleMember_Panel");
        mListBoxDragController = pcBattleMembersUI.GetComponent<ListBoxDragController>();

        ListBox pcMemberListBox = pcBattleMembersUI.GetChild("BattleMember_Listbox").GetComponent<ListBox>();
        mListBoxDragController.SetListBox(pcMemberListBox);

        // Creates MAX_BATTLE_MEMBER_NUM empty drag slots. OnAddBattleMember later fills them by
        // list index.
        mListBoxDragController.InitDragData(MAX_BATTLE_MEMBER_NUM);

        BaseUI pcFocus = pcBattleMembersUI.GetChild("FocusImage");
        mListBoxDragController.SetFocus(pcFocus);

        mCanUseCoopSkillBg = (Image)mUI.GetChild("BattleMembers/BattleMember_Panel/jo_s");
        // The literal 6 matches MAX_BATTLE_MEMBER_NUM, and child names use a 1-based suffix, so
        // element 0 is bat_maxskill01.
        mShowRpMaxEffectUI = new Image[6];
        for (int i = 0; i < mShowRpMaxEffectUI.Length; ++i)
        {
            mShowRpMaxEffectUI[i] = mUI.GetChild("BattleMembers/BattleMember_Panel/bat_maxskill0" + (i + 1));
        }

        BaseUI pcCursorUI = pcMemberListBox.GetChild("Cursor_ListItem");
        mCursorComp = pcCursorUI.GetComponent<BattleMember_ListItemComp>();
        mListBoxDragController.SetCursor(pcCursorUI);

        // These hooks carry drags, taps, swap requests and swap results from the list into the
        // handlers in this class.
        mListBoxDragController.OnItemDraged = OnItemDraged;
        mListBoxDragController.OnItemSelected = OnItemSelected;
        mListBoxDragController.OnItemWantSwap = OnItemWantSwap;
        mListBoxDragController.OnItemSwapResult = OnItemSwapResult;

        mOpponentComps = new OpponentHpApItemComp[MAX_OPPONENT_NUM];
        mBattleSightButtonComps = new BattleSightButtonComp[MAX_OPPONENT_NUM];
        var comps = mUI.GetChild("BattlefieldInfo_Panel/OpponentInfo_Panel");
        mBossComp = comps.GetChild("BossInfo_Panel").GetComponent<BossHpApItemComp>();
        // Opponent widgets use a 0-based suffix (Opponent0_Panel, BattleSight0_Button), matching
        // the array index.
        for (int count = 0; count < MAX_OPPONENT_NUM; count++)
        {
            mOpponentComps[count] = comps.GetChild("Opponent" + count + "_Panel").GetComponent<OpponentHpApItemComp>();
            mBattleSightButtonComps[count] = comps.GetChild("BattleSight" + count + "_Button").GetComponent<BattleSightButtonComp>();
        }

        mCoopSkillNormalUI = (Panel)InstanceService<LayoutService>.Instance.LoadLayout("CoopSkillNormalUI");
        mCoopSkillNormalUIComp = mCoopSkillNormalUI.GetComponent<CoopSkillNormalUIComp>();

        mCoopSkillMagicUI = (Panel)InstanceService<LayoutService>.Instance.LoadLayout("CoopSkillMagicUI");
        mCoopSkillMagicUIComp = mCoopSkillMagicUI.GetComponent<CoopSkillMagicUIComp>();

        // Each event added here must also be removed in OnCompDestroy. Otherwise BattleService
        // keeps calling into a destroyed component.
        if (!InstanceService<BattleService>.IsNull())
        {
            InstanceService<BattleService>.Instance.OnAddBattleMember += OnAddBattleMember;
            InstanceService<BattleService>.Instance.OnAddOpponent += OnAddOpponent;
            InstanceService<BattleService>.Instance.OnAddFriendPetHandle += OnAddFriendPetHandle;
            InstanceService<BattleService>.Instance.OnChangeSeat += OnChangeSeat;
            InstanceService<BattleService>.Instance.OnLaunchSpecialSkillBuff += OnLaunchSpecialSkillBuff;
            InstanceService<BattleService>.Instance.OnStopSpecialSkillBuff += OnStopSpecialSkillBuff;
            InstanceService<BattleService>.Instance.OnCanUseCoopSkillEffectHaldle += OnCanUseCoopSkillEffect;
            InstanceService<BattleService>.Instance.OnStopCoopSkillEffectHaldle += OnStopCoopSkillEffect;
            InstanceService<BattleService>.Instance.OnRpEffectChange += OnRpEffectChange;
        }

        // Runs after the drag controller is set up because it configures that controller.
        InitData();
    }

    protected override void OnUpdate(float dt)
    {
    }

    private void InitData()
    {
        // Turning off auto swap means a drop only requests a seat change through OnItemWantSwap.
        // The list itself swaps later, in OnChangeSeat, once BattleService confirms.
        mListBoxDragController.IsAutoSwap = false;
    }

    protected override void OnCompDestroy()
    {
        if (!InstanceService<BattleService>.IsNull())
        {
            InstanceService<BattleService>.Instance.OnAddBattleMember -= OnAddBattleMember;
            InstanceService<BattleService>.Instance.OnAddOpponent -= OnAddOpponent;
            InstanceService<BattleService>.Instance.OnAddFriendPetHandle -= OnAddFriendPetHandle;
            InstanceService<BattleService>.Instance.OnChangeSeat -= OnChangeSeat;
            InstanceService<BattleService>.Instance.OnLaunchSpecialSkillBuff -= OnLaunchSpecialSkillBuff;
            InstanceService<BattleService>.Instance.OnStopSpecialSkillBuff -= OnStopSpecialSkillBuff;
            InstanceService<BattleService>.Instance.OnCanUseCoopSkillEffectHaldle -= OnCanUseCoopSkillEffect;
            InstanceService<BattleService>.Instance.OnStopCoopSkillEffectHaldle -= OnStopCoopSkillEffect;
            InstanceService<BattleService>.Instance.OnRpEffectChange -= OnRpEffectChange;
        }
    }

    #region 場景切換過場動畫
    /// <summary>
    /// Wraps each object in a new DragData as userData. An empty list gives an empty list.
    /// </summary>
    private List<DragData> ConvertToDragData(List<object> memberList)
    {
        List<DragData> dataList = new List<DragData>();
        foreach (var member in memberList)
        {
            DragData data = new DragData();
            data.userData = member;
            dataList.Add(data);
        }
        return dataList;
    }

    private void OnTransitionStart()
    {
        mLargeEffectUIComp.TransitionStart();
    }

    private void OnTransitionEnd()
    {
        mLargeEffectUIComp.TransitionEnd();
    }
    #endregion

    #region 英雄拖放
    /// <summary>
    /// A null drag leaves the cursor showing its previous pet.
    /// </summary>
    private void OnItemDraged(DragData dragData, int index)
    {
        if (dragData != null)
        {
            BattlePetComp petComp = (BattlePetComp)dragData.userData;
            mCursorComp.ChangeData(petComp);
        }
    }
    /// <summary>
    /// Acts only on release, for a living pet that is not already using a skill. It raises the
    /// pet-selected event with the list index before UseSkill.
    /// </summary>
    private void OnItemSelected(DragData dragData, int index)
    {
        BattlePetComp petComp = (BattlePetComp)dragData.userData;
        if (dragData.itemState == DragItemState.release && petComp != null && !petComp.IsDead && !petComp.IsSkill)
        {
			GameUIEvent.OnPetSelected?.Invoke(petComp, index);

            petComp.UseSkill();

            // The button sound plays only when UseSkill actually left the pet in its skill state.
            if (petComp.IsSkill && !InstanceService<GameAudioService>.IsNull())
            {
                InstanceService<GameAudioService>.Instance.PlayEffectAudio("button_002");
            }
        }
    }

    
    #endregion

    #region 攻防位置交換
    private void OnAddBattleMember(BattlePetComp petComp)
    {
        // Opponent pets reaching this event are ignored here. Seat 1 goes to list index 0.
        if (petComp.Side == BattleSide.Self)
            mListBoxDragController.UpdateData(petComp, ConvertSeatIdxToDragIdx(petComp.SeatIdx));
    }

    private void OnAddOpponent(BattlePetComp petComp)
    {
        // A boss fills the boss panel and may also fill an opponent slot. Seats 1 to 3 give
        // offsets 0 to 2; seat 4 gives offset 3, which the range check skips.
        if (petComp.Side == BattleSide.Opponent)
        {
            if (petComp.IsBoss)
            {
                mBossComp.SetData(petComp);
            }
            int offset = ConvertSeatIdxToDragIdx(petComp.SeatIdx);
            if (offset >= 0 && offset < MAX_OPPONENT_NUM)
            {
                mOpponentComps[offset].SetData(petComp);
                mBattleSightButtonComps[offset].SetData(petComp);
            }
        }
    }

    private void OnAddFriendPetHandle(BattlePetComp petComp)
    {
    }

    /// <summary>
    /// Takes the pet at the drop target and asks BattleService to move it to the source seat. For
    /// example, dropping slot 0 onto slot 2 asks the pet at index 2 to take seat 1. The visible
    /// swap waits for OnChangeSeat.
    /// </summary>
    private void OnItemWantSwap(int sourceIdx, int targetIdx)
    {
        var dragData = mListBoxDragController.GetDragData(targetIdx);
        var petComp=(BattlePetComp)dragData.userData;
        if (!InstanceService<BattleService>.IsNull())
        {
            InstanceService<BattleService>.Instance.ChangeSeat(petComp, ConvertDragIdxToSeatIdx(sourceIdx));
        }
    }

    /// <summary>
    /// Only gives audio feedback. The data swap happens in OnChangeSeat.
    /// </summary>
    private void OnItemSwapResult(bool isSuccess, int fromIndex, int toIndex)
    {
        if (!InstanceService<GameAudioService>.IsNull())
        {
            var soundName = NameConvention.GetSwapSoundEffectName(isSuccess);
            InstanceService<GameAudioService>.Instance.PlayEffectAudio(soundName);
        }
    }

    private void OnChangeSeat(int sourceIdx, int targetIdx)
    {
        // BattleService signals a rejected seat change with both indexes set to -1. Any other pair
        // counts as success.
        bool isSuccess = !(sourceIdx == -1 && targetIdx == -1);

        if (!InstanceService<GameAudioService>.IsNull())
        {
            var soundName = NameConvention.GetSwapSoundEffectName(isSuccess);
            InstanceService<GameAudioService>.Instance.PlayEffectAudio(soundName);
        }

        // Seat indexes are 1-based, so the seat pair (1, 3) swaps list indexes 0 and 2.
        if (isSuccess)
            mListBoxDragController.ItemSwap(ConvertSeatIdxToDragIdx(sourceIdx), ConvertSeatIdxToDragIdx(targetIdx));
    }

    private int ConvertSeatIdxToDragIdx(int index)
    {
        // Values below 1 are clamped to seat 1, so seats 0 and -1 both map to index 0. Seat 3 maps
        // to index 2.
        if (index < 1)
            index = 1;  // 最小值1
        return index - 1;
    }

    private int ConvertDragIdxToSeatIdx(int index)
    {
        // Inverse of ConvertSeatIdxToDragIdx: a negative index becomes 0, and index 2 becomes seat
        // 3.
        if (index < 0)
            index = 0;
        return index + 1;
    }

    #endregion

    #region 特效

    #region 大型特效
    /// <summary>
    /// Opponent HP and AP bars hidden at battle end are shown again here, before the stored
    /// start-show callback runs.
    /// </summary>
    private void OnBattleStartShowFinish()
    {
        // 秀出怪物HP與AP
        foreach (OpponentHpApItemComp item in mOpponentComps)
        {
            item.Show();
        }
        OnLargeEffectPlayAnimFinish();
    }

    private void OnFormationEnd()
    {
        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.L0, "BattleMainUIComp => OnFormationEnd");
    }

    /// <summary>
    /// Victory and defeat finish through the public handle, not OnLargeEffectPlayFinish, so the
    /// callback stored by PlayLargeEffect for those types is not run on this path.
    /// </summary>
    private void OnBattleEndShowFinish()
    {
        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.L0, "BattleMainUIComp => OnBattleEndShowFinish");
        if( OnBattleEndShowFinishHandle != null )
            OnBattleEndShowFinishHandle(); 
    }

    private void OnBattleReportShowFinish()
    {
        OnLargeEffectPlayAnimFinish();
    }

    /// <summary>
    /// Runs whichever callback the latest PlayLargeEffect call stored, if there is one.
    /// </summary>
    private void OnLargeEffectPlayAnimFinish()
    {
        if (OnLargeEffectPlayFinish != null)
        {
            OnLargeEffectPlayFinish();
        }
    }

    private void OnSpecialEffectPlayAnimFinish()
    {
        if (OnSpecialEffectPlayFinish != null)
        {
            OnSpecialEffectPlayFinish();
        }
    }

    /// <summary>
    /// Releases BattleService's period lock before running the stored callback, so waiting battle
    /// flow can continue.
    /// </summary>
    private void OnMaxSkillPlayAnimFinish()
    {
        if (!InstanceService<BattleService>.IsNull())
        {
            InstanceService<BattleService>.Instance.IsPeriodLock = false;
        }
        OnLargeEffectPlayAnimFinish();
    }

    /// <summary>
    /// Victory and Failed hide the opponent bars, stop the formation effect, start the end show and
    /// hide all six RP-full images. Start types re-show the bars when done, and every other type
    /// just forwards to the stored callback.
    /// </summary>
    public void PlayLargeEffect(LargeEffectType type, BattlePetComp petComp = null, OnPlayFinishFunPtr callBack = null)
    {
        OnLargeEffectPlayFinish = callBack;
        if (type == LargeEffectType.Victory || type == LargeEffectType.Failed)
        {
            // 隱藏怪物HP與AP
            foreach (OpponentHpApItemComp item in mOpponentComps)
            {
                item.Hide(); 
            }
            mFormationComp.StopFormationEffect();

            mLargeEffectUIComp.ShowBattleEnd(type == LargeEffectType.Victory, OnBattleEndShowFinish);

            for (int i = 0; i < MAX_BATTLE_MEMBER_NUM; ++i)
                mShowRpMaxEffectUI[i].IsVisible = false;
        }
        else if (type == LargeEffectType.Start || type == LargeEffectType.StartNotFirstWave)
        {
            mLargeEffectUIComp.Play(type, petComp, OnBattleStartShowFinish);
        }
        else
        {
            mLargeEffectUIComp.Play(type, petComp, OnLargeEffectPlayAnimFinish);
        }
    }

    /// <summary>
    /// Overload for effects aimed at several targets. It always finishes through the stored
    /// callback.
    /// </summary>
    public void PlayLargeEffect(LargeEffectType type, BattlePetComp fromPetComp, BattlePetComp[] targetPetComps, OnPlayFinishFunPtr callBack = null)
    {
        OnLargeEffectPlayFinish = callBack;
        mLargeEffectUIComp.Play(type, fromPetComp, targetPetComps, OnLargeEffectPlayAnimFinish);
    }

    public void HideLargeEffect(LargeEffectType type, BattlePetComp petComp = null)
    {
        // Only MaxSkill has a hide path. Other types are ignored.
        switch (type)
        {
            case LargeEffectType.MaxSkill:
                mLargeEffectUIComp.HideMaxSkill(petComp);
                break;
            default:
                break;
        }
    }
    #endregion

    #region 小型特效
    private void OnLaunchSpecialSkillBuff(int skill_id, BattlePetComp petComp, bool isOpening)
    {
        // An opening buff shows its dialog without a finish callback. Otherwise the skill effect
        // plays.
        if (isOpening)
        {
            ShowSpecialEffectDialog(skill_id, petComp);
        }
        else 
        {
            PlaySpecialEffect(skill_id, petComp);
        }
    }

    private void OnStopSpecialSkillBuff(int skill_id, BattlePetComp petComp)
    {
        // Passes no callback, so any callback pending from PlaySpecialEffect is replaced by null.
        CanelSpecialEffect(skill_id, petComp);
    }

    public void PlaySpecialEffect(int skill_id, BattlePetComp petComp, OnPlayFinishFunPtr callBack = null)
    {
        OnSpecialEffectPlayFinish = callBack;
        mSpecialEffectComp.LaunchSpecialSkill(petComp, skill_id, OnSpecialEffectPlayAnimFinish);
    }

    public void ShowSpecialEffectDialog(int skill_id, BattlePetComp petComp) 
    {
        mSpecialEffectComp.ShowSpecialSkillDialog(petComp, skill_id);
    }

    /// <summary>
    /// Stores its callback in the same field as PlaySpecialEffect, so the two share one pending
    /// finish notification.
    /// </summary>
    public void CanelSpecialEffect(int skill_id, BattlePetComp petComp, OnPlayFinishFunPtr callBack = null)
    {
        OnSpecialEffectPlayFinish = callBack;
        mSpecialEffectComp.CanelSpecialEffect(petComp, skill_id, OnSpecialEffectPlayAnimFinish);
    }
    #endregion

    public void LockPetGrids()
    {
        // While locked, the drag controller holds the member grid.
        mListBoxDragController.IsLock = true;
    }

    public void UnLockPetGrids()
    {
        mListBoxDragController.IsLock = false;
    }

    public void CanelAllSelected()
    {
        // Clears the selected flag on every slot that has data, skipping empty ones, then
        // refreshes the list once.
        for (int i = 0; i < mListBoxDragController.GetDragDataCount(); i++)
        {
            DragData dragData = mListBoxDragController.GetDragData(i);
            if (dragData != null)
                dragData.isSelected = false;
        }
        mListBoxDragController.RefreashData();
    }
    #endregion

    #region 合體技能倒數
    public void StartCoopSkill(skill.row skillRow, BattlePetComp focusTarget, OnCoopSkillTimeUpFunPtr callback)
    {
        // The callback is stored before the type check, so a type other than normal or magic keeps
        // it but opens no countdown UI.
        var skillAtkType = skillRow.atk_type;
        OnCoopSkillTimeUpHandle = callback;
        if (skillAtkType == skill.SkillATKType.normal)
        {
            // If the component cached in OnInit is null, it is fetched again from the already
            // loaded layout.
            if (mCoopSkillNormalUIComp == null)
            {
                mCoopSkillNormalUIComp = mCoopSkillNormalUI.GetComponent<CoopSkillNormalUIComp>();
            }
            mCoopSkillNormalUI.IsVisible = true;
            mCoopSkillNormalUIComp.StartCoopSkill(focusTarget, CoopSkillTimeUp);
        }
        else if (skillAtkType == skill.SkillATKType.magic)
        {
            if (mCoopSkillMagicUIComp == null)
            {
                mCoopSkillMagicUIComp = mCoopSkillMagicUI.GetComponent<CoopSkillMagicUIComp>();
            }
            mCoopSkillMagicUI.IsVisible = true;
            mCoopSkillMagicUIComp.StartCoopSkill(skillRow, CoopSkillTimeUp);
        }
    }

    /// <summary>
    /// Both countdown components report expiry here, and the callback stored by StartCoopSkill is
    /// forwarded.
    /// </summary>
    public void CoopSkillTimeUp()
    {
        if (OnCoopSkillTimeUpHandle != null)
            OnCoopSkillTimeUpHandle();
    }

    public void CloseCoopSkill()
    {
        // Only the magic countdown is closed here. The normal coop skill UI is left as it is.
        mCoopSkillMagicUIComp.CloseCoopSkill();
    }
    #endregion

    #region 按鈕區
    private void OnAutoBtnClick(Button btn)
    {
        // Ignored without a battle or during dialogs. Otherwise it toggles AutoPlay and keeps the
        // button focus in sync with it.
        if (InstanceService<BattleService>.IsNull() || InstanceService<BattleService>.Instance.CurrentPeriodType == BattlePeriodType.Dialog) return;

        InstanceService<BattleService>.Instance.AutoPlay = !InstanceService<BattleService>.Instance.AutoPlay;
        mAutoBtn.IsFocus = InstanceService<BattleService>.Instance.AutoPlay;
        // Switching auto on also fires the friend ultra at once when it is available.
        if (InstanceService<BattleService>.Instance.AutoPlay && InstanceService<BattleService>.Instance.CanUseFriendUltra)
            InstanceService<BattleService>.Instance.UseFriendUltra();
    }

    private void OnAcceleratePress(Button btn)
    {
        // Each press asks BattleService to change speed, then replays the matching button
        // animation.
        if (InstanceService<BattleService>.IsNull()) return;
        InstanceService<BattleService>.Instance.AccelerateBattle();
        PlayAccelerateBtnAction();
    }

    private void OnMenuClick(Button btn)
    {
        // The menu stays closed during battle end, closing and dialog periods.
        if (InstanceService<BattleService>.IsNull() ||
            InstanceService<BattleService>.Instance.CurrentPeriodType == BattlePeriodType.BattleEnd ||
            InstanceService<BattleService>.Instance.CurrentPeriodType == BattlePeriodType.BattleClosing ||
            InstanceService<BattleService>.Instance.CurrentPeriodType == BattlePeriodType.Dialog)
        {
            return;
        }
        InstanceService<GuiService>.Instance.TriggerGuiEvent("BattleMenuUIVisible_Event", 1);
    }

    private void PlayAccelerateBtnAction()
    {
        if (mAccelerateBtn.IsEnable)
            mAccelerateBtn.PlayEffectAnimation(GuiState.SelfDefine2 + InstanceService<BattleService>.Instance.AccelerateRateIndex);
    }

    private void OnItemBtnClick(Button button)
    {
        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.L0, "BattleMainUIComp => OnItemBtnClick");
    }

    private void OnArenaBuffButtonPress(Button button)
    {
        // Pressing shows the buff tip and hides the glow. Release or leaving the button restores
        // both, so the tip closes even when the finger slides off.
        InstanceService<GuiService>.Instance.TriggerGuiEvent("ArenaBattleBuffTip_Event", 1);
        mArenaBuffEffectImage.IsVisible = false;
    }

    private void OnArenaBuffButtonRelease(Button button)
    {
        InstanceService<GuiService>.Instance.TriggerGuiEvent("ArenaBattleBuffTip_Event", 2);
        mArenaBuffEffectImage.IsVisible = true;
    }

    private void OnArenaBuffButtonExit(Button button)
    {
        InstanceService<GuiService>.Instance.TriggerGuiEvent("ArenaBattleBuffTip_Event", 2);
        mArenaBuffEffectImage.IsVisible = true;
    }
    #endregion

    #region 合體技能
    private void OnCanUseCoopSkillEffect()
    {
        SetCanUseCoopSkillBgVisible(true);
    }

    private void OnStopCoopSkillEffect()
    {
        SetCanUseCoopSkillBgVisible(false);
    }

    private void SetCanUseCoopSkillBgVisible(bool isVisible)
    {
        // Acts only on an actual change. Back-seat images (elements 3 to 5) play SelfDefine2 when
        // it shows and SelfDefine1 when it hides.
        if (mCanUseCoopSkillBg.IsVisible != isVisible)
        {
            mCanUseCoopSkillBg.IsVisible = isVisible;
            for (int i = 3; i < mShowRpMaxEffectUI.Length; ++i)
            {
                mShowRpMaxEffectUI[i].PlayEffectAnimation(isVisible ? GuiState.SelfDefine2 : GuiState.SelfDefine1);
            }
        }
    }
    
    private void OnRpEffectChange(int seatIdx, bool isRpFull, CoopSkillType coopSkillType)
    {
        // Each back seat starts at NotCoopSkill, so the first full RP with a real coop type always
        // plays its animation.
        if (mBackSeatCoopSkillType == null)
        {
            mBackSeatCoopSkillType = new CoopSkillType[3] { CoopSkillType.NotCoopSkill, CoopSkillType.NotCoopSkill, CoopSkillType.NotCoopSkill };
        }
        // seatIdx is 1-based and only seats 4 to 6 record a type, at elements 0 to 2. For example,
        // seat 5 turning full with Magic stores Magic at element 1 and plays SelfDefine4 on image
        // 4. The stored type is not reset when RP drops, so a refill of the same type does not
        // replay.
        if ((seatIdx > 3) && isRpFull && (coopSkillType != mBackSeatCoopSkillType[seatIdx - 4]))
        {
            mBackSeatCoopSkillType[seatIdx - 4] = coopSkillType;
            switch (coopSkillType)
            {
                case CoopSkillType.Magic:
                {
                    mShowRpMaxEffectUI[seatIdx - 1].PlayEffectAnimation(GuiState.SelfDefine4);
                    break;
                }
                case CoopSkillType.Physical:
                {
                    mShowRpMaxEffectUI[seatIdx - 1].PlayEffectAnimation(GuiState.SelfDefine5);
                    break;
                }
                case CoopSkillType.Cure:
                {
                    mShowRpMaxEffectUI[seatIdx - 1].PlayEffectAnimation(GuiState.SelfDefine6);
                    break;
                }
            }
        }
        // Visibility follows RP fullness for every seat, front or back, and is only written when
        // it differs.
        if (mShowRpMaxEffectUI[seatIdx - 1].IsVisible != isRpFull)
        {
            mShowRpMaxEffectUI[seatIdx - 1].IsVisible = isRpFull;
        }
    }
    #endregion
}
