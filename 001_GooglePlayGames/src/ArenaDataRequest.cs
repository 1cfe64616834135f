/*
 * Three flags ask for opponents, the arena team and battle messages in an EVENT_ARENA request to
 * ArenaService.
 */
using Cyterix;

public class ArenaDataRequest: CyterixMessageObject
{
	public bool get_opponent;
	public bool get_arena_team;
	public bool get_battle_msg;

	
    protected override MessageType GetMessageType()
    {
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ARENA);
    }

    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.ArenaService);
    }
}
