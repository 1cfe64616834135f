/*
 * Turns battle events into on-screen feedback for each battlefield slot: target cursors, speech
 * bubbles, expression icons, floating damage and heal numbers, and life-steal effects.
 * OnConstructor reads slot counts from the UI's custom properties and builds one tag item per
 * slot; only opponent and front-row items get widgets. The battle service's add events reach
 * AddData, which turns a 1-based seat into an array index and binds the fighter to its item
 * through SetComp. Each item stores the targets and attack data from its fighter's skill events,
 * then uses them when the effect component raises GUI events. OnMarkTarget routes an item's target
 * back to the outer component, which lights that slot's cursor.
 */
using UnityEngine;
using System.Collections.Generic;
using Cyterix;

public class BattlefiledTagUIComp : CyterixComponent
{
    /// <summary>
    /// Holds one slot's widgets and the fighter bound to it. Fighter events fill mFightData and
    /// reset mAttackIndex, and the effect component's GUI events then read that data one hit event
    /// at a time.
    /// </summary>
    private class BattleFiledTagItem
    {
        public delegate void OnMarkTargetFunPtr(BattlePetComp petComp);
        /// <summary>
        /// Raised once for each stored target on Event_OnWillHit; the outer component subscribes
        /// only for items that have widgets.
        /// </summary>
        public OnMarkTargetFunPtr OnMarkTarget;

        public delegate void OnAttackPointFunPtr(BattlePetComp petComp, int atkValue);
        public OnAttackPointFunPtr OnAttackPoint;
        
        private Image mCursor;
        private EditText mDialog;
        /// <summary>
        /// Maps each ExpressionType to the child panel of the same name under mExpressionsPanel; it
        /// stays null when the item has no expression panel.
        /// </summary>
        private CyterixSTL.Dictionary<ExpressionType, Panel> mExpressions;
        private Panel mExpressionsPanel;

        private BattlePetComp mPetComp;
        private BattlePetEffectComp mPetEffectComp;
        /// <summary>
        /// Starts as an empty instance with null targets, so MarkTarget and AttackPoint can tell
        /// that no skill event has arrived yet.
        /// </summary>
        private FightData mFightData = new FightData();

        /// <summary>
        /// Which hit event of the current attack comes next. It is reset to 0 by each skill or
        /// fight event and advanced by one on each Event_OnHit.
        /// </summary>
        private int mAttackIndex;
        /// <summary>
        /// Set once the displayed HP reaches 0. The Dead expression needs both this and the
        /// fighter's own IsDead, so it waits until the hit numbers have caught up.
        /// </summary>
        private bool mIsDeadUI;
        /// <summary>
        /// Displayed HP, kept apart from the fighter's Hp. It is seeded in SetComp and lowered or
        /// raised only by OnUIHit.
        /// </summary>
        private int mNowHpValue;

        /// <summary>
        /// Null widgets are accepted: back-row and friend items pass nulls, which leaves the widget
        /// fields null, so cursor, dialog and expression calls do nothing.
        /// </summary>
        public BattleFiledTagItem(Image cursor, EditText dialog, Panel expressions)
        {
            SetCursor(cursor);
            SetDialog(dialog);
            SetExpression(expressions);

            mExpressionsPanel = expressions;

            // Subscribes only if the battle service exists when the item is built.
            if(!InstanceService<BattleService>.IsNull())
            {
                InstanceService<BattleService>.Instance.OnLuckySoulTriggerImproveRateHandle += OnLuckySoulTriggerImproveRate;
            }
           
        }

        public FightData FightData
        {
            get { return mFightData; }
        }

        public BattlePetComp PetComp
        {
            get { return mPetComp; }
        }

        /// <summary>
        /// Clamped to 0..MaxHP. With MaxHP 500, setting 620 stores 500 and setting -40 stores
        /// 0, so the dead check in OnUIHit never sees a negative value.
        /// </summary>
        private int NowHpValue
        {
            get { return mNowHpValue; }
            // The setter reads mPetComp.MaxHP, so it needs a fighter bound by SetComp first.
            set
            {
                if (value > mPetComp.MaxHP)
                {
                    mNowHpValue = mPetComp.MaxHP;
                }
                else if (value < 0)
                {
                    mNowHpValue = 0;
                }
                else
                {
                    mNowHpValue = value;
                }
            }
        }

        private void SetCursor(Image cursor)
        {
            if (cursor != null)
            {
                mCursor = cursor;
            }
        }

