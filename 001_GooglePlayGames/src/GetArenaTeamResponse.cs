/*
 * Reply sharing GetArenaTeamRequest's EVENT_GET_ARENA_TEAM type and PlayerPetService routing.
 */
using Cyterix;

///玩家競技場隊伍 Player arena team
public class GetArenaTeamResponse : CyterixMessageObject
{
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_ARENA_TEAM);
    }

    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerPetService);
    }

    /// <summary>
    /// Holds a single team row, not an array like the full team-data reply.
    /// </summary>
    public player_pet_team.row player_pet_team_row;
}
