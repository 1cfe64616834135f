/*
 * Reply sharing GetPlayerPetTeamDataRequest's EVENT_GET_PLAYER_PET_TEAM_DATA type and
 * PlayerPetService routing.
 */
using Cyterix;

///玩家擁有的隊伍資料回應 Teams owned by the player
public class GetPlayerPetTeamDataResponse : CyterixMessageObject
{
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_PLAYER_PET_TEAM_DATA);
    }

    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerPetService);
    }

    /// <summary>
    /// Every team row returned; this message has no error field, unlike most other replies.
    /// </summary>
    public player_pet_team.row[] playerPetTeamRows;
}
