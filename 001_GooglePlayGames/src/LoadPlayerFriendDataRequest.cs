using Cyterix;

///讀取 聯絡人-好友狀態頭像 服務，是 屬於 聯絡人頭像 群組之一 Read contact-friends status avatars, which belong to one of the contact avatars group
public class LoadPlayerFriendDataRequest : CyterixMessageObject
{
    /// <summary>
    /// The two flags choose whether friends, strangers, or both are loaded. The reply echoes them
    /// back.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_PLAYER_FRIEND_DATA);
    }
    /// <summary>
    /// Shares the friend service with the gift, delete, invite and detail-info messages.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerFriendService);
    }

    //讀取 好友資料
    public bool load_friend_data;
    //讀取 陌生人資料 Load stranger data
    public bool load_stranger_data;
}
