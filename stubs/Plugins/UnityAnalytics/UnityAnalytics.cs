// Stands in for the Unity Analytics SDK (UnityEngine.Cloud.Analytics.UnityAnalytics, pre-5.2): each call is recorded in Calls and nothing is sent.
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
	public static class UnityAnalytics
	{
		static readonly List<string> sCalls = new List<string>();

		/// <summary>
		/// The calls made so far, one line each, e.g. "StartSDK(key)".
		/// </summary>
		public static List<string> Calls { get { return sCalls; } }

		public static void SetLogLevel(LogLevel logLevel, bool enableLogging)
		{
			sCalls.Add("SetLogLevel(" + logLevel + ", " + enableLogging + ")");
		}

		public static AnalyticsResult StartSDK(string appId)
		{
			sCalls.Add("StartSDK(" + appId + ")");
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			// Receipt and signature are ignored here and left out of Calls.
			sCalls.Add("Transaction(" + productId + ", " + amount + ", " + currency + ")");
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			// Only the entry count is recorded (0 for null), so the event data itself goes
			// nowhere.
			sCalls.Add("CustomEvent(" + customEventName + ", " + (eventData == null ? 0 : eventData.Count) + ")");
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult SetUserGender(SexEnum gender)
		{
			sCalls.Add("SetUserGender(" + gender + ")");
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult SetUserBirthYear(int birthYear)
		{
			sCalls.Add("SetUserBirthYear(" + birthYear + ")");
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult SetUserId(string userId)
		{
			sCalls.Add("SetUserId(" + userId + ")");
			return AnalyticsResult.Ok;
		}
	}
}
