// Stands in for the Play Games plug-in's GooglePlayGames.PlayGamesLocalUser: the signed-in player, whom the platform's Authenticate sets.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser
	{
		private PlayGamesPlatform mPlatform;

		internal PlayGamesLocalUser(PlayGamesPlatform platform)
			: base(string.Empty, string.Empty, string.Empty)
		{
			mPlatform = platform;
		}

		public bool authenticated { get { return mPlatform.IsAuthenticated(); } }

		public void Authenticate(Action<bool> callback)
		{
			mPlatform.Authenticate(callback);
		}
	}
}
