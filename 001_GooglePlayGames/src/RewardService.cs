/*
 * Builds the reward lists shown for missions and grants rewards to the player services.
 * GetBattleBonusReward sorts the visible mission_reward rows of a reward id into four cached
 * dictionaries: gem, pet-like, other resources and everything else. GetStageReward reads only
 * those caches, so it finds entries only after a bonus lookup has filled them. Both return
 * six-slot arrays filled in the order gem, pet, others, resources. GiveItem routes rewards to the
 * pet, item and player-data services and flags pet overflow. ShowOverMaxResourceMsg later shows
 * the pending over-limit warnings one box at a time.
 */
using System;
using Cyterix;
using UnityEngine;
using CyterixSTL;

public class RewardService : InstanceService<RewardService>
{	
	public class Reward
	{
		public ItemType reward_type;
		public int reward_value;
		public int reward_count;
		
		/// <summary>
		/// Chooses a row lookup by reward_type. Any type other than pet or resource gives null.
		/// </summary>
		public Cyterix.TableService.TableRow GetRelativeData()
		{
			switch(this.reward_type)
			{
			case ItemType.pet:
				return this.GetPetData();
				
			case ItemType.resource:
				return this.GetResourceData();
				
			default:
				return null;
			}
		}
		
		private player_pet.row GetPetData()
		{
			return null;
		}
		
		private resource.row GetResourceData()
		{
			return null;
		}
		
		private Cyterix.TableService.TableRow GetMaterialData()
		{
			return null;
		}
	}
	
	/// <summary>
	/// Size of every array returned by GetBattleBonusReward and GetStageReward. Slots left unused
	/// stay null.
	/// </summary>
	private const int mRewardNumber = 6;
	
	/// <summary>
	/// Set by GiveItem when fewer pet rows than pets were granted. Cleared by
	/// ShowOverMaxResourceMsg once its warning is shown.
	/// </summary>
	private bool mShowPetReachMax = false;
	
	private Cyterix.TableService.Table mMissionRewardTable;
	
	/// <summary>
	/// Each dictionary holds lists of mission_reward rows stored under the row's group_id and kept
	/// sorted by ref_id. The lookups read them back using a reward id as the key.
	/// </summary>
	private Dictionary<int, List<mission_reward.row>> mGemRewardDict;
	private Dictionary<int, List<mission_reward.row>> mPetRewardDict;
	private Dictionary<int, List<mission_reward.row>> mResourceRewardDict;
	private Dictionary<int, List<mission_reward.row>> mOthersRewardDict;
	
	/// <summary>
	/// Filled by callers through the property and emptied by ShowOverMaxResourceMsg after it is
	/// displayed.
	/// </summary>
	private string mResourceReachMaxString = string.Empty;
	public string ResourceReachMaxString 
	{ 
		get {return mResourceReachMaxString;}
		set {mResourceReachMaxString = value;} 
	}
	
	private string mResourceReachMaxAndSendLetterString = string.Empty;
	public string ResourceReachMaxAndSendLetterString 
	{ 
		get{return mResourceReachMaxAndSendLetterString;}
		set{mResourceReachMaxAndSendLetterString = value;} 
	}
	
	public bool ShowPetReachMax 
	{ 
		get{return mShowPetReachMax;}
		set{mShowPetReachMax = value;} 
	}

	protected override void OnInit()
	{
		// The dictionaries exist only after OnInit, so the reward lookups must not run before it.
		mGemRewardDict = new Dictionary<int, List<mission_reward.row>>();
		mPetRewardDict = new Dictionary<int, List<mission_reward.row>>();
		mResourceRewardDict = new Dictionary<int, List<mission_reward.row>>();
		mOthersRewardDict =  new Dictionary<int, List<mission_reward.row>>();
	}

	public void OnLoadRankingReward(CyterixMessageObject mo)
	{	
	}
	
