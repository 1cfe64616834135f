/*
 * Analytics backend contract: Init and SendEvent each return a bool result.
 */
using Cyterix;

public interface IAnalyticsIntegration
{
    bool Init(string analyticsToolKeyId, AnalyticsPlayerInfo playerInfo, params object[] settingDatas);

    bool SendEvent(string analyticsEvent, params object[] sendDatas);
}
