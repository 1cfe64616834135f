/*
 * Hosts four skill-upgrade slots for the pet shown by the parent MonsterTrainInfoUIComp. When it
 * becomes visible, it fetches the skill-point resource and gives each slot the pet, its skill type
 * (slot index + 1) and that resource. It also switches the floating-number layouts and refreshes
 * the point count and regen countdown every half second while visible. Holding a slot shows a
 * skill tip until release or exit. Slots send music fade requests here, and a counter restores the
 * volume only when the number of outstanding fade-in requests falls back to zero.
 */
using System;
using UnityEngine;
using Cyterix;

public class MonsterTrainInfoSkillUpgradeUIComp : AdvanceComponent
{
    private BaseUI mUI;

    private EditText mPointText;
    private BaseUI mCountDownPanel;
    private EditText mCountDownText;

    private MonsterTrainInfoSkillUpgradeItemComp[] mItemComps;
    private MonsterTrainInfoUIComp mMonsterTrainInfoUIComp;

    private PlayerResource mPlayerResource;

    /// <summary>
    /// Update JumperNumber to UI interval time
    /// </summary>
    private float mInterval = 0.5f;
    /// <summary>
    /// Restarted after each refresh, so SetPointAndTimer runs about every mInterval seconds while
    /// the UI is visible.
    /// </summary>
    private CountDownTimer mUpdateInterval;

    /// <summary>
    /// Layout names handed to JumperNumberUIService while this UI is visible. The default layout is
    /// restored when it is hidden.
    /// </summary>
    private string mJumperNumberSkillLevelUpPosLayoutName = "JumperNumberPos_SkillLevelUp";
    private string mJumperNumberSkillLevelUpItemLayoutName = "JumperNumberItem_SkillLevelUp";

    private SkillTipUIComp mSkillTipUIComp;
    private float mTipInterval = 0.2f;

    /// <summary>
    /// Number of fade-in requests from slots not yet matched by a fade-out.
    /// </summary>
    private int mPressSkillUpCount;

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        mUI.OnVisibleChange = OnVisibleChange;

        mPointText = (EditText)mUI.GetChild("PointBackground_Img/SkillPoint_Text");
        mCountDownPanel = mUI.GetChild("PointBackground_Img/CountDown_Panel");
        mCountDownText = (EditText)mCountDownPanel.GetChild("CountDown_Text");

        if (mMonsterTrainInfoUIComp == null)
        {
            mMonsterTrainInfoUIComp = GetComponentInParent<MonsterTrainInfoUIComp>();
        }

        // Four slots, bound to the children "SkillUpgrade_0_Panel" through "SkillUpgrade_3_Panel".
        mItemComps = new MonsterTrainInfoSkillUpgradeItemComp[4];
        for(int i = 0; i < mItemComps.Length; ++i)
        {
            Button item = (Button)mUI.GetChild("SkillUpgrade_" + i +"_Panel");
            mItemComps[i] = item.GetComponent<MonsterTrainInfoSkillUpgradeItemComp>();
            mItemComps[i].OnMusicFadeIn = OnMusicFadeIn;
            mItemComps[i].OnMusicFadeOut = OnMusicFadeOut;
            // The tip handlers are added with +=, while the fade callbacks replace whatever the
            // slot had.
            item.OnMouseDown += OnMouseDown;
            item.OnMouseExit += OnMouseReleaseAndExit;
            item.OnMouseRelease += OnMouseReleaseAndExit;
        }

        mSkillTipUIComp = mUI.GetChild("SkillInfo_Tip").GetComponent<SkillTipUIComp>();

        mUpdateInterval = new CountDownTimer();
        mUpdateInterval.mTime = mInterval;
    }

    protected override void OnInit()
    {
    }

    protected override void OnUpdate(float dt)
    {
        // While the UI is hidden, the timer is not advanced.
        if (mUI.IsVisible)
        {
            mUpdateInterval.Update(dt);
            if (mUpdateInterval.IsTimeUp())
            {
                SetPointAndTimer();
                mUpdateInterval.Start();
            }
        }
    }

    protected override void OnCompDestroy()
    {
        for (int i = 0; i < mItemComps.Length; ++i)
        {
            mItemComps[i].OnMusicFadeIn = null;
            mItemComps[i].OnMusicFadeOut = null;
        }
    }

    private void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        if(isVisible)
        {
            mPlayerResource = InstanceService<PlayerDataService>.Instance.GetPlayerResource(ResourceType.skill_point);
            for (int i = 0; i < mItemComps.Length; ++i)
            {
                // Slot i gets skill type i + 1. This must match the name-to-type mapping in
                // OnMouseDown.
                mItemComps[i].SetData(mMonsterTrainInfoUIComp.MonsterData.petData, (PetData.PetSkillType)(i + 1), mPlayerResource);
            }

            SetPointAndTimer();
            mSkillTipUIComp.PetSkillData = mMonsterTrainInfoUIComp.MonsterData.petData;
            mUpdateInterval.Start();

            InstanceService<JumperNumberUIService>.Instance.SetJumperItem(mJumperNumberSkillLevelUpItemLayoutName);
            InstanceService<JumperNumberUIService>.Instance.SetPosList(mJumperNumberSkillLevelUpPosLayoutName);
        }
        else
        {
            InstanceService<JumperNumberUIService>.Instance.ResetDefaultLayout();
        }
    }

    private void SetPointAndTimer()
    {
        mPointText.Text = mPlayerResource.ValueForUI.ToString();
        // The countdown is hidden once the points reach their maximum.
        if (mPlayerResource.Value >= mPlayerResource.MaxValue)
        {
            mCountDownPanel.IsVisible = false;
        }
        else
        {
            mCountDownPanel.IsVisible = true;
            mCountDownText.Text = NameConvention.GetCountdownTimerString(mPlayerResource.RemainTime);
        }
    }

    private void OnMouseDown(Button button)
    {
        PetData.PetSkillType type = PetData.PetSkillType.atk_skill;
        // Names outside the four panels keep atk_skill.
        switch(button.name)
        {
            case "SkillUpgrade_0_Panel":
                type = PetData.PetSkillType.atk_skill;
                break;
            case "SkillUpgrade_1_Panel":
                type = PetData.PetSkillType.magic_skill;
                break;
            case "SkillUpgrade_2_Panel":
                type = PetData.PetSkillType.buff_skill;
                break;
            case "SkillUpgrade_3_Panel":
                type = PetData.PetSkillType.ultra_skill;
                break;
        }

        // The tip is placed relative to this UI's position.
        mSkillTipUIComp.SetTip(button.RealPos - mUI.RealPos, type);
    }

    private void OnMouseReleaseAndExit(Button button)
    {
        mSkillTipUIComp.IsVisible = false;
    }

    private void OnMusicFadeIn(float volum)
    {
        InstanceService<GameAudioService>.Instance.FadeBackgroundMusicVolume(volum);
        mPressSkillUpCount++;
    }

    private void OnMusicFadeOut(float volum)
    {
        // Example: two quick upgrades bring the count to 2. The first fade-out lowers it to 1 and
        // only logs. The second lowers it to 0 and restores the volume. Calls made while the count
        // is 0, such as from SetData when the UI opens, only log.
        if (mPressSkillUpCount > 0 && (--mPressSkillUpCount) == 0)
        {
            InstanceService<GameAudioService>.Instance.FadeBackgroundMusicVolume(volum);
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.Sound, CyterixDebug.Level.Normal, "MonsterTrainInfoSkillUpgradUIComp : OnMusicFadeOut => mPressSkillUpCount = " + mPressSkillUpCount);
        }
    }
}
