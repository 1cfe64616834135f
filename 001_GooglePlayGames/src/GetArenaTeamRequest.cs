using Cyterix;

///請求讀取當前玩家的競技場隊伍 Request to read the current player's arena team
public class GetArenaTeamRequest : CyterixMessageObject
{
    /// <summary>
    /// Has no fields. It fetches the player's arena team.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_ARENA_TEAM);
    }

    /// <summary>
    /// This uses the pet service.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerPetService);
    }
}
