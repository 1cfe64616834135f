using Cyterix;

/// <summary>
/// Short names for the running services that the battle periods reach for. Each property is the
/// service's own InstanceService&lt;X&gt;.Instance, so it is null while that service is not running.
/// </summary>
public static class CyterixInstance
{
    public static BattleService BattleService { get { return InstanceService<BattleService>.Instance; } }
    public static BattleContentService BattleContentService { get { return InstanceService<BattleContentService>.Instance; } }
    public static CutsceneService CutsceneService { get { return InstanceService<CutsceneService>.Instance; } }
    public static AdvSystemService AdvSystemService { get { return InstanceService<AdvSystemService>.Instance; } }
    public static ArenaService ArenaService { get { return InstanceService<ArenaService>.Instance; } }
    public static GameAudioService GameAudioService { get { return InstanceService<GameAudioService>.Instance; } }
    public static GameMessageBox GameMessageBox { get { return InstanceService<GameMessageBox>.Instance; } }
    public static GuiService GuiService { get { return InstanceService<GuiService>.Instance; } }
    public static LoadingService LoadingService { get { return InstanceService<LoadingService>.Instance; } }
    public static NpcPetService NpcPetService { get { return InstanceService<NpcPetService>.Instance; } }
    public static TeachService TeachService { get { return InstanceService<TeachService>.Instance; } }

    /// <summary>
    /// For calls such as CyterixInstance.TeachService.IsNull(): true when the service is not
    /// running, or its object has been destroyed (Unity's null).
    /// </summary>
    public static bool IsNull(this CyterixComponent component)
    {
        return component == null;
    }
}
