/// <summary>
/// Implicit values: MeleeAttack is 0, Animation is 1 and Cutscene is 2.
/// </summary>
public enum SkillType
{
    MeleeAttack,
    Animation,
    Cutscene
}
