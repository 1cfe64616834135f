/*
 * Explicit values 1 to 3 in declaration order, Daily through AllTime, so 0 names no member.
 */
namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardTimeSpan
    {
        Daily = 1,
        Weekly = 2,
        AllTime = 3
    }
}
