/*
 * Drives one battle-roster list cell that shows a single battle pet's state: its icon, HP text and
 * bar, rage bar, buff and debuff icons, skill-ready marker and death state. It also turns button
 * and mouse input into drag states that it hands back to the owning list item. OnConstructor
 * caches the child UI nodes. The list item then calls OnRefreshData with a DragData whose userData
 * is the pet; the cell unhooks from the previous pet, hooks the new pet's events through
 * PetEventControl and redraws everything. After that, the pet's events update single widgets in
 * place. OnUpdate runs the clear-timer dial each frame while a back-seat pet has buffs.
 */
using CyterixSTL;
using Cyterix;
using UnityEngine;
using System.Collections;

public class BattleMember_ListItemComp : AdvanceComponent
{
    /// <summary>
    /// Pixel width given to each character of the max-HP text; SetupTextPos uses it to lay out the
    /// HP labels.
    /// </summary>
    private int MAX_HP_WORD_SIZE = 13;
    public BattleMember_ListItemComp()
    {
    }
    /// <summary>
    /// Runs once and caches every child node the handlers use. Later code assumes mUI, mMonsterImg,
    /// mSkillOkPanel and the buff lists are already set, so this must run before any refresh or pet
    /// event.
    /// </summary>
    protected override void OnConstructor()
    {            
         mTrigger = GetComponent<Button>();
         mTrigger.OnMouseRelease = OnButtonRelease;
         mTrigger.OnMousePress = OnButtonPress;
         mTrigger.OnMouseEnter += OnMouseEnter;
         mTrigger.OnMouseExit = OnButtonExit;

         mUI = mTrigger;
         mPetIconImage = (Cyterix.Image)mUI.GetChild("MonsterHead");
         mPetIconComp = mUI.GetChild("MonsterHead").GetComponent<PetIconComp>();
         mMonsterImg = mUI.GetChild("MonsterHead/Pet_Image") as Cyterix.Image;
         mMonsterImg.PlayEffectAnimation(GuiState.Play);
         mMaxHpText = mUI.GetChild("HP_ProgressBar/HpMax_text") as EditText;
         mNowHpText = mUI.GetChild("HP_ProgressBar/HpNow_text") as EditText;
         // Called here so the labels get an offset before the first SetShowData, which calls it
         // again after writing the HP texts.
         SetupTextPos();

         mRpBar = mUI.GetChild("RageBar_Bg/RageBar_Img") as Cyterix.Image;
         if (mRpBar != null)
         {
             // Only y is set, so the full rage mask is (0, 48); GetRpBarMaskUV scales this vector,
             // so only the y extent follows the rate.
             mFullMaskUV.y = 48;
         }
         mSkillOkPanel = mUI.GetChild("MonsterHead/skillok");
         mListItem = GetComponent<ListItem>();
         if (mListItem != null)
         {
             // The owning list pushes DragData into this cell through this callback, which is the
             // entry point that binds a pet.
             mListItem.OnRefreshData = this.OnRefreshData;
         }
         // The lists start empty and are rebuilt by CheckNowBuffState, or added to by OnAddBuff.
         mBuffList = new List<BaseBattleBuff>();
         mDebuffList = new List<BaseBattleBuff>();

         var hp_progress_node = mUI.GetChild("HP_ProgressBar");
         if (hp_progress_node != null)
         {
             mHpProgressBar = hp_progress_node.GetComponent<DuoSmoothProgressBar>();

             // Overrides the position, size and texture of the HP bar's frame and background
             // images. This assumes both children exist whenever the HP_ProgressBar node does.
             Image frame_im = (Image)(hp_progress_node.GetChild("Bar_0/FrameImage"));
             frame_im.TexturePackName = "ui_bat";
             frame_im.TextureFrameName = "bg_bar.png";
             frame_im.Pos = new Vector2(-2, -2);
             frame_im.Size = new Vector2(188, 14);

             Image bg_im = (Image)(hp_progress_node.GetChild("Bar_0/BgImage"));
             bg_im.Pos = new Vector2(-2, -2);
             bg_im.Size = new Vector2(184, 12);
             bg_im.Color = new Color(0.0f,0.1f,0.1f);
         }


         // Only cells with no ListItem, or with list index 3 or higher, subscribe to the
         // coop-skill stop event and set up the clear-timer dial. Lower-index cells leave
         // mClearTimer null, so SetTimerAngle and the timer hides skip it.
         if ((mListItem == null)||(mListItem.Index >= 3))
         {
             InstanceService<BattleService>.Instance.OnStopCoopSkillEffectHaldle += OnStopCoopSkillEffectHaldle;
             // The node returned by triggering the event is kept as the timer root, and its
             // fade-out finish is routed to OnClearTimerPlayAnimFinish.
             mClearTimer = mUI.TriggerGuiEvent("Clear_Timer_Event", 2);
             if (mClearTimer != null)
             {
                 mClearTimer.OnPlayAnimationFinish = this.OnClearTimerPlayAnimFinish;
                 mClearTimerBar01 = (Image)mClearTimer.GetChild("clearbar01");
                 mClearTimerBar02 = (Image)mClearTimer.GetChild("clearbar02");
                 mClearTimerBg01 = (Image)mClearTimer.GetChild("clearbg01");
             }
         }
    }
    /// <summary>
    /// Subscribes to global mouse movement so a drag can start after the pointer leaves the button.
    /// OnCompDestroy removes the same handler, so the input service never calls back into a
    /// destroyed cell.
    /// </summary>
    protected override void OnInit()
    {
        if (!InstanceService<InputService>.IsNull())
        {
            InstanceService<InputService>.Instance.OnMouseMoved += OnMouseMoved;
        }
    }
    protected override void OnCompDestroy()
    {
        if (!InstanceService<InputService>.IsNull())
        {
            InstanceService<InputService>.Instance.OnMouseMoved -= OnMouseMoved;
        }
    }
    /// <summary>
    /// The dial only advances while IsCountDownDebuff holds, meaning a back-seat pet with a
    /// non-empty buff collection.
    /// </summary>
    protected override void OnUpdate(float dt)
    {        
        if (IsCountDownDebuff())
        {
            UpdateClearTimer();
        }
    }
    /////////////////////////////////////////////////////////////////////////////////////////
    //事件回調
    /////////////////////////////////////////////////////////////////////////////////////////
       
