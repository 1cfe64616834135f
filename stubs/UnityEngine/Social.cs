// Stand-in for UnityEngine.Social: static access to the active social backend (the not-signed-in Local one unless the code sets another).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform sActive;

		public static ISocialPlatform Active { get { return sActive ?? (sActive = new Local()); } set { sActive = value; } }
		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}
}
