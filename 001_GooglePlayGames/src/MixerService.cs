/*
 * Assembles a mix request from one base pet and up to four staff cards, keeps a running coin cost,
 * and sends the request to the server. Index picks the slot that the AddStaff overloads fill: -1
 * means the base pet and 0 to 3 the staff slots. Each slot change reports the slot and its data
 * through OnSelectMixerComplete. Mix validates the selection, packs the occupied slots into a
 * MixerMessageRequest and empties them. The server reply then reaches OnLoadMixer, which charges
 * the captured cost and resets the counters.
 */
using System;
using UnityEngine;
using Cyterix;

public class MixerService : InstanceService<MixerService>
{
	public enum MixMessageType{
		INFO_SUCCESS , ERROR_BASE_CARD , ERROR_STAFF , ERROR_NO_MONEY , 
	}

    public delegate void OnLoadMixerCompleteFunPtr(player_pet.row row);
    public OnLoadMixerCompleteFunPtr OnMixerComplete;

    public delegate void OnSelectMixerFunPtr(int index, PetData dinoData ,SkillCardData skillData);
    public OnSelectMixerFunPtr OnSelectMixerComplete;

    public delegate void OnReturnCardFunPtr();
    public OnReturnCardFunPtr OnReturnCard;

    PetData mBaseDinosaurData;
    StaffData[] mStaffCardData;
    int mTotalPayMoney;
	int mStaffNum;
	int mPendingPayMoney;
	/// <summary>
	/// Defaults to 0, the first staff slot, until Index is assigned; -1 selects the base pet.
	/// </summary>
	int mIndex ;

	public PetData BaseDinosaurData { get { return mBaseDinosaurData; } set { mBaseDinosaurData = value; } }
    public StaffData[] StaffCardData { get { return mStaffCardData; } set { mStaffCardData = value; } }
    public int TotalPayMoney { get { return mTotalPayMoney; } set { mTotalPayMoney = value; } }
	public int Index{ get {return mIndex ; } set { mIndex = value; } } 

	protected override void OnConstructor()
	{
		// Four staff slots, indexed 0 to 3 by Index.
		mStaffCardData = new StaffData[4];
		// The mix reply is routed to OnLoadMixer through the custom EVENT_MIXER type, converted to
		// a Cyterix message type.
		SmartFoxService.Instance.RegisterMessageHandler (CyterixConvert.ConvertCustomEnum<Cyterix.MessageType>(CustomMessageType.EVENT_MIXER), OnLoadMixer);
	}

	public StaffData AddStaff(SkillCardData data)
    {
		StaffData reslut = null;
		// A skill card can't be the base, so with the base slot selected nothing changes and null
		// is returned.
		if( mIndex == -1 ) return null;

		// Replacing an occupied slot first takes the old card out of the count and the cost; the
		// displaced StaffData is returned so the caller can hand it back.
		if (StaffCardData[mIndex] != null)
		{
			mStaffNum--;
			reslut = StaffCardData[mIndex];
			TotalPayMoney -= StaffCardData[mIndex].GetMoney();			
		}		

		StaffData staff_data = new StaffData(data);
		TotalPayMoney += staff_data.GetMoney();
		mStaffNum++;
		StaffCardData[mIndex] = staff_data;

        OnSelectMixerComplete(mIndex, null, data);

		return reslut;
    }

	public StaffData AddStaff(PetData data)
	{
		StaffData reslut = null;
		if( mIndex == -1 )
		{
			// The displaced base pet is returned wrapped in a new StaffData, matching the return
			// type used for staff slots.
			if( mBaseDinosaurData != null )
			{
				reslut = new StaffData(mBaseDinosaurData);
				mBaseDinosaurData = null;
			}				
			mBaseDinosaurData = data;
		}
		else
		{		
			if (StaffCardData[mIndex] != null)
			{
				mStaffNum--;
				reslut = StaffCardData[mIndex];
				TotalPayMoney -= StaffCardData[mIndex].GetMoney();			
			}		

			StaffData staff_data = new StaffData(data);
			TotalPayMoney += staff_data.GetMoney();
			mStaffNum++;
			StaffCardData[mIndex] = staff_data;		
		}

        // Fires for both the base slot (index -1) and staff slots, carrying the pet and a null
        // skill card.
        OnSelectMixerComplete(mIndex, data, null);

        return reslut;
	}

	public StaffData GetNowStaffData()
	{
		// For the base slot a new StaffData is built on every call, so the result is a wrapper
		// rather than a stored object.
		return (mIndex != -1 ) ? mStaffCardData[mIndex] : new StaffData(mBaseDinosaurData); 
	}

