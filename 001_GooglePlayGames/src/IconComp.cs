/*
 * Shows an item icon over a background image whose animation state marks the item's type and
 * rarity. OnConstructor takes the component's own UI as the background image and finds its
 * "ItemIcon_Image" child as the icon, so every later call needs both to exist. The two SetItemIcon
 * overloads set the icon texture and then pick a background state through SetRarity. SetBaseGrid,
 * SetNonItem, PlayAnimation and CleanItemIcon change the background or icon directly, without
 * looking up an item.
 */
using System;
using CyterixSTL;
using UnityEngine;
using Cyterix;
public class IconComp : CyterixComponent
{
    #region private variable
    private Image mItemIconImage;
    private Image mItemBgImage;

    #endregion

    #region public function

    protected override void OnConstructor()
    {
        mItemBgImage = (Image)GetComponent<BaseUI>();
        if (mItemBgImage != null)
        {
            mItemIconImage = (Image)mItemBgImage.GetChild("ItemIcon_Image");
        }
    }

    /// <summary>
    /// Always clears the icon texture; the background frame is cleared too only when isShowBg is
    /// false.
    /// </summary>
    public void CleanItemIcon(bool isShowBg)
    {
        mItemIconImage.TextureName = string.Empty;
        if (!isShowBg)
        {
            mItemBgImage.TextureFrameName = string.Empty;
        }
    }

    /// <summary>
    /// Looks the item up by type and id through RewardService; if nothing is found, the icon and
    /// background stay as they were. A non-null imageName replaces the item's own icon, but the
    /// background still follows the item's rarity.
    /// </summary>
    public void SetItemIcon(ItemType itemType, int id, string imageName = null)
    {
        IItem rewardInfo = Cyterix.InstanceService<RewardService>.Instance.GetRewardInfo(itemType, id);
        if (rewardInfo != null)
        {
            if (imageName == null)
            {
                this.mItemIconImage.TextureName = rewardInfo.Icon;
            }
            else
            {
                this.mItemIconImage.TextureName = imageName;
            }

            SetRarity(rewardInfo);
        }
    }

	/// <summary>
	/// A null item clears the icon and falls back to the empty equipment background, so a slot can
	/// be reset with this same call.
	/// </summary>
	public void SetItemIcon(IItem RarityItem)
	{
		if (RarityItem != null)
		{
			this.mItemIconImage.TextureName = RarityItem.Icon;
			SetRarity(RarityItem);            
		}
		else
		{
			this.mItemIconImage.TextureName = string.Empty;
			SetBaseGrid(ItemType.equip);
		}
	}

	public void SetBaseGrid(ItemType type)
	{
		switch (type)
		{
			// Plays the F-rank equipment background and then Rare_Reset, in that order; SetNonItem
			// plays only Rare_Reset for equipment.
			case ItemType.equip:
				this.mItemBgImage.PlayEffectAnimation(GuiState.Rare_EquipBG_F0);
				this.mItemBgImage.PlayEffectAnimation(GuiState.Rare_Reset);
				break;
			case ItemType.train:
				this.mItemBgImage.PlayEffectAnimation(GuiState.Rare_TrainBG_D0);
				break;
			case ItemType.tame:
				this.mItemBgImage.PlayEffectAnimation(GuiState.Rare_TameBG_E0);
				break;
		}
	}

	public void SetNonItem(ItemType type)
	{
		switch (type)
		{
			case ItemType.equip:
				this.mItemBgImage.PlayEffectAnimation(GuiState.Rare_Reset);
				break;
			case ItemType.train:
				this.mItemBgImage.PlayEffectAnimation(GuiState.Rare_TrainNon);
				break;
			case ItemType.tame:
				this.mItemBgImage.PlayEffectAnimation(GuiState.Rare_TameNon);
				break;
		}
	}

    public void PlayAnimation(GuiState guiState)
    {
        mItemBgImage.PlayEffectAnimation(guiState);
    }

	#endregion

	#region private function

	/// <summary>
	/// A and S rarities get their own state for each type, and any other rarity gets that type's
	/// base background. Resource items get one state whatever their rarity, and any other type
	/// leaves the background unchanged.
	/// </summary>
	private void SetRarity(IItem RarityItem)
	{
		switch (RarityItem.Type)
		{
			case ItemType.equip:
				switch (RarityItem.Rarity)
				{
					case Rare.A:
						this.mItemBgImage.PlayEffectAnimation(GuiState.Rare_EquipA);
						break;
					case Rare.S:
						this.mItemBgImage.PlayEffectAnimation(GuiState.Rare_EquipS);
						break;
					default:
						this.mItemBgImage.PlayEffectAnimation(GuiState.Rare_EquipBG_F0);
						break;
				}
				break;
			case ItemType.train:
				switch (RarityItem.Rarity)
				{
					case Rare.A:
						this.mItemBgImage.PlayEffectAnimation(GuiState.Rare_TrainA);
						break;
					case Rare.S:
						this.mItemBgImage.PlayEffectAnimation(GuiState.Rare_TrainS);
						break;
					default:
						this.mItemBgImage.PlayEffectAnimation(GuiState.Rare_TrainBG_D0);
						break;
				}
				break;
			case ItemType.tame:
				switch (RarityItem.Rarity)
				{
					case Rare.A:
						this.mItemBgImage.PlayEffectAnimation(GuiState.Rare_TameA);
						break;
					case Rare.S:
						this.mItemBgImage.PlayEffectAnimation(GuiState.Rare_TameS);
						break;
					default:
						this.mItemBgImage.PlayEffectAnimation(GuiState.Rare_TameBG_E0);
						break;
				}
				break;
			case ItemType.resource:
				this.mItemBgImage.PlayEffectAnimation(GuiState.Rare_ResourceBG_G0);
				break;
		}
	}
	#endregion
}
