/*
 * Deals one burst of explosion damage from a source pet to this pet. When the source is the pet
 * itself, it loses all of its HP. Otherwise the damage grows with the source's max HP, its attack
 * skill's cost_bonus values and its level. It shrinks with this pet's buffed defense and is then
 * scaled by a side factor and a random percentage. Every tuning value is read from
 * MiscellaneousService when the buff is constructed.
 */
using UnityEngine;
using Cyterix;

public class ExplodeBuff : BaseBattleBuff
{

    //[0] 乘在新手精灵上 [1] 乘在其角色上
    public float[] BlewSidePara;

    //[0] hp=保底数值，[1] def=保底数值
    public float[] BlewBonus;

    //[0] 距离 [1] 等级
    public int[] BlewAtkPara;

    //浮动参数 最小, 混小 2015/12/17
    public int[] BlewRandomPara;

    /// <summary>
    /// Each instance reads its eight tuning values once, in the index order described by the field
    /// comments.
    /// </summary>
    public ExplodeBuff()
    {
        BlewAtkPara = new int[] { Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.BlewAtk_Para_1), Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.BlewAtk_Para_2) };
        BlewRandomPara = new int[] { Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.BlewAtkRandom_Min), Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.BlewAtkRandom_Max) };
        BlewSidePara = new float[] { Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.BlewAtkSideSelf), Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.BlewAtkSideEnemy) };
        BlewBonus = new float[] { Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.BlewAtkHpBonus), Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.BlewAtkDefBonus) };
    }

    protected override bool OnImmediatelyExecute(int atkValue)
    {
        if (mBattlePetComp == mFromBattlePetComp)
        {
            //自伤体验，允许自己炸爆自己
            ActivityValue = -mBattlePetComp.Hp;
            // ActivityValue records the loss as a negative number before HP is set to zero.
            mBattlePetComp.Hp = 0;
        }
        else
        {
            //爆炸方的BOSSHP
            int powerC = mFromBattlePetComp.MaxHP;

            //最后区间 小于? 就等于? 系数
            float coefBraceketsE = BlewBonus[0];

            // Effective defense is base Def, plus Def times the GetBuffDef percentage over 100,
            // plus flat GetBuffDefPoint, clamped by PetCalculateValueLimit. Example: Def 200, buff
            // 10 and points 5 give 200 + 20 + 5 = 225 before the clamp.
            int powerB = InstanceService<BattleService>.Instance.PetCalculateValueLimit(mBattlePetComp.PetData.Def + (int)(mBattlePetComp.PetData.Def * mBattlePetComp.GetBuffDef() / 100f) + (int)mBattlePetComp.GetBuffDefPoint());
            // A defending pet uses the configured defense factor in place of 1.
            float coefDef = mBattlePetComp.IsDef ? BlewBonus[1] : 1.0f;
            int costBraceketsD = 0;

            //DEBUFFcost_bonus累加
            for (int i = 0; i < mFromBattlePetComp.AttackSkill.skill_row.BuffRows.Length; i++)
            {
                buff.row buffRow = mFromBattlePetComp.AttackSkill.skill_row.BuffRows[i];

                //BOSS必须有这个DEBUFF 当做BOSS自爆数值用
                if (buff.Type.cost_bonus == buffRow.buff_type)
                {
                    // Each cost_bonus value is subtracted, and so is the level-bonus power at the
                    // same index when present; a value of -30 therefore adds 30.
                    costBraceketsD -= buffRow.buff_value;

                    if (mFromBattlePetComp.AttackSkill.skill_bonus != null)
                    {
                        if (mFromBattlePetComp.AttackSkill.skill_bonus.buff_level_bonus != null)
                        {
                            if (mFromBattlePetComp.AttackSkill.skill_bonus.buff_level_bonus[i] != null)
                            {
                                costBraceketsD -= mFromBattlePetComp.AttackSkill.skill_bonus.buff_level_bonus[i].power;
                            }
                        }
                    }
                }
            }

            //敌我系数
            float sidePara = mBattlePetComp.Side == mFromBattlePetComp.Side ? BlewSidePara[0] : BlewSidePara[1];

            //开系数 BOSS骑士等级
            int knightLv = mFromBattlePetComp.PetData.PlayerPetRow.level;

            //开系数 2个等级骑士参数
            int bonusA = BlewAtkPara[0];
            int bonusB = BlewAtkPara[1];

            //浮动参数 最小, 混小
            int bonusRandomA = BlewRandomPara[0];
            int bonusRandomB = BlewRandomPara[1];

            //最终伤害值
            int finalDamage =
            Mathf.CeilToInt(
            powerC * coefBraceketsE /*BOSS的HP(受血量保底系数控制)*/
             / (powerB /*精灵的DEF(受防御保底系数控制)*/ * coefDef)
            * (costBraceketsD /*BOSS的DEBUFF.COST_BONUS数值*/ + (float)bonusA * knightLv / bonusB /*爆炸方的骑士等级系数区间(以BOSS.COST_BONUS做2次函数浮动)*/)
            * sidePara/*敌我系数*/
            * (CyterixUtils.Random(bonusRandomA, bonusRandomB) / 100f)
            );

            //扣血
            ActivityValue = -finalDamage;
            // Traced example of the formula: powerC 1000, E 1, powerB 100, coefDef 1, D 20, bonusA
            // 1, level 10, bonusB 2, side factor 1 and a roll of 100 give 1000 / 100 = 10, times
            // (20 + 10 / 2 = 25), which is 250 damage. The float cast keeps bonusA times level
            // divided by bonusB from being truncated.
            mBattlePetComp.Hp -= finalDamage;
        }

        return true;
    }

    /// <summary>
    /// Marked as always updating, although the damage is dealt only in the immediate hook.
    /// </summary>
    protected override bool IsAlwaysUpdate()
    {
        return true;
    }
}
