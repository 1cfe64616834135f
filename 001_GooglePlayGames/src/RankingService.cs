/*
 * Fetches ranking lists from the server and caches them per ranking type. OnInit registers
 * OnRankingList with SmartFoxService for RankingList messages. AskRankingList sends a request
 * through NetworkService. The reply arrives in OnRankingList, which hides the waiting box, copies
 * the players into the Ranking grid and stores the player's own rank. It then fires
 * OnRankingListFinish so listeners can read Ranking and SelfRank.
 */
using UnityEngine;
using Cyterix;

public class RankingService : Cyterix.InstanceService<RankingService> {
	public delegate void OnRankingListFinishFunPtr();
	public OnRankingListFinishFunPtr OnRankingListFinish;
	public class RankingListItem
	{
		public int rank;
		public int account_id;
		public string game_id;
		public int win;
		public int lose;
		public int pet_count;
		public System.DateTime last_win;
		public int pet_id;
		public int level;
	}

	/// <summary>
	/// The first index is the RankingType value and the second is the position taken from the
	/// request's start..end range, so both must stay within 0–3 and 0–99.
	/// </summary>
	public RankingListItem[,] Ranking = new RankingListItem[4, 100];
	public int[] SelfRank = new int[4];

	protected override void OnConstructor()
	{
		for (int i = 0; i< 4 ; i++)
		for (int k = 0; k < 100; k++)
			Ranking[i,k] = new RankingListItem();
	}

	protected override void OnInit ()
	{
		// If SmartFoxService does not exist at init, no handler is registered and replies never
		// reach OnRankingList.
		if(!InstanceService<Cyterix.SmartFoxService>.IsNull())
			InstanceService<Cyterix.SmartFoxService>.Instance.RegisterMessageHandler(CyterixConvert.ConvertCustomEnum<Cyterix.MessageType>(CustomMessageType.RankingList), new Cyterix.SmartFoxService.OnReceiveFunPtr(OnRankingList));
	}

	void OnRankingList(CyterixMessageObject mo)
	{
		InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
		RankingListResponse response = (RankingListResponse)mo;
		MonoBehaviour.print("response.players.Length: " + response.players.Length);

		// The loop stops at response.end or when the players array runs out. For example, start
		// 10, end 19 and 5 players fill slots 10 to 14.
		for (int i = response.start; i <= response.end && (i - response.start) < response.players.Length; i++) 
		{			
			Ranking[response.type, i] = response.players[i - response.start];
		} 

		// A self_rank of zero or below keeps the rank stored earlier for that type.
		if (response.self_rank > 0) 
			SelfRank[response.type] = response.self_rank;
		MonoBehaviour.print("end");

		if (OnRankingListFinish != null)
			OnRankingListFinish();
	}
	
	public void AskRankingList(RankingType type, int start , int end, bool get_self_rank)
	{
		RankingListRequest request = new RankingListRequest();
		Debug.Log ("RankingService - AskRankingList - type: " + type);
		request.type = (int)type;
		request.start = start;
		request.end = end;
		request.get_self_rank = get_self_rank;		
		NetworkService.Instance.SendServerMessage(request, true, false);
	}
	
	public int GetSelfRank(RankingType type)
	{
		// Returns 0 until a reply with a positive self_rank has arrived for this type.
		return SelfRank[(int)type];
	}
}
