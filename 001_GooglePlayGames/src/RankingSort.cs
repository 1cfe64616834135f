/// <summary>
/// Implicit values: ByAll is 0 and ByFriends is 1.
/// </summary>
public enum RankingSort
{
    ByAll,
    ByFriends
}
