/*
 * Implements the analytics integration interface with methods that ignore their arguments and each
 * return false.
 */
using UnityEngine;

public class GoogleAnalyticsIntegration : IAnalyticsIntegration
{
    public bool Init(string AnalyticsToolKeyId, AnalyticsPlayerInfo playerInfo, object[] settingDatas)
    {
        return false;
    }
	
    public bool SendEvent(string analyticsEvent, object[] sendDatas)
    {
        return false;
    }
	
    public bool SetPlayerInfo(AnalyticsPlayerInfo info)
    {
        return false;
    }

}
