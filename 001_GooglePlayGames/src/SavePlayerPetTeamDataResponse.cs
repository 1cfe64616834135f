using Cyterix;

//false代表此次訊息未能進行，原因可能是資料沒有更新成功 false means that the message could not be processed this time. The reason may be that the data was not updated successfully.
public class SavePlayerPetTeamDataResponse : CyterixMessageObject
{
    /// <summary>
    /// Reply holding only isSuccess. false means the team was not saved, so keep the previous local
    /// team.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_SAVE_PLAYER_PET_ITEM_DATA);
    }

    /// <summary>
    /// This mirrors the request's pet service.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerPetService);
    }

    //成功或失敗 Success or failure
    public bool isSuccess;
}
