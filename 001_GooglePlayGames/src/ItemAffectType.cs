/// <summary>
/// Numbering starts at buff = 1 and every later member counts up by one, so change_personality is
/// 2, matk_all is 21 and battle_drop_item_buff is 37. 0 names no member, and inserting a member in
/// the middle shifts every value after it.
/// </summary>
public enum ItemAffectType
{
    buff = 1,
    change_personality,
    personality,
    exp,
    max_attitude,
    max_hp,
    atk,
    matk,
    def,
    speed,
    anger,
    cure,
    critical_strike_chance,
    atk_hit,
    matk_fire,
    matk_earth,
    matk_forrest,
    matk_forzen,
    matk_thounder,
    matk_dark,
    matk_all,
    mdef_fire,
    mdef_earth,
    mdef_forrest,
    mdef_forzen,
    mdef_thounder,
    mdef_dark,
    mdef_all,
    atk_defprar,
    atk_ignore_defprar,
    critical,
    dodge_enemy_attack_probility,
    dodge_enemy_ultra_probability,
    ultra_atk,
    battle_exp_buff,
    battle_coin_buff,
    battle_drop_item_buff
}
