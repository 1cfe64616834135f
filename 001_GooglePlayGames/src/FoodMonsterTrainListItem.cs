/*
 * Training list behaviour for an item type that puts each pet entry in its disabled GUI state on
 * refresh, only logs selection, and builds its tip from the same text format as the exp item.
 */
using System;
using Cyterix;
public class FoodMonsterTrainListItem : IMonsterTrainListItem
{
    public void Refresh(MonsterTrainListItemComp listItem)
    {
        // Every entry is shown with the Disable animation state, whatever the pet is.
        listItem.GetUI().PlayEffectAnimation(GuiState.Disable);
    }

    public void OnSelectMonster(MonsterTrainListItemComp listItem)
    {
        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Debug, "FoodMonsterTrainListItem => OnSelectMonster");
    }

    public string GetTip(player_item.row player_item_row)
    {
        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Debug, "FoodMonsterTrainListItem => GetTip");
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
    }
}
