/*
 * Runs the title scene. On init it rescales the loading-bar and loading-texture rectangles of the
 * scene's LoadingSetup component to the current screen, copies them and the loading art into
 * LoadingService, and shows the dot loader. Data loading waits until Unity's loaded level matches
 * SceneService's current scene, then loads the config with URL, SmartFox and bad-word handlers
 * attached only for that load. Each update polls the streaming progress of the Login and GameFlow
 * levels and changes to GameFlow once both are complete.
 */
using UnityEngine;
using System.Collections;
using Cyterix;
using System.Collections.Generic;

[AddComponentMenu("Main/TitleMain")]
public class TitleMain
    : CyterixService
{
   	private bool mLoadFailed = false;
	
	public TitleMain ()
    {
    }
	
    protected override void OnConstructor()
    {
        SetServiceType(ServiceType.Publish);
        CyterixNetwork.IsUseCacheAPI = true;
        Singleton<DebugService>.Instance.UnlockLogToServer();
    }

    protected override void OnInit()
    {
		// Instantiate LoadingSetup
		GameObject loadingSetup = GameObject.Find("LoadingSetup");
		
		LoadingSetup loadingSetupComp = loadingSetup.GetComponent<LoadingSetup>();
		
		// The offset centres the scaled UI: the screen's size in UI units minus the scale, halved
		// and turned back into pixels. Example: width 1920, UI resolution 960 and proportion 1.5
		// give (2 - 1.5) / 2 * 960 = 240.
		Vector2 offsetPoint = Vector2.zero;
		offsetPoint.x = ((Screen.width / InstanceService<SingletonService>.Instance.UIResolution.x) - GuiService.ScreenProportion.x) / 2.0F * InstanceService<SingletonService>.Instance.UIResolution.x;
		offsetPoint.y = ((Screen.height / InstanceService<SingletonService>.Instance.UIResolution.y) - GuiService.ScreenProportion.y) / 2.0F * InstanceService<SingletonService>.Instance.UIResolution.y;
		
		// Each rect is overwritten in place on the component: positions are scaled and shifted by
		// the offset, while sizes are only scaled. With the numbers above, x 100 and width 200
		// become 390 and 300.
		loadingSetupComp._BarRect.x = loadingSetupComp._BarRect.x * GuiService.ScreenProportion.x + offsetPoint.x;
		loadingSetupComp._BarRect.width = loadingSetupComp._BarRect.width * GuiService.ScreenProportion.x;
		loadingSetupComp._BarRect.y = loadingSetupComp._BarRect.y * GuiService.ScreenProportion.y + offsetPoint.y;
		loadingSetupComp._BarRect.height = loadingSetupComp._BarRect.height * GuiService.ScreenProportion.y;
		
		loadingSetupComp._BarBaseRect.x = loadingSetupComp._BarBaseRect.x * GuiService.ScreenProportion.x + offsetPoint.x;
		loadingSetupComp._BarBaseRect.width = loadingSetupComp._BarBaseRect.width * GuiService.ScreenProportion.x;
		loadingSetupComp._BarBaseRect.y = loadingSetupComp._BarBaseRect.y * GuiService.ScreenProportion.y + offsetPoint.y;
		loadingSetupComp._BarBaseRect.height = loadingSetupComp._BarBaseRect.height * GuiService.ScreenProportion.y;
		
		loadingSetupComp._BarTopRect.x = loadingSetupComp._BarTopRect.x * GuiService.ScreenProportion.x + offsetPoint.x;
		loadingSetupComp._BarTopRect.width = loadingSetupComp._BarTopRect.width * GuiService.ScreenProportion.x;
		loadingSetupComp._BarTopRect.y = loadingSetupComp._BarTopRect.y * GuiService.ScreenProportion.y + offsetPoint.y;
		loadingSetupComp._BarTopRect.height = loadingSetupComp._BarTopRect.height * GuiService.ScreenProportion.y;
		
		// Each loading texture rect gets the same scale and offset; an empty array skips the loop.
		for(int i = 0 ; i < loadingSetupComp._LoadingTextureRects.Length ; ++i)
		{
			loadingSetupComp._LoadingTextureRects[i].x = loadingSetupComp._LoadingTextureRects[i].x * GuiService.ScreenProportion.x + offsetPoint.x;
			loadingSetupComp._LoadingTextureRects[i].width = loadingSetupComp._LoadingTextureRects[i].width * GuiService.ScreenProportion.x;
			loadingSetupComp._LoadingTextureRects[i].y = loadingSetupComp._LoadingTextureRects[i].y * GuiService.ScreenProportion.y + offsetPoint.y;
			loadingSetupComp._LoadingTextureRects[i].height = loadingSetupComp._LoadingTextureRects[i].height * GuiService.ScreenProportion.y;
		}
		
		// Replace Instantiate LoadingSetup
		InstanceService<LoadingService>.Instance.BarGuiTextureRect = loadingSetupComp._BarRect;
		InstanceService<LoadingService>.Instance.BarBaseGuiTextureRect = loadingSetupComp._BarBaseRect;
		InstanceService<LoadingService>.Instance.BarTopGuiTextureRect = loadingSetupComp._BarTopRect;
	  	InstanceService<LoadingService>.Instance.BarTexture = loadingSetupComp._BarTexture;
		InstanceService<LoadingService>.Instance.BarTopTexture = loadingSetupComp._BarTopTexture;
		InstanceService<LoadingService>.Instance.BarBaseTexture = loadingSetupComp._BarBaseTexture;
		InstanceService<LoadingService>.Instance.BarDepth = loadingSetupComp._BarDepth;
		InstanceService<LoadingService>.Instance.LoadingSpotSize = loadingSetupComp._LoadingSpotSize;
		InstanceService<LoadingService>.Instance.LoadingSpotOffset = loadingSetupComp._LoadingSpotOffset;
		InstanceService<LoadingService>.Instance.LoadingSpotTexture = loadingSetupComp._LoadingSpotTexture;
	  	InstanceService<LoadingService>.Instance.SetLoadingUI(loadingSetupComp);
		InstanceService<LoadingService>.Instance.LoadingDecorTextures = loadingSetupComp._LoadingDecorTextures;
		InstanceService<LoadingService>.Instance.FrameList = loadingSetupComp._FrameList;
		InstanceService<LoadingService>.Instance.LoadingTextureRects = loadingSetupComp._LoadingTextureRects;
		InstanceService<LoadingService>.Instance.LoadingTextureDepth = loadingSetupComp._LoadingTextureDepth;
		InstanceService<LoadingService>.Instance.LoadingTypeList = loadingSetupComp._LoadingTypeList;
		InstanceService<LoadingService>.Instance.FrameStepTimeList = loadingSetupComp._FrameStepTimeList;
		InstanceService<LoadingService>.Instance.Show(LoadingType.Dot);
	}
	
	protected override void OnPreInit()
	{
		Register(typeof(FontService));
	}
	
	protected override IEnumerator OnLoadData()
	{
		// Yields each frame until Unity reports the level that SceneService expects as loaded.
		while(Application.loadedLevelName != InstanceService<SceneService>.Instance.CurrentScene.ToString())
		    yield return false;
		
		// A null or empty version falls back to a placeholder string.
		if(string.IsNullOrEmpty(InstanceService<GameSettingComp>.Instance._Version))
			InstanceService<GameSettingComp>.Instance._Version = "test_version";
		
		// The three config handlers are added just for this load and removed once it completes, so
		// later config loads do not reach them.
		InstanceService<ResourceGroupService>.Instance.OnLoadConfigCallback += Singleton<UrlService>.Instance.OnLoadUrlConfig;
		InstanceService<ResourceGroupService>.Instance.OnLoadConfigCallback += InstanceService<SmartFoxService>.Instance.OnLoadUrlConfig;
        InstanceService<ResourceGroupService>.Instance.OnLoadConfigCallback += Singleton<TextService>.Instance.OnLoadBadWordsConfig;
		yield return StartCoroutine(InstanceService<ResourceGroupService>.Instance.LoadConfigFromResources("config", null));
		InstanceService<ResourceGroupService>.Instance.OnLoadConfigCallback -= Singleton<UrlService>.Instance.OnLoadUrlConfig;
		InstanceService<ResourceGroupService>.Instance.OnLoadConfigCallback -= InstanceService<SmartFoxService>.Instance.OnLoadUrlConfig;
        InstanceService<ResourceGroupService>.Instance.OnLoadConfigCallback -= Singleton<TextService>.Instance.OnLoadBadWordsConfig;
		
		InstanceService<ResourceGroupService>.Instance.AddSkipDownloadAssetBundleType("Stage_");
		
		// Keeps the device screen from sleeping.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
	
	protected override void OnUpdate (float dt)
	{
		// Both values are streaming progress from 0 to 1. The scene changes only when both levels
		// are fully available, and the check repeats every frame.
		float CallbackPercent = Application.GetStreamProgressForLevel(CustomSceneConfig.Login.ToString());
		float downLoadPercent = Application.GetStreamProgressForLevel(CustomSceneConfig.GameFlow.ToString());

		if(downLoadPercent >= 1.0 && CallbackPercent >= 1.0)
			InstanceService<SceneService>.Instance.ChangeScene(CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.GameFlow));
	}
}
