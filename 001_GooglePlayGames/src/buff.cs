/*
 * Describes buff rows and sorts them into categories for battle code, working from buff_type and
 * buff_value: whether a row is a debuff, whether it always lands, when it triggers and whether it
 * touches HP. IsCertainHit builds on IsDeBuff, and IsHpAssociate builds on IsUIDamageBuff, so
 * moving a kind between categories in one property also shifts the other. The stacking rule, the
 * max-value rule and the exclusivity comparison are separate checks on the same row. The Type enum
 * attaches a Description string to most buff kinds.
 */
using System;

public class buff : Cyterix.TableService.Table {

    public class row : Cyterix.TableService.TableRow {
        public int id = -1;
        public Type buff_type;
        public string buff_fx;
        public int buff_value;
        public ExclusiveType exclusive_type;
        public int exclusive_value;
        public int element_bonus;
        public Element element;        
        public float trigger_time;
        public float duration_time; //<0:不消失, >0:持續時間, 不會減少
        public float destory_time;
        public int duration_count;
        public int level_affect_group_id;

        /// <summary>
        /// The fixed kinds decide first: BuffMiss and Hate are never debuffs, and Immovable,
        /// Sleeping, Confused and BanSkill always are. Lazy is a debuff when its value is positive,
        /// and every other kind when its value is negative. So Atk at -20 is a debuff, while Atk at
        /// +20 or 0 is not.
        /// </summary>
        public bool IsDeBuff {
            get {

                switch (this.buff_type) {
                    case Type.BuffMiss://技能命中是increase, 這裡定義無效
                    case Type.Hate://不定, 這裡定義無效
                        return false;
                    case Type.Immovable:
                    case Type.Sleeping:
                    case Type.Confused:
                    case Type.BanSkill:
                        return true;
                    case Type.Lazy:
                        return this.buff_value > 0;
                    default:
                        return this.buff_value < 0;
                }
            }
        }

        /// <summary>
        /// Every non-debuff counts as a certain hit; among debuffs only Explode does. Explode
        /// therefore gives true for any value, while Atk at -20 gives false.
        /// </summary>
        public bool IsCertainHit {
            get {
                if (this.IsDeBuff) {
                    switch (this.buff_type) {
                        case Type.Explode:
                            return true;
                    }
                    return false;
                } else {
                    return true;
                }
            }
        }

        /// <summary>
        /// A trigger_time above 0 maps to update; a time of 0 or below maps to action.
        /// </summary>
        public ActionType TriggerType {
            get { return this.trigger_time > 0 ? ActionType.update : ActionType.action; }
        }
        

        //和招式增益減益有關
        public bool IsHpAssociate
        {
             // True for Hp and Aegis, and for Explode and SacrificeAttack through IsUIDamageBuff.
             get {
                if (this.buff_type == Type.Hp || this.IsUIDamageBuff || this.buff_type == Type.Aegis) {
                    return true;
                }
                return false;
            }
        }

