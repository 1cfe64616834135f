/*
 * Drives the active fighting phase each frame. It refreshes the action queue, and only while no
 * pet is queued to act does it tick every living idle pet, self side first and then the opponent
 * side. After each pet it stops as soon as a pending next period that is not a battle period
 * appears, so the remaining pets do not act after the phase has been switched.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattlePeriod : BaseBattlePeriod
{
    protected override void OnStart()
    {

    }

    protected override void OnUpdate(float dt)
    {
        // 更新順序 Queue。
        CyterixInstance.BattleService.UpdateActionPetQueue();

        if (CyterixInstance.BattleService.ActionPetQueue.Count == 0)
        {
            for (int i = 0, count = CyterixInstance.BattleService.SelfBattlePetList.Count; i < count; ++i)
            {
                BattlePetComp battlePet = CyterixInstance.BattleService.SelfBattlePetList[i];

                if (battlePet.Hp > 0 && battlePet.IsIdle)
                {
                    battlePet.OnPeriodUpdate(dt);
                }

                // Any pet's update can request a period change, for example when a side is
                // defeated.
                if (!CyterixInstance.BattleService.IsNull() && CyterixInstance.BattleService.NextPeriod != null)
                {
                    if (CyterixInstance.BattleService.NextPeriod is BattlePeriod == false)
                    {
                        return; // 切換到別的時期了。
                    }
                }
            }

            for (int i = 0, count = CyterixInstance.BattleService.OpponentBattlePetList.Count; i < count; ++i)
            {
                BattlePetComp battlePet = CyterixInstance.BattleService.OpponentBattlePetList[i];

                if (battlePet.Hp > 0 && battlePet.IsIdle)
                {
                    battlePet.OnPeriodUpdate(dt);
                }

                if (!CyterixInstance.BattleService.IsNull() && CyterixInstance.BattleService.NextPeriod != null)
                {
                    if (CyterixInstance.BattleService.NextPeriod is BattlePeriod == false)
                    {
                        return; // 切換到別的時期了。
                    }
                }
            }
        }
    }
}
