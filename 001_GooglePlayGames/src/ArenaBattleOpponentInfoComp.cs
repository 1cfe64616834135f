/*
 * Fills three pet icons with the arena opponent's pets whenever the battle enters a wave. OnInit
 * finds the icons PetIcon_1 to PetIcon_3 and subscribes to BattleService's period changes.
 * OnCompDestroy removes that subscription. On EnterBattle, the handler reads the opponent's pets,
 * picks which block of entries to show based on the wave, and plays a filled or empty animation on
 * each icon.
 */
using System;
using Cyterix;

/// <summary>
/// 競技場前進戰鬥過度畫面使用
/// </summary>
class ArenaBattleOpponentInfoComp : CyterixComponent
{
    /// <summary>
    /// A slot stays null if its child is missing; the handler skips null slots.
    /// </summary>
    private PetIconComp[] mPetIconList = new PetIconComp[3];


    protected override void OnInit()
    {
        BaseUI ui = GetComponent<BaseUI>();

        for (int i = 0; i < 3; ++i)
        {
            BaseUI petIcon = ui.GetChild("PetIcon_" + (i + 1));
            if (petIcon != null)
            {
                mPetIconList[i] = petIcon.GetComponent<PetIconComp>();
            }
            else
            {
                CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error, "ArenaBattleOpponentInfoComp get PetIcon_" + (i + 1) + " fail !!", null, true, false);
            }
        }
        
        // OnCompDestroy unsubscribes this handler.
        InstanceService<BattleService>.Instance.OnChangePeriodHandle += OnChangePeriodHandle;
    }

    protected override void OnCompDestroy()
    {
        // Skips unsubscribing when the battle service instance no longer exists.
        if (!InstanceService<BattleService>.IsNull())
            InstanceService<BattleService>.Instance.OnChangePeriodHandle -= OnChangePeriodHandle;
    }

    private void OnChangePeriodHandle(BattlePeriodType periodType)
    {
        if (periodType == BattlePeriodType.EnterBattle)
        {
            PetData[] opponentsCard = InstanceService<ArenaService>.Instance.GetOpponentPets();
            if (opponentsCard == null || opponentsCard.Length == 0)
            {
                return;
            }

            // Offset into the opponent array. In wave 1 it becomes 3 only if entries 0–2 are all
            // null, so entries 3–5 are shown; otherwise it stays 0. Other waves always use 0. The
            // array must hold at least 3 entries, or 6 when the offset is 3.
            int optional = 0;

            if (InstanceService<BattleService>.Instance.NowWave == 1)
            {
                for (int i = 0; i < 3; ++i)
                {
                    if (opponentsCard[i] == null)
                    {
                        ++optional;
                    }
                }

                optional = optional == 3 ? 3 : 0;
            }

            for (int i = 0; i < mPetIconList.Length; ++i)
            {
                if (mPetIconList[i] != null && opponentsCard[i + optional] != null)
                {
                    // Filled icons play offset 20, and SetPetInfo's flag is true only in wave 2.
                    mPetIconList[i].PlayAnimation(GuiState.AdvSceneGuiStateUpdate + 20);
                    mPetIconList[i].SetPetInfo(opponentsCard[i + optional].PetRow, InstanceService<BattleService>.Instance.NowWave == 2);
                }
                else if (mPetIconList[i] != null)
                {
                    // Empty icons play 21 plus (2 minus wave): wave 1 gives 22 and wave 2 gives
                    // 21.
                    mPetIconList[i].PlayAnimation(GuiState.AdvSceneGuiStateUpdate + 21 + (2 - InstanceService<BattleService>.Instance.NowWave));
                }
            }
        }
    }
}
