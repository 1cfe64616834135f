/// <summary>
/// Implicit values 0 to 3, from Limit at 0 to Progress at 3.
/// </summary>
public enum MissionLimitType
{
    Limit,
    Every_Day_Limit,
    No_Limit,
    Progress
}
