/*
 * Runs pet taming from start to result. StartTamePet first waits on a tame-item lookup, then
 * advances the teaching mission when trace-teach is active, shows the taming UI and raises
 * OnStartTamePet. The public TamePet overload then either builds a local successful response in
 * trace-teach mode or sends a request to the server, remembering which items and counts to spend.
 * The SmartFox handler registered in OnInit accepts a response only while a request is pending. It
 * waits in a coroutine until all network messages have arrived, then either shows the error or
 * consumes the items locally and raises OnTameResult. The static battle fields let a battle store
 * a pet and probability for a later StartBattleTamePet.
 */
using System.Collections;
using UnityEngine;
using Cyterix;
using CyterixSTL;

public class TamePetService : InstanceService<TamePetService>
{
	public delegate void TameResultFunPtr(bool result);
	/// <summary>
	/// Raised with the server's result flag only when the response carries error_message 0.
	/// </summary>
	public TameResultFunPtr OnTameResult = null;
	
	public delegate void StartTamePetFunPtr(pet.row petData, float tameProbability, int sceneId, int traceScore, int mission_event_id);
	public StartTamePetFunPtr OnStartTamePet = null;

	/// <summary>
	/// Parallel arrays: the item id at index i is consumed mUsingItemCount[i] times once the server
	/// accepts; both are null in trace-teach mode, so nothing is spent.
	/// </summary>
	int[] mUsingItem;
	int[] mUsingItemCount;
	
	/// <summary>
	/// Gate that makes OnTamePetResponse ignore tame messages arriving while no request is pending.
	/// </summary>
	bool mIsWaitTamePetResponse = false;
	
	/// <summary>
	/// Static, so the stashed battle pet is shared by the whole class; SetBattleTamePetData fills
	/// it and StartBattleTamePet consumes and clears it.
	/// </summary>
	private static pet.row mBattleTamePetRow = null;
	private static float mBattleTameProbability = 0f;
	
