using Cyterix;

///玩家取得自己的「邀請碼」後可以送出輸入邀請碼的請求 player can make a request to enter an invitation code after obtaining his own “invitation code”
public class SendInviteCodeRequest : CyterixMessageObject
{
    /// <summary>
    /// Submits an invitation code the player typed in. The reward comes back in
    /// SendInviteCodeResponse as a type and count.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_SEND_INVITE_CODE);
    }
    /// <summary>
    /// This uses the invite code service, the same as the search and invite reward messages.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.InviteCodeService);
    }

    //玩家親自輸入的「邀請碼」 用於送出「填寫邀請碼」的request代入使用 "Invitation Code" entered personally by the player is used to submit a request for "Fill in the Invitation Code" and use it
    public string player_invite_code;
}
