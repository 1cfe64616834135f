/*
 * Plays a pet's ultra skill: after an optional one-second delay it waits for the pet to finish
 * moving, plays a side-specific look cutscene with the other pets hidden, then applies the skill
 * and queues Battle. SetSkillData must be called first. The pet must hold the skill, sit in seat 3
 * or lower, be alive and not banned from skills; these are checked at start, again when the delay
 * ends and partly before the cutscene, and a failure sets the pet idle and returns to Battle at
 * once. Friend pets first play a seat-change cutscene.
 */
using UnityEngine;
using Cyterix;

public class UseSkillPeriod : BaseBattlePeriod
{
    private BattlePetEffectComp mFromPetEffectComp;
    private BattlePetComp[] mTargetPetComps;
    private float mDelayTimer = 0;
    private float mDelayTime = 1;
    private AtkData[][] mAtkValues;
    /// <summary>
    /// Look cutscene objects indexed by (int)BattleSide and built once per instance; the
    /// two-element array relies on Self and Opponent casting to 0 or 1.
    /// </summary>
    private GameObject[] mSkillLookCutsceneObj;

    public UseSkillPeriod()
    {
    }
    public void SetSkillData(BattlePetComp from, BattlePetComp[] targets)
    {
        mFromPetComp = from;
        mFromPetEffectComp = mFromPetComp.GetBattlePetEffectComp();
        mTargetPetComps = targets;
    }

    protected override void OnStart()
    {
        CyterixDebug.Log(CyterixDebug.Type.Battle, "UseSkillPeriod => OnStart : mFromPetComp = " + mFromPetComp + "  IsSkill = " + mFromPetComp.IsSkill + "  SeatIdx = " + mFromPetComp.SeatIdx + "  isDead = " + mFromPetComp.IsDead + " mHp = " + mFromPetComp.Hp);
        if ( mFromPetComp.IsSkill == true && mFromPetComp.SeatIdx <= 3 && mFromPetComp.IsDead == false && mFromPetComp.IsBan(BanType.UseSkill) == false )
        {
            if (mSkillLookCutsceneObj == null)
            {
                mSkillLookCutsceneObj = new GameObject[2];
                CutsceneService.CutsceneData tmpData = InstanceService<CutsceneService>.Instance.GetCutsceneData("ultra_skill_look_Self");
                if (tmpData != null)
                    mSkillLookCutsceneObj[(int)BattleSide.Self] = tmpData.GameObj;
                tmpData = InstanceService<CutsceneService>.Instance.GetCutsceneData("ultra_skill_look_Opponent");
                if (tmpData != null)
                    mSkillLookCutsceneObj[(int)BattleSide.Opponent] = tmpData.GameObj;
                // The opponent's look object is turned 180 degrees around Y so it faces opposite
                // the self side's.
                mSkillLookCutsceneObj[(int)BattleSide.Opponent].transform.eulerAngles = new Vector3(0, 180, 0);
            }
            if (InstanceService<BattleService>.IsNull() == false && InstanceService<BattleService>.Instance.IsNeedDelayUltraSkill == true)
                mDelayTimer = mDelayTime;
            else
                mDelayTimer = 0;
            mFromPetEffectComp.IsSkill = true;
        }
        else
        {
            CanelUseSkill();
        }
    }
    protected override void OnExit()
    {

    }
    /// <summary>
    /// On expiry, friend pets go to the seat-change cutscene and pets that died, lost the skill or
    /// got banned are cancelled. Otherwise the skill waits for movement, unless a cutscene is still
    /// playing; then the timer is set back to zero so the check repeats next update.
    /// </summary>
    protected override void OnUpdate(float dt)
    {
        if (mDelayTimer >= 0)
        {
            mDelayTimer -= dt;
            if (mDelayTimer < 0)
            {
                if (mFromPetComp.Side == BattleSide.Friend)
                    PlayFriendUltraChangeSeatCutScene();
                else if (mFromPetComp.IsDead == true || mFromPetComp.IsSkill == false || mFromPetComp.IsBan(BanType.UseSkill) == true)
                    CanelUseSkill();
                else if (mFromPetComp.GetBattlePetEffectComp().IsCutscenePlaying == false)
                {
                    CyterixDebug.Log(CyterixDebug.Type.Battle, "UseSkillPeriod => OnUpdate : UseSkill  WaitMoveFinish To PlayUltraSkillLookCutscene");
                    mFromPetComp.WaitMoveFinish(PlayUltraSkillLookCutscene);
                }
                else
                    mDelayTimer = 0;
            }
        }
    }

    private void PlayFriendUltraChangeSeatCutScene()
    {
        mFromPetEffectComp.PlayFriendUltraChangeSeat(true, OnPlayChangeSeatFinish);
    }

    private void OnPlayChangeSeatFinish()
    {
        mFromPetComp.WaitMoveFinish(PlayUltraSkillLookCutscene);
    }

