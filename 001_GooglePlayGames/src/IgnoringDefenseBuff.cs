/// <summary>
/// Answers the attack-judgment query with true for IgnoringDefense and false for every other type.
/// </summary>
public class IgnoringDefenseBuff : BaseBattleBuff
{
	public IgnoringDefenseBuff()
	{
	}
	
	public override bool HasAttackJudgment(AttackJudgmentType attackJudgmentType)
	{
		if (attackJudgmentType == AttackJudgmentType.IgnoringDefense)
			return true;
		return false;
	}
}
