using Cyterix;

///請求讀取當前玩家的隊伍資料 Request to read the team data of the current player
public class GetPlayerPetTeamDataRequest : CyterixMessageObject
{
    /// <summary>
    /// Has no fields. It loads all of the session player's teams.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_PLAYER_PET_TEAM_DATA);
    }

    /// <summary>
    /// This uses the pet service.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerPetService);
    }
}
