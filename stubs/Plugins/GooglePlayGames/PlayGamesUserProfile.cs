// Stands in for the Play Games plug-in's GooglePlayGames.PlayGamesUserProfile: a player's name and id.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesUserProfile : IUserProfile
	{
		private string mDisplayName;
		private string mPlayerId;

		internal PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
		{
			mDisplayName = displayName;
			mPlayerId = playerId;
		}

		public string userName { get { return mDisplayName; } }
		public string id { get { return mPlayerId; } }
	}
}
