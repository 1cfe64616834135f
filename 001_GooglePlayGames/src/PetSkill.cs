/// <summary>
/// Value struct that pairs a skill.row with a player_pet.SkillLevelBonus.
/// </summary>
public struct PetSkill
{
    public skill.row skill_row;
    public player_pet.SkillLevelBonus skill_bonus;
}
