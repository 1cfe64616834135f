/// <summary>
/// Implicit values 0 to 3, with ByTotal first and ByWPCT last.
/// </summary>
public enum RankingType
{
    ByTotal,
    ByWin,
    ByLose,
    ByWPCT
}
