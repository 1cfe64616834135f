// Stand-in for UnityEngine.SocialPlatforms.Local, Social.Active's default backend: nobody is signed in, so every request fails.
using System;

namespace UnityEngine.SocialPlatforms
{
	public class Local : ISocialPlatform
	{
		sealed class LocalUser : ILocalUser
		{
			public string userName { get { return "Lerpz"; } }
			public string id { get { return "1000"; } }
			public bool authenticated { get { return false; } }
			/// <summary>
			/// Always fails here, where Unity's Local backend signs in a built-in user and reports
			/// success.
			/// </summary>
			public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
		}

		sealed class Score : IScore
		{
			public long value { get { return 0; } }
		}

		sealed class Leaderboard : ILeaderboard
		{
			public string id { get; set; }
			public string title { get { return ""; } }
			public IScore localUserScore { get; } = new Score();
			public void LoadScores(Action<bool> callback) { if (callback != null) callback(false); }
		}

		readonly ILocalUser mLocalUser = new LocalUser();

		public ILocalUser localUser { get { return mLocalUser; } }
		public void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }
		public void ShowAchievementsUI() { }
		public void ShowLeaderboardUI() { }
		public ILeaderboard CreateLeaderboard() { return new Leaderboard(); }
	}
}
