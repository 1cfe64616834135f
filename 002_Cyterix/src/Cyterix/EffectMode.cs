namespace Cyterix
{
    /// <summary>
    /// Lower-case names are the literal text any name-based lookup must match; values run from
    /// transAnim = 0 to audio = 3.
    /// </summary>
    public enum EffectMode
    {
        transAnim,
        frameAnim,
        uvAnim,
        audio,
        // Sets the properties when the state starts: a transform animation of no duration.
        Start = transAnim,
    }
}
