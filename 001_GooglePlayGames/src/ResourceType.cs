/// <summary>
/// none is 0 and skill_point is 14.
/// </summary>
public enum ResourceType
{
    none,
    gem,
    coin,
    action_point,
    arena_coin,
    trial_coin,
    friend_point,
    arena_ticket,
    trial_key,
    challenging_Boss_ticket,
    raids_ticket,
    gashapon_ticket,
    normal_free_gashapon,
    advance_free_gashapon,
    skill_point,
    // Resources named by NameConvention.GetResourceValue that this game has no column for.
    LuckySouls,
    SilverCoin,
    Food,
    Exp,
    RankingPoint,
    Candy
}
