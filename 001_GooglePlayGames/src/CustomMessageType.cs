/*
 * Declares the request and response message classes that the client exchanges for pet exceeding
 * and locking, rankings, stages and missions, taming, shops, player data, items and VIP purchases.
 * Each message class derives from CyterixMessageObject and overrides GetMessageType and GetXtType.
 * Both overrides pass a game-side CustomMessageType or CustomSFSXtType value through
 * CyterixConvert.ConvertCustomEnum, so the base class receives its own MessageType and SFSXtType
 * enums. The public fields hold the message contents. Apart from EquipCardData's constructor, no
 * class here contains logic.
 */
using System;
using Cyterix;


/// <summary>
/// Sends one pet id in src_player_pet_id, a list of other pet ids in feed_player_pet_ids and a
/// ReinforceType to the PlayerPetService group under EVENT_EXCEED_PLAYER_PET.
/// </summary>
public class ExceedPlayerPetRequest : CyterixMessageObject
{
	public int src_player_pet_id;
	public int[] feed_player_pet_ids;
	public ReinforceType exceed_type;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_EXCEED_PLAYER_PET);
	}
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerPetService);
	}
}

/// <summary>
/// Uses the same message type and service as ExceedPlayerPetRequest and repeats its three fields.
/// It adds a second ReinforceType, two int arrays of levels and experience, and an error_code that
/// is a string.
/// </summary>
public class ExceedPlayerPetResponse : CyterixMessageObject
{
	public int src_player_pet_id;
	public int[] feed_player_pet_ids;
	public ReinforceType exceed_type;
	public ReinforceType reinforce_type;
	public int[] reinforce_levels;
	public int[] reinforce_exps;
	public string error_code;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_EXCEED_PLAYER_PET);
	}
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerPetService);
	}
}

/// <summary>
/// Identifies a single pet by src_player_pet_id under EVENT_RESET_EXCEED_PLAYER_PET, in the same
/// PlayerPetService group as the exceed messages.
/// </summary>
public class ResetExceedPlayerPetRequest : CyterixMessageObject
{
	public int src_player_pet_id;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_RESET_EXCEED_PLAYER_PET);
	}
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerPetService);
	}
}

/// <summary>
/// Returns ReinforceType values as an array here, where ExceedPlayerPetResponse holds a single
/// reinforce_type. The int array reinforce_levels sits beside it.
/// </summary>
public class ResetExceedPlayerPetResponse : CyterixMessageObject
{
	public int src_player_pet_id;
	public string error_code;
	public ReinforceType[] reinforce_types;
	public int[] reinforce_levels;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_RESET_EXCEED_PLAYER_PET);
	}
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerPetService);
	}
}

/// <summary>
/// Takes an array of pet ids, so one message can cover several pets at once.
/// </summary>
public class LockPlayerPetRequest : CyterixMessageObject
{
	public int[] player_pet_ids;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOCK_PLAYER_PET);
	}
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerPetService);
	}
}

/// <summary>
/// error_code is an int here but a string in the exceed and reset responses, so code that reads
/// errors must use each class's own field type.
/// </summary>
public class LockPlayerPetResponse : CyterixMessageObject
{
	public int[] player_pet_ids;
	public int error_code;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOCK_PLAYER_PET);
	}
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerPetService);
	}
}

#region RankingService

/// <summary>
/// Sends a ranking type, start and end bounds and a get_self_rank flag to the RankingService group
/// under the RankingList message type.
/// </summary>
public class RankingListRequest : CyterixMessageObject
{
	public int type;
	public int start;
	public int end;
	public bool get_self_rank;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.RankingList);
	}
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.RankingService);
	}
}

/// <summary>
/// Carries the same type, start and end fields as the request, plus self_rank and the entries typed
/// as RankingService.RankingListItem, which is nested inside RankingService.
/// </summary>
public class RankingListResponse : CyterixMessageObject
{
	public int type;
	public int start;
	public int end;
	public int self_rank;
	public RankingService.RankingListItem[] players;

	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.RankingList);
	}
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.RankingService);
	}
}

