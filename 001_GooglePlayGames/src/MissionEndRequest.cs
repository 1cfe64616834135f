/*
 * Ends a mission with battle_friend_id, the count of the player's own pets that died, and a log
 * comment. It is tagged EVENT_MISSION_END for BattleService.
 */
using Cyterix;

public class MissionEndRequest: CyterixMessageObject
{
	public int battle_friend_id;
    public int battle_self_pet_die_count;
	public string log_comment;

    protected override MessageType GetMessageType()
    {
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_MISSION_END);
    }

    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.BattleService);
    }
}
