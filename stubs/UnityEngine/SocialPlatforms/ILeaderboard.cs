// Stand-in for UnityEngine.SocialPlatforms.ILeaderboard: a leaderboard whose scores are loaded from the backend.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILeaderboard
	{
		string id { get; set; }
		string title { get; }
		IScore localUserScore { get; }
		void LoadScores(Action<bool> callback);
	}
}
