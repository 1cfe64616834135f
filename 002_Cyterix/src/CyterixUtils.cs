using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shared helpers: random picks, the clock (synchronised with the server once logged in) and the
/// default layout values.
/// </summary>
public static class CyterixUtils
{
    public static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static Rect DefaultRect = new Rect(0, 0, 0, 0);
    public static Vector2 DefaultScale = Vector2.one;
    public static Vector2 DefaultPosition = Vector2.zero;

    /// <summary>
    /// Server milliseconds since 1970 (UTC) at LoginTime; 0 before login.
    /// </summary>
    public static long ServerTime = 0;
    public static DateTime LoginTime = DateTime.Now;
    /// <summary>
    /// The server's time zone, in hours from UTC.
    /// </summary>
    public static int ServerTimeZoneOffset = 0;

    public static bool IsInWindowEditor
    {
        get { return Application.platform == RuntimePlatform.WindowsEditor; }
    }

    #region Random
    /// <summary>
    /// An int from min to max, both included.
    /// </summary>
    public static int Random(int min, int max)
    {
        return UnityEngine.Random.Range(min, max + 1);
    }

    public static float Random(float min, float max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    /// <summary>
    /// One element of list, or null when it is empty.
    /// </summary>
    public static object Random(IList list)
    {
        if (list == null || list.Count == 0)
            return null;
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
    #endregion

    #region Time
    /// <summary>
    /// Local time, in ticks.
    /// </summary>
    public static long GetNowTime()
    {
        return DateTime.Now.Ticks;
    }

    /// <summary>
    /// UTC milliseconds since 1970: the server's clock once logged in, the device's before.
    /// </summary>
    public static long GetUtcNowTime()
    {
        if (ServerTime > 0)
            return ServerTime + (long)(DateTime.Now - LoginTime).TotalMilliseconds;
        return (DateTime.UtcNow.Ticks - Jan1st1970.Ticks) / TimeSpan.TicksPerMillisecond;
    }

    public static DateTime GetUtcNow()
    {
        return new DateTime(Jan1st1970.Ticks + GetUtcNowTime() * TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
    }
    #endregion
}
