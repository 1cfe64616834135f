/*
 * Runs one attack for a single pet. OnStart checks that the attacker may act, marks it as
 * attacking and waits for its move to finish before calling Fight. Fight either applies the attack
 * through BattleService or cancels. Every path queues Battle as the next period, and the cancel
 * path also switches to it immediately.
 */
using System;
using System.Linq;
using Cyterix;

public class AttackPeriod : BaseBattlePeriod
{
    private BattlePetComp[] mTargetPetComps;

    public void SetAttackData(BattlePetComp from, BattlePetComp[] targets)
    {
        mFromPetComp = from;
        mTargetPetComps = targets;
    }

    protected override void OnStart()
    {
        // A pet banned from acting, or one in a seat above index 3, does not attack at all.
        if (mFromPetComp.IsBan(BanType.Action) || mFromPetComp.SeatIdx > 3)
        {
            CanelAttack();
            return;
        }
        mFromPetComp.GetBattlePetEffectComp().IsAtking = true;
        mFromPetComp.WaitMoveFinish(Fight);

        // Battle is queued at once, before Fight runs, and Fight queues it again when it finishes.
        InstanceService<BattleService>.Instance.SetNextPeriod(BattlePeriodType.Battle, null);
    }

    protected override void OnUpdate(float dt) { }

    void Fight()
    {
        // Only attacks if still marked attacking and on a front seat; otherwise it cancels.
        if (mFromPetComp.GetBattlePetEffectComp().IsAtking
            && mFromPetComp.Seat == BattleSeat.Type.Front)
        {
            AtkData[][] atkData = mFromPetComp.OnFight(mTargetPetComps);
            InstanceService<BattleService>.Instance.AfterFight(mFromPetComp, mTargetPetComps, atkData);

            InstanceService<BattleService>.Instance.SetNextPeriod(BattlePeriodType.Battle, null);
            return;
        }
        CanelAttack();
    }

    void CanelAttack()
    {
        mFromPetComp.IsIdle = true; //仅作为是否在正常idle的标志
        mFromPetComp.GetBattlePetEffectComp().IsAtking = false;
        InstanceService<BattleService>.Instance.SetNextPeriod(BattlePeriodType.Battle, null);
        // Cancelling switches period at once instead of waiting, so the battle does not stall on a
        // pet that never fights.
        InstanceService<BattleService>.Instance.ChangePeriodImmediate();
    }
}