    private void PlayUltraSkillLookCutscene()
    {
        CyterixDebug.Log(CyterixDebug.Type.Battle, "UseSkillPeriod => PlayUltraSkillLookCutscene : IsSkill = " + mFromPetComp.IsSkill + "  UISeat = " + mFromPetComp.GetBattlePetEffectComp().UISeat);
        // Back-seat pets and pets no longer holding the skill don't cast and return to Battle
        // immediately.
        if ( mFromPetComp.IsSkill == false || mFromPetComp.GetBattlePetEffectComp().UISeat == BattleSeat.Type.Back  )
        {
            mFromPetComp.IsIdle = true;
            InstanceService<BattleService>.Instance.SetNextPeriod(BattlePeriodType.Battle);
            InstanceService<BattleService>.Instance.ChangePeriodImmediate();
            return;
        }

        // The camera position is saved before the cutscene moves it.
        InstanceService<BattleEffectService>.Instance.CameraObj = GameObject.Find("Camera_01");
        InstanceService<BattleEffectService>.Instance.SaveCameraPos();
        
        if (mSkillLookCutsceneObj != null)
        {
            // Friend pets use the self side's look object, placed at the caster's position.
            Vector3 tmpPos = mFromPetComp.transform.localPosition;
            BattleSide tmpSide = mFromPetComp.Side;
            if (tmpSide == BattleSide.Friend)
                tmpSide = BattleSide.Self;
            mSkillLookCutsceneObj[(int)tmpSide].transform.localPosition = tmpPos;
        }

        // Gives ultra_skill_look_Opponent for opponents and ultra_skill_look_Self for self and
        // friend pets, the names PrepareBattlePeriod loads.
        string tmpScriptName = "ultra_skill_look_";
        if (mFromPetComp.Side == BattleSide.Opponent)
            tmpScriptName += BattleSide.Opponent;
        else
            tmpScriptName += BattleSide.Self;
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_SetUIVisible", (int)MainUISetZoomType.PlayUltraSkill, true);

        BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.MaxSkill, mFromPetComp);
        InstanceService<CutsceneService>.Instance.ChangeConnectObject(tmpScriptName, "Player_1", mFromPetComp.name);
        InstanceService<BattleEffectService>.Instance.UltraLookOtherPetVisible(false, mFromPetComp);
        mFromPetEffectComp.CancelDef();
        mFromPetEffectComp.SetStateEffectVisible(false);
        mFromPetComp.ClearEnergyAndHideCasting();
        // For player-side casters, the caster's own back-row pets and the friend fill Player_2.
        // Example: three back pets plus a friend give four names, indices 0 to 2 for the back pets
        // and index 3 for the friend, or for self seat 2's pet when the friend is the caster.
        if (mFromPetComp.Side == BattleSide.Self || mFromPetComp.Side == BattleSide.Friend)
        {
            BattlePetComp[] petCompList = InstanceService<BattleService>.Instance.GetPetList(mFromPetComp, skill.Target.self, skill.Direction.back, skill.Range.all);
            int tmpCount =  (petCompList == null ? 0 : petCompList.Length ) + (InstanceService<BattleService>.Instance.FriendBattlePet == null ? 0 : 1);
            if ( tmpCount > 0 )
            {
                string[] com = new string[tmpCount];
                if (petCompList != null)
                {
                    for (int i = 0; i < petCompList.Length; i++)
                        com[i] = petCompList[i].name;
                }
                if (InstanceService<BattleService>.Instance.FriendBattlePet != null)
                    com[tmpCount - 1] = mFromPetComp.Side == BattleSide.Friend ? InstanceService<BattleService>.Instance.GetBattlePet(BattleSide.Self, 2).name : InstanceService<BattleService>.Instance.FriendBattlePet.name;
                InstanceService<CutsceneService>.Instance.ChangeConnectObject(tmpScriptName, "Player_2", com);
            }
            
        }
        // The skill's effect is applied only when the look cutscene finishes.
        InstanceService<CutsceneService>.Instance.PlayCutscene(tmpScriptName, null, () => { UseSkill(); });
    }
    private void UseSkill()
    {
        mAtkValues = mFromPetComp.OnUseSkill(mTargetPetComps);
        InstanceService<BattleService>.Instance.AfterFight(mFromPetComp, mTargetPetComps, mAtkValues);
        // Unlike the cancel paths, this queues Battle without forcing an immediate change.
        InstanceService<BattleService>.Instance.SetNextPeriod(BattlePeriodType.Battle);
    }

    private void CanelUseSkill()
    {
        // Cancels on the pet, sets it idle and returns to Battle immediately.
        mFromPetComp.IsIdle = true;
        mFromPetComp.CanelUseSkill();
        InstanceService<BattleService>.Instance.SetNextPeriod(BattlePeriodType.Battle);
        InstanceService<BattleService>.Instance.ChangePeriodImmediate();
    }
}
