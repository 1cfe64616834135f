/*
 * Drives a mission's story as a chain of mission_event rows, starting from the mission's
 * start_event_id and linked by after_event_id. StartMissionEvent resets state, then either jumps
 * straight in when the chain ahead reaches a Battle, BossBattle or Chase, or first waits for
 * MissionResourceService to load the mission's bundles. GoToMissionEvent dispatches on the event
 * type, and ChangeToNextEvent moves mCurrentMissionEvent one link forward. A null event ends the
 * mission through the finish callbacks. An event shown from the prepare list, or the battle
 * entered right after a teach, is held in mCurrentMissionDialogEvents and takes precedence in
 * CurrentMissionEvent.
 */
using System;
using System.Collections.Generic;
using Cyterix;

public class MissionEventService : Singleton<MissionEventService>
{

	#region fun ptr

	public delegate void OnAllMissionEventFinishFunPtr();
	public delegate bool OnOnlyDialogLeftFunPtr();
	public delegate bool OnAllMissionEventBeforeFinishFunPtr();
	public delegate void OnShowDialogEventFunPtr(mission_event.row mission_event_row);


	#endregion


	/// <summary>
	/// Set once the mission end request is sent and reset by StartMissionEvent, so each started
	/// mission sends at most one request.
	/// </summary>
	private bool mIsSendMissionEnd;
	/// <summary>
	/// Position in the event chain; ChangeToNextEvent advances it, and the Dialog scan in
	/// GoToMissionEvent can move it ahead to a battle or chase.
	/// </summary>
	private mission_event.row mCurrentMissionEvent;
	private TableService.Table mMissionEventTable;
	/// <summary>
	/// Filled and emptied within a single Dialog dispatch in GoToMissionEvent;
	/// TriggerPrepareMissionEvent and IsHasPrepareMissionEvent look only at its first entry.
	/// </summary>
	private CyterixSTL.List<mission_event.row> mPrepareMissionEvents;
	/// <summary>
	/// Event shown outside the main chain. It is cleared by TriggerPrepareMissionEvent and
	/// SetCurrentMissionDialogEventNull, and whenever IsBeGoingToChangeScene finds a battle, boss
	/// battle or chase ahead.
	/// </summary>
	private mission_event.row mCurrentMissionDialogEvents;
	/// <summary>
	/// Set when OnOnlyDialogLeft returns false, which holds the dialog back; the next
	/// ChangeToNextEvent or ContinueCurrentDialog sends the end request and shows it.
	/// </summary>
	private bool mIsHasLockDialog = false;

	public OnShowDialogEventFunPtr OnShowDialogEvent;
	public OnOnlyDialogLeftFunPtr OnOnlyDialogLeft;
	public OnAllMissionEventFinishFunPtr OnAllMissionEventFinishHandle;
	public OnAllMissionEventBeforeFinishFunPtr OnAllMissionEventBeforeFinish;

	public mission_event.row CurrentMissionEvent
	{
		// Returns the overriding event when one is set and the chain position otherwise;
		// RealCurrentMissionEvent always gives the chain position.
		get { return mCurrentMissionDialogEvents==null ? mCurrentMissionEvent : mCurrentMissionDialogEvents; }
	}

	public mission_event.row RealCurrentMissionEvent
	{
		get { return mCurrentMissionEvent; }
	}

	public bool IsHasNextEvent
	{
		// Dereferences CurrentMissionEvent, so a current event must exist; the result is true when
		// its after_event_id is positive.
		get { return CurrentMissionEvent.after_event_id > 0;}
	}

	private TableService.Table MissionEventTable
	{
		get
		{
			// Fetched on first use and reused afterwards.
			if (mMissionEventTable == null)
			{
				mMissionEventTable = InstanceService<TableService>.Instance.GetTable(typeof(mission_event));
			}
			return mMissionEventTable;
		}
	}

    public mission_event.row CurrentMissionDialogEvents
    {
        get { return mCurrentMissionDialogEvents; }
    }

	public void SetCurrentMissionDialogEventNull() 
    {
		mCurrentMissionDialogEvents = null;
	}

    /// <summary>
    /// True only when the list is non-empty and its head has the given type; later entries are not
    /// checked.
    /// </summary>
    public bool IsHasPrepareMissionEvent(MissionEventType eventType)
    {

        if (mPrepareMissionEvents == null || mPrepareMissionEvents.Count == 0)
        {
            return false;
        }
            
        if (eventType == mPrepareMissionEvents[0].type)
        {
            return true;
        }

        return false;
    }

    public bool TriggerPrepareMissionEvent(BattlePeriodType nextBattlePeriodType)
    {
		// Stores the period to enter after the dialog in a static on DialogPeriod, before a Dialog
		// head is triggered.
		DialogPeriod._NextPeriodType = nextBattlePeriodType;
		return TriggerPrepareMissionEvent(MissionEventType.Dialog);
	}

