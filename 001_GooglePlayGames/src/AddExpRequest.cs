using Cyterix;

///要求使用該玩家的 經驗 增減 包含 等級 體力(法力) 的增減 Request to use the player's experience increase or decrease including level, physical strength (mana) increase or decrease
public class AddExpRequest : CyterixMessageObject
{
    /// <summary>
    /// Asks the server to apply exp_add to the player. The server may then also change level and
    /// stamina.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ADD_EXP);
    }
    /// <summary>
    /// The same service as the other player data messages. The event picks the experience handler.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerDataService);
    }

    //要增加的經驗 exp to add
    public int exp_add;
}
