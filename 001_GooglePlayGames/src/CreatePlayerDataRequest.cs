using Cyterix;

///送出建立玩家角色 Send to create new character/player account
public class CreatePlayerDataRequest : CyterixMessageObject
{
    /// <summary>
    /// Creates a character from a nickname and gender, both declared below the overrides. A
    /// nickname already in use comes back as error_message -1.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.CreatePlayerData);
    }
    /// <summary>
    /// Shares the player data service with load, change and add-experience, and is told apart only
    /// by the event.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerDataService);
    }

    //暱稱 nickname
    public string nickname;
    //性別 gender
    public int gender;
}
