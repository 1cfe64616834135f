/*
 * Returns player_battle_history rows together with BattleMsgPlayer entries, using the same
 * EVENT_ARENA_BATTLE_MSG and ArenaService pair as its request.
 */
using Cyterix;
using UnityEngine;

public class ArenaBattleMsgResponse: CyterixMessageObject
{
	public ArenaService.BattleMsgPlayer[] history_players;
	public player_battle_history.row[] historys;

    protected override MessageType GetMessageType()
    {
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ARENA_BATTLE_MSG);
    }

    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.ArenaService);
    }
}
