/*
 * Collects the battle formula constants read from MiscellaneousService configuration at
 * construction; BattleContentService.FormulaParas builds one on first use and keeps it. Settings
 * with several values are stored as fixed-length arrays whose index order follows the order their
 * config keys are read in. Most are pairs, and RecoveryPara and MagicAtkBonus hold three. If the
 * MiscellaneousService instance is null, the constructor returns at once, leaving every array null
 * and every number zero, so readers must not assume the arrays exist.
 */
using UnityEngine;
using Cyterix;

public class FormulaParameters
{
    /*出手值，衡量雙方何時可以採取動作
         舉例施放技能，AP越高越快施放
         */
    public int[] ApPara;

    /*技能等級對命中的影響
     */
    public int[] SkillLevelHitPara;

    /*速度等級影響閃避
     */
    public int[] SpdLevelDodgingPara;

    /*「技能」命中率補正
    */
    public int HitBonus;

    /*技能等級對暴擊影響
    */
    public int[] SkillLevelCrtPara;

    /*暴擊率補正
     */
    public int CrtBonus;

    /*狀態異常「技能」的「發動命中機率」是否成功
     */
    public float[] BuffHitPara;

    /*「HEAL」時之回復量
    */
    public int[] RecoveryPara;

    /*「HEAL」時之回復量隨機參數
    */
    public int[] RecoveryRandomPara;

    /*「物理攻擊」時的傷害量
    */
    public int[] PhysicalAtkPara;

    /*「物理攻擊」時的物理攻擊力補正參數
    */
    public float[] PhysicalAtkBonus;

    /*「物理攻擊」時的傷害量隨機參數
    */
    public int[] PhysicalAtkRandomPara;

    /*「魔法攻擊」時的傷害量
    */
    public int[] MagicAtkPara;

    /*「魔法攻擊」時的魔法攻擊力補正參數
    */
    public float[] MagicAtkBonus;

    /*「魔法攻擊」時的傷害量隨機參數
    */
    public int[] MagicAtkRandomPara;

    /*「衝撃攻撃」時の傷害量
    */
    public int[] BlewAtkPara;
    /*「衝撃攻撃」時の物理攻撃力補正パラメータ */
    public float[] BlewBonus;
    /*「衝撃攻撃」での攻撃側・防御側補正パラメータ（攻撃、防御）*/
    public float[] BlewSidePara;
    /*「衝撃攻撃」時の傷害量ランダムパラメータ */
    public int[] BlewRandomPara;

    /*助力技「物理」時的傷害量
    */
    public float[] CoopSkillPhysicalPara;

    /*助力技「魔法」時的傷害量
    */
    public float[] CoopSkillMagicPara;

    /*助力技「HEAL」時之回復量
    */
    public float[] CoopSkillRecoveryPara;

    /*破壊的な一撃 */
    public int UltraSkillBaseBreakRate;
    /// <summary>
    /// These ultra-skill break values are plain scalars, two ints followed by two floats, each
    /// filled from its own config key.
    /// </summary>
    public int UltraSkillExtraBreakRate;
    public float UltraSkillBreakRagerDeduct;
    public float UltraSkillNormalCoopBreakRatePara;

