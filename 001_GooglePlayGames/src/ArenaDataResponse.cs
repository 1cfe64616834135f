/*
 * Arena snapshot for EVENT_ARENA from ArenaService. It holds points, rank out of total_rank, arena
 * start and end times, an update time, opponents, battle history rows with their players and ids,
 * win, lose and point tallies, and the arena team row.
 */
using Cyterix;
using UnityEngine;

public class ArenaDataResponse : CyterixMessageObject
{
	public int arena_point;
    public int rank;
	public int total_rank;
    public int arena_start_time;
    public int arena_end_time;
	
	public int update_time;
    public ArenaService.ArenaRankPlayer[] opponents;
	
	public player_battle_history.row[] historys;
	public ArenaService.BattleMsgPlayer[] history_players;//opponent player info;
	
	public int battle_msg_win;
	public int battle_msg_lose;
    public int battle_msg_point;
	
	public int[] player_battle_history_ids; //player battle ids
	
    public player_pet_team.row arena_team;
	
    protected override MessageType GetMessageType()
    {
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ARENA);
    }

    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.ArenaService);
    }
}
