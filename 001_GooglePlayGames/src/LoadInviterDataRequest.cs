/*
 * Fieldless request for invitation data, sent as EVENT_LOAD_INVITER_DATA to PlayerFriendService
 * and matching LoadInviterDataResponse's type and routing.
 */
using Cyterix;

///送出指定玩家邀請資訊請求 Send specified player invitation information request
public class LoadInviterDataRequest : CyterixMessageObject
{
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_INVITER_DATA);
    }
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerFriendService);
    }
}
