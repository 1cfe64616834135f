using UnityEngine;

/// <summary>
/// The framework's time source, read from Unity's Time.
/// </summary>
public static class CyterixTime
{
    public static float deltaTime
    {
        get { return Time.deltaTime; }
    }

    public static float time
    {
        get { return Time.time; }
    }

    /// <summary>
    /// The frame's delta: scaled by Time.timeScale, or unscaled when isScaled is false.
    /// </summary>
    public static float getUnityDt(bool isScaled = true)
    {
        return isScaled ? Time.deltaTime : Time.unscaledDeltaTime;
    }
}
