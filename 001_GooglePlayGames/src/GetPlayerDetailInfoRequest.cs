using Cyterix;

///送出「取得朋友頁面個人詳細資訊」的請求 Submit a request for “Get the detailed personal information of the friend page”
public class GetPlayerDetailInfoRequest : CyterixMessageObject
{
    /// <summary>
    /// Loads another player's profile. need_more set to true asks for the full content, and the
    /// reply flags this in is_more.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_PLAYER_INFO);
    }
    /// <summary>
    /// This shares the friend service with the other friend-page messages.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerFriendService);
    }
    //取得此玩家的資料 Get this player's information
    public int player_account_id;
    //true 表示完整內容 true means full content
    public bool need_more;
}
