using Cyterix;

///玩家取得自己的「邀請碼」後可以送出輸入邀請碼的請求之Response player can make a request response to enter an invitation code after obtaining his own “invitation code”
public class SendInviteCodeResponse : CyterixMessageObject
{
    /// <summary>
    /// Reply to code entry. type and count describe the reward granted, and player_invite_code is
    /// the player's own code for display.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_SEND_INVITE_CODE);
    }

    /// <summary>
    /// This mirrors the request's invite code service.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.InviteCodeService);
    }
    //送出填寫邀請碼後的訊息 The message after submitting the invitation code
    public int error_code;
    // ResourceData.itemType(成功:物品種類) itemId(成功:物品編號) count(成功:物品數量)
    public ResourceType type;
    /// <summary>
    /// The amount of the reward type granted on success.
    /// </summary>
    public int count;
    //填寫邀請碼前先取得自己的「邀請碼」,此方法用於前端顯示 Get your own "invitation code" before filling in the invitation code, this method is used for front-end display
    public string player_invite_code;
}
