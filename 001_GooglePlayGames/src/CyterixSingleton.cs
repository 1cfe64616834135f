using Cyterix;

/// <summary>
/// Short names for the game's Singleton&lt;X&gt; services; each is created on first use.
/// </summary>
public static class CyterixSingleton
{
    public static MissionEventService MissionEventService { get { return Singleton<MissionEventService>.Instance; } }
}
