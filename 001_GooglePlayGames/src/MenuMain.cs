/*
 * Drives the main menu scene. On init it refreshes the player's items and pets, loads the menu
 * layout and music, and subscribes to stage, mission-event, daily-reward, tutorial and login
 * events, undoing most of them on destroy. After a battle the reward screen is gated by a counter.
 * The mission-complete event and the end-of-mission-events or tutorial-finish signal both raise
 * it, so the screen opens once both have arrived in either order, or at the first signal in raids.
 * Closing the loading or daily-reward screen chains into tutorial missions or the ads popup. A
 * lost connection hides the visible tutorial panel until re-login shows it again.
 */
using UnityEngine;
using Cyterix;

public class MenuMain : CyterixService
{
	/// <summary>
	/// Raised by mission completion and by the end of mission events or tutorials. ShowRewardUI
	/// passes only at 2 or more unless in raids, and OnStartMission sets it back to 0.
	/// </summary>
	private int mWaitShowRewardUICounter;
	/// <summary>
	/// Taken from the latest mission-complete event; it decides whether ShowRewardUI opens the
	/// battle-end reward pages or unloads mission resources at once.
	/// </summary>
	private bool mIsShowBattleClearingUi;
	/// <summary>
	/// Name of the tutorial panel hidden on connection loss, kept so re-login can show it again;
	/// empty means there is nothing to restore.
	/// </summary>
	private string mVisibleTeachWidgetName = string.Empty;
	

	public MenuMain ()
	{
	}
	
	protected override void OnConstructor()
	{
		SetServiceType(ServiceType.Publish);
		
		
		// Assigned with = rather than +=, so it replaces any handler ContestService already holds.
		InstanceService<ContestService>.Instance.OnContestJoinFinish = OnContestJoinFinish;
	}
	
	protected override void OnPreInit()
	{
		Register(typeof(JumperNumberUIService));
	}	

	protected override void OnInit()
	{	
		// UpDate the current Datas
		InstanceService<PlayerDataService>.Instance.SelfPlayerData.UpdatePlayerItem();
		InstanceService<PlayerDataService>.Instance.SelfPlayerData.UpdatePlayerPet();
		
		InstanceService<LayoutService>.Instance.LoadLayout("MenuMainUI");
		InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.Menu, 0.0F);
		
		InstanceService<UiManageService>.Instance.IsReady = true;
		InstanceService<MenuService>.Instance.OnCloseLoadingUI += OnCloseLoadingUI;
		Singleton<MissionEventService>.Instance.OnShowDialogEvent += OnShowDialogEvent;
		InstanceService<DailyRewardService>.Instance.OnCloseDailyRewardUI += OnCloseDailyRewardUI;
		Singleton<MissionEventService>.Instance.OnAllMissionEventFinishHandle += OnAllMissionEventFinish;
		InstanceService<StageService>.Instance.OnPlayerMissionsComplete += OnPlayerMissionsComplete;
		InstanceService<StageService>.Instance.OnStartMission+= OnStartMission;
		
		// TeachService may not exist, so its finish event is hooked only when it does; a finished
		// tutorial counts toward the reward gate the same way the end of mission events does.
		if(!InstanceService<TeachService>.IsNull())
			InstanceService<TeachService>.Instance.OnTeachFinish += OnAllMissionEventFinish;
		
