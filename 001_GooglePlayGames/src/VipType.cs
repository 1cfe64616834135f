/// <summary>
/// Implicit values 0 to 5, with ActionPoint first and PetExpansion last.
/// </summary>
public enum VipType
{
    ActionPoint,
    EliteTrial,
    ContinuityRaids,
    BuyCoin,
    ArenaTicket,
    PetExpansion
}