        private void SetDialog(EditText dialog)
        {
            if (dialog != null)
            {
                mDialog = dialog;
            }
        }

        /// <summary>
        /// Looks each enum name up as a child panel. For example, Sleep reads the child "Sleep" and
        /// Defence reads "Defence", so every ExpressionType name needs a matching child.
        /// </summary>
        private void SetExpression(Panel expressions)
        {
            if (expressions != null)
            {
                mExpressions = new CyterixSTL.Dictionary<ExpressionType, Panel>();
                var names = System.Enum.GetNames(typeof(ExpressionType));
                for (int i = 0, max = names.Length; i < max; i++)
                {
                    // Enum.Parse turns the name back into its value, so the dictionary key and the
                    // child name always match.
                    mExpressions.Add((ExpressionType)System.Enum.Parse(typeof(ExpressionType), names[i]), (Panel)expressions.GetChild(names[i]));
                }
            }
        }

        /// <summary>
        /// Rebinds the item. Handlers are removed from the old fighter and its effect component
        /// before the new ones are added, so one item never reacts to two fighters. A non-null
        /// fightData replaces the stored attack state, as in a seat swap; null keeps it. A null
        /// petComp only removes the old handlers and binds nothing in their place.
        /// </summary>
        public void SetComp(BattlePetComp petComp, FightData fightData)
        {
            if (fightData != null)
            {
                mFightData = fightData;
            }

            if (mPetComp != null)
            {
                mPetComp.OnUseSkillHandle -= OnUseSkillHandle;
                mPetComp.OnUseCoopSkillHandle -= OnUseCoopSkillHandle;
                mPetComp.OnFightHandle -= OnFightHandle;
                mPetComp.OnHitHandle -= OnHitHandle;
                mPetComp.OnBuffExecuteHandle -= OnBuffExecuteHandle;
                mPetComp.OnAddHPImmediatelyHandle -= OnAddHPImmediatelyHandle;
                mPetComp.OnPlayDefend -= OnPlayDefend;

                if (mPetEffectComp != null)
                {
                    mPetEffectComp.OnTriggerGuiEvent -= OnTriggerGuiEvent;
                    mPetEffectComp.OnUIHit -= OnUIHit;
                }
            }

            if (petComp != null)
            {
                // The bubble's enter animation plays only when the bubble is hidden.
                if (mDialog != null && mDialog.IsVisible == false)
                {
                    mDialog.PlayEffectAnimation(GuiState.Enter_SpeakBubble);
                }

                if (mExpressionsPanel != null && petComp.PetData != null)
                {
                    if (petComp.Side == BattleSide.Opponent)
                    {
                        if (petComp.IsBoss)
                        {
                            mExpressionsPanel.PlayEffectAnimation(GuiState.Enter_Expression_Boss);
                        }
                        else
                        {
                            // The animation state is offset from the base state by the pet's body
                            // size: a body_size of 2 picks the state two past
                            // Enter_Expression_Moster_Max.
                            mExpressionsPanel.PlayEffectAnimation(GuiState.Enter_Expression_Moster_Max + (int)petComp.PetData.PetRow.body_size);
                        }
                    }
                    else
                    {
                        mExpressionsPanel.PlayEffectAnimation(GuiState.Enter_Expression_Pet_Max + (int)petComp.PetData.PetRow.body_size);
                    }
                }

                mPetComp = petComp;
                mPetComp.OnUseSkillHandle += OnUseSkillHandle;
                mPetComp.OnUseCoopSkillHandle += OnUseCoopSkillHandle;
                mPetComp.OnFightHandle += OnFightHandle;
                mPetComp.OnHitHandle += OnHitHandle;
                mPetComp.OnBuffExecuteHandle += OnBuffExecuteHandle;
                mPetComp.OnAddHPImmediatelyHandle += OnAddHPImmediatelyHandle;
                mPetComp.OnPlayDefend += OnPlayDefend;

                // The GUI events and UIHit come from this effect component on the fighter's own
                // object; without it, the item gets no hit-timed events.
                mPetEffectComp = mPetComp.GetComponent<BattlePetEffectComp>();
                if (mPetEffectComp != null)
                {
                    mPetEffectComp.OnTriggerGuiEvent += OnTriggerGuiEvent;
                    mPetEffectComp.OnUIHit += OnUIHit;
                }

                // Display state is re-seeded from the fighter's current values. This bypasses the
                // NowHpValue clamp.
                mIsDeadUI = mPetComp.IsDead;
                mNowHpValue = mPetComp.Hp;
            }
        }

