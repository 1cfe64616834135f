using Cyterix;

/// <summary>
/// Reply to ChangePlayerInfoRequest. Unlike most replies here, error_message is a string, and "0"
/// means success.
/// </summary>
public class ChangePlayerInfoResponse : CyterixMessageObject
{
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerDataService);
    }
    /// <summary>
    /// The event must match the request for the reply to reach the change-info handler.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_CHANGE_PLAYER_INFO);
    }

    /// <summary>
    /// The avatar pet id after the change.
    /// </summary>
    public int player_pet_id;
    /// <summary>
    /// The nickname after the change. It defaults to empty, not null.
    /// </summary>
    public string new_nickname = string.Empty;
    //0 = 回傳成功, -1 = 輸入的暱稱已存在，-2 = session 發生錯誤, -3 = 未查到該玩家資料 0 = Return successful，-1 = Entered nickname already exists，-2 = session error, -3 = Failed to check player profile
    public string error_message = "0";
}
