/*
 * Arena battle-finish reply holding arena points, arena coins, an ArenaRankPlayer opponents array
 * and an error code. It is tagged EVENT_ARENA_BATTLE_FINISH for ArenaService.
 */
using Cyterix;
using UnityEngine;

public class ArenaBattleFinishResponse: CyterixMessageObject 
{
	public int arena_point;
	public int arena_coin;

	public ArenaService.ArenaRankPlayer [] opponents;

	public int error_code;//fail
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ARENA_BATTLE_FINISH);
    }

    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.ArenaService);
    }
}
