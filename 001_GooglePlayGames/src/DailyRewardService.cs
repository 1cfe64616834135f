/*
 * Asks the server for the daily reward and turns the reply into state for the reward window.
 * GetDailyReward sends the request. OnGetDailyRewardResponse, registered on init and removed on
 * destroy, updates the player's reward counters and grants the item when the code is
 * ErrorType.None. It also records the window type, the item and the message text.
 * OpenGetRewardWindow shows that stored result. Closing it, or closing the error box, goes through
 * OnCloseDailyRewardPanel, which shows any pending over-max notice before closing the UI and
 * raising OnCloseDailyRewardUI.
 */
using Cyterix;
using System;

public class DailyRewardService : InstanceService<DailyRewardService>
{
	public delegate void OnSuccessReceiveDailyRewardFunPtr(int index);
	public OnSuccessReceiveDailyRewardFunPtr OnSuccessReceiveDailyReward;

	public delegate void OnCloseDailyRewardUIFunPtr();
	public OnCloseDailyRewardUIFunPtr OnCloseDailyRewardUI;

	/// <summary>
	/// These three fields are filled only by a response on the success path and read by
	/// OpenGetRewardWindow, so that window should open after one.
	/// </summary>
	private GuiState mGuiState;
	private IItem DailyRewardItem;
	private string mContent = string.Empty;
	public string Content{get{ return mContent; }}

	protected override void OnInit ()
	{
		if( InstanceService<SmartFoxService>.IsNull() == false )
		{
			InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(CyterixConvert.ConvertCustomEnum<MessageType>( CustomMessageType.EVENT_GET_DAILY_REWARD ), OnGetDailyRewardResponse);
		}
	}

	protected override void OnCompDestroy ()
	{
		if( InstanceService<SmartFoxService>.IsNull() == false )
		{
			InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(CyterixConvert.ConvertCustomEnum<MessageType>( CustomMessageType.EVENT_GET_DAILY_REWARD ), OnGetDailyRewardResponse);
		}
	}

	public void GetDailyReward()
	{
		GetDailyRewardRequest mo = new GetDailyRewardRequest();
		mo.account_id = InstanceService<PlayerDataService>.Instance.AccountId;
		NetworkService.Instance.SendServerMessage(mo);
	}

	public void OnGetDailyRewardResponse(CyterixMessageObject mo)
	{
		InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
		GetDailyRewardResponse response = mo as GetDailyRewardResponse;

		// ErrorType.None and the three listed codes all take the success path. Any other code
		// shows its message box instead.
		if( response.error_code == (int)ErrorType.None
		||  response.error_code == 60104
		||  response.error_code == 60032
		||  response.error_code == 60103
		)
		{
			InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMisc.get_daily_reward_count ++;

			if( OnSuccessReceiveDailyReward != null)
				OnSuccessReceiveDailyReward(InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMisc.get_daily_reward_count - 1);

			InstanceService<PlayerDataService>.Instance.SelfPlayerData.CanGetDailyReward = 0;

			RewardInfo info = response.reward_info;
			// Only ErrorType.None hands the item to RewardService. The other accepted codes still
			// open the window but set a RewardService notice below.
			if( response.error_code == (int)ErrorType.None )
			{
				InstanceService<RewardService>.Instance.GiveItem(response.reward_info);
			}

			mGuiState = info.type == ItemType.pet ? GuiState.PetBonusWindow : GuiState.SpecialRewardWindow;
			IItem item = InstanceService<RewardService>.Instance.GetRewardInfo(info.type, info.ref_id);

			DailyRewardItem = InstanceService<RewardService>.Instance.GetRewardInfo(info.type, info.ref_id);
			// When no item info is found, mContent keeps the text from the previous response.
			if( DailyRewardItem != null )
			{
                mContent = NameConvention.GetMessageStr(TextConfig.GetRewardMessage1, false,
					item.Text,
					info.count);
			}

			if( response.error_code > 0 )
			{
				if( response.error_code == 60104 )
				{
					InstanceService<RewardService>.Instance.ResourceReachMaxAndSendLetterString = DailyRewardItem.Text;
				}
				else if( response.error_code == 60032 )
				{
					InstanceService<RewardService>.Instance.ShowPetReachMax = true;
				}
				else if( response.error_code == 60103 )
				{
					InstanceService<RewardService>.Instance.ResourceReachMaxString = DailyRewardItem.Text;
				}
			}
			
		}
		else
		{
			InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(response.error_code), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, OnMessageBoxOkButtonClick);
		}
	}

	void OnMessageBoxOkButtonClick(object userData)
	{
		OnCloseDailyRewardPanel();
	}

	void OnCloseDailyRewardPanel()
	{
		// Any pending notice from RewardService is shown first, and the UI closes from its
		// callback.
		if( InstanceService<RewardService>.Instance.ShowPetReachMax == true
		|| string.IsNullOrEmpty(InstanceService<RewardService>.Instance.ResourceReachMaxString) == false
		|| string.IsNullOrEmpty(InstanceService<RewardService>.Instance.ResourceReachMaxAndSendLetterString) == false
		)
		{
			InstanceService<RewardService>.Instance.ShowOverMaxResourceMsg((userData) => {
				CloseDailyRewardUI();
			});
		}
		else
		{
			CloseDailyRewardUI();
		}
	}

	void CloseDailyRewardUI()
	{
		InstanceService<GuiService>.Instance.TriggerGuiEvent("DailyRewardWindowVisible_Event", 2, true);

		if( OnCloseDailyRewardUI != null ) OnCloseDailyRewardUI();
	}

	public void OpenGetRewardWindow()
	{
		ReceiveRewardWindowComp.Instance().ShowRewardData(DailyRewardItem, mContent, mGuiState,
			OnCloseDailyRewardPanel
		);
	}

	public bool CanGetDailyReward()
	{
		// All three must hold: the flag equals 1, the function is open, and the main menu exists
		// and shows the world map page.
		if( InstanceService<PlayerDataService>.Instance.SelfPlayerData.CanGetDailyReward == 1
			&& InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.dailyreward) == true
			&& MenuMainUIComp.Instance != null && MenuMainUIComp.Instance.CurrentPage == MenuMainUIComp.PageType.WorldMapUIVisible)
		{
			return true;
		}else{
			return false;
		}
	}
}
