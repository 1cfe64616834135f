/*
 * Battle-start reply with an error code and battle_friend_id. Its SFSXtType converts from
 * BattleContentService under EVENT_BATTLE_START.
 */
using Cyterix;

public class BattleStartResponse: CyterixMessageObject
{
    public int error_code;
    public int battle_friend_id;

    protected override MessageType GetMessageType()
    {
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BATTLE_START);
    }

    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.BattleContentService);
    }
}
