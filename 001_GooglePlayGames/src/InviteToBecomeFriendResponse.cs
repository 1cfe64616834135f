using Cyterix;

///玩家使用 「邀請碼」送出玩家請求 成功查到人物與定義身分 後，接著使用此功能的Response player uses "invitation code" to send player request successfully search for relevant characters and define identity Then use the Response of this function
public class InviteToBecomeFriendResponse : CyterixMessageObject
{
    /// <summary>
    /// Reply echoing invite_player_id together with an int error_code.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_INVITE_TO_BECOME_FRIEND);
    }
    /// <summary>
    /// The service and event both mirror InviteToBecomeFriendRequest.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerFriendService);
    }
    /// <summary>
    /// The player the invitation was sent to.
    /// </summary>
    public int invite_player_id;
    /// <summary>
    /// The result code.
    /// </summary>
    public int error_code;
}
