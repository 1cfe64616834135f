/*
 * Sends player battle history ids, plus ids to skip, as an EVENT_ARENA_BATTLE_MSG request to
 * ArenaService.
 */
using Cyterix;

public class ArenaBattleMsgRequest: CyterixMessageObject
{
	public int [] player_battle_history_ids;
	public int [] skip_ids;


    protected override MessageType GetMessageType()
    {
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ARENA_BATTLE_MSG);
    }

    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.ArenaService);
    }
}
