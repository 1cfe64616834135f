// Stands in for the Play Games plug-in's GooglePlayGames.BasicApi.PlayerStats (named by the in-tree IClientImpl; never filled here).
namespace GooglePlayGames.BasicApi
{
	public class PlayerStats
	{
	}
}