#endregion

/// <summary>
/// Has no fields, so the two overrides are all that identify it. Being internal, it can only be
/// used inside this assembly.
/// </summary>
internal class StartAdventureRequest : CyterixMessageObject
{
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_START_ADVENTURE);
	}
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.StageService);
	}
}

internal class StartAdventureResponse : CyterixMessageObject
{
	/// <summary>
	/// error_message, nextDayLeftTime and mainLinePlaceId start at -1, so a new instance holds -1
	/// in each until a value is assigned. The array fields start as null and next_refresh_time
	/// starts at 0.
	/// </summary>
	public int error_message = -1;
	public int[] lockAreaId;

	public NewMissionCountData [] newMissionCountData;
	
	public int next_refresh_time;
	
	public int nextDayLeftTime = -1;

	public EventMissionData[] eventMissionData;
	
	public player_mission.row[] futureMissions;

	public int mainLinePlaceId = -1;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_START_ADVENTURE);
	}
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.StageService);
	}
}

/// <summary>
/// Sends a place_id to StageService under EVENT_GET_PLAYER_MISSION_LIST.
/// </summary>
internal class GetPlayerMissionListRequest : CyterixMessageObject 
{
	public int place_id;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_PLAYER_MISSION_LIST);
	}
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.StageService);
	}
}

/// <summary>
/// Returns missions as player_mission.row entries, the same row type that StartAdventureResponse
/// uses for futureMissions. error_message again defaults to -1.
/// </summary>
internal class GetPlayerMissionListResponse : CyterixMessageObject
{
	public int error_message = -1;
	public player_mission.row[] playerMissions;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_PLAYER_MISSION_LIST);
	}
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.StageService);
	}
}

/// <summary>
/// Sends a team, a friend id with an is_friend flag, and the mission id under EVENT_START_MISSION.
/// </summary>
internal class StartMissionRequest : CyterixMessageObject
{
	public int team_id;
	public int friend_id;
	public bool is_friend;
	public int mission_id;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_START_MISSION);
	}
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.StageService);
	}
}

internal class StartMissionResponse : CyterixMessageObject
{
	/// <summary>
	/// Only error_message has a default of -1. The point, time and invite fields are plain ints and
	/// start at 0 when not set.
	/// </summary>
	public int error_message = -1;

	public int action_point;
	
	public int ap_left_time;
	
	public int friend_point;

	public int invite_battle_update;
	
	public int invite_battle_countdown;


	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_START_MISSION);
	}
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.StageService);
	}
}



/// <summary>
/// Sends a mission_id together with continuityRaidsNumber under EVENT_RAIDS to StageService.
/// </summary>
internal class RaidsRequest : CyterixMessageObject
{
	public int mission_id;
	public int continuityRaidsNumber;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_RAIDS);
	}
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.StageService);
	}
}
/// <summary>
/// Keys the event mission list by area_id rather than the place_id used by
/// GetPlayerMissionListRequest. Its overrides appear in the opposite order, which has no effect.
/// </summary>
public class GetPlayerEventMissionListRequest : CyterixMessageObject
{
	public int area_id;
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.StageService);
	}
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_PLAYER_EVENT_MISSION_LIST);
	}
	
}

/// <summary>
/// Repeats area_id beside the player_mission.row array, the same row type that the plain mission
/// list response uses.
/// </summary>
public class GetPlayerEventMissionListResponse : CyterixMessageObject
{
	public int area_id;
	public player_mission.row[] playerMissions;
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.StageService);
	}
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_PLAYER_EVENT_MISSION_LIST);
	}
}

/// <summary>
/// Sends an event_id under EVENT_START_TRACE to the TamePetService group.
/// </summary>
public class StartTraceRequest : CyterixMessageObject
{
	public int event_id;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_START_TRACE);
	}
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.TamePetService);
	}
	
}

/// <summary>
/// Returns a pet id, a float probability and an int error_code.
/// </summary>
public class StartTraceResponse : CyterixMessageObject
{
	public int trace_pet_id;
	public float trace_probability;
	public int error_code;
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_START_TRACE);
	}
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.StageService);
	}
}



