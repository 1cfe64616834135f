/*
 * Holds the player's arena state: the arena ticket resource, the battle history messages and the
 * rank reward table rows. OnConstructor caches the ticket resource and two point values from
 * configuration. OnInit sends the arena data request, and OnArenaDataResponse stores the history
 * and sets IsReady. GetOtherBattleMsg then fetches the remaining histories in batches and appends
 * them to the same message data. Rank reward rows are sorted, given display text once per group,
 * and cached; the self-rank queries turn percent tiers into absolute ranks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ArenaDataService : Cyterix.InstanceService<ArenaDataService>
{
	/// <summary>
	/// Orders reward rows by ascending id; if either row is not a rank_reward.row, the pair
	/// compares equal.
	/// </summary>
	private class ComparerByRankRewardId : IComparer<Cyterix.TableService.TableRow>
	{
		public static readonly ComparerByRankRewardId Instance = new ComparerByRankRewardId();

		public ComparerByRankRewardId()
		{

		}

		public int Compare(Cyterix.TableService.TableRow x, Cyterix.TableService.TableRow y)
		{
			rank_reward.row r1 = x as rank_reward.row;
			rank_reward.row r2 = y as rank_reward.row;
			if (r1 != null && r2 != null)
			{
				return r1.id.CompareTo(r2.id);
			}
			return 0;
		}
	}

	private PlayerResource mPlayerResource;
	private bool mIsReady = false;

	private ArenaService.OpponentData mSelectedOpponent;

	private ArenaService.BattleMsgData mBattleMsgData;
	private int mBattleMsgWinPoint;
	private int mBattleMsgLosePoint;

	/// <summary>
	/// Keyed by reward group id; each group is built once by GetRankRewards(int) and then served
	/// from here.
	/// </summary>
	private readonly CyterixSTL.Dictionary<int, rank_reward.row[]> mRankRewardMap = new CyterixSTL.Dictionary<int, rank_reward.row[]>();

	public ArenaDataService() { }

	public int MaxArenaTicket
	{
		get
		{
			if (mPlayerResource == null)
				return 0;

			return mPlayerResource.MaxValue;
		}
	}

	public int ArenaTicket
	{
		get
		{
			if (mPlayerResource == null)
				return 0;

			return mPlayerResource.Value;
		}
	}

	public bool IsReady => mIsReady;

	public ArenaService.OpponentData SelectedOpponent
	{
		get { return mSelectedOpponent;	}
		set	{ mSelectedOpponent = value; }
	}

	public bool HasBattleMessage => BattleMessage != null;

	public ArenaService.BattleMsgData BattleMessage => mBattleMsgData;

	/// <summary>
	/// Self rank as a fraction of total rank, measured past the last fixed-rank tier. With a last
	/// fixed ranking of 10, TotalRank 100 and SelfRank 30, the result is 0.3 - 0.1 = 0.2; a rank
	/// inside the fixed tiers clamps to 0.
	/// </summary>
	public float SelfRankPercent
	{
		get
		{
			rank_reward.row row1 = GetLastRankingRow();
			int min = row1 == null ? 0 : row1.ranking;
			float max = Cyterix.InstanceService<ArenaService>.Instance.TotalRank;
			return Mathf.Max(0, Cyterix.InstanceService<ArenaService>.Instance.SelfRank / max - (min / max));
		}
	}

	public int SelfArenaPoint { get { return Cyterix.InstanceService<PlayerDataService>.Instance.SelfPlayerData.ArenaPoint; } }

	public int WinCount { get { return Cyterix.InstanceService<PlayerDataService>.Instance.SelfPlayerData.ArenaWinCount; } }

	public int LoseCount { get { return Cyterix.InstanceService<PlayerDataService>.Instance.SelfPlayerData.ArenaLoseCount; } }

	public int CWinCount { get { return Cyterix.InstanceService<PlayerDataService>.Instance.SelfPlayerData.ArenaCWinCount; } }

	public int BattleMsgWinPoint => mBattleMsgWinPoint;

	public int BattleMsgLosePoint => mBattleMsgLosePoint;

    protected override void OnConstructor()
    {
		mPlayerResource = Cyterix.InstanceService<PlayerDataService>.Instance.GetPlayerResource(ResourceType.arena_ticket);
		mBattleMsgWinPoint = Cyterix.Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Opponent_AP_For_Player_Lose);
		mBattleMsgLosePoint = Cyterix.Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Opponent_AP_For_Player_Win);
	}

	protected override void OnInit()
    {
		// A true return means a request is pending, so readiness waits for OnArenaDataResponse; a
		// false return marks the service ready at once.
		mIsReady = !Cyterix.InstanceService<ArenaService>.Instance.SendGetArenaData(OnArenaDataResponse);
    }

	private void OnArenaDataResponse(Cyterix.CyterixMessageObject mo)
	{
		ArenaDataResponse response = (ArenaDataResponse)mo;

		SetBattleMsg(response);

		mIsReady = true;
	}

	private void SetBattleMsg(ArenaDataResponse response)
	{
		// An empty history leaves any earlier message data in place.
		if (response.historys == null || response.historys.Length == 0)
			return;

		mBattleMsgData = new ArenaService.BattleMsgData(response);
	}

	/// <summary>
	/// Splits the pending history ids into a batch of the configured size to request and the rest
	/// to keep. With 7 ids and a batch of 5, five are sent and two kept; with 3 ids, otherCount is
	/// -2, so all three are sent and none kept.
	/// </summary>
	public void GetOtherBattleMsg()
	{
		if (mBattleMsgData == null)
			return;

		if (mBattleMsgData.HasOtherMsg)
		{
			int sendcnt = Cyterix.Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Battle_Message_Download_Count);

			int[] ids = mBattleMsgData.BattleHistoryIds;
			int otherCount = ids.Length - sendcnt;

			int[] others = new int[otherCount > 0 ? otherCount : 0];

			otherCount = otherCount < 0 ? sendcnt + otherCount : sendcnt;
			int[] sends = new int[otherCount];

			int idx = 0;
			foreach(int id in ids)
			{
				if (idx < sendcnt)
					sends[idx] = id;
				else
					others[idx - sendcnt] = id;

				++idx;
			}

			// The kept ids are stored before the request, so the next call continues with the next
			// batch.
			mBattleMsgData.BattleHistoryIds = others;

			Cyterix.InstanceService<ArenaService>.Instance.GetOtherBattleMsg(sends, mBattleMsgData.GetPlayerIds(), OnBattleMessageResponse);
		}
	}

	private void OnBattleMessageResponse(Cyterix.CyterixMessageObject mo)
	{
		ArenaBattleMsgResponse response = (ArenaBattleMsgResponse)mo;

		// Results are appended, so histories from several batches accumulate in one list.
		if (response.historys != null)
			mBattleMsgData.Historys.AddRange(response.historys);

		if (response.history_players != null)
			mBattleMsgData.Players.AddRange(response.history_players);
	}

	public rank_reward.row[] GetRankRewards()
	{
		int group_id = Cyterix.Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Rank_Reward_Group_Id);

		return GetRankRewards(group_id);
	}

	/// <summary>
	/// Rows are sorted by id and given display text. The first row shows a single rank. A percent
	/// row shows a range from the previous row's ranking, using the per-range format when that row
	/// was also a percent row. Other rows show a single rank. The text is written onto the table's
	/// row objects, and the result is cached per group.
	/// </summary>
	public rank_reward.row[] GetRankRewards(int group_id)
	{
		if (mRankRewardMap.ContainsKey(group_id))
			return mRankRewardMap[group_id];

		Cyterix.TableService.Table table = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(rank_reward));

		CyterixSTL.List<Cyterix.TableService.TableRow> rows = table.GetCategory(group_id);

		rows.Sort(ComparerByRankRewardId.Instance);

		int rowcount = rows.Count;

		rank_reward.row[] rankrows = new rank_reward.row[rowcount];

		rank_reward.row prevrow = null;

		string textfor_value = Cyterix.Singleton<Cyterix.TextService>.Instance.GetText(TextConfig.ArenaRankRewardFirst);
		string textfor_range = Cyterix.Singleton<Cyterix.TextService>.Instance.GetText(TextConfig.ArenaRankRewardSecond);
		string textfor_per_range = Cyterix.Singleton<Cyterix.TextService>.Instance.GetText(TextConfig.ArenaRankRewardOther);

		for (int i = 0; i < rowcount; ++i)
		{
			rank_reward.row r = rows[i] as rank_reward.row;
			// A row that fails the cast leaves a null entry, and prevrow keeps pointing at the
			// last valid row.
			if (r == null)
				continue;

			if (i == 0)
			{
				r.Text = CyterixConvert.StringFormat(textfor_value, r.ranking);
			}
			else if (prevrow != null)
			{
				if(r.is_percent)
				{
					string format = prevrow.is_percent ? textfor_per_range : textfor_range; 
					r.Text = CyterixConvert.StringFormat(format, prevrow.ranking, r.ranking);
				}
				else
				{
					r.Text = CyterixConvert.StringFormat(textfor_value, r.ranking);
				}
			}

			rankrows[i] = r;
			
			prevrow = r;
		}

		mRankRewardMap.Add(group_id, rankrows, -1);
		return rankrows;
	}

	/// <summary>
	/// Percent rows become absolute ranks after the fixed tiers: floor(ranking × TotalRank / 100) +
	/// last fixed ranking. With TotalRank 1000, a 5% row and a last fixed ranking of 10, the bound
	/// is 60. Returns the first row whose bound is at least SelfRank, or null.
	/// </summary>
	public rank_reward.row GetRankReward()
	{
		rank_reward.row[] rows = GetRankRewards();
		rank_reward.row lastrow = GetLastRankingRow(rows);

		for (int i = 0, max = rows.Length; i < max; ++i)
		{
			rank_reward.row r = rows[i];

			int ranking = r.is_percent ? 
				Mathf.FloorToInt(r.ranking * Cyterix.InstanceService<ArenaService>.Instance.TotalRank * 0.01f) + (lastrow == null ? 0 : lastrow.ranking) : r.ranking;

			if (Cyterix.InstanceService<ArenaService>.Instance.SelfRank <= ranking)
			{
				return r;
			}
		}
		return null;
	}

	private rank_reward.row GetLastRankingRow()
	{
		return GetLastRankingRow(GetRankRewards());
	}

	/// <summary>
	/// Returns the last row before the first percent row; returns null if the array is null or the
	/// first row is a percent row.
	/// </summary>
	private rank_reward.row GetLastRankingRow(rank_reward.row[] rows)
	{
		if (rows == null)
			return null;

		rank_reward.row rank = null;

		for (int i = 0, max = rows.Length; i < max; ++i)
		{
			if (rows[i].is_percent)
			{
				break;
			}
			rank = rows[i];
		}
		return rank;
	}

	public string GetArenaTicketRemainTime()
	{
		// Returns an empty string when no ticket resource was found.
		if (mPlayerResource == null)
			return string.Empty;

		return NameConvention.GetCountdownTimerString(mPlayerResource.RemainTime);
	}
}
