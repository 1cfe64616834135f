using Cyterix;

/// <summary>
/// Reply to CreatePlayerDataRequest. On success, player_data carries the same shape that
/// LoadPlayerData returns.
/// </summary>
public class CreatePlayerDataResponse : CyterixMessageObject  
{
    /// <summary>
    /// The event must equal the request's for the reply to be dispatched to the create handler.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.CreatePlayerData);
    }
    /// <summary>
    /// error_message is an int here. 0 is success; -1 to -7 name the failing step, so player_data
    /// is only meaningful at 0.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerDataService);
    }

    //0 = 回傳成功, -1 = 輸入的暱稱已存在，-2 = 性別參數錯誤, -3 = session 發生錯誤, -4 = 儲值或消費到 Log 失敗, -5 = 資料庫發生錯誤, -6 = 初始化基本資料失敗, -7 = 回傳新建的角色資料失敗
    //0 = Return successful，-1 = Entered nickname already exists，-2 = Gender parameter error, -3 = session error, -4 = Storage or consumption to Log failed, -5 = Database error, -6 = Failed to initialize basic data, -7 = Failed to return newly created role data
    public int error_message;
    //玩家的資料 Player Profile
    public LoadPlayerDataResponse player_data;
}