        /// <summary>
        /// Only the launch side of a defend shows the Defence icon.
        /// </summary>
        private void OnPlayDefend(bool isLaunch)
        {
            if (isLaunch)
            {
                ShowExpression(ExpressionType.Defence);
            }
        }

        /// <summary>
        /// Each of the three skill and fight handlers stores the same data. atkValues[i] holds the
        /// per-hit entries for targets[i], and resetting the index makes the next Event_OnHit read
        /// hit 0.
        /// </summary>
        private void OnUseSkillHandle(BattlePetComp[] targets, AtkData[][] atkValues)
        {
            mFightData.targets = targets;
            mFightData.atkValues = atkValues; 
            mAttackIndex = 0;
        }

        private void OnUseCoopSkillHandle(BattlePetComp[] targets, AtkData[][] atkValues)
        {
            mFightData.targets = targets;
            mFightData.atkValues = atkValues; 
            mAttackIndex = 0;
        }

        private void OnFightHandle(BattlePetComp[] targets, AtkData[][] atkValues)
        {
            mFightData.targets = targets;
            mFightData.atkValues = atkValues;
            mAttackIndex = 0;
        }

        /// <summary>
        /// The Dead icon needs both the real death and the displayed HP having run out; see
        /// OnUIHit.
        /// </summary>
        private void OnHitHandle(skill.row attackSkill, AtkData[] atkValues)
        {
            if (mPetComp.IsDead && mIsDeadUI)
            {
                ShowExpression(ExpressionType.Dead);
            }
        }

        /// <summary>
        /// Only buffs that affect HP and have a nonzero value show anything.
        /// </summary>
        private void OnBuffExecuteHandle(BaseBattleBuff battleBuff)
        {
            if (battleBuff.BuffRow.IsHpAssociate && battleBuff.ActivityValue != 0)
            {
                // Debuffs show Damage when IsUIDamageBuff is set and ImmediatelyDamage otherwise;
                // any other buff shows Heal.
                var uiType = battleBuff.BuffRow.IsDeBuff ? (battleBuff.BuffRow.IsUIDamageBuff ? JumperUIType.Damage : JumperUIType.ImmediatelyDamage) : JumperUIType.Heal;
                if (mPetComp.Seat == BattleSeat.Type.Front)
                {
                    // Friend fighters share the Self number slots. The location name is the side
                    // plus the seat, for example "Self2", and it must be a JumperNumberLocation
                    // member or Enum.Parse throws.
                    var battleSide = mPetComp.Side == BattleSide.Friend ? BattleSide.Self : mPetComp.Side;
                    var uiLocation = (JumperNumberLocation)System.Enum.Parse(typeof(JumperNumberLocation), battleSide.ToString() + mPetComp.SeatIdx.ToString());
                    var uiValue = ((int)battleBuff.ActivityValue).ToString();

                    if (!InstanceService<JumperNumberUIService>.IsNull())
                    {
                        InstanceService<JumperNumberUIService>.Instance.ShowJumperNumber(uiLocation, uiValue, uiType);
                    }
                }

                // The value is negated because UIHit takes damage as positive. Buff heals and
                // damage are still applied to the effect component when the fighter is not in the
                // front row.
                mPetEffectComp.UIHit((int)-battleBuff.ActivityValue, false);
            }
        }

        private void OnAddHPImmediatelyHandle(int hp)
        {
            // Numbers appear only for seats 1 to 3; other seats still update the displayed HP
            // below.
            if (mPetComp.SeatIdx <= 3)
            {
                // Positive hp shows as Heal. Zero or negative shows as Damage.
                var uiType = hp > 0 ? JumperUIType.Heal : JumperUIType.Damage;
                var battleSide = mPetComp.Side == BattleSide.Friend ? BattleSide.Self : mPetComp.Side;
                var uiLocation = (JumperNumberLocation)System.Enum.Parse(typeof(JumperNumberLocation), battleSide.ToString() + mPetComp.SeatIdx.ToString());
                if (!InstanceService<JumperNumberUIService>.IsNull())
                {
                    InstanceService<JumperNumberUIService>.Instance.ShowJumperNumber(uiLocation, hp.ToString(), uiType);
                }
            }

            // Negated because UIHit treats damage as positive: a heal of 30 becomes UIHit(-30) and
            // raises the displayed HP, clamped to MaxHP.
            mPetEffectComp.UIHit(-hp, false);
        }

