/*
 * Reports an arena battle outcome with a win flag, a log comment and a give-up flag that defaults
 * to false. It is tagged EVENT_ARENA_BATTLE_FINISH for ArenaService.
 */
using Cyterix;

public class ArenaBattleFinishRequest: CyterixMessageObject
{
	public bool is_win;
	public string log_comment; //for UI7 opponent_add and opponent_name
	public bool is_giveup = false; //add for cheat button

	
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ARENA_BATTLE_FINISH);
    }	
	
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.ArenaService);
    }
}
