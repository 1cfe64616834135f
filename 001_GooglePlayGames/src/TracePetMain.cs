/*
 * Drives the TracePet scene as a MainService that registers TamePetService and
 * BattleFinishService. OnLoadData flags a data request and waits until LoadAsset's two callbacks
 * raise mLoadingIndex to 2. OnInit then loads the scene additively with its layout, hooks dialog,
 * teach and relogin handlers, and clears the flag. Dialogs chain through OnDialogFinish and a
 * transition into OnTransitionsFinish, which triggers teaching or advances the event.
 * OnCompDestroy unhooks these handlers and unloads the bundles.
 */
using System.Collections;
using Cyterix;
using UnityEngine;

public class TracePetMain : CyterixService
{
    #region Init static defeine .
	
	private bool mIsShowPrepareDialog = false;
	private int mLoadingIndex = 0;
	
	protected override void OnConstructor()
    {
        base.SetServiceType (ServiceType.MainService);
    }
	
	protected override void OnPreInit ()
	{
		base.Register(typeof(TamePetService));
		base.Register(typeof(BattleFinishService));
        
	}
	
	#endregion
	
	protected override IEnumerator OnLoadData()
	{
		InstanceService<LoginService>.Instance.IsRequestingDataToServer = true;
      LoadAsset(false);
        // Keeps yielding until the asset-bundle callback and the mission-resource callback have
        // each incremented mLoadingIndex once; if either never fires, loading never completes.
        while(mLoadingIndex < 2 )
       {
			yield return false;
		}

    }


	protected override void OnInit ()
	{
		
	
		string traceScneName = Singleton<MissionEventService>.Instance.GetTracePetSceneName();
		// Cuts the name at its last underscore to get the resource name, so Forest_2 gives Forest,
		// while the full name goes to LoadLevelAdditive. A name with no underscore makes
		// LastIndexOf return -1, and Substring then throws.
		string realScnName = traceScneName.Substring(0, traceScneName.LastIndexOf('_'));
		
		//Load Asset,Scene
        Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(CyterixConvert.ConvertCustomEnum<AssetBundleType>(CustomAssetBundleType.TracePet), ResourceGroupService.ResourceGroup.General, 
			realScnName, 
			(UnityEngine.Object a, ResourceGroupService.ResourceGroup b, string c) => 
			{
				Application.LoadLevelAdditive(traceScneName);
				InstanceService<LayoutService>.Instance.LoadLayout("TracePetUI");
			});
				
		Singleton<MissionEventService>.Instance.OnShowDialogEvent = OnShowDialogEvent;
	
		
		
		if(!InstanceService<TeachService>.IsNull())
		{
			InstanceService<TeachService>.Instance.OnTeachFinish += OnTransitionsFinish;
		}

	
		
        // A false result means no prepare dialog was triggered, so the ready countdown starts at
        // once; otherwise it is not started here.
        mIsShowPrepareDialog = Singleton<MissionEventService>.Instance.TriggerPrepareMissionEvent(MissionEventType.Dialog);
		
		if(!mIsShowPrepareDialog)
		{
			TracePetManager.Instance.ReadyCountDown();
		}

        InstanceService<LoginService>.Instance.OnReLoginSuccessEvent += OnReLoginSuccessEvent;
		InstanceService<LoginService>.Instance.IsRequestingDataToServer = false;
	}
	
	
	
	protected override void OnCompDestroy ()
	{
		Singleton<MissionEventService>.Instance.OnShowDialogEvent = null;
		
		if(!InstanceService<TeachService>.IsNull())
		{
			InstanceService<TeachService>.Instance.OnTeachFinish -= OnTransitionsFinish;
		}
		
		if(Singleton<GameResourceGroupService>.Instance != null)
		{
			Singleton<GameResourceGroupService>.Instance.UnLoadAssetBundles(CyterixConvert.ConvertCustomEnum<AssetBundleType>(CustomAssetBundleType.TracePet));
		}

        if (!InstanceService<LoginService>.IsNull())
        {
            InstanceService<LoginService>.Instance.OnReLoginSuccessEvent -= OnReLoginSuccessEvent;
        }
	}
	
	void OnShowDialogEvent( mission_event.row mission_event_row)
	{
		InstanceService<AdvSystemService>.Instance.LoadStory(Singleton<MissionEventService>.Instance.CurrentMissionEvent.ref_id, true, OnDialogFinish); //guide or mission talk 
	}
	

	void OnDialogFinish()
	{
		
		// Each finished dialog tries to trigger another one, and only when none remains does the
		// story close and the transition play.
		if(!Singleton<MissionEventService>.Instance.TriggerPrepareMissionEvent(MissionEventType.Dialog))
		{
			InstanceService<AdvSystemService>.Instance.CloseStory();
			InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideChangeSceneEffect, OnTransitionsFinish); 
		}
	}
	
	void OnTransitionsFinish( )
	{
		// A triggered teach event returns early. Because this method is also subscribed to
		// OnTeachFinish, it runs again once teaching ends before reaching ChangeToNextEvent.
		if(Singleton<MissionEventService>.Instance.TriggerPrepareMissionEvent(MissionEventType.Teach))
		{
			return;
		}
		 
		Singleton<MissionEventService>.Instance.ChangeToNextEvent();
	  
		
	}


    void OnReLoginSuccessEvent()
    {
        // Reloads only while the TracePet scene is current and loading is unfinished
        // (mLoadingIndex below 2), so a relogin after loading does nothing.
        if (InstanceService<SceneService>.Instance.CurrentScene.Equals(CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.TracePet).ToString())
            && mLoadingIndex < 2)
        {
						
            LoadAsset(true);
        }
    }

    void LoadAsset(bool isReLogin = false )
    {
        // Resetting to 0 makes OnLoadData wait for both callbacks of this call, including a
        // relogin restart.
        mLoadingIndex = 0;
		//Load needed asset
		InstanceService<ResourceGroupService>.Instance.ClearLoadedAssetBundleCount();
		Singleton<GameResourceGroupService>.Instance.LoadAssetBundles(CyterixConvert.ConvertCustomEnum<AssetBundleType>(CustomAssetBundleType.TracePet), 
			() =>{
				mLoadingIndex++;
				CyterixDebug.Log(CyterixDebug.Type.EntireStage, CyterixDebug.Level.Error, "TracePetMain : LoadAsset => LoadIdx = " + mLoadingIndex);
			});

		if (isReLogin)
		{
			Singleton<MissionResourceService>.Instance.UnLoadMissionResource();
		}
		Singleton<MissionResourceService>.Instance.SetMissionResouce(InstanceService<StageService>.Instance.CurrentPlayerMission.MissionRow);
		Singleton<MissionResourceService>.Instance.LoadMissionResource(
			() => {
				mLoadingIndex++;
				CyterixDebug.Log(CyterixDebug.Type.EntireStage, CyterixDebug.Level.Error, "TracePetMain : LoadAsset => LoadIdx = " + mLoadingIndex);
			});

    }
	
}
