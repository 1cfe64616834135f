/*
 * Shows a boss's HP and energy bars and only appears when bound to a boss pet. SetData unbinds any
 * earlier pet, subscribes to the new pet's energy, max-HP, skill and hit events, and fills texts
 * and bars from its current values. Hit events then lower the HP bar and text without asking the
 * pet for its HP again. The energy bar also switches between energy and ultra-skill casting
 * progress, firing a GUI event whenever the casting style flips.
 */
using Cyterix;


public class BossHpApItemComp : CyterixComponent
{
    //various
    BaseUI mUI;
    BattlePetComp mPetComp;

    Cyterix.Image mApFull;
    EditText mMaxHpText;    
    EditText mNowHpText;    
    DuoSmoothProgressBar mHpProgressBar;
    ProgressBar mRpProgressBar;

    /// <summary>
    /// Starts false, so a first sync while not casting fires no style event.
    /// </summary>
    bool mIsCastingStyle = false;
    /// <summary>
    /// Pixel width allowed per character of the max-HP text when placing both HP texts.
    /// </summary>
    int MAX_HP_WORD_SIZE = 13;

    //-------------------------public -----------
    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();

        mApFull = (Cyterix.Image)mUI.GetChild("ApFull_Img");
        mMaxHpText = (EditText)mUI.GetChild("HpMax_text");
        mNowHpText = (EditText)mUI.GetChild("HpNow_Text");

        // Places the texts from their authored content; SetData repeats this once real values are
        // filled in.
        SetupTextPos();

        BaseUI hp = mUI.GetChild("HP_ProgressBar");

        mHpProgressBar = hp.GetComponent<DuoSmoothProgressBar>();
        mRpProgressBar = (ProgressBar)mUI.GetChild("AP_ProgressBar");
    }

    protected override void OnInit()
    {
       
    }

    public void SetData(BattlePetComp petComp)
    {
        // A non-boss hides the panel and returns early, leaving any earlier subscriptions in
        // place.
        if(petComp.IsBoss == false){
            mUI.IsVisible = false;
            return;
        }

        // Detaches from the old pet first so rebinding does not stack handlers or keep updating
        // from a pet no longer shown.
        if(mPetComp != null)
        {
            mPetComp.OnEnergyValueChange -= OnEnergyValueChange;
            mPetComp.OnBeforeHitHandle   -= OnBeforeHit;
            mPetComp.OnMaxHpChange       -= OnMaxHpChange;
            mPetComp.OnUltraSkillCastingRateChange -= OnUltraSkillCastingRateChange;
            mPetComp.OnWantUseSkill      -= OnWantUseSkill;

            BattlePetEffectComp effectComp = mPetComp.GetComponent<BattlePetEffectComp>();
            effectComp.OnUIHit           -= OnUIHit;
        }


        mPetComp = petComp;

        mPetComp.OnEnergyValueChange += OnEnergyValueChange;
        mPetComp.OnBeforeHitHandle += OnBeforeHit;
        mPetComp.OnMaxHpChange += OnMaxHpChange;
        mPetComp.OnUltraSkillCastingRateChange += OnUltraSkillCastingRateChange;
        mPetComp.OnWantUseSkill += OnWantUseSkill;

        BattlePetEffectComp battlePetEffectComp = mPetComp.GetComponent<BattlePetEffectComp>();
        battlePetEffectComp.OnUIHit += OnUIHit;

        mMaxHpText.Text = "/" + mPetComp.MaxHP;
        mNowHpText.Text = mPetComp.Hp.ToString();

        SetupTextPos();

        // Syncs the bar and casting style at once: casting rate while casting, otherwise energy
        // percent.
        OnUltraSkillCastingRateChange(mPetComp.IsSkillCasting ? mPetComp.SkillCastingRate : mPetComp.EnergyPercent, mPetComp.IsSkillCasting);

        mUI.IsVisible = true;

        mHpProgressBar.SetBarInitData(mPetComp.MaxHP, mPetComp.Hp);
    }

    //-------------------------private -----------
    void UpdateRpBar()
    {
        // Energy is clamped to 0..1 so overshoot cannot overfill the bar.
        mRpProgressBar.Percent = mPetComp == null ? 0 : UnityEngine.Mathf.Clamp(mPetComp.EnergyPercent, 0, 1);
    }

    void OnEnergyValueChange()
    {
        UpdateRpBar();
    }

    void OnBeforeHit(int hp)
    {
    }

    void OnMaxHpChange()
    {
        mNowHpText.Text = mPetComp.Hp.ToString();
        mMaxHpText.Text = "/" + mPetComp.MaxHP;
        mHpProgressBar.SetBarInitData(mPetComp.MaxHP, mPetComp.Hp);       
    }

    /// <summary>
    /// The text shows the bar's target value, not the pet's HP, so text and bar agree while damage
    /// animates.
    /// </summary>
    void OnUIHit(int value)
    {
        mHpProgressBar.SetDelta(-value);  //多個傷害累計值
        mNowHpText.Text = mHpProgressBar.GetFrontBarTargetvalue().ToString();
    }


    /// <summary>
    /// Right-aligns the two texts: "/5000" has 5 characters, so the max text sits at x = -65 and
    /// the current-HP text sits a further its own width to the left.
    /// </summary>
    void SetupTextPos()
    {
        UnityEngine.Vector2 textPos = UnityEngine.Vector2.zero;
        textPos.x = -(mMaxHpText.Text.Length * MAX_HP_WORD_SIZE);
        mMaxHpText.AnimOppositePos = textPos;

        textPos.x -= mNowHpText.Size.x;
        mNowHpText.AnimOppositePos = textPos;      
    }
    void OnWantUseSkill()
    {
        OnUltraSkillCastingRateChange(mPetComp.SkillCastingRate, true);
    }

    /// <summary>
    /// Triggers the GUI event only on a change of style: 1 on entering casting, 2 on leaving.
    /// </summary>
    void OnUltraSkillCastingRateChange(float rate, bool isCasting)
    {
        if(isCasting != mIsCastingStyle){
            mUI.TriggerGuiEvent("UltraSkillCastingBar_Event", isCasting ? 1 : 2, true);           
            mIsCastingStyle = isCasting;
        }
        mRpProgressBar.Percent = rate;
    }
}
