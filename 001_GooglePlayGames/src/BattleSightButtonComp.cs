/*
 * Shows a lock-on button tied to one BattlePetComp. SetData moves the sight-change and death
 * subscriptions to the new pet and plays an animation chosen by its size. The marker image then
 * follows the pet's IsSight. Pressing asks BattleService to target the pet unless it is dead, and
 * when a targeted pet dies the target is cleared with SightTarget(null).
 */
using UnityEngine;
using Cyterix;

/** 戰鬥視野鎖定按鈕 */
public class BattleSightButtonComp : Cyterix.CyterixComponent
{
	private BaseUI mUI;
	private BattlePetComp mPetComp;

	private Button mSightBtn;

	private Panel mSightPanel;
	private Image mSightImg;
    
	protected override void OnConstructor()
	{
		mUI = GetComponent<BaseUI>();

		mSightBtn = mUI.GetComponent<Button>();
		mSightBtn.OnMousePress = OnSightBtnPress;

		mSightPanel = mSightBtn.GetChild("SightPanel") as Panel;
		mSightImg = mSightPanel.GetChild("SightImg") as Image;
		mSightPanel.IsVisible = false;
	}

	public void SetData(BattlePetComp petComp)
	{
		// Unsubscribes the old pet first, so it stops driving this button even when the new pet is
		// rejected below.
		if (mPetComp != null)
		{
			mPetComp.OnSightChangeHandle -= OnSightChange;
			mPetComp.OnDeadHandle -= OnDead;
		}
		if (petComp != null&& petComp.PetData != null)
		{
			mUI.IsVisible = true;
			mSightPanel.IsVisible = true;
			mPetComp = petComp;
			mPetComp.OnSightChangeHandle += OnSightChange;
			mPetComp.OnDeadHandle += OnDead;
			// Bosses use offset 3, other pets use body_size as an int; body_size 1 selects the
			// state one after MONSTER_SMALL.
			mUI.PlayEffectAnimation(GuiState.BATTLE_SIGHT_BUTTON_MONSTER_SMALL + (mPetComp.IsBoss?3:(int)mPetComp.PetData.PetRow.body_size));
			ChangeSight();
		}
	}


	private void OnSightBtnPress(Cyterix.Button btn)
	{
		if (mPetComp != null&&!mPetComp.IsDead)
		{
			if (!InstanceService<BattleService>.IsNull())
			{
				InstanceService<BattleService>.Instance.SightTarget(mPetComp);
			}
		}
	}


	private void OnSightChange()
	{
		ChangeSight(); 

	}

	private void ChangeSight()
	{
		mSightImg.IsVisible = mPetComp.IsSight;
	}


	private void OnDead()
	{
		if (mPetComp.IsSight)
		{
			if (!InstanceService<BattleService>.IsNull())
			{
				InstanceService<BattleService>.Instance.SightTarget(null);
			}
		}

	}
}
