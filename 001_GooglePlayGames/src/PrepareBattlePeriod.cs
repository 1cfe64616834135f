/*
 * Sets up a battle before pets are created. Outside the Arena the lucky soul request is sent first
 * and loading starts in its callback; Arena battles load at once. Loading adds the pets, then
 * starts twelve cutscene loads tracked by a pending counter, and CreatePet is queued when the
 * counter returns to zero.
 */
using System.Collections.Generic;
using UnityEngine;
using Cyterix;

public class PrepareBattlePeriod : BaseBattlePeriod
{
    /// <summary>
    /// Cutscene loads started but not yet completed.
    /// </summary>
    private int mWaitLoadResouceCount = 0;

    public PrepareBattlePeriod()
    {
    }

    #region implement interface ==========
    protected override void OnStart()
    {
        if (InstanceService<BattleContentService>.Instance.RegionalType != RegionalLevel.Arena)
            AskLuckySoul(1);
        else
            StartLoadData();
    }
    /// <summary>
    /// Leaving this period initializes the battle effect scene data.
    /// </summary>
    protected override void OnExit()
    {
        InstanceService<BattleEffectService>.Instance.InitSceneData();
    }
    #endregion

    private void StartLoadData()
    {
        // Keys are seat indexes; skill levels are refreshed only for non-null entries, while
        // AddPet gets each entry as stored.
        CyterixSTL.Dictionary<int, PetData> dic = InstanceService<BattleContentService>.Instance.BattlePetDatas;
        foreach (int key in dic.Keys)
        {
			if(dic[key]!=null)
			{
				dic[key].UpdatePetSkillLevel();
			}
            InstanceService<BattleService>.Instance.AddPet(dic[key], BattleSide.Self, key);
        }
        // A friend pet, if any, goes on the Friend side at seat 2.
        if (InstanceService<BattleContentService>.Instance.FriendBattlePet != null)
            InstanceService<BattleService>.Instance.AddPet(InstanceService<BattleContentService>.Instance.FriendBattlePet, BattleSide.Friend, 2);

        LoadCutsceneResource("open", "p_c_open");
        LoadCutsceneResource("open_not_first_wave", "p_c_open_not_first_wave");
        LoadCutsceneResource("open_without_enemy", "p_c_open_without_enemy");
        LoadCutsceneResource("boss_open", "p_c_open_boss");
        LoadCutsceneResource("win", "p_c_win_wait_time");
        LoadCutsceneResource("clear", "p_c_clear");

        LoadCutsceneResource("clean_enemy", "p_c_clean_enemy");
        LoadCutsceneResource("reset_state_self", "p_c_reset_state_self");
        LoadCutsceneResource("reset_state_enemy", "p_c_reset_state_enemy");
        LoadCutsceneResource("reset_all_state", "p_c_reset_all_state");

        LoadCutsceneResource("ultra_skill_look_Self", "p_c_ultra_skill_look_Self");
        LoadCutsceneResource("ultra_skill_look_Opponent", "p_c_ultra_skill_look_Opponent");
    }
    private void LoadCutsceneResource(string playName, string fileName, string[] fxList = null)
    {
        mWaitLoadResouceCount++;
        InstanceService<CutsceneService>.Instance.LoadCutscene(playName, OnLoadCutsceneComplete, fileName, fxList);
    }
    /// <summary>
    /// Proceeds only after the last outstanding load; with twelve started, the first eleven
    /// completions return early.
    /// </summary>
    private void OnLoadCutsceneComplete()
    {
        mWaitLoadResouceCount--;
        if (mWaitLoadResouceCount > 0)
            return;
        InstanceService<BattleService>.Instance.SetNextPeriod(BattlePeriodType.CreatePet);
    }
    private void AskLuckySoul(int section_id)
    {
        // The request always uses section 1, whatever the argument.
        section_id = 1;
        InstanceService<BattleService>.Instance.OnAskLuckySoulRequest(section_id, () => { StartLoadData(); });
    }
}
