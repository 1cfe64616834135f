/*
 * Runs one skill-upgrade slot for a pet. SetData stores the pet, the skill type and the shared
 * skill-point resource, then sets the slot's visuals, button state, price and skill info. A press
 * checks skill points and coins, applies the level-up into mShowMap, starts effect animation 1 and
 * queues one floating number per changed stat. OnPlayAnimationFinish chains effect 1 into a
 * skill-info refresh and effect 2, then refreshes the price. A coroutine timed to the floating
 * numbers clears mIsAnimPlaying and resets the button, and the two callbacks let the owner lower
 * and restore background music around each upgrade.
 */
using System;
using System.Collections;
using UnityEngine;
using Cyterix;
using CyterixSTL;


public class MonsterTrainInfoSkillUpgradeItemComp : CyterixComponent
{
    /// <summary>
    /// Set by the owning UI. OnMusicFadeIn is raised with the low volume when an upgrade starts.
    /// OnMusicFadeOut is raised with 1 every time the button state is set.
    /// </summary>
    public delegate void OnMusicFadeInFunPtr(float volum);
    public OnMusicFadeInFunPtr OnMusicFadeIn;
    public delegate void OnMusicFadeOutFunPtr(float volum);
    public OnMusicFadeOutFunPtr OnMusicFadeOut;

    private PetData.PetSkillType mSkillType = PetData.PetSkillType.atk_skill;
    /// <summary>
    /// Delay before the first floating number appears.
    /// </summary>
    private float mDelayTime = 0.7f;
    /// <summary>
    /// Gap between successive floating numbers.
    /// </summary>
    private float mIntervalTime = 0.3f;
    /// <summary>
    /// Extra time after the last number before the button is reset.
    /// </summary>
    private float mShowingTime = 1.4f;
    /// <summary>
    /// Fixed wait used instead when the upgrade reports no changed stat.
    /// </summary>
    private float mNoAbilityValueDelayTime = 1.7f;
    /// <summary>
    /// Volume handed to OnMusicFadeIn when an upgrade starts.
    /// </summary>
    private float mBackgruoudMinVolume = 0.2f;


    private BaseUI mUI;
    private Button mUpgradeBtn;
    private Image mBtnDisableImg;
    private EditText mSkillNameText;
    private EditText mStarText;
    private EditText mPowerText;
    private Image mSkillElementImg;
    private EditText mPriceText;
    private Image mPriceImg;
    private Panel mEffectPanel;
    private Image mSealImg;
    private EditText mLvLimit_Text;

    private PetData mPetData;
    private skill.row mSkillRow;
    /// <summary>
    /// True from a successful press until WaitUpgradeAnimationFinish runs; while it is set, further
    /// presses are ignored.
    /// </summary>
    private bool mIsAnimPlaying;
    private PlayerResource mPlayerResource;
    /// <summary>
    /// Filled by AddSkillLevel with the change for each stat shown. It is created once and cleared
    /// on later presses, so it only holds the latest upgrade.
    /// </summary>
    public Dictionary<SkillShowType, int> mShowMap;


    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        // Effect animations started on mUI report back here, which drives the two-step upgrade
        // effect.
        mUI.OnPlayAnimationFinish = OnPlayAnimationFinish;

        mUpgradeBtn = (Button)mUI.GetChild("SkillUpgrade_Btn");
        mUpgradeBtn.OnMousePress = OnUpgradeBtnPress;

        mBtnDisableImg = (Image)mUI.GetChild("Disable_Img");
        mLvLimit_Text = (EditText)mBtnDisableImg.GetChild("LvLimit_Text");
        BaseUI skillInfoPanel = mUI.GetChild("SkillInfo_Panel");
        mSkillElementImg = (Image)skillInfoPanel.GetChild("SkillElement_Img");
        mSkillNameText = (EditText)mUI.GetChild("SkillName_Text");
        // Star and power texts are looked up under skillInfoPanel, not directly under mUI.
        mStarText = (EditText)skillInfoPanel.GetChild("Lv_Img/Star_Text");
        mPowerText = (EditText)skillInfoPanel.GetChild("Power_Img/Power_Text");

        mPriceImg = (Image)mUI.GetChild("Price_Panel");
        mPriceText = (EditText)mPriceImg.GetChild("Price_Text");
        mEffectPanel = (Panel)mUI.GetChild("Effect_Panel");

