/*
 * Registers the scene-level services under PROJECT_SCENE, plus TeachService when teaching applies
 * to the current stage.
 */
using UnityEngine;
using Cyterix;
[AddComponentMenu("Essential/GameEssential")]
public class GameEssential : CyterixService
{
    protected override void OnConstructor()
    {
        base.SetServiceType(Cyterix.ServiceType.PROJECT_SCENE);
    }

    protected override void OnPreInit()
    {
        base.Register(typeof(TargetCameraService));
        base.Register(typeof(GameMessageBox));
        base.Register(typeof(CutsceneService));
        base.Register(typeof(DailyRewardService));
        base.Register(typeof(AdvSystemService));

        // Without a StageService no teaching check runs and TeachService is left out. With one,
        // TeachService is added if a teach mission exists or the current mission's row has a teach
        // event.
        if (!StageService.IsNull())
        {
            if (StageService.Instance.GetTeachMission() != null ||
                (StageService.Instance.CurrentPlayerMission != null &&
                    StageService.Instance.CurrentPlayerMission.MissionRow.HasTeachEvent))
            {
                base.Register(typeof(TeachService));//根据当前的任务切换教学服务
            }
        }
    }
}
