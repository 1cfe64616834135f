/*
 * Spawns the opponent pets for each new wave and then starts the battle. Each entry raises
 * NowWave. Arena battles take six opponent slots from the arena service, three for the first wave
 * and the rest for the second with random starting energy. Mission battles take NPC pets for the
 * current event's wave. A boss wave first loads a boss cutscene behind a waiting message.
 * Otherwise, if no prepared mission event takes over, the period moves straight to EnterBattle. On
 * exit, the first entry completes the loading screen and applies the player's arena buff, and each
 * arena wave applies the opponent buff.
 */
using UnityEngine;
using Cyterix;

public class CreatePetPeriod : BaseBattlePeriod
{
    private bool mIsFirstTimeIn = true;

    protected override void OnStart()
    {
        // Raised before spawning, so the first entry sees wave 1.
        CyterixInstance.BattleService.NowWave++;

        if (CyterixInstance.BattleContentService.RegionalType == RegionalLevel.Arena)
        {
            PetData[] petDatas = CyterixInstance.ArenaService.GetOpponentPets();
            if (petDatas == null)
            {
                string log = string.Format("Arena Battle Fail! NowWave={0}", CyterixInstance.BattleService.NowWave);
                CyterixDebug.Log(CyterixDebug.Type.Battle, CyterixDebug.Level.Error, log);
            }
            else
            {
                if (CyterixInstance.BattleService.NowWave == 1)
                {
                    // Slots 0 to 2 are the first wave. When all three are empty, subtract becomes
                    // 3 and the loop carries on through slots 3 to 5, placed in seats 1 to 3. For
                    // example, with slots 0 to 2 empty, slot 3 gives seat 3 - 3 + 1 = 1. If only
                    // some are empty, the loop stops at i = 3 and the gaps stay as empty seats.
                    int maxCount = 3;
                    int emptyCount = 0;
                    int subtract = 0;
                    for (int i = 0, count = 6; i < count && (i < maxCount || subtract > 0); ++i)
                    {
                        PetData petData = petDatas[i];
                        if (petData == null)
                        {
                            ++emptyCount;
                            if (i < maxCount && emptyCount == maxCount)
                            {
                                subtract = maxCount;
                            }
                            continue;
                        }

                        petData.UpdatePetSkillLevel();
                        int seat = i - subtract + 1;
                        CyterixInstance.BattleService.AddPet(petData, BattleSide.Opponent, seat);
                    }
                }
                else if (CyterixInstance.BattleService.NowWave == 2)
                {
                    int offset = 3;
                    for (int i = 0; i < offset; ++i)
                    {
                        // The second wave uses slots 3 to 5 in seats 1 to 3.
                        PetData petData = petDatas[i + offset];
                        if (petData == null)
                        {
                            continue;
                        }

                        petData.UpdatePetSkillLevel();
                        int seat = i + 1;
                        BattlePetComp battlePet = CyterixInstance.BattleService.AddPet(petData, BattleSide.Opponent, seat);
                        // The random value is applied as a percentage, for example MaxEnergyValue
                        // 100 with a value of 40 gives 40 energy.
                        battlePet.EnergyValue = battlePet.MaxEnergyValue * CyterixInstance.ArenaService.GetRandomEnergy() * 0.01f;
                    }
                }
            }
        }
        else
        {
            // 由 Battle Service 照順序產生 Pet，並放上戰場。
            var row = CyterixInstance.BattleService.CurrentMissionEvent;
            // Set only for mission battles. In the arena, IsBossPeriod keeps whatever value it
            // already had.
            CyterixInstance.BattleService.IsBossPeriod = (row.type == MissionEventType.BossBattle);

            if (row.ref_id > 0) // ref_id 若大於 0，表示有派出對手角色。
            {
                int waveCount = CyterixInstance.BattleService.NowWave - CyterixInstance.BattleService.PassWaveCount;
                PetData[] petDatas = CyterixInstance.NpcPetService.GetNpcPetDatas(row, waveCount);
                if (petDatas == null)
                {
                    string log = string.Format("NowWave: {0} / PassWaveCount: {1} / Current Mission Event Wave: {2} / battle.group_id: {3}", CyterixInstance.BattleService.NowWave, CyterixInstance.BattleService.PassWaveCount, waveCount, row.ref_id);
                    CyterixDebug.Log(CyterixDebug.Type.Battle, CyterixDebug.Level.Error, log);
                }
                else
                {
                    for (int i = 0, count = petDatas.Length; i < count; ++i)
                    {
                        PetData petData = petDatas[i];
                        if (petData == null)
                        {
                            continue;
                        }

                        petData.UpdatePetSkillLevel();
                        // Seat numbers follow array positions, so a null entry leaves its seat
                        // empty rather than shifting later pets.
                        CyterixInstance.BattleService.AddPet(petData, BattleSide.Opponent, i + 1);
                    }
                }
            }
        }

        if (CyterixInstance.BattleService.IsBossPeriod)
        {
            CyterixInstance.GameMessageBox.Show(GameMessage.Waiting);
            // The boss is looked up in opponent seat 2. Only a boss whose model type is fly
            // selects "p_c_boss_fly". Anything else, including a missing pet or row, selects
            // "p_c_boss_fly_big".
            BattlePetComp opponent_pet = CyterixInstance.BattleService.GetBattlePet(BattleSide.Opponent, 2);
            bool isFly = false;
            if (opponent_pet != null && opponent_pet.PetData != null && opponent_pet.PetData.IsBoss && opponent_pet.PetData.PetRow != null)
            {
                isFly = opponent_pet.PetData.PetRow.model_type == ModelType.fly;
            }
            string cutsceneName = isFly ? "p_c_boss_fly" : "p_c_boss_fly_big";
            CyterixInstance.CutsceneService.LoadCutscene("boss", OnLoadCutsceneComplete, cutsceneName);
            CyterixInstance.CutsceneService.PlayCutscene("clear", null, null);
        }
        else
        {
            if (!CyterixSingleton.MissionEventService.TriggerPrepareMissionEvent(BattlePeriodType.EnterBattle))
            {
                CyterixInstance.BattleService.SetNextPeriod(BattlePeriodType.EnterBattle, null);
            }
        }
    }