	protected override void OnInit()
	{
		// Paired with the unregister in OnCompDestroy using the same message type and handler, so
		// removal matches registration.
		if (!InstanceService<SmartFoxService>.IsNull())
			InstanceService<SmartFoxService>.Instance.RegisterMessageHandler(CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_TAME_PET), OnTamePetResponse);
	}
	
	protected override void OnCompDestroy()
	{
		if (!InstanceService<SmartFoxService>.IsNull())
			InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler(CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_TAME_PET), OnTamePetResponse);
	}
	
	public void StartTamePet(pet.row petData, float tameProbability, int sceneId, int traceScore, int mission_event_id)
	{
        // The callback ignores the returned list; TamePet runs only when the callback fires, so
        // the taming step always follows the item lookup.
        InstanceService<PlayerItemService>.Instance.GetPlayerItem(ItemType.tame,
            delegate(List<TableService.TableRow> list)
            {
                TamePet(petData, tameProbability, sceneId, traceScore, mission_event_id);
            });
	}
	
	void TamePet(pet.row petData, float tameProbability, int sceneId, int traceScore, int mission_event_id)
	{
        if ((!InstanceService<TeachService>.IsNull()) && (InstanceService<TeachService>.Instance.IsTraceTeach))
        {
            Singleton<MissionEventService>.Instance.SetCurrentMissionDialogEventNull();
            Singleton<MissionEventService>.Instance.ChangeToNextEvent();
        }
		
		if(!InstanceService<GuiService>.IsNull())
		{
			InstanceService<GuiService>.Instance.TriggerGuiEvent("TamePetUIVisible_Event", 1, true);
		}

        if (OnStartTamePet != null)
        {
            OnStartTamePet(petData, tameProbability, sceneId, traceScore, mission_event_id);
        }
	}
	
	/// <summary>
	/// mUsingItemCount needs at least as many entries as tameItemDataArray, because the response
	/// loop indexes it by the item array's length.
	/// </summary>
	public void TamePet(int[] tameItemDataArray, int[] tameUsedItemCount, int traceScore, int mission_event_id)
	{
        if ((!InstanceService<TeachService>.IsNull()) && (InstanceService<TeachService>.Instance.IsTraceTeach))
        {
            // The pending flag is set before the direct call, because the handler returns early
            // without it.
            TamePetResponse finalResponse = new TamePetResponse();
            finalResponse.error_message = 0;
            finalResponse.result = true;
            mUsingItem = null;
            mUsingItemCount = null;
            mIsWaitTamePetResponse = true;
            OnTamePetResponse(finalResponse);
        }
        else 
        {
        
		    mUsingItem = tameItemDataArray;
		    mUsingItemCount = tameUsedItemCount;
		
		    TamePetRequset tameRequest = new TamePetRequset();
		    tameRequest.pet_like_item_data = tameItemDataArray;
		    tameRequest.item_spend_count = tameUsedItemCount;
		    tameRequest.current_mission_event_id = mission_event_id;
		    tameRequest.trace_score = traceScore;
		    tameRequest.IsWaitForResponse = true;
        
		    mIsWaitTamePetResponse = true;
		
		    NetworkService.Instance.SendServerMessage(tameRequest, true, false);
        }
	}
	
	void OnTamePetResponse(CyterixMessageObject mo)
	{
		if (!mIsWaitTamePetResponse) 
		{
			return;
		}
		
		// Stopping by name first means a newer response cancels a coroutine still waiting on an
		// older one, so only the latest is processed.
		StopCoroutine("TamePetResponse");
		
		StartCoroutine("TamePetResponse", mo);
	}
	
	IEnumerator TamePetResponse(CyterixMessageObject mo)
	{
		// Polls once per frame until NetworkService reports that every message has arrived.
		while(!NetworkService.Instance.AllMessageRecive)
		{		
			yield return false;
		}
		
		mIsWaitTamePetResponse = false;
		
		InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
		
		// A message that is not a TamePetResponse falls through silently, with no result callback.
		TamePetResponse response = mo as TamePetResponse; 
		
		if(response != null)
		{
			if (response.error_message != 0)
			{
				string error_message = NameConvention.GetMessageStr(response.error_message);
				// On error the warning box's OK returns to the main menu, and OnTameResult is not
				// raised.
				InstanceService<GameMessageBox>.Instance.
                Show(error_message, 
						GameMessageBox.Type.ok,
						GameMessageBox.SkinType.warning, 
						MenuMainUIComp.Instance.OnBackToMenu,
						null);
				yield break;
			}
			else
			{
				// Example: items [5, 9] with counts [2, 1] call UsePlayerItemFromClient(5) twice
				// and UsePlayerItemFromClient(9) once.
				int length = (mUsingItem == null) ? 0 : mUsingItem.Length;
				for (int i = 0; i < length; ++i) 
				{
					for (int j = 0; j < mUsingItemCount[i]; ++j) 
					{
						InstanceService<PlayerItemService>.Instance.UsePlayerItemFromClient(mUsingItem[i]);
					}
				}
				
				if(OnTameResult != null)
				{
					OnTameResult(response.result);
				}
			}
		}
	}
	
	public static void SetBattleTamePetData(int petID, float probability)
	{
		// Ids below 1 and ids with no table row leave any previously stored battle pet unchanged.
		if (petID < 1)
		{
			return;
		}
		pet.row row = InstanceService<PetService>.Instance.GetPetTableRow(petID);
		if (row == null)
		{
			return;
		}
		mBattleTamePetRow = row;
		mBattleTameProbability = probability;
	}

	public bool StartBattleTamePet()
	{
		if (mBattleTamePetRow == null)
		{
			return false;
		}
		// Uses trace score 0 and mission event -1; clearing afterwards makes a second call return
		// false until new data is set.
		StartTamePet(mBattleTamePetRow, mBattleTameProbability, InstanceService<StageService>.Instance.TraceSceneIndex, 0, -1);
		mBattleTamePetRow = null;
		mBattleTameProbability = 0f;
		return true;
	}
}
