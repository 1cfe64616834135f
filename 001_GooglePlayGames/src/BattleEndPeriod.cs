/*
 * Runs the phase right after a battle is decided. On a win it locks the battle and waits until all
 * three self pets are in the front seat with no cutscene playing. It then stops their actions and
 * plays the "win" cutscene, whose completion releases the lock. After that, OnUpdate acts only
 * once: it fades into the next wave or event when another battle remains, or moves to the closing
 * period otherwise. The mIsAlreadyChangeEvent flag keeps later frames from repeating this step.
 */
using UnityEngine;

public class BattleEndPeriod : BaseBattlePeriod
{
    private bool mIsNeedPlayWin;
    private bool mIsWinPlaying;
    private bool mIsAlreadyChangeEvent;

    protected override void OnStart()
    {
        // Trims the action queue down to its first entry, so at most the pet already at the head
        // stays in it.
        while (CyterixInstance.BattleService.ActionPetQueue.Count > 1)
        {
            CyterixInstance.BattleService.ActionPetQueue.RemoveAt(1);
        }
        if (CyterixInstance.BattleService.IsWin)
        {
            mIsNeedPlayWin = true;
            // Holds OnUpdate at its early return until OnPlayWinComplete clears the lock after the
            // win cutscene.
            CyterixInstance.BattleService.IsBattleFinishLock = true;
            BattleMainUIComp.Instance.LockPetGrids();
        }
        mIsAlreadyChangeEvent = false;
    }

