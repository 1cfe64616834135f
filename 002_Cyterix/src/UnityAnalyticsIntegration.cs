/*
 * Adapts a generic analytics interface to Unity Cloud Analytics. Init reads an optional log level
 * from settingDatas[0], starts the SDK with the given key, then pushes the player's gender, birth
 * year and user id. SendEvent treats sendDatas[0] as a string-keyed dictionary. The event name
 * "transaction" goes to the Transaction API after its fields are checked, and every other name
 * goes to CustomEvent with the dictionary as its parameters. The SDK is started only in Init.
 */
using UnityEngine;
using CyterixSTL;
using UnityEngine.Cloud.Analytics;

public class UnityAnalyticsIntegration : IAnalyticsIntegration
{
	#region IAnalyticsIntegration implementation

	public bool Init (string analyticsToolKeyId, AnalyticsPlayerInfo playerInfo, object[] settingDatas)
	{
		// Init returns false only when a supplied settingDatas[0] cannot be cast to
		// AnalyticsToolLogLevel. A null, empty or null-first settings array counts as success.
		bool result = false;

		#region Log Level
		if (settingDatas != null && settingDatas.Length > 0 && settingDatas[0] != null)
		{
			try
			{
				// An object that is not an AnalyticsToolLogLevel throws here, and the catch below
				// logs it and leaves result false.
				AnalyticsToolLogLevel logLevel = (AnalyticsToolLogLevel)settingDatas[0];

				// Normal maps to Unity's Info level. A value outside these four cases leaves the
				// log level unchanged but still sets result to true.
				switch (logLevel)
				{
					case AnalyticsToolLogLevel.None:
						UnityEngine.Cloud.Analytics.UnityAnalytics.SetLogLevel(UnityEngine.Cloud.Analytics.LogLevel.None, true);
					break;
					case AnalyticsToolLogLevel.Normal:
						UnityEngine.Cloud.Analytics.UnityAnalytics.SetLogLevel(UnityEngine.Cloud.Analytics.LogLevel.Info, true);
					break;
					case AnalyticsToolLogLevel.Warning:
						UnityEngine.Cloud.Analytics.UnityAnalytics.SetLogLevel(UnityEngine.Cloud.Analytics.LogLevel.Warning, true);
					break;
					case AnalyticsToolLogLevel.Error:
						UnityEngine.Cloud.Analytics.UnityAnalytics.SetLogLevel(UnityEngine.Cloud.Analytics.LogLevel.Error, true);
					break;
				}

				result = true;
			}
			catch(System.Exception e)
			{
				CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, "convert object to AnalyticsToolLogLevel error! , object = " + settingDatas[0] + " , exception = " + e, null, true, false);
			}
		}
		else
		{
			result = true;
		}
		#endregion

		// This runs whether or not the log-level cast succeeded.
		UnityEngine.Cloud.Analytics.UnityAnalytics.StartSDK(analyticsToolKeyId);

		// The bool returned by SetPlayerInfo does not affect what Init returns.
		SetPlayerInfo(playerInfo);

