// Stands in for the Play Games plug-in's GooglePlayGames.PlayGamesPlatform: the Social platform of Google Play Games. Nobody is signed in unless a test calls SetTestUser; no call reaches Google.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		private static PlayGamesPlatform sInstance;

		// The account a test signs in with; null means no Google account on this device.
		private static string sTestUserId;
		private static string sTestUserName;
		private static string sTestServerAuthCode;

		private PlayGamesLocalUser mLocalUser;
		private bool mAuthenticated;
		private Dictionary<string, Achievement> mAchievements = new Dictionary<string, Achievement>();
		private Dictionary<string, long> mScores = new Dictionary<string, long>();

		private PlayGamesPlatform()
		{
			mLocalUser = new PlayGamesLocalUser(this);
		}

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (sInstance == null)
					sInstance = new PlayGamesPlatform();
				return sInstance;
			}
		}

		/// <summary>
		/// Makes this platform Social.Active and returns it.
		/// </summary>
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		/// <summary>
		/// Test hook: the account the next Authenticate signs in with, and the server auth code it gets; a null id
		/// removes it and signs out.
		/// </summary>
		public static void SetTestUser(string userId, string userName, string serverAuthCode)
		{
			sTestUserId = userId;
			sTestUserName = userName;
			sTestServerAuthCode = serverAuthCode;
			if (userId == null && sInstance != null)
				sInstance.SignOut();
		}

		#region ISocialPlatform
		public ILocalUser localUser { get { return mLocalUser; } }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (mAuthenticated)
			{
				Achievement achievement = GetAchievement(achievementID);
				achievement.IsRevealed = true;
				if (progress >= 100.0)
					achievement.IsUnlocked = true;
			}
			if (callback != null)
				callback(mAuthenticated);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (mAuthenticated)
			{
				long best;
				if (!mScores.TryGetValue(board, out best) || score > best)
					mScores[board] = score;
			}
			if (callback != null)
				callback(mAuthenticated);
		}

		public ILeaderboard CreateLeaderboard()
		{
			return new PlayGamesLeaderboard(this);
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("PlayGamesPlatform: ShowAchievementsUI (no UI in the stand-in)");
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log("PlayGamesPlatform: ShowLeaderboardUI (no UI in the stand-in)");
		}
		#endregion

		/// <summary>
		/// Signs in the test account if one is set; otherwise answers false (not signed in).
		/// </summary>
		public void Authenticate(Action<bool> callback)
		{
			mAuthenticated = sTestUserId != null;
			if (callback != null)
				callback(mAuthenticated);
		}

		public bool IsAuthenticated()
		{
			return mAuthenticated;
		}

		public void SignOut()
		{
			mAuthenticated = false;
		}

		public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
		{
			if (callback == null)
				return;
			if (mAuthenticated)
				callback(CommonStatusCodes.Success, sTestServerAuthCode ?? string.Empty);
			else
				callback(CommonStatusCodes.SignInRequired, string.Empty);
		}

		public string GetUserId()
		{
			return mAuthenticated ? sTestUserId : string.Empty;
		}

		public string GetUserDisplayName()
		{
			return mAuthenticated ? sTestUserName : string.Empty;
		}

		/// <summary>
		/// The achievement as this platform knows it; an id never reported is locked, hidden and not incremental.
		/// </summary>
		public Achievement GetAchievement(string achievementId)
		{
			Achievement achievement;
			if (!mAchievements.TryGetValue(achievementId, out achievement))
			{
				achievement = new Achievement();
				mAchievements.Add(achievementId, achievement);
			}
			return achievement;
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			if (mAuthenticated)
				GetAchievement(achievementID).IsRevealed = true;
			if (callback != null)
				callback(mAuthenticated);
		}

		internal long GetReportedScore(string board)
		{
			long score;
			return mScores.TryGetValue(board, out score) ? score : 0;
		}
	}
}