		InstanceService<LoginService>.Instance.OnShowReloginUIEvent += OnLostConnectionAndShowReLoginUIEvent;
		InstanceService<LoginService>.Instance.OnReLoginSuccessEvent += OnReLoginSuccessEvent;
	}
	
	protected override void OnCompDestroy ()
	{
		if(!InstanceService<StageService>.IsNull())
            InstanceService<StageService>.Instance.OnPlayerMissionsComplete -= OnPlayerMissionsComplete;
		
		if(!InstanceService<MenuService>.IsNull())
        	InstanceService<MenuService>.Instance.OnCloseLoadingUI -= OnCloseLoadingUI;
		if(Singleton<MissionEventService>.Instance != null)
		{
			Singleton<MissionEventService>.Instance.OnShowDialogEvent -= OnShowDialogEvent;
			Singleton<MissionEventService>.Instance.OnAllMissionEventFinishHandle -= OnAllMissionEventFinish;
		}
		if(!InstanceService<DailyRewardService>.IsNull())
        	InstanceService<DailyRewardService>.Instance.OnCloseDailyRewardUI -= OnCloseDailyRewardUI;
		if(!InstanceService<TeachService>.IsNull())
        	InstanceService<TeachService>.Instance.OnTeachFinish -= OnAllMissionEventFinish;
		
		if(!InstanceService<LoginService>.IsNull())
		{
			InstanceService<LoginService>.Instance.OnShowReloginUIEvent -= OnLostConnectionAndShowReLoginUIEvent;
			InstanceService<LoginService>.Instance.OnReLoginSuccessEvent -= OnReLoginSuccessEvent;
		}
	}
	
	#region Show the page of Reward UI //------------------------------------------------------------
	
    private void OnPlayerMissionsComplete(player_mission.row row, bool is_show_battle_clearing_ui, bool is_raids)
    {
		// Example: a normal stage completes with the counter at 0, so it becomes 1 and
		// ShowRewardUI returns; the later end-of-events call makes it 2 and the reward UI opens.
		mWaitShowRewardUICounter ++;
		
		mIsShowBattleClearingUi = is_show_battle_clearing_ui;
		ShowRewardUI();
    }
	
	#endregion
	
	private void OnContestJoinFinish(bool succeed)
	{
		if(succeed)
		{
			// On success the message box layout is switched to the battle scene's before the
			// circle loader shows and the scene changes; failure is only printed.
			GameMessageBox.LayoutName = NameConvention.GetGameMessageBoxLayoutName(CustomSceneConfig.Battle);
			InstanceService<LoadingService>.Instance.Show(LoadingType.Circle);
		  	InstanceService<SceneService>.Instance.ChangeScene(CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.Battle));
		}
		else
		{
			MonoBehaviour.print("MenuMain - OnContestJoinFinish - Failed");
		}
	}
	
	private void OnCloseLoadingUI()
	{
		// A tutorial mission is tried only when no daily reward is pending. When one is pending,
		// loading closes and the daily reward UI opens, and OnCloseDailyRewardUI tries the
		// tutorial afterwards.
		bool isStartMission = false;
		
		if(!InstanceService<DailyRewardService>.Instance.CanGetDailyReward())
			isStartMission = InstanceService<StageService>.Instance.StartTeachMission();
		
		if(InstanceService<LoadingService>.Instance.IsShow && !isStartMission)
		{
			InstanceService<LoadingService>.Instance.Close();
			
			// 如果沒有任務引導且沒有每日簽到 才開啟Active Store Msg
			if(!InstanceService<DailyRewardService>.Instance.CanGetDailyReward())
				MenuMainUIComp.Instance.ShowActiveAdsUIorHiddenStoreMsg();
		}
		
		// 啟動每日獎勵簽到	
		if(InstanceService<DailyRewardService>.Instance.CanGetDailyReward())
			MenuMainUIComp.Instance.ShowDailyRewardUI();
	}
	
	#region Story Event UI //------------------------------------------------------------
	private void OnShowDialogEvent(mission_event.row mission_event_row)
	{
		// The story id is read from the service's current mission event; OnDialogFinish runs when
		// the story ends.
		InstanceService<AdvSystemService>.Instance.LoadStory(Singleton<MissionEventService>.Instance.CurrentMissionEvent.ref_id, true, OnDialogFinish, AdvType.none);
	}
	
    /// <summary>
    /// When another prepared dialog event triggers, the story stays open and this returns, to run
    /// again when that dialog ends. Otherwise the story closes and the event chain moves on through
    /// OnTransitionsFinish.
    /// </summary>
    private void OnDialogFinish()
	{
		// 劇情播完，先去檢查是否有下一個任務新手引導要載入
		if(Singleton<MissionEventService>.Instance.TriggerPrepareMissionEvent(MissionEventType.Dialog))
			return;
		else
			InstanceService<AdvSystemService>.Instance.CloseStory(AdvType.none);
		
		OnTransitionsFinish();
	}
	
	/// <summary>
	/// A pending tutorial starts at once while the hide effect plays; the effect has no callback, so
	/// this does not run again for it.
	/// </summary>
	private void OnTransitionsFinish()
	{
		// 播放隱藏新手引導UI遮罩特效
		if(Singleton<MissionEventService>.Instance.IsHasPrepareMissionEvent(MissionEventType.Teach))
		{
			InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideChangeSceneEffect, null);
		}
		
		// 一開啟新手引導，就直接離開，會變到下一次OnMissionEventRun
		if(Singleton<MissionEventService>.Instance.TriggerPrepareMissionEvent(MissionEventType.Teach))
			return;
		
		// 播放隱藏劇情UI遮罩特效
		if(Singleton<MissionEventService>.Instance.IsHasNextEvent)
			InstanceService<AdvSystemService>.Instance.PlayTransitions(AdvTransitionsType.HideChangeSceneEffect, null);
		
		if(Singleton<MissionEventService>.Instance.ChangeToNextEvent())
			CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Normal, "MenuMain : OnTransitionsFinish => MissionEventService.Instance.ChangeToNextEvent", null, true, false);
	}
	
	#endregion
	
	private void OnCloseDailyRewardUI()
	{
		// 在播任務以外才開啟
		if(!InstanceService<StageService>.Instance.StartTeachMission())
		{
			MenuMainUIComp.Instance.ShowActiveAdsUIorHiddenStoreMsg();
		}
	}
	
	private void OnAllMissionEventFinish()
	{
		mWaitShowRewardUICounter ++;
		
		ShowRewardUI();
	}
	
	/// <summary>
	/// Returns early until both completion signals have arrived, except in raids where any call
	/// passes. With the clearing flag set, it opens the second reward page and ties mission
	/// resource unloading to that panel's close callback; otherwise resources unload now. If
	/// tutorials exist and are unlocked, it then tries a tutorial mission and falls back to the
	/// automatic ads popup.
	/// </summary>
	private void ShowRewardUI()
	{
		if(mWaitShowRewardUICounter < 2 && !InstanceService<StageService>.Instance.IsRaids)
			return;

		if(mIsShowBattleClearingUi)
		{
			MenuMainUIComp.Instance.SaveAndChangePage(MenuMainUIComp.PageType.BattleEndRewardSecondUIVisible, MenuMainUIComp.MainUIEffectState.None, MenuMainUIComp.MainUIEffectState.None, true);
			
			if(InstanceService<StageService>.Instance.IsRaids)
				InstanceService<GuiService>.Instance.TriggerGuiEvent("BattleEndRewardSecondUIVisible_Event", 4, true);
			else
			{
				InstanceService<GuiService>.Instance.TriggerGuiEvent("BattleEndRewardFirstUIVisible_Event", 1, true);
				InstanceService<GuiService>.Instance.TriggerGuiEvent("BattleEndRewardSecondUIVisible_Event", 1, true);
			}
			
			Cyterix.BaseUI widget = InstanceService<GuiService>.Instance.GetWidget("BattleEndRewardSecondUI_Panel");
	        if (widget != null)
	        {
				BattleEndRewardSecondUIComp battleEndRewardSecondUIComp = widget.GetComponent<BattleEndRewardSecondUIComp>();
	            if (battleEndRewardSecondUIComp != null)
	            {
					// Unloading waits for the reward panel to close; if the panel or its component
					// is not found, this branch unloads nothing.
					battleEndRewardSecondUIComp.OnBattleEndRewardUIClose = () =>
					{
						Singleton<MissionResourceService>.Instance.UnLoadMissionResource();
					};
	            }
	        }
		}
		else
		{
			Singleton<MissionResourceService>.Instance.UnLoadMissionResource();
		}
		
		// 啟動輪轉盤
		if(!InstanceService<TeachService>.IsNull() && !InstanceService<TeachService>.Instance.IsLock)
		{
			if(!InstanceService<StageService>.Instance.StartTeachMission())
			{
				MenuMainUIComp.Instance.ShowActiveAdsUIAutomatic();
			}
		}
	}
	
	#region 滅燈會  //------------------------------------------------------------
	
	private void OnStartMission()
	{
		// Clearing both at mission start keeps signals from an earlier mission from counting
		// toward this one's reward gate.
		mWaitShowRewardUICounter = 0;
		mIsShowBattleClearingUi = false;
	}
	
	#endregion
	#region 重連  //------------------------------------------------------------
	
	/// <summary>
	/// Acts only in the Menu scene while a tutorial runs. The mask or dialog panel is hidden and
	/// its name kept for OnReLoginSuccessEvent; if the panel is missing or the type is neither, the
	/// name is cleared and re-login restores nothing.
	/// </summary>
	private void OnLostConnectionAndShowReLoginUIEvent()
	{
		if(InstanceService<SceneService>.Instance.CurrentScene.Equals(CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.Menu).ToString()) &&
			!InstanceService<TeachService>.IsNull() &&
			InstanceService<TeachService>.Instance.IsTeaching())
		{
			switch(InstanceService<TeachService>.Instance.GetCurrentTeachType())
			{
			case teach.Type.mask:
				mVisibleTeachWidgetName = "TeachMask_Panel";
				
				BaseUI widgetMask = InstanceService<GuiService>.Instance.GetWidget(mVisibleTeachWidgetName);
                if (widgetMask != null)
                {
                    widgetMask.IsVisible = false;
                    return;
                }
				break;
			
			case teach.Type.dialog:
				mVisibleTeachWidgetName = "TeachDialog_Panel";
				
				BaseUI widgetDialog = InstanceService<GuiService>.Instance.GetWidget(mVisibleTeachWidgetName);
                if (widgetDialog != null)
                {
                    widgetDialog.IsVisible = false;
                    return;
                }
				break;
			}
			
			mVisibleTeachWidgetName = string.Empty;
		}
	}
	
	/// <summary>
	/// Outside the Menu scene the stored name is left untouched. Inside it, the panel is shown
	/// again only while a tutorial still runs, and the name is cleared either way.
	/// </summary>
	private void OnReLoginSuccessEvent()
	{
		if(InstanceService<SceneService>.Instance.CurrentScene.Equals(CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.Menu).ToString()))
		{
			if(!string.IsNullOrEmpty(mVisibleTeachWidgetName) && !InstanceService<TeachService>.IsNull() && InstanceService<TeachService>.Instance.IsTeaching())
			{
				BaseUI widget = InstanceService<GuiService>.Instance.GetWidget(mVisibleTeachWidgetName);
	            if (widget != null)
					widget.IsVisible = true;
			}
			
			mVisibleTeachWidgetName = string.Empty;
		}
	}
	
	#endregion
}
