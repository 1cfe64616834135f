/// <summary>
/// Implicit values 0 to 5, with LoadSceneAssetsBundle first and Pause last.
/// </summary>
public enum TraceGameState
{
    LoadSceneAssetsBundle,
    ReadyCountDown,
    StartGame,
    TimesUp,
    EndGame,
    Pause
}
