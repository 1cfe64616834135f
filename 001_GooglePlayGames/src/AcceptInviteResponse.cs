using Cyterix;

///回複友人被同意邀請 Reply to the invitation that friends are accepted
public class AcceptInviteResponse : CyterixMessageObject
{
    /// <summary>
    /// Reply to AcceptInviteRequest, with updated invite and friend totals and the new friend's
    /// abilities.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ACCEPT_INVITE);
    }
    /// <summary>
    /// error_code is a string here, unlike the int used in RejectInviteResponse.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerFriendService);
    }

    //玩家已同意 的 好友已發出 的 好友邀請，此參數為 =對方好友訊息裡的account_id The player has agreed that the friend has sent the friend invitation, this parameter is = account_id in the friend's message
    public int inviter_account_id;
    //玩家 新的邀請函 以及 新的好友 總數量 Player new invitation letter and total number of new friends
    public int total_inviter_count;
    /// <summary>
    /// The friend total after the accepted invite is added.
    /// </summary>
    public int total_friend_count;
    //typeOfPlayerFriendResIsNG
    public string error_code;
    //是否可帶至作戰
    public bool can_bring_to_battle;
    //是否可贈送
    public bool can_send_gift;
}