        //直接資傷害
        public bool IsUIDamageBuff {
            get {
                if (this.buff_type == Type.Explode || this.buff_type == Type.SacrificeAttack) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Any ExclusiveType other than None makes the row exclusive; exclusive_value is not
        /// consulted here.
        /// </summary>
        public bool IsExclusiveBuff() {
            return this.exclusive_type != ExclusiveType.None;
        }

        /// <summary>
        /// A Cover trigger rules out stacking for every buff kind. Otherwise only the four point
        /// kinds, Hate and All_Property can stack.
        /// </summary>
        public bool IsCanStackType(BaseBattleBuff.TriggerType trigger_type) {
            if (trigger_type == BaseBattleBuff.TriggerType.Cover) {
                return false;
            }
            
            switch (this.buff_type) {
                case Type.AtkPoint:
                case Type.DefPoint:
                case Type.MAtkPoint:
                case Type.SpdPoint:
                case Type.Hate:
                case Type.All_Property:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// None of these six kinds is stackable in IsCanStackType, so no buff kind answers true to
        /// both checks.
        /// </summary>
        public bool IsOnlyMaxValueType() {
            switch (this.buff_type) {
            case Type.Atk:
            case Type.Def:
            case Type.Spd:
            case Type.MAtk:
            case Type.BuffMiss:
            case Type.MaxHp:
                return true;
            default:
                return false;
            }
        }

        public override object GetKey() {
            return id;
        }

        /// <summary>
        /// Both fields must match, so Race with value 2 and Element with value 2 differ.
        /// IsExclusiveBuff is not checked, so two None rows with equal values also match.
        /// </summary>
        public bool IsSameExclusive(row r) {
            return this.exclusive_type == r.exclusive_type && this.exclusive_value == r.exclusive_value;
        }
    }
    
    /// <summary>
    /// The two results TriggerType chooses between.
    /// </summary>
    public enum ActionType {
        update,
        action,
    }

    /// <summary>
    /// Values are set explicitly, so reordering members keeps their numbers. LifeOnHit and
    /// LifeStealing carry the same Description string, and SpecialSkill and cost_bonus carry none.
    /// </summary>
    public enum Type {
        [CyterixConvert.Description("ExplodeBuff")]
        Explode = 0,//炸傷
        [CyterixConvert.Description("AtkBuff")]
        Atk = 1,//攻擊
        [CyterixConvert.Description("DefBuff")]
        Def = 2,//防守
        [CyterixConvert.Description("SpdBuff")]
        Spd = 3,//速度
        [CyterixConvert.Description("MAtkBuff")]
        MAtk = 4,//魔攻
        [CyterixConvert.Description("HateBuff")]
        Hate = 5,
        [CyterixConvert.Description("HpBuff")]
        Hp = 6,//血量
        [CyterixConvert.Description("HpImmediatelyBuff")]
        Immediately_Hp = 7,//血量-立即生效，不會持續回血
        [CyterixConvert.Description("LifeOnHitBuff")]
        LifeOnHit = 8,//增加/吸收=減少。 吸收方式＝目標扣血，施放方增加
        [CyterixConvert.Description("LifeOnHitBuff")]
        LifeStealing = 9,//吸取=數值增加
        [CyterixConvert.Description("ImmovableBuff")]
        Immovable = 10,//不動
        [CyterixConvert.Description("NoLazyBuff")]
        NoLazy = 11,//不遲鈍
        [CyterixConvert.Description("LazyBuff")]
        Lazy = 12,//遲鈍
        [CyterixConvert.Description("SacrificeAttackBuff")]
        SacrificeAttack = 13,//滅門殺 = 一般攻擊
        [CyterixConvert.Description("AllPropertyBuff")]
        All_Property = 14,//全屬性
        [CyterixConvert.Description("BuffMissBuff")]
        BuffMiss = 15,//buff miss率
        [CyterixConvert.Description("SleepingBuff")]
        Sleeping = 16,//暈眩：不動(暴走狀態可被喚醒)
        [CyterixConvert.Description("ConfusedBuff")]
        Confused = 17,//暴走：亂跑
        [CyterixConvert.Description("DispelBuff")]
        DispelBuff = 18,//解除增益buff
        [CyterixConvert.Description("DispelDebuff")]
        DispelDebuff = 19,//解除減益buff
        [CyterixConvert.Description("ReviveBuff")]
        Revive = 20,//隨機復活
        [CyterixConvert.Description("DefStateBuff")]
        DefState = 21,//防禦狀態
        [CyterixConvert.Description("AtkPointBuff")]
        AtkPoint = 22,//攻擊點數
        [CyterixConvert.Description("DefPointBuff")]
        DefPoint = 23,//防禦點數
        [CyterixConvert.Description("MAtkPointBuff")]
        MAtkPoint = 24,//魔攻點數
        [CyterixConvert.Description("SpdPointBuff")]
        SpdPoint = 25,//速度度點數
        [CyterixConvert.Description("BanSkillBuff")]
        BanSkill = 26,//技能封印
        [CyterixConvert.Description("AegisBuff")]
        Aegis = 27,//護盾
        [CyterixConvert.Description("ImmnuityUltraSkillBuff")]
        ImmnuityUltraSkill = 28,//免疫絕技auff
        [CyterixConvert.Description("ImmnuityDebuff")]
        ImmnuityDebuff = 29,//免疫減益buff
        [CyterixConvert.Description("ImmnuityCriticalHitBuff")]
        ImmnuityCriticalHit = 30,//免疫會心一擊
        [CyterixConvert.Description("ImmnuityElementMagicBuff")]
        ImmnuityElementMagic = 31,//免疫屬性技能傷害
        [CyterixConvert.Description("IgnoringDefenseBuff")]
        IgnoringDefense = 32,//無視防禦(不可被穿透)
        [CyterixConvert.Description("IgnoringElementBuff")]
        IgnoringElement = 33,//無視屬性剋制
        [CyterixConvert.Description("CertainHitBuff")]
        CertainHit = 34,//必中
        [CyterixConvert.Description("DebuffCertainHitBuff")]
        DebuffCertainHit = 35,//必中減益狀態
        [CyterixConvert.Description("CureBuff")]
        Cure = 36,//治癒並且解除減益
        [CyterixConvert.Description("BuffHitBuff")]
        BuffHit = 37,//buff命中率
        [CyterixConvert.Description("MaxHpBuff")]
        MaxHp = 38,//最大生命
        SpecialSkill = 39,//special skill marker, no buff class
        cost_bonus = 40,//explode cost bonus read by ExplodeBuff, no buff class
    }

    /// <summary>
    /// Kinds that exclusive_type can hold; only None makes IsExclusiveBuff false.
    /// </summary>
    public enum ExclusiveType {
        /// <summary>
        /// 非互斥
        /// </summary>
        None 	= 0,
        Race 	= 1,
        Element	= 2,
        Pet 	= 3,
    }

    /// <summary>
    /// Supplies a new row of this table's nested row type.
    /// </summary>
    public override Cyterix.TableService.TableRow CreateTableRow() {
        return new row();
    }
}
