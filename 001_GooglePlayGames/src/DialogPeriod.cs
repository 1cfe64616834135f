/*
 * Plays a story dialog for the current mission event. It waits instead when a dialog or mask
 * tutorial is active. After the story, if no prepared dialog event takes over, it fades in, shows
 * the UI, closes the story and plays a hide transition. The static _NextPeriodType, set by the end
 * and closing periods, then decides the outcome. BattleClosing moves the mission to its next
 * event. Any other value enters that battle period, unless a prepared tutorial event intervenes.
 */
using UnityEngine;

public class DialogPeriod : BaseBattlePeriod
{
    public static BattlePeriodType _NextPeriodType;

    protected override void OnStart()
    {
        CyterixDebug.Log(CyterixDebug.Type.Battle, CyterixDebug.Level.Debug, "DialogPeriod => OnStart : ref_id = " + CyterixSingleton.MissionEventService.CurrentMissionEvent.ref_id);

        if (!CyterixInstance.TeachService.IsNull())
        {
            var row = CyterixInstance.TeachService.CurrentTeach;
            if (row != null)
            {
                // Dialog and mask tutorials drive the story themselves, so nothing is loaded here.
                if (row.teach_type == teach.Type.dialog || row.teach_type == teach.Type.mask)
                {
                    // 教學用劇情，等待 TeachService 結束時呼叫。
                    return;
                }
            }
        }

        CyterixInstance.CutsceneService.PlayCutscene("clear", null);

        CyterixInstance.AdvSystemService.LoadStory(CyterixSingleton.MissionEventService.CurrentMissionEvent.ref_id, true, OnDialogFinish);
    }

    private void OnDialogFinish()
    {
        if (!CyterixSingleton.MissionEventService.TriggerPrepareMissionEvent(MissionEventType.Dialog))
        {
            // 替換下一個 MissionEvent 前，播放 FadeIn。
            if (BattleMainUIComp.Instance)
            {
                BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.FadeIn, null, OnFadeInFinish);
            }
            else
            {
                OnFadeInFinish();
            }
        }
    }

    private void OnFadeInFinish()
    {
        // The UI is made visible again before the story closes.
        CyterixInstance.GuiService.TriggerGuiEvent("Event_SetUIVisible", 1, true);

        CyterixInstance.AdvSystemService.CloseStory();

        if (!CyterixInstance.AdvSystemService.IsNull())
        {
            CyterixInstance.AdvSystemService.PlayTransitions(AdvTransitionsType.HideChangeSceneEffect, OnTransitionsFinish);
        }
        else
        {
            OnTransitionsFinish();
        }
    }

    private void OnTransitionsFinish()
    {
        // BattleClosing here means the battle is over, so the mission advances instead of resuming
        // a battle period.
        if (_NextPeriodType == BattlePeriodType.BattleClosing)
        {
            CyterixSingleton.MissionEventService.ChangeToNextEvent();
        }
        else if (!CyterixSingleton.MissionEventService.TriggerPrepareMissionEvent(MissionEventType.Teach))
        {
            CyterixSingleton.MissionEventService.SetCurrentMissionDialogEventNull();
            CyterixInstance.BattleService.SetNextPeriod(_NextPeriodType, null);
        }
    }
}
