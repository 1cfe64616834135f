using Cyterix;

///要求拒絕 好友已發出 的 好友邀請 Request to reject the friend invitation that the friend has sent
public class RejectInviteRequest : CyterixMessageObject
{
    /// <summary>
    /// Declines one invitation. inviter_account_id is the sender's id, the same value accept uses.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_REJECT_INVITE);
    }
    /// <summary>
    /// This shares the friend service with accept; only the event tells them apart.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerFriendService);
    }
    //玩家 拒絕 好友已發出 的 好友邀請，此參數為 =對方好友訊息裡的account_id Player rejects friend invitation sent by friend, this parameter is = account_id in friend's message
    public int inviter_account_id;
}
