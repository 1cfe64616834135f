/*
 * Shows an opponent's HP bar and ultimate-skill casting bar, bound to one BattlePetComp at a time
 * through SetData, which drops the old pet's event handlers before adding the new ones. Boss pets
 * are shown only on a bar whose IsBossBar property is set. Death and revive GUI events from the
 * pet's effect component hide and show the bar.
 */
using Cyterix;

public class OpponentHpApItemComp : AdvanceComponent
{
    private bool mIsBossBar;
    private BaseUI mUI;
	private BattlePetComp mPetComp;
    private DuoSmoothProgressBar mHpProgressBar;
	private ProgressBar mUltraSkillCastingBar;

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        mIsBossBar = mUI.GetCustomProperty<bool>("IsBossBar");
        BaseUI hpProgressBar = mUI.GetChild("HP_ProgressBar");
        mHpProgressBar = hpProgressBar.GetComponent<DuoSmoothProgressBar>();
    }

    protected override void OnInit()
    {
    }

    protected override void OnUpdate(float dt)
    {
    }

	public void SetData(BattlePetComp petComp)
	{
		// The bar starts hidden on every rebind, so a caller must call Show to display it.
		mUI.IsVisible = false;
        if (petComp.IsBoss && !mIsBossBar)
        {
            return;
        }

		if (null != mPetComp)
		{
			mPetComp.OnMaxHpChange -= OnMaxHpChange;
			mPetComp.OnUltraSkillCastingRateChange -= OnUltraSkillCastingRateChange;
			mPetComp.OnWantUseSkill -= OnWantUseSkill;
			var petEffectComp = mPetComp.GetComponent<BattlePetEffectComp>();
			if (null != petEffectComp)
			{
				petEffectComp.OnTriggerGuiEvent -= OnTriggerGuiEvent;
				petEffectComp.OnUIHit -= OnUIHit;
			}
		}

        mPetComp = petComp;

		mPetComp.OnMaxHpChange += OnMaxHpChange;
		mPetComp.OnUltraSkillCastingRateChange += OnUltraSkillCastingRateChange;
        mPetComp.OnWantUseSkill += OnWantUseSkill;
		var curPetEffectComp = mPetComp.GetComponent<BattlePetEffectComp>();
		if (null != curPetEffectComp)
		{
			curPetEffectComp.OnTriggerGuiEvent += OnTriggerGuiEvent;
			curPetEffectComp.OnUIHit += OnUIHit;
		}

        mHpProgressBar.SetBarInitData(mPetComp.MaxHP, mPetComp.Hp);
	}

	public void Show()
	{
		mUI.IsVisible = (null != mPetComp && (false == mPetComp.IsBoss || mIsBossBar));
	}

    public void Hide()
    {
        mUI.IsVisible = false;
    }

	private void OnMaxHpChange()
	{
		mHpProgressBar.SetBarInitData(mPetComp.MaxHP, mPetComp.Hp);
	}

	private void OnTriggerGuiEvent(string eventName, int eventId)
	{
		if (eventName == "Event_OnDie")
		{
			Hide();
		}
		else if (eventName == "Event_OnRevive")
		{
			Show();
		}
	}

    private void OnUIHit(int value)
    {
        // Hits arrive as positive amounts and are applied to the smooth bar as a negative delta.
        mHpProgressBar.SetDelta(-value);
    }

	private void OnWantUseSkill()
	{
		OnUltraSkillCastingRateChange(mPetComp.SkillCastingRate, true);
	}

	private void OnUltraSkillCastingRateChange(float rate, bool isVisible)
	{
		// The casting bar is created from a GUI event the first time it must be visible; after
		// that only its visibility is toggled. The percent is set only while the bar is visible.
		if (null == mUltraSkillCastingBar && isVisible)
		{
			mUltraSkillCastingBar = (ProgressBar)mUI.TriggerGuiEvent("UltraSkillCastingBar_Event", (int)BossTotalState.UltraSkillCasting);
		}
		else if (null != mUltraSkillCastingBar)
		{
			mUltraSkillCastingBar.IsVisible = isVisible;
		}

		if (isVisible)
		{
			mUltraSkillCastingBar.Percent = rate;
		}
	}
}
