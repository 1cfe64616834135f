/*
 * Asks for an arena battle against opponent_id using team_id. It is tagged EVENT_ARENA_BATTLE for
 * ArenaService.
 */
using Cyterix;

public class ArenaBattleRequest: CyterixMessageObject
{
	public int opponent_id;
	public int team_id;

    protected override MessageType GetMessageType()
    {
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ARENA_BATTLE);
    }	
	
    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.ArenaService);
    }
}
