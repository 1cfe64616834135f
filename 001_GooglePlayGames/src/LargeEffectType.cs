/// <summary>
/// Implicit values 0 to 14 in declaration order, with the five CoopSkillPass members at 10 through
/// 14. Inserting a member earlier shifts all of those numbers.
/// </summary>
public enum LargeEffectType
{
    Start,
    StartNotFirstWave,
    Victory,
    Failed,
    BossWarning,
    BossPassFadeIn,
    BossPassFadeOut,
    FadeIn,
    FadeOut,
    MaxSkill,
    CoopSkillPassStart,
    CoopSkillPassReady,
    CoopSkillPassTimeUpBlock,
    CoopSkillPassShowFinish,
    CoopSkillPassEnd
}