    protected override void OnUpdate(float dt)
    {
        // Retried every frame until PlayWinCutscene gets past its seat checks and clears
        // mIsNeedPlayWin.
        if (mIsNeedPlayWin)
        {
            PlayWinCutscene();
        }

        if (CyterixInstance.BattleService.IsBattleFinishLock || CyterixInstance.BattleService.IsPeriodLock || mIsWinPlaying)
        {
            return;
        }

        // Ensures the transition below runs once per period start.
        if (mIsAlreadyChangeEvent)
        {
            return;
        }

        // 贏。
        if (CyterixInstance.BattleService.IsWin)
        {
            // 準備下一場。
            CyterixInstance.BattleService.DeleteOpponent();
            CyterixInstance.BattleService.ClearActionPetQueue();

            // If another battle remains, the FadeIn callback runs BattleEnd. Without a UI it is
            // called directly.
            if (CyterixInstance.BattleService.IsHasNextBattle)
            {

                if (BattleMainUIComp.Instance != null)
                {
                    BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.FadeIn, null, BattleEnd);
                }
                else
                {
                    BattleEnd();
                }
            }
            else // 玩家全破。
            {
                BattleClose();
            }
        }
        else // 輸。
        {
            BattleClose();
        }
        mIsAlreadyChangeEvent = true;
    }

    private void PlayWinCutscene()
    {
        // Set before the seat checks, so OnUpdate waits even on frames where the cutscene cannot
        // start yet.
        mIsWinPlaying = true;

        // 需等待全鏡的播完。
        for (int simulatedSeat = 1; simulatedSeat <= 3; ++simulatedSeat)
        {
            var pet = CyterixInstance.BattleService.GetBattlePet(BattleSide.Self, simulatedSeat);
            BattlePetEffectComp pet_EffectComp = pet.GetComponent<BattlePetEffectComp>();
            // Waits if any of seats 1 to 3 is still playing a cutscene or is not yet in the Front
            // UI seat.
            if (pet_EffectComp.IsCutscenePlaying || pet_EffectComp.UISeat != BattleSeat.Type.Front)
            {
                return;
            }
        }

        CyterixDebug.Log(CyterixDebug.Type.Battle, CyterixDebug.Level.Debug, "Play Win Cutscene");

        mIsNeedPlayWin = false;

        // 停止戰鬥中目前的動作。
        for (int i = 0, count = CyterixInstance.BattleService.SelfBattlePetList.Count; i < count; ++i)
        {
            CyterixInstance.BattleService.SelfBattlePetList[i].IsDef = false;
            CyterixInstance.BattleService.SelfBattlePetList[i].IsLazy = false;
            CyterixInstance.BattleService.SelfBattlePetList[i].IsIdle = true;
            CyterixInstance.BattleService.SelfBattlePetList[i].CanelUseSkill();
            CyterixInstance.BattleService.SelfBattlePetList[i].GetComponent<BattlePetEffectComp>().StopAnimAndEffect(true, true);
        }
        // 設定 win 連線物件。
        for (int simulatedSeat = 1; simulatedSeat <= 3; ++simulatedSeat)
        {
            BattlePetComp pet = CyterixInstance.BattleService.GetBattlePet(BattleSide.Self, simulatedSeat);
            BattlePetEffectComp petEffectComp = pet.GetBattlePetEffectComp();

            string connectName = string.Empty;
            if (petEffectComp.ModelObj != null)
            {
                connectName = petEffectComp.ModelObj.name;
            }

            // Binds the cutscene slots "Player_1" to "Player_3" to each pet's model object name,
            // or an empty name when the pet has no model.
            CyterixInstance.CutsceneService.ChangeConnectObject("win", "Player_" + simulatedSeat, connectName);
        }
        // 播放 Cutscene。
        CyterixInstance.CutsceneService.PlayCutscene("win", null, OnPlayWinComplete);

        // 清空射向對方的技能。
        CyterixInstance.BattleService.CoopSkillLaunchers = null;
    }

    /// <summary>
    /// Clears the playing flag and the finish lock, which lets OnUpdate continue on its next frame.
    /// </summary>
    private void OnPlayWinComplete()
    {
        mIsWinPlaying = false;

        CyterixInstance.BattleService.IsBattleFinishLock = false;

        if (CyterixInstance.BattleService.IsBattleFinishLock)
        {
            OnPlayWinComplete();
        }
    }

    private void BattleEnd()
    {
        // Arena battles always spawn the next opponent wave.
        if (CyterixInstance.BattleContentService.RegionalType == RegionalLevel.Arena)
        {
            CyterixInstance.BattleService.SetNextPeriod(BattlePeriodType.CreatePet, null);
        }
        else
        {
            var currentEvent = CyterixInstance.BattleService.CurrentMissionEvent;
            int maxWaveCount = CyterixInstance.NpcPetService.GetBattleWaveCount(currentEvent.ref_id);
            // Wave index within the current mission event. For example, NowWave 5 with
            // PassWaveCount 3 gives 2. If the event has 3 waves, another CreatePet follows. If it
            // has 2, PassWaveCount becomes 5 and the mission moves to its next event.
            int currentWaveCount = CyterixInstance.BattleService.NowWave - CyterixInstance.BattleService.PassWaveCount;

            if (currentWaveCount < maxWaveCount)
            {
                CyterixInstance.BattleService.SetNextPeriod(BattlePeriodType.CreatePet, null);
            }
            else
            {
                CyterixInstance.BattleService.PassWaveCount = CyterixInstance.BattleService.NowWave;
                CyterixInstance.BattleService.ResetBattleSpeed();

                // Tells the dialog period that follows to finish by moving to the next mission
                // event.
                DialogPeriod._NextPeriodType = BattlePeriodType.BattleClosing;

                CyterixInstance.BattleService.ChangeToNextEvent();

            }
        }
    }

    /// <summary>
    /// Returns false without changing the period when closing has already started. It resets battle
    /// speed either way.
    /// </summary>
    public bool BattleClose()
    {
        CyterixInstance.BattleService.ResetBattleSpeed();

        if (BattleClosingPeriod._IsAlreadClosing)
        {
            return false;
        }
        else
        {
            BattleClosingPeriod._IsAlreadClosing = true;
        }
        CyterixInstance.BattleService.SetNextPeriod(BattlePeriodType.BattleClosing, null);

        return true;
    }


}
