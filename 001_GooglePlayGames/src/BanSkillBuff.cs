/*
 * Battle buff whose only effect is banning skill use through IsBan.
 */
using UnityEngine;
using CyterixSTL;

public class BanSkillBuff : BaseBattleBuff
{
    public BanSkillBuff() : base()
    {
    }

    public override bool IsBan(BanType banType)
    {
        return banType == BanType.UseSkill;
    }
};
