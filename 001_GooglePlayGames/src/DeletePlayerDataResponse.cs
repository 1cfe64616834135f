using Cyterix;

//0 = 成功, -1 = 此帳號人物與裝備刪除失敗, -2 = 資料庫發生錯誤 0 = success，-1 = failure to delete character and equipment of this account, -2 = database error
public class DeletePlayerDataResponse : CyterixMessageObject
{
    /// <summary>
    /// Reply to DeletePlayerDataRequest. It shares the event, but its service is PlayerDataService.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_DELETE_PLAYER_DATA);
    }

    /// <summary>
    /// The service value is compared when the reply is matched, so change it only together with the
    /// request side.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerDataService);
    }

    //0 = 成功, -1 = 此帳號人物與裝備刪除失敗, -2 = 資料庫發生錯誤
    public int error_message; //0 = success，-1 = failure to delete character and equipment of this account, -2 = database error
}
