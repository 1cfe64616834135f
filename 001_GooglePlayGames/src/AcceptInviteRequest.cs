using Cyterix;

///請求同意朋友的好友邀請（單一個） Request to accept a friend invitation (single one)
public class AcceptInviteRequest : CyterixMessageObject
{
    /// <summary>
    /// Accepts one invitation. inviter_account_id is the sender's account_id as taken from the
    /// invitation entry.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ACCEPT_INVITE);
    }
    /// <summary>
    /// The same service as reject, so only the event separates accept from reject.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerFriendService);
    }

    //玩家已同意 的 好友已發出 的 的好友邀請，此參數為 =對方好友訊息裡的account_id The player has agreed that the friend who has sent the friend invitation has the account_id in the friend's message
    public int inviter_account_id;
}