/// <summary>
/// Sends an array of Cyterix.TableService.TableInfo to PlayerDataService under
/// EVENT_SYNC_PLAYER_RESOURCE.
/// </summary>
public class SyncPlayerTableRequest : CyterixMessageObject
{
	public Cyterix.TableService.TableInfo[] player_data_info;

	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerDataService);
	}
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_SYNC_PLAYER_RESOURCE);
	}
}


/// <summary>
/// TamePetRequset holds two int arrays, pet_like_item_data and item_spend_count, plus the current
/// event id and a trace_score, under EVENT_TAME_PET.
/// </summary>
public class TamePetRequset : CyterixMessageObject
{
	public int[] pet_like_item_data;
	public int[] item_spend_count;
	public int current_mission_event_id;
	public int trace_score;
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_TAME_PET);
	}
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.TamePetService);
	}
}


/// <summary>
/// error_message has no initializer here, so it starts at 0 rather than the -1 that the stage
/// responses use.
/// </summary>
public class TamePetResponse : CyterixMessageObject
{
	public int error_message;
	public bool result;
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_TAME_PET);
	}
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.TamePetService);
	}
}

/// <summary>
/// Sends a PaymentType, a currency.Type and identifiers for the purchase to TransactionService
/// under EVENT_BUY_RECEIVE.
/// </summary>
public class BuyItemRequest : CyterixMessageObject
{
	public PaymentType paymentType;
	public currency.Type currency_type;
	/// <summary>
	/// iapRowId starts at -1 and product_id starts as an empty string rather than null, so a
	/// request built without setting them still has both fields filled.
	/// </summary>
	public int iapRowId = -1;
	public string product_id = string.Empty;

	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.TransactionService);
	}
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BUY_RECEIVE);
	}
}


/// <summary>
/// Returns an int error and an order_id string that starts empty, not null.
/// </summary>
public class BuyItemResponse : CyterixMessageObject
{
	public int error;
	public string order_id = string.Empty;
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.TransactionService);
	}
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BUY_RECEIVE);
	}
}

/// <summary>
/// Sends a shop_store_id and a flag marking a manual refresh under EVENT_REFRESH_STORE_ITEM.
/// </summary>
public class RefreshStoreItemRequest : CyterixMessageObject
{
	public int shop_store_id;
	public bool is_refresh_manually;
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.TransactionService);
	}
	protected override MessageType GetMessageType ()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_REFRESH_STORE_ITEM);
	}

}

/// <summary>
/// Returns the store id, the manual flag and a single player_shop_store.row. Its error_code is an
/// int.
/// </summary>
public class RefreshStoreItemResponse: CyterixMessageObject
{
	public int error_code;
	public int shop_store_id;
	public player_shop_store.row player_shop_store_row;
	public bool is_refresh_manually;
	
	protected override SFSXtType GetXtType ()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.TransactionService);
	}
	protected override MessageType GetMessageType ()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_REFRESH_STORE_ITEM);
	}

}

/// <summary>
/// Identifies the item to buy by both shop_store_id and shop_item_id under EVENT_BUY_STORE_ITEM.
/// </summary>
public class BuyStoreItemRequest: CyterixMessageObject
{
	public int shop_store_id;
	public int shop_item_id;
	
	protected override SFSXtType GetXtType ()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.TransactionService);
	}
	protected override MessageType GetMessageType ()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BUY_STORE_ITEM);
	}
}

/// <summary>
/// Echoes both ids and carries a RewardInfo; its error_code is a string.
/// </summary>
public class BuyStoreItemResponse: CyterixMessageObject
{
	public string error_code;			//Error Code when purchase unsccessful
	public int shop_store_id;
	public int shop_item_id;
	public RewardInfo reward_info;

	protected override SFSXtType GetXtType ()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.TransactionService);
	}
	protected override MessageType GetMessageType ()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BUY_STORE_ITEM);
	}
}

