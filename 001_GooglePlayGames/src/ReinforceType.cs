/// <summary>
/// Numbering starts at hp = 1, so atk is 2, all is 6 and artifact is 7, and 0 names no member.
/// </summary>
public enum ReinforceType
{
    hp = 1,
    atk,
    matk,
    def,
    spd,
    all,
    artifact
}
