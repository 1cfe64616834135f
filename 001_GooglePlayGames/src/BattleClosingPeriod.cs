/*
 * Handles the end of a battle once it has been decided. On start it locks the pet slots, plays the
 * victory or defeat effect and subscribes to the UI's end-of-show event. It also sets the dialog
 * period's next period to closing. When the end show finishes, an arena battle writes a log
 * comment and reports the result to the arena service. A lost mission battle logs the surviving
 * opponents and the wave, then fails the battle. A won mission battle counts fallen pets, fades to
 * black and moves the mission to its next event. The static closing flag is shared with the end
 * period so that closing starts only once.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 戰鬥結束。
/// </summary>
public class BattleClosingPeriod : BaseBattlePeriod
{
    private static BattleService.OnBattleMessageResponseFunPtr _OnCheckReciveS_A_SendSignResponseFunPtr;

    protected override void OnStart()
    {
        // Set here as well as in BattleEndPeriod.BattleClose, so a later BattleClose call returns
        // false instead of queuing a second closing period.
        _IsAlreadClosing = true;
        if (BattleMainUIComp.Instance != null)
        {
            // Lock 寵物欄位。
            BattleMainUIComp.Instance.LockPetGrids();
            // 顯示 WIN 大字效果。
            if (CyterixInstance.BattleContentService.RegionalType == RegionalLevel.Arena)
            {
                OnArenaBattleClosing();
            }
            else
            {
                OnBattleClosing();
            }
            // 設定事件。
            BattleMainUIComp.Instance.OnBattleEndShowFinishHandle += OnBattleEndShowFinish;
        }

        DialogPeriod._NextPeriodType = BattlePeriodType.BattleClosing;
    }

    protected override void OnExit()
    {
        if (BattleMainUIComp.Instance != null)
        {
            // Unsubscribes the handler added in OnStart, so a later battle's end show does not
            // call into this period.
            BattleMainUIComp.Instance.OnBattleEndShowFinishHandle -= OnBattleEndShowFinish;
        }
    }

    /// <summary>
    /// Arena result: on a win it plays the win music and the Victory effect, otherwise only the
    /// Failed effect.
    /// </summary>
    private void OnArenaBattleClosing()
    {
        if(CyterixInstance.BattleService.IsWin)
        {
            CyterixInstance.GameAudioService.PlayerBackGroundMusic(AudioMusicType.Win);
            BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.Victory, null);
        }
        else
        {
            BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.Failed, null);
        }
    }

    private void OnBattleClosing()
    {
        // For a mission win, the music and Victory effect wait until the lucky-soul request's
        // callback runs. A loss shows Failed at once.
        if (CyterixInstance.BattleService.IsWin)
        {
            // 如果戰鬥勝利，要送撈寶石要不要的伺服器。
            CyterixInstance.BattleService.OnCheckReciveLuckySoulRequest(() =>
            {
                CyterixInstance.GameAudioService.PlayerBackGroundMusic(AudioMusicType.Win);
                BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.Victory, null);
            });
        }
        else
        {
            BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.Failed, null);
        }        
    }

    private void OnBattleEndShowFinish()
    {
        string pet_UID_string = string.Empty;
        // Each branch overwrites LogComment. The arena branch reports the result to the arena
        // service, and the other branches end the battle themselves.
        if (CyterixInstance.BattleContentService.RegionalType == RegionalLevel.Arena)
        {
            if (CyterixInstance.BattleService.IsWin)
            {
                List<BattlePetComp> selfPetList = CyterixInstance.BattleService.SelfBattlePetList;
                CyterixInstance.BattleContentService.LogComment = "dead_player_pet_id:" + GetPlayerPetIdString(selfPetList, true);
            }
            else
            {
                List<BattlePetComp> opponentPetList = CyterixInstance.BattleService.OpponentBattlePetList;
                CyterixInstance.BattleContentService.LogComment = "alived_opponent_pet_id:" + GetPlayerPetIdString(opponentPetList, false);
            }
            CyterixInstance.ArenaService.SendArenaBattleFinish(CyterixInstance.BattleService.IsWin);
        }
        else if (!CyterixInstance.BattleService.IsWin)
        {
            // The row is looked up by the wave index within the current mission event (NowWave
            // minus PassWaveCount), the same index CreatePetPeriod uses to spawn opponents.
            var row = CyterixInstance.NpcPetService.GetBattleRow(CyterixInstance.BattleService.CurrentMissionEvent, CyterixInstance.BattleService.NowWave - CyterixInstance.BattleService.PassWaveCount);
            List<BattlePetComp> opponentPetList = CyterixInstance.BattleService.OpponentBattlePetList;

            for (int i = 0, count = opponentPetList.Count; i < count; ++i)
            {
                if (opponentPetList[i].PetData != null && !opponentPetList[i].IsDead)
                {
                    // Builds a dash-joined list of surviving opponents' PetId values, for example
                    // 12 and 40 give "12-40". Slots without PetData are skipped.
                    pet_UID_string += pet_UID_string == string.Empty ? opponentPetList[i].PetData.PetId.ToString() : "-" + opponentPetList[i].PetData.PetId;
                }
            }

            // With no survivors, the list part is empty, for example
            // "alived_opponent_pet_id:,wave:3".
            CyterixInstance.BattleContentService.LogComment = "alived_opponent_pet_id:" + pet_UID_string + ",wave:" + CyterixInstance.BattleService.NowWave;
            if (row != null)
            {
                CyterixInstance.BattleContentService.LogComment += ",battle_row.id:" + row.id;
            }
            else
            {
                CyterixInstance.BattleContentService.LogComment += ",battle_row.id:null";
            }

            CyterixInstance.BattleService.BattleFailed();
        }
        else
        {
            // A pending Dialog or BossBattle dialog event is cleared before moving on to the next
            // mission event.
            if (CyterixSingleton.MissionEventService.CurrentMissionDialogEvents != null)
            {
                if (CyterixSingleton.MissionEventService.CurrentMissionDialogEvents.type == MissionEventType.Dialog || CyterixSingleton.MissionEventService.CurrentMissionDialogEvents.type == MissionEventType.BossBattle)
                {
                    CyterixSingleton.MissionEventService.SetCurrentMissionDialogEventNull();
                }
            }
            int petsDie = 0;
            List<BattlePetComp> selfPetList = CyterixInstance.BattleService.SelfBattlePetList;
            for (int i = 0, count = selfPetList.Count; i < count; ++i)
            {
                // A pet counts as dead here when its Hp is exactly 0, not by IsDead as in
                // GetPlayerPetIdString.
                if (selfPetList[i].PetData != null && selfPetList[i].Hp == 0)
                {
                    petsDie++;
                    pet_UID_string += pet_UID_string == string.Empty ? selfPetList[i].PetData.PlayerPetID.ToString() : "-" + selfPetList[i].PetData.PlayerPetID;
                }
            }
            CyterixInstance.BattleContentService.NumberOfPetDie = petsDie;
            CyterixInstance.BattleContentService.LogComment = "dead_player_pet_id:" + pet_UID_string;
            // 換下一關，播放 FadeIn。
            BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.FadeIn, null, OnBattleEndFadeInFinish);
        }
    }

    /// <summary>
    /// Joins the PlayerPetID of each pet with PetData. When checkIsDead is true it keeps the dead
    /// pets, otherwise the living ones, for example "7-9". It returns an empty string if no pet
    /// matches.
    /// </summary>
    private string GetPlayerPetIdString(List<BattlePetComp> BattlePetList, bool checkIsDead)
    {
        string id = string.Empty;
        for (int i = 0, count = BattlePetList.Count; i < count; ++i)
        {
            if (BattlePetList[i].PetData != null)
            {
                if (checkIsDead ? BattlePetList[i].IsDead : !BattlePetList[i].IsDead)
                {
                    id += id == string.Empty ? BattlePetList[i].PetData.PlayerPetID.ToString() : "-" + BattlePetList[i].PetData.PlayerPetID;
                }
            }
        }
        return id;
    }

    /// <summary>
    /// Runs as the FadeIn callback, so the music stops and the event changes while the screen is
    /// black.
    /// </summary>
    private void OnBattleEndFadeInFinish()
    {
        // !!!注意這個一定要放在正式切換關卡 (FadeIn螢幕全黑) 時執行，不能在 FadeIn 動畫播完時執行!!!
        CyterixInstance.GameAudioService.StopBackGroundMusic();
        CyterixSingleton.MissionEventService.ChangeToNextEvent(false);
    }

    public static bool _IsAlreadClosing = false;
}
