using UnityEngine;
using UnityEngine.Cloud.Analytics;

namespace UnityEngine.Cloud.Analytics
{
    /// <summary>
    /// UnityAnalytics 결과 값 표시
    /// </summary>
    public enum AnalyticsResult
    {
        // 요약:
        //     Returned if the SDK call was successful.
        Ok = 0,
        // 요약:
        //     Returned if the SDK has not been initialized before use.
        NotInitialized = 1,
        // 요약:
        //     Returned if application developer has disabled playtime analytics in the project's service
        //     settings.
        AnalyticsDisabled = 2,
        // 요약:
        //     Returned if too many custom events are sent in a short period.
        TooManyItems = 3,
        // 요약:
        //     Returned if a single event exceeds size limits.
        SizeLimitReached = 4,
        // 요약:
        //     Returned if too many http requests are sent.
        TooManyRequests = 5,
        // 요약:
        //     Returned if a custom event contains invalid attributes.
        InvalidData = 6,
        // 요약:
        //     Returned if a custom event cannot be sent using Unity.
        UnsupportedPlatform = 7,
    }

    /// <summary>
    /// UnityAnalytics 일반 표시 용도
    /// </summary>
    public enum LogLevel
    {
        // 요약:
        //     No log events will be reported.
        None = 0,
        // 요약:
        //     Reports only Error-level messages.
        Error = 1,
        // 요약:
        //     Reports error and warning-level messages.
        Warning = 2,
        // 요약:
        //     Reports all error, warning and general information level messages.
        Info = 3,
    }

    /// <summary>
    /// UnityAnalytics 성별 표시
    /// </summary>
    public enum SexEnum
    {
        /// <summary>
        /// Explicit values fix the numbers, so reordering these members does not change what is
        /// stored.
        /// </summary>
        M = 0,
        F = 1,
        /// <summary>
        /// U is 2.
        /// </summary>
        U = 2,
    }
}
