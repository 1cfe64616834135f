/*
 * Reports a lost battle with the friend account id, a log comment and a give-up flag that defaults
 * to false. It is tagged EVENT_BATTLE_FAILED for BattleService.
 */
using Cyterix;

public class BattleFailedRequest: CyterixMessageObject
{
	public int	friend_account_id;
    public string log_comment;
    public bool is_giveup = false; //add for cheat button
    protected override MessageType GetMessageType()
    {
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BATTLE_FAILED);
    }

    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.BattleService);
    }
}
