using System;
using UnityEngine;
using CyterixSTL;

public class FlurryAnalyticsIntegration : IAnalyticsIntegration
{
	private static string mAndroidJavaClassName = "com.unity3d.player.UnityPlayer";
	private static string mCurrentActivityName = "currentActivity";
	
	private static AndroidJavaObject mAndroidJavaObject = null;	/* com.unity3d.player.UnityPlayer 類別底下的 currentActivity */
	
	private static string mF_AnalyticsInit = "initFlurryAnalytics";
	private static string mF_AnalyticsLogEvent = "logFlurryAnalyticsEvent";
	private static string mF_AnalyticsSetPlayerInfo = "setFlurryAnalyticsPlayerInfo";
	
	
	/// <summary>
	/// Fetches the static currentActivity field from UnityPlayer on first access and caches it;
	/// while the fetch yields null, each later access tries again.
	/// </summary>
	private static AndroidJavaObject JavaObject	
	{
		get
		{
			if (mAndroidJavaObject == null)
			{
				AndroidJavaClass jc = new AndroidJavaClass(mAndroidJavaClassName);	
				mAndroidJavaObject = jc.GetStatic<AndroidJavaObject>(mCurrentActivityName);
			}
			
			return mAndroidJavaObject;
		}
	}
	
	/// <summary>
	/// Returns true only when the Java init call was made. Player info is sent first, and its
	/// result is ignored.
	/// </summary>
	public bool Init(string analyticsToolKeyId, AnalyticsPlayerInfo playerInfo, object[] settingDatas)
	{
		bool retValue = false;
		
		// 設置 菜鳥端 UserInfo
		SetPlayerInfo(playerInfo);
		
		if (JavaObject != null)
		{
			// Only the first element is read, and it must be an AnalyticsToolLogLevel. A null or
			// empty array, or a null element, gives level 0.
			int logLevel = (settingDatas != null && settingDatas.Length > 0 && settingDatas[0] != null) ? (int)((AnalyticsToolLogLevel)settingDatas[0]) : 0;
			
			// 初始化 Android Flurry
			JavaObject.Call(mF_AnalyticsInit, new object[] { analyticsToolKeyId, logLevel });
			// True means the call was dispatched; any failure on the Java side is not reported
			// here.
			retValue = true;
		}
		else
		{
			CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, "FlurryAnalyticsIntergation Init Error : The JavaObj is Null", null);
		}
		
		return retValue;
	}
	
	public bool SendEvent(string analyticsEvent, object[] sendDatas)
	{
		bool retValue = false;
		
		// A null sendDatas array returns false without logging anything.
		if (JavaObject != null && sendDatas != null)
		{
			Dictionary<string, object> argsDic = null;
			
			// A non-null array is required, and its first element, if any, must be null or a
			// Dictionary<string, object>. For non-transaction events a null dictionary reaches
			// Java as a null map.
			if (sendDatas.Length > 0 && sendDatas[0] != null)
			{
				argsDic = (Dictionary<string, object>)sendDatas[0];
			}
			
			// A "transaction" event must carry non-null productId, price and currency entries.
			// They are checked in that order, so only the first missing one is logged.
			if (analyticsEvent.Equals("transaction"))
			{
				if (argsDic == null || !argsDic.ContainsKey("productId") || argsDic["productId"] == null)
				{
					CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, "Send Transaction, No Contain key = productId ! or productId's value is null!", null);
					return retValue;
				}
				else if (!argsDic.ContainsKey("price") || argsDic["price"] == null)
				{
					CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, "Send Transaction, No Contain key = price ! or price's value is null!", null);
					return retValue;
				}
				else if (!argsDic.ContainsKey("currency") || argsDic["currency"] == null)
				{
					CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, "Send Transaction, No Contain key = currency ! or currency's value is null!", null);
					return retValue;
				}
				
				JavaObject.Call(mF_AnalyticsLogEvent, new object[] { analyticsEvent.ToString(), DictionaryToJavaHashMap(argsDic) });
				retValue = true;
			}
			else
			{
				JavaObject.Call(mF_AnalyticsLogEvent, new object[] { analyticsEvent.ToString(), DictionaryToJavaHashMap(argsDic) });
				retValue = true;
			}
		}
		
		return retValue;
	}
	
	/// <summary>
	/// Builds a string map of UserId, Gender and Age and passes it to Java. It returns false
	/// without a call when the Java object or playerinfo is null.
	/// </summary>
	private bool SetPlayerInfo(AnalyticsPlayerInfo playerinfo)
	{
		bool retValue = false;
		
		if (JavaObject != null && playerinfo != null)
		{
			Dictionary<string, object> infoDic = new Dictionary<string, object>();
			infoDic.Add("UserId", playerinfo.UserId);
			infoDic.Add("Gender", playerinfo.Gender.ToString());
			// Age comes from the current UTC year minus BirthYear, so a BirthYear 25 years back
			// gives "25", whatever the birthday.
			infoDic.Add("Age", (CyterixUtils.GetUtcNow().Year - playerinfo.BirthYear).ToString());
			
			// The single map goes through Call's params array as its only argument.
			JavaObject.Call(mF_AnalyticsSetPlayerInfo, DictionaryToJavaHashMap(infoDic));
			retValue = true;
		}
		
		return retValue;
	}

	// =========================================================================================	// MARK : Helper
	private static AndroidJavaObject DictionaryToJavaHashMap(Dictionary<string, object> dictionary)
	{
		// A null dictionary yields a null map rather than an empty HashMap.
		if (dictionary == null)
		{
			return null;
		}
		
		var jObj = new AndroidJavaObject("java.util.HashMap", new object[0]);
		// The put method ID is looked up once per map and reused for every entry through raw JNI
		// calls.
		IntPtr method_Put = AndroidJNIHelper.GetMethodID(jObj.GetRawClass(), "put",
			"(Ljava/lang/Object;Ljava/lang/Object;)" + "Ljava/lang/Object;");
		
		foreach(System.Collections.Generic.KeyValuePair<string, object> pair in dictionary)
		{
			// Every key and value becomes a java.lang.String, so values must be strings; the cast
			// fails for any other type. The local wrappers are disposed after each put, while the
			// map keeps its own references.
			using (AndroidJavaObject k = new AndroidJavaObject("java.lang.String", pair.Key))
			using (AndroidJavaObject v = new AndroidJavaObject("java.lang.String", (string)pair.Value))
			{	
				AndroidJNI.CallObjectMethod(jObj.GetRawObject(),
					method_Put, AndroidJNIHelper.CreateJNIArgArray(new object[] { k, v }));
			}
		}
		
		// The caller receives the HashMap wrapper, and it is not disposed here.
		return jObj;
	}
}