        mSealImg =(Image)mUI.GetChild("Seal_Img");
    }

    protected override void OnInit()
    {
    }

    protected override void OnCompDestroy()
    {
    }

    /// <summary>
    /// Effect 1 ends, so the new level and power are shown and effect 2 starts. Once effect 2 ends,
    /// the price is refreshed for the next level.
    /// </summary>
    private void OnPlayAnimationFinish(GuiState state)
    {
        if (state == GuiState.MenuMonsterTrainSkillUpgradeEffect1)
        {
            SetSkillInfo();
            mUI.PlayEffectAnimation(GuiState.MenuMonsterTrainSkillUpgradeEffect2);
        }
        else if (state == GuiState.MenuMonsterTrainSkillUpgradeEffect2)
        {
            SetPrice();
        }
    }

    private void OnUpgradeBtnPress(Button btn)
    {
        // Mouse events are also turned off during the animation, but the flag alone is what blocks
        // a second press.
        if (mUpgradeBtn.IsEnable && mIsAnimPlaying == false)
        {
            //Check skill point
            if (mPlayerResource.ValueForUI <= 0)
            {
                ShowMessageSkillPointNotEnought();
            }
            else if (InstanceService<PlayerDataService>.Instance.SelfPlayerData.Coin < mPetData.GetAddSkillLevelRequireCost(mSkillType))
            {
                ShowMessageCoinNotEnought();
            }
            else
            {
                //Start add skill level
                if (mShowMap == null)
                    mShowMap = new Dictionary<SkillShowType, int>();
                else
                    mShowMap.Clear();
                // Applies the level-up on the pet and records the stat changes into mShowMap.
                // ShowUpgrageAbilityValue below reads that map.
                mPetData.AddSkillLevel(mSkillType, mShowMap);
                // Records the spent point on the resource object, which the parent UI also reads
                // for its point display.
                mPlayerResource.use_count++;

                //Show animation
                mIsAnimPlaying = true;
                // Stays off until SetUpgradeButton(true) runs from the coroutine, and it is only
                // turned back on there if the skill can still be upgraded.
                mUpgradeBtn.IsEnableMouseEvent = false;
                mEffectPanel.IsVisible = true;
                ShowUpgrageAbilityValue(mShowMap);
                mUI.PlayEffectAnimation(GuiState.MenuMonsterTrainSkillUpgradeEffect1);

                //Check task fish
                if (GameUIEvent.OnSkillUp != null)
                {
                    GameUIEvent.OnSkillUp();
                }

                //Fadeout bgm volume
                if (OnMusicFadeIn != null)
                {
                    // Despite its name, this call lowers the background music.
                    OnMusicFadeIn(mBackgruoudMinVolume);
                }
            }
        }

    }

    private void RefreshUI()
    {
        // Picks one of four consecutive state values by skill type. A type value of 1 gives Type1,
        // 2 gives Type2, and so on.
        mUI.PlayEffectAnimation(GuiState.MenuMonsterTrainSkillUpgradeType1 + (int)mSkillType - 1);
        SetUpgradeButton();
        SetPrice();
        SetSkillInfo();
    }

    /// <summary>
    /// Chooses one of three states. The first is "can upgrade". The second is "pet at max level",
    /// shown as a seal. The third is "locked", which shows the pet level required. isAnimFinish is
    /// true only when called from the coroutine after an upgrade.
    /// </summary>
    private void SetUpgradeButton(bool isAnimFinish = false)
    {
        //Set music volume normal
        if (OnMusicFadeOut != null)
            OnMusicFadeOut(1f);

        //Set upgrade button
        if (mPetData.IsCanAddSkillLevel(mSkillType))
        {
            mUpgradeBtn.IsVisible = true;
            mUpgradeBtn.IsEnableMouseEvent = true;
            mBtnDisableImg.IsVisible = false;
            mSealImg.IsVisible = false;
        }
        else if (mPetData.PlayerPetRow.level >= InstanceService<PetService>.Instance.GetPetMaxLevel())
        {
            mUpgradeBtn.IsEnableMouseEvent = false;
            mBtnDisableImg.IsVisible = false;
            mPriceImg.IsVisible = false;
            // The seal and button effects play only when max level is reached by an upgrade.
            // Otherwise the button is simply hidden and the seal shown.
            if (isAnimFinish)
            {
                mSealImg.PlayEffectAnimation(GuiState.MenuMonsterTrainSkillUpgradeSealEffect);
                mUpgradeBtn.PlayEffectAnimation(GuiState.MenuMonsterTrainSkillUpgradeItemEffectTypeUpgradeBtn);
                mBtnDisableImg.IsVisible = false;
            }
            else
            {
                mUpgradeBtn.IsVisible = false;
                mSealImg.IsVisible = true;
            }
        }
        else
        {
            mUpgradeBtn.IsVisible = false;
            mUpgradeBtn.IsEnableMouseEvent = false;
            mBtnDisableImg.IsVisible = true;
            mSealImg.IsVisible = false;

            // Attack and magic skills require the next pet level. Buff and ultra skills require
            // the configured start level while the pet is below it, otherwise the next level.
            // Example: at pet level 5 with an ultra start level of 10, the text shows "10". At pet
            // level 12 it shows "13".
            switch (mSkillType)
            {
                case PetData.PetSkillType.atk_skill:
                    mLvLimit_Text.Text = (mPetData.PlayerPetRow.level + 1).ToString();
                    break;
                case PetData.PetSkillType.magic_skill:
                    mLvLimit_Text.Text = (mPetData.PlayerPetRow.level + 1).ToString();
                    break;
                case PetData.PetSkillType.buff_skill:
                    int buffUpgradeLevel = Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Buff_Skill_Upgrade_Start_Level);
                    if (mPetData.PlayerPetRow.level < buffUpgradeLevel)
                    {
                        mLvLimit_Text.Text = buffUpgradeLevel.ToString();
                    }
                    else
                    {
                        mLvLimit_Text.Text = (mPetData.PlayerPetRow.level + 1).ToString();
                    }
                    break;
                case PetData.PetSkillType.ultra_skill:
                    int ultraUpgradeLevel = Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Ultra_Skill_Upgrade_Start_Level);

                    if (mPetData.PlayerPetRow.level < ultraUpgradeLevel)
                    {
                        mLvLimit_Text.Text = ultraUpgradeLevel.ToString();
                    }
                    else
                    {
                        mLvLimit_Text.Text = (mPetData.PlayerPetRow.level + 1).ToString();
                    }
                    break;
             }
        }
    }

    private void SetSkillInfo()
    {
        // A skill type matching no case leaves the id at 0. If the lookup then returns null, the
        // null checks below show zero power and an empty name.
        int skillId = 0;
        int bonus = 0;

        switch (mSkillType)
        {
            case PetData.PetSkillType.atk_skill:
                skillId = mPetData.PetRow.atk_skill_id;
                mStarText.Text = mPetData.PlayerPetRow.atk_skill_level.ToString();
                bonus = Math.Abs(mPetData.PlayerPetRow.atk_skill_level_bonus.unrealized_power);
                break;
            case PetData.PetSkillType.magic_skill:
                skillId = mPetData.PetRow.magic_skill_id;
                mStarText.Text = mPetData.PlayerPetRow.magic_skill_level.ToString();
                bonus = Math.Abs(mPetData.PlayerPetRow.magic_skill_level_bonus.unrealized_power);
                break;
            case PetData.PetSkillType.buff_skill:
                // No level bonus is read for the buff skill, so its power comes from atk_base
                // alone.
                skillId = mPetData.PetRow.buff_skill_id;
                mStarText.Text = mPetData.PlayerPetRow.buff_skill_level.ToString();
                break;
            case PetData.PetSkillType.ultra_skill:
                skillId = mPetData.PetRow.ultra_skill_id;
                mStarText.Text = mPetData.PlayerPetRow.ultra_skill_level.ToString();
                bonus = Math.Abs(mPetData.PlayerPetRow.ultra_skill_level_bonus.unrealized_power);
                break;
        }

        mSkillRow = InstanceService<SkillService>.Instance.GetSkill(skillId);
        // Power is the absolute level bonus plus the absolute base attack. Example: a bonus of -3
        // and an atk_base of 20 show as 23.
        bonus += (mSkillRow == null ? 0 : Math.Abs(mSkillRow.atk_base));
        int skillTimes = (mSkillRow == null ? 0 : mSkillRow.count);
        mPowerText.Text = NameConvention.GetSkillAtkInfoString(bonus, skillTimes);
        // The element offsets the first element state. With no skill row, Type1 is used.
        mSkillElementImg.PlayEffectAnimation(GuiState.MenuMonsterTrainElementType1 + (mSkillRow == null ? 0 : (int)mSkillRow.element));
        mSkillNameText.Text = mSkillRow == null ? string.Empty : Singleton<TextService>.Instance.GetText(mSkillRow.text);
    }

    private void SetPrice()
    {
        // Displays the coin cost of the next level. It is called on refresh and after effect 2,
        // once the level has changed.
        mPriceText.Text = NameConvention.GetResourceValue((int)ResourceType.coin, (int)ResourceValueNameType.SkillLevelUp, mPetData.GetAddSkillLevelRequireCost(mSkillType));
    }

    /// <summary>
    /// Must be called before any press, because the press handler dereferences mPetData and
    /// mPlayerResource.
    /// </summary>
    public void SetData(PetData petData, PetData.PetSkillType skillType, PlayerResource resource)
    {
        mPetData = petData;
        mSkillType = skillType;
        mPlayerResource = resource;

        RefreshUI();
    }

    private void ShowMessageSkillPointNotEnought()
    {
        InstanceService<GameMessageBox>.Instance.Show
        (
            Singleton<TextService>.Instance.GetText(TextConfig.SkillPointNotEnoughNoVip),
            GameMessageBox.Type.ok,
            GameMessageBox.SkinType.warning,
            null,
            null
        );
    }

    /// <summary>
    /// The OK/cancel box passes buycoin as user data to OnBuyCoin.
    /// </summary>
    private void ShowMessageCoinNotEnought()
    {
        InstanceService<GameMessageBox>.Instance.Show
        (
            Singleton<TextService>.Instance.GetText(TextConfig.CanNotUpSkillNoCoin),
            GameMessageBox.Type.ok_cancel,
            GameMessageBox.SkinType.warning,
            OnBuyCoin,
            null,
            ActiveFuctionType.buycoin
        );
    }

    /// <summary>
    /// If the buy-coin function is open for the player, this opens the buy-coin sub page. Otherwise
    /// it shows the level at which that function opens.
    /// </summary>
    private void OnBuyCoin(System.Object userData)
    {
        ActiveFuctionType type = (ActiveFuctionType)userData;
        if (userData != null  && InstanceService<PlayerDataService>.Instance.CanOpenFunction(type))
        {
            MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.BuyCoinVisible, true, false);
        }
        else
        {
            InstanceService<GameMessageBox>.Instance.Show
            (
                NameConvention.GetMessageStr(TextConfig.CanNotOpenFunctionAndShowLevel, false, InstanceService<PlayerDataService>.Instance.GetOpenFunctionLevel(type)),
                GameMessageBox.Type.ok,
                GameMessageBox.SkinType.warning,
                null,
                null
            );
        }   
    }

    private void ShowUpgrageAbilityValue(Dictionary<SkillShowType, int> map)
    {
        //No skill ability any value
        if (map == null || map.Count == 0)
        {
            StartCoroutine("WaitUpgradeAnimationFinish", mNoAbilityValueDelayTime);
            return;
        }

        //Show skill jupmer number
        JumperNumberLocation location;
        // Each skill type has its own spot for the floating numbers. Unknown types fall back to
        // the first spot.
        switch (mSkillType)
        {
            case PetData.PetSkillType.atk_skill:
                location = JumperNumberLocation.SkillLevelUp1;
                break;
            case PetData.PetSkillType.magic_skill:
                location = JumperNumberLocation.SkillLevelUp2;
                break;
            case PetData.PetSkillType.buff_skill:
                location = JumperNumberLocation.SkillLevelUp3;
                break;
            case PetData.PetSkillType.ultra_skill:
                location = JumperNumberLocation.SkillLevelUp4;
                break;
            default:
                location = JumperNumberLocation.SkillLevelUp1;
                break;
        }
        float timeCount = 0;
        // Walks every SkillShowType value and shows only those present in the map. The enum value
        // doubles as the text id, and the text is formatted with the absolute change.
        foreach (SkillShowType type in Enum.GetValues(typeof(SkillShowType)))
        {
            if (map.ContainsKey(type))
            {
                string str = Singleton<TextService>.Instance.GetText((int)type);
                str = string.Format(str, Math.Abs(map[type]));

                // Each shown entry starts one interval later than the one before it.
                InstanceService<JumperNumberUIService>.Instance.ShowJumperNumber(location, str, JumperUIType.SkillLevelUp, (mIntervalTime * timeCount) + mDelayTime);
                timeCount++;
            }
        }

        // Waits until the last number has had its showing time. Example: three entries appear at
        // 0.7, 1.0 and 1.3 seconds, and the wait is 3 × 0.3 + 0.7 + 1.4 = 3.0 seconds.
        StartCoroutine("WaitUpgradeAnimationFinish", (timeCount * mIntervalTime) + mDelayTime + mShowingTime);
    }

    /// <summary>
    /// Releases the press lock and resets the button, playing the seal effect if the pet is now at
    /// max level.
    /// </summary>
    private IEnumerator WaitUpgradeAnimationFinish(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        mIsAnimPlaying = false;
        SetUpgradeButton(true);
    }
}
