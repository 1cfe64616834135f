/*
 * Plays full-screen battle effects: fades, battle start and wave banners, win/lose banners, boss
 * warning and boss pass, ultra ("max") skill layouts, and the coop-skill overlay. Each Play call
 * stores one finish callback. The effect runs by showing a panel or starting an animation, and
 * that panel's finish handler, registered in OnConstructor or OnInit, calls the stored callback
 * through OnLargeEffectFinish. Start, StartNotFirstWave and BossWarning first wait for the fade to
 * clear and then show their banner. Arena and other battles use different start panels, and only
 * non-arena battles set up the boss panels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CyterixSTL;
using Cyterix;

public class LargeEffectUIComp : CyterixComponent
{
    /// <summary>
    /// Wraps one loaded max-skill layout and its skill-name text, so the layout can be shown again
    /// and again without being reloaded.
    /// </summary>
    public class MaxSkillLayoutData
    {
        private BaseUI mUI;

        private Image[] mPosts = new Image[2];

        private EditText mSkillName;

        public MaxSkillLayoutData(BaseUI ui)
        {
            this.mUI = ui;
            this.mSkillName = (EditText)this.mUI.GetChild("ultra_skill02/skilll_name");
        }

        /// <summary>
        /// Opponent pets play PetDeathPlay and all other pets play LayoutPlay. These are the only
        /// two states that OnMaxSkillPlayAnimationFinish acts on.
        /// </summary>
        public void Show(BattlePetComp petComp, skill.row skillRow)
        {
            this.mSkillName.Text = skillRow.name;
            this.mUI.IsVisible = true;//開始播放MaxSkill上框入框、中間長條圖入場、技能名發光等等效果

            this.mUI.PlayEffectAnimation((petComp.Side == BattleSide.Opponent) ? GuiState.PetDeathPlay : GuiState.LayoutPlay);
        }

        public void Hide()
        {
            if (this.mUI != null)
            {
                this.mUI.IsVisible = false;
            }
        }

        private string GetMaxSkillTextureName(skill.row row)
        {
            return string.Format("s{0:D3}.png", row.id);
        }
    }

    #region Delegate

    public delegate void OnLargeEffectPlayFinishFunPtr();

    public delegate void OnFadeFinishFunPtr();

    public delegate void OnMaxSkillFinishPtr();

    public delegate void OnBossWarningFinishPtr();

    public delegate void OnBattleStartFinishPtr();

    public delegate void OnBattleEndFinishPtr();

    #endregion

    #region private variable

    /// <summary>
    /// Holds one slot that each OnFadeIn or OnFadeOut call overwrites. If a second fade starts
    /// before the first one finishes, the first fade's callback is lost.
    /// </summary>
    private LargeEffectUIComp.OnFadeFinishFunPtr OnFadeFinish;

    /// <summary>
    /// Replaced by every Play call, even with null, so only the latest effect's caller is notified.
    /// </summary>
    private LargeEffectUIComp.OnLargeEffectPlayFinishFunPtr OnLargeEffectPlayFinish;

    // True while a win or lose banner started by Play is showing, so only that banner's end runs
    // the Play callback; a banner shown through ShowBattleEnd leaves an earlier one alone.
    private bool mIsBattleEndFromPlay;

    private Cyterix.Panel mUI;

    private Cyterix.Panel mVictory;

    private Cyterix.Panel mFailed;

    private Cyterix.Panel mBossWarning;

    private Cyterix.Panel mBossPass;

    private Cyterix.Panel mCoopSkillPass;

    /// <summary>
    /// Loaded max-skill layouts, keyed by the layout name that NameConvention derives from the
    /// skill. Skills that map to the same name share one layout.
    /// </summary>
    private CyterixSTL.Dictionary<string, MaxSkillLayoutData> mMaxSkillLayoutDatas = new CyterixSTL.Dictionary<string, MaxSkillLayoutData>();

    /// <summary>
    /// A scratch copy of the current coop launchers. It is cleared and refilled on each coop start.
    /// </summary>
    private CyterixSTL.List<BattlePetComp> mCoopSkillerLauncherList = new CyterixSTL.List<BattlePetComp>();

    private Image mFade;

    private BaseUI mBattleStart;

    private Panel mBattleStartNotFirstWave;

    private EditText mNowWave;

    private EditText mWaveProcess;

    private Image[] mCoopSkillPetImgs;

    private Image mCookSkillNameImg;

    private Image mCookSkillNameLightImg;

    #endregion

    #region public variable
    /// <summary>
    /// Set by callers, unlike the Play callback. These stay in place across effects and are invoked
    /// every time their effect ends.
    /// </summary>
    public LargeEffectUIComp.OnBattleStartFinishPtr OnBattleStartFinish;

    public LargeEffectUIComp.OnBattleEndFinishPtr OnBattleEndFinishCallback;

    public LargeEffectUIComp.OnMaxSkillFinishPtr OnMaxSkillFinish;

    public LargeEffectUIComp.OnBossWarningFinishPtr OnBossWarningFinish;

    #endregion

    #region private function

    /// <summary>
    /// The coop-skill overlay is loaded as its own layout on the Event_Info layer instead of being
    /// taken from this panel. Its three pose images and its name images are cached here.
    /// </summary>
    protected override void OnConstructor()
    {
        mUI = this.GetComponent<Panel>();
        mFade = (Image)mUI.GetChild("Fade");
        mFade.OnPlayAnimationFinish = OnFadeShowFinish;

        mBattleStartNotFirstWave = (Panel)mUI.GetChild("BattleStartNotFirstWave_Panel");
        mNowWave = (EditText)mBattleStartNotFirstWave.GetChild("f_round_b");
        mWaveProcess = (EditText)mBattleStartNotFirstWave.GetChild("f_round_s");
        mBattleStartNotFirstWave.OnPlayAnimationFinish += OnBattleStartShowFinish;

        mVictory = (Panel)mUI.GetChild("Victory_Panel");
        mVictory.OnPlayAnimationFinish = OnBattleWinShowFinish;

        mFailed = (Panel)mUI.GetChild("Failed_Panel");
        mFailed.OnPlayAnimationFinish = OnBattleLoseShowFinish;

        mCoopSkillPass = (Panel)LayoutService.Instance.LoadLayout("CoopSkillPass", null, string.Empty, GuiLayer.Event_Info);
        mCoopSkillPass.OnPlayAnimationFinish = OnCoopSkillPassShowFinish;

        mCoopSkillPetImgs = new Image[3];
        this.mCoopSkillPetImgs[0] = (Image)mCoopSkillPass.GetChild("pose01");
        this.mCoopSkillPetImgs[1] = (Image)mCoopSkillPass.GetChild("pose02");
        this.mCoopSkillPetImgs[2] = (Image)mCoopSkillPass.GetChild("pose03");

        this.mCookSkillNameImg = (Image)mCoopSkillPass.GetChild("SkillName");
        this.mCookSkillNameLightImg = (Image)this.mCookSkillNameImg.GetChild("light");
    }

    /// <summary>
    /// Picks the start panel by battle type. In an arena battle it fills the player's main pet and
    /// name and the opponent's leader and nickname. The boss panels are assigned only in the else
    /// branch, so BossWarning and BossPass effects depend on a non-arena battle.
    /// </summary>
    protected override void OnInit()
    {
        if (InstanceService<BattleContentService>.Instance.RegionalType == RegionalLevel.Arena)
        {
            GuiService.Instance.TriggerGuiEvent("ArenaBattle_Event", 0, true);
            mBattleStart = mUI.GetChild("ArenaBattleStart_Panel");
            mBattleStart.OnPlayAnimationFinish += OnBattleStartShowFinish;
            Image player = (Image)mBattleStart.GetChild("PlayerBg_Image/PlayerMon_Image");
            EditText myName = (EditText)mBattleStart.GetChild("PlayerBg_Image/Player_EditText");

            PetData petData = InstanceService<PlayerPetService>.Instance.SelfMainPet;
            if (petData != null && petData.PetRow != null)
            {
                player.TextureName = NameConvention.GetPetAllBodyTextureName(petData.PetRow.model_id);
            }

            myName.Text = InstanceService<PlayerDataService>.Instance.SelfName;

            Image opponent = (Image)mBattleStart.GetChild("EnemyBg_Image/EnemyMon_Image");
            EditText opponentName = (EditText)mBattleStart.GetChild("EnemyBg_Image/Enemy_EditText");

            pet.row petRow = InstanceService<ArenaService>.Instance.BattleOpponent.Leader;
            if (petRow != null)
            {
                opponent.TextureName = NameConvention.GetPetAllBodyTextureName(petRow.model_id);
            }

            opponentName.Text = InstanceService<ArenaService>.Instance.BattleOpponent.Nickname;
        }
        else
        {
            GuiService.Instance.TriggerGuiEvent("AdventureBattle_Event", 0, true);
            mBattleStart = mUI.GetChild("BattleStart_Panel");
            mBattleStart.OnPlayAnimationFinish += OnBattleStartShowFinish;

            mBossWarning = (Panel)mUI.GetChild("Boss_Panel");
            mBossWarning.OnPlayAnimationFinish = OnBossWarningShowFinish;

            mBossPass = (Panel)mUI.GetChild("BossPass_Panel");
            mBossPass.OnPlayAnimationFinish = OnBossPassShowFinish;
        }
    }

    protected override void OnCompDestroy()
    {

    }

    public void Play(LargeEffectType type, BattlePetComp lanuchSkillPetComp = null, LargeEffectUIComp.OnLargeEffectPlayFinishFunPtr callback = null)
    {
        this.OnLargeEffectPlayFinish = callback;
        switch (type)
        {
            case LargeEffectType.Start:
                // If the fade image is still covering the screen, it is cleared first and the
                // banner appears once the fade-out finishes. Otherwise the banner shows at once.
                if (mFade.IsVisible)
                {
                    this.OnFadeOut(new LargeEffectUIComp.OnFadeFinishFunPtr(this.OnBattleStart));
                }
                else
                {
                    this.OnBattleStart();
                }
                break;

            case LargeEffectType.StartNotFirstWave:
                if (mFade.IsVisible)
                {
                    this.OnFadeOut(new LargeEffectUIComp.OnFadeFinishFunPtr(this.OnBattleStartNotFirstWave));
                }
                else
                {
                    this.OnBattleStartNotFirstWave();
                }
                break;
            case LargeEffectType.BossWarning:
                // Always goes through OnFadeOut. When the fade is already hidden, OnFadeOut runs
                // OnBossWarning straight away.
                this.OnFadeOut(new LargeEffectUIComp.OnFadeFinishFunPtr(this.OnBossWarning));
                break;
            case LargeEffectType.FadeIn:
                this.OnFadeIn();
                break;
            case LargeEffectType.FadeOut:
                this.OnFadeOut(new LargeEffectUIComp.OnFadeFinishFunPtr(this.OnLargeEffectFinish));
                break;
            case LargeEffectType.Victory:
                // ShowBattleEnd resets the flag to false, so the flag has to be set after that
                // call for the banner's end to reach the Play callback.
                this.ShowBattleEnd(true, this.OnBattleEndFinishCallback);
                mIsBattleEndFromPlay = true;
                break;
            case LargeEffectType.Failed:
                this.ShowBattleEnd(false, this.OnBattleEndFinishCallback);
                mIsBattleEndFromPlay = true;
                break;
            case LargeEffectType.MaxSkill:
                // With no launching pet nothing is shown, and this call never fires the stored
                // callback.
                if (lanuchSkillPetComp != null)
                {
                    //播放MAX Skill動畫
                    this.PlayMaxSkill(lanuchSkillPetComp);
                }
                break;

            case LargeEffectType.BossPassFadeIn:
                this.BossPass(true);
                break;

            case LargeEffectType.BossPassFadeOut:
                this.BossPass(false);
                break;
        }
    }

    /// <summary>
    /// Handles the coop-skill effects and uses the same single Play callback slot. The overlay's
    /// animation end reports back through OnCoopSkillPassShowFinish. Types that aren't coop-skill
    /// types only replace the stored callback.
    /// </summary>
    public void Play(LargeEffectType type, BattlePetComp lanuchSkillPetComp, BattlePetComp[] allLaunchers, OnLargeEffectPlayFinishFunPtr callback = null)
    {
        this.OnLargeEffectPlayFinish = callback;
        if (type == LargeEffectType.CoopSkillPassStart)
        {
            // For CoopSkillPassStart, both lanuchSkillPetComp and allLaunchers must be non-null:
            // the pet's coop skill is looked up here, and ShowCoopSkillPassStart reads the array's
            // length.
            skill.row skillRow = InstanceService<SkillService>.Instance.GetSkill(lanuchSkillPetComp.PetData.PetRow.coop_skill_id);

            if (skillRow.CoopSkillType == CoopSkillType.Same && allLaunchers != null && allLaunchers.Length == 1)
            {
                this.ShowCoopSkillPassStart(lanuchSkillPetComp, allLaunchers);
            }
            else
            {
                this.ShowCoopSkillPassStart(lanuchSkillPetComp, allLaunchers);
            }
        }
        else
        {
            if (type == LargeEffectType.CoopSkillPassTimeUpBlock)
            {
                this.ShowCoopSkillPassTimeUpBlock();
            }
            else
            {
                if (type == LargeEffectType.CoopSkillPassEnd)
                {
                    this.ShowCoopSkillPassEnd();
                }
                else
                {
                    if (type == LargeEffectType.CoopSkillPassShowFinish)
                    {
                        this.ShowCoopSkillFinish();
                    }
                    else
                    {
                        if (type == LargeEffectType.CoopSkillPassReady)
                        {
                            this.ShowCoopSkillReady(lanuchSkillPetComp);
                        }
                    }
                }
            }
        }
    }

    private void OnBattleStart()
    {
        mBattleStart.IsVisible = true;
    }

    private void OnBattleStartNotFirstWave()
    {
        // Example: wave 2 of 3 sets "2" in the large text and "2/3" in the progress text.
        mNowWave.Text = BattleService.Instance.NowWave.ToString();
        mWaveProcess.Text = BattleService.Instance.NowWave.ToString() + "/" + BattleService.Instance.TotalWave.ToString();
        mBattleStartNotFirstWave.IsVisible = true;
    }

    /// <summary>
    /// Can be called directly for a banner outside Play. It clears mIsBattleEndFromPlay, so that
    /// banner's end calls only finishCallback and not a pending Play callback.
    /// </summary>
    public void ShowBattleEnd(bool isWin, LargeEffectUIComp.OnBattleEndFinishPtr finishCallback = null)
    {

        OnBattleEndFinishCallback = finishCallback;
        mIsBattleEndFromPlay = false;
        if (isWin)
        {
            mVictory.IsVisible = true;
        }
        else
        {
            mFailed.IsVisible = true;
        }
    }

    /// <summary>
    /// On first use, loads the skill's layout, hooks its animation end and caches it before
    /// launching. Later calls reuse the cached entry. If the load fails, a warning is logged and
    /// nothing plays.
    /// </summary>
    public void PlayMaxSkill(BattlePetComp data)
    {
        skill.row skillRow = InstanceService<SkillService>.Instance.GetSkill(data.PetData.PetRow.ultra_skill_id);
        string maxSkillLayoutName = NameConvention.GetMaxSkillLayoutName(skillRow);
        if (!this.mMaxSkillLayoutDatas.ContainsKey(maxSkillLayoutName))
        {
            BaseUI layout = LayoutService.Instance.LoadLayout(maxSkillLayoutName, null, string.Empty, Cyterix.GuiLayer.Event_Info);
            if (layout != null)
            {
                layout.OnPlayAnimationFinish = new Cyterix.BaseUI.OnPlayAnimationFinishFunPtr(this.OnMaxSkillPlayAnimationFinish);
                LargeEffectUIComp.MaxSkillLayoutData item = new LargeEffectUIComp.MaxSkillLayoutData(layout);
                this.mMaxSkillLayoutDatas.Add(maxSkillLayoutName, item);
                this.OnLaunchMaxSkill(data);
                return;
            }
            CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning, "LargeEffectUIComp => PlayMaxSkill : Load MaxSkill Layout Failed skill id = " + data.PetData.PetRow.ultra_skill_id, null, true, false);
            return;
        }
        else
        {
            this.OnLaunchMaxSkill(data);
        }
    }

    /// <summary>
    /// Hides only a layout that has already been cached. For a skill that never played, this does
    /// nothing.
    /// </summary>
    public void HideMaxSkill(BattlePetComp data)
    {
        skill.row skillRow = InstanceService<SkillService>.Instance.GetSkill(data.PetData.PetRow.ultra_skill_id);
        string maxSkillLayoutName = NameConvention.GetMaxSkillLayoutName(skillRow);
        if (this.mMaxSkillLayoutDatas.ContainsKey(maxSkillLayoutName))
        {
            LargeEffectUIComp.MaxSkillLayoutData maxSkillLayoutData = this.mMaxSkillLayoutDatas[maxSkillLayoutName];
            maxSkillLayoutData.Hide();
        }
    }

    /// <summary>
    /// Locks the battle pet grids while the layout plays. OnMaxSkillPlayAnimationFinish unlocks
    /// them again.
    /// </summary>
    private void OnLaunchMaxSkill(BattlePetComp data)
    {
        skill.row skillRow = InstanceService<SkillService>.Instance.GetSkill(data.PetData.PetRow.ultra_skill_id);
        string maxSkillLayoutName = NameConvention.GetMaxSkillLayoutName(skillRow);
        if (this.mMaxSkillLayoutDatas.ContainsKey(maxSkillLayoutName))
        {
            LargeEffectUIComp.MaxSkillLayoutData maxSkillLayoutData = this.mMaxSkillLayoutDatas[maxSkillLayoutName];
            maxSkillLayoutData.Show(data, skillRow);
            if (BattleMainUIComp.Instance != null)
            {
                BattleMainUIComp.Instance.LockPetGrids();
            }
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning, "LargeEffectUIComp => OnLaunchMaxSkill : Have No Match MaxSkill Data To Play", null, true, false);
        }
    }

    /// <summary>
    /// Unlocks the grids and notifies the Play caller only for the two states that Show plays.
    /// Other animation states on the layout are ignored.
    /// </summary>
    private void OnMaxSkillPlayAnimationFinish(GuiState state)
    {
        if (state == GuiState.LayoutPlay || state == GuiState.PetDeathPlay)
        {
            if (BattleMainUIComp.Instance != null)
            {
                BattleMainUIComp.Instance.UnLockPetGrids();
            }
            if (OnLargeEffectPlayFinish != null)
                this.OnLargeEffectPlayFinish();
        }
    }

    public void OnFadeIn(LargeEffectUIComp.OnFadeFinishFunPtr callback = null)
    {
        this.OnFadeFinish = callback;
        mFade.IsVisible = true;
    }

    /// <summary>
    /// When the fade is already hidden, the finish handler runs synchronously with the fade-out
    /// state, so the callback still fires even though no animation plays.
    /// </summary>
    public void OnFadeOut(LargeEffectUIComp.OnFadeFinishFunPtr callback = null)
    {
        this.OnFadeFinish = callback;
        if (!mFade.IsVisible)
        {
            this.OnFadeShowFinish(GuiState.Normal_FadeOutPlay);
            return;
        }
        mFade.IsVisible = false;
    }

    public void TransitionStart()
    {
        this.OnFadeIn(null);
    }

    public void TransitionEnd()
    {
        this.OnFadeOut(null);
    }

    /// <summary>
    /// The launching pet always takes pose slot 2, and the remaining launchers fill slots from 0 in
    /// array order. Example: launchers [A, B, C] with B launching put B in slot 2, A in slot 0 and
    /// C in slot 1.
    /// </summary>
    private void ShowCoopSkillPassStart(BattlePetComp petComp, BattlePetComp[] launchers)
    {
        mCoopSkillerLauncherList.Clear();
        for (int i = 0; i < launchers.Length; i++)
        {
            mCoopSkillerLauncherList.Add(launchers[i]);
        }

        pet.row petRow = petComp.PetData.PetRow;
        this.mCoopSkillPetImgs[2].TextureName = NameConvention.GetPetAllBodyTextureName(petRow.element, petRow.model_id);
        // The light image copies the name frame, so both images show the same skill type.
        this.mCookSkillNameImg.TextureFrameName = NameConvention.GetPetSkillTextureFrameName(petComp.AttackSkill.skill_row.CoopSkillType);
        this.mCookSkillNameLightImg.TextureFrameName = this.mCookSkillNameImg.TextureFrameName;
        mCoopSkillerLauncherList.Remove(petComp);
        for (int j = 0; j < mCoopSkillerLauncherList.Count; j++)
        {
            petComp = mCoopSkillerLauncherList[j];
            petRow = petComp.PetData.PetRow;
            this.mCoopSkillPetImgs[j].TextureName = NameConvention.GetPetAllBodyTextureName(petRow.element, petRow.model_id);
        }
        mCoopSkillPass.IsVisible = true;
    }

    private void ShowCoopSkillPassEnd()
    {
        mCoopSkillPass.IsVisible = false;
    }

    private void ShowCoopSkillPassTimeUpBlock()
    {
        mCoopSkillPass.PlayEffectAnimation(GuiState.Rare_TameBG_E0);
    }

    private void ShowCoopSkillFinish()
    {
        mCoopSkillPass.PlayEffectAnimation(GuiState.LayoutPlay);
    }

    /// <summary>
    /// Chooses the Same or Different animation from the pet's coop skill type. If no skill row is
    /// found, nothing plays.
    /// </summary>
    private void ShowCoopSkillReady(BattlePetComp petComp)
    {
        int coop_skill_id = petComp.PetData.PetRow.coop_skill_id;
        skill.row skillRow = InstanceService<SkillService>.Instance.GetSkill(coop_skill_id);
        if (skillRow != null)
        {
            mCoopSkillPass.PlayEffectAnimation((skillRow.CoopSkillType == CoopSkillType.Same) ? GuiState.SamePlay : GuiState.DifferentPlay);
        }
    }

    private void OnBossWarning()
    {
        mBossWarning.IsVisible = true;
    }

    private void BossPass(bool isFadeIn)
    {
        mBossPass.IsVisible = isFadeIn;
    }

    /// <summary>
    /// When a fade-in ends, the fade callback runs and then the Play callback. When a fade-out
    /// ends, only the fade callback runs, so the Play callback arrives through what it chains to:
    /// OnLargeEffectFinish for FadeOut, or the banner's own finish handler for Start and
    /// BossWarning.
    /// </summary>
    private void OnFadeShowFinish(GuiState state)
    {
        if (state == GuiState.Normal_FadeInPlay)
        {
            if (OnFadeFinish != null)
                OnFadeFinish();

            OnLargeEffectFinish();
        }
        else if (state == GuiState.Normal_FadeOutPlay)
        {
            if (OnFadeFinish != null)
                OnFadeFinish();
        }
    }

    /// <summary>
    /// Registered on both the first-wave and later-wave start panels. It notifies the persistent
    /// start listener first and then the Play caller.
    /// </summary>
    private void OnBattleStartShowFinish(GuiState state)
    {
        if (this.OnBattleStartFinish != null)
            this.OnBattleStartFinish();

        OnLargeEffectFinish();
    }

    /// <summary>
    /// The persistent end callback always runs. The Play callback runs only when Play showed this
    /// banner.
    /// </summary>
    private void OnBattleWinShowFinish(GuiState state)
    {
        if (this.OnBattleEndFinishCallback != null)
            this.OnBattleEndFinishCallback();

        if (mIsBattleEndFromPlay)
            OnLargeEffectFinish();
    }

    private void OnBattleLoseShowFinish(GuiState state)
    {
        if (this.OnBattleEndFinishCallback != null)
            this.OnBattleEndFinishCallback();

        if (mIsBattleEndFromPlay)
            OnLargeEffectFinish();
    }

    private void OnBossWarningShowFinish(GuiState state)
    {
        if (this.OnBossWarningFinish != null)
            this.OnBossWarningFinish();

        OnLargeEffectFinish();
    }

    private void OnLargeEffectFinish()
    {
        if (OnLargeEffectPlayFinish != null)
            OnLargeEffectPlayFinish();
    }

    private void OnBossPassShowFinish(GuiState state)
    {
        OnLargeEffectFinish();
    }

    private void OnCoopSkillPassShowFinish(GuiState state)
    {
        OnLargeEffectFinish();
    }
    #endregion
}
