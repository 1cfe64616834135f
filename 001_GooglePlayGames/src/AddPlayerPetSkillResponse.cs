using Cyterix;
//[已停用]讀取此玩家的資料的回復 [disabled] to read the player's data back to
public class AddPlayerPetSkillResponse : CyterixMessageObject
{
    /// <summary>
    /// Marked disabled. It echoes the pet and skills with a string error_code.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ADD_PLAYER_PET_SKILL_LEVEL);
    }
    /// <summary>
    /// This mirrors the request's service.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerPetService);
    }
    //錯誤代碼 error code
    public string error_code;
    //讀取此玩家的資料 Read the data of this player
    public int player_pet_id;
    //已升級的技能 Upgraded skills
    public int[] addSkills;
}
