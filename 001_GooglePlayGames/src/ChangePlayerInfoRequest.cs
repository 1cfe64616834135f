using Cyterix;

///想改變此玩家的 XX資訊
public class ChangePlayerInfoRequest : CyterixMessageObject
{
    /// <summary>
    /// Changes the avatar pet and/or nickname. change_nickname defaults to an empty string rather
    /// than null, so it always serializes.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerDataService);
    }
    /// <summary>
    /// The reply, ChangePlayerInfoResponse, uses this same event.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_CHANGE_PLAYER_INFO);
    }

    //要替換的玩家寵物ID 玩家要把 XX 人物寵物當成 此帳號人物的大頭貼 (頭像) Player pet ID to be replaced The player wants to use XX persona pet as the avatar of this account persona (avatar)
    public int main_pet_id;
    //想改變的暱稱 Nickname you want to change
    public string change_nickname = string.Empty;
}