	public void ClearData()
	{
		// Card holders are notified before any slot is cleared, then the base slot reports -1 and
		// each occupied staff slot reports its own index.
		if( OnReturnCard != null ) OnReturnCard();

		if( BaseDinosaurData != null )
		{
			BaseDinosaurData = null;
			OnSelectMixerComplete(-1, null, null);
		}		

		for (int i = 0; i < mStaffCardData.Length; i++)
			RemoveStaff(i);
	}

	public StaffData RemoveStaff(int index)
	{			

		// An empty slot returns null and fires no notification.
		if (mStaffCardData[index] != null)
		{
			
			StaffData reslut = mStaffCardData[index];
			mStaffCardData[index] = null;

			mStaffNum--;
			TotalPayMoney -= reslut.GetMoney();

            OnSelectMixerComplete(index, null, null);

			return reslut;
		}		

		return null;


	}

	public MixMessageType Mix()
	{   
		// Checks run in order: base pet, at least one staff, then coins. With 100 coins and a
		// total cost of 150, the result is ERROR_NO_MONEY.
		if( mBaseDinosaurData == null) return MixMessageType.ERROR_BASE_CARD;
		if( mStaffNum <= 0 ) return MixMessageType.ERROR_STAFF;
		if( (int)PlayerDataService.Instance.GetSelfResource( ResourceType.coin) < mTotalPayMoney ) return MixMessageType.ERROR_NO_MONEY;

		// Without a SmartFox service nothing is sent or cleared, but INFO_SUCCESS is still
		// returned.
		if (!SmartFoxService.IsNull())
		{			
			MixerMessageRequest msg = new MixerMessageRequest();
			msg.baseCardId = mBaseDinosaurData.PlayerPetID;
			// The arrays are sized to the occupied-slot count and filled in slot order. Slots [A,
			// null, B, null] give staffID [A, B].
			msg.staffID = new int[mStaffNum];
			msg.staffType = new string[mStaffNum];

			msg.money = mTotalPayMoney;
			mPendingPayMoney = msg.money;

			int count = 0;
			for (int i = 0; i < mStaffCardData.Length; i++)
			{
				if (mStaffCardData[i] != null)
				{
					msg.staffID[count] = mStaffCardData[i].GetPlayerID();
					msg.staffType[count] = mStaffCardData[i].GetDataType();

					if (msg.staffType[count] == "pet")
					{
						// Pet staff are removed from the player's own pet cards before the request
						// is sent.
						PlayerPetService.Instance.RemoveSelfPetCard(msg.staffID[count]);
					}
					else if (msg.staffType[count] == "skill_card")
					{

					}	

					// RemoveStaff lowers mStaffNum and TotalPayMoney as it goes, so both were read
					// into the message before this loop.
					RemoveStaff(i);
					count++;
				}
			}

			NetworkService.Instance.SendServerMessage(msg);
		}

		return MixMessageType.INFO_SUCCESS;
	}
		
	public void OnLoadMixer(Cyterix.CyterixMessageObject mo)
	{
        // The server reply fires after the slots were emptied by Mix, so ConsumeSelfResource works
        // from the amount captured when the request was sent.
        MixerMessageResponse response = mo as MixerMessageResponse;     

        PlayerDataService.Instance.ConsumeSelfResource(ResourceType.coin, mPendingPayMoney);

        // Clears the slots without firing OnSelectMixerComplete, unlike RemoveStaff.
        System.Array.Clear(mStaffCardData, 0, mStaffCardData.Length);
		mStaffNum = 0;
		mTotalPayMoney = 0;

        if (OnMixerComplete != null) OnMixerComplete(response.row);
	}

	public class StaffData
	{		
		int mId ;
		string mType;
		int mMoney;

		PetData mDinoData;
		SkillCardData mSkillData;

		public StaffData(PetData data)
		{
			mId = data.PlayerPetID;  
			mType = "pet";
			mDinoData = data; 
			mSkillData = null;
		}

		public StaffData(SkillCardData data)
		{	
			// The "pet" and "skill_card" tags are the strings Mix compares against to decide how
			// each staff entry is handled.
			mType = "skill_card";
			mDinoData = null; 
			mSkillData = data;
		}

		public int GetPlayerID() { return mId; }
		public string GetDataType() { return mType; }
		public PetData GetDinosaurData() { return mDinoData; }
		public SkillCardData GetSkillData() { return mSkillData; }
		public int GetMoney() { return mMoney; }


	}
}
