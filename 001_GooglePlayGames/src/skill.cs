using UnityEngine;
using System;

using Cyterix;
using static Cyterix.TableService;

/// <summary>
/// Skill definitions and the buff groups they apply.
/// </summary>
public class skill : Table
{
    public skill()
    {
    }

    //===============================
    // Public Method
    //===============================
    public override TableRow CreateTableRow()
    {
        return new row();
    }

    public enum Target
    {
        self = 0,  //자신
        enemy,  //단일 적
        all	//모든적
    }

    public enum Direction
    {
        owner = 0, //자신
        front,  //바로 전방
        back,   //바로 후방
        left,   //좌측
        right   //우측
    }

    public enum Range
    {
        one = 0,    //단일 적.지정
        random, //무작위
        all	//모든 적
    }

    public enum SkillType
    {
        normal = 0, //기본공격스킬
        magic,  //마법공격스킬
        buff,   //버프스킬(대상에는 이펙트가 들어가면 안됨)
        ultra,  //필살스킬
        special,    //특수스킬
        coop,   //협공스킬
    }

    public enum SkillATKType
    {
        normal = 0,
        magic
    }

    //===============================
    // Other
    //===============================
    public class row : TableRow
    {
        /// <summary>
        /// Stays -1 unless parsing fills in the id.
        /// </summary>
        public int id = -1;
        public int text;
        private string mName = string.Empty;
        public int text_sub;
        public Target target = Target.enemy;
        public Direction direction = Direction.front;
        public Range range = Range.random;
        public int atk_base;
        public int element_bonus;
        public int count = 1;
        public float interval = 0.1f;
        public float shock_interval = -1f;
        public DummyLocation dummy_start;
        public DummyLocation dummy_hit;
        public string fx_start;
        public string fx_hurt;
        public string fx_hit;
        public Element element;
        public Rare rare;
        public GradeType grade = GradeType.E;
        public int buff_group_id;
        public int probability;
        public int skill_info;
        public float damage_delay;
        public int crt;
        public int hit;
        public int buff_hit;
        public bool is_skillfx_play_again;
        public SkillATKType atk_type;

        public SkillType type;
        public int level;
        public int level_affect_group_id = 0;

        public float casting_time; // 선딜레이 스킬을 쓰기 위해 캐스팅 타임만큼 대기

        public row()
            : base()
        {
        }

        public string name
        {
            get
            {
                if (string.IsNullOrEmpty(mName))
                {
                    mName = TextService.Instance.GetText(this.text);
                }
                return mName;
            }
        }

        public override object GetKey()
        { return id; }

        /// <summary>
        /// A count above 1 means the skill plays more than once, at interval spacing.
        /// </summary>
        public bool IsLoopPlay
        {
            get { return count > 1; }
        }

        /// <summary>
        /// Only coop skills get a coop type. A normal attack gives NormalCoopSkill. A magic attack
        /// on an enemy target gives MagicAtkCoopSkill, and any other magic target gives
        /// MagicPowerUpSkill.
        /// </summary>
        public CoopSkillType CoopSkillType
        {
            get
            {
                if (type != SkillType.coop)
                    return global::CoopSkillType.NotCoopSkill;

                if (atk_type == SkillATKType.normal)
                    return global::CoopSkillType.NormalCoopSkill;
                else if (target == Target.enemy)
                    return global::CoopSkillType.MagicAtkCoopSkill;
                else
                    return global::CoopSkillType.MagicPowerUpSkill;
            }
        }

        /// <summary>
        /// 회복스킬인지 체크
        /// 대상이 본인이고, 공격력이 마이너스 표기인경우 회복스킬로 판단
        /// </summary>
        public bool IsRecoverySKill
        {
            get
            {
                return target == Target.self && atk_base < 0;
            }
        }

        /// <summary>
        /// Magic loops, healing and life-steal or life-on-hit buffs all wait for their effect to
        /// finish.
        /// </summary>
        public bool NeedWaitEffect
        {
            get
            {
                return (IsLoopPlay&&atk_type == SkillATKType.magic) || IsRecoverySKill || NeedWaitBuffEffect;
            }
        }

        buff.row[] mBuffRows;
        public buff.row[] BuffRows
        {
            get
            {
                // Buff rows are fetched on first use and then kept.
                return mBuffRows ?? (mBuffRows = InstanceService<SkillService>.Instance.GetBuffs(this.buff_group_id));
            }
        }
        /// <summary>
        /// -1 means not checked yet, 0 means no and 1 means yes. The result is computed once.
        /// </summary>
        private int mIsReviveSkill = -1;

   
        /// <summary>
        /// 부활 스킬인지
        /// </summary>
        public bool IsReviveSkill
        {
            get
            {
                if (mIsReviveSkill >= 0)
                    return mIsReviveSkill > 0;

                mIsReviveSkill = 0;
                foreach (var buffRow in BuffRows)
                {
                    if (buffRow == null || buffRow.buff_type != buff.Type.Revive)
                        continue;

                    mIsReviveSkill = 1;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Uses the same -1/0/1 caching as mIsReviveSkill.
        /// </summary>
        int mNeedWaitBuffEffect = -1;

        public bool NeedWaitBuffEffect
        {
            get
            {
                if (mNeedWaitBuffEffect >= 0)
                    return mNeedWaitBuffEffect > 0;

                mNeedWaitBuffEffect = 0;
                for(int i = 0 ; i < BuffRows.Length; ++i)
                {
                    if(BuffRows[i] != null && (BuffRows[i].buff_type == buff.Type.LifeStealing || BuffRows[i].buff_type == buff.Type.LifeOnHit) )
                    {
                        mNeedWaitBuffEffect = 1;
                        return true;
                    }
                }
                return false;
            }
        }

        string mSkillTipInfo;
        public string SkillTipInfo
        {
            get
            {
                if (string.IsNullOrEmpty(mSkillTipInfo))
                {
                    mSkillTipInfo = TextService.Instance.GetText(this.skill_info);
                }
                return mSkillTipInfo;
            }
        }


        /// <summary>
        /// A buff skill deals no base damage and has only non-debuff buffs.
        /// </summary>
        public bool IsBuffSkill
        {
            get
            {
                return this.IsBuffOrDebuffSkill && this.IsPositiveBuff;
            }
        }

        /// <summary>
        /// False when there are no buffs. True only when none of the buffs is a debuff.
        /// </summary>
        public bool IsPositiveBuff
        {
            get
            {
                if (BuffRows != null && BuffRows.Length > 0)
                {
                    for (int i = 0; i < BuffRows.Length; ++i)
                    {
                        if (BuffRows[i].IsDeBuff)
                            return false;
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True when at least one buff is a debuff.
        /// </summary>
        public bool IsNegativeBuff
        {
            get
            {
                return (BuffRows != null && BuffRows.Length > 0 && !IsPositiveBuff);
            }
        }

        /// <summary>
        /// A skill counts as buff or debuff only when atk_base is exactly 0 and it has buffs.
        /// </summary>
        public bool IsBuffOrDebuffSkill
        {
            get
            {
                return (this.atk_base == 0 && BuffRows != null && BuffRows.Length > 0);
            }
        }
        public bool IsUltraSkill
        {
            get
            {
                return this.type == SkillType.ultra;
            }
        }
    }
}
