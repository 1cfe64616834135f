/*
 * Loads everything the battle needs, shows a progress bar that rises slowly while loading runs,
 * and starts the battle once loading ends. It registers the battle's child services, waits in
 * OnLoadData for the battle asset bundles, and in OnInit loads the layout and calls
 * IsNeedLoadData. That method requests three player models, a numbered battle scene and the
 * mission resources. Each completion callback sets its flag and calls OnLoadAllComplete, which
 * moves the battle to PrepareBattle only when all three flags are set. A re-login inside the
 * battle scene reruns IsNeedLoadData for parts not yet done, and teardown pins the bar at 100 and
 * unhooks the re-login event.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Cyterix;
using CyterixSTL;

internal class BattleMain : CyterixService {
    /// <summary>
    /// Starts true so the OnLoadData loop waits from its first pass, and only the LoadAssetBundles
    /// callback clears it.
    /// </summary>
    private bool mIsLoadingAssetBundles = true;
    /// <summary>
    /// These three flags form the gate in OnLoadAllComplete; nothing shown resets them, so a
    /// re-login reload requests only the parts still unfinished.
    /// </summary>
    private bool mIsSceneLoadComplete;
    private bool mIsLoadPlayerComplete;
    private bool mIsLoadMissionResourceComplete;

    /// <summary>
    /// Fraction shown on the loading bar; ShowFakePercent only raises it and caps it at 0.9.
    /// </summary>
    private float mFakePercent;
    /// <summary>
    /// Counts OnLoadPlayerComplete calls against the three player model requests.
    /// </summary>
    private int mLoadCompleteCount;

    #region Construct
    protected override void OnConstructor() {
        SetServiceType(ServiceType.ChildrenSceneRoot);
    }
    #endregion Construct

    #region Init
    protected override void OnPreInit() {
        Register(typeof(BattleService));
        Register(typeof(BattleStageService));
        Register(typeof(BattleEffectService));
        Register(typeof(JumperNumberUIService));
        Register(typeof(TamePetService));
        Register(typeof(BattleFinishService));
    }

    protected override void OnInit() {
        ShowFakePercent(Time.deltaTime);

        //Main
        InstanceService<LayoutService>.Instance.LoadLayout("BattleMainUI");
        ShowFakePercent(Time.deltaTime);
        // Stays true until OnLoadAllComplete clears it after every part has loaded.
        InstanceService<LoginService>.Instance.IsRequestingDataToServer = true;

        // The return value is ignored; on first init all flags are false, so every part is
        // requested.
        IsNeedLoadData();

        // Plain assignment replaces any earlier handler, and OnCompDestroy sets it back to null.
        Singleton<MissionEventService>.Instance.OnShowDialogEvent = OnShowDialogEvent;
        // Paired with the -= in OnCompDestroy, so the handler does not outlive this service.
        InstanceService<LoginService>.Instance.OnReLoginSuccessEvent += OnReLoginSuccessEvent;
    }
    #endregion Init

    #region Destroy
    protected override void OnCompDestroy() {
        Singleton<MissionEventService>.Instance.OnShowDialogEvent = null;

        if(!InstanceService<LoadingService>.IsNull()) {
            // Leaving the battle forces the bar to full with the text "100" instead of the capped
            // fake value.
            InstanceService<LoadingService>.Instance.Show(LoadingType.Progress, 1f);
            InstanceService<LoadingService>.Instance.SetLoadingText(0, new string[]{"100"});
        }

        // The IsNull check skips the unsubscribe when no LoginService instance exists at teardown.
        if(!InstanceService<LoginService>.IsNull()) {
            InstanceService<LoginService>.Instance.OnReLoginSuccessEvent -= OnReLoginSuccessEvent;
        }
    }
    #endregion Destroy

    #region OnLoad
    protected override IEnumerator OnLoadData() {
        ShowFakePercent(Time.deltaTime);
        InstanceService<ResourceGroupService>.Instance.ClearLoadedAssetBundleCount();
        Singleton<GameResourceGroupService>.Instance.LoadAssetBundles(CustomAssetBundleType.Battle.ConvertCustomEnum<AssetBundleType>(), delegate() {
            mIsLoadingAssetBundles = false;
        });

        // Yielding a non-enumerator value makes the coroutine resume on the next frame, so the bar
        // keeps rising while the bundles load.
        while(mIsLoadingAssetBundles) {
            ShowFakePercent(Time.deltaTime);
            yield return false;
        }
    }

    private void OnShowDialogEvent(mission_event.row mission_event_row) {
        InstanceService<BattleService>.Instance.SetNextPeriod(BattlePeriodType.Dialog);
    }

    private void ShowFakePercent(float dt) {
        // The bar moves only when a LoadingService exists, BattleService's IsShowFackPercent is
        // set and SmartFoxService reports a login.
        if(!InstanceService<LoadingService>.IsNull() && InstanceService<BattleService>.Instance.IsShowFackPercent && InstanceService<SmartFoxService>.Instance.IsLogin) {
            // A long frame adds at most 0.4 × 0.1 = 0.04, so the bar takes at least 2.25 seconds
            // of frames to reach the 0.9 cap.
            float deltaTime = (dt > 0.1f) ? 0.1f : dt;
            mFakePercent += 0.4f * deltaTime;
            if(mFakePercent > 0.9f) {
                mFakePercent = 0.9f;
            }
            InstanceService<LoadingService>.Instance.Show(LoadingType.Progress, mFakePercent);
            // The text truncates the value, so 0.537 is shown as "53".
            InstanceService<LoadingService>.Instance.SetLoadingText(0, new string[]{((int)(mFakePercent * 100)).ToString()});
        }
    }

    protected override void OnUpdate(float dt) {
        ShowFakePercent(dt);
    }

    #region Player
    /// <summary>
    /// All three player model requests share this callback; the load result is not used, and the
    /// third call sets the flag.
    /// </summary>
    private void OnLoadPlayerComplete(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file) {
        mLoadCompleteCount ++;
        // The count is reset each time the player models are requested, so a re-login reload
        // counts from zero.
        if(mLoadCompleteCount < 3) {
            return;
        }

        mIsLoadPlayerComplete = true;
        OnLoadAllComplete();
    }

    /// <summary>
    /// Only rechecks the gate; it sets no flag of its own.
    /// </summary>
    private void OnLoadSelfPlayerComplete(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file) {
        OnLoadAllComplete();
    }

    private void OnLoadEnemyPlayerComplete(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file) {
        // On a null result it logs and returns without rechecking the gate.
        UnityEngine.Object playerRes = InstanceService<ResourceGroupService>.Instance.LoadResource(group, file);
        if(playerRes == null) {
            CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Error, "BattleMain : OnLoadEnemyPlayerComplete => BattleMain load EnemyPlayer fail!!");
            return;
        }

        GameObject obj = (GameObject)GameObject.Instantiate(playerRes);
        obj.name = "EnemyPlayer";

        OnLoadAllComplete();
    }
    #endregion Player

    private void OnLoadSceneComplete(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file) {
        // Adds the loaded scene, by its file name, on top of the scenes already open.
        Application.LoadLevelAdditive(file);
        mIsSceneLoadComplete = true;
        OnLoadAllComplete();
    }

    private void OnLoadAllComplete() {       
        // Each callback calls this, and only the one that finishes last gets past the check.
        if(!mIsLoadPlayerComplete || !mIsSceneLoadComplete || !mIsLoadMissionResourceComplete) {
            return;
        }
        InstanceService<LoginService>.Instance.IsRequestingDataToServer = false;
        InstanceService<BattleService>.Instance.SetNextPeriod(BattlePeriodType.PrepareBattle);
    }

    private bool IsNeedLoadData(bool isRelogin = false) {
        // Returns true when at least one part was requested and false when everything has already
        // loaded.
        if(!mIsLoadPlayerComplete || !mIsSceneLoadComplete || !mIsLoadMissionResourceComplete) {
            AssetBundleType abt = CustomAssetBundleType.Battle.ConvertCustomEnum<AssetBundleType>();
            if(!mIsLoadPlayerComplete) {
                // Resets the count before the three requests, so the third callback of this round
                // sets the flag.
                mLoadCompleteCount = 0;
                Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(
                    abt,
                    ResourceGroupService.ResourceGroup.common,
                    "p_SelfPlayer",
                    OnLoadPlayerComplete);
                Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(
                    abt,
                    ResourceGroupService.ResourceGroup.common,
                    "p_OpponentPlayer",
                    OnLoadPlayerComplete);
                Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(
                    abt,
                    ResourceGroupService.ResourceGroup.common,
                    "p_FriendPlayer",
                    OnLoadPlayerComplete);

            }
            if(!mIsSceneLoadComplete) {
                // Pads the index to three digits: 7 gives "battle_scene_007", and 1234 gives
                // "battle_scene_1234".
                string scene_name = string.Format("battle_scene_{0:000}", InstanceService<StageService>.Instance.BattleSceneIndex);
                Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(
                    abt,
                    ResourceGroupService.ResourceGroup.common,
                    scene_name,
                    OnLoadSceneComplete);
            }
            if(!mIsLoadMissionResourceComplete) {
                // On re-login the mission resources are unloaded and set again from the current
                // mission before they load.
                if(isRelogin) {
                    Singleton<MissionResourceService>.Instance.UnLoadMissionResource();
                    Singleton<MissionResourceService>.Instance.SetMissionResouce(InstanceService<StageService>.Instance.CurrentPlayerMission.MissionRow);
                }
                Singleton<MissionResourceService>.Instance.LoadMissionResource(delegate() {
                    mIsLoadMissionResourceComplete = true;
                    OnLoadAllComplete();
                });
            }
            return true;
        }
        return false;
    }
    #endregion OnLoad

    private void OnReLoginSuccessEvent() {
        // Reloads only when the current scene name matches the battle scene's name.
        if(InstanceService<SceneService>.Instance.CurrentScene.Equals(CustomSceneConfig.Battle.ConvertCustomEnum<SceneConfig>().ToString())) {
            IsNeedLoadData(true);
        }
    }
}