    void OnButtonPress(Button btn)
    {
        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Normal, "BattleMainUIComp => OnButtonPress : Hold Button");
        if (!InstanceService<InputService>.IsNull())
        {
            if (Application.isMobilePlatform)
            {
                mPressPos = InstanceService<InputService>.Instance.GetTouchPosition();
            }
            else
            {
                mPressPos = InstanceService<InputService>.Instance.MousePosition;
            }
        }
        if (mDragData.userData != null)
        {
            mDragData.itemState = DragItemState.release;            
        }       
    }
    /// <summary>
    /// A drag starts only when the item is armed, the pet allows seat drops and the squared
    /// distance from the press point exceeds mMinStartDragSqr. With 100, a move of (6, 8) gives 36
    /// + 64 = 100, which does not start a drag; (6, 9) gives 117, which does.
    /// </summary>
    void OnMouseMoved(int index, Vector2 pos)
    {
        Vector2 delta_pos = pos - mPressPos;

        if ((mDragData.itemState == DragItemState.release) && (mPetComp.IsCanDropSeat) && (delta_pos.sqrMagnitude > mMinStartDragSqr))
        {
            mDragData.itemState = DragItemState.be_drag;
            ItemExecute();
        }
    }
    /// <summary>
    /// A release that never turned into a drag counts as a click. It marks the data selected and
    /// reports it.
    /// </summary>
    void OnButtonRelease(Button btn)
    {
        if (mDragData.itemState == DragItemState.release)
        {
            mDragData.isSelected = true;            
            ItemExecute();
        }
    }        
    void OnMouseEnter()
    {
    }

    /// <summary>
    /// While another item is being dragged (wait_drag), hovering this cell moves it to hang_on. The
    /// move is blocked when the immovable overlay exists and is visible, which OnRefreshData
    /// arranges when a seat swap is not allowed.
    /// </summary>
    void OnMouseEnter(Button btn = null)
    {
        if (mDragData.itemState == DragItemState.wait_drag)
        {
            if ((mImmovable == null) || (!mImmovable.IsVisible))
            {
                mDragData.itemState = DragItemState.hang_on;
                ItemExecute();
            }
        }
    }

    /// <summary>
    /// Leaving the cell while hovered returns it to wait_drag and reports the change, which undoes
    /// OnMouseEnter.
    /// </summary>
    void OnButtonExit(Button btn)
    {
        if (mDragData.itemState == DragItemState.hang_on)
        {
            mDragData.itemState = DragItemState.wait_drag;
            ItemExecute();
        }
    }
    /// <summary>
    /// Stamps the current pet into the shared drag data before handing it to the list item, so the
    /// receiver always sees this cell's pet.
    /// </summary>
    void ItemExecute()
    {
        mDragData.userData = mPetComp;
        mListItem.ItemExecute(mDragData);
    }

    /// <summary>
    /// Binds the cell to new data. A null userData is ignored. A null pet hides the cell and
    /// unhooks the old pet. Otherwise it unhooks the old pet, hooks the new one and rebuilds the
    /// buff state, visuals and drag overlay. Unhooking before reassigning mPetComp is required, or
    /// the old pet's events would keep driving this cell.
    /// </summary>
    void OnRefreshData(System.Object userData)
    {
        if (userData == null) return;

        mDragData = (DragData)userData;

        BattlePetComp petComp = (BattlePetComp)mDragData.userData;

        if (petComp == null)
        {
            mUI.IsVisible = false;
            if (mPetComp != null)
            {
                PetEventControl(false);
            }
            mPetComp = petComp;            
        }
        else
        {
            if (mPetComp != null)
            {                
                PetEventControl(false);                                
            }
            mPetComp = petComp;

            PetEventControl(true);

            // Front-seat pets, and pets with no longest-running debuff, get the item panel event
            // with id 2; the others get the clear-timer event with id 1.
            if ((mPetComp.Seat == BattleSeat.Type.Front) || (mPetComp.MostTimeDeBuff == null))
            {
                mUI.TriggerGuiEvent(mUI.name + "_Item_Panel_Event", 2);
            }
            else
            {
                mUI.TriggerGuiEvent("Clear_Timer_Event", 1);
            }

            // The lists are rebuilt from the pet before OnBuffStateChange starts cycling the
            // icons, so leftovers from the previous pet are never shown.
            CheckNowBuffState();
            OnBuffStateChange();                                    
          
            mUI.IsVisible = true;
            SetShowData();
            if (petComp.Seat == BattleSeat.Type.Front)
            {
                mSkillOkPanel.IsVisible = petComp.IsWantUseSkill;
            }
            else
            {                
                mSkillOkPanel.IsVisible = false;
            }
            
            // While some item is being dragged, asks BattleService whether this pet can take the
            // dragged pet's seat index and sends the result as event id 2 (allowed) or 1 (not
            // allowed). The overlay image is looked up only the first time a swap is refused.
            if (mDragData.itemState == DragItemState.wait_drag)
            {
                bool st = false;
                st = InstanceService<BattleService>.Instance.IsCanChangeSeat(mPetComp, ((BattlePetComp)mDragData.nowDrag).SeatIdx);

                mUI.TriggerGuiEvent("Immovable_Event",  st ? 2 : 1);

                if ((mImmovable == null) && (!st))
                {
                    mImmovable = (Image)mUI.GetChild("Immovable");
                }
            }
            else
            {
                mUI.TriggerGuiEvent("Immovable_Event", 2);
            }
            

            // A selected item that has returned to the normal state is reported again, so the list
            // sees the selection for the newly bound pet.
            if ((mDragData.isSelected) && (mDragData.itemState == DragItemState.normal))
            {
                ItemExecute();                
            }
        }
    }


    /// <summary>
    /// Swaps the pet and redraws without touching event subscriptions, so the new pet's events are
    /// not hooked by this path.
    /// </summary>
    public void ChangeData(BattlePetComp petComp)
    {
      mPetComp = petComp;  
      SetShowData();
    }
    

    /// <summary>
    /// Redraws the whole cell from mPetComp. A pet with no PetData is shown as an empty front or
    /// back slot, with the icon hidden and the casting bar and clear effect reset; it returns
    /// before any HP or death drawing.
    /// </summary>
    void SetShowData()
    {
        if (mPetComp.PetData == null)
        {
            if (mPetComp.Seat == BattleSeat.Type.Front)
            {
                mUI.PlayEffectAnimation(GuiState.EmptyFront);
            }
            else
            {
                mUI.PlayEffectAnimation(GuiState.EmptyBack);
            }            
            mPetIconImage.IsVisible = false;

            updateRageMaxUI();

            mUI.TriggerGuiEvent("Clear_Effect_Event", 2);

            mMonsterImg.PlayEffectAnimation(GuiState.Play);

            mUI.TriggerGuiEvent("UltraSkillCastingBar_Event", 2);

            return;            
        }
        mUI.PlayEffectAnimation(GuiState.NormalSet);
        if (mPetIconImage != null)
        {
            mPetIconImage.IsVisible = true;
        }        
        mPetIconComp.SetPetInfo(mPetComp.PetData.PetRow, false);
        if (mMaxHpText != null)
        {
            mMaxHpText.Text = "/" + mPetComp.MaxHP;
        }
        if (mNowHpText != null)
        {
            mNowHpText.Text = mPetComp.Hp.ToString();
        }
        
        SetupTextPos();

        // The rage bar shows the casting progress while the pet wants to use its skill, and the
        // energy percent otherwise. The casting-bar style event fires only when that mode changes.
        OnUltraSkillCastingRateChange(mPetComp.IsWantUseSkill ? mPetComp.SkillCastingRate : mPetComp.EnergyPercent, mPetComp.IsWantUseSkill);

        updateRageMaxUI();
        if(mPetComp.IsSkill)
        {
             InstanceService<BattleService>.Instance.RpEffectChange(mPetComp.SeatIdx, false);
        }

        // The death event and mIsDeadUI are synced to the pet here, so later hits only re-run the
        // death visuals if both already agree.
        mUI.TriggerGuiEvent("Dead_Event", mPetComp.IsDead ? 1 : 2);
        mIsDeadUI = mPetComp.IsDead;
        mMonsterImg.PlayEffectAnimation(mPetComp.IsDead ? GuiState.Dead : (mPetComp.IsAttacking ? GuiState.Idle : GuiState.Play));        
        if (mHpProgressBar != null)
        {
            mHpProgressBar.SetBarInitData(mPetComp.MaxHP, mPetComp.Hp);
        }

        // A clear effect still on screen is hidden once the pet no longer qualifies for the
        // countdown.
        if ((mClearEffectPanel != null) && (mClearEffectPanel.IsVisible))
        {
            if (!IsCountDownDebuff())
            {
                mClearEffectPanel.IsVisible = false;
            }
        }
    }
    /// <summary>
    /// Returns a zero mask when energy is zero; otherwise it scales the full mask by the energy
    /// percent, so 0.5 gives (0, 24).
    /// </summary>
    Vector2 GetRpBarMaskUV()
    {
        Vector2 rv = Vector2.zero;
        if (mPetComp.EnergyValue != 0)
        {
            rv = mFullMaskUV * mPetComp.EnergyPercent;
        }
        return rv;
    }
    /// <summary>
    /// Used by UpdateRpBar. With a rate of 0.25 the mask is (0, 12).
    /// </summary>
    Vector2 GetRpBarMaskUV(float rate)
    {
        return mFullMaskUV * rate;
    }
    bool IsCountDownDebuff()
    {
        return (mPetComp != null) && (mPetComp.Seat == BattleSeat.Type.Back) && (mPetComp.BuffList != null) && (mPetComp.BuffList.Count > 0);
    }
    /// <summary>
    /// Filters out formation, special-skill and arena-win buffs and buffs with no icon type, the
    /// same filter CheckNowBuffState uses. It then shows the gain animation and appends the buff.
    /// The gain panel is found lazily after its event fires, and its finish callback restarts icon
    /// cycling through OnBuffStateChange.
    /// </summary>
    void OnAddBuff(BaseBattleBuff battleBuff)
    {
        buff_group.IconType icon_type = buff_group.IconType.None;
        if (battleBuff.BuffGroupRow != null)
        {
            icon_type = battleBuff.BuffGroupRow.icon_type;
        }

        if (IsFormationBuff(battleBuff) || IsSpecialSkillBuff(battleBuff) || IsArenaWinBuff(battleBuff) || (icon_type.Equals(buff_group.IconType.None)))
        {
            return;
        }

        if (mGetBuffPanel == null)
        {
            mUI.TriggerGuiEvent("GetBuff_Event", 2);
            mGetBuffPanel = (Panel)mUI.GetChild("GetBuff_Panel");
            if (mGetBuffPanel != null)
            {
                mGetBuffPanel.OnPlayAnimationFinish = OnGetBuffAnimationFinish;
                mGetBuffImg = (Image)mGetBuffPanel.GetChild("buff");
            }            
        }

        // Debuffs play the Idle state and buffs the Play state on the same gain panel, after the
        // shared icon frame is set.
        if (battleBuff.BuffRow.IsDeBuff)
        {            
            mGetBuffImg.TextureFrameName = NameConvention.GetBuffTextureFreamName(battleBuff.BuffGroupRow.icon_type, battleBuff.BuffRow.IsDeBuff);
            mDebuffList.Add(battleBuff);          
            mGetBuffPanel.PlayEffectAnimation(GuiState.Idle);
        }
        else
        {            
            mGetBuffImg.TextureFrameName = NameConvention.GetBuffTextureFreamName(battleBuff.BuffGroupRow.icon_type, battleBuff.BuffRow.IsDeBuff);
            mBuffList.Add(battleBuff);
            mGetBuffPanel.PlayEffectAnimation(GuiState.Play);
        }
       
    }
    /// <summary>
    /// Rebuilds the lists and compares the debuff count before and after. When the last debuff
    /// disappears from a non-front pet, it plays the clear effect and hides the timer dial; in
    /// every other case it simply refreshes the cycling icons.
    /// </summary>
    void OnRemoveBuff(BaseBattleBuff battleBuff)
    {                
        var prev_count = mDebuffList.Count;
        CheckNowBuffState();
        if ((prev_count != 0) && (mDebuffList.Count == 0))
        {
            if (mPetComp.Seat != BattleSeat.Type.Front)
            {
                mUI.TriggerGuiEvent("Clear_Effect_Event", 1);
                if (mClearEffectPanel == null)
                {
                    mClearEffectPanel = (Panel)mUI.GetChild("Clear_Effect");
                    mClearEffectPanel.OnPlayAnimationFinish = OnClearEffectPlayAnimationFinish;
                }
                if (mClearTimer != null)
                {
                    mClearTimer.IsVisible = false;
                }
            }
        }
        else
        {
            OnBuffStateChange();
        }
    }
    void OnReadyUseSkill()
    {
        mSkillOkPanel.IsVisible = true;
    }
    /// <summary>
    /// Shows the skill-ready marker and switches the rage bar to casting mode at the pet's current
    /// casting rate.
    /// </summary>
    void OnWantUseSkill()
    {
        mSkillOkPanel.IsVisible = true;
        OnUltraSkillCastingRateChange(mPetComp.SkillCastingRate, true);
    }
    /// <summary>
    /// mIsCastingStyle caches the last style sent, so the casting-bar event fires only on a
    /// transition: event id 1 when entering casting and 2 when leaving it. The bar is updated on
    /// every call.
    /// </summary>
    void OnUltraSkillCastingRateChange(float rate, bool isCasting)
    {
        if (isCasting != mIsCastingStyle)
        {
            mUI.TriggerGuiEvent("UltraSkillCastingBar_Event", isCasting ? 1 : 2);
            mIsCastingStyle = isCasting;
        }

        UpdateRpBar(rate);
    }

    void OnAttack()
    {
        mMonsterImg.PlayEffectAnimation(GuiState.Idle);
    }
    void OnLazy(BattlePetComp petComp)
    {
        mMonsterImg.PlayEffectAnimation(GuiState.Idle);
    }
    void OnDefend(bool isLaunched)
    {
        mMonsterImg.PlayEffectAnimation(GuiState.Idle);
    }
    /// <summary>
    /// Rewrites both HP labels and resets the HP bar to the new maximum and current HP, instead of
    /// animating a delta.
    /// </summary>
    void OnMaxHpChange()
    {
        if (mNowHpText != null)
        {
            mNowHpText.Text = mPetComp.Hp.ToString();
        }
        if (mMaxHpText != null)
        {
            mMaxHpText.Text = "/" + mPetComp.MaxHP;
        }
        if (mHpProgressBar != null)
        {
            mHpProgressBar.SetBarInitData(mPetComp.MaxHP, mPetComp.Hp);
        }
    }
    void OnAttackFinish()
    {
        mMonsterImg.PlayEffectAnimation(GuiState.Play);
    }
    
    /// <summary>
    /// Coroutine that yields once, sets mIsClearTimerPlaying so UpdateClearTimer stops moving the
    /// dial, and plays the fade-out. OnClearTimerPlayAnimFinish clears the flag.
    /// </summary>
    IEnumerator CloseTimer()
    {
        yield return mIsClearTimerPlaying;
        mIsClearTimerPlaying = true;
        if (mClearTimer != null)
        {
            mClearTimer.PlayEffectAnimation(GuiState.ClearTimerFadeOut);
        }
    }

    void OnGetBuffAnimationFinish(GuiState state)
    {
        OnBuffStateChange();
    }
    /// <summary>
    /// Rebuilds both lists from the pet's buff collection, dropping the same categories OnAddBuff
    /// ignores. A dead pet ends with both lists empty.
    /// </summary>
    void CheckNowBuffState()
    {                
        mBuffList.Clear();
        mDebuffList.Clear();
        if (!mPetComp.IsDead)
        {
            foreach (var buff in mPetComp.BuffList.Values)
            {
                buff_group.IconType icon_type = buff_group.IconType.None;
                if (buff.BuffGroupRow != null)
                {
                    icon_type = buff.BuffGroupRow.icon_type;
                }
                if (IsFormationBuff(buff) || IsSpecialSkillBuff(buff) || IsArenaWinBuff(buff) || (icon_type.Equals(buff_group.IconType.None)))
                {
                    continue;
                }
                else if (buff.BuffRow.IsDeBuff)
                {
                    mDebuffList.Add(buff);
                }
                else
                {
                    mBuffList.Add(buff);
                }
            }
        }           
    }
    /// <summary>
    /// Starts the debuff icon cycle when there are debuffs, and otherwise fires the debuff and
    /// timer events with id 2. PlayBuff handles the empty buff case itself.
    /// </summary>
    void OnBuffStateChange()
    {
        if (mDebuffList.Count > 0)
        {                        
            PlayDebuff();
        }
        else
        {
            mUI.TriggerGuiEvent("Debuff_Img_Event", 2);
            mUI.TriggerGuiEvent("Clear_Timer_Event", 2);
        }

        if (mBuffList.Count >= 0)
        {            
            PlayBuff();
        }
        else
        {
            mUI.TriggerGuiEvent("Buff_Img_Event", 2);
        }
    }
    /// <summary>
    /// Pre-increments, then wraps the index. With three debuffs and the index at 0, the first icon
    /// shown is index 1, then 2, then 0. Each finished Play animation calls back through
    /// OnDebuffAnimationFinish to advance to the next icon.
    /// </summary>
    void PlayDebuff()
    {
        ++mNowDebuffIndex;
        if (mNowDebuffIndex >= mDebuffList.Count)
        {
            mNowDebuffIndex = 0;
        }

        mUI.TriggerGuiEvent("Debuff_Img_Event", 1);
        if (mDebuff == null)
        {
            mDebuff = (Image)mUI.GetChild("Debuff_Img");
            mDebuff.OnPlayAnimationFinish = OnDebuffAnimationFinish;
        }
        mDebuff.TextureFrameName = NameConvention.GetBuffTextureFreamName(mDebuffList[mNowDebuffIndex].BuffGroupRow.icon_type, mDebuffList[mNowDebuffIndex].BuffRow.IsDeBuff);
        mDebuff.PlayEffectAnimation(GuiState.Play);
    }
    /// <summary>
    /// The cycle continues only after a Play animation and while debuffs remain; any other state,
    /// or an empty list, fires the debuff image event with id 2.
    /// </summary>
    void OnDebuffAnimationFinish(GuiState state)
    {
        if ((GuiState.Play == state) && (mDebuffList.Count > 0))
        {
            PlayDebuff();
        }
        else
        {
            mUI.TriggerGuiEvent("Debuff_Img_Event", 2);
        }              
    }
    /// <summary>
    /// Clears the playing flag so the dial can update again. After the fade-out specifically, it
    /// shows the clear effect and hides the timer root.
    /// </summary>
    void OnClearTimerPlayAnimFinish(GuiState state)
    {
        mIsClearTimerPlaying = false;
        if (GuiState.ClearTimerFadeOut == state)
        {
            mUI.TriggerGuiEvent("Clear_Effect_Event", 1);
            if (mClearEffectPanel == null)
            {
                mClearEffectPanel = (Panel)mUI.GetChild("Clear_Effect");
                mClearEffectPanel.OnPlayAnimationFinish = OnClearEffectPlayAnimationFinish;
            }
            if (mClearTimer != null)
            {
                mClearTimer.IsVisible = false;
            }
        }
    }
    /// <summary>
    /// Once the clear effect finishes with no debuffs left, both the debuff image and clear effect
    /// events are sent id 2.
    /// </summary>
    void OnClearEffectPlayAnimationFinish(GuiState state)
    {
        if (mDebuffList.Count == 0)
        {
            mUI.TriggerGuiEvent("Debuff_Img_Event", 2);
            mUI.TriggerGuiEvent("Clear_Effect_Event", 2);
        }
    }
    void UpdateClearTimer()
    {
        // Skips the update when the pet has no longest-running debuff, or while the fade-out
        // coroutine owns the dial.
        if ((mPetComp.MostTimeDeBuff == null) || (mIsClearTimerPlaying)) return;

        CalculateTimerAngle();

        SetTimerAngle();
    }
    /// <summary>
    /// Turns elapsed time into degrees. With 9 of 12 seconds left, (1 - 0.75) * 360 = 90; with 3
    /// left, (1 - 0.25) * 360 = 270. The int cast truncates fractions.
    /// </summary>
    void CalculateTimerAngle()
    {
        var time = mPetComp.MostTimeDeBuff.DestoryCountdownTime;
        var max_time = mPetComp.MostTimeDeBuff.DestoryTime;
        mTargetAngle = (int)((1f - time / max_time) * 360);
    }
    /// <summary>
    /// Draws the dial with two half bars. At 90 degrees both bars are visible, bar02 stays at zero,
    /// bar01 is rotated to z = 90 and the background layer is 128. At 270 degrees bar01 is hidden,
    /// bar02 is rotated to z = -90 and the layer is 132.
    /// </summary>
    void SetTimerAngle()
    {
        if (mClearTimerBar01 != null)
        {
            Vector3 rotation = Vector3.zero;
            if (mTargetAngle <= 180)
            {
                mClearTimerBar02.IsVisible = true;
                mClearTimerBar01.IsVisible = true;
                mClearTimerBar02.Rotation = rotation;
                rotation.z = 180 - mTargetAngle;
                mClearTimerBar01.Rotation = rotation;
                mClearTimerBg01.TransparentLayer = 128;
            }
            else
            {
                mClearTimerBar01.IsVisible = false;
                mClearTimerBar02.IsVisible = true;
                rotation.z = 180 - mTargetAngle;
                mClearTimerBar02.Rotation = rotation;
                mClearTimerBg01.TransparentLayer = 132;
            }
        }
    }

    void OnBuffAnimationFinish(GuiState state)
    {
        PlayBuff();
    }
    /// <summary>
    /// Mirrors PlayDebuff for positive buffs, but checks for an empty list first. It pre-increments
    /// and wraps the index, picks the icon, and chains the next icon from the image's animation
    /// finish.
    /// </summary>
    void PlayBuff()
    {
        if ((mBuffList == null) || (mBuffList.Count == 0))
        {
            mUI.TriggerGuiEvent("Buff_Img_Event", 2);
            return;
        }

        ++mNowBuffIndex;
        if(mNowBuffIndex >= mBuffList.Count)
        {
            mNowBuffIndex = 0;
        }
        var buff = mBuffList[mNowBuffIndex];

        mUI.TriggerGuiEvent("Buff_Img_Event", 1);
        if (mBuff == null)
        {
            mBuff = (Image)mUI.GetChild("Buff_Img");
            if (mBuff != null)
            {
                mBuff.OnPlayAnimationFinish = OnBuffAnimationFinish;
            }            
        }
        mBuff.TextureFrameName = NameConvention.GetBuffTextureFreamName(buff.BuffGroupRow.icon_type, buff.BuffRow.IsDeBuff);

        mBuff.PlayEffectAnimation(GuiState.Play);
    }
    void OnBeforeHit(int hp)
    {
    }
    void OnCanelUseSkill()
    {
        mSkillOkPanel.PlayEffectAnimation(GuiState.Play);
    }
    /// <summary>
    /// Re-runs the death visuals only when the UI and the pet both already report death.
    /// </summary>
    void OnHit(skill.row attackSkill, AtkData[] atkDatas)
    {
        if (mIsDeadUI && mPetComp.IsDead)
        {
            ShowDead();
        }
    }
    void OnUseSkill(BattlePetComp[] targets, AtkData[][] atkValues)
    {
        mSkillOkPanel.PlayEffectAnimation(GuiState.Play);
    }
    void OnTriggerGuiEvent(string event_name, int event_id)
    {
    }
       
    /// <summary>
    /// Applies a signed delta to the animated bar, then shows the bar's front target as the current
    /// HP text. For example, a bar at 100 with -30 shows 70.
    /// </summary>
    void UpdateHp(int value)
    {
        if (mHpProgressBar != null)
        {
            mHpProgressBar.SetDelta(value);
            mNowHpText.Text = mHpProgressBar.GetFrontBarTargetvalue().ToString("");
        }
    }
    /// <summary>
    /// Applies the hit only if the displayed number differs from the pet's HP. When the bar's
    /// target reaches zero or below, it marks the UI as dead; ShowDead still requires the pet
    /// itself to be dead.
    /// </summary>
    void OnUIHit(int value)
    {
        if (CyterixConvert.ToInt(mNowHpText.Text) != mPetComp.Hp)
        {
             UpdateHp(-value);
        }
        if ((mHpProgressBar != null) && (mHpProgressBar.GetFrontBarTargetvalue() <= 0))
        {
            mIsDeadUI = true;

            ShowDead();
        }        
    }
    void OnRevive()
    {
        mMonsterImg.PlayEffectAnimation(GuiState.Play);
        mUI.TriggerGuiEvent("Dead_Event", 2);
    }
    void OnApChange(float ap)
    {
    }
    /// <summary>
    /// Refreshes the rage-ready effects first, then the bar, using the energy percent rather than
    /// the casting rate.
    /// </summary>
    void OnEnergyValueChange()
    {
        updateRageMaxUI();
        UpdateRpBar(mPetComp.EnergyPercent);
    }
    void UpdateRpBar(float rate)
    {
        if (mRpBar != null)
        {
            mRpBar.MaskUV = GetRpBarMaskUV(rate);
        }
    }
    /// <summary>
    /// Reports the rage-ready state to BattleService. Dead pets turn it off. Living pets count as
    /// ready when energy is at or above its maximum: front seats use RpEffectChange, and back seats
    /// use OnRpEffectChange with the pet's coop skill type, plus the coop effect when
    /// CanUseCoopSkill allows it.
    /// </summary>
    void updateRageMaxUI()
    {
        if (mSkillOkPanel == null) return;

        if ((mPetComp != null))
        {
            if (mPetComp.IsDead)
            {
                InstanceService<BattleService>.Instance.RpEffectChange(mPetComp.SeatIdx, false);
                mSkillOkPanel.PlayEffectAnimation(GuiState.Play);
            }
            else
            {
                bool rpCanAtk = mPetComp.EnergyValue >= mPetComp.MaxEnergyValue;
                if (mPetComp.Seat == BattleSeat.Type.Front)
                {
                    InstanceService<BattleService>.Instance.RpEffectChange(mPetComp.SeatIdx, rpCanAtk);
                }
                else if (mPetComp.Seat == BattleSeat.Type.Back)
                {
                    InstanceService<BattleService>.Instance.OnRpEffectChange(mPetComp.SeatIdx, rpCanAtk, mPetComp.PetData.PetRow.CoopSkillRow.CoopSkillType);
                    if(mPetComp.CanUseCoopSkill())
                    { 
                        InstanceService<BattleService>.Instance.CanUseCoopSkillEffect();                        
                    }
                }
            }
        }
        else
        {
            InstanceService<BattleService>.Instance.RpEffectChange(mPetComp.SeatIdx, false);
            mSkillOkPanel.PlayEffectAnimation(GuiState.Play);
        }
    }
    /// <summary>
    /// Plays the death visuals and clears both buff lists so that no icons keep cycling. It turns
    /// off the rage effect and, for back seats, stops the coop skill effect.
    /// </summary>
    void ShowDead()
    {
        if (mIsDeadUI && mPetComp.IsDead)
        {
            mMonsterImg.PlayEffectAnimation(GuiState.Dead);            
            mUI.TriggerGuiEvent("Dead_Event", 1);              
            mBuffList.Clear();
            mDebuffList.Clear();           
            mSkillOkPanel.PlayEffectAnimation(GuiState.Play);

            InstanceService<BattleService>.Instance.RpEffectChange(mPetComp.SeatIdx, false);
            if (mPetComp.Seat == BattleSeat.Type.Back)
            {
                InstanceService<BattleService>.Instance.StopCoopSkillEffect();
            }
        }
    }
    /// <summary>
    /// Adds or removes the same set of pet and effect-component handlers. Every handler added in
    /// the first branch must also be removed in the second, or a pet rebound to another cell would
    /// keep updating this one.
    /// </summary>
    void PetEventControl(bool register)
    {
        if (register)
        {
            mPetComp.OnHitHandle += OnHit;
            mPetComp.OnUseSkillHandle += OnUseSkill;
            mPetComp.OnBeforeHitHandle += OnBeforeHit;
            mPetComp.OnCanelUseSkillHandle += OnCanelUseSkill;
            BattlePetEffectComp petEffectComp = mPetComp.GetComponent<BattlePetEffectComp>();
            petEffectComp.OnTriggerGuiEvent += OnTriggerGuiEvent;
            petEffectComp.OnUIHit += OnUIHit;
            mPetComp.OnActiveTimerChange += OnApChange;
            mPetComp.OnEnergyValueChange += OnEnergyValueChange;
            mPetComp.OnAddBuff += OnAddBuff;
            mPetComp.OnRemoveBuff += OnRemoveBuff;
            mPetComp.OnWantUseSkill += OnWantUseSkill;
            mPetComp.OnAttack += OnAttack;
            mPetComp.OnAttackFinish += OnAttackFinish;
            mPetComp.OnReviveHandle += OnRevive;
            mPetComp.OnPlayLazy += OnLazy;
            mPetComp.OnPlayDefend += OnDefend;
            mPetComp.OnMaxHpChange += OnMaxHpChange;
            mPetComp.OnUltraSkillCastingRateChange += OnUltraSkillCastingRateChange;
        }
        else
        {
            mPetComp.OnHitHandle -= OnHit;
            mPetComp.OnUseSkillHandle -= OnUseSkill;
            mPetComp.OnBeforeHitHandle -= OnBeforeHit;
            mPetComp.OnCanelUseSkillHandle -= OnCanelUseSkill;
            BattlePetEffectComp petEffectComp = mPetComp.GetComponent<BattlePetEffectComp>();
            petEffectComp.OnTriggerGuiEvent -= OnTriggerGuiEvent;
            petEffectComp.OnUIHit -= OnUIHit;
            mPetComp.OnActiveTimerChange -= OnApChange;
            mPetComp.OnEnergyValueChange -= OnEnergyValueChange;
            mPetComp.OnAddBuff -= OnAddBuff;
            mPetComp.OnRemoveBuff -= OnRemoveBuff;
            mPetComp.OnWantUseSkill -= OnWantUseSkill;
            mPetComp.OnAttack -= OnAttack;
            mPetComp.OnAttackFinish -= OnAttackFinish;
            mPetComp.OnReviveHandle -= OnRevive;
            mPetComp.OnPlayLazy -= OnLazy;
            mPetComp.OnPlayDefend -= OnDefend;
            mPetComp.OnMaxHpChange -= OnMaxHpChange;
            mPetComp.OnUltraSkillCastingRateChange -= OnUltraSkillCastingRateChange;
        }
    }

    bool IsArenaWinBuff(BaseBattleBuff buff)
    {
        return (buff.BuffTriggerType.Equals(BaseBattleBuff.TriggerType.ArenaWin));
    }
    bool IsFormationBuff(BaseBattleBuff buff)
    {
        return (buff.BuffTriggerType.Equals(BaseBattleBuff.TriggerType.ExtraFormation));
    }
    /// <summary>
    /// True when the buff row type is SpecialSkill or SacrificeAttack, or when the trigger type is
    /// SpecialSkill; such buffs are kept out of the icon lists.
    /// </summary>
    bool IsSpecialSkillBuff(BaseBattleBuff battleBuff)
    {
        if (buff.Type.SpecialSkill == battleBuff.BuffRow.buff_type)
        {
            return true;
        }

        if (buff.Type.SacrificeAttack == battleBuff.BuffRow.buff_type)
        {
            return true;
        }
        if (battleBuff.BuffTriggerType == BaseBattleBuff.TriggerType.SpecialSkill)
        {
            return true;
        } 
        return false;
    }
    /// <summary>
    /// Right-aligns the HP labels. "/250" has 4 characters, so the max label moves to x = -52; the
    /// current HP label goes further left by its own width, for example to -92 for a width of 40.
    /// </summary>
    void SetupTextPos()
    {
        if ((mMaxHpText != null) && (mNowHpText != null))
        {
            Vector2 pos = Vector2.zero;
            pos.x = -mMaxHpText.Text.Length * MAX_HP_WORD_SIZE;
            mMaxHpText.AnimOppositePos = pos;
            pos.x -= mNowHpText.Size.x;
            mNowHpText.AnimOppositePos = pos;
        }
    }
    /// <summary>
    /// Replays the skill-ready marker's Play animation, but only when the marker is currently
    /// visible.
    /// </summary>
    void OnStopCoopSkillEffectHaldle()
    {
        if ((mSkillOkPanel != null) && (mSkillOkPanel.IsVisible))
        {
            mSkillOkPanel.PlayEffectAnimation(GuiState.Play);
        }        
    }
    private BattlePetComp mPetComp = null;
    /// <summary>
    /// The dead state as the UI shows it, tracked apart from the pet's IsDead so the death visuals
    /// can follow the HP bar animation.
    /// </summary>
    private bool mIsDeadUI = false;
    private Vector2 mFullMaskUV = Vector2.zero;
    private Button mTrigger;
    private BaseUI mUI;
    private Image mImmovable;
    private Image mMonsterImg;
    private EditText mMaxHpText;
    private EditText mNowHpText;
    private Image mRpBar;
    private BaseUI mSkillOkPanel;
    private bool mIsCastingStyle = false;
    private Panel mGetBuffPanel = null;
    private Image mGetBuffImg = null;
    private Image mBuff;
    private List<BaseBattleBuff> mBuffList = null;
    private int mNowBuffIndex = 0;
    private Image mDebuff;
    private List<BaseBattleBuff> mDebuffList = null;
    private int mNowDebuffIndex = 0;
    private Panel mClearEffectPanel = null;
    private ListItem mListItem = null;
    private BaseUI mClearTimer = null;
    private Image mClearTimerBar01 = null;
    private Image mClearTimerBar02 = null;
    private Image mClearTimerBg01 = null;
    private int mTargetAngle = 0;
    /// <summary>
    /// True while the clear-timer fade-out plays; it blocks UpdateClearTimer until the finish
    /// callback resets it.
    /// </summary>
    private bool mIsClearTimerPlaying = false;

    private  DuoSmoothProgressBar mHpProgressBar = null;
    PetIconComp mPetIconComp = null;
    Image mPetIconImage = null;

    Vector2 mPressPos;
    /// <summary>
    /// Created up front, so input handlers can read its state before the first refresh;
    /// OnRefreshData replaces it with the list's data.
    /// </summary>
    DragData mDragData = new DragData();
    /// <summary>
    /// Squared pixel threshold compared against the drag distance, equal to a 10-unit move.
    /// </summary>
    float mMinStartDragSqr = 100;
}
