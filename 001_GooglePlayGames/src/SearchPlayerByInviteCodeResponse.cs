using Cyterix;

///是由 玩家在「友人清單-新的提議」畫面輸入喜歡邀請的玩家，而玩家輸入的「邀請碼」就會搜尋 到相關的玩家後送出玩家請求， 這個時候會回傳「success or 查無玩家資訊」 給此玩家但是這個回覆只是一般查詢而已！ this is entered by the player in the "Friends List-New Offers" screen inviting the player to like, and the "invitation code" entered by the player will search for the relevant player and send the player request. At this time, "success or no player information found" will be returned to this player, but this reply is just a general query!
public class SearchPlayerByInviteCodeResponse : CyterixMessageObject
{
    /// <summary>
    /// Search result only; no invitation is sent yet. 0 is success. -1 is a bad code, -2 is
    /// searching for yourself, -3 is not found, -4 is already friends.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_SEARCH_PLAYER_BY_INVITE_CODE);
    }

    /// <summary>
    /// result_player_basic_info is meaningful only when error_code is 0.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.InviteCodeService);
    }

    //Response基本訊息 Response basic message
    public PlayerFriendService.playerFriendBasicInfo result_player_basic_info;
    //0 代表成功，-1 代表 「邀請碼」輸入錯誤，-2 代表 「不可以搜尋自己」、 -3 代表 找不到人、 -4 代表已是好友
    //success for 0，-1 for input error of “invitation code”，-2 for “cannot search for yourself”, -3 for can’t find people, -4 for already friends
    public int error_code;
}
