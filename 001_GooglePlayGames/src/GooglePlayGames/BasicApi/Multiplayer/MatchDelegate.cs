/*
 * Delegate signature for handlers given a TurnBasedMatch and a bool named shouldAutoLaunch.
 */
namespace GooglePlayGames.BasicApi.Multiplayer
{
    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}