		return result;
	}

	public bool SendEvent (string analyticsEvent, object[] sendDatas)
	{
		bool result = false;

		// Only the first element of sendDatas is ever read, and a null or missing one fails every
		// event type.
		if (sendDatas == null || sendDatas.Length == 0 || sendDatas[0] == null)
		{
			CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, "Please check if you send null data , or send no data to SendEvent", null,true, false);
			return result;
		}

		#region Send Event
		// https://docs.unity3d.com/Documentation/Manual/UNetAnalytics.html
		// https://docs.unity3d.com/Documentation/ScriptReference/Cloud.Analytics.UnityAnalytics.Transaction.html
		switch (analyticsEvent)
		{
			case "transaction":
				CyterixSTL.Dictionary<string, object> transactionDataDic;
				try{
					transactionDataDic = (CyterixSTL.Dictionary<string, object>)sendDatas[0];
				}
				catch(System.Exception e)
				{
					CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, "convert object to CyterixSTL.Dictionary<string, object> error! , object = " + sendDatas[0] + " , exception = " + e, null, true, false);
					return result;
				}

				// productId, price and currency are required, and a key holding null counts as
				// missing. Each failed check logs an error and returns false before anything is
				// sent.
				if (!transactionDataDic.ContainsKey("productId") || transactionDataDic["productId"] == null)
				{
					CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, "Send Transaction, No Contain key = productId ! or productId's value is null!", null,true, false);
					return result;
				}

				if (!transactionDataDic.ContainsKey("price") || transactionDataDic["price"] == null)
				{
					CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, "Send Transaction, No Contain key = price ! or price's value is null!", null,true, false);
					return result;
				}

				if (!transactionDataDic.ContainsKey("currency") || transactionDataDic["currency"] == null)
				{
					CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, "Send Transaction, No Contain key = currency ! or currency's value is null!", null,true, false);
					return result;
				}

				decimal price;
				try{
					// InvariantCulture means a string price such as "4.99" is read with a dot as
					// the decimal separator on any device locale. A boxed numeric value converts
					// directly.
					price = System.Convert.ToDecimal(transactionDataDic["price"], System.Globalization.CultureInfo.InvariantCulture);
				}
				catch(System.Exception e)
				{
					CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, "convert object to decimal error! , object = " + transactionDataDic["price"] + " , exception = " + e, null, true, false);
					return result;
				}

				string productId = transactionDataDic["productId"].ToString();
				string currency = transactionDataDic["currency"].ToString();
				// receipt and signature stay null when their keys are absent or hold null.
				string receipt = null;
				string signature = null;

				// [Optional] 
				if (transactionDataDic.ContainsKey("receipt") && transactionDataDic["receipt"] != null)
				{
					receipt = transactionDataDic["receipt"].ToString();
				}

				// [Optional] 
				if (transactionDataDic.ContainsKey("signature") && transactionDataDic["signature"] != null)
				{
					signature = transactionDataDic["signature"].ToString();
				}

				UnityEngine.Cloud.Analytics.UnityAnalytics.Transaction(productId, price, currency, receipt, signature );

				result = true;
			break;

			default:
				// Every event name other than "transaction" lands here and is sent as a custom
				// event named analyticsEvent.
				CyterixSTL.Dictionary<string, object> customEventDataDic = (CyterixSTL.Dictionary<string, object>)sendDatas[0];
				UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent(analyticsEvent.ToString(), customEventDataDic);

				result = true;
			break;
		}

		#endregion

		return result;
	}

	#endregion

	#region Function
	/// <summary>
	/// Returns false for null player info or a birth year of zero or less. In the second case the
	/// gender has already been sent, but the user id has not.
	/// </summary>
	private bool SetPlayerInfo(AnalyticsPlayerInfo playerInfo)
	{
		if (playerInfo != null)
		{
			// void SetUserGender(SexEnum sex)
			SexEnum sex = SexEnum.U; // Unknown
			// Any gender other than Male or Female is reported as U.
			switch(playerInfo.Gender)
			{
				case AnalyticsGender.Male: sex = SexEnum.M; break;
				case AnalyticsGender.Female: sex = SexEnum.F; break;
			}
			UnityEngine.Cloud.Analytics.UnityAnalytics.SetUserGender(sex);


			// void SetUserBirthYear(int year)
			if (playerInfo.BirthYear > 0)
			{
				UnityEngine.Cloud.Analytics.UnityAnalytics.SetUserBirthYear(playerInfo.BirthYear);
			}
			else
			{
				return false;
			}


			// void SetUserId(string customUserId)
			UnityEngine.Cloud.Analytics.UnityAnalytics.SetUserId(playerInfo.UserId.ToString());

			return true;
		}
		return false;
	}
	#endregion
}
