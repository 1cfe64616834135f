// Stands in for the Play Games plug-in's GooglePlayGames.PlayGamesLeaderboard: a board whose scores load from what the platform was told.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesLeaderboard : ILeaderboard
	{
		private PlayGamesPlatform mPlatform;
		private string mId = string.Empty;
		private PlayGamesScore mLocalUserScore;

		internal PlayGamesLeaderboard(PlayGamesPlatform platform)
		{
			mPlatform = platform;
		}

		public string id { get { return mId; } set { mId = value; } }

		public string title { get { return mId; } }

		public IScore localUserScore { get { return mLocalUserScore; } }

		/// <summary>
		/// Fails unless a player is signed in; then the local user's score is the best one reported to this board.
		/// </summary>
		public void LoadScores(Action<bool> callback)
		{
			bool success = mPlatform.IsAuthenticated();
			if (success)
				mLocalUserScore = new PlayGamesScore(mPlatform.GetReportedScore(mId));
			if (callback != null)
				callback(success);
		}
	}
}