    public bool TriggerPrepareMissionEvent(MissionEventType eventType)
	{
		// Cleared first, so a call that finds no matching head still leaves no overriding event.
		mCurrentMissionDialogEvents = null;

		if (mPrepareMissionEvents == null ||  mPrepareMissionEvents.Count ==0) 
        {
			return false;
		}

		if (eventType == mPrepareMissionEvents[0].type) 
        {

			mCurrentMissionDialogEvents = mPrepareMissionEvents[0];
			// Passing isPrepareDialog true makes the Dialog branch skip its forward scan, and
			// makes a battle enter EnterBattle rather than CreatePet. The head is removed only
			// after GoToMissionEvent returns.
			GoToMissionEvent(mCurrentMissionDialogEvents, !InstanceService<BattleService>.IsNull(), true);
			mPrepareMissionEvents.RemoveAt (0);
			return true;
		} 
		return false;
	}
    

    public bool ContinueCurrentDialog()
    {

        // A held-back dialog sends the mission end request before it is shown.
        if (mIsHasLockDialog)
        {
            OnOnlyShowDialogEvent();
        }

        mIsHasLockDialog = false;
        // With isPrepareDialog true the Dialog branch shows the event without rescanning, so it
        // cannot be locked again.
        return GoToMissionEvent(CurrentMissionEvent, !InstanceService<BattleService>.IsNull(), true);
    }

    /// <summary>
    /// An id of 0 means no event and returns null without a table lookup; otherwise the Find result
    /// is cast to a row.
    /// </summary>
    public mission_event.row GetNextMissionEvent(mission.row mission_row)
    {
        if (mission_row.start_event_id == 0)
        {
            return null;
        }

        return (mission_event.row)MissionEventTable.Find(mission_row.start_event_id);
    }

	public mission_event.row GetNextMissionEvent(mission_event.row mission_event_row)
	{
		if (mission_event_row.after_event_id == 0)
		{
			return null;
		}

		return (mission_event.row)MissionEventTable.Find(mission_event_row.after_event_id);
	}

	public mission_event.row GetMissionEventRow(int mission_event_id)
	{
		if (mission_event_id == 0)
		{
			return null;
		}

		return (mission_event.row)MissionEventTable.Find(mission_event_id);
	}

	public bool IsNeedChangeScene(mission.row mission_row)
	{
		bool reslut = false;
		// Looks up start_event_id directly. The scan below can clear mCurrentMissionDialogEvents
		// as a side effect.
		mission_event.row missionEvent = (mission_event.row)MissionEventTable.Find (mission_row.start_event_id);
		if (missionEvent != null) {
			reslut = IsBeGoingToChangeScene (missionEvent);
		}
		return reslut;
	}

	public void StartMissionEvent(mission.row mission_row)
	{
		if (mission_row == null) 
        {
			return;
		}

		mIsSendMissionEnd = false;

        // Records the mission so LoadMissionResource knows what to load, and resets any earlier
        // load state.
        Singleton<MissionResourceService>.Instance.SetMissionResouce(mission_row);
		mCurrentMissionEvent = GetNextMissionEvent(mission_row);


		// A chain that reaches a battle, boss battle or chase is entered without loading here.
		// Otherwise the first event runs only once LoadMissionResource calls back, which can
		// happen at once, for example when the mission has no bundle row.
		if (IsBeGoingToChangeScene (mCurrentMissionEvent)) {
			GoToMissionEvent (mCurrentMissionEvent);
		} else {
			Singleton<MissionResourceService>.Instance.LoadMissionResource (()=>{
				GoToMissionEvent (mCurrentMissionEvent);
			});
		}
	}

	/// <summary>
	/// Walks forward to the end of the chain and returns true at the first Battle, BossBattle or
	/// Chase, passing over every other type. Example: Dialog, Teach, Battle returns true on the
	/// third step; a null start returns false.
	/// </summary>
	private bool IsBeGoingToChangeScene(mission_event.row missionEvent)
	{
		while (missionEvent != null) 
        {
			if (missionEvent.type == MissionEventType.Battle || MissionEventType.BossBattle == missionEvent.type || missionEvent.type == MissionEventType.Chase) 
            {
				mCurrentMissionDialogEvents = null;
				return true;
			}
			missionEvent = GetNextMissionEvent (missionEvent);
		}
		return false;
	}

    /// <summary>
    /// The existence of a BattleService instance is taken to mean a battle is running.
    /// </summary>
    public bool ChangeToNextEvent()
    {
        return ChangeToNextEvent(!InstanceService<BattleService>.IsNull());
    }

