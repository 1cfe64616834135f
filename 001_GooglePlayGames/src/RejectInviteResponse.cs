using Cyterix;

///回複友人被拒絕邀請 的 回覆訊息 Reply to the rejection of friend's invitation
public class RejectInviteResponse : CyterixMessageObject
{
    /// <summary>
    /// Reply to RejectInviteRequest. error_code is an int.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_REJECT_INVITE);
    }

    /// <summary>
    /// This mirrors the request's service so the reply is paired with it.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerFriendService);
    }
    //玩家 邀請函 總數量 Player's invitations total
    public int total_inviter_count; 
    /// <summary>
    /// The inviter whose invitation was declined.
    /// </summary>
    public int inviter_account_id;
    /// <summary>
    /// 0 is success.
    /// </summary>
    public int error_code;
}
