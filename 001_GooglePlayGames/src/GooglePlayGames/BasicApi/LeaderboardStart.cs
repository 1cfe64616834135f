/*
 * Explicit values 1 and 2, so a zero-initialized field matches neither TopScores nor
 * PlayerCentered.
 */
namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart
    {
        TopScores = 1,
        PlayerCentered = 2
    }
}
