/*
 * Runs a battle cutscene viewer as a layout service, with public fields naming the battle scene,
 * NPC source, cutscenes and player card effect. Loading data first loads the config from Resources
 * when running in the Windows or macOS editor, then requests the battle asset bundles for the
 * current version. Init then adds four skill rows with only their ids set.
 */
using System.Collections;
using System.Collections.Generic;
using Cyterix;

class BattleCutsceneViewerMain : CyterixService
{
    public string _BattleScene = "s_battle_001";
    public string _NpcSourceName = "mob_001";

    public string _PlayerAtkCutscene = string.Empty;
    public string _PlayerHurtCutscene = string.Empty;

    public string _NpcAtkCutscene = string.Empty;
    public string _NpcHurtCutscene = string.Empty;

    public bool _IsEnemyUseCore = false;
    public BattleEffectType _PlayerCardEffect = BattleEffectType.atk_plus;
    public int _PlayerCardValue = 1;

    protected override void OnConstructor()
    {
        SetServiceType(ServiceType.Layout);
    }

    protected override void OnPreInit()
    {
    }

    protected override IEnumerator OnLoadData()
    {
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor ||
            UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXEditor )
        {
            // Yielded, so the config is loaded before the bundle request; builds outside these two
            // editor platforms skip it.
            yield return StartCoroutine(Cyterix.InstanceService<ResourceGroupService>.Instance.LoadConfigFromResources("config", null));
        }

        // Not yielded, so OnLoadData finishes without waiting for the bundles.
        Cyterix.InstanceService<ResourceGroupService>.Instance.LoadAssetBundles(CustomAssetBundleType.Battle.ToString(), Cyterix.InstanceService<GameSettingComp>.Instance._Version, null);
    }

    protected override void OnInit()
    {
        var tableTool = Cyterix.InstanceService<TableService>.Instance.GetTable(typeof(skill));
        var newSkillData = new skill.row();
        newSkillData.id = 1;
        tableTool.Add(newSkillData, -1);

        // A new row is created for each id so every Add gets its own object instead of one row
        // changed four times.
        newSkillData = new skill.row();
        newSkillData.id = 2;
        tableTool.Add(newSkillData, -1);

        newSkillData = new skill.row();
        newSkillData.id = 101;
        tableTool.Add(newSkillData, -1);

        newSkillData = new skill.row();
        newSkillData.id = 102;
        tableTool.Add(newSkillData, -1);
    }
    protected override void OnUpdate(float dt)
    {
    }
}
