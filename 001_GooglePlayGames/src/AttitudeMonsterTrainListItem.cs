/*
 * Drives one monster row in a training list where using an item changes the monster's attitude.
 * Selecting an eligible monster records its current attitude row, flags a pending effect and sends
 * the chosen item to the server. OnUseItemFinished then plays a before-and-after effect from a UI
 * stack that is created once and reused, hides the row's first grid, and clears the recorded
 * state. Refresh and the effect's finish callback gray rows whose attitude ID is 5 and ungray the
 * rest. Refresh leaves the gray state alone while an effect is pending or playing. The
 * MonsterUIEffectData kept in the monster's uiData carries the effect across refreshes.
 */
using UnityEngine;
using Cyterix;

public class AttitudeMonsterTrainListItem : IMonsterTrainListItem
{
    /// <summary>
    /// Created on the first OnUseItemFinished and reused by every later effect.
    /// </summary>
    private UIStack mUIStack;
    /// <summary>
    /// Item row captured when the monster is selected and passed to the server call.
    /// </summary>
    private player_item.row mUseItemRow;

    public void Refresh(MonsterTrainListItemComp listItem)
    {
        MonsterUIEffectData monsterUiEffectData = null;
        // uiData is filled in by OnUseItemFinished; when it exists it is bound to this list item
        // again and its finish callback is set again.
        if (listItem.MonsterData.uiData != null)
        {
            monsterUiEffectData = (MonsterUIEffectData)listItem.MonsterData.uiData;
            monsterUiEffectData.RefreshData(listItem);
            UpdateMonsterDataEvent(listItem.MonsterData.uiData as MonsterUIEffectData, listItem);
        }

        PetData petData = listItem.MonsterData.petData;
        if (petData.AttitudeID == 5)
        {
            // Graying is skipped while an effect is requested or still playing;
            // OnMonsterUIEffectPlayAnimFinish applies it once the animation ends.
            if (listItem.MonsterData.isWantPlayEffect == false && (monsterUiEffectData == null || monsterUiEffectData.IsPlayingEffect == false))
            {
                listItem.SetupUIGray(true);
            }
        }
        else
        {
            listItem.SetupUIGray(false);
        }
        
        listItem.ItemGrids[0].SetAttitudeOrPersonalityImage(petData.AttitudeID);
    }

    public void OnSelectMonster(MonsterTrainListItemComp listItem)
    {
        Debug.LogError("SelectMonster,:attitudeId:");
        MonsterData monsterData = listItem.MonsterData;
        // beforeAttitudeRow marks a change in progress, so repeated taps before the server replies
        // send no second request.
        if (monsterData.petData.AttitudeRow != null && monsterData.petData.AttitudeID < 5 &&
             monsterData.changeAttitudeData.beforeAttitudeRow == null)
        {
            mUseItemRow = listItem.MonsterTrainUIComp.PlayerItemRow;
            // Stored before the request so OnUseItemFinished can pass the old and new attitude
            // rows to the effect.
            monsterData.changeAttitudeData.beforeAttitudeRow = listItem.MonsterData.petData.AttitudeRow;
            monsterData.isWantPlayEffect = true;
            InstanceService<PlayerItemService>.Instance.UsePlayerItemFromServer(monsterData.petData, mUseItemRow);
        }
    }

    public string GetTip(player_item.row player_item_row)
    {
        CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Normal, "AttitudeMonsterTrainListItem => GetTip");

        return string.Format(Singleton<TextService>.Instance.GetText(TextConfig.MonsterTrainUseItemTip),
            player_item_row.Item.Text, player_item_row.count);
    }

    public string GetTitle()
    {
        return Singleton<TextService>.Instance.GetText(TextConfig.SelectMonster);
    }

    public void Destroy()
    {
    }

    public void OnUseItemFinished(MonsterTrainListItemComp listItem)
    {
        CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Normal, "AttitudeMonsterTrainListItem => OnUseItemFinished");

        if (mUIStack == null)
        {
            mUIStack = new UIStack("MonsterTrainEffectUI", default(Cyterix.GuiLayer));
        }

        UIPlayFinishComp uiPlayFinishComp = mUIStack.GetUI();
        MonsterTrainEffectComp monsterEffectComp = uiPlayFinishComp.GetComponent<MonsterTrainEffectComp>();

        monsterEffectComp.SetEffectAndPlayerAnimation(MonsterTrainUIComp.TrainType.Attitude, listItem.MonsterData.changeAttitudeData.beforeAttitudeRow, listItem.MonsterData.petData.AttitudeRow);
        // Hidden while the effect plays and shown again in OnMonsterUIEffectPlayAnimFinish.
        listItem.ItemGrids[0].UI.IsVisible = false;

        if (listItem.MonsterData.uiData == null)
        {
            listItem.MonsterData.uiData = new MonsterUIEffectData();
        }

        MonsterUIEffectData monsterUiEffectData = (MonsterUIEffectData)listItem.MonsterData.uiData;
        monsterUiEffectData.SetEffectUI(listItem, uiPlayFinishComp);
        UpdateMonsterDataEvent(monsterUiEffectData, listItem);

        // Clearing both values lets the next selection start a new change, and Refresh stops
        // holding back the gray state.
        listItem.MonsterData.isWantPlayEffect = false;
        listItem.MonsterData.changeAttitudeData.beforeAttitudeRow = null;
    }

    private void UpdateMonsterDataEvent(MonsterUIEffectData monsterUIEffectData, MonsterTrainListItemComp listItem)
    {
        // Plain assignment replaces any earlier callback, so each effect data holds at most one
        // handler.
        monsterUIEffectData.OnPlayAnimFinish = new MonsterUIEffectData.OnPlayAnimFinishFunPtr(
            OnMonsterUIEffectPlayAnimFinish);
    }

    private void OnMonsterUIEffectPlayAnimFinish(MonsterUIEffectData monsterUIEffectData, MonsterTrainListItemComp listItem)
    {
        if (monsterUIEffectData != null)
        {
            // The callback is detached so it runs once for each effect.
            monsterUIEffectData.OnPlayAnimFinish = null;
        }

        // The row is only restored while the effect data is still linked to a list item.
        if (monsterUIEffectData.IsNullListItem() == false)
        {
            listItem.ItemGrids[0].UI.IsVisible = true;

            if (listItem.MonsterData.petData.AttitudeID == 5)
            {
                listItem.SetupUIGray(true);
            }
            else
            {
                listItem.SetupUIGray(false);
            }
        }
    }
}