        /// <summary>
        /// Shows Love only on a living opponent with pet data when the battle service raises the
        /// lucky soul event.
        /// </summary>
        private void OnLuckySoulTriggerImproveRate()
        {
            if (mPetComp != null && mPetComp.PetData != null && mPetComp.IsDead == false && mPetComp.Side == BattleSide.Opponent)
            { 
                ShowExpression(ExpressionType.Love);
            }
        }

        /// <summary>
        /// Only shows the cursor; nothing in this class hides it again.
        /// </summary>
        public void OnBeMarked()
        {
            if (mCursor != null)
            {
                mCursor.IsVisible = true;
            }
        }

        public void ShowExpression(ExpressionType type)
        {
            // All enum values are keys, so the lookup finds an entry; the null check skips
            // children that were missing from the panel.
            if (mExpressions != null && mExpressions[type] != null)
            {
                mExpressions[type].IsVisible = true;
            }
        }

        /// <summary>
        /// Returns true when no entry in any row is a hit, so an empty outer array also counts as a
        /// miss.
        /// </summary>
        private bool IsMiss(AtkData[][] atkValues)
        {
            foreach (var atkdatas in atkValues)
            {
                foreach (var atkdata in atkdatas)
                {
                    if (atkdata.isHit == true)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true only when every target has IsPlayBuffNonAdd set. A null or empty array
        /// returns false.
        /// </summary>
        private bool IsTargetBuffMiss(BattlePetComp[] battlePetComps)
        {
            if (battlePetComps == null || battlePetComps.Length == 0)
            {
                return false;
            }

            for (int i = 0, max = battlePetComps.Length; i < max; i++)
            {
                if (battlePetComps[i].IsPlayBuffNonAdd == false)
                {
                    return false;
                }
            }

            return true;
        }

        private void OnMiss()
        {
            ShowExpression(ExpressionType.Blue);
        }

        /// <summary>
        /// The bubble text is the name of the fighter's current attack skill.
        /// </summary>
        private string GetDialogContent()
        {
            return mPetComp.AttackSkill.skill_row.name;
        }

        /// <summary>
        /// A value of 0 gives Miss, a self-targeted skill gives Heal, and otherwise the crit flag
        /// picks Crit or Damage.
        /// </summary>
        private JumperUIType GetAttackType(skill.row skillRow, AtkData atkData)
        {
            if (atkData.value==0)
            {
                return JumperUIType.Miss;
            }
            else
            {
                if (skillRow.target == skill.Target.self)
                {
                    return JumperUIType.Heal;
                }
                else
                {
                    return atkData.isCRT ? JumperUIType.Crit : JumperUIType.Damage;
                }
            }
        }
        
        /// <summary>
        /// eventID is not read, and unknown event names are ignored. Event_OnWillHit marks the
        /// stored targets before Event_OnHit resolves them.
        /// </summary>
        private void OnTriggerGuiEvent(string eventName, int eventID)
        {
            switch (eventName)
            {
                case "Event_OnWillHit":
                    MarkTarget();
                    break;

                case "Event_OnHit":
                    AttackPoint();
                    // Hits set the battle service's ultra-delay flag, and Event_OnLazy clears it.
                    SetUltraDelay(true);
                    break;

                case "Event_OnUseSkill":
                    UseSkill();
                    break;

                case "Event_OnLazy":
                    ShowExpression(ExpressionType.Sleep);
                    SetUltraDelay(false);
                    break;
            }
        }



        /// <summary>
        /// A positive value lowers the displayed HP and a negative one raises it. Displayed 120 hit
        /// for 150 clamps to 0, so mIsDeadUI is set.
        /// </summary>
        private void OnUIHit(int value)
        {
            NowHpValue -= value;
            if (NowHpValue <= 0)
            {
                mIsDeadUI = true;
            }

            if (mPetComp.IsDead && mIsDeadUI)
            {
                ShowExpression(ExpressionType.Dead);
            }
        }

        /// <summary>
        /// A null targets array means no skill or fight event has been stored, so only a log line
        /// is written.
        /// </summary>
        private void MarkTarget()
        {
            if (mFightData.targets != null)
            {
                for (int i = 0; i < mFightData.targets.Length; i++)
                {
                    if (OnMarkTarget != null)
                    {
                        OnMarkTarget(mFightData.targets[i]);
                    }
                }
            }
            else
            {
                CyterixDebug.Log(CyterixDebug.Type.BattleSceneSystem, CyterixDebug.Level.Normal, "BattleFiledTagUIComp => MarkTarget : Have No Fight Data!!!");
            }
        }

        /// <summary>
        /// For each target, reads this hit event's entry, skips entries that neither missed nor
        /// changed HP, and picks Immunity, Miss or a damage-type number. Only real damage updates
        /// the target's displayed HP. On the target's last entry it can also start life steal.
        /// Afterwards the index moves to the next hit event.
        /// </summary>
        private void AttackPoint()
        {
            if (mFightData.targets != null)
            {
                // The attacker shows Blue when every entry missed or every target's buff was not
                // added.
                if (IsMiss(mFightData.atkValues))
                {
                    ShowExpression(ExpressionType.Blue);
                }

                if (IsTargetBuffMiss(mFightData.targets))
                {
                    ShowExpression(ExpressionType.Blue);
                }

                var attackIndex = mAttackIndex;
                for (int i = 0, max = mFightData.targets.Length; i < max; i++)
                {
                    var petComp = mFightData.targets[i];
                    // A null target ends the loop, so later targets get no numbers.
                    if (petComp == null)
                    {
                        break;
                    }
                    var effectComp = petComp.GetBattlePetEffectComp();
                    // Targets can have fewer entries than there are hit events. The index is
                    // pulled back to that row's last entry: with 3 entries, a 5th hit event reads
                    // entry 2. Each target starts again from the hit event's own index.
                    mAttackIndex = attackIndex;
                    if (mAttackIndex >= mFightData.atkValues[i].Length)
                    {
                        mAttackIndex = (mFightData.atkValues[i].Length - 1);
                    }
                    var isHit = mFightData.atkValues[i][mAttackIndex].isHit;
                    var value = mFightData.atkValues[i][mAttackIndex].value;
                    var isImmunity = mFightData.atkValues[i][mAttackIndex].isImmunity;

                    // An entry is shown when it missed, was immune, hit a non-added buff, or
                    // carries a nonzero value. A plain hit for 0 shows nothing, and so does a
                    // target without an effect component.
                    if ((isHit == false || isImmunity == true || petComp.IsPlayBuffNonAdd == true || value != 0) && effectComp != null)
                    {//過濾沒掉血的
                        JumperUIType uiType;
                        string uiValue;
                        // Immunity needs a hit with value 0. An immune hit with a nonzero value
                        // goes to the damage branch instead.
                        if (isImmunity == true && isHit == true && value == 0)
                        {
                            uiType = JumperUIType.Immunity;
                            uiValue = "Immunity";
                        }
                        else if (isHit == false || petComp.IsPlayBuffNonAdd == true)
                        {
                            uiType = JumperUIType.Miss;
                            uiValue = "Miss";
                        }
                        else
                        {
                            // Only this branch changes the target's displayed HP; Miss and
                            // Immunity leave it as it is.
                            effectComp.UIHit(value, mFightData.atkValues[i][mAttackIndex].isBreakSkill);
                            uiType = GetAttackType(mPetComp.AttackSkill.skill_row, mFightData.atkValues[i][mAttackIndex]);
                            // Shows the size of the value only; uiType carries the kind.
                            uiValue = (System.Math.Abs(value)).ToString();
                        }
                        //Life Stolen Attach
                        if (mAttackIndex == mFightData.atkValues[i].Length - 1 && mFightData.atkValues[i][mAttackIndex].extraValue.value > 0)
                        {
                            var stlolenVal = mFightData.atkValues[i][mAttackIndex].extraValue.value;
                            var finishFx = mFightData.atkValues[i][mAttackIndex].extraValue.fx;
                            // For range-all skills every from/to pair plays the effect, but only
                            // pairs from the last fromTarget carry the value. With 3 from and 1
                            // to, three effects play and only the third heals, because the
                            // zero-value finishes return early.
                            if (mPetComp.AttackSkill.skill_row.range == skill.Range.all)
                            {
                                var toTargetes = mFightData.atkValues[i][mAttackIndex].extraValue.toTargetes;
                                var fromTargets = mFightData.atkValues[i][mAttackIndex].extraValue.fromTargets;
                                for (int j = 0; j < fromTargets.Length; j++)
                                {
                                    for (int k = 0; k < toTargetes.Length; k++)
                                    {
                                        if (j == fromTargets.Length - 1)
                                        {
                                            PlayLifeStolen(toTargetes[k], fromTargets[j], stlolenVal, finishFx);
                                        }
                                        else
                                        {
                                            PlayLifeStolen(toTargetes[k], fromTargets[j], 0, finishFx);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // For a single-target skill, the steal flows from the hit target
                                // to the attacker.
                                PlayLifeStolen(mPetComp, petComp, stlolenVal, finishFx);
                            }
                        }

                        // Built from the raw side without mapping Friend to Self, so IsDefined
                        // filters out names with no location instead of letting Enum.Parse throw.
                        var uiLocation = petComp.Side.ToString() + petComp.SeatIdx.ToString();
                        if (System.Enum.IsDefined(typeof(JumperNumberLocation), uiLocation))
                        {
                            var typeVal = (JumperNumberLocation)System.Enum.Parse(typeof(JumperNumberLocation), uiLocation);
                            if (InstanceService<JumperNumberUIService>.Instance != null)
                            {
                                InstanceService<JumperNumberUIService>.Instance.ShowJumperNumber(typeVal, uiValue, uiType, mPetComp.AttackSkill.skill_row.damage_delay);
                            }
                            // A crit shakes the camera unless a shake loop is already running.
                            if (uiType == JumperUIType.Crit)
                            {
                                if (InstanceService<BattleEffectService>.Instance.IsCameraShockLoop == false)
                                {
                                    InstanceService<BattleEffectService>.Instance.PlayCameraShock(false);
                                }
                            }
                        }
                    }
                }
                // Counts on from the saved index, not the clamped one, so the next hit event reads
                // the next entry wherever a row has one.
                mAttackIndex = attackIndex + 1;
            }
        }

        /// <summary>
        /// Packs the data into a LifeStolenInfo and plays the life-steal effect from fromComp to
        /// toComp. The service hands that object back to PlayLifeStolenFxFinish.
        /// </summary>
        private void PlayLifeStolen(BattlePetComp toComp, BattlePetComp fromComp, int value, string finishFx)
        {
            if (!InstanceService<BattleEffectService>.IsNull())
            {
                var obj = new LifeStolenInfo();
                obj.fromPet = fromComp;
                obj.toPet = toComp;
                obj.value = value;
                obj.finishFx = finishFx;
                InstanceService<BattleEffectService>.Instance.PlayFx(BattleEffectService.BattleEffectFxType.LifeStolen, 0.5f, fromComp, toComp, PlayLifeStolenFxFinish, obj);
            }
        }

        /// <summary>
        /// Runs when the effect ends. It shows a heal number on the receiver, raises its displayed
        /// HP, and plays the hit effect and any recovery effect. A zero value does nothing.
        /// </summary>
        private void PlayLifeStolenFxFinish(object obj)
        {
            var info = (LifeStolenInfo)obj;
            if (info == null || info.value == 0)
            {
                return;
            }

            var uiLocation = info.toPet.Side.ToString() + info.toPet.SeatIdx.ToString();
            if (System.Enum.IsDefined(typeof(JumperNumberLocation), uiLocation))
            {
                var typeVal = (JumperNumberLocation)System.Enum.Parse(typeof(JumperNumberLocation), uiLocation);
                if (InstanceService<JumperNumberUIService>.Instance != null)
                {
                    InstanceService<JumperNumberUIService>.Instance.ShowJumperNumber(typeVal, info.value.ToString(), JumperUIType.Heal);
                }
            }

            var toPetEffectComp = info.toPet.GetComponent<BattlePetEffectComp>();
            toPetEffectComp.UIHit(-info.value, false);

            toPetEffectComp.PlayLifeStolenHitFx();

            // Both null and empty names skip the recovery effect.
            if (info.finishFx != null && info.finishFx != string.Empty)
            {
                PlayLifeStolenRecoveryFx(toPetEffectComp, info.finishFx);
            }
        }

        private void PlayLifeStolenRecoveryFx(BattlePetEffectComp effectComp, string fxName)
        {
            effectComp.PlayFx(fxName);
        }

        /// <summary>
        /// Sets the bubble text to the skill name and plays a sound. Opponents also get an
        /// animation offset by body size, and then the bubble is shown.
        /// </summary>
        private void UseSkill()
        {
            if (mDialog != null)
            {
                mDialog.Text = GetDialogContent();

                mDialog.IsVisible = false;
                Cyterix.InstanceService<GameAudioService>.Instance.PlayEffectAudio("fight_004", false);

                if (mPetComp.Side == BattleSide.Opponent)
                {
                    mDialog.PlayEffectAnimation(GuiState.Enter_SpeakBubble_Monster + (int)mPetComp.PetData.PetRow.body_size);
                }

                mDialog.IsVisible = true;
            }
        }

        /// <summary>
        /// Sets the flag only when the battle service exists.
        /// </summary>
        private void SetUltraDelay(bool isNeed)
        {
            if (!InstanceService<BattleService>.IsNull())
            {
                InstanceService<BattleService>.Instance.IsNeedDelayUltraSkill = isNeed;
            }
        }

        /// <summary>
        /// Passed to the effect service as a plain object and cast back in PlayLifeStolenFxFinish.
        /// </summary>
        public class LifeStolenInfo
        {
            public BattlePetComp fromPet;
            public BattlePetComp toPet;
            public int value;
            public string finishFx;
        }
    }

    /// <summary>
    /// These names must match child panel names under each expression panel, because SetExpression
    /// finds the panels by name.
    /// </summary>
    public enum ExpressionType
    {
        Sleep,
        Blue,
        Dead,
        Love,
        Defence,
    }

    /// <summary>
    /// Slot counts read from the UI's custom properties in OnConstructor.
    /// </summary>
    private int mOpponentNum;
    private int mMemberFrontNum;
    private int mMemberBackNum;

    /// <summary>
    /// Counts the slots that have widgets: opponents plus front-row members.
    /// </summary>
    private int mTotalNum;

    /// <summary>
    /// Opponents come first, indexed by seat minus 1, followed by own-side slots. With 3 opponents,
    /// 3 front and 2 back, indices 0-2 are opponents and 3-7 are own seats 1-5, so own seat 5 maps
    /// to 4 + 3 = 7.
    /// </summary>
    private BattleFiledTagItem[] mTagItems;
    /// <summary>
    /// The friend's item has no widgets and lives outside mTagItems; it is created lazily.
    /// </summary>
    private BattleFiledTagItem mFriendTagItem;
    private BattlePetComp mFriendComp;
    /// <summary>
    /// Only Self-side fighters are kept here; OnChangeSeat searches this list to find who sits at a
    /// seat.
    /// </summary>
    private CyterixSTL.List<BattlePetComp> mBattleMembers;

    private BaseUI mUI;

    protected override void OnConstructor()
    {
        mBattleMembers = new CyterixSTL.List<BattlePetComp>();

        mUI = GetComponent<BaseUI>();

        mOpponentNum = mUI.GetCustomProperty<int>("OpponentNum");
        mMemberFrontNum = mUI.GetCustomProperty<int>("MemberFrontNum");
        mMemberBackNum = mUI.GetCustomProperty<int>("MemberBackNum");
        mTotalNum = mOpponentNum + mMemberFrontNum;

        mTagItems = new BattleFiledTagItem[mTotalNum + mMemberBackNum];

        var cursorPanel = mUI.GetChild("Cursor_Panel");
        var dialogPanel = mUI.GetChild("Dialog_Panel");
        var expressionPanel = mUI.GetChild("Expression_Panel");

        // Widget children are named by slot index, so Cursor_0, Dialog_0 and Expression_0 belong
        // to slot 0, the first opponent.
        for (int i = 0, max = mTotalNum; i < max; i++)
        {
            Image cursor = (Image)cursorPanel.GetChild("Cursor_" + i);
            EditText dialog = (EditText)dialogPanel.GetChild("Dialog_" + i);
            Panel expression = (Panel)expressionPanel.GetChild("Expression_" + i);

            mTagItems[i] = new BattleFiledTagItem(cursor, dialog, expression);
            mTagItems[i].OnMarkTarget += OnMarkTarget;
        }

        // Back-row items have no widgets and no OnMarkTarget handler, but still track hits,
        // numbers and life steal.
        for (int i = mTotalNum, max = (mTotalNum + mMemberBackNum); i < max; i++)
        {
            mTagItems[i] = new BattleFiledTagItem(null, null, null);
        }
        
        // Both add events go to AddData, which tells the sides apart by petComp.Side.
        if (!InstanceService<BattleService>.IsNull())
        {
            InstanceService<BattleService>.Instance.OnAddBattleMember += AddData;
            InstanceService<BattleService>.Instance.OnAddOpponent += AddData;
            InstanceService<BattleService>.Instance.OnChangeSeat += OnChangeSeat;

            InstanceService<BattleService>.Instance.OnFriendUltraCoundDownStateChangeHandle += OnFriendUltraCoundDownOver;
        }
    }

    protected override void OnInit()
    {
    }

    protected override void OnCompDestroy()
    {
        if (!InstanceService<BattleService>.IsNull())
        {
            InstanceService<BattleService>.Instance.OnAddBattleMember -= AddData;
            InstanceService<BattleService>.Instance.OnAddOpponent -= AddData;
            InstanceService<BattleService>.Instance.OnChangeSeat -= OnChangeSeat;

            InstanceService<BattleService>.Instance.OnFriendUltraCoundDownStateChangeHandle -= OnFriendUltraCoundDownOver;
        }
    }

    /// <summary>
    /// Converts the 1-based seat to an index. A seat at or below 0 is ignored, and so is an
    /// opponent seat past OpponentNum. An opponent at seat 2 goes to index 1; a non-opponent at
    /// seat 2 with 3 opponents goes to index 4.
    /// </summary>
    public void AddData(BattlePetComp petComp)
    {
        var seatInt = ConverterSeatIdxToIndex(petComp.SeatIdx);
        if (petComp.Side == BattleSide.Self)
        {
            mBattleMembers.Add(petComp);
        }

        if (seatInt < 0 || (petComp.Side == BattleSide.Opponent && seatInt >= mOpponentNum))
        {
            return;
        }

        mTagItems[seatInt + (petComp.Side == BattleSide.Opponent ? 0 : mOpponentNum)].SetComp(petComp, null);
    }



    /// <summary>
    /// isOpen is not read. The friend item is created once, the first time the service reports a
    /// friend pet, and stays bound afterwards.
    /// </summary>
    private void OnFriendUltraCoundDownOver(bool isOpen)
    {
        if (!InstanceService<BattleService>.IsNull())
        {
            if (mFriendTagItem == null)
            {
                mFriendComp = InstanceService<BattleService>.Instance.FriendBattlePet;
                if (mFriendComp != null)
                {
                    mFriendTagItem = new BattleFiledTagItem(null, null, null);
                    mFriendTagItem.SetComp(mFriendComp, null);
                }
            }
        }
    }

    /// <summary>
    /// Swaps stored attack data between two own-side seats and rebinds each slot to the member
    /// whose SeatIdx equals that slot's seat. A slot where no member is found is unbound through
    /// SetComp(null).
    /// </summary>
    private void OnChangeSeat(int fromIdx, int toIdx)
    {
        BattlePetComp tmpFromPet = null;
        BattlePetComp tmpToPet = null;
        for (int i = 0, max = mBattleMembers.Count; i < max; i++)
        {
            var battleMember = mBattleMembers[i];
            if (battleMember.SeatIdx == fromIdx)
            {
                tmpFromPet = battleMember;
            }
            else if (battleMember.SeatIdx == toIdx)
            {
                tmpToPet = battleMember;
            }
        }

        var fromIndex = ConverterSeatIdxToIndex(fromIdx);
        var toIndex = ConverterSeatIdxToIndex(toIdx);

        // Both copies are taken before either SetComp call, so each slot receives the other's
        // original data.
        var toF = new FightData();
        toF.targets = mTagItems[fromIndex + mOpponentNum].FightData.targets;
        toF.atkValues = mTagItems[fromIndex + mOpponentNum].FightData.atkValues;

        var fromF = new FightData();
        fromF.targets = mTagItems[toIndex + mOpponentNum].FightData.targets;
        fromF.atkValues = mTagItems[toIndex + mOpponentNum].FightData.atkValues;

        mTagItems[fromIndex + mOpponentNum].SetComp(tmpFromPet, fromF);
        mTagItems[toIndex + mOpponentNum].SetComp(tmpToPet, toF);
    }

    /// <summary>
    /// Seats are 1-based: seat 1 maps to index 0.
    /// </summary>
    private int ConverterSeatIdxToIndex(int seatInt)
    {
        return seatInt - 1;
    }

    private void OnMarkTarget(BattlePetComp petComp)
    {
        // Uses the same index formula as AddData; the bound check below covers only the upper end.
        var adjustIdx = ConverterSeatIdxToIndex(petComp.SeatIdx) + (petComp.Side == BattleSide.Opponent ? 0 : mOpponentNum);
        if (adjustIdx < mTagItems.Length)
        {
            mTagItems[adjustIdx].OnBeMarked();
        }
    }
}
