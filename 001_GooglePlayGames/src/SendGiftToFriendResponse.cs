using Cyterix;

///玩家 成功 贈送兩顆友情點數 給到此玩家的朋友 身上 Player to successfully gift two friendship points to this player's friend
public class SendGiftToFriendResponse : CyterixMessageObject
{
    //typeOfPlayerFriendResIsNG
    public string error_code;
    //哪位朋友 which friend
    public int friend_account_id;

    /// <summary>
    /// Reply to the gift request. error_code is a string, unlike the int codes used by most friend
    /// replies.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_SEND_GIFT_TO_FRIEND);
    }

    /// <summary>
    /// The service and event both mirror SendGiftToFriendRequest.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerFriendService);
    }
}
