/*
 * Sets up the character creation scene. OnLoadData waits for the CreatePlayer asset bundles, then
 * waits for the "adv_bgm.unity3d" bundle. OnInit closes the loading screen and loads the
 * CreatePlayerUI layout. OnCompDestroy unloads the same bundle set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CyterixSTL;
using Cyterix;

[AddComponentMenu("Main/GameFlowMain")]
public class CreatePlayerMain : CyterixService {
    private bool mIsLoadingAssetBundles = true;

    #region Construct
    protected override void OnConstructor() {
        SetServiceType(ServiceType.ChildrenSceneRoot);
    }
    #endregion Construct

    #region OnLoad
	protected override IEnumerator OnLoadData() {
        InstanceService<ResourceGroupService>.Instance.ClearLoadedAssetBundleCount();
        Singleton<GameResourceGroupService>.Instance.LoadAssetBundles(CustomAssetBundleType.CreatePlayer.ConvertCustomEnum<AssetBundleType>(), delegate() {
            mIsLoadingAssetBundles = false;
        });

        // Resumes one frame at a time until the LoadAssetBundles callback clears the flag.
        while(mIsLoadingAssetBundles) {
            yield return false;
        }

        // Yielding the started coroutine keeps OnLoadData from finishing until the bgm bundle load
        // completes.
        yield return StartCoroutine(
                InstanceService<ResourceGroupService>.Instance.LoadAssetBundle(
                    null,
                    ResourceGroupService.ResourceGroup.bgm, 
                    "adv_bgm.unity3d"));
    }
    #endregion OnLoad

    #region Init
    protected override void OnInit() {
        InstanceService<LoadingService>.Instance.Close();

        InstanceService<LayoutService>.Instance.LoadLayout("CreatePlayerUI");
    }
    #endregion Init

    #region Destroy
    protected override void OnCompDestroy() {
        // Unloads the same bundle type that OnLoadData loaded.
        Singleton<GameResourceGroupService>.Instance.UnLoadAssetBundles(CustomAssetBundleType.CreatePlayer.ConvertCustomEnum<AssetBundleType>());
    }
    #endregion Destroy
}