    public bool ChangeToNextEvent(bool isBattling)
	{
        // While a dialog is held back, advancing shows that dialog instead of moving along the
        // chain.
        if (mIsHasLockDialog)
        {
            return ContinueCurrentDialog();
        }

		// A null position stays null, so a call made after the chain has ended reaches the finish
		// path in GoToMissionEvent again; mIsSendMissionEnd still limits the end request to one.
		mCurrentMissionEvent = mCurrentMissionEvent == null ? mCurrentMissionEvent : GetNextMissionEvent(mCurrentMissionEvent);
        
        return GoToMissionEvent(mCurrentMissionEvent, isBattling);
	}

	public bool GoToMissionEvent(mission_event.row mission_event_row)
    {
        return GoToMissionEvent(mission_event_row, !InstanceService<BattleService>.IsNull());
	}

	public bool GoToMissionEvent(mission_event.row mission_event_row, bool isBattling)
	{
		return GoToMissionEvent(mission_event_row,isBattling, false);
	}

	public bool GoToMissionEvent(mission_event.row mission_event_row, bool isBattling, bool isPrepareDialog)
	{
		// A null event marks the end of the chain. OnAllMissionEventBeforeFinish can return false
		// to suppress both the end request and OnAllMissionEventFinishHandle; the method returns
		// false either way.
		if (mission_event_row == null) 
        {
			bool playEndAdv = true;
			if (OnAllMissionEventBeforeFinish != null) 
            {
				playEndAdv = OnAllMissionEventBeforeFinish.Invoke();
			}

			if (playEndAdv) 
            {
				OnAllMissionEventFinish();
			}
			return false;
		}

		switch(mission_event_row.type) 
        {
		    case MissionEventType.Battle:
		    case MissionEventType.BossBattle:

                // A battle with no waves is only logged, and the battle still starts.
                if (InstanceService<NpcPetService>.Instance.GetBattleWaveCount(mission_event_row.ref_id) == 0) 
                {
                    CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Error, "MissionEventid:" + mission_event_row.id + ",MissionType:" + mission_event_row.type + ",ref_id:"+ mission_event_row.ref_id 
						+ ",getBattleWaveCount:" + InstanceService<NpcPetService>.Instance.GetBattleWaveCount(mission_event_row.ref_id));
                }

                // Outside battle, a new battle starts in the AdvArea region; inside battle, the
                // running BattleService is moved to its next period instead.
                if (!isBattling)
                {
                    InstanceService<BattleContentService>.Instance.StartBattle(RegionalLevel.AdvArea);  
                }
                else
                {

					if (isPrepareDialog) 
                    {
						InstanceService<BattleService>.Instance.SetNextPeriod (BattlePeriodType.EnterBattle, null);
					}
					else
						InstanceService<BattleService>.Instance.SetNextPeriod(BattlePeriodType.CreatePet, null);      
                }
                break;

		    case MissionEventType.Dialog:
				// Stays true unless OnOnlyDialogLeft returns false, in which case the dialog is
				// held back through mIsHasLockDialog.
				bool isCanBeSkipStory = true;  

				// Only a dialog reached along the chain scans ahead; a dialog triggered from the
				// prepare list goes straight to display.
				if(!isPrepareDialog)
				{
					if(mPrepareMissionEvents == null)
					{
						mPrepareMissionEvents = new CyterixSTL.List<mission_event.row>();
					}
					else
					{
						mPrepareMissionEvents.Clear();
					}

					mPrepareMissionEvents.Add(mission_event_row);

					// Stays true only if every later event is a Dialog. Example: Dialog, Dialog,
					// end keeps it true, while Dialog, Teach, end clears it even though the Teach
					// is still collected.
					bool isHasNextEventIsDialog = true;
					int count = 0;
					mission_event.row missionEventRow = Singleton<MissionEventService>.Instance.GetNextMissionEvent(mission_event_row);
					while(missionEventRow !=null)
					{
						if (missionEventRow.type == MissionEventType.Battle || MissionEventType.BossBattle == missionEventRow.type) 
                        {
							isHasNextEventIsDialog = false;
							// When not in battle, control jumps to the battle and this dialog is
							// not shown; in battle, the scan stops and the dialog is shown.
							if(!isBattling)
							{
								mCurrentMissionEvent = missionEventRow;
								GoToMissionEvent (mCurrentMissionEvent);
								return true;
							}
							break;
						}
						else if(missionEventRow.type == MissionEventType.Chase)
						{
							isHasNextEventIsDialog = false;
							if(!isBattling)
							{
								mCurrentMissionEvent = missionEventRow;
								GoToMissionEvent (mCurrentMissionEvent);
								return true;
							}
							break;
						}
						else if(missionEventRow.type == MissionEventType.Dialog || missionEventRow.type == MissionEventType.Teach)
						{
							mPrepareMissionEvents.Add(missionEventRow);
							if (missionEventRow.type == MissionEventType.Teach) 
                            {
								isHasNextEventIsDialog = false;
							}
						}
                        else 
                        {
                            isHasNextEventIsDialog = false;
                        }

						missionEventRow = Singleton<MissionEventService>.Instance.GetNextMissionEvent(missionEventRow);
						count++;
						// Stops an over-long or circular chain: after 1000 further events, the
						// scan ends and logs the mission id.
						if(count > 1000)
						{
							CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Error, "mission id: " + InstanceService<StageService>.Instance.CurrentPlayerMission.mission_id + " mission event over 1000");
							break;
						}
					}
					// The collected list is emptied here, so the scan leaves behind only the flag
					// and any jump made above.
					mPrepareMissionEvents.Clear ();

					if (isHasNextEventIsDialog) 
                    {
						if (OnOnlyDialogLeft != null) 
                        {
							isCanBeSkipStory = OnOnlyDialogLeft.Invoke();
						}
                        
                        if (isCanBeSkipStory)
                        {
                            // Sends the mission end request as soon as only dialog remains, before
                            // that dialog is shown.
                            OnOnlyShowDialogEvent();
                        }
					}
				}

