/*
 * Arena battle reply carrying an error code, the arena ticket count, an is_stranger flag and a
 * remain_time. It is tagged EVENT_ARENA_BATTLE for ArenaService.
 */
using Cyterix;
using UnityEngine;

public class ArenaBattleResponse : CyterixMessageObject
{
	public int error_code;
    public int arena_ticket;
	public int remain_time; //if you are stranger
	public bool is_stranger;
    protected override MessageType GetMessageType()
    {
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ARENA_BATTLE);
    }

    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.ArenaService);
    }
}
