using Cyterix;

///讀取 聯絡人-好友狀態頭像 服務，是 屬於 聯絡人頭像 群組之一 Read contact-friends status avatars, which belong to one of the contact avatars group
public class LoadPlayerFriendDataResponse : CyterixMessageObject
{
    /// <summary>
    /// Reply listing basic info for friends or strangers, depending on which flag the reply echoes.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_PLAYER_FRIEND_DATA);
    }
    /// <summary>
    /// error_code -1 is an error and 0 is success. stranger_ids defaults to an empty string.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerFriendService);
    }

    //陌生人或是朋友的 basic info Basic info of strangers or friends
    public PlayerFriendService.playerFriendBasicInfo[] player_friend_basic_Infos;
    //玩家 朋友 總數量
    public int total_friend_count;
    //-1 = 錯誤, 0 = 回傳成功 -1 = error, 0 = return success
    public int error_code;
    //true 表示此次讀取的是好友資料 loaded friend data
    public bool load_friend_data;
    //true 表示此次讀取的是陌生人資料 loaded stranger data
    public bool load_stranger_data;
    //陌生人的IDs Stranger IDs
    public string stranger_ids = string.Empty;
}
