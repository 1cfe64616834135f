/*
 * Runs the transition into a battle wave as a chain of callbacks, where each screen effect or
 * cutscene calls the next step when it finishes, until the Battle period is queued. Boss waves add
 * a warning effect, a fade-in, the boss and boss_open cutscenes and boss music; other waves play
 * the open or open_not_first_wave cutscene. mIsFirstTimeIn is cleared on exit, so a later entry of
 * the same instance plays the later-wave variants and skips the self-side start checks.
 */
using UnityEngine;
using Cyterix;

public class EnterBattlePeriod : BaseBattlePeriod
{
    /// <summary>
    /// True until the first OnExit; selects first-wave cutscenes and whether self-side checks run.
    /// </summary>
    private bool mIsFirstTimeIn = true;

    #region implement interface ==========
    /// <summary>
    /// Returns early when no battle UI exists, after pet scaling and closing any loading screen.
    /// Otherwise the pet grids are locked for the whole transition and unlocked in
    /// OnStartBattleTransitionsFinish.
    /// </summary>
    protected override void OnStart()
    {
        InstanceService<BattleService>.Instance.ChangePetScale();

        if (!InstanceService<LoadingService>.IsNull())
            InstanceService<LoadingService>.Instance.Close();

        if (BattleMainUIComp.Instance == null)
            return;

        InstanceService<BattleService>.Instance.SetBattleSpeed();

        BattleMainUIComp.Instance.LockPetGrids();
        BattleMainUIComp.Instance.CanelAllSelected();

        // Boss waves start silent; boss music begins later in PlayBossOpenCutscene.
        if (InstanceService<BattleService>.Instance.IsBossPeriod == true)
            InstanceService<GameAudioService>.Instance.StopBackGroundMusic();
        else
        {
            InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.Battle);
            BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.FadeOut);
        }
        PlayBeforeBattle();
    }
    protected override void OnExit()
    {
        mIsFirstTimeIn = false;
    }
    #endregion

    /// <summary>
    /// Prepares the field before the opening cutscene. On the first non-boss wave only the
    /// enemy-state reset plays; later non-boss waves clear enemies and reset self pets; boss waves
    /// clear enemies and reset self pets except on first entry. Both branches wait for a fade-out
    /// before PlayEnterBattleCutscene.
    /// </summary>
    private void PlayBeforeBattle()
    {
        if (InstanceService<BattleService>.Instance.IsBossPeriod == true)
        {
            PlayCleanEnemyCustscene();
            if (mIsFirstTimeIn == false)
                PlayResetStateCustscene(false);
            BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.FadeOut, null, PlayEnterBattleCutscene);
        }
        else
        {
            if (mIsFirstTimeIn == true)
                PlayResetStateCustscene(true);
            else
            {
                PlayCleanEnemyCustscene();
                PlayResetStateCustscene(false);
            }
            BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.FadeOut, null, OnBeforeBattleTransitionsFinish);
        }
    }

    #region Step Methods ==========
    private void OnBeforeBattleTransitionsFinish()
    {
        PlayEnterBattleCutscene();
    }

    #region 播放戰鬥開始前的鏡頭動畫
    /// <summary>
    /// A boss wave plays open_without_enemy before the boss warning on first entry and goes
    /// straight to the warning later; non-boss waves play open or open_not_first_wave.
    /// </summary>
    private void PlayEnterBattleCutscene()
    {
        CyterixDebug.Log(CyterixDebug.Type.Battle, "EnterBattlePeriod => PlayEnterBattleCutscene : IsBossPeriod = " + InstanceService<BattleService>.Instance.IsBossPeriod + "  mIsFirstTimeIn = " + mIsFirstTimeIn);
        if (InstanceService<BattleService>.Instance.IsBossPeriod == true)
        {
            if (mIsFirstTimeIn == true)
                InstanceService<CutsceneService>.Instance.PlayCutscene("open_without_enemy", null, PlayBossWarningTransitions);
            else
                PlayBossWarningTransitions();
        }
        else
        {
            if (mIsFirstTimeIn == true)
                InstanceService<CutsceneService>.Instance.PlayCutscene("open", null, OnPlayEnterBattleCutsceneComplete);
            else
                InstanceService<CutsceneService>.Instance.PlayCutscene("open_not_first_wave", null, OnPlayEnterBattleCutsceneComplete);
        }
    }
    /// <summary>
    /// On a first non-boss wave this resets self state (argument false); on later waves it resets
    /// enemy state (argument true), the side PlayBeforeBattle did not reset.
    /// </summary>
    private void OnPlayEnterBattleCutsceneComplete()
    {
        if (InstanceService<BattleService>.Instance.IsBossPeriod == true)
            PlayBossWarningTransitions();
        else
        {
            PlayResetStateCustscene(!mIsFirstTimeIn);
            PlayStartBattleTransitions();
        }
    }
    #endregion

    #region BOSS ==========
    /// <summary>
    /// Boss sequence: BossWarning, then FadeIn, then FadeOut with a delayed sound and the boss
    /// cutscene, then another fade-out into boss_open, and finally PlayStartBattleTransitions.
    /// </summary>
    private void PlayBossWarningTransitions()
    {
        BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.BossWarning, null, OnBossWarningTransitionsFinish);
    }

    private void OnBossWarningTransitionsFinish()
    {
        BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.FadeIn, null, OnBossWarningFadInTransitionsFinish);
    }


    private void OnBossWarningFadInTransitionsFinish()
    {
        BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.FadeOut);
        // The delayed sound runs as a coroutine on the audio service and is skipped when that
        // service has no instance.
        if (InstanceService<AudioService>.Instance != null)
            InstanceService<AudioService>.Instance.StartCoroutine(InstanceService<AudioService>.Instance.PlayDelaySound("fight_101", 0.9f));
        InstanceService<CutsceneService>.Instance.PlayCutscene("boss", null, PlayBossOpenCutscene);
    }
    private void PlayBossOpenFadeOut()
    {
        InstanceService<CutsceneService>.Instance.PlayCutscene("boss_open", null, PlayStartBattleTransitions);
    }
    /// <summary>
    /// Starts boss music and resets self pets during the fade-out; the fade's callback plays
    /// boss_open.
    /// </summary>
    private void PlayBossOpenCutscene()
    {
        BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.FadeOut, null, PlayBossOpenFadeOut);
        InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.Boss);
        PlayResetStateCustscene(false);
    }
    #endregion

    #region 玩家戰鬥動畫
    /// <summary>
    /// First entry shows the Start effect; later waves show buff effects and StartNotFirstWave.
    /// Both end in OnStartBattleTransitionsFinish.
    /// </summary>
    private void PlayStartBattleTransitions()
    {
        if (mIsFirstTimeIn == true)
            BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.Start, null, OnStartBattleTransitionsFinish);
        else
        {
            InstanceService<BattleService>.Instance.ShowBuffFx();
            BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.StartNotFirstWave, null, OnStartBattleTransitionsFinish);
        }
    }
    /// <summary>
    /// Self-side formation, special skill and equipment checks run only on first entry; the
    /// opponent's run on every entry.
    /// </summary>
    private void OnStartBattleTransitionsFinish()
    {
        InstanceService<BattleService>.Instance.SetNextPeriod(BattlePeriodType.Battle);
        BattleMainUIComp.Instance.UnLockPetGrids();
        if (mIsFirstTimeIn == true)
        {
            InstanceService<BattleService>.Instance.CheckFormation(BattleSide.Self);
            InstanceService<BattleService>.Instance.CheckSpecialSkillLaunch(BattleSide.Self);
            InstanceService<BattleService>.Instance.CheckEquipmentBuff(BattleSide.Self);
        }
        InstanceService<BattleService>.Instance.CheckFormation(BattleSide.Opponent);
        InstanceService<BattleService>.Instance.CheckSpecialSkillLaunch(BattleSide.Opponent);
        InstanceService<BattleService>.Instance.CheckEquipmentBuff(BattleSide.Opponent);
    }
    private void OnPlayFadeOutFinish()
    {

    }
    #endregion

    #region 通關畫面
    /// <summary>
    /// Boss-clear sequence: boss music, then BossPassFadeIn, whose callback plays BossPassFadeOut.
    /// </summary>
    private void OnPlayBossComplete()
    {
        InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.Boss);
        BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.BossPassFadeIn, null, OnPlayBossPassPadeInComplete);
    }
    private void OnPlayBossPassPadeInComplete()
    {
        BattleMainUIComp.Instance.PlayLargeEffect(LargeEffectType.BossPassFadeOut);
    }
    #endregion

    /// <summary>
    /// Finish step that also applies arena buffs; on first entry both sides' special skills are
    /// checked, and opponent buff, formation and equipment checks run only in Arena regions.
    /// </summary>
    private void OnBattleStartFinish()
    {
        InstanceService<BattleService>.Instance.SetNextPeriod(BattlePeriodType.Battle);
        BattleMainUIComp.Instance.UnLockPetGrids();
        if (mIsFirstTimeIn == true)
        {
            InstanceService<BattleService>.Instance.CheckArenaBuff(BattleSide.Self);
            InstanceService<BattleService>.Instance.CheckFormation(BattleSide.Self);
            InstanceService<BattleService>.Instance.CheckSpecialSkillLaunch(BattleSide.Self);
            InstanceService<BattleService>.Instance.CheckSpecialSkillLaunch(BattleSide.Opponent);
            InstanceService<BattleService>.Instance.CheckEquipmentBuff(BattleSide.Self);
        }
        if (InstanceService<BattleContentService>.Instance.RegionalType == RegionalLevel.Arena)
        {
            InstanceService<BattleService>.Instance.CheckArenaBuff(BattleSide.Opponent);
            InstanceService<BattleService>.Instance.CheckFormation(BattleSide.Opponent);
            InstanceService<BattleService>.Instance.CheckSpecialSkillLaunch(BattleSide.Opponent);
            InstanceService<BattleService>.Instance.CheckEquipmentBuff(BattleSide.Opponent);
        }
    }
    #endregion

    #region Custscene ==========
    /// <summary>
    /// isEnemy true plays reset_state_enemy, and only outside boss waves. Otherwise each self seat
    /// from 1 to 6 has its model rotation reset, and seats 1 to 3 are bound to Player_1 to Player_3
    /// of reset_state_self before it plays; a pet is required in each of those six seats.
    /// </summary>
    private void PlayResetStateCustscene(bool isEnemy)
    {
        CyterixDebug.Log(CyterixDebug.Type.Battle, "EnterBattlePeriod => PlayResetStateCustscene : isEnemy = " + isEnemy);
        if (isEnemy == true)
        {
            if (InstanceService<BattleService>.Instance.IsBossPeriod == false)
                InstanceService<CutsceneService>.Instance.PlayCutscene("reset_state_enemy");
        }
        else
        {

            for (int i = 1; i <= 6; i++)
            {
                BattlePetComp tmpPetComp = InstanceService<BattleService>.Instance.GetBattlePet(BattleSide.Self, i);
                BattlePetEffectComp tmpPetEffectComp = tmpPetComp.GetBattlePetEffectComp();
                if (tmpPetEffectComp.ModelObj != null )
                    tmpPetEffectComp.ModelObj.transform.localRotation = Quaternion.identity;
                if( i <= 3)
                    InstanceService<CutsceneService>.Instance.ChangeConnectObject("reset_state_self", "Player_" + i, tmpPetComp.name);
            }
            InstanceService<CutsceneService>.Instance.PlayCutscene("reset_state_self", null);
        }
    }

    private void PlayCleanEnemyCustscene()
    {
        InstanceService<CutsceneService>.Instance.PlayCutscene("clean_enemy", null);
    }
    #endregion
}
