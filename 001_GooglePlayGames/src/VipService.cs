/*
 * Handles gem-priced purchases that are gated by VIP level: extra elite trial challenge attempts,
 * action points, arena tickets and pet capacity expansion, plus checks for coin buying and
 * continuity raids. Each public *Confirm method looks up a vip.row through GetVipRow and checks
 * the row, the VIP level, the gem count and resource caps. It then opens a confirmation box whose
 * OK callback checks again and sends a server request. Replies arrive through the handlers
 * registered in OnInit and removed in OnCompDestroy. These handlers hide the waiting box, update
 * player data, show a result message and raise a callback. State shared by all flows is the
 * mIsServerInProgress guard and the per-category row caches that GetVipRow fills lazily.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Cyterix;

public class VipService : InstanceService<VipService>
{
	#region Fptr
	/// <summary>
	/// A plain public delegate field, not an event, so any holder can overwrite or invoke it. It is
	/// invoked only after a successful elite trial purchase, once the mission's vip_elite_count and
	/// the gem count have been updated.
	/// </summary>
	public delegate void OnRefreshChallengeNumberFptr ();
	public OnRefreshChallengeNumberFptr OnRefreshChallengeNumber;

	/// <summary>
	/// Subscribers receive the number of purchases just made; the success path of
	/// OnBuyActionPointResponse always passes 1.
	/// </summary>
	public delegate void OnBuyActionPointFptr (int times_buy_ap);
	public event OnBuyActionPointFptr OnBuyActionPoint;

	/// <summary>
	/// Raised only after a successful pet expansion, once pet_max_count and the gem count have been
	/// updated.
	/// </summary>
	public delegate void OnPetExpansionFPtr ();
	public OnPetExpansionFPtr OnPetExpansion;
	#endregion

	/// <summary>
	/// Per-category row caches, each keyed by row.ref_value1 and filled by GetVipRow the first time
	/// it finds them empty. Nothing in this class clears them, so they keep the rows they first
	/// loaded.
	/// </summary>
	private CyterixSTL.Dictionary<int, vip.row> mApVipDictionary = null;
	private CyterixSTL.Dictionary<int, vip.row> mAtVipDictionary = null;
	private CyterixSTL.Dictionary<int, vip.row> mEliteVipDictionary = null;
	private CyterixSTL.Dictionary<int, vip.row> mBuyCoinVipDictionary = null;
	private CyterixSTL.Dictionary<int, vip.row> mPetExpansionDictionary = null;
	/// <summary>
	/// Cached VIP level needed for continuity raids. Zero means it has not been looked up yet, so a
	/// table row whose vip_level is 0 makes GetContinuityRaidsLevel read the table again on every
	/// call.
	/// </summary>
	private int mContinuityRaidslevel = 0;
	/// <summary>
	/// One guard shared by all four purchase flows. It is set just before a request is sent and
	/// cleared at the end of every response handler. While it is true, OK clicks send nothing, so a
	/// pending arena ticket purchase also blocks an action point or pet purchase.
	/// </summary>
	private bool mIsServerInProgress = false;

	#region Properties
	/// <summary>
	/// Gem price of an arena ticket purchase. GetVipRow always uses key 1 for ArenaTicket, so this
	/// is the row with ref_value1 1; it yields 0 when there is no such row.
	/// </summary>
	public int BuyArenaTicketCost
	{
		get
		{
			vip.row row = GetVipRow (VipType.ArenaTicket);
			return null == row ? 0 : row.gem_cost;
		}
	}
	#endregion

	#region Init
	/// <summary>
	/// Registers the four response handlers only if SmartFoxService exists at init time. Without it
	/// no reply reaches this class, so mIsServerInProgress stays true after the first send and
	/// later purchases are silently ignored.
	/// </summary>
	protected override void OnInit()
	{
		if (!InstanceService<SmartFoxService>.IsNull ()) {
			InstanceService<SmartFoxService>.Instance.RegisterMessageHandler (CyterixConvert.ConvertCustomEnum<MessageType> (CustomMessageType.EVENT_BUY_ELITE_TRIAL_CHALLENGE_NUMBER), OnBuyEliteTrialChallengeNumberResponse);
			InstanceService<SmartFoxService>.Instance.RegisterMessageHandler (CyterixConvert.ConvertCustomEnum<MessageType> (CustomMessageType.EVENT_BUY_ACTION_POINT), OnBuyActionPointResponse);
			InstanceService<SmartFoxService>.Instance.RegisterMessageHandler (CyterixConvert.ConvertCustomEnum<MessageType> (CustomMessageType.EVENT_BUY_ARENA_TICKET), OnBuyArenaTicketResponse);
			InstanceService<SmartFoxService>.Instance.RegisterMessageHandler (CyterixConvert.ConvertCustomEnum<MessageType> (CustomMessageType.EVENT_PET_EXPANSION), OnBuyPetExpansionResponse);
		}
	}
	#endregion

	#region OnDestroy
	/// <summary>
	/// Removes exactly the same message type and handler pairs that OnInit added; a new purchase
	/// type must be added to both lists.
	/// </summary>
	protected override void OnCompDestroy()
	{
		if (!InstanceService<SmartFoxService>.IsNull ()) {
			InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler (CyterixConvert.ConvertCustomEnum<MessageType> (CustomMessageType.EVENT_BUY_ELITE_TRIAL_CHALLENGE_NUMBER), OnBuyEliteTrialChallengeNumberResponse);
			InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler (CyterixConvert.ConvertCustomEnum<MessageType> (CustomMessageType.EVENT_BUY_ACTION_POINT), OnBuyActionPointResponse);
			InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler (CyterixConvert.ConvertCustomEnum<MessageType> (CustomMessageType.EVENT_BUY_ARENA_TICKET), OnBuyArenaTicketResponse);
			InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler (CyterixConvert.ConvertCustomEnum<MessageType> (CustomMessageType.EVENT_PET_EXPANSION), OnBuyPetExpansionResponse);
		}
	}
	#endregion

	#region BuyEliteTrialChallengeNumber
	/// <summary>
	/// Reads the mission id from StageService.CurrentPlayerMission, which must not be null. The
	/// guard flag is not set here; OnCheckBuyElite sets it before calling.
	/// </summary>
	public void SendBuyEliteTrialChallengeNumberRequest()
	{
		//Request to Server.
		BuyEliteTrialChallengeNumberRequest request = new BuyEliteTrialChallengeNumberRequest();

		request.mission_id = InstanceService<StageService>.Instance.CurrentPlayerMission.mission_id;
		NetworkService.Instance.SendServerMessage (request);
	}

	/// <summary>
	/// Elite trial reply. On success it shows a message, writes the server's vip_elite_count into
	/// the current mission row and assigns the gem count from the absolute response.gem value. Only
	/// then does it fire OnRefreshChallengeNumber, so listeners see the updated count.
	/// </summary>
	private void OnBuyEliteTrialChallengeNumberResponse (CyterixMessageObject mo)
	{
		InstanceService<GameMessageBox>.Instance.Hide (GameMessage.Waiting);

		BuyEliteTrialChallengeNumberResponse response = (BuyEliteTrialChallengeNumberResponse)mo;
	
		// Here error_message is a single integer code compared directly, unlike the action point
		// and arena ticket replies, which carry comma-separated lists.
		if (response.error_message == (int)ErrorType.None) {
			InstanceService<GameMessageBox>.Instance.Show (NameConvention.GetMessageStr (TextConfig.ResetChallengeNumber), 
			                                               GameMessageBox.Type.ok, GameMessageBox.SkinType.none);
			player_mission.row selectedMission = InstanceService<StageService>.Instance.CurrentPlayerMission;
			selectedMission.vip_elite_count = response.vip_elite_count;
			InstanceService<PlayerDataService>.Instance.SetSelfResource (ResourceType.gem, response.gem);
			if (null != OnRefreshChallengeNumber)
			{
				OnRefreshChallengeNumber();
			}
		} else {
			ErrorType type = (ErrorType)response.error_message;
            
            switch (type)
            {
			case ErrorType.ReachedEliteMaximumNumberOfPurchases:
                    // VIP players see a message that includes how many attempts have already been
                    // bought on the current mission; other players get the general limit text.
                    InstanceService<GameMessageBox>.Instance.Show(
                                    InstanceService<GameSettingComp>.Instance._IsVIP ? NameConvention.GetMessageStr(TextConfig.ReachMaxiumPurchasedChallengeTimesByVip, false, InstanceService<StageService>.Instance.CurrentPlayerMission.vip_elite_count) : NameConvention.GetMessageStr(TextConfig.ReachMaxiumPurchasedChallengeTimes),
										    GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, null, null);
                    break;
                case ErrorType.GemNotEnoughError:
					// This gem warning passes no callback, so OK only closes the box, whereas
					// OnCheckBuyAP offers TransactionService.OnBuyGem.
					InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.GemNotEnough), GameMessageBox.Type.ok_cancel, 
					                                              GameMessageBox.SkinType.warning, null, null);
                    break;
                default:
                    //Request Fail.
                    InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(response.error_message, true),
                                                                  GameMessageBox.Type.ok, GameMessageBox.SkinType.none);
                    break;
            }
		}
		
		// Cleared after every branch, success or error, so the next purchase can be sent.
		mIsServerInProgress = false;
	}
	#endregion

	#region BuyActionPoint
	/// <summary>
	/// The request carries no fields; price and amount are decided on the server side.
	/// </summary>
	public void SendBuyActionPointRequest()
	{
		//Request to Server.
		BuyActionPointRequest request = new BuyActionPointRequest();
		NetworkService.Instance.SendServerMessage (request);
	}
	
	/// <summary>
	/// Action point reply. error_message is a comma-separated string parsed into integers. Entry 0
	/// is the error code, and an optional entry 1 carries extra data whose meaning depends on that
	/// code.
	/// </summary>
	private void OnBuyActionPointResponse (CyterixMessageObject mo)
	{
		InstanceService<GameMessageBox>.Instance.Hide (GameMessage.Waiting);

		BuyActionPointResponse response = (BuyActionPointResponse)mo;
		CyterixDebug.Log (CyterixDebug.Type.NETWORK, CyterixDebug.Level.LOG, "VipService : OnBuyActionPointResponse => error_message = " + response.error_message);

		int[] errorCollection = CyterixConvert.ToIntArray (response.error_message, ',');
		ErrorType errorType = (ErrorType)errorCollection [0];

		switch (errorType) {
		case ErrorType.None:
			InstanceService<GameMessageBox>.Instance.Show (NameConvention.GetMessageStr (TextConfig.ResetChallengeNumber), 
			                                               GameMessageBox.Type.ok, GameMessageBox.SkinType.none);
			// On success response.gem is added to the current gem count rather than assigned,
			// unlike the elite handler, which uses SetSelfResource.
			InstanceService<PlayerDataService>.Instance.AddSelfResource (ResourceType.gem, response.gem, false);
			// Sets the new action point total together with left_time.
			InstanceService<PlayerDataService>.Instance.SetAP (response.action_point, response.left_time);
			
			if (null!=OnBuyActionPoint)
			{
				OnBuyActionPoint(1);
			}
			break;
		case ErrorType.ReachedMaximumNumberOfPurchases:
			// Entry 1 is a VIP level to store, and -1 means leave it unchanged. For example, a
			// code followed by 3 sets PlayerVipLevel to 3.
			if (errorCollection.Length > 1 && errorCollection [1] != -1) {
				InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerVipLevel = errorCollection [1];
			}
			// The text is looked up from the error code itself, with the second argument true.
			InstanceService<GameMessageBox>.Instance.Show (NameConvention.GetMessageStr (errorCollection [0], true),
			                                               GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
			break;
		case ErrorType.GemNotEnoughError:
			// Entry 1 resyncs the local gem count to the absolute value sent by the server before
			// the warning is shown.
			if (errorCollection.Length > 1) {
				InstanceService<PlayerDataService>.Instance.SetSelfResource (ResourceType.gem, errorCollection [1]);
			}
			InstanceService<GameMessageBox>.Instance.Show (NameConvention.GetMessageStr (errorCollection [0], true), 
			                                               GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
			break;
		default:
			InstanceService<GameMessageBox>.Instance.Show (NameConvention.GetMessageStr (errorCollection[0], true), 
			                                               GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
			break;
		}

		mIsServerInProgress = false;
	}
	#endregion

	#region BuyAction
	/// <summary>
	/// Compares PlayerVipLevel with the level taken from the first ContinuityRaids row. If the
	/// player's level is high enough it opens the ContinuityRaidsUI sub page; otherwise it shows a
	/// message naming the level required.
	/// </summary>
	public void ContinuityRaidsConfirm ()
	{
		int needLevel = GetContinuityRaidsLevel ();

		if (InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerVipLevel < needLevel) {
			InstanceService<GameMessageBox>.Instance.Show (NameConvention.GetMessageStr (TextConfig.ContinuityRaidsBuyRight, false, needLevel),
                                                           GameMessageBox.Type.ok, GameMessageBox.SkinType.none);
		} else {
            //Open UI.
            MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.ContinuityRaidsUI, true, false);
		}
	}

	/// <summary>
	/// On first use reads the ContinuityRaids category of the vip table and caches the first row's
	/// vip_level. A null or empty category leaves the level at 0, so every player passes the check
	/// in ContinuityRaidsConfirm.
	/// </summary>
	private int GetContinuityRaidsLevel ()
	{
		if (mContinuityRaidslevel == 0) {
			TableService.Table table = InstanceService<TableService>.Instance.GetTable (typeof(vip));
			List<TableService.TableRow> list = table.GetCategory((object)VipType.ContinuityRaids);
			
			if (null != list && list.Count > 0) {
				mContinuityRaidslevel = ((vip.row)list [0]).vip_level;
			}
		}
		
		return mContinuityRaidslevel;
	}

	/// <summary>
	/// Looks up the row for the next attempt, which is vip_elite_count + 1. If that row is missing
	/// or the VIP level is too low, a limit message is shown; it includes the count when it is
	/// above 0 and uses general text otherwise. Otherwise a confirm box shows the cost and refresh
	/// time and passes the row as user data to OnCheckBuyElite.
	/// </summary>
	public void BuyEliteTrialChallengeNumberConfirm ()
	{
		vip.row row = GetVipRow (VipType.EliteTrial);
		
		if (null == row || InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerVipLevel < row.vip_level) {
			int count = InstanceService<StageService>.Instance.CurrentPlayerMission.vip_elite_count;
			string msg = count > 0 ? NameConvention.GetMessageStr (InstanceService<GameSettingComp>.Instance._IsVIP ? TextConfig.ReachMaxiumPurchasedChallengeTimesByVip : TextConfig.ReachMaxiumPurchasedChallengeTimesByNoVip, false, count) 
                                    : Singleton<TextService>.Instance.GetText (TextConfig.ReachMaxiumPurchasedChallengeTimes);
            InstanceService<GameMessageBox>.Instance.Show (msg, GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, null, null);
		} else {
			string daily_Refresh_Time = Singleton<MiscellaneousService>.Instance.GetValue<string> (MiscellaneousConfig.Daily_Refresh_Time);
			// Substring(0, 5) requires the Daily_Refresh_Time setting to be at least five
			// characters long; a shorter string throws ArgumentOutOfRangeException.
			InstanceService<GameMessageBox>.Instance.Show (NameConvention.GetMessageStr (TextConfig.BuyEliteTrialChallengeNumber, false, row.gem_cost, daily_Refresh_Time.Substring (0, 5)), 
			                                               GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.none, OnCheckBuyElite, null, row);
		}
	}

	/// <summary>
	/// OK callback for the elite confirm box. It uses the row captured when the box opened, not a
	/// fresh lookup. Because gems or VIP level may change while the box is open, it checks gems
	/// first, then VIP level, and only then sets the guard and sends.
	/// </summary>
	private void OnCheckBuyElite (object userdata)
	{     
        vip.row row = (vip.row)userdata;

        if ((int)InstanceService<PlayerDataService>.Instance.GetSelfResource (ResourceType.gem) < row.gem_cost)
        {
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.GemNotEnough), GameMessageBox.Type.ok_cancel,
                                                          GameMessageBox.SkinType.warning, null, null);
        }
        else if (InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerVipLevel < row.vip_level)
        {
            InstanceService<GameMessageBox>.Instance.Show(InstanceService<GameSettingComp>.Instance._IsVIP ? NameConvention.GetMessageStr(TextConfig.ReachMaxiumPurchasedChallengeTimesByVip, false, InstanceService<StageService>.Instance.CurrentPlayerMission.vip_elite_count) : NameConvention.GetMessageStr(TextConfig.ReachMaxiumPurchasedChallengeTimes), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, null, null);
        }
        else if (!mIsServerInProgress) {
            mIsServerInProgress = true;
            SendBuyEliteTrialChallengeNumberRequest();
        }
	}

	public void BuyAPConfirm (object userdata = null)
	{
		// ActionPoint always uses key 1, so every purchase reads the same row no matter how many
		// have been made. When that row is missing, the limit text depends on _IsVIP.
		vip.row row = GetVipRow (VipType.ActionPoint);

		if (null == row) {
            if (InstanceService<GameSettingComp>.Instance._IsVIP)
            {
                InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.ReachLimitWarning), 
                                                              GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
            }
            else
            {
                string msg = NameConvention.GetMessageStr(TextConfig.ReachLimitWarningAndNoVip);
                InstanceService<GameMessageBox>.Instance.Show(msg, GameMessageBox.Type.ok, GameMessageBox.SkinType.warning );
            }
		} else {
			// When ResourceService reports the action point cap reached for the row's ref_value2,
			// the method returns without opening the confirm box.
			if (InstanceService<ResourceService>.Instance.IsResourceReachMax (ResourceType.action_point, row.ref_value2)) {
				InstanceService<GameMessageBox>.Instance.Show (Singleton<TextService>.Instance.GetText (TextConfig.ReachLimitWarningAndNoBuying),
                                                              GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
				return;
			}
			// The confirm text shows the row's gem_cost and ref_value2.
			string msg = NameConvention.GetMessageStr (TextConfig.BuyActionPoint, false, row.gem_cost, row.ref_value2);
            InstanceService<GameMessageBox>.Instance.Show(msg, GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.none, OnCheckBuyAP, null);
		}
	}

	/// <summary>
	/// OK callback for action points. It looks the row up again at click time, then checks in
	/// order: row missing, not enough gems (offering OnBuyGem as the OK action), VIP level too low,
	/// and the guard flag. Only when all checks pass does it send.
	/// </summary>
	private void OnCheckBuyAP (object userdata)
	{
		vip.row row = GetVipRow (VipType.ActionPoint);

		if (null == row) {
			if(InstanceService<GameSettingComp>.Instance._IsVIP == true)
			{
				InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.ReachLimitWarning),
				                                               GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, null, null);
			}
			else{
				string msg = NameConvention.GetMessageStr(TextConfig.ReachLimitWarningAndNoVip);
				InstanceService<GameMessageBox>.Instance.Show(msg, GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, null, null );
			}
		} else if ((int)InstanceService<PlayerDataService>.Instance.GetSelfResource (ResourceType.gem) < row.gem_cost) {
			InstanceService<GameMessageBox>.Instance.Show (NameConvention.GetMessageStr (TextConfig.GemNotEnough), GameMessageBox.Type.ok_cancel,
                                                           GameMessageBox.SkinType.warning, InstanceService<TransactionService>.Instance.OnBuyGem, null);
		} else if (InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerVipLevel < row.vip_level) {
			if(InstanceService<GameSettingComp>.Instance._IsVIP == true)
			{
				InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.ReachLimitWarning),
				                                               GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, null, null);
			}
			else{
				string msg = NameConvention.GetMessageStr(TextConfig.ReachLimitWarningAndNoVip);
                InstanceService<GameMessageBox>.Instance.Show(msg, GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, null, null);
			}
		} else if (!mIsServerInProgress) {
			mIsServerInProgress = true;
			SendBuyActionPointRequest ();
		}
	}

	/// <summary>
	/// Follows the same steps as BuyAPConfirm but for arena tickets. The confirm text also shows
	/// the player's current gem count. The OK handler is an inline lambda that rechecks only gems,
	/// not VIP level, before sending the request directly.
	/// </summary>
	public void BuyArenaTicketConfirm ()
	{
		vip.row row = GetVipRow (VipType.ArenaTicket);

		if (null == row) {
			if (InstanceService<GameSettingComp>.Instance._IsVIP) {
				InstanceService<GameMessageBox>.Instance.Show (NameConvention.GetMessageStr (TextConfig.ReachLimitWarning),
                                                               GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, null, null);
			} else {
				string msg = NameConvention.GetMessageStr (TextConfig.ReachLimitWarningAndNoVip);
				InstanceService<GameMessageBox>.Instance.Show (msg, GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, null, null);
			}
		} else {
			if (InstanceService<ResourceService>.Instance.IsResourceReachMax (ResourceType.arena_ticket, row.ref_value2)) {
				InstanceService<GameMessageBox>.Instance.Show (Singleton<TextService>.Instance.GetText (TextConfig.ReachLimitWarningAndNoBuying), 
				                                               GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
				return;
			}
			string msg = NameConvention.GetMessageStr (TextConfig.BuyArenaTicket, false, row.gem_cost, row.ref_value2,
			                                          (Int32)InstanceService<PlayerDataService>.Instance.GetSelfResource (ResourceType.gem));
			InstanceService<GameMessageBox>.Instance.Show (msg, GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.none,
                                                           new GameMessageBox.OnGameMessageBoxButtonClickFunPtr((object a) => 
                                                           {
                // row is the one captured when the confirm box was opened.
                if ((int)InstanceService<PlayerDataService>.Instance.GetSelfResource(ResourceType.gem) < row.gem_cost) {
                    InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.GemNotEnough), GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, InstanceService<TransactionService>.Instance.OnBuyGem, null);
                    return;
                }
                // The guard is set here inline, because this path sends BuyArenaTicketRequest
                // directly instead of through a Send method.
                if (!mIsServerInProgress)
                {
                    mIsServerInProgress = true;
                    BuyArenaTicketRequest request = new BuyArenaTicketRequest();
                    NetworkService.Instance.SendServerMessage(request);
                }
            }), null );
		}
	}

	/// <summary>
	/// Arena ticket reply, parsed like the action point reply but from error_code. On success it
	/// adds response.gem and sets the ticket total and left_time through SetAT. No event is raised
	/// on this path.
	/// </summary>
	private void OnBuyArenaTicketResponse (CyterixMessageObject mo)
	{
		InstanceService<GameMessageBox>.Instance.Hide (GameMessage.Waiting);

		BuyArenaTicketResponse response = (BuyArenaTicketResponse)mo;
		CyterixDebug.Log (CyterixDebug.Type.NETWORK, CyterixDebug.Level.LOG, "VipService : OnBuyArenaTicketResponse => error_message = " + response.error_code);
	
		int[] errorCollection = CyterixConvert.ToIntArray (response.error_code, ',');
		ErrorType errorType = (ErrorType)errorCollection [0];
        
        switch (errorType)
        {
		case ErrorType.None:
			InstanceService<GameMessageBox>.Instance.Show (NameConvention.GetMessageStr (TextConfig.ResetChallengeNumber), 
			                                               GameMessageBox.Type.ok, GameMessageBox.SkinType.none);
			
			InstanceService<PlayerDataService>.Instance.AddSelfResource (ResourceType.gem, response.gem, false);
			InstanceService<PlayerDataService>.Instance.SetAT (response.arena_ticket, response.left_time);
			break;
		case ErrorType.ReachedMaximumNumberOfPurchases:
			if (errorCollection.Length > 1 && errorCollection [1] != -1) {
				InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerVipLevel = errorCollection [1];
			}
			InstanceService<GameMessageBox>.Instance.Show (NameConvention.GetMessageStr (errorCollection [0], true),
                                                           GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
			break;
		case ErrorType.GemNotEnoughError:
			if (errorCollection.Length > 1) {
				InstanceService<PlayerDataService>.Instance.SetSelfResource (ResourceType.gem, errorCollection [1]);
			}
			InstanceService<GameMessageBox>.Instance.Show (NameConvention.GetMessageStr (errorCollection [0], true), 
			                                               GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
			break;
		default:
			InstanceService<GameMessageBox>.Instance.Show (NameConvention.GetMessageStr (errorCollection [0], true), 
			                                               GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
			break;
		}
		
		mIsServerInProgress = false;
	}

	#region BUY PetExpansion

	/// <summary>
	/// Checks in order: the pet_expansion function is unlocked and the row exists, the capacity
	/// stays within MaxPetCount according to CanPetExpansion, and there are enough gems. The
	/// confirm text shows gem_cost, ref_value2 and MaxPetCount.
	/// </summary>
	public void BuyPetExpansionConfirm ()
	{
		vip.row row = GetVipRow (VipType.PetExpansion);

		if (InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.pet_expansion) == false || row == null) {
			InstanceService<GameMessageBox>.Instance.Show (NameConvention.GetMessageStr (TextConfig.PetExpansionNotActiveYet),
                                                            GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
		} else if (CanPetExpansion () == false) {
			InstanceService<GameMessageBox>.Instance.Show (NameConvention.GetMessageStr (TextConfig.PetExpansionCantExpansionAnymore), 
			                                               GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
		} else if ((int)InstanceService<PlayerDataService>.Instance.GetSelfResource (ResourceType.gem) < row.gem_cost) {
			InstanceService<GameMessageBox>.Instance.Show (NameConvention.GetMessageStr (TextConfig.PetExpansionNotEnought), 
			                                               GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
			return;
		} else {
			string msg = NameConvention.GetMessageStr (TextConfig.PetExpansionConfirmMsg, 
			                                          false,
			                                          row.gem_cost, 
			                                          row.ref_value2, 
			                                          Singleton<MiscellaneousService>.Instance.GetValue<int> (MiscellaneousConfig.MaxPetCount));
			InstanceService<GameMessageBox>.Instance.Show (msg, GameMessageBox.Type.ok_cancel, GameMessageBox.SkinType.warning, OnBuyPetExpansionConfirm, null);
		}
	}

	/// <summary>
	/// Public OK callback. It checks only the guard flag, not gems or the cap, before sending.
	/// </summary>
	public void OnBuyPetExpansionConfirm (object userData)
	{
		if (!mIsServerInProgress) {
			mIsServerInProgress = true;
			SendBuyPetExpansionRequest ();			
		}
	}
	private void SendBuyPetExpansionRequest ()
	{
		BuyPetExpansionRequest req = new BuyPetExpansionRequest ();

		NetworkService.Instance.SendServerMessage (req);
	}

	/// <summary>
	/// Pet expansion reply. On success it raises pet_max_count by add_pet_count and removes
	/// cost_gem by passing its negative to AddSelfResource with the flag true, whereas the other
	/// handlers pass false.
	/// </summary>
	private void OnBuyPetExpansionResponse (CyterixMessageObject mo)
	{
		BuyPetExpansionResponse response = (BuyPetExpansionResponse)mo;

		InstanceService<GameMessageBox>.Instance.Hide (GameMessage.Waiting);
		if (response.error_code == (int)ErrorType.None) {		
			// Example: pet_max_count 20 with add_pet_count 5 becomes 25, and 100 gems with
			// cost_gem 30 become 70.
			InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMisc.pet_max_count += response.add_pet_count;
			InstanceService<PlayerDataService>.Instance.AddSelfResource (ResourceType.gem, -response.cost_gem, true);

			if (null != OnPetExpansion) {
				OnPetExpansion ();
			}
		} else {
			InstanceService<GameMessageBox>.Instance.Show (NameConvention.GetMessageStr (response.error_code, true),
			                                               GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
		}
		mIsServerInProgress = false;
	}
	#endregion

	#endregion

	/// <summary>
	/// Maps each type to its cache and lookup key. ActionPoint, ArenaTicket and PetExpansion use
	/// key 1. EliteTrial uses the bought count plus one, so a mission with vip_elite_count 2 reads
	/// the row keyed 3. A type with no case, such as ContinuityRaids, leaves the cache null and
	/// returns null.
	/// </summary>
	vip.row GetVipRow (VipType type)
	{
		CyterixSTL.Dictionary<int, vip.row> vipDictionary = null;
		int refValue1 = 0;
		
		switch (type) {
		case VipType.ActionPoint:
			if (null == mApVipDictionary) {
				mApVipDictionary = new CyterixSTL.Dictionary<int, vip.row> ();
			}
			vipDictionary = mApVipDictionary;
			refValue1 = 1;
			break;
		case VipType.ArenaTicket:
			if (null == mAtVipDictionary) {
				mAtVipDictionary = new CyterixSTL.Dictionary<int, vip.row> ();
			}
			vipDictionary = mAtVipDictionary;
			refValue1 = 1;
			break;
		case VipType.EliteTrial:
			if (null == mEliteVipDictionary) {
				mEliteVipDictionary = new CyterixSTL.Dictionary<int, vip.row> ();
			}
			vipDictionary = mEliteVipDictionary;
			refValue1 = InstanceService<StageService>.Instance.CurrentPlayerMission.vip_elite_count + 1;
			break;
		case VipType.BuyCoin:
			if (null == mBuyCoinVipDictionary) {
				mBuyCoinVipDictionary = new CyterixSTL.Dictionary<int, vip.row> ();
			}
			vipDictionary = mBuyCoinVipDictionary;
			
			player_shop_store.row playerShopstore = InstanceService<TransactionService>.Instance.GetPlayerShopStore (6);
			
			if (null != playerShopstore) {
				List<int> items = playerShopstore.GetSaleOutItems ();
				// Coin purchases are keyed by sold-out items plus one: with 4 items sold out in
				// shop store 6, the row with ref_value1 5 is used. If that store is missing,
				// refValue1 stays 0 and only a row keyed 0 would match.
				refValue1 = items.Count + 1;
			}
			
			break;
		case VipType.PetExpansion:
			if (null == mPetExpansionDictionary) {
				mPetExpansionDictionary = new CyterixSTL.Dictionary<int, vip.row> ();
			}
			vipDictionary = mPetExpansionDictionary;
			refValue1 = 1;
			break;
		}
		
		if (null == vipDictionary) {
			return null;
		}
		
		// Loading happens only while the cache is empty. If the category has no rows, the cache
		// stays empty and the table is read again on every call.
		if (vipDictionary.Count () == 0) {
			TableService.Table table = InstanceService<TableService>.Instance.GetTable (typeof(vip));
			List<TableService.TableRow> list = table.GetCategory ((object)type);
			
			foreach (vip.row row in list) {
				vipDictionary.Add (row.ref_value1, row);
			}
		}
		
		// Returns null when no row has the computed ref_value1, which callers treat as having
		// reached the purchase limit.
		if (vipDictionary.ContainsKey (refValue1)) {
			return vipDictionary [refValue1];
		}
		
		return null;
	}
	
	/// <summary>
	/// Compares the row's vip_level with PlayerMisc.vip_level, while the other checks in this class
	/// read SelfPlayerData.PlayerVipLevel.
	/// </summary>
	public bool CanBuyCoin ()
	{
		vip.row row = GetVipRow (VipType.BuyCoin);

		if (null != row && row.vip_level <= InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMisc.vip_level) {
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Scans every BuyCoin row and keeps the largest ref_value1 among rows whose vip_level the
	/// player meets, or 0 if none. For example, with rows (level 0, 3), (level 2, 5) and (level 4,
	/// 8) and player level 2, the result is 5.
	/// </summary>
	public int GetMaxBuyCoinCount ()
	{
		int count = 0;
		int vipLevel = InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMisc.vip_level;
		TableService.Table table = InstanceService<TableService>.Instance.GetTable (typeof(vip));
		List<TableService.TableRow> list = table.GetCategory ((object)VipType.BuyCoin);

		if (null != list && list.Count > 0) {
			
			for (int i = 0; i < list.Count; i++) {
				vip.row row = (vip.row)list [i];
				
				if (row.vip_level <= vipLevel && count < row.ref_value1) {
					count = row.ref_value1;
				}
			}
		}

		return count;
	}

	#region Buy Pet Expansion
	/// <summary>
	/// Expansion is allowed if the current capacity plus the row's ref_value2 stays within
	/// MaxPetCount. For example, 40 + 10 against a cap of 50 gives true, while 45 + 10 gives false.
	/// A missing row gives false.
	/// </summary>
	public bool CanPetExpansion ()
	{
		vip.row row = GetVipRow (VipType.PetExpansion);
		if (row == null) {
			return false;
		}
		int MaxBeliefCanExpansion = Singleton<MiscellaneousService>.Instance.GetValue<int> (MiscellaneousConfig.MaxPetCount);
		int MaybeExpansionCount = InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMaxPetCount + row.ref_value2;
		return MaybeExpansionCount <= MaxBeliefCanExpansion;
	}
	#endregion
}
