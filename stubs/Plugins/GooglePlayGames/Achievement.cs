// Stands in for the Play Games plug-in's GooglePlayGames.BasicApi.Achievement: the state of one achievement as the platform last knew it.
namespace GooglePlayGames.BasicApi
{
	public class Achievement
	{
		public bool IsIncremental { get; set; }
		public bool IsUnlocked { get; set; }
		public bool IsRevealed { get; set; }
	}
}
