using Cyterix;

//玩家 贈送兩顆友情點數 給到此玩家的朋友 身上 Player: gives two friendship points to this player's friend
public class SendGiftToFriendRequest : CyterixMessageObject
{
    /// <summary>
    /// Sends a friendship-point gift to the friend whose account id is given.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_SEND_GIFT_TO_FRIEND);
    }
    /// <summary>
    /// The reply, SendGiftToFriendResponse, echoes friend_account_id so the caller knows which
    /// friend was gifted.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerFriendService);
    }

    //哪位朋友 Which friend
    public int friend_account_id;
}
