/*
 * Holds a pet's stat block as plain int fields and offers two ways to change it. AddValue applies
 * one item effect to one field of a struct passed by reference, and the + and - operators combine
 * two whole blocks field by field into a new block. Because it is a struct, an operator result is
 * a separate value, so summing bonuses onto a base block leaves both operands as they were. The
 * level and experience fields lv, max_exp and need_exp are outside both paths: AddValue has no
 * case for them, and the operators leave them at 0 in the result.
 */
using Cyterix;


public struct PetElement
{
    /// <summary>
    /// Not carried by the + and - operators, so a sum or difference always has lv at 0.
    /// </summary>
    public int lv;
    /// <summary>
    /// Like need_exp, it is not touched by AddValue and is 0 in any operator result.
    /// </summary>
    public int max_exp;
    public int need_exp;
    /// <summary>
    /// AddValue writes ItemAffectType.max_hp here, so item maximum-HP bonuses raise this field
    /// directly.
    /// </summary>
    public int hp;
    public int atk;
    public int def;
    /// <summary>
    /// AddValue writes ItemAffectType.speed here.
    /// </summary>
    public int spd;
    public int matk;
    /// <summary>
    /// No case in AddValue writes mdef, so it changes only through the + and - operators or direct
    /// assignment.
    /// </summary>
    public int mdef;
    public int anger;
    public int cure;
    public int critical_strike_chance;
    public int atk_hit;
    /// <summary>
    /// The six element attack fields and matk_all are kept apart, and no code here folds matk_all
    /// into the element fields.
    /// </summary>
    public int matk_fire;
    public int matk_earth;
    public int matk_forrest;
    public int matk_forzen;
    public int matk_thounder;
    public int matk_dark;
    /// <summary>
    /// An all-element bonus is summed here on its own and is not spread over matk_fire through
    /// matk_dark.
    /// </summary>
    public int matk_all;
    /// <summary>
    /// The element defence fields mirror the attack ones, each with its own AddValue case and its
    /// own operator term.
    /// </summary>
    public int mdef_fire;
    public int mdef_earth;
    public int mdef_forrest;
    public int mdef_forzen;
    public int mdef_thounder;
    public int mdef_dark;
    public int mdef_all;
    public int atk_defprar;
    public int atk_ignore_defprar;
    public int critical;
    public int dodge_enemy_attack_probility;
    public int dodge_enemy_ultra_probability;
    public int ultra_atk;
    /// <summary>
    /// The three battle reward buffs are plain sums like the stats, and nothing here limits their
    /// range.
    /// </summary>
    public int battle_exp_buff;
    public int battle_coin_buff;
    public int battle_drop_item_buff;
    /// <summary>
    /// Adds affect_value to the one field chosen by affect_type on the struct passed by ref, not on
    /// the instance the method is called on, so a.AddValue(ref b, ...) changes b. Negative values
    /// subtract: hp 500 with max_hp and -50 gives 450. An affect type with no case here leaves the
    /// struct unchanged.
    /// </summary>
    public void AddValue(ref PetElement  petElement,ItemAffectType affect_type, int affect_value)
    {
        // A zero value would change nothing, so it returns before the switch.
        if (affect_value == 0)
            return;

        switch (affect_type)
        {
            // The max_hp affect raises hp, because the struct has no separate maximum-HP field.
            case ItemAffectType.max_hp:
                {
                    petElement.hp += affect_value;
                    break;
                }
            case ItemAffectType.atk:
                {
                    petElement.atk += affect_value;
                    break;
                }
            case ItemAffectType.matk:
                {
                    petElement.matk += affect_value;
                    break;
                }
            case ItemAffectType.def:
                {
                    petElement.def += affect_value;
                    break;
                }
            // The speed affect is stored in spd.
            case ItemAffectType.speed:
                {
                    petElement.spd += affect_value;
                    break;
                }
            case ItemAffectType.anger:
                {
                    petElement.anger += affect_value;
                    break;
                }
            case ItemAffectType.cure:
                {
                    petElement.cure += affect_value;
                    break;
                }
            case ItemAffectType.critical_strike_chance:
                {
                    petElement.critical_strike_chance += affect_value;
                    break;
                }
            case ItemAffectType.atk_hit:
                {
                    petElement.atk_hit += affect_value;
                    break;
                }
            case ItemAffectType.matk_fire:
                {
                    petElement.matk_fire += affect_value;
                    break;
                }
            case ItemAffectType.matk_earth:
                {
                    petElement.matk_earth += affect_value;
                    break;
                }
            case ItemAffectType.matk_forrest:
                {
                    petElement.matk_forrest += affect_value;
                    break;
                }
            case ItemAffectType.matk_forzen:
                {
                    petElement.matk_forzen += affect_value;
                    break;
                }
            case ItemAffectType.matk_thounder:
                {
                    petElement.matk_thounder += affect_value;
                    break;
                }
            case ItemAffectType.matk_dark:
                {
                    petElement.matk_dark += affect_value;
                    break;
                }
            // Each elemental affect maps to the field of the same name, one to one, with no
            // cross-effects between elements.
            case ItemAffectType.matk_all:
                {
                    petElement.matk_all += affect_value;
                    break;
                }
            case ItemAffectType.mdef_fire:
                {
                    petElement.mdef_fire += affect_value;
                    break;
                }
            case ItemAffectType.mdef_earth:
                {
                    petElement.mdef_earth += affect_value;
                    break;
                }
            case ItemAffectType.mdef_forrest:
                {
                    petElement.mdef_forrest += affect_value;
                    break;
                }
            case ItemAffectType.mdef_forzen:
                {
                    petElement.mdef_forzen += affect_value;
                    break;
                }
            case ItemAffectType.mdef_thounder:
                {
                    petElement.mdef_thounder += affect_value;
                    break;
                }
            case ItemAffectType.mdef_dark:
                {
                    petElement.mdef_dark += affect_value;
                    break;
                }
            case ItemAffectType.mdef_all:
                {
                    petElement.mdef_all += affect_value;
                    break;
                }
            // atk_defprar and atk_ignore_defprar are separate fields, and raising one never
            // changes the other.
            case ItemAffectType.atk_defprar:
                {
                    petElement.atk_defprar += affect_value;
                    break;
                }
            case ItemAffectType.atk_ignore_defprar:
                {
                    petElement.atk_ignore_defprar += affect_value;
                    break;
                }
            case ItemAffectType.critical:
                {
                    petElement.critical += affect_value;
                    break;
                }
            case ItemAffectType.dodge_enemy_attack_probility:
                {
                    petElement.dodge_enemy_attack_probility += affect_value;
                    break;
                }
            case ItemAffectType.dodge_enemy_ultra_probability:
                {
                    petElement.dodge_enemy_ultra_probability += affect_value;
                    break;
                }
            case ItemAffectType.ultra_atk:
                {
                    petElement.ultra_atk += affect_value;
                    break;
                }

            case ItemAffectType.battle_exp_buff:
                {
                    petElement.battle_exp_buff += affect_value;
                    break;
                }
            case ItemAffectType.battle_coin_buff:
                {
                    petElement.battle_coin_buff += affect_value;
                    break;
                }
            case ItemAffectType.battle_drop_item_buff:
                {
                    petElement.battle_drop_item_buff += affect_value;
                    break;
                }
		}
	}
    /// <summary>
    /// Builds a new block from the field-wise sums of e1 and e2, so atk 120 + atk 30 gives atk 150.
    /// Fields not named in the initializer (lv, max_exp, need_exp) take their default of 0 instead
    /// of either operand's value. Nothing clamps the sums.
    /// </summary>
    public static PetElement operator +(PetElement e1, PetElement e2)
    {
        return new PetElement
        {
            hp = e1.hp + e2.hp,
            atk = e1.atk + e2.atk,
            def = e1.def + e2.def,
            spd = e1.spd + e2.spd,
            matk = e1.matk + e2.matk,
            mdef = e1.mdef + e2.mdef,
            anger = e1.anger + e2.anger,
            cure = e1.cure + e2.cure,
            critical_strike_chance = e1.critical_strike_chance + e2.critical_strike_chance,
            atk_hit = e1.atk_hit + e2.atk_hit,
            matk_fire = e1.matk_fire + e2.matk_fire,
            matk_earth = e1.matk_earth + e2.matk_earth,
            matk_forrest = e1.matk_forrest + e2.matk_forrest,
            matk_forzen = e1.matk_forzen + e2.matk_forzen,
            matk_thounder = e1.matk_thounder + e2.matk_thounder,
            matk_dark = e1.matk_dark + e2.matk_dark,
            matk_all = e1.matk_all + e2.matk_all,
            mdef_fire = e1.mdef_fire + e2.mdef_fire,
            mdef_earth = e1.mdef_earth + e2.mdef_earth,
            mdef_forrest = e1.mdef_forrest + e2.mdef_forrest,
            mdef_forzen = e1.mdef_forzen + e2.mdef_forzen,
            mdef_thounder = e1.mdef_thounder + e2.mdef_thounder,
            mdef_dark = e1.mdef_dark + e2.mdef_dark,
            mdef_all = e1.mdef_all + e2.mdef_all,
            atk_defprar = e1.atk_defprar + e2.atk_defprar,
            atk_ignore_defprar = e1.atk_ignore_defprar + e2.atk_ignore_defprar,
            critical = e1.critical + e2.critical,
            dodge_enemy_attack_probility = e1.dodge_enemy_attack_probility + e2.dodge_enemy_attack_probility,
            dodge_enemy_ultra_probability = e1.dodge_enemy_ultra_probability + e2.dodge_enemy_ultra_probability,
            ultra_atk = e1.ultra_atk + e2.ultra_atk,
            battle_exp_buff = e1.battle_exp_buff + e2.battle_exp_buff,
            battle_coin_buff = e1.battle_coin_buff + e2.battle_coin_buff,
            battle_drop_item_buff = e1.battle_drop_item_buff + e2.battle_drop_item_buff,
        };
    }
    /// <summary>
    /// Field-wise e1 minus e2, the inverse of +, so (a + b) - b gives back every stat listed here,
    /// while lv, max_exp and need_exp stay 0. mdef is written as e1.mdef + -e2.mdef, which gives
    /// the same value as subtraction. Results may be negative, for example def 10 - def 25 gives
    /// -15.
    /// </summary>
    public static PetElement operator -(PetElement e1, PetElement e2)
    {
        return new PetElement
        {
            hp = e1.hp - e2.hp,
            atk = e1.atk - e2.atk,
            def = e1.def - e2.def,
            spd = e1.spd - e2.spd,
            matk = e1.matk - e2.matk,
            mdef = e1.mdef + -e2.mdef,
            anger = e1.anger - e2.anger,
            cure = e1.cure - e2.cure,
            critical_strike_chance = e1.critical_strike_chance - e2.critical_strike_chance,
            atk_hit = e1.atk_hit - e2.atk_hit,
            matk_fire = e1.matk_fire - e2.matk_fire,
            matk_earth = e1.matk_earth - e2.matk_earth,
            matk_forrest = e1.matk_forrest - e2.matk_forrest,
            matk_forzen = e1.matk_forzen - e2.matk_forzen,
            matk_thounder = e1.matk_thounder - e2.matk_thounder,
            matk_dark = e1.matk_dark - e2.matk_dark,
            matk_all = e1.matk_all - e2.matk_all,
            mdef_fire = e1.mdef_fire - e2.mdef_fire,
            mdef_earth = e1.mdef_earth - e2.mdef_earth,
            mdef_forrest = e1.mdef_forrest - e2.mdef_forrest,
            mdef_forzen = e1.mdef_forzen - e2.mdef_forzen,
            mdef_thounder = e1.mdef_thounder - e2.mdef_thounder,
            mdef_dark = e1.mdef_dark - e2.mdef_dark,
            mdef_all = e1.mdef_all - e2.mdef_all,
            atk_defprar = e1.atk_defprar - e2.atk_defprar,
            atk_ignore_defprar = e1.atk_ignore_defprar - e2.atk_ignore_defprar,
            critical = e1.critical - e2.critical,
            dodge_enemy_attack_probility = e1.dodge_enemy_attack_probility - e2.dodge_enemy_attack_probility,
            dodge_enemy_ultra_probability = e1.dodge_enemy_ultra_probability - e2.dodge_enemy_ultra_probability,
            ultra_atk = e1.ultra_atk - e2.ultra_atk,
            battle_exp_buff = e1.battle_exp_buff - e2.battle_exp_buff,
            battle_coin_buff = e1.battle_coin_buff - e2.battle_coin_buff,
            battle_drop_item_buff = e1.battle_drop_item_buff - e2.battle_drop_item_buff,
        };
    }
}
