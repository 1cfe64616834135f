/*
 * Shows the battle-end reward panels only after two separate signals have both arrived: the end of
 * all mission events and mission completion. OnInit hooks this service into the mission event
 * service and the stage service, and OnCompDestroy unhooks it. Each of the two signal handlers
 * adds one to a shared counter, and ShowRewardUI does nothing until that counter reaches 2. The
 * tame-pet checks return false to the mission event service whenever StartBattleTamePet reports
 * true.
 */
using UnityEngine;
using Cyterix;

public class BattleFinishService : CyterixService
{
    /// <summary>
    /// Counts how many of the two signals have arrived: events finished with no pet battle, and
    /// missions complete with the clearing UI requested.
    /// </summary>
    private int mWaitShowRewardUICounter;
    protected override void OnInit()
    {
        // These are plain assignments, so each callback replaces any earlier one, unlike the +=
        // subscriptions below.
        Singleton<MissionEventService>.Instance.OnOnlyDialogLeft = this.OnOnlyDialogLeft;
        Singleton<MissionEventService>.Instance.OnAllMissionEventBeforeFinish = this.OnAllMissionEventBeforeFinish;

        Singleton<MissionEventService>.Instance.OnAllMissionEventFinishHandle += OnAllMissionEventFinish;
        StageService.Instance.OnPlayerMissionsComplete += OnPlayerMissionsComplete;
    }

    protected override void OnCompDestroy()
    {
        Singleton<MissionEventService>.Instance.OnOnlyDialogLeft = null;
        Singleton<MissionEventService>.Instance.OnAllMissionEventBeforeFinish = null;

        Singleton<MissionEventService>.Instance.OnAllMissionEventFinishHandle -= OnAllMissionEventFinish;

        // StageService may already be gone at teardown, so it is checked before unsubscribing.
        if (!StageService.IsNull())
        {
            StageService.Instance.OnPlayerMissionsComplete -= OnPlayerMissionsComplete;
        }
    }

    void OnAllMissionEventFinish()
    {
        //所有事件结束，是否需要触发打法
        if (!TamePetService.IsNull() == false || !TamePetService.Instance.StartBattleTamePet())
        {
            //没有打宠
            mWaitShowRewardUICounter++;
            ShowRewardUI();
        }
    }

    void OnPlayerMissionsComplete(player_mission.row row, bool is_show_battle_clearing_ui, bool is_raids)
    {
        if (is_show_battle_clearing_ui == false)//是否显示战斗完成结算UI
            return;
        mWaitShowRewardUICounter++;
        ShowRewardUI();
    }

    void ShowRewardUI()
    {
        // For example, missions complete with the clearing UI, so the counter becomes 1 and the
        // method stops here; the events finish with no pet battle, so it becomes 2 and the panels
        // show, in either order.
        if (mWaitShowRewardUICounter < 2)
            return;

        if (!BattleService.IsNull())
        {
            GuiService.Instance.TriggerGuiEvent("Event_SetUIVisible", (int)EPositiveTransition.RIGHT, true);
        }

        if (!TamePetService.IsNull())
        {
            GuiService.Instance.TriggerGuiEvent("TamePetUIVisible_Event", (int)EPositiveTransition.RIGHT, true);
        }

        GuiService.Instance.TriggerGuiEvent("BattleEndRewardFirstUIVisible_Event", (int)(EPositiveTransition.LEFT), true);
        GuiService.Instance.TriggerGuiEvent("BattleEndRewardSecondUIVisible_Event", (int)(EPositiveTransition.LEFT), true);

        BaseUI battleEndRewardSecondUI = GuiService.Instance.GetWidget("BattleEndRewardSecondUI_Panel");
        if (battleEndRewardSecondUI != null)
        {
            BattleEndRewardSecondUIComp comp =
                battleEndRewardSecondUI.GetComponent<BattleEndRewardSecondUIComp>();

            if (comp != null)
            {
                // The close callback unloads mission resources, sets the menu message box layout,
                // shows loading and switches to the menu scene.
                comp.OnBattleEndRewardUIClose = () =>
                {
                    MissionResourceService.Instance.UnLoadMissionResource();

                    GameMessageBox.LayoutName = NameConvention.GetGameMessageBoxLayoutName(CustomSceneConfig.Menu);
                    LoadingService.Instance.Show(LoadingType.PUBLIC, 0, false);
                    LoadingService.Instance.SetLoadingText(0, "0");
                    SceneService.Instance.ChangeScene(CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.Menu));
                };
            }
        }
    }
    /// <summary>
    /// Returns false when a tame-pet battle starts; OnOnlyDialogLeft uses the same test.
    /// </summary>
    bool OnAllMissionEventBeforeFinish()
    {
        //判定这个mission所触发的宠物战斗是否可以触发

        if (!TamePetService.IsNull() && TamePetService.Instance.StartBattleTamePet())
        {
            //触发打法
            return false;
        }

        return true;
    }

    bool OnOnlyDialogLeft()
    {
        if (!TamePetService.IsNull() && TamePetService.Instance.StartBattleTamePet())
        {
            return false;
        }
        return true;
    }
}
