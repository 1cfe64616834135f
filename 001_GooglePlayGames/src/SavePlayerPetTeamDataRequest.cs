using Cyterix;

/// <summary>
/// Saves one team. Per the example on the field, pet_id_list holds ids, e.g. [4, 200, 201, 202,
/// 203].
/// </summary>
public class SavePlayerPetTeamDataRequest : CyterixMessageObject
{
    /// <summary>
    /// This event is shared with SavePlayerPetTeamDataResponse; keep the two identical.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_SAVE_PLAYER_PET_ITEM_DATA);
    }
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerPetService);
    }

    //玩家隊伍的id或人數上限編號 Player team id or upper limit number
    public int team_id;
    //陣容寵物的ID陣列 [4, 200, 201, 202, 203] Array of IDs for roster pets [4, 200, 201, 202, 203]
    public int[] pet_id_list;
}
