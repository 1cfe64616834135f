using Cyterix;

///玩家使用 「邀請碼」送出玩家請求 成功查到人物與定義身分，可接著使用此功能，送出成為朋友的邀請函給這個找到的人物 player uses "invitation code" to send player request successfully finds the character and defines identity, and can then use this function to send an invitation letter to become a friend to this found character
public class InviteToBecomeFriendRequest : CyterixMessageObject
{
    /// <summary>
    /// Sends a friend invitation. Per the field comment, invite_player_id comes from the search
    /// result's account_id or from a player_account_id in the caller's own data.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_INVITE_TO_BECOME_FRIEND);
    }
    /// <summary>
    /// This is sent on the friend service, unlike the search that precedes it.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerFriendService);
    }

    //傳入 result_player_basic_info.account_id 或是 我們自訂的假資料之 player_account_id 總共有兩種情境 pass in result_player_basic_info.account_id or our custom false data player_account_id, there are two scenarios in total
    public int invite_player_id;

}
