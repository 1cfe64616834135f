using Cyterix;

///[已停用]讀取此玩家的資料 => 升級共2種 技能與宿命 [this function is stopped]Read the data of this player => upgrade 2 kinds of skills and destiny
public class AddPlayerPetSkillRequest : CyterixMessageObject
{
    /// <summary>
    /// Marked disabled in its own comment. It raises skill levels given in addSkills for one pet.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ADD_PLAYER_PET_SKILL_LEVEL);
    }
    /// <summary>
    /// This uses the pet service.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerPetService);
    }

    //讀取此玩家的資料 Read the data of this player
    public int player_pet_id;
    //要加成的技能
    public int[] addSkills;
}
