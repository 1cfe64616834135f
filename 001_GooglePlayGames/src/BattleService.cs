/*
 * Runs one battle scene: it holds both sides' six seats and pet lists, a friend pet, a queue of
 * pets waiting to act, and a registry of battle periods created by reflection. Each OnUpdate first
 * moves to any pending next period, subject to counted locks, then ticks the current period, the
 * friend-ultra countdown and the delay timer between queued actions. Pets enter through AddPet,
 * ask to act through PetAction, and their attacks go through Fight into an Attack, UseSkill or
 * UseCoopSkill period. After deaths and seat changes, CheckBattleIsFinish, ChangeSeat and
 * CheckFormation decide the outcome, swap seats and set race formation buffs. Lucky-soul, victory
 * and failure messages go to the server, and their replies come back through handlers registered
 * in OnInit and removed in OnCompDestroy.
 */
using UnityEngine;
using System.Collections;
using CyterixSTL;
using Cyterix;

public class BattleService : InstanceService<BattleService>
{

	// ----------------------------------------
	// Delegates
	// ----------------------------------------

	public delegate void							OnAddPetFunPtr							( BattlePetComp petComp );
	public delegate void							OnAddFriendPetFunPtr					( BattlePetComp petComp );
	public delegate void							OnChangeSeatFunPtr						( int sourceIdx , int targetIdx );
	public delegate void							OnChangePeriodFunPtr					( BattlePeriodType periodType );
	public delegate void							OnFriendUltraCoundDownStateChangeFunPtr	( bool isReady );
	public delegate void							OnLuckySoulTriggerFunPtr				();
	public delegate void							OnRemoveExtraFormationFunPtr			();

	// ----------------------------------------
	// Enums
	// ----------------------------------------

	/*
	 * 玩家屬性 
	 */

	private enum PetPropertyType
	{
		/// <summary>
		/// 角色HP
		/// </summary>
		hp ,				// 角色HP
		/// <summary>
		/// 角色AP
		/// </summary>
		ap ,				// 角色AP
		/// <summary>
		/// 角色RP
		/// </summary>
		rp ,				// 角色RP

	}

	#region /* Battle */

	/// <summary>
	/// One period instance per BattlePeriodType, built once in OnConstructor and reused whenever
	/// that period comes round again.
	/// </summary>
	private CyterixSTL.Dictionary<BattlePeriodType , BaseBattlePeriod>			mBattlePeriodList					= new CyterixSTL.Dictionary<BattlePeriodType , BaseBattlePeriod>();

	/// <summary>
	/// Middle part of the saved key for the speed option, which AccelerateBattle writes and OnInit
	/// reads back.
	/// </summary>
	private const		string												mAcceleratedOPKeyName				= "AccelerateRateIndex_";

	public OnAddPetFunPtr												OnAddBattleMember;

	public OnAddPetFunPtr												OnAddOpponent;

	public OnChangeSeatFunPtr											OnChangeSeat;

	public OnChangePeriodFunPtr											OnChangePeriodHandle;

	/// <summary>
	/// Backing field for AutoPlay; OnInit loads it from saved options and FriendUltraCoundDownOver
	/// reads it to fire the friend ultra by itself.
	/// </summary>
	private bool															mAutoPlay;

	private int															mAccelerateIndex;

	/// <summary>
	/// Nesting counter behind IsPeriodLock; the lock holds while any holder has not yet released
	/// it.
	/// </summary>
	private int															mIsPeriodLockCount;
	/// <summary>
	/// While true, OnUpdate holds back every period change, even Attack and UseSkill;
	/// AutoChangeSeat sets it back to false.
	/// </summary>
	private bool															mPeriodLockWaitForAutoChangeSeat;

	/// <summary>
	/// Nesting counter behind IsBattleFinishLock, with the same counting and clamping as the period
	/// lock.
	/// </summary>
	private int															mIsBattleFinishLockCount;

	private BaseBattlePeriod											mCurrentPeriod;						// 當前戰鬥時段

	private BaseBattlePeriod											mNextPeriod;						// 即將到達的戰鬥時段，為 null 時則不會換段

	/// <summary>
	/// Set when a lucky-soul request is sent, so OnAskLuckSoulResponse acts only on an answer the
	/// service is waiting for.
	/// </summary>
	private bool															mIsWaitResponse;

	public BattleService()
	{

	}

	/// <summary>
	/// The auto-play flag; writing it also saves it under a key made of server id, "AutoPlay_",
	/// regional type, "_" and account id, the same key OnInit reads.
	/// </summary>
	public bool AutoPlay
	{
		get
		{
			return mAutoPlay;
		}
		// The in-memory flag changes even when OptionService is missing; in that case only the
		// saving is skipped.
		set
		{
			mAutoPlay	= value;

			// 存選項於硬碟中
			if ( OptionService.Instance != null )
			{
				OptionService.Instance.SetOption<bool> ( InstanceService<LoginService>.Instance.SelectedGameSV.GetSVIdForOption() + "AutoPlay_" + InstanceService<BattleContentService>.Instance.RegionalType + "_" + InstanceService<PlayerDataService>.Instance.AccountId , mAutoPlay );
			}
		}
	}

	public int AccelerateRateIndex
	{
		get
		{
			return mAccelerateIndex;
		}
	}

	/// <summary>
	/// Reads as locked while the counter is above zero. Example: two holders set true, so the count
	/// is 2; one sets false, the count is 1 and the lock still holds; extra false writes clamp at
	/// 0.
	/// </summary>
	public bool IsPeriodLock
	{
		get
		{
			return (mIsPeriodLockCount == 0 ? false : true);
		}
		// Writing true always adds a lock and writing false always removes one, so each true must
		// be paired with one false.
		set
		{
			if ( value == true )
			{
				mIsPeriodLockCount++;
			}
			else
			{
				mIsPeriodLockCount--;
			}

			if ( mIsPeriodLockCount < 0 )
			{
				mIsPeriodLockCount = 0;
			}
		}
	}

	/// <summary>
	/// OnUpdate checks this before changing period, so a pending period waits until the automatic
	/// move of back-row pets has run.
	/// </summary>
	public bool PeriodLockWaitForAutoChangeSeat
	{
		get
		{
			return mPeriodLockWaitForAutoChangeSeat;
		}
		set
		{
			mPeriodLockWaitForAutoChangeSeat	= value;
		}
	}

	/// <summary>
	/// Counted lock read as true while the count is above zero; each true write must be paired with
	/// a false write, and extra false writes clamp at 0.
	/// </summary>
	public bool IsBattleFinishLock
	{
		get
		{
			return (mIsBattleFinishLockCount == 0 ? false : true);
		}
		set
		{
			if ( value == true )
			{
				mIsBattleFinishLockCount++;
			}
			else
			{
				mIsBattleFinishLockCount--;
			}

			if ( mIsBattleFinishLockCount < 0 )
			{
				mIsBattleFinishLockCount = 0;
			}
		}
	}

	#region /* BattlePeriod */

	public BattlePeriodType CurrentPeriodType
	{
		get
		{
			return mCurrentPeriod.PeriodType;
		}
	}

	public BaseBattlePeriod NextPeriod
	{
		get
		{
			return mNextPeriod;
		}
	}

	#endregion /* BattlePeriod */

	#region /* Self */

	private CyterixSTL.List<BattlePetComp>									mSelfBattlePetList					= new CyterixSTL.List<BattlePetComp>();
	private CyterixSTL.List<BattlePetComp>									mSelfBackPetList					= new CyterixSTL.List<BattlePetComp>();

	/// <summary>
	/// Every self pet added through AddPet, in both rows, dead or alive; most of the self-side
	/// scans below walk this list.
	/// </summary>
	public CyterixSTL.List<BattlePetComp> SelfBattlePetList
	{
		get
		{
			return mSelfBattlePetList;
		}
	}

	/// <summary>
	/// Rebuilds one shared list on each read from the self pets now in back seats, so the same list
	/// object changes with every later read.
	/// </summary>
	public CyterixSTL.List<BattlePetComp> SelfBackPetList
	{
		get
		{
			mSelfBackPetList.Clear();

			for ( int i = 0 ; i < SelfBattlePetList.Count ; i++ )
			{
				if ( SelfBattlePetList[ i ].Seat == BattleSeat.Type.Back )
				{
					mSelfBackPetList.Add ( SelfBattlePetList[ i ] );
				}
			}

			return mSelfBackPetList;
		}
	}

	#region /* Friend */

	/// <summary>
	/// Assigned through FriendBattlePet; null when no friend joins, which also turns off the friend
	/// ultra countdown.
	/// </summary>
	private BattlePetComp											mFriendBattlePet;

	/// <summary>
	/// Seconds left until the friend ultra is ready; it counts down only while a friend exists, and
	/// going below zero means ready.
	/// </summary>
	private float													mFriendUltraCountDown;					// 友情大絕技可使用時間

	/// <summary>
	/// Fallback only; OnInit replaces it with the configured countdown, and UseFriendUltraFinish
	/// resets the countdown to it.
	/// </summary>
	private float													mFriendUltraCountDownInit				= 10.0f;

	/// <summary>
	/// True from UseFriendUltra until NextPetAction or ClearActionPetQueue clears it, which keeps
	/// CanUseFriendUltra false while the ultra runs.
	/// </summary>
	private bool													mIsFriendUltraUsing;

	/// <summary>
	/// Seat object used for the friend side; GetSeatList returns it when a friend-side skill
	/// targets its owner.
	/// </summary>
	private BattleSeat												mFriendSeat;

	public OnFriendUltraCoundDownStateChangeFunPtr					OnFriendUltraCoundDownStateChangeHandle;

	public OnAddFriendPetFunPtr										OnAddFriendPetHandle;

	// 加入友動物

	public BattlePetComp FriendBattlePet
	{
		get
		{
			return mFriendBattlePet;
		}
		// Besides storing the pet, this makes a new friend seat with index 2, puts the pet in it
		// and raises OnAddFriendPetHandle.
		set
		{
			mFriendBattlePet = value;

			mFriendSeat = new BattleSeat ( 2 );
			mFriendSeat.SetBattlePetComp ( mFriendBattlePet );

			if ( OnAddFriendPetHandle != null )
			{
				OnAddFriendPetHandle ( mFriendBattlePet );
			}
		}
	}

	/// <summary>
	/// True only when a friend pet exists, its ultra is not running, the countdown has gone below
	/// zero, and the current period is none of the five listed setup or closing periods; it needs a
	/// current period to be set.
	/// </summary>
	public bool CanUseFriendUltra
	{
		get
		{
			return
				mFriendBattlePet != null &&
				mIsFriendUltraUsing == false &&
				mFriendUltraCountDown < 0 &&
				mCurrentPeriod.PeriodType != BattlePeriodType.BattleEnd &&
				mCurrentPeriod.PeriodType != BattlePeriodType.EnterBattle &&
				mCurrentPeriod.PeriodType != BattlePeriodType.BattleClosing &&
				mCurrentPeriod.PeriodType != BattlePeriodType.PrepareBattle &&
				mCurrentPeriod.PeriodType != BattlePeriodType.CreatePet;
		}
	}

	#endregion /* Friend */

	/// <summary>
	/// Lists and free-seat indexes exposed for other components to fill and read; within this class
	/// only ShowTheWaitMoveListAndFreeSeat reads them.
	/// </summary>
	private CyterixSTL.List<BattlePetComp>									mWaitMoveInsidePets					= new CyterixSTL.List<BattlePetComp>();
	public CyterixSTL.List<BattlePetComp> WaitMoveInsidePets
	{
		get
		{
			return mWaitMoveInsidePets;
		}
		set { mWaitMoveInsidePets = value; }
	}
	private CyterixSTL.List<BattlePetComp>									mWaitRemoveMoveInsidePets			= new CyterixSTL.List<BattlePetComp>();
	public CyterixSTL.List<BattlePetComp> WaitRemoveMoveInsidePets
	{
		get
		{
			return mWaitRemoveMoveInsidePets;
		}
		set { mWaitRemoveMoveInsidePets = value; }
	}

	private CyterixSTL.List<int>											mFreeFrontSeats						= new CyterixSTL.List<int>();
	public CyterixSTL.List<int> FreeFrontSeats
	{
		get
		{
			return mFreeFrontSeats;
		}
		set { mFreeFrontSeats = value; }
	}
	private CyterixSTL.List<int>											mWaitRemoveFreeFrontSeats			= new CyterixSTL.List<int>();
	public CyterixSTL.List<int> WaitRemoveFreeFrontSeats
	{
		get
		{
			return mWaitRemoveFreeFrontSeats;
		}
		set { mWaitRemoveFreeFrontSeats = value; }
	}
	/// <summary>
	/// Seats 1 to 6 live at array index 0 to 5; index 0 to 2 is the front row and 3 to 5 the back
	/// row. OnInit fills the array each time it runs.
	/// </summary>
	private BattleSeat[]					mSelfBattleSeats		= new BattleSeat[ 6 ];
	public BattleSeat[] SelfBattleSeats
	{
		get
		{
			return mSelfBattleSeats;
		}
	}
	#endregion /* Self */

