using Cyterix;

///使用該玩家的 經驗增減 的 回復 Use this player's reply of experience increase or decrease
public class AddExpResponse : CyterixMessageObject
{
    /// <summary>
    /// Result of AddExpRequest. The level, exp, ap and left_time fields are filled only on success.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ADD_EXP);
    }
    /// <summary>
    /// error_message starts at -1, so a reply whose code is never set reads as "no experience
    /// added", not as success.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerDataService);
    }

    //錯誤訊息 -1 代表尚未添加任何 經驗! For error messages -1, experience has not been added!
    public int error_message = -1;
    //成功：玩家等級 Success: Player level
    public int player_level; // player level
    //成功：玩家的經驗
    public int player_exp; //player's experience
    //成功：玩家所持有的體力point
    public int player_ap; //Player's physical strength
    //成功：下次體力回復所需的倒數時間
    public int left_time;

}