                if (isCanBeSkipStory)
                {
                    if (OnShowDialogEvent != null)
                    {
                        OnShowDialogEvent.Invoke(mission_event_row);
                    }
                }
                else
                {
                    // The dialog is not shown now; the next ChangeToNextEvent or
                    // ContinueCurrentDialog shows it.
                    mIsHasLockDialog = true;
                }
                
			break;

		   case MissionEventType.Chase:
			  // Covers the change to the TracePet scene with a full-screen loading view;
			  // mCurrentMissionEvent is not advanced here.
			  InstanceService<LoadingService>.Instance.Show (LoadingType.FullScreen);
			  InstanceService<LoadingService>.Instance.SetLoadingText (0,"0");
			  InstanceService<SceneService>.Instance.ChangeScene (CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.TracePet));
			break;

		   case MissionEventType.Tame:
			  CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Assist, "MissionEventService : GoToMissionEvent => start Tame");
			  // Tame has no action of its own here and advances straight to the next event.
			  Singleton<MissionEventService>.Instance.ChangeToNextEvent();
            break;
		case MissionEventType.Teach:
			// Starts the teach given by ref_id. A Battle or BossBattle right after it is entered
			// at once and held in mCurrentMissionDialogEvents, while mCurrentMissionEvent stays on
			// the Teach event.
			InstanceService<TeachService>.Instance.StartTeach(mission_event_row.ref_id);


			mission_event.row teachNextMissionEvent = GetNextMissionEvent(mission_event_row);
			if(teachNextMissionEvent != null)
			{
					if (teachNextMissionEvent.type == MissionEventType.Battle || MissionEventType.BossBattle == teachNextMissionEvent.type) 
					{
						mCurrentMissionDialogEvents = teachNextMissionEvent;
                        GoToMissionEvent (teachNextMissionEvent,isBattling,isPrepareDialog);
					}
			}
			break;
		}

		return true;
	}

	private void OnAllMissionEventFinish()
	{
		if (!mIsSendMissionEnd) 
        {
			// -1 stands for no friend when BattleContentService has no FriendInfo.
			int friendid = InstanceService<BattleContentService>.Instance.FriendInfo == null ? -1 : InstanceService<BattleContentService>.Instance.FriendInfo.account_id;
			InstanceService<StageService>.Instance.SendMissionEndRequest(friendid);
			mIsSendMissionEnd = true;
		}

		if (OnAllMissionEventFinishHandle != null) 
        {
			OnAllMissionEventFinishHandle.Invoke();
		}
	}


    /// <summary>
    /// Sends the end request early, when only dialog remains; unlike OnAllMissionEventFinish it
    /// does not call OnAllMissionEventFinishHandle.
    /// </summary>
    private void OnOnlyShowDialogEvent()
    {
        if (!mIsSendMissionEnd)
        {
            int friendid = InstanceService<BattleContentService>.Instance.FriendInfo == null ? -1 : InstanceService<BattleContentService>.Instance.FriendInfo.account_id;
            InstanceService<StageService>.Instance.SendMissionEndRequest(friendid);
            mIsSendMissionEnd = true;
        }
    }

	public string GetTracePetSceneName()
	{
		// Example: index 7 with random value 2 gives "trace_pet_007_02"; the range of
		// CyterixUtils.Random depends on its own bounds rule.
		return string.Format("trace_pet_{0:000}_{1:00}",InstanceService<StageService>.Instance.TraceSceneIndex,CyterixUtils.Random(1,4));
	}
}
