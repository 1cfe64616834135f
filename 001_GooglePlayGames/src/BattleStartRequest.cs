/*
 * Starts a battle with battle_friend_id, an is_friend flag and team_id. It is sent as
 * EVENT_BATTLE_START, with its SFSXtType from BattleService.
 */
using Cyterix;

public class BattleStartRequest: CyterixMessageObject
{
    public int battle_friend_id;
    public bool is_friend;
	public int team_id;

    protected override MessageType GetMessageType()
    {
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BATTLE_START);
    }

    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.BattleService);
    }
}