	#region /* Opponent */

	private CyterixSTL.List<BattlePetComp>									mOpponentBattlePetList				= new CyterixSTL.List<BattlePetComp>();

	/// <summary>
	/// Lazy cache with one exclusive-buff handler per type; GetBuffExclusive fills it on first use.
	/// </summary>
	public CyterixSTL.Dictionary<buff.ExclusiveType , BaseBuffExclusive>	mBuffExclusiveMap					= new CyterixSTL.Dictionary<buff.ExclusiveType , BaseBuffExclusive>();

	public CyterixSTL.List<BattlePetComp> OpponentBattlePetList
	{
		get
		{
			return mOpponentBattlePetList;
		}
	}

	/// <summary>
	/// True unless the teaching service exists and the current mission's place is the teaching
	/// mission place.
	/// </summary>
	public bool IsSkillBreakEnable
	{
		get
		{
			return
				TeachService.IsNull() ||
				InstanceService<StageService>.Instance.CurrentPlayerMission.MissionRow.place_id != TeachService.TeachMissionPlace;
		}
	}

	/// <summary>
	/// Builds the handler for a type on first request and caches it; a type not handled by the
	/// switch caches null, and later calls return that null.
	/// </summary>
	public BaseBuffExclusive GetBuffExclusive ( buff.ExclusiveType type )
	{
		if ( mBuffExclusiveMap.ContainsKey ( type ) == false )
		{
			BaseBuffExclusive be = null;

			switch ( type )
			{
			case buff.ExclusiveType.Race :
				be	= new RaceBuffExclusive();
				break;
			case buff.ExclusiveType.Element :
				be	= new ElementBuffExclusive();
				break;
			case buff.ExclusiveType.Pet :
				be	= new PetBuffExclusive();
				break;
			}

			mBuffExclusiveMap.Add ( type , be );
		}

		return mBuffExclusiveMap[ type ];
	}


	private BattleSeat[]					mOpponentBattleSeats		= new BattleSeat[ 6 ];
	public BattleSeat[] OpponentBattleSeats
	{
		get
		{
			return mOpponentBattleSeats;
		}
	}

	/// <summary>
	/// battle_wave counts from 1, so wave 1 reads element 0 of the per-wave array that the
	/// lucky-soul response stored; returns null when no array has arrived or it is empty.
	/// </summary>
	public int [] GetLuckSoulCreate(int battle_wave)
	{
		if (mLuckySoulCreatArrayInBattle == null || mLuckySoulCreatArrayInBattle.Length == 0)
		{
			return null;
		}
		return mLuckySoulCreatArrayInBattle[battle_wave-1];
	}

	/// <summary>
	/// Flag stored here for other components; nothing else in this class reads it.
	/// </summary>
	private bool						mIsNeedDelayUltraSkill;
	public bool IsNeedDelayUltraSkill
	{
		set{ mIsNeedDelayUltraSkill = value;}
		get{ return mIsNeedDelayUltraSkill;}

	}

	private int							mNowWave;
	public int NowWave
	{
		set { mNowWave = value; }
		get { return mNowWave; }
	}
	/// <summary>
	/// Created empty in OnConstructor; only other components fill it.
	/// </summary>
	public CyterixSTL.Dictionary<int , int>				mLuckySoulReciveInBattleMap;
	private int											mTotalWave;
	public int TotalWave { get { return mTotalWave; } }

	/// <summary>
	/// Per-wave lucky-soul data from the server, set in AskLuckSoulResponse and read through
	/// GetLuckSoulCreate.
	/// </summary>
	private int[][]										mLuckySoulCreatArrayInBattle;

	private int											mPassWaveCount;													// 擊敗的場次
	public int PassWaveCount
	{
		get
		{
			return mPassWaveCount;
		}
		set
		{
			mPassWaveCount		= value;
		}
	}
	public mission_event.row CurrentMissionEvent
	{
		get
		{
			return MissionEventService.Instance.CurrentMissionEvent;
		}
	}

	/// <summary>
	/// True while the current wave is below the total. Example: with 3 waves in total, NowWave 2
	/// gives true and NowWave 3 gives false.
	/// </summary>
	public bool IsHasNextBattle
	{
		get
		{
			return NowWave < mTotalWave;
		}
	}

	public void ChangeToNextEvent()
	{
		MissionEventService.Instance.ChangeToNextEvent ();
	}