    public FormulaParameters()
    {
        // An early return here skips every read below, so no array is created, not even an empty
        // one.
        if(Singleton<MiscellaneousService>.Instance == null)
            return;
        // Index 0 holds ActionPoint_Para_1 and index 1 holds ActionPoint_Para_2; each array below
        // keeps the order its keys are listed in.
        ApPara = new int[2] { Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.ActionPoint_Para_1),
                              Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.ActionPoint_Para_2) };

        // SkillLevelHit_Para_1 goes to index 0 and SkillLevelHit_Para_2 to index 1;
        // SpdLevelDodgingPara and SkillLevelCrtPara below are built the same way.
        SkillLevelHitPara = new int[2] {Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.SkillLevelHit_Para_1),
                                       Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.SkillLevelHit_Para_2) };
        
        SpdLevelDodgingPara = new int[2] {Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.SpdLevelDodging_Para_1),
                                          Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.SpdLevelDodging_Para_2) };
        
        // HitBonus is a single int rather than a pair, and CrtBonus below is the same.
        HitBonus = Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.HitBonus_Para);
        
        SkillLevelCrtPara = new int[2] {Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.SkillLevelCrt_Para_1),
                                        Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.SkillLevelCrt_Para_2) };
        
        CrtBonus = Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.CrtBonus_Para);
        
        // Read as float, unlike the int pairs around it, so fractional values are kept.
        BuffHitPara = new float[2] {Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.BuffHit_Para_1),
                                    Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.BuffHit_Para_2) };
        
        // Indices 0 to 2 follow the three recovery keys in the order they are read.
        RecoveryPara = new int[3] {Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Recovert_Para_1),
                                   Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Recovert_Para_2),
                                   Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Recovery_Para_3) };
        
        // Index 0 is the minimum and index 1 the maximum of the random range; the physical, magic
        // and impact random pairs below keep the same Min-then-Max order.
        RecoveryRandomPara = new int[2] {Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.RecoveryRandom_Para_Min),
                                         Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.RecoveryRandom_Para_Max) };
        
        PhysicalAtkPara = new int[2] {Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.PhysicalAtk_Para_1),
                                      Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.PhysicalAtk_Para_2) };
        
        // Index 0 holds the value under PhysicalAtkCrtBonus and index 1 the value under
        // PhysicalAtkDefBonus.
        PhysicalAtkBonus = new float[2] {Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.PhysicalAtkCrtBonus),
                                         Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.PhysicalAtkDefBonus) };
        
        PhysicalAtkRandomPara = new int[2] {Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.PhysicalAtkRandom_Min),
                                            Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.PhysicalAtkRandom_Max) };
        
        MagicAtkPara = new int[2] {Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.MagicAtk_Para_1),
                                   Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.MagicAtk_Para_2) };
        
        // Three entries: index 0 from MagicAtkSuppressBonus, 1 from MagicAtkResistBonus and 2 from
        // MagicAtkDefBonus, so code reading index 2 relies on this length.
        MagicAtkBonus = new float[3] {Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.MagicAtkSuppressBonus),
                                      Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.MagicAtkResistBonus),
                                      Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.MagicAtkDefBonus) };
        
        MagicAtkRandomPara = new int[2] {Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.MagicAtkRandom_Min),
                                         Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.MagicAtkRandom_Max) };
        
        BlewAtkPara = new int[2] {Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.BlewAtk_Para_1),
                                  Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.BlewAtk_Para_2) };
        
        // Index 0 comes from BlewAtkHpBonus and index 1 from BlewAtkDefBonus.
        BlewBonus = new float[2] {Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.BlewAtkHpBonus),
                                  Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.BlewAtkDefBonus) };
        
        // Index 0 is the self-side value and index 1 the enemy-side value, in the
        // attack-then-defense order of the field's comment.
        BlewSidePara = new float[2] {Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.BlewAtkSideSelf),
                                     Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.BlewAtkSideEnemy) };
        
        BlewRandomPara = new int[2] {Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.BlewAtkRandom_Min),
                                     Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.BlewAtkRandom_Max) };
        
        // The three cooperative-skill arrays are float pairs, each with its _1 key at index 0 and
        // its _2 key at index 1.
        CoopSkillPhysicalPara = new float[2] {Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.CoopSkillPhysicalPara_1),
                                              Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.CoopSkillPhysicalPara_2) };
        
        CoopSkillMagicPara = new float[2] {Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.CoopSkillMagicPara_1),
                                           Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.CoopSkillMagicPara_2) };
        
        CoopSkillRecoveryPara = new float[2] {Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.CoopSkillRecoveryPara_1),
                                              Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.CoopSkillRecoveryPara_2) };

        UltraSkillBaseBreakRate = Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.UltraSkillBaseBreakRate);
        UltraSkillExtraBreakRate = Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.UltraSkillExtraBreakRate);
        // This field is filled from the key UltraSkillRagerDeduct, whose name differs from the
        // field's.
        UltraSkillBreakRagerDeduct = Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.UltraSkillRagerDeduct);
        UltraSkillNormalCoopBreakRatePara = Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.UltraSkillNormalCoopBreakRatePara);
    }
}
