// Stand-in for UnityEngine.SocialPlatforms.ISocialPlatform: the social backend behind UnityEngine.Social (the members the code reaches).
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
		ILeaderboard CreateLeaderboard();
	}
}