	// 發獎勵
	public void GiveItem(params RewardInfo[] reward_infos)
	{
		// Pets are granted one per unit, each with its own table row. If count is 3 but only 2
		// rows exist, two pets are added and mShowPetReachMax is set. Coin and resource rewards
		// pass no row. Other types pass the first row, or null if there is none.
		for (int i = 0; i < reward_infos.Length; i++)
		{
			if(reward_infos[i].type == ItemType.pet)
			{
				for (int count = 0; count < reward_infos[i].count; count++)
				{
					if(count < reward_infos[i].table_info.GetTableRows().Count)
					{
						GiveItem(reward_infos[i].type, reward_infos[i].ref_id, 1, reward_infos[i].table_info.GetTableRows()[count]);
					} 
					
				}
				
				if (reward_infos[i].table_info.GetTableRows().Count < reward_infos[i].count) 
					mShowPetReachMax = true;
			}
			else if (reward_infos[i].type == ItemType.coin || 
			         reward_infos[i].type == ItemType.resource)
			{
				GiveItem(reward_infos[i].type, reward_infos[i].ref_id, reward_infos[i].count, null);
			}
			else
			{
				GiveItem(reward_infos[i].type, reward_infos[i].ref_id, reward_infos[i].count, (reward_infos[i].table_info.GetTableRows().Count > 0) ? reward_infos[i].table_info.GetTableRows()[0] : null);
			}
		}
	}
	
	public void GiveItem(ItemType type, int ref_id, int count, Cyterix.TableService.TableRow ref_row)
	{
		CyterixDebug.Log(CyterixDebug.Type.Player, CyterixDebug.Level.High, "RewardService : GiveItem => type = " + type + " ref_id = " + ref_id + " count = " + count + " ref_row = " + ref_row);
		
		// Gashapon and any type not listed here grant nothing.
		switch (type)
		{
		case ItemType.pet:
			player_pet.row pet_row = ref_row as player_pet.row;
			if (pet_row != null)
			{
				InstanceService<PlayerPetService>.Instance.AddPet(pet_row);
				InstanceService<PlayerPetService>.Instance.AddNewPetId(pet_row.pet_id);
			}
			break;
		case ItemType.resource:
			InstanceService<PlayerDataService>.Instance.AddSelfResource((ResourceType)ref_id, count);
			break;
        case ItemType.equip:
        case ItemType.train:
        case ItemType.tame:
        case ItemType.fighting:
			player_item.row item_row = ref_row as player_item.row;
			// With no item row, the item is added with id -1 and count 0.
			int player_item_id = (item_row == null) ? -1 : item_row.id;
			int player_item_count = (item_row == null) ? 0 : item_row.count;
			InstanceService<PlayerItemService>.Instance.AddPlayerItem(player_item_id, type, ref_id, player_item_count);
			break;
        case ItemType.gashapon:
            break;
		case ItemType.coin:
			InstanceService<PlayerDataService>.Instance.AddSelfResource(ResourceType.coin, count);
			break;
		}
	}