/// <summary>
/// Sends an item reference, its ItemType and sell_count under EVENT_SELL_PLAYER_ITEM.
/// </summary>
public class SellPlayerItemRequest : CyterixMessageObject
{
	public int item_ref_id;				//player_item id(db)
	public ItemType item_type;
	public int sell_count;
	
	protected override SFSXtType GetXtType ()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.TransactionService);
	}
	protected override MessageType GetMessageType ()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_SELL_PLAYER_ITEM);
	}
}

/// <summary>
/// Returns the returned currency type as a plain int, not as the currency.Type enum that
/// BuyItemRequest uses, together with the currency amount.
/// </summary>
public class SellPlayerItemResponse : CyterixMessageObject
{
	public string error_code;
	public ItemType item_type;			
	public int item_ref_id;				//player_item id
	public int sell_count;
	public int return_currency_type;
	public int return_currency_value;
	
	protected override SFSXtType GetXtType ()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.TransactionService);
	}
	protected override MessageType GetMessageType ()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_SELL_PLAYER_ITEM);
	}
}

public class AddPlayerContentRequest : CyterixMessageObject
{
	/// <summary>
	/// Defaults to PlayerContentType.player_ap, so a request that sets only amount is sent with
	/// that type.
	/// </summary>
	public PlayerContentType type = PlayerContentType.player_ap;
	public int amount;

	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerDataService);
	}
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ADD_PLAYER_CONTENT);
	}

}

/// <summary>
/// Returns action_point and left_time, with error_message starting at -1.
/// </summary>
public class AddPlayerContentResponse : CyterixMessageObject
{
	public int error_message = -1;
	public int action_point;
	public int left_time;
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerDataService);
	}
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ADD_PLAYER_CONTENT);
	}

}

/// <summary>
/// Wraps one EquipCardData under EVENT_UPDATE_EQUIP_CARD in PlayerDataService.
/// </summary>
public class UpdateEquipCardRequest : CyterixMessageObject
{
	public EquipCardData update_data;
	
	protected override MessageType GetMessageType ()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_UPDATE_EQUIP_CARD);
	}
	protected override SFSXtType GetXtType ()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerDataService);
	}
}

/// <summary>
/// Returns an is_update_ok flag beside error_message, which starts at -1.
/// </summary>
public class UpdateEquipCardResponse : CyterixMessageObject
{
	public bool is_update_ok;

	public int error_message = -1;

	protected override MessageType GetMessageType ()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_UPDATE_EQUIP_CARD);
	}
	protected override SFSXtType GetXtType ()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerDataService);
	}
}

/// <summary>
/// Plain data holder, not a CyterixMessageObject, and used as the payload of
/// UpdateEquipCardRequest.
/// </summary>
public class EquipCardData
{
	public int id;
	public ProductType card_type;
	public int equip;	//0 is not equip
	
	/// <summary>
	/// Declaring this constructor removes C#'s implicit parameterless one, so every instance must
	/// be built with a row id, a ProductType and an equip value.
	/// </summary>
	public EquipCardData(int rowid, ProductType type, int equip)
	{
		id = rowid;
		card_type = type;
		this.equip = equip;
	}
	
}

/// <summary>
/// Sends a ResourceType and a count to PlayerDataService under EVENT_USE_RESOURCE.
/// </summary>
public class UpdateResourceRequest : CyterixMessageObject
{
	public ResourceType resource_type;
	public int count;
	
	protected override SFSXtType GetXtType ()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerDataService);
	}

	protected override MessageType GetMessageType ()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_USE_RESOURCE);
	}
}

/// <summary>
/// Returns is_update_ok together with the resource type and count, under EVENT_UPDATE_RESOURCE.
/// </summary>
public class UpdateResourceResponse : CyterixMessageObject
{
	public bool is_update_ok;
	public ResourceType resource_type;
	public int count;
	protected override SFSXtType GetXtType ()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerDataService);
	}
	protected override MessageType GetMessageType ()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_UPDATE_RESOURCE);
	}
	
}

