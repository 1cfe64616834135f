/// <summary>
/// Answers the attack-judgment query with true for CertainHit and false for every other type.
/// </summary>
public class CertainHitBuff : BaseBattleBuff
{
	public CertainHitBuff()
	{
	}
	
	public override bool HasAttackJudgment(AttackJudgmentType attackJudgmentType)
	{
		if (attackJudgmentType == AttackJudgmentType.CertainHit)
			return true;
		return false;
	}
}