	/// <summary>
	/// Pet-like types are answered by PetService. The table types are looked up by rewardId, and
	/// ItemType.none returns null.
	/// </summary>
	public IItem GetRewardInfo(ItemType rewardType, int rewardId)
	{
		Cyterix.TableService.Table rewardTable = null;
		
		switch(rewardType)
		{
		case ItemType.pet:
		case ItemType.m_chase:
		case ItemType.mb_tame:
			return PetService.Instance.GetPetTableRow(rewardId);		
		case ItemType.resource:
			rewardTable = InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(resource));
			break;
        case ItemType.equip:
			rewardTable = InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(item_equip));
			break;
        case ItemType.fighting:
			rewardTable = InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(item_fighting));
			break;
        case ItemType.tame:
			rewardTable = InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(item_tame));
			break;
		case ItemType.train:
			rewardTable = InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(item_train));
			break;
		case ItemType.none:
			return null;
		}
		// The cast with as gives null when the row is missing or is not an IItem.
		return rewardTable.Find(rewardId) as IItem;
	}

	public RewardInfo[] GetBattleBonusReward(mission.row missionRow)
	{
		// put value into dict 
		if (!mResourceRewardDict.ContainsKey(missionRow.reward_id))
		{
			Cyterix.TableService.Table rewardTable = InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(mission_reward)); 
			List<Cyterix.TableService.TableRow> rowList = rewardTable.GetCategory(missionRow.reward_id);
			foreach(mission_reward.row row in rowList)
			{
				// Hidden rows and star rewards never enter the caches.
				if (row.is_show == 0)
					continue;
				
				if (row.type == MissionRewardType.star_reward)
					continue;
				
				// m_chase, mb_tame and pet go to the pet cache. Gem resources and other resources
				// are split apart, and everything else goes to the others cache.
				if (row.item_type == ItemType.m_chase || row.item_type == ItemType.mb_tame || row.item_type == ItemType.pet)
				{
					PutRewardDictKeyValue(mPetRewardDict, row);
				}
				else if (row.item_type == ItemType.resource)
				{
					if (row.ref_id == (int)ResourceType.gem)
						PutRewardDictKeyValue(mGemRewardDict, row);
					else
						PutRewardDictKeyValue(mResourceRewardDict, row);
				}
				else
				{
					PutRewardDictKeyValue(mOthersRewardDict, row);
				}
				
				// Each list is re-sorted after every insert, so every group list stays ordered by
				// ascending ref_id.
				RewardItemComparer comparer = new RewardItemComparer();
				if (mPetRewardDict.ContainsKey(row.group_id))
				{
					mPetRewardDict[row.group_id].Sort(comparer);
				}
				if (mResourceRewardDict.ContainsKey(row.group_id))
				{
					mResourceRewardDict[row.group_id].Sort(comparer);
				}
				if (mOthersRewardDict.ContainsKey(row.group_id))
				{
					mOthersRewardDict[row.group_id].Sort(comparer);
				}
			}
		}
		
		bool hasTrace = false;
		// Walks the chain of mission events after this mission. hasTrace becomes true only if some
		// event in the chain is a Chase, which lets m_chase rewards show.
		mission_event.row missionEventRow = Singleton<MissionEventService>.Instance.GetNextMissionEvent(missionRow);
		while(missionEventRow != null)
		{
			if (missionEventRow.type == MissionEventType.Chase)
			{
				hasTrace = true;
				break;
			}
			
			missionEventRow = Singleton<MissionEventService>.Instance.GetNextMissionEvent(missionEventRow);
		}
		
		// The caches are consulted in a fixed priority, gem, pet, others, then resources, so
		// earlier categories win when all six slots fill.
		RewardInfo[] rewardReturn = new RewardInfo[mRewardNumber];
		int count = 0;
		if (mGemRewardDict.ContainsKey(missionRow.reward_id))
		{
			SetShowRewardInfoData(ref count, ref rewardReturn, mGemRewardDict[missionRow.reward_id], MissionRewardType.bonus_reward, hasTrace);
		}
		if (mPetRewardDict.ContainsKey(missionRow.reward_id))
		{
			SetShowRewardInfoData(ref count, ref rewardReturn, mPetRewardDict[missionRow.reward_id], MissionRewardType.bonus_reward, hasTrace);
		}
		if (mOthersRewardDict.ContainsKey(missionRow.reward_id))
		{
			SetShowRewardInfoData(ref count, ref rewardReturn, mOthersRewardDict[missionRow.reward_id], MissionRewardType.bonus_reward, hasTrace);
		}
		if (mResourceRewardDict.ContainsKey(missionRow.reward_id))
		{
			SetShowRewardInfoData(ref count, ref rewardReturn, mResourceRewardDict[missionRow.reward_id], MissionRewardType.bonus_reward, hasTrace);
		}
		
		return rewardReturn;
	}
	
	public RewardInfo[] GetStageReward(int reward_id)
	{
		RewardInfo[] rewardReturn = new RewardInfo[mRewardNumber];
		int count = 0;
		if (mGemRewardDict.ContainsKey(reward_id))
		{
			SetShowRewardInfoData(ref count, ref rewardReturn, mGemRewardDict[reward_id], MissionRewardType.stage_reward);
		}
		if (mPetRewardDict.ContainsKey(reward_id))
		{
			SetShowRewardInfoData(ref count, ref rewardReturn, mPetRewardDict[reward_id], MissionRewardType.stage_reward);
		}
		if (mOthersRewardDict.ContainsKey(reward_id))
		{
			SetShowRewardInfoData(ref count, ref rewardReturn, mOthersRewardDict[reward_id], MissionRewardType.stage_reward);
		}
		if (mResourceRewardDict.ContainsKey(reward_id))
		{
			SetShowRewardInfoData(ref count, ref rewardReturn, mResourceRewardDict[reward_id], MissionRewardType.stage_reward);
		}
		return rewardReturn;
	}
	
	/// <summary>
	/// Appends rows of the requested reward type starting at slot count, and advances count through
	/// ref, so successive calls continue where the last stopped. It returns at once when the array
	/// is already full.
	/// </summary>
	private void SetShowRewardInfoData(ref int count, ref RewardInfo[] rewardInfoArray, List<mission_reward.row> rewardList, MissionRewardType type, bool hasTrace = false)
	{
		if (count >= mRewardNumber)
			return;
		for (int i = 0; i < rewardList.Count; i++)
		{
			if (rewardList[i].type == type)
			{
				// Stage rewards never list m_chase or mb_tame. A bonus reward lists m_chase only
				// when hasTrace is true, while mb_tame always passes.
				if (rewardList[i].item_type == ItemType.m_chase
				    || rewardList[i].item_type == ItemType.mb_tame)
				{
					if (type == MissionRewardType.stage_reward)
						continue;
					if (type == MissionRewardType.bonus_reward && rewardList[i].item_type == ItemType.m_chase
					    && hasTrace == false)
						continue;
				}
				
				RewardInfo info = new RewardInfo();
				info.ref_id = rewardList[i].ref_id;
				info.type = rewardList[i].item_type;
				info.count = rewardList[i].count;
				rewardInfoArray[count] = info;
				count += 1;
				
				// For example, with count at 5 the next matching row fills slot 5, count becomes
				// 6, and the loop ends.
				if (count >= rewardInfoArray.Length)
					break;
			}
		}
	}
	
	/// <summary>
	/// Adds the row to its group_id list, creating the list on first use. A row already in the list
	/// is not added again.
	/// </summary>
	private void PutRewardDictKeyValue(Dictionary<int, List<mission_reward.row>> dict, mission_reward.row row)
	{
		if (dict.ContainsKey(row.group_id))
		{
			if (!dict[row.group_id].Contains(row))
			{
				dict[row.group_id].Add(row);
			}
		}
		else
		{
			List<mission_reward.row> rewardRowList = new List<mission_reward.row>();
			rewardRowList.Add(row);
			dict.Add(row.group_id, rewardRowList);
		}
	}
	
	/// <summary>
	/// With no callback given, each box's callback calls this method again, so dismissing one
	/// warning shows the next pending one. Pet overflow comes first, then resources sent to the
	/// mailbox, then the reach-limit text. Each flag or string is cleared before its box is shown,
	/// so the chain ends when nothing is pending.
	/// </summary>
	public void ShowOverMaxResourceMsg(GameMessageBox.OnGameMessageBoxButtonClickFunPtr callBack = null )
	{
		if (callBack == null)
		{
			callBack = delegate {
				ShowOverMaxResourceMsg();
			};
		}
		if (mShowPetReachMax)
		{
			mShowPetReachMax = false;
			InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.PetBackpackSpaceNotEnough), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, callBack);
		}
		else if (ResourceReachMaxAndSendLetterString.Length > 0)
		{
			string over_resource_send_to_mail = string.Format(Singleton<TextService>.Instance.GetText(TextConfig.OverLimitResourceWillSendToMailBox), ResourceReachMaxAndSendLetterString);
			ResourceReachMaxAndSendLetterString = string.Empty;
			InstanceService<GameMessageBox>.Instance.Show(over_resource_send_to_mail, GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, callBack);
		}
		else if (ResourceReachMaxString.Length > 0)
		{
			string over_resource = string.Format(Singleton<TextService>.Instance.GetText(TextConfig.ReachLimit), ResourceReachMaxString);
			ResourceReachMaxString = string.Empty;
			InstanceService<GameMessageBox>.Instance.Show(over_resource, GameMessageBox.Type.ok, GameMessageBox.SkinType.warning, callBack);
		}
	}
}

public class RewardItemComparer : System.Collections.Generic.IComparer<mission_reward.row>
{
	public int Compare(mission_reward.row a, mission_reward.row b)
	{
		// Orders rows by ascending ref_id. Rows with equal ref_id compare as 0, and List.Sort may
		// then leave them in any order.
		if (a.ref_id < b.ref_id) return -1;
		else if (a.ref_id > b.ref_id) return 1;
		else return 0;
	}
}