/// <summary>
/// Sends an array of PetUseItem entries, so one message can carry several item uses, to
/// PlayerItemService.
/// </summary>
public class UseItemRequest : CyterixMessageObject
{
	public PetUseItem[] pet_use_items;
	protected override MessageType GetMessageType ()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_USE_ITEM);
	}
	
	protected override SFSXtType GetXtType ()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerItemService);
	}
}

/// <summary>
/// Returns an array of PetUseItemResult entries under the same EVENT_USE_ITEM type.
/// </summary>
public class UseItemResponse : CyterixMessageObject
{
	public PetUseItemResult[] pet_use_item_results;
	protected override MessageType GetMessageType ()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_USE_ITEM);
	}
	protected override SFSXtType GetXtType ()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerItemService);
	}
}

/// <summary>
/// Requests items of one ItemType starting at start_index, limited by count.
/// </summary>
public class LoadPlayerItemRequest : CyterixMessageObject
{
	public ItemType item_type;
	public int start_index;
	public int count;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_PLAYER_ITEM);		
	}
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerItemService);
	}
	
}

/// <summary>
/// Returns the items as a single TableService.TableInfo, with is_allLoaded as a flag beside it.
/// </summary>
public class LoadPlayerItemResponse : CyterixMessageObject
{
	public ItemType item_type;
	public bool is_allLoaded;
	public Cyterix.TableService.TableInfo player_items;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_PLAYER_ITEM);		
	}
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerItemService);
	}
}
/// <summary>
/// Internal request that sends a mission_id to VipService under
/// EVENT_BUY_ELITE_TRIAL_CHALLENGE_NUMBER.
/// </summary>
internal class BuyEliteTrialChallengeNumberRequest : CyterixMessageObject 
{
	public int mission_id;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BUY_ELITE_TRIAL_CHALLENGE_NUMBER);
	}
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.VipService);
	}
}

/// <summary>
/// gem starts at 0, while error_message and vip_elite_count start at -1.
/// </summary>
internal class BuyEliteTrialChallengeNumberResponse : CyterixMessageObject 
{
	public int gem;
	
	public int error_message = -1;
	
	public int vip_elite_count = -1;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BUY_ELITE_TRIAL_CHALLENGE_NUMBER);
	}
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.VipService);
	}
}


/// <summary>
/// Has no fields; only its message type and VipService group identify it.
/// </summary>
public class BuyActionPointRequest : CyterixMessageObject
{
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BUY_ACTION_POINT);
	}
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.VipService);
	}
}

/// <summary>
/// error_message is a string here, unlike the int error_message fields in the stage and elite trial
/// responses.
/// </summary>
public class BuyActionPointResponse : CyterixMessageObject
{
	public int action_point;
	
	public int gem;
	
	public int left_time;
	
	public string error_message;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BUY_ACTION_POINT);
	}
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.VipService);
	}
}

/// <summary>
/// Like BuyActionPointRequest, it carries no fields and is sent to VipService under
/// EVENT_BUY_ARENA_TICKET.
/// </summary>
public class BuyArenaTicketRequest : CyterixMessageObject
{
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BUY_ARENA_TICKET);
	}

	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.VipService);
	}
}

/// <summary>
/// Returns arena_ticket, gem and left_time ints plus a string error_code.
/// </summary>
public class BuyArenaTicketResponse : CyterixMessageObject
{
	public int arena_ticket;
	
	public int gem;
	
	public int left_time;
	
	public string error_code;
	

	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BUY_ARENA_TICKET);
	}
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.VipService);
	}
}

/// <summary>
/// Field-less request under EVENT_PET_EXPANSION in VipService.
/// </summary>
public class BuyPetExpansionRequest : CyterixMessageObject
{
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_PET_EXPANSION);
	}

	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.VipService);
	}
}

/// <summary>
/// Returns add_pet_count and cost_gem ints with an int error_code.
/// </summary>
public class BuyPetExpansionResponse : CyterixMessageObject
{
	public int add_pet_count;
	public int cost_gem;
	public int error_code;
	
	protected override MessageType GetMessageType()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_PET_EXPANSION);
	}
	
	protected override SFSXtType GetXtType()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.VipService);
	}
}
