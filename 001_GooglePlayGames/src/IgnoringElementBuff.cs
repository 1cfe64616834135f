/// <summary>
/// Answers the attack-judgment query with true for IgnoringElement and false for every other type.
/// </summary>
public class IgnoringElementBuff : BaseBattleBuff
{
	public IgnoringElementBuff()
	{
	}
	
	public override bool HasAttackJudgment(AttackJudgmentType attackJudgmentType)
	{
		if (attackJudgmentType == AttackJudgmentType.IgnoringElement)
			return true;
		return false;
	}
}
