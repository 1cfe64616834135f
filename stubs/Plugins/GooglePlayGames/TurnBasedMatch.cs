// Stands in for the Play Games plug-in's GooglePlayGames.BasicApi.Multiplayer.TurnBasedMatch (named by the in-tree MatchDelegate; no match is ever made here).
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class TurnBasedMatch
	{
	}
}
