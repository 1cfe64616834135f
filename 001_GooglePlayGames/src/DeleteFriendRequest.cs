using Cyterix;

///請求 好友清單環境 刪除 任一成員 Request Friends List Environment to Delete Any Member
public class DeleteFriendRequest : CyterixMessageObject
{
    /// <summary>
    /// Removes one friend by account id.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_DELETE_FRIEND);
    }
    /// <summary>
    /// The reply returns the removed id and the new friend total.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerFriendService);
    }

    //要刪除的朋友 account_id Friend account_id to be deleted
    public int friend_account_id;
}
