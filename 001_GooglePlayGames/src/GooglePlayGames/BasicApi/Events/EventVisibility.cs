/*
 * Values start at 1, so a default-initialized field holds 0, which matches neither Hidden nor
 * Revealed.
 */
namespace GooglePlayGames.BasicApi.Events
{
    public enum EventVisibility
    {
        Hidden = 1,
        Revealed = 2
    }
}
