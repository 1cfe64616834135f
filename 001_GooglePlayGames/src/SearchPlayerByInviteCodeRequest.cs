using Cyterix;

//玩家 根據「邀請碼」去 搜尋 相關玩家 Player searches for relevant players based on the "invitation code"
public class SearchPlayerByInviteCodeRequest : CyterixMessageObject
{
    /// <summary>
    /// Looks up a player by invitation code. It is sent on the invite code service, not the friend
    /// service.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_SEARCH_PLAYER_BY_INVITE_CODE);
    }
    /// <summary>
    /// The follow-up InviteToBecomeFriendRequest goes on the friend service instead.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.InviteCodeService);
    }

    //玩家輸入的「邀請碼」 "Invite Code" entered by the player
    public string player_inviter_code;
}
