using Cyterix;

///請求 好友清單環境 刪除 任一成員 Request Friends List Environment to Delete Any Member
public class DeleteFriendResponse : CyterixMessageObject
{
    /// <summary>
    /// Reply to DeleteFriendRequest. error_code is a string.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_DELETE_FRIEND);
    }
    /// <summary>
    /// total_friend_count is the count after the deletion, which the caller can use directly.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerFriendService);
    }

    //成功：typeOfPlayerFriendResIsOK = 要刪除的朋友 account_id Success: typeOfPlayerFriendResIsOK = account_id of the friend to be deleted
    public string error_code;
    /// <summary>
    /// The account id of the removed friend.
    /// </summary>
    public int friend_account_id;
    /// <summary>
    /// The friend total after the removal.
    /// </summary>
    public int total_friend_count;
}
