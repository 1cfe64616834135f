/*
 * Values start at 1, leaving 0, the default of an unset field, outside both named members.
 */
namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardCollection
    {
        Public = 1,
        Social = 2
    }
}
