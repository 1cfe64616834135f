/*
 * Handles personality items. Selecting a pet opens a personality picker, and the pick is sent to
 * the server as an item use. When the use finishes, a before-and-after effect plays over the pet's
 * first grid, which stays hidden until the effect's animation ends. The item row and previous
 * personality are captured at selection time so the later completion and finish steps can use
 * them.
 */
using UnityEngine;
using Cyterix;

public class PersonalityMonsterTrainListItem : IMonsterTrainListItem
{
    private UIStack mUIStack;
    private MonsterPersonalityUIComp mMonsterPersonalityUIComp;
    private personality.row mBeforePersonality;
    private player_item.row mUseItemRow;

    public void Refresh(MonsterTrainListItemComp listItem)
    {
		// A pending effect kept in uiData is refreshed against the rebuilt list item and its
		// finish handler attached, so the grid reappears when that animation ends.
		if(listItem.MonsterData.uiData != null)
		{
			MonsterUIEffectData data = (MonsterUIEffectData)listItem.MonsterData.uiData;
			data.RefreshData(listItem);
			UpdateMonsterDataEvent(data, listItem);
		}

		PetData petData = listItem.MonsterData.petData;
		if(petData != null && petData.PersonalityRow != null)
		{
			listItem.ItemGrids[0].SetAttitudeOrPersonalityImage(petData.PersonalityID);
		}
    }

    public void OnSelectMonster(MonsterTrainListItemComp listItem)
    {
        MonsterData monsterData = listItem.MonsterData;

        // Selecting a pet that has no personality row does nothing.
        if (monsterData.petData.PersonalityRow != null)
        {
            // The picker is created on first use and its completion hooked once; later selections
            // reuse it.
            if (mMonsterPersonalityUIComp == null)
            {
                InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_MonsterPersonalityUI", 1, true);
                BaseUI ui = InstanceService<GuiService>.Instance.GetWidget("MonsterPersonalityUI_Panel");
                mMonsterPersonalityUIComp = ui.GetComponent<MonsterPersonalityUIComp>();
                mMonsterPersonalityUIComp.OnChangePersonalityComplete = OnChangePersonalityComplete;
            }

            mMonsterPersonalityUIComp.Show(monsterData.petData);
            // Captured now because OnChangePersonalityComplete and OnUseItemFinished run later,
            // after the picker closes and the server replies.
            mUseItemRow = listItem.MonsterTrainUIComp.PlayerItemRow;
            mBeforePersonality = listItem.MonsterData.petData.PersonalityRow;
        }
    }
    public string GetTip(player_item.row player_item_row)
    {
        // The tip is filled with the item's text and the row's count.
        return string.Format(Singleton<TextService>.Instance.GetText(TextConfig.MonsterTrainUseItemTip), player_item_row.Item.Text, player_item_row.count);
    }

    public string GetTitle()
    {
        return Singleton<TextService>.Instance.GetText(TextConfig.SelectMonster);
    }

    public void Destroy()
    {
        if (mMonsterPersonalityUIComp != null)
        {
            mMonsterPersonalityUIComp.OnChangePersonalityComplete -= OnChangePersonalityComplete;
        }
    }

    public void OnUseItemFinished(MonsterTrainListItemComp listItem)
    {
       // The effect stack is created lazily and reused for later uses.
       if (mUIStack == null)
       {
           mUIStack = new UIStack("MonsterTrainEffectUI", default(GuiLayer));
       }

       UIPlayFinishComp ui = mUIStack.GetUI();
       MonsterTrainEffectComp train = ui.GetComponent<MonsterTrainEffectComp>();
       // Plays from the personality captured at selection to the pet's new one; mBeforePersonality
       // is cleared at the end so the captured value is used only once.
       train.SetEffectAndPlayerAnimation(MonsterTrainUIComp.TrainType.Personality, mBeforePersonality, listItem.MonsterData.petData.PersonalityRow);
       listItem.ItemGrids[0].UI.IsVisible = false;

       // uiData keeps the effect tied to the pet across list refreshes and is created on first
       // use.
       if (listItem.MonsterData.uiData == null)
	   {
			listItem.MonsterData.uiData = new MonsterUIEffectData();
	   }

       MonsterUIEffectData monsterUIEffectData = (MonsterUIEffectData)listItem.MonsterData.uiData;
       monsterUIEffectData.SetEffectUI(listItem, ui);
       UpdateMonsterDataEvent(monsterUIEffectData, listItem);

       mBeforePersonality = null;
    }
    #region Person

    private void OnChangePersonalityComplete(PetData selectedPetData, int personalityId)
    {
        InstanceService<PlayerItemService>.Instance.UsePlayerItemFromServer(selectedPetData, mUseItemRow, personalityId);
    }

    #endregion

	private void UpdateMonsterDataEvent(MonsterUIEffectData monsterUIEffectData, MonsterTrainListItemComp listItem)
	{
		monsterUIEffectData.OnPlayAnimFinish += OnMonsterUIEffectPlayAnimFinish;
	}

	/// <summary>
	/// Detaches itself so each finish restores the grid only once, then shows the first grid again.
	/// </summary>
	private void OnMonsterUIEffectPlayAnimFinish(MonsterUIEffectData monsterUIEffectData, MonsterTrainListItemComp listItem)
	{
		if(monsterUIEffectData != null)
		{
			monsterUIEffectData.OnPlayAnimFinish -= OnMonsterUIEffectPlayAnimFinish;
		}

		if(listItem != null)
		{
			listItem.ItemGrids[0].UI.IsVisible = true;
		}
	}

}