    protected override void OnExit()
    {
        if (!CyterixInstance.LoadingService.IsNull())
        {
            // Only on the first entry and only while the loading screen is showing, it is set to
            // an image loading screen at 100.
            if (mIsFirstTimeIn && CyterixInstance.LoadingService.IsShow)
            {
                CyterixInstance.LoadingService.Show(LoadingType.Image, 1.0f, false);
                CyterixInstance.LoadingService.SetLoadingText(0, 100.ToString());
            }
        }

        if (mIsFirstTimeIn && CyterixInstance.BattleContentService.RegionalType == RegionalLevel.Arena)
        {
            CyterixInstance.BattleService.CheckArenaBuff(BattleSide.Self);
        }

        // New opponents arrive every arena wave, so their buff is checked on every exit, while the
        // self buff is checked only once.
        if (CyterixInstance.BattleContentService.RegionalType == RegionalLevel.Arena)
        {
            CyterixInstance.BattleService.CheckArenaBuff(BattleSide.Opponent);
        }

        mIsFirstTimeIn = false;
        CyterixInstance.BattleService.IsShowFackPercent = false;
    }

    /// <summary>
    /// Entering battle waits for the boss cutscene load. The waiting message shown in OnStart is
    /// hidden first.
    /// </summary>
    private void OnLoadCutsceneComplete()
    {
        CyterixInstance.GameMessageBox.Hide(GameMessage.Waiting);

        if (!CyterixSingleton.MissionEventService.TriggerPrepareMissionEvent(BattlePeriodType.EnterBattle))
        {
            CyterixInstance.BattleService.SetNextPeriod(BattlePeriodType.EnterBattle, null);
        }
    }
}
