/// <summary>
/// Answers the attack-judgment query with true for DebuffCertainHit and false for every other type.
/// </summary>
public class DebuffCertainHitBuff : BaseBattleBuff
{
	public DebuffCertainHitBuff()
	{
	}
	
	public override bool HasAttackJudgment(AttackJudgmentType attackJudgmentType)
	{
		if (attackJudgmentType == AttackJudgmentType.DebuffCertainHit)
			return true;
		return false;
	}
}