	/// <summary>
	/// Turns a skill's target, direction and range into the seats it may hit; it returns null when
	/// the combination is not handled, and the warning logs mark the combinations that are refused.
	/// </summary>
	public BattleSeat[] GetSeatList ( BattleSide currentSide , skill.Target targetType , skill.Direction direction , skill.Range range , int current_seatIdx )
	{
		// A self-target skill stays on its own side, and a friend caster counts as Self; any other
		// target flips to the opposite side.
		BattleSide targetSide = targetType == skill.Target.self ? ( currentSide == BattleSide.Friend ? BattleSide.Self : currentSide ) : BattleConvert.ReverseSide ( currentSide );

		BattleSeat[] seatList	= null;

		switch ( range )
		{
		// A single-seat skill may aim only at its own side, and only from a real seat index above
		// zero.
		case skill.Range.one :
			if ( targetType == skill.Target.self )
			{
				if ( current_seatIdx > 0 )
				{
					switch ( direction )
					{
					// The owner direction returns the caster's own seat, taken from the friend
					// seat when the caster is the friend.
					case skill.Direction.owner :
						BattleSeat oriBS = null;
						if ( currentSide == BattleSide.Friend )
						{
							oriBS = mFriendSeat;
						}
						else
						{
							oriBS = GetBattleSeat ( currentSide , current_seatIdx );
						}

						seatList = new BattleSeat[] { oriBS };
						break;
					default :
						// Any other direction asks BattleSeat for the neighbouring seat index;
						// zero or less, or a missing seat, leaves the result null.
						int nearIdx = BattleSeat.GetNearOne ( direction , current_seatIdx );
						if ( nearIdx > 0 )
						{
							BattleSeat targetBS	= GetBattleSeat ( currentSide , nearIdx );
							if ( targetBS != null )
							{
								seatList = new BattleSeat[] { targetBS };
							}
						}
						break;
					}
				}
			}
			else
			{
				CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Warning , "BattleService::GetPetList side: " + currentSide + " seat idx: " + current_seatIdx + " if range == one, target can not be enemy" );
			}
			break;
		case skill.Range.random :
		case skill.Range.all :
			#region /* target == all */
			// A target of all mixes both sides' front rows, or for the back direction only the
			// self back row, whichever side the caster is on.
			if ( targetType == skill.Target.all )
			{
				if ( direction == skill.Direction.owner )
				{
					int count		= 0;
					// The three self front seats and the three opponent front seats, minus the
					// caster's own front seat when the caster sits in one.
					seatList		= new BattleSeat[ ( currentSide != BattleSide.Friend && current_seatIdx >= 1 && current_seatIdx <= 3 ) ? 5 : 6 ];
					for ( int i = 0 ; i < 3 ; i ++ )
					{
						if ( currentSide == BattleSide.Self && i + 1 == current_seatIdx )
						{
							continue;
						}

						seatList[ count ]	= mSelfBattleSeats[ i ];

						count ++;
					}

					for ( int i = 0 ; i < 3 ; i ++ )
					{
						if ( currentSide == BattleSide.Opponent && i + 1 == current_seatIdx )
						{
							continue;
						}

						seatList[ count ]	= mOpponentBattleSeats[ i ];

						count ++;
					}
				}
				else if ( direction == skill.Direction.front )
				{
					// Front direction: all six front seats, self seats 1 to 3 in slots 0 to 2 and
					// opponent seats 1 to 3 in slots 3 to 5, the caster included.
					seatList		= new BattleSeat[ 6 ];
					for ( int i = 0 ; i < 3 ; i ++ )
					{
						seatList[ i ]	= mSelfBattleSeats[ i ];
					}

					for ( int i = 0 ; i < 3 ; i ++ )
					{
						seatList[ i + 3 ]	= mOpponentBattleSeats[ i ];
					}
				}
				else if ( direction == skill.Direction.back )
				{
					seatList = GetBattleSeat ( BattleSide.Self , BattleSeat.Type.Back );
				}
			}
			#endregion /* target == all */
			else
			{
				switch ( direction )
				{
				#region /* dir == balance */
				// The owner direction here means the whole target side: all six self seats, all
				// six opponent seats, or in the Arena only the opponent front three.
				case skill.Direction.owner :
					if ( targetSide == BattleSide.Self )
					{
						seatList		= mSelfBattleSeats;
					}
					else
					{
						seatList		= InstanceService<BattleContentService>.Instance.RegionalType == RegionalLevel.Arena ? new BattleSeat[] { mOpponentBattleSeats[ 0 ] , mOpponentBattleSeats[ 1 ] , mOpponentBattleSeats[ 2 ] } : mOpponentBattleSeats;
					}
					break;
				#endregion /* dir == balance */
				default :
					// Front or back picks that row of the target side through GetBattleSeat, which
					// has no opponent back row and then returns null.
					if ( direction == skill.Direction.front || direction == skill.Direction.back )
					{
						BattleSeat.Type targetSeatType	= direction == skill.Direction.front ? BattleSeat.Type.Front : BattleSeat.Type.Back;
						seatList = GetBattleSeat ( targetSide , targetSeatType );
					}
					else
					{
						CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Warning , "BattleService::GetPetList side: " + currentSide + " seat idx: " + current_seatIdx + " if range == " + range + ", direction can not be " + direction );
					}
					break;
				}
			}
			break;
		}

		return seatList;
	}

	/// <summary>
	/// Collects the pets sitting in the seats GetSeatList returns for this owner and skill; by
	/// default only pets with HP above zero count.
	/// </summary>
	public BattlePetComp[] GetPetList ( BattlePetComp owner, skill.Target targetType , skill.Direction direction , skill.Range range , bool isALive = true )
	{
		BattleSeat[]	seats		= GetSeatList ( owner.Side , targetType , direction , range , owner.SeatIdx );
		
		if ( seats == null )
		{
			return null;
		}
		
		// First pass counts the matching pets so the result array has exactly that size; the
		// second pass fills it in seat order.
		int				petCount	= 0;
		for ( int i = 0 ; i < seats.Length ; i ++ )
		{
			if ( ( seats[ i ].BattlePetComp != null && seats[ i ].BattlePetComp.PetData != null ) && ( isALive == false || seats[ i ].BattlePetComp.Hp > 0 ) )
			{
				petCount ++;
			}
		}

		// No matching pet gives null rather than an empty array, so callers check for null.
		if ( petCount == 0 )
		{
			return null;
		}
		
		int				petIdx		= 0;
		BattlePetComp[] petList		= new BattlePetComp[ petCount ];

		for ( int i = 0 ; i < seats.Length ; i ++ )
		{
			if ( ( seats[ i ].BattlePetComp != null && seats[ i ].BattlePetComp.PetData != null ) && ( isALive == false || seats[ i ].BattlePetComp.Hp > 0 ) )
			{
				petList[ petIdx ]	= seats[ i ].BattlePetComp;
				petIdx ++;
			}
		}
			
		return petList;
	}

	#endregion /* Opponent */

	#endregion /* Battle */

	#region /* Energy */

	private float								mIncreaseEnergyEverySec;
	private float								mIncreaseEnergyValueForFront;
	private float								mIncreaseEnergyValueForBack;
	private float								mIncreaseEnergyByDebuff;
	private float								mIncreaseEnergyByRecover;
	private float								mIncreaseEnergyV;
	private float								mIncreaseEnergyW;

	public float IncreaseEnergyEverySec
	{
		get { return mIncreaseEnergyEverySec; }
	}

	public float IncreaseEnergyValueForFront
	{
		get { return mIncreaseEnergyValueForFront; }
	}

	public float IncreaseEnergyValueForBack
	{
		get { return mIncreaseEnergyValueForBack; }
	}

	public float IncreaseEnergyByDebuff
	{
		get { return mIncreaseEnergyByDebuff; }
	}

	public float IncreaseEnergyByRecover
	{
		get { return mIncreaseEnergyByRecover; }
	}

	public float IncreaseEnergyV
	{
		get { return mIncreaseEnergyV; }
	}

	public float IncreaseEnergyW
	{
		get { return mIncreaseEnergyW; }
	}

	#endregion /* Energy */

	#region /* Life Cycle */

	/// <summary>
	/// Runs once per instance and builds the period registry through reflection: each
	/// BattlePeriodType value is looked up as a class named value plus "Period", for example
	/// UseSkill as UseSkillPeriod. Type.GetType with a bare name only searches the calling assembly
	/// and mscorlib.
	/// </summary>
	protected override void OnConstructor()
	{
		foreach ( BattlePeriodType periodType in System.Enum.GetValues ( typeof ( BattlePeriodType ) ) )
		{
			System.Type periodClass = System.Type.GetType ( periodType + "Period" );
			if ( periodClass == null )
			{
				CyterixDebug.Log ( CyterixDebug.Type.Common , CyterixDebug.Level.Warning , "Can not found BattlePeriod class by " + periodType );
			}
			else
			{
				// The period class needs a parameterless constructor, because
				// Activator.CreateInstance is called without arguments.
				BaseBattlePeriod period	= ( BaseBattlePeriod )System.Activator.CreateInstance ( periodClass );
				period.PeriodType		= periodType;
				mBattlePeriodList.Add ( periodType , period );
			}
		}

		mLuckySoulReciveInBattleMap		= new CyterixSTL.Dictionary<int, int>();

		mIncreaseEnergyEverySec			= MiscellaneousService.Instance.GetValue<float> ( MiscellaneousConfig.IncreaseEnergyEverySec );
		mIncreaseEnergyValueForFront	= MiscellaneousService.Instance.GetValue<float> ( MiscellaneousConfig.IncreaseEnergyValueForFront );
		mIncreaseEnergyValueForBack		= MiscellaneousService.Instance.GetValue<float> ( MiscellaneousConfig.IncreaseEnergyValueForBack );
		mIncreaseEnergyByDebuff			= MiscellaneousService.Instance.GetValue<float> ( MiscellaneousConfig.IncreaseEnergyByDebuff );
		mIncreaseEnergyByRecover		= MiscellaneousService.Instance.GetValue<float> ( MiscellaneousConfig.IncreaseEnergyByRecover );
		mIncreaseEnergyV				= MiscellaneousService.Instance.GetValue<float> ( MiscellaneousConfig.IncreaseEnergy_V );
		mIncreaseEnergyW				= MiscellaneousService.Instance.GetValue<float> ( MiscellaneousConfig.IncreaseEnergy_W );

		// The delay timer started by UpdateActionPetQueue ends in OnNextPetCountDownFinish, which
		// moves the queue on.
		mNextPetTimer.OnCountDownFinish	= OnNextPetCountDownFinish;
	}

	/// <summary>
	/// Prepares one battle: resets the closing flag, builds fresh seats, loads auto-play and speed
	/// options, registers the three server handlers, works out the wave total and starts the friend
	/// countdown.
	/// </summary>
	protected override void OnInit()
	{
		BattleClosingPeriod._IsAlreadClosing = false;

		// Each seat is built with its 1-based index, so seat object i + 1 is stored at array index
		// i.
		for ( int i = 0 ; i < mSelfBattleSeats.Length ; i ++ )
		{
			mSelfBattleSeats[ i ]		= new BattleSeat ( i + 1 );
		}

		for ( int i = 0 ; i < mOpponentBattleSeats.Length ; i ++ )
		{
			mOpponentBattleSeats[ i ]	= new BattleSeat ( i + 1 );
		}

		// 讀取硬碟中的選項
		if ( OptionService.Instance != null )
		{
			// In the teaching mission the saved options are ignored: auto play is off and speed
			// index 0 is used.
			if ( InstanceService<StageService>.Instance.IsTeachMission )
			{
				mAutoPlay			= false;
				mAccelerateIndex	= 0;
			}
			else
			{
				mAutoPlay			= OptionService.Instance.GetOption<bool> ( InstanceService<LoginService>.Instance.SelectedGameSV.GetSVIdForOption() + "AutoPlay_" + InstanceService<BattleContentService>.Instance.RegionalType + "_" + InstanceService<PlayerDataService>.Instance.AccountId , false );
				mAccelerateIndex	= OptionService.Instance.GetOption<int> ( InstanceService<LoginService>.Instance.SelectedGameSV.GetSVIdForOption() + mAcceleratedOPKeyName + InstanceService<BattleContentService>.Instance.RegionalType + "_" + InstanceService<PlayerDataService>.Instance.AccountId , 0 );
			}
		}

		// These handlers are removed again in OnCompDestroy; a handler left registered would still
		// be called after this service is destroyed.
		InstanceService<SmartFoxService>.Instance.RegisterMessageHandler ( CyterixConvert.ConvertCustomEnum<MessageType> ( CustomMessageType.EVENT_BATTLE_ASK_LUCKY_SOUL ) , OnAskLuckSoulResponse );
		InstanceService<SmartFoxService>.Instance.RegisterMessageHandler ( CyterixConvert.ConvertCustomEnum<MessageType> ( CustomMessageType.EVENT_BATTLE_VICTORY_REPORT ) , OnBattleVictoryReportResponse );
		InstanceService<SmartFoxService>.Instance.RegisterMessageHandler ( CyterixConvert.ConvertCustomEnum<MessageType> ( CustomMessageType.EVENT_BATTLE_FAILED ) , OnBattleFailedResponse );

		// Arena wave count comes from ArenaService; otherwise it is the sum of the wave counts of
		// every Battle or BossBattle event in the mission's event chain.
		if ( InstanceService<BattleContentService>.Instance.RegionalType == RegionalLevel.Arena )
		{
			mTotalWave = InstanceService<ArenaService>.Instance.GetBattleWaveCount();
		}
		else if ( InstanceService<StageService>.IsNull() == false && InstanceService<StageService>.Instance.CurrentPlayerMission != null )
		{
			// Walks the event chain from the current mission until no next event is left.
			mission_event.row missionEvent	= MissionEventService.Instance.GetNextMissionEvent ( InstanceService<StageService>.Instance.CurrentPlayerMission.MissionRow );
			int loopCount					= 0;

			while ( missionEvent != null )
			{
				if ( missionEvent.type == MissionEventType.Battle || missionEvent.type == MissionEventType.BossBattle )
				{
					mTotalWave += InstanceService<NpcPetService>.Instance.GetBattleWaveCount ( missionEvent.ref_id );
				}

				missionEvent = MissionEventService.Instance.GetNextMissionEvent ( missionEvent );

				loopCount ++;
				// Guard against an event chain that never ends: after more than 1000 steps the
				// walk logs an error and stops with the sum so far.
				if ( loopCount > 1000 )
				{
					CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Error , "mission id: " + InstanceService<StageService>.Instance.CurrentPlayerMission.mission_id + " mission event over 1000" );
					break;
				}
			}
		}

		mFriendUltraCountDownInit	= MiscellaneousService.Instance.GetValue<float> ( MiscellaneousConfig.FriendUltraSkillCountdownTime );
		mFriendUltraCountDown		= mFriendUltraCountDownInit;
	}

	/// <summary>
	/// Unregisters the same three handlers that OnInit registered, but only if SmartFoxService
	/// still exists at teardown.
	/// </summary>
	protected override void OnCompDestroy()
	{
		if ( InstanceService<SmartFoxService>.IsNull() == false )
		{
			InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler ( CyterixConvert.ConvertCustomEnum<MessageType> ( CustomMessageType.EVENT_BATTLE_ASK_LUCKY_SOUL ) , OnAskLuckSoulResponse );
			InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler ( CyterixConvert.ConvertCustomEnum<MessageType> ( CustomMessageType.EVENT_BATTLE_VICTORY_REPORT ) , OnBattleVictoryReportResponse );
			InstanceService<SmartFoxService>.Instance.UnRegisterMessageHandler ( CyterixConvert.ConvertCustomEnum<MessageType> ( CustomMessageType.EVENT_BATTLE_FAILED ) , OnBattleFailedResponse );
		}
	}

	protected override void OnUpdate ( float dt )
	{
		// The dt handed in is replaced by CyterixTime.getUnityDt(true), so everything below uses that
		// value.
		dt = CyterixTime.getUnityDt ( true );

		DebugConsole.Log ( "is boss " + InstanceService<BattleService>.Instance.IsBossPeriod + " period: " + mCurrentPeriod + "  IsPeriodLock = " + IsPeriodLock );
		DebugConsole.Log ( " actionPet = " + ( mActionPetQueue.Count > 0 ? mActionPetQueue[ 0 ].Comp.name + " isIdle = " + mActionPetQueue[ 0 ].Comp.IsIdle + "  now state = " + mActionPetQueue[ 0 ].Comp.GetBattlePetEffectComp().NowActionState + "  action clip = " + mActionPetQueue[ 0 ].Comp.GetBattlePetEffectComp().NowActionClip : "NoPetAction" ) );

		// Pending period changes happen here at the start of the frame; a lock holds them back,
		// except that Attack and UseSkill go through anyway, and waiting for an automatic seat
		// change holds back all of them.
		if ( NextPeriod != null && PeriodLockWaitForAutoChangeSeat == false )
		{
			if ( IsPeriodLock == false )
			{
				ChangePeriodImmediate();
			}
			else if ( NextPeriod.PeriodType == BattlePeriodType.Attack || NextPeriod.PeriodType == BattlePeriodType.UseSkill )
			{
				ChangePeriodImmediate();
			}
		}

		if ( mCurrentPeriod != null )
		{
			mCurrentPeriod.Update ( dt );

			// 友情大絕技倒數
			if ( mFriendBattlePet != null && mFriendUltraCountDown >= 0 )
			{
				// The friend countdown runs only in the Battle and Attack periods; because it
				// ticks only while at or above zero, crossing below zero calls
				// FriendUltraCoundDownOver just once until UseFriendUltraFinish resets it.
				if ( mCurrentPeriod.PeriodType == BattlePeriodType.Battle || mCurrentPeriod.PeriodType == BattlePeriodType.Attack )
				{
					mFriendUltraCountDown -= dt;

					if ( mFriendUltraCountDown < 0 )
					{
						FriendUltraCoundDownOver();
					}
				}
			}
		}

		// The delay timer between queued pet actions ticks even when no current period is set.
		mNextPetTimer.Update ( dt );
	}

	#endregion /* Life Cycle */

	#region /* Period */

	/// <summary>
	/// Only records the period to switch to; the actual change happens in the next OnUpdate or
	/// through ChangePeriodImmediate. After a give-up, requests for the Battle period are ignored.
	/// </summary>
	public void SetNextPeriod ( BattlePeriodType type , BattlePetComp from = null )
	{
		if ( IsGiveUp && type == BattlePeriodType.Battle )
		{
			return;
		}

		// Fetches the shared instance for this type from the registry, so data set on it by Fight
		// stays until it is set again.
		mBattlePeriodList.TryGetValue ( type , out mNextPeriod );

		if ( mNextPeriod != null )
		{
			// from is passed on even when null, as Fight does, which leaves setting the pet to the
			// period.
			mNextPeriod.SetBattlePet ( from );
		}

		CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Info , "SetNextPeriod " + mNextPeriod );
	}

	/// <summary>
	/// Exits the current period, makes the pending one current, clears the pending slot, starts it
	/// and raises OnChangePeriodHandle; with nothing pending it does nothing.
	/// </summary>
	public void ChangePeriodImmediate()
	{
		if ( mNextPeriod == null )
		{
			return;
		}

		// Checked again here because a Battle period can be pending from before the player gave
		// up.
		if ( IsGiveUp && mNextPeriod.PeriodType == BattlePeriodType.Battle )
		{
			return;
		}

		if ( mCurrentPeriod != null )
		{
			mCurrentPeriod.Exit();
		}

		mCurrentPeriod	= mNextPeriod;
		mNextPeriod		= null;

		CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Info , "ChangePeriodImmediate " + mCurrentPeriod );

		mCurrentPeriod.Start();

		if ( OnChangePeriodHandle != null )
		{
			OnChangePeriodHandle ( mCurrentPeriod.PeriodType );
		}
	}

	#endregion /* Period */

	#region /* AddPet */

	/// <summary>
	/// Creates a new GameObject named side and seat, for example "Self_4", starting at local y
	/// -100, adds a BattlePetComp with the data, and files it under its side.
	/// </summary>
	public BattlePetComp AddPet ( PetData petData , BattleSide side , int seat_idx )
	{
		GameObject petObj			= new GameObject ( side + "_" + seat_idx );

		Vector3 pos					= petObj.transform.localPosition;
		pos.y						= -100f;
		petObj.transform.localPosition	= pos;

		BattlePetComp petComp		= petObj.AddComponent<BattlePetComp>();
		petComp.SetData ( petData , side , seat_idx );

		// Self pets always get an effect component and join the self list before OnAddBattleMember
		// fires, so listeners already see them in the list.
		if ( side == BattleSide.Self )
		{
			petObj.AddComponent<BattlePetEffectComp>();

			mSelfBattlePetList.Add ( petComp );

			if ( OnAddBattleMember != null )
			{
				OnAddBattleMember ( petComp );
			}
		}
		else if ( side == BattleSide.Opponent )
		{
			// Only opponent seats 1 to 3 get an effect component; opponents in seats 4 to 6 have
			// none.
			if ( seat_idx < 4 )
			{
				petObj.AddComponent<BattlePetEffectComp>();
			}

			mOpponentBattlePetList.Add ( petComp );

			if ( OnAddOpponent != null )
			{
				OnAddOpponent ( petComp );
			}
		}
		else if ( side == BattleSide.Friend )
		{
			// The friend goes through the FriendBattlePet setter, so OnAddFriendPetHandle fires
			// before the effect component is added on the next line.
			FriendBattlePet = petComp;

			petObj.AddComponent<BattlePetEffectComp>();
		}

		return petComp;
	}

	#endregion /* AddPet */

	// 預設值
	private CountDownTimer						mNextPetTimer			= new CountDownTimer();
	/// <summary>
	/// Pause in seconds, before the timer's own handling, between a finished action and a queued
	/// plain attack; skills that follow start at once.
	/// </summary>
	public float								mNextPetDelayTime		= 1.5f;
	/// <summary>
	/// True while the delay timer runs, so UpdateActionPetQueue does not restart it every frame.
	/// </summary>
	private bool								mIsPetDelayTime;

	// Pet 行動順序
	public struct ActionPet
	{
		public BattlePetComp Comp;
		public bool IsSkill;

		public ActionPet ( BattlePetComp comp , bool isSkill )
		{
			Comp		= comp;
			IsSkill		= isSkill;
		}
	}
	/// <summary>
	/// Action order: element 0 is the pet now acting and the rest wait in order; new entries are
	/// never inserted before STARTINSERTINDEX, so the acting pet keeps its place.
	/// </summary>
	private readonly CyterixSTL.List<ActionPet> mActionPetQueue 			= new CyterixSTL.List<ActionPet>();

	public CyterixSTL.List<ActionPet> ActionPetQueue
	{
		get
		{
			return mActionPetQueue;
		}
	}

	/// <summary>
	/// 更新動作中的寵物
	/// </summary>
	public void UpdateActionPetQueue()
	{
		// Polled by other code: once the acting pet goes idle, it moves the queue on either at
		// once or after the delay timer.
		if ( mActionPetQueue.Count <= 0 )
		{
			return;
		}

		if ( mActionPetQueue[ 0 ].Comp.IsIdle && mIsPetDelayTime == false )
		{
			// A plain attack next in line waits for the delay; a skill next in line, or an empty
			// rest of the queue, moves on at once.
			if ( mActionPetQueue.Count > 1 && mActionPetQueue[ 1 ].IsSkill == false )
			{
				mIsPetDelayTime = true;
				mNextPetTimer.SetTime ( mNextPetDelayTime , true );
			}
			else
			{
				NextPetAction();		// 動作
			}

		}
	}

	/// <summary>
	/// Called by the delay timer when it ends; clears the delay flag, then hands over to the next
	/// pet.
	/// </summary>
	private void OnNextPetCountDownFinish()
	{
		mIsPetDelayTime = false;
		NextPetAction();		// 動作
	}

	/// <summary>
	/// 指定寵物進行動做 ( 排入 mActionPetQueue ) ,
	/// </summary>
	/// <param name="petComp">
	/// A <see cref="BattlePetComp"/>
	/// </param>
	/// <param name="isSkill">
	/// A <see cref="System.Boolean"/>
	/// </param>
	public void PetAction ( BattlePetComp petComp , bool isSkill = false )
	{
		CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Info , "PetAction name = " + petComp.name + "  Side = " + petComp.Side + " Seat= " + petComp.Seat + "  isSkill = " + isSkill + "  isIdle = " + petComp.IsIdle);

		// Three cases: a self front-row pet or any opponent queues normally; a self back-row pet
		// is moved to the front of the waiting part; the friend uses its skill now and is queued
		// near the front.
		if ( petComp.Side != BattleSide.Friend )
		{
			if ( petComp.Seat != BattleSeat.Type.Back || petComp.Side == BattleSide.Opponent )
			{
				int actionCount = mActionPetQueue.Count;
				int insertIndex = STARTINSERTINDEX;		// 由 STARTINSERTINDEX 開始判定
				// Skills cut in line, plain attacks go to the end. Example: queue [A acting, B
				// front skill, C attack] and new skill D: the search starts at 1, passes B, stops
				// at C and inserts at 2, giving [A, B, D, C].
				if ( isSkill == true && actionCount > insertIndex )
				{
					ActionPet firstPet = mActionPetQueue[ insertIndex ];

					// A back-row skill waiting first in line keeps its place; the search starts
					// one position later, provided that position exists.
					if ( firstPet.IsSkill && firstPet.Comp.Seat == BattleSeat.Type.Back )
					{
						int tmpSearchIdx = insertIndex + 1;
						if ( tmpSearchIdx < actionCount )
						{
							insertIndex = tmpSearchIdx;
							firstPet = mActionPetQueue[ insertIndex ];
						}
					}

					// A friend entry at the search position also keeps its place ahead of the new
					// skill.
					if ( firstPet.Comp.Side == BattleSide.Friend )
					{
						insertIndex ++;
					}

					// Front-row skills already waiting keep their order, so the new skill goes
					// after the last of them in the run.
					while ( insertIndex < actionCount )
					{
						firstPet = mActionPetQueue[ insertIndex ];

						if ( firstPet.IsSkill && firstPet.Comp.Seat == BattleSeat.Type.Front )
						{
							insertIndex ++;
						}
						else
						{
							break;
						}
					}

					mActionPetQueue.Insert	( insertIndex , new ActionPet( petComp , isSkill ) );
				}
				else
				{
					mActionPetQueue.Add ( new ActionPet( petComp , isSkill ) );
				}
			}
			else
			{
				// Any earlier entries of this back-row pet are removed, searching from the end so
				// the indexes still to be visited stay valid.
				int amount	= mActionPetQueue.Count;
				for ( int i = amount - 1; i >= 0; i-- )
				{
					ActionPet action = mActionPetQueue[ i ];
					if ( action.Comp.Equals ( petComp ) )
					{
						mActionPetQueue.RemoveAt(i);
					}
				}

				// With more than one entry left, the pet is placed at STARTINSERTINDEX, right
				// behind the acting pet; otherwise it is added at the end.
				if ( mActionPetQueue.Count > 1 )
				{
					mActionPetQueue.Insert( STARTINSERTINDEX , new ActionPet ( petComp , isSkill ) );
				}
				else
				{
					mActionPetQueue.Add ( new ActionPet ( petComp , isSkill ) );
				}
			}
		}
		else
		{
			// The friend's skill starts here at once, and the queue entry only reserves its turn.
			petComp.UseSkill();

			if ( mActionPetQueue.Count > 1 )
			{
				ActionPet firstPetInfo = mActionPetQueue[1];
				bool isFirstPetBackSkill = firstPetInfo.Comp.Side == BattleSide.Self && firstPetInfo.IsSkill && firstPetInfo.Comp.Seat == BattleSeat.Type.Back;
				// If the first waiting entry is a self back-row skill, the friend goes one place
				// behind it, at index 2, otherwise at index 1.
				mActionPetQueue.Insert( isFirstPetBackSkill ? STARTINSERTINDEX + 1 : STARTINSERTINDEX , new ActionPet( petComp , isSkill ) );
			}
			else
			{
				mActionPetQueue.Add ( new ActionPet( petComp , isSkill ) );
			}
		}

		// if ( 寵物數量 == 1 ) 則變更寵物行動
		if ( mActionPetQueue.Count == 1 )
		{
			// When the new entry is the only one, no action is running to hand over through
			// NextPetAction, so it starts acting here.
			ActionPet info = mActionPetQueue[ 0 ];
			info.Comp.OnAction ( info.IsSkill );
		}
	}

	/// <summary>
	/// 攻備下一隻寵物
	/// </summary>
	void NextPetAction()
	{
		// Finishes and removes the pet that was acting; if it was the friend, the friend ultra
		// counts as no longer running.
		if ( ActionPetQueue.Count > 0 )
		{
			mActionPetQueue[ 0 ].Comp.AttackFinish();
			if ( mActionPetQueue[0].Comp.Side == BattleSide.Friend )
			{
				mIsFriendUltraUsing		= false;
			}

			mActionPetQueue.RemoveAt	( 0 );
		}

		// Drops waiting plain attacks of pets now in the back row and starts the first entry left;
		// a dead pet at the head stops the loop without acting.
		while ( mActionPetQueue.Count > 0 )
		{
			ActionPet info = mActionPetQueue[ 0 ];
			if ( info.Comp.IsDead )
			{
				break;
			}
			if ( info.Comp.Seat == BattleSeat.Type.Back && info.IsSkill == false )
			{
				mActionPetQueue.RemoveAt	( 0 );
				continue;
			}

			info.Comp.OnAction		( info.IsSkill );
			break;
		}
	}

	/// <summary>
	/// Empties the queue, clears the friend-ultra running flag, and resets the active time of every
	/// living self pet.
	/// </summary>
	public void ClearActionPetQueue()
	{
		mActionPetQueue.Clear();

		mIsFriendUltraUsing		= false;

		for ( int i = 0 ; i < mSelfBattlePetList.Count ; i ++ )
		{
			BattlePetComp petComp	= mSelfBattlePetList[ i ];
			if ( petComp.Hp > 0 )
			{
				petComp.RestActiveTime();
			}
		}
	}

	public void RemoveActionPetQueue ( BattlePetComp petComp )
	{
		int amount	= mActionPetQueue.Count;
		// Stops at index STARTINSERTINDEX, so the acting pet at index 0 is never removed here,
		// even when it is the given pet.
		for ( int i = amount - 1 ; i > STARTINSERTINDEX - 1; i-- )
		{
			if ( mActionPetQueue[ i ].Comp.Equals ( petComp ) )
			{
				mActionPetQueue.RemoveAt( i );
			}
		}
	}

	/// <summary>
	/// First queue position where insertion is allowed; index 0 always belongs to the pet now
	/// acting.
	/// </summary>
	private const int STARTINSERTINDEX = 1;		// 開始插入 mActionPetQueue 的起始位置

	#region PetAttackSkill
	/// <summary>
	/// from 「技能發動者」 targets 技能發動時選擇之「被攻撃者」陣列 
	/// </summary>
	/// <param name="from">
	/// A <see cref="BattlePetComp"/>
	/// </param>
	/// <param name="targets">
	/// A <see cref="BattlePetComp[]"/>
	/// </param>
	/// <param name="isUseSkill">
	/// A <see cref="System.Boolean"/>
	/// </param>
	public void Fight ( BattlePetComp from , BattlePetComp[] targets , bool isUseSkill )
	{
		// Chooses the period from the kind of attack and hands over the caster and targets; each
		// cast below depends on the registry holding the matching Period class for that type.
		if ( isUseSkill )
		{
			if ( from.IsCoopSkill () )
			{
				SetNextPeriod ( BattlePeriodType.UseCoopSkill , null );

				if ( mNextPeriod != null )
				{
					// A co-op skill also passes along the launchers collected earlier by
					// UseCoopSkill.
					UseCoopSkillPeriod ucsp = ( UseCoopSkillPeriod )mNextPeriod;
					ucsp.SetCoopSkillData ( from , targets , mCoopSkillLaunchers );
				}
			}
			else
			{
				CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Info , "BattleService : Fight => " + from.name + " Will Use Skill  isPeriodLock = " + IsPeriodLock );

				SetNextPeriod ( BattlePeriodType.UseSkill , null );

				if ( mNextPeriod != null )
				{
					UseSkillPeriod usp = ( UseSkillPeriod )mNextPeriod;
					usp.SetSkillData ( from , targets );
				}
			}
		}
		else
		{
			CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Info , "BattleService : Fight => " + from.name + " Will Use Attack  isPeriodLock = " + IsPeriodLock );

			SetNextPeriod ( BattlePeriodType.Attack , null );

			if ( mNextPeriod != null )
			{
				AttackPeriod ap = ( AttackPeriod )mNextPeriod;
				ap.SetAttackData ( from , targets );
			}
		}
	}

	/// <summary>
	/// targets and atkValues are parallel: atkValues[i] holds the hits for targets[i]. Energy is
	/// added only after every target has handled its hits.
	/// </summary>
	public void AfterFight ( BattlePetComp from , BattlePetComp[] targets , AtkData[][] atkValues )
	{
		int hitCount = 0;

		// for 所有被攻撃者
		for ( int i = 0 ; i < targets.Length ; i ++ )
		{
			// 若被攻撃者有效
			if ( targets[ i ].OnHit ( from , from.AttackSkill , atkValues[ i ] ) )
			{
				hitCount ++;
			}
		}

		// 若技能發動者發動之技能不為 buff 時
		if ( from.AttackSkill.skill_row.type != skill.SkillType.buff )
		{
			// 累積積氣值依照係數加乘初始積氣值
			from.IncreaseEnergy ( targets , atkValues );
		}

		// 若對方為非友軍且有受到傷害 則增加友軍怒氣
		if ( hitCount > 0 )
		{
			// Extra energy is given once whenever at least one target counted the hit, however
			// many targets did.
			from.IncreaseEnergyByBuff ( BattlePetComp.AddEnergyType.atk_by_buff );
		}

	}

	#endregion /* PetAttackSkill */

	#region BattleFinishCheckFunciton
	/// <summary>
	/// Result of the last battle end: set by CheckBattleIsFinish and forced to false by
	/// GiveUpBattle.
	/// </summary>
	private bool																			mIsWin;

	public bool IsWin
	{
		get
		{
			return mIsWin;
		}
	}

	/// <summary>
	/// Checks the is battle finish.
	/// </summary>
	/// <param name="side">
	/// A <see cref="BattleSide"/>
	/// </param>
	public void CheckBattleIsFinish ( BattleSide side )
	{
		// side is the side that just lost a pet; the method decides whether that side is wiped out
		// and, if not, refreshes its formation.
		bool isFinish = true;
		// Self: the battle ends only when no self pet has HP left; living pets only in the back
		// row trigger AutoChangeSeat instead.
		if ( side == BattleSide.Self )
		{
			int writePointCount = 0;

			for ( int i = 0 ; i < mSelfBattlePetList.Count ; i ++ )
			{
				BattlePetComp battlePetComp = mSelfBattlePetList[ i ];

				if ( battlePetComp.Hp > 0 )
				{
					isFinish = false;

					// The first living front pet ends the search, since at that point isFinish is
					// already false and a front pet exists.
					if ( battlePetComp.Seat == BattleSeat.Type.Front )
					{
						writePointCount ++;
						break;
					}
				}
			}

			if ( isFinish == false && writePointCount == 0 )
			{
				AutoChangeSeat ();
			}
			else
			{
				CheckFormation ( side );
			}
		}
		#region /* Check Opponent isFinish */
		else
		{
			// Opponent: the battle ends when every opponent has HP 0; in the Arena opponents in
			// seats 4 to 6 are not counted.
			int amount = mOpponentBattlePetList.Count;
			for ( int i = 0 ; i < amount ; i ++ )
			{
				BattlePetComp battlePetComp = mOpponentBattlePetList[ i ];

				if ( InstanceService<BattleContentService>.Instance.RegionalType == RegionalLevel.Arena )
				{
					if ( battlePetComp.SeatIdx > 3 )
					{
						continue;
					}
				}

				if ( battlePetComp.Hp > 0 )
				{
					isFinish = false;
					CheckFormation ( side );
					break;
				}
			}

			if ( isFinish )
			{
				bool isPassFiveDeathOpponentAllDeath = true;
				for ( int i = 0 ; i < SelfBattlePetList.Count ; i ++ )
				{
					if ( SelfBattlePetList [ i ].Hp > 0 )
					{
						isPassFiveDeathOpponentAllDeath	= false;
						break;
					}
				}
				
				// If both sides are wiped out together, the outcome is switched to the self side
				// losing.
				if ( isPassFiveDeathOpponentAllDeath )
				{
					side = BattleSide.Self;
				}
			}
		}
		#endregion /* Check Opponent isFinish */

		if ( isFinish )
		{
			// The side given is the one wiped out, so a wiped-out opponent means a win. Example:
			// the last opponent dies and self pets live, so side stays Opponent and mIsWin is
			// true.
			mIsWin	= ( side == BattleSide.Opponent );

			CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Info , "BattleService : CheckBattleIsFinish => Change Period To End" );
			SetNextPeriod ( BattlePeriodType.BattleEnd );
		}
	}

	/// <summary>
	/// Moves each living back-row self pet straight forward with SeatIdx - 3: seat 4 to 1, 5 to 2,
	/// 6 to 3. It then releases the wait flag so OnUpdate may change period again.
	/// </summary>
	public void AutoChangeSeat()
	{
		for ( int i = 0 ; i < SelfBattlePetList.Count ; i ++ )
		{
			BattlePetComp petComp = SelfBattlePetList[ i ];
			if ( petComp.Seat == BattleSeat.Type.Back && petComp.Hp > 0 )
			{
				ChangeSeat ( petComp , petComp.SeatIdx - 3 );
			}
		}

		PeriodLockWaitForAutoChangeSeat		= false;
	}

	#endregion /* BattleFinishCheckFunciton */

	#region ChangeSeat
	/// <summary>
	/// Decides whether a pet may move to seatIdx. Moving within the same row is always allowed, and
	/// a living back pet may always move to the front.
	/// </summary>
	public bool IsCanChangeSeat ( BattlePetComp trgPetComp , int seatIdx )
	{
		// Moving to the seat it already holds is refused.
		if ( trgPetComp.SeatIdx == seatIdx )
		{
			return false;
		}

		BattleSeat.Type targetSeatType	= BattleSeat.GetType ( seatIdx );
		bool isValid					= trgPetComp.Seat == targetSeatType;
		if ( isValid == false && trgPetComp.Seat == BattleSeat.Type.Back && trgPetComp.Hp > 0 )
		{
			isValid							= true;
		}
		
		// For the remaining cases, such as a front pet going back or a dead back pet going front,
		// the move needs another pet: a living occupant of the target with a living mover, or
		// another living front pet.
		if ( isValid == false )
		{
			for ( int i = 0 ; i < SelfBattlePetList.Count ; i ++ )
			{
				BattlePetComp nearPetComp				= SelfBattlePetList[ i ];
				if ( trgPetComp == nearPetComp )
				{
					continue;
				}
				
				// Swapping with a living pet at the target is allowed only when the mover is alive
				// too.
				if ( nearPetComp.SeatIdx == seatIdx && nearPetComp.Hp > 0 && trgPetComp.Hp > 0 )
				{
					isValid = true;
					break;
				}

				// 被換到前排時 只可能是陣亡者 或者有活者又不在前面位子者
				if ( nearPetComp.Seat == BattleSeat.Type.Front && nearPetComp.Hp > 0 )
				{
					if ( trgPetComp.Hp > 0 || nearPetComp.SeatIdx != seatIdx )
					{
						isValid = true;
						break;
					}
				}
			}
		}

		return isValid;
	}

	/// <summary>
	/// 交換位子
	/// </summary>
	/// <param name="fromPetComp"></param>
	/// <param name="toSeatIdx"></param>
	public void ChangeSeat ( BattlePetComp fromPetComp , int toSeatIdx )
	{
		// On refusal, listeners get (-1, -1) so they can undo their own move; on success they get
		// the new and old indexes at the end.
		if ( IsCanChangeSeat ( fromPetComp , toSeatIdx ) == false )
		{
			if ( OnChangeSeat != null )
			{
				OnChangeSeat ( -1, -1 );
			}

			return;
		}

		int ori_seatIdx			= fromPetComp.SeatIdx;
		bool isSucc				= false;

		BattlePetComp toPetComp = null;

		#region IsSucc -> StartChangeSeat
		// Finds the self pet at the target seat and swaps it into the mover's old seat; the
		// friend-ultra seat flags swap too, so they stay with their seats.
		for ( int i = 0 ; i < SelfBattlePetList.Count ; i ++ )
		{
			toPetComp = SelfBattlePetList[ i ];
			if ( toPetComp.SeatIdx == toSeatIdx )
			{
				int ori_shinning_state = toPetComp.IsFriendUltraSkillChangeSeat; //交換等待影片旗標

				toPetComp.ChangeSeat ( false , fromPetComp.SeatIdx );
				//加入可使用大絕技位置旗標
				toPetComp.IsFriendUltraSkillChangeSeat				= fromPetComp.IsFriendUltraSkillChangeSeat;

				//替換過去等待影片旗標
				fromPetComp.IsFriendUltraSkillChangeSeat 			= ori_shinning_state;

				isSucc = true;
				break;
			}
		}
		
		// If the target seat was empty, the mover's old seat object is cleared so it no longer
		// points at the pet.
		if ( isSucc == false )
		{
			BattleSeat bs = GetBattleSeat ( fromPetComp.Side , fromPetComp.SeatIdx );
			bs.SetBattlePetComp ( null );
		}

		fromPetComp.ChangeSeat ( true , toSeatIdx );

		if ( toPetComp != null )
		{
			toPetComp.StartChangeSeat ();
		}

		fromPetComp.StartChangeSeat ();

		// A move into or out of the back row changes who can launch a co-op skill, so the co-op
		// state is checked again.
		if ( ( ori_seatIdx > 3 || toSeatIdx > 3 ) )
		{
			// If a co-op skill was prepared and the first waiting entry is a back-row pet, that
			// pending skill is cancelled and removed, and the launchers are cleared.
			if ( CoopSkillLaunchers != null && mActionPetQueue.Count > 1 )
			{
				ActionPet ap = mActionPetQueue[1];
				if ( ap.Comp.Seat == BattleSeat.Type.Back )
				{
					ap.Comp.CanelUseSkill();

					mActionPetQueue.RemoveAt(1);

					CoopSkillLaunchers = null;
				}
			}

			// 開啟特殊攻擊可使用特效
			BattlePetComp backingComp = SelfBackPetList.Count > 0 ? SelfBackPetList[ 0 ] : null;
			// The co-op effect follows the first pet now in the back row: it shows when that pet
			// can use a co-op skill and stops otherwise, including when the back row is empty.
			if ( backingComp != null && backingComp.CanUseCoopSkill() == true )
			{
				CanUseCoopSkillEffect();
			}
			else
			{
				StopCoopSkillEffect();
			}
		}
		#endregion /* IsSucc -> StartChangeSeat */

		// 也可能會發動隊形
		CheckFormation ( BattleSide.Self );

		// The arguments are (new seat, old seat); the refusal path above sends (-1, -1).
		if ( OnChangeSeat != null )
		{
			OnChangeSeat ( toSeatIdx , ori_seatIdx );
		}
	}

	#endregion /* ChangeSeat */

	#region Formation
	/// <summary>
	/// Looks for living front-row pets of the same race and applies, updates or removes that side's
	/// race formation. It is run after deaths and after seat changes.
	/// </summary>
	public void CheckFormation ( BattleSide side )
	{
		// triggerCount starts at 1 for the anchor pet, so 1 afterwards means no pair was found.
		int				triggerCount	= 1;
		BattlePetComp[]	triggerPetComps	= new BattlePetComp[3];
		CyterixSTL.List<BattlePetComp> list = GetBattlePetList ( side );

		Race curRace					= GetExtraFormation( side );
		int	 curRaceCount				= GetExtraFormationCount( side );

		int amount = list.Count;

		for( int i = 0; i < amount; i++ )
		{
			BattlePetComp petComp	= list[i];
			if ( petComp.Seat == BattleSeat.Type.Front )
			{	
				if ( petComp.IsDead )
				{
					continue;
				}
				// Each living front pet is compared with the later living front pets; a match puts
				// the first pet in slot 0 and the matching pet in the next slot.
				for ( int j = i + 1; j < amount; j++ )
				{
					BattlePetComp petComp2 = list [ j ];
					if ( petComp2.Seat == BattleSeat.Type.Front )
					{
						if ( petComp2.IsDead || petComp2 == petComp )
						{
							continue;
						}
						if ( petComp2.PetData.PetRow.race == petComp.PetData.PetRow.race )
						{
							triggerPetComps [ 0 ]		= petComp;
							triggerPetComps [ triggerCount ] = petComp2;

							triggerCount ++;
						}
					}
				}

				// Example: front pets of races X, X, X give count 3 from the first pet and the
				// scan stops. X, Y, X gives count 2 (slots 0 and 1). Y, X, X finds nothing for Y,
				// then count 2 from the second pet.
				if ( triggerCount > 2 )
				{
					break;
				}
			}
		}

		CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Info , "CheckFormation trigger pet count : " + ( triggerCount == 1 ? 0 : triggerCount ) );

		// A formation exists: it is rebuilt when the race or size differs from the stored one; the
		// same formation only sends OnExtraFormationChangeSeat for the self side.
		if ( triggerCount > 1 )
		{
			// An older formation of a different race or size is removed before the new buffs go
			// on, so two formation buff sets never stay on a side at once.
			if ( curRace != triggerPetComps[0].PetData.PetRow.race || curRaceCount != triggerCount )
			{
				if ( curRace != Race.none )
				{
					RemoveExtraFormation ( side );
				}

				SetExtraFormation ( side , triggerPetComps[ 0 ].PetData.PetRow.race );

				ExtraFormation ( triggerPetComps , side );
			}
			else if ( OnExtraFormationChangeSeat != null && side.Equals ( BattleSide.Self ) )
			{
				OnExtraFormationChangeSeat (null , triggerPetComps);
			}

			SetExtraFormationCount ( side , triggerCount );
		}
		else if ( curRace != Race.none )
		{
			// With no pair left, the stored count and race are reset and formation buffs are
			// removed from every pet of the side.
			SetExtraFormationCount ( side , 0 );
			RemoveExtraFormation ( side );
		}
	}

	public void ShowBuffFx()
	{
		foreach ( BattlePetComp petComp in mSelfBattlePetList )
		{
			if ( petComp != null && !petComp.IsDead )
			{
				petComp.GetBattlePetEffectComp ().SetStateEffectVisible ( true );
			}
		}
	}

	#region /* ExtraFormation */

	/// <summary>
	/// Race formation active on each side; Race.none means no formation.
	/// </summary>
	private Race										mCurrentExtraFormation;
	private Race										mOpponentCurrentExtraFormation;

	/// <summary>
	/// Size of each side's active formation, 2 or 3 pets, or 0 once it is removed.
	/// </summary>
	private int											mCurrentExtraFormationCount;
	private int											mOpponentCurrentExtraFormationCount;

	public OnExtraFormationFunPtr						OnExtraFormation;
	public OnExtraFormationFunPtr						OnExtraFormationChangeSeat;
	public OnRemoveExtraFormationFunPtr					OnRemoveExtraFormation;

	private Race GetExtraFormation ( BattleSide side )
	{
		return ( side == BattleSide.Self ? mCurrentExtraFormation : mOpponentCurrentExtraFormation );
	}

	private void SetExtraFormation ( BattleSide side , Race race )
	{
		if ( side == BattleSide.Self )
		{
			mCurrentExtraFormation = race;
		}

		if ( side == BattleSide.Opponent )
		{
			mOpponentCurrentExtraFormation = race;
		}
	}

	private int GetExtraFormationCount ( BattleSide side )
	{
		return ( side == BattleSide.Self ? mCurrentExtraFormationCount : mOpponentCurrentExtraFormationCount );
	}

	private void SetExtraFormationCount ( BattleSide side , int count )
	{
		if ( side == BattleSide.Self )
		{
			mCurrentExtraFormationCount = count;
		}

		if ( side == BattleSide.Opponent )
		{
			mOpponentCurrentExtraFormationCount = count;
		}
	}
	
	public delegate void OnExtraFormationFunPtr ( buff_group.row buff_group_row , BattlePetComp[] triggerPetComps);
	/// <summary>
	/// Gives the race's formation buff group to every living front pet of the side and tells the UI
	/// for the self side; an unknown buff group id does nothing.
	/// </summary>
	private void ExtraFormation ( BattlePetComp[] triggerPetComps , BattleSide side )
	{
		CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Info , "ExtraFormation race : " + triggerPetComps[0].PetData.PetRow.race );
		// Counts the filled slots of the trigger array, which CheckFormation fills from slot 0 up.
		int triggerCount = 0;
		for ( int i = 0 ; i < triggerPetComps.Length ; i ++ )
		{
			if ( triggerPetComps[ i ] != null )
			{
				triggerCount ++;
			}
		}

		// The buff group id depends on the race and the number of pets; see GetRaceBuffGroupID.
		int				buffGroupID		= GetRaceBuffGroupID ( triggerPetComps[ 0 ].PetData.PetRow.race , triggerCount );
		buff_group.row	buffGroupRow	= InstanceService<SkillService>.Instance.GetBuffGroup ( buffGroupID );

		if ( buffGroupRow == null )
		{
			return;
		}
		
		CyterixSTL.List<BattlePetComp> list = GetBattlePetList ( side );

		int amount = list.Count;
		for ( int i = 0 ; i < amount ; i ++ )
		{
			BattlePetComp petComp = list[ i ];
			if ( petComp.Seat == BattleSeat.Type.Front )
			{
				if ( petComp.IsDead )
				{
					continue;
				}
				for ( int j = 0 ; j < buffGroupRow.BuffIds.Length ; j ++ )
				{
					buff.row buffRow = InstanceService<SkillService>.Instance.GetBuff ( buffGroupRow.BuffIds[ j ] );

					petComp.AddBuff ( buffGroupRow , buffRow , null , BaseBattleBuff.TriggerType.ExtraFormation , 0 );
				}
			}
		}

		// Only self-side formations reach the UI listener.
		if ( OnExtraFormation != null && side.Equals ( BattleSide.Self ) )
		{
			OnExtraFormation ( buffGroupRow , triggerPetComps );
		}
	}

	/// <summary>
	/// 取得出特殊隊形 BUFF 表 Item_ID
	/// </summary>
	/// <param name="race"></param>
	/// <param name="trigger_count"></param>
	/// <returns></returns>
	private int GetRaceBuffGroupID ( Race race , int trigger_count )
	{
		// Encodes race and pet count in one id: a race whose value is 3 with 2 pets gives 3 + 2 *
		// 10 = 23, and with 3 pets gives 33.
		return ( int )race + trigger_count * 10;
	}

	/// <summary>
	/// Clears the stored race, removes formation buffs from every pet of the side, dead ones
	/// included, and tells the UI for the self side only.
	/// </summary>
	private void RemoveExtraFormation ( BattleSide side )
	{
		CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Info , "RemoveExtraFormation" );
		SetExtraFormation ( side , Race.none );

		CyterixSTL.List<BattlePetComp> list = GetBattlePetList ( side );
		int amount = list.Count;
		for ( int i = 0 ; i < amount ; i ++ )
		{
			BattlePetComp petComp = list[ i ];
			petComp.RemoveExtraFormation ();
		}

		if ( OnRemoveExtraFormation != null && side.Equals ( BattleSide.Self ) )
		{
			OnRemoveExtraFormation ();
		}
	}

	#endregion /* ExtraFormation */

	#endregion /* Formation */

	#region /* Opponent */

	/// <summary>
	/// Destroys every opponent GameObject, then empties the list; the opponent seat objects are not
	/// changed here.
	/// </summary>
	public void DeleteOpponent()
	{
		for ( int i = 0 ; i < mOpponentBattlePetList.Count ; i ++ )
		{
			BattlePetComp petComp = mOpponentBattlePetList[ i ];

			UnityEngine.Object.Destroy ( petComp.gameObject );
		}

		mOpponentBattlePetList.Clear();
	}

	#endregion /* Opponent */

	#region Function

	private bool mIsBossPeriod = false;
	public bool				IsBossPeriod
	{
		get { return mIsBossPeriod; }
		set { mIsBossPeriod = value; }
	}

	/// <summary>
	/// Linear search of the side's pet list by seat index; Friend goes to the opponent list because
	/// GetBattlePetList checks only for Self.
	/// </summary>
	public BattlePetComp GetBattlePet ( BattleSide side , int seatIdx )
	{
		CyterixSTL.List<BattlePetComp> curSideBattlePetList = GetBattlePetList ( side );
		int amount = curSideBattlePetList.Count;
		for( int i = 0; i < amount; i++ )
		{
			BattlePetComp petComp = curSideBattlePetList[i];
			if ( petComp.SeatIdx == seatIdx )
			{
				return petComp;
			}
		}
		
		return null;
	}

	private CyterixSTL.List<BattlePetComp> GetBattlePetList ( BattleSide side )
	{
		return side == BattleSide.Self ? SelfBattlePetList : OpponentBattlePetList;
	}

	/// <summary>
	/// Seat indexes count from 1: index 1 returns array element 0 and 6 returns element 5; above 6,
	/// or the Friend side, gives null.
	/// </summary>
	public BattleSeat GetBattleSeat ( BattleSide side , int seatIdx )
	{
		if ( side == BattleSide.Self )
		{
			if ( seatIdx <= mSelfBattleSeats.Length )
			{
				return mSelfBattleSeats [ seatIdx - 1 ];
			}
		}
		else if ( side == BattleSide.Opponent )
		{
			if ( seatIdx <= mOpponentBattleSeats.Length )
			{
				return mOpponentBattleSeats [ seatIdx - 1 ];
			}
		}
		
		return null;
	}

	/// <summary>
	/// Returns a new array of that row's three seats; the opponent back row and any unhandled case
	/// give null.
	/// </summary>
	public BattleSeat[] GetBattleSeat ( BattleSide side , BattleSeat.Type seatType )
	{
		if ( side == BattleSide.Self )
		{
			if ( seatType == BattleSeat.Type.Front )
			{
				return new BattleSeat[] { mSelfBattleSeats[ 0 ] , mSelfBattleSeats[ 1 ] , mSelfBattleSeats[ 2 ] };
			}
			else if ( seatType == BattleSeat.Type.Back )
			{
				return new BattleSeat[] { mSelfBattleSeats[ 3 ] , mSelfBattleSeats[ 4 ] , mSelfBattleSeats[ 5 ] };
			}
		}
		else
		{
			if ( seatType == BattleSeat.Type.Front )
			{
				return new BattleSeat[] { mOpponentBattleSeats[ 0 ] , mOpponentBattleSeats[ 1 ] , mOpponentBattleSeats[ 2 ] };
			}
		}

		return null;
	}

	#region /* SpecialSkill */

	/// <summary>
	/// Runs the special-skill check on each living pet of the side.
	/// </summary>
	public void CheckSpecialSkillLaunch ( BattleSide side )
	{
		CyterixSTL.List<BattlePetComp> list = GetBattlePetList ( side );
		for ( int i = 0 ; i < list.Count ; i ++ )
		{
			BattlePetComp petComp = list[ i ];
			if ( petComp.Hp > 0 )
			{
				petComp.CheckSpecialSkillLaunch ( -1 );
			}
		}
	}

	/// <summary>
	/// Runs the equipment buff check on each living pet of the side.
	/// </summary>
	public void CheckEquipmentBuff ( BattleSide side )
	{
		CyterixSTL.List<BattlePetComp> list = GetBattlePetList ( side );
		for ( int i = 0 ; i < list.Count ; i ++ )
		{
			BattlePetComp petComp = list[ i ];
			if ( petComp.Hp > 0 )
			{
				petComp.CheckEquipmentBuff(9);
			}
		}

	}

	#endregion /* SpecialSkill */

	/// <summary>
	/// Only a self front pet has a backer; normally it is the pet directly behind it, at seat + 3
	/// (seat 2 to 5).
	/// </summary>
	public BattlePetComp GetBacking ( BattlePetComp petComp )
	{
		if ( petComp.Side == BattleSide.Self && petComp.Seat == BattleSeat.Type.Front )
		{
			int backingSeatIdx	= petComp.SeatIdx + 3;

			BattlePetComp backing	= GetBattlePet ( BattleSide.Self , backingSeatIdx );
			if ( backing != null && backing.IsDead == false )
			{
				return backing;
			}
			else
			{
				// When that backer is dead or missing, it is taken out of the shared back list and
				// one of the first two remaining entries is chosen, at random if both live; this
				// changes only the list that the next SelfBackPetList read rebuilds.
				CyterixSTL.List<BattlePetComp> backList	= InstanceService<BattleService>.Instance.SelfBackPetList;
				if ( backing != null && backList.Contains ( backing ) )
				{
					backList.Remove ( backing );
				}

				backing	= backList[ 0 ];
				BattlePetComp another	= backList[ 1 ];

				if ( backing != null && backing.IsDead == false )
				{
					if ( another != null && another.IsDead == false )
					{
						return ( BattlePetComp )CyterixUtils.Random ( backList );
					}
					else
					{
						return backing;
					}
				}
				else if ( another != null && another.IsDead == false )
				{
					return another;
				}
			}
		}
		return null;
	}

	public delegate void															OnLaunchSpecialSkillBuffFunPtr ( int skill_id , BattlePetComp triggerPetComps , bool isOpening );
	public OnLaunchSpecialSkillBuffFunPtr											OnLaunchSpecialSkillBuff;
	/// <summary>
	/// Forwards the launch notice to the UI only when the triggering pet is on the self side.
	/// </summary>
	public void OnLaunchSpecialSkillBuffByPetComp ( int skill_id , BattlePetComp triggerPetComps  , bool isOpening)
	{
		// Unlike the launch notice, stop notices in the next method go to the listener for any
		// side.
		if ( OnLaunchSpecialSkillBuff != null && triggerPetComps.Side.Equals ( BattleSide.Self) )
		{
			OnLaunchSpecialSkillBuff ( skill_id , triggerPetComps , isOpening );
		}
	}

	public delegate void															OnStopSpecialSkillBuffFunPtr ( int skill_id , BattlePetComp triggerPetComps );
	public OnStopSpecialSkillBuffFunPtr												OnStopSpecialSkillBuff;
	public void OnStopSpecialSkillBuffByPetComp ( int skill_id , BattlePetComp triggerPetComps )
	{
		if ( OnStopSpecialSkillBuff != null )
		{
			OnStopSpecialSkillBuff ( skill_id , triggerPetComps );
		}
	}

	#region /* FriendUltra */

	/// <summary>
	/// Runs once when the friend countdown expires: it tells listeners the ultra is ready and,
	/// under auto play, fires it if CanUseFriendUltra allows.
	/// </summary>
	private void FriendUltraCoundDownOver()
	{
		if ( OnFriendUltraCoundDownStateChangeHandle != null )
		{
			OnFriendUltraCoundDownStateChangeHandle ( true );
		}

		if ( AutoPlay )
		{
			if ( CanUseFriendUltra )
			{
				UseFriendUltra();
			}
		}
	}

	#endregion /* FriendUltra */

	private BattlePetComp mSightComp;																//放大目標
	public BattlePetComp SightComp
	{
		get
		{
			return mSightComp;
		}
	}
	/// <summary>
	/// Toggles the zoom target: a new pet takes the sight from the old one, and choosing the
	/// current pet again clears it.
	/// </summary>
	public void SightTarget( BattlePetComp petComp )
	{
		if ( mSightComp != petComp )
		{
			if ( mSightComp != null )
			{
				mSightComp.IsSight = false;
			}
			if ( petComp != null )
			{
				petComp.IsSight = true;
			}
			mSightComp = petComp;
		}
		else
		{
			if ( petComp != null )
			{
				petComp.IsSight = false;
			}
			mSightComp = null;
		}
	}

	/// <summary>
	/// 使用友動物大絕技能
	/// </summary>
	public void UseFriendUltra()
	{
		CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Info , "BattleService : UseFriendUltra" );

		// Marked as running before queueing, so CanUseFriendUltra turns false at once; PetAction
		// starts the friend's skill immediately.
		mIsFriendUltraUsing		= true;

		PetAction ( mFriendBattlePet , true );
	}

	/// <summary>
	/// 使用友動物大絕技能完成
	/// </summary>
	public void UseFriendUltraFinish()
	{
		// Restarts the friend countdown from its full value; until then the countdown stays below
		// zero and does not tick.
		mFriendUltraCountDown	= mFriendUltraCountDownInit;
	}

	private BattlePetComp[]						mCoopSkillLaunchers;

	public BattlePetComp[] CoopSkillLaunchers
	{
		get { return mCoopSkillLaunchers; }
		set { mCoopSkillLaunchers = value; }
	}

	private int									mCoopSkillHitCount;
	public int CoopSkillHitCount
	{
		get { return mCoopSkillHitCount; }
		set { mCoopSkillHitCount = value; }
	}

	public void UseCoopSkill ( BattlePetComp petComp )
	{
		// The launchers are the living self back-row pets, found through the back direction; Fight
		// later gives them to the co-op period.
		mCoopSkillLaunchers = GetPetList ( petComp , skill.Target.self , skill.Direction.back , skill.Range.all , true );

		PetAction ( petComp , true );
	}

	public delegate void OnCoopSkillEffectFunPtr ();
	public OnCoopSkillEffectFunPtr OnCanUseCoopSkillEffectHaldle;
	public OnCoopSkillEffectFunPtr OnStopCoopSkillEffectHaldle;

	public void StopCoopSkillEffect()
	{
		if ( OnStopCoopSkillEffectHaldle != null )
		{
			OnStopCoopSkillEffectHaldle ();
		}
	}

	public void CanUseCoopSkillEffect()
	{
		if ( OnCanUseCoopSkillEffectHaldle != null )
		{
			OnCanUseCoopSkillEffectHaldle ();
		}
	}

	public delegate void OnRpEffectFunPtr ( int seatIdx , bool isRpFull, CoopSkillType coopSkillType );
	public OnRpEffectFunPtr OnRpEffectChange;

	/// <summary>
	/// The co-op type defaults to NotCoopSkill when the caller does not give one.
	/// </summary>
	public void RpEffectChange ( int seatIdx , bool isRpFull , CoopSkillType coopSkillType = CoopSkillType.NotCoopSkill )
	{
		if ( OnRpEffectChange != null )
		{
			OnRpEffectChange ( seatIdx , isRpFull , coopSkillType );
		}
	}
	#endregion /* Function */

	#region /* ReciveLuckySoul */

	public OnLuckySoulTriggerFunPtr OnLuckySoulTriggerImproveRateHandle;

	/// <summary>
	/// 領取幸運靈魂
	/// </summary>
	/// <param name="data"></param>
	public void ReciveLuckySoul ( lucky_soul.row data )
	{
		// The soul id is recorded on every pickup, duplicates included, so
		// OnCheckReciveLuckySoulRequest can report counts per type.
		InstanceService<StageService>.Instance.LuckySoulContent.Add( data.id );
		switch ( data.attribute )
		{
		case lucky_soul.LuckySoulAttribute.recovery_hp_rate:
			ChangePetPetPropertyImmediately ( BattleSide.Self , PetPropertyType.hp , data.value , true );
			break;
		case lucky_soul.LuckySoulAttribute.recovery_rp_rate:
			ChangePetPetPropertyImmediately ( BattleSide.Self , PetPropertyType.rp , data.value , true );
			break;
		case lucky_soul.LuckySoulAttribute.increase_improve_rate:
			if ( OnLuckySoulTriggerImproveRateHandle != null )
			{
				OnLuckySoulTriggerImproveRateHandle ();
			}
			break;
		// Experience, coin and gem souls have no effect during the battle; they are only recorded
		// above.
		case lucky_soul.LuckySoulAttribute.increase_exp_rate:
			break;
		case lucky_soul.LuckySoulAttribute.add_coin_value:
			break;
		case lucky_soul.LuckySoulAttribute.add_gem_value:
			break;
		}
	}

	/// <summary>
	/// 變更寵物屬性值，例：恢復血量、體力
	/// </summary>
	/// <param name='type'>
	/// 類別
	/// </param>
	/// <param name='value'>
	/// 值
	/// </param>
	/// <param name='isRate'>
	/// 是否為比例
	/// </param>
	/// <param name='seatIdx'>
	/// 位子索引
	/// </param>
	private void ChangePetPetPropertyImmediately ( BattleSide side , PetPropertyType type , int value , bool isRate , int seatIdx = -1 )
	{
		// A seat index above zero changes one living pet; the default -1 changes every living pet
		// of the side.
		if ( seatIdx > 0 )
		{
			BattlePetComp		petComp	= GetBattlePet ( side , seatIdx );
			if ( petComp != null && petComp.PetData != null && petComp.IsDead == false )
			{
				if ( type == PetPropertyType.hp )
				{
					// Rates are percentages of the maximum: MaxHP 1200 at value 25 adds 1200 * 25
					// / 100 = 300.
					int addValue = isRate ? petComp.MaxHP * value / 100 : value;

					petComp.AddHPImmediately ( addValue );
				}
				else if ( type == PetPropertyType.rp )
				{
					// The energy amount is cast to int before it is added, which drops any
					// fraction.
					float fValue = isRate ? petComp.MaxEnergyValue * value / 100 : value;
					petComp.AddEnergyValue ( ( int )fValue );
				}
			}
		}
		else
		{
			CyterixSTL.List<BattlePetComp>				petCompList		= GetBattlePetList ( side );
			
			if ( type == PetPropertyType.hp )
			{
				for ( int i = 0 ; i < petCompList.Count ; i ++ )
				{
					BattlePetComp petComp = petCompList [ i ];

					if ( petComp != null && petComp.PetData != null && petComp.IsDead == false )
					{
						int addValue = isRate ? petCompList [ i ].MaxHP * value / 100 : value;
						
						petComp.AddHPImmediately ( addValue );
					}
				}
			}
			else if ( type == PetPropertyType.rp )
			{
				for ( int i = 0 ; i < petCompList.Count ; i ++ )
				{
					BattlePetComp petComp = petCompList [ i ];
					if ( petComp != null && petComp.PetData != null && petComp.IsDead == false )
					{
						float fValue = isRate ? petCompList [ i ].MaxEnergyValue * value / 100 : value;
						petComp.AddEnergyValue ( ( int )fValue );
					}
				}
			}
		}
	}
	#endregion /* ReciveLuckySoul */

	#region /* OnAskLuckySoulRequest */

	public delegate void OnBattleMessageResponseFunPtr ();
	public OnBattleMessageResponseFunPtr OnAskLuckySoulResponseHandle;
	/// <summary>
	/// Saves the callback, then sends the request only for a positive section id; an invalid id
	/// logs a warning and never calls the callback.
	/// </summary>
	public void OnAskLuckySoulRequest ( int section_id, OnBattleMessageResponseFunPtr callback )
	{
	    // 處理 Argument
	    OnAskLuckySoulResponseHandle	= callback;

		if ( section_id > 0 )
		{
			CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Info , "BattleService : OnAskLuckySoulRequest => section_id = " + section_id );
			AskLuckySoulRequest request 	= new AskLuckySoulRequest ();
			request.section_id				= section_id;
			request.IsWaitForResponse		= true;
		
			// Set before sending, so OnAskLuckSoulResponse does not ignore the reply.
			mIsWaitResponse					= true;

			NetworkService.Instance.SendServerMessage ( request ,  true , false);
		}
		else
		{
			CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Warning , "BattleService : OnAskLuckySoulRequest => section_id = " + section_id + " is Invalid !!!" );
		}
	}

	public OnBattleMessageResponseFunPtr OnBattleVictoryReportResponseHandle;

	/// <summary>
	/// OnAskLuckSoulResponse on interval
	/// </summary>
	/// <param name='mo'>
	/// Mo.
	/// </param>
	void OnAskLuckSoulResponse ( CyterixMessageObject mo )
	{
		// Ignores replies that arrive when no request is waiting.
		if ( mIsWaitResponse == false )
		{
			return;
		}

	    // Unity's string-based StopCoroutine stops any earlier copy started by name, so only one
	    // response coroutine runs at a time.
	    StopCoroutine	( "AskLuckSoulResponse" );
        StartCoroutine	( "AskLuckSoulResponse" , mo );
	}

	/// <summary>
	/// ask lucky soul response
	/// </summary>
	/// <param name='mo'>
	/// Mo.
	/// </param>
	IEnumerator AskLuckSoulResponse ( CyterixMessageObject mo )
	{
		// Waits frame by frame until the network service reports that all messages have arrived,
		// and only then reads the reply.
		while ( NetworkService.Instance.AllMessageRecive == false )
		{
        	yield return false;
		}
		mIsWaitResponse										= false;
		
		GameMessageBox.Instance.Hide( GameMessage.Waiting );
		
		AskLuckySoulResponse response = ( AskLuckySoulResponse ) mo;
		CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Info , "BattleService : OnAskLuckSoulResponse => error_code = " + response.error_code );

		// A positive error code closes the loading screens and shows the message; the callback
		// runs only after the player confirms the box.
		if ( response.error_code > 0 )
		{
			IsShowFackPercent = false;
			LoadingService.Instance.Close ( LoadingType.Self );
			LoadingService.Instance.Close ( );

			string message = NameConvention.GetMessageStr ( response.error_code, true );
			GameMessageBox.Instance.Show ( message , GameMessageBox.Type.ok, GameMessageBox.SkinType.warning
				,
				a =>
				{
					if ( OnAskLuckySoulResponseHandle != null )
					{
						OnAskLuckySoulResponseHandle();
					}
				}
				,
				null
			);
		}
		else
		{
			// On success the souls collected so far are cleared and the per-wave data replaced,
			// before the caller is told.
			InstanceService<StageService>.Instance.LuckySoulContent.Clear();
			mLuckySoulCreatArrayInBattle		= response.lucky_souls;

			if ( OnAskLuckySoulResponseHandle != null )
			{
				OnAskLuckySoulResponseHandle();
			}
		}
	}

	#endregion /* OnAskLuckySoulRequest */

	#region /* OnCheckReciveLuckySoulRequest */

	/// <summary>
	/// 詢問已獲得幸運靈魂
	/// </summary>
	public void OnCheckReciveLuckySoulRequest ( OnBattleMessageResponseFunPtr callback )
	{
		// Reports the end of a won battle along with the collected lucky souls; the reply reaches
		// OnBattleVictoryReportResponse, which calls the callback.
		OnBattleVictoryReportResponseHandle											= callback;

		BattleVictoryReportRequest request = new BattleVictoryReportRequest ();
		request.IsWaitForResponse = true;

		// The teaching selection is sent once and then cleared, so a later report does not repeat
		// it.
		if ( TeachService.IsNull() == false && TeachService.Instance.TeachSelectIndex != null )
		{
			request.teach_select_index												= TeachService.Instance.TeachSelectIndex;
			TeachService.Instance.ClearTeachSelectIndex();
		}

		CyterixSTL.List<int> luckySoulContent = InstanceService<StageService>.Instance.LuckySoulContent;

		if ( luckySoulContent.Count > 0 )
		{
			// Collapses the list of ids into pairs of type and count. Example: ids [7, 7, 9]
			// become types [7, 9] and counts [2, 1].
			System.Collections.Generic.Dictionary<int , int>	luckySoulCountMap	= new System.Collections.Generic.Dictionary<int, int>();

			for ( int i = 0 ; i < luckySoulContent.Count ; i ++ )
			{
				if ( luckySoulCountMap.ContainsKey ( luckySoulContent[ i ] ) )
				{
					luckySoulCountMap[ luckySoulContent[ i ] ]	++;
				}
				else
				{
					luckySoulCountMap.Add ( luckySoulContent[ i ] , 1 );
				}
			}

			// The two arrays are filled in the same loop, so index i of one lines up with index i
			// of the other.
			request.recive_lucky_soul_type					= new int [ luckySoulCountMap.Keys.Count ];
			request.recive_lucky_soul_count					= new int [ luckySoulCountMap.Keys.Count ];
			
			int luckySoulCounter = 0;
			
			foreach ( int key in luckySoulCountMap.Keys )
			{
				request.recive_lucky_soul_type[ luckySoulCounter ]	= key;
				request.recive_lucky_soul_count[ luckySoulCounter ]	= luckySoulCountMap[ key ];
				
				luckySoulCounter ++;
			}
		}
		
		NetworkService.Instance.SendServerMessage ( request, true , false );
	}

	/// <summary>
	/// 取得已獲得幸運靈魂
	/// </summary>
	/// <param name="mo"></param>
	private void OnBattleVictoryReportResponse ( CyterixMessageObject mo )
	{
		GameMessageBox.Instance.Hide( GameMessage.Waiting );

		BattleVictoryReportResponse response = ( BattleVictoryReportResponse ) mo;
		// On error a box leads back to the menu, but the tame data and callback below still run.
		if ( response.error_code > 0 )
		{
			GameMessageBox.Instance.Show ( NameConvention.GetMessageStr ( response.error_code , true ) , GameMessageBox.Type.ok,							GameMessageBox.SkinType.warning , MenuMainUIComp.Instance.OnBackToMenu );
		}

		// Stores the tame pet result from the reply for later screens.
		TamePetService.SetBattleTamePetData ( response.tame_pet_id , response.tame_probabilty );

		if ( OnBattleVictoryReportResponseHandle != null )
		{
			OnBattleVictoryReportResponseHandle();
		}
	}

	#endregion /* OnCheckReciveLuckySoulRequest */

	#region /* OnBattleFailed */

	/// <summary>
	/// 戰鬥失敗
	/// </summary>
	public void BattleFailed ()
	{

		InstanceService<BattleContentService>.Instance.UnSetFriendData();
		
		BattleFailedRequest request = new BattleFailedRequest ();
		
		// The id of the friend who joined the battle, or -1 when there was no friend.
		request.friend_account_id 	= InstanceService<BattleContentService>.Instance.FriendInfo == null ? -1 : InstanceService<BattleContentService>.Instance.FriendInfo.account_id;
		request.IsWaitForResponse	= true;
		request.log_comment			= InstanceService<BattleContentService>.Instance.LogComment;
		request.is_giveup			= IsGiveUp;

		

		NetworkService.Instance.SendServerMessage ( request, true, false);
	}
	
	/// <summary>
	/// On error a box leads back to the menu; on success action points are updated from the reply
	/// and the scene changes to the menu with the loading screen shown.
	/// </summary>
	private void OnBattleFailedResponse ( CyterixMessageObject mo )
	{
		GameMessageBox.Instance.Hide ( GameMessage.Waiting );

		BattleFailedResponse response = ( BattleFailedResponse ) mo;

		if ( response.error_code > 0 )
		{
			GameMessageBox.Instance.Show ( NameConvention.GetMessageStr ( response.error_code , true ) , GameMessageBox.Type.ok, GameMessageBox.SkinType.warning , MenuMainUIComp.Instance.OnBackToMenu );
		}
		else
		{
			InstanceService<PlayerDataService>.Instance.SetAP ( response.action_point , response.ap_left_time );

			GameMessageBox.LayoutName = NameConvention.GetGameMessageBoxLayoutName ( CustomSceneConfig.Menu );
			LoadingService.Instance.Show ( LoadingType.Self );
			SceneService.Instance.ChangeScene ( CyterixConvert.ConvertCustomEnum < SceneConfig > ( CustomSceneConfig.Menu ) );
		}
	}

	#endregion /* OnBattleFailed */

	#region /* ArenaBuff */

	/// <summary>
	/// Gives the Arena win buffs to the self side or the opponent's Arena buffs to the opponent
	/// side; any other side gets nothing.
	/// </summary>
	public void CheckArenaBuff ( BattleSide side )
	{
		buff.row[]	buffRows		= null;
		// Starting values, used only when the side is neither Self nor Opponent, where buffRows
		// stays null and nothing is applied.
		BaseBattleBuff.TriggerType triggerType	= BaseBattleBuff.TriggerType.Skill;

		if ( side.Equals ( BattleSide.Self ) )
		{
			buffRows		= InstanceService<ArenaService>.Instance.GetArenaWinBuffs ();
			triggerType		= BaseBattleBuff.TriggerType.ArenaWin;
		}
		
		if ( side.Equals ( BattleSide.Opponent ) )
		{
			buffRows		= InstanceService<ArenaService>.Instance.GetArenaOpponentBuff ();
			triggerType		= BaseBattleBuff.TriggerType.ArenaOpponent;
		}

		if ( buffRows != null )
		{
			foreach ( buff.row buffRow in buffRows )
			{
				CyterixSTL.List<BattlePetComp> list = GetBattlePetList ( side );
				foreach ( BattlePetComp petComp in list )
				{
					// Every pet with data gets the buff, whatever its HP or row.
					if ( petComp.PetData != null )
					{
						petComp.AddBuff ( null , buffRow , petComp , triggerType , 0 );
					}
				}
			}
		}
	}

	#endregion /* ArenaBuff */

	#region DebugTools()

	public void ShowDebugLog()
	{

	}

	/// <summary>
	/// Debug helper: value is a self seat index, and that pet's energy is filled by its maximum.
	/// </summary>
	public void SetToAnger( int value )
	{
		BattlePetComp playpetcomp	= GetBattlePet(BattleSide.Self, value);
		if( playpetcomp != null )
		{
			playpetcomp.AddEnergyValue(playpetcomp.MaxEnergyValue);
		}
	}

	public void ShowTheWaitMoveListAndFreeSeat()
	{
		for( int i = 0; i < FreeFrontSeats.Count; i++ )
		{
			CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Info , "BattleService : ShowTheWaitMoveListAndFreeSeat => FreeFrontSeat = " + FreeFrontSeats[ i ] );
		}
		for( int i = 0; i < mWaitMoveInsidePets.Count; i++ )
		{
			CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Info , "BattleService : ShowTheWaitMoveListAndFreeSeat => mWaitMoveInsidePets = " + mWaitMoveInsidePets[i] +
				"  TargetSeat = " + mWaitMoveInsidePets[i] );
		}
	}

	#endregion /* DebugTools() */

	#region /* Battle Core Control */

	/// <summary>
	/// Steps through speed indexes and wraps back to 0 after the maximum: with a maximum of 2 the
	/// index goes 0, 1, 2, 0. The new index is saved, then applied.
	/// </summary>
	public void AccelerateBattle()
	{
		mAccelerateIndex	++;

		// Checks against MaxAcceleratedIndex as read at each call.
		if ( mAccelerateIndex > InstanceService<BattleContentService>.Instance.MaxAcceleratedIndex )
		{
			mAccelerateIndex	= 0;
		}

		OptionService.Instance.SetOption<int> ( InstanceService<LoginService>.Instance.SelectedGameSV.GetSVIdForOption() + mAcceleratedOPKeyName + InstanceService<BattleContentService>.Instance.RegionalType + "_" + InstanceService<PlayerDataService>.Instance.AccountId, mAccelerateIndex );

		SetBattleSpeed();
	}

	/// <summary>
	/// Freezes Unity time and mutes one-shot pitch; SetBattleSpeed or ResetBattleSpeed bring them
	/// back.
	/// </summary>
	public void PauseBattle()
	{
		Time.timeScale = 0;

		AudioService.Instance.SetOneShotSoundPitch ( 0 );
	}

	/// <summary>
	/// Applies the rate for the current index to both Time.timeScale and one-shot sound pitch, so
	/// sound speed matches game speed.
	/// </summary>
	public void SetBattleSpeed()
	{
		float acceleratedRate	= InstanceService<BattleContentService>.Instance.GetAcceleratedRate ( mAccelerateIndex );

		Time.timeScale			= acceleratedRate;

		AudioService.Instance.SetOneShotSoundPitch ( acceleratedRate );
	}

	/// <summary>
	/// Puts Unity time and sound pitch back to normal speed whatever the saved speed index.
	/// </summary>
	public void ResetBattleSpeed()
	{
		Time.timeScale			= 1;

		AudioService.Instance.SetOneShotSoundPitch ( 1 );
	}

	#endregion /* Battle Core Control */

	#region /* Give up */
	
	private bool						mIsGiveUp;
	public bool							IsGiveUp
	{
		get
		{
			return mIsGiveUp;
		}
	}

	/// <summary>
	/// 投降
	/// </summary>
	public void GiveUpBattle()
	{
		// Runs only the first time: the battle counts as lost, and BattleEnd is started now,
		// skipping period locks; after this, Battle periods are refused.
		if ( mIsGiveUp == false )
		{
			mIsWin		= false;
			mIsGiveUp	= true;
			SetNextPeriod ( BattlePeriodType.BattleEnd );
			ChangePeriodImmediate();
		}
	}

	#endregion /* Give up */

	#region /* show the fake percent */


	/// <summary>
	/// Read by other components; AskLuckSoulResponse turns it off when the lucky-soul request
	/// fails.
	/// </summary>
	private bool mIsShowFackPercent = true;
	public bool IsShowFackPercent
	{
		get
		{
			return mIsShowFackPercent;
		}
		set
		{
			mIsShowFackPercent = value;
		}
	}

	#endregion


	#region /* Pet Calculate */

	/// <summary>
	/// 計算值上限
	/// </summary>
	/// <returns>
	/// The pet calculate value limit.
	/// </returns>
	/// <param name='value'>
	/// Value.
	/// </param>
	public int PetCalculateValueLimit ( int value )
	{
		// Sets a floor of 1 on a computed value: -5 or 0 return 1, while 7 stays 7.
		if ( value < 1 )
		{
			return 1;
		}

		return value;
	}

	#endregion /* Pet Calculate */

	#region /* Change Pet Scale */
	/// <summary>
	/// Asks every pet's effect component to rescale; self and opponent pets without one are
	/// skipped.
	/// </summary>
	public void ChangePetScale()
	{
		foreach ( BattlePetComp petComp in mSelfBattlePetList )
		{
			if ( petComp.GetBattlePetEffectComp () != null )
			{
				petComp.GetBattlePetEffectComp ().ChangeScale ();
			}
		}

		foreach ( BattlePetComp petComp in mOpponentBattlePetList )
		{
			if ( petComp.GetBattlePetEffectComp () != null )
			{
				petComp.GetBattlePetEffectComp ().ChangeScale ();
			}
		}

		// The friend pet's effect component is added by AddPet, so it is not checked for null
		// here.
		if ( mFriendBattlePet != null )
		{
			mFriendBattlePet.GetBattlePetEffectComp ().ChangeScale ();
		}
	}
	#endregion /* Change Pet Scale */

	#region /* IsNeedWaitShining */

	/// <summary>
	/// Checks seats 1 to 6 in order: a living front pet returns false at once; otherwise, for a
	/// side other than Opponent, a living back pet returns true.
	/// </summary>
	public bool IsNeedWaitChangeSeat ( BattleSide side )
	{
		CyterixDebug.Log ( CyterixDebug.Type.PVE_Battle , CyterixDebug.Level.Info , "BattleService : IsNeedWaitChangeSeat => side = " + side );
		for ( int seatIndex = 1 ; seatIndex <= 6 ; seatIndex ++ )
		{
			BattlePetComp petComp = GetBattlePet ( side , seatIndex );
			if ( petComp == null )
			{
				continue;
			}

			// Example: front seats 1 to 3 all dead and seat 5 alive on the self side gives true;
			// any living pet in seats 1 to 3 gives false first.
			if ( seatIndex <= 3 )
			{
				if ( petComp.IsDead == false )
				{
					return false;
				}
			}
			else if ( side != BattleSide.Opponent )
			{
				// Opponent back-row pets are never checked, so the opponent side always gives
				// false.
				if ( petComp.IsDead == false )
				{
					return true;
				}
			}
		}

		return false;
	}
	#endregion

}
