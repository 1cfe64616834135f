/*
 * Serves as the root of the intro scene. On init it closes the loading screen, shows it again in
 * progress mode, and changes to the GameFlow scene.
 */
using UnityEngine;

using Cyterix;

[AddComponentMenu("Main/IntroMain")]
public class IntroMain : CyterixService {
    #region Construct
    protected override void OnConstructor() {
        SetServiceType(ServiceType.ChildrenSceneRoot);
    }
    #endregion Construct

    #region Init
    protected override void OnInit() {
        InstanceService<LoadingService>.Instance.Close();
        ChangeScene();
    }
    #endregion Init

    private void ChangeScene() {
        InstanceService<LoadingService>.Instance.Show(LoadingType.Progress);
        InstanceService<SceneService>.Instance.ChangeScene(CustomSceneConfig.GameFlow.ConvertCustomEnum<SceneConfig>());
    }
}
