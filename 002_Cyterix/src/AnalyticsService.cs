/*
 * Forwards analytics setup and custom events to a single IAnalyticsIntegration held by this
 * singleton. Init must run before SendEvent, because SendEvent only logs an error and returns
 * false while no integration is stored. Failures are reported through CyterixDebug and a false
 * result, not through exceptions.
 */
using System;
using UnityEngine;
using CyterixSTL;

public class AnalyticsService : Cyterix.Singleton<AnalyticsService>
{
    // 分析系統物件
    private IAnalyticsIntegration mAI = null;
	//--------------------------------------------------
    // 初始化分析系統
	/// <summary>
	/// 初始化分析系統
	/// </summary>
	/// <returns>是否初始化成功</returns>
    /// <param name="ai">給分析系統實作IAnalyticsIntegration</param>
    /// <param name="keyId">提供key Id</param>
 	/// <param name="playerInfo">設定玩家資訊(沒有就給null)</param>
	/// <param name="settingDatas">給其他實作的資料(可不給，因每個不同可能需要額外資料設定)</param>
    public bool Init(IAnalyticsIntegration ai, string keyId, AnalyticsPlayerInfo playerInfo, params object[] settingDatas)
    {
        bool ret = false;

        if (ai != null)
        {
            // The integration is stored before the key is checked, so with an empty keyId later
            // SendEvent calls still reach it even though its own Init was never called.
            mAI = ai;
            if (String.IsNullOrEmpty(keyId))
            {
                CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, "Init analytics failed! SingletonService have No Setting Analytics Key");
            }
            else
            {
                // The result is whatever the integration's Init returns, and settingDatas is
                // passed through unchanged.
                ret = mAI.Init(keyId, playerInfo, settingDatas);
            }
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, "Init analytics failed! Check if send null data");
        }

        return ret;
    }
	//--------------------------------------------------
	/// <summary>
	/// 送出分析系統紀錄事件
	/// </summary>
    /// <param name="customEvent">自訂事件</param>
    /// <param name="sendDatas">個別事件紀錄相關參數(沒有給null)</param>
    public bool SendEvent(string customEvent, params object[] sendDatas)
    {
        bool isSendOk = false;

        if (mAI != null)
        {
            // customEvent and sendDatas are handed on without any checks here.
            isSendOk = mAI.SendEvent(customEvent, sendDatas);
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, "Analytics is null , not initialized");
        }

        return isSendOk;
    }
}
