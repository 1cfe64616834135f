/*
 * One slice of ranked arena players with the total count, an update time, and the player's own
 * rank out of total_rank. It is tagged EVENT_ARENA_RANK for ArenaService.
 */
using Cyterix;
using UnityEngine;

public class ArenaRankDataResponse : CyterixMessageObject
{
    public ArenaService.ArenaRankPlayer[] arena_players;
    public int total_count;
    public int update_time;
    public int rank;
	public int total_rank;

    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ARENA_RANK);
    }

    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.ArenaService);
    }
}
