/*
 * Calls RegisterTable.Register, then registers SkillService and PlayerDataService while loading
 * data, for a singleton service whose init step does nothing.
 */
using Cyterix;
using System.Collections;

public class BattleCutsceneViewerSingleton : CyterixService
{
    public BattleCutsceneViewerSingleton()
    { }

    protected override void OnConstructor()
    {
        SetServiceType(ServiceType.Singleton);
    }

    protected override IEnumerator OnLoadData()
    {
        RegisterTable.Register();

        Register(typeof(SkillService));
        Register(typeof(PlayerDataService));

        yield break;
    }

    protected override void OnInit()
    { }
}
