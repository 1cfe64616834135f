/*
 * Fills a pet's food grid for food items and unclassified items. Each slot shows the food the
 * pet's training row lists for it, whether the player owns any and whether it was already fed. The
 * sixth slot may instead show the eaten item or a question mark. Selecting a pet opens its train
 * info view, and the other handler members do nothing or return fixed text.
 */
using UnityEngine;
using Cyterix;
public class NormalMonsterTrainListItem : IMonsterTrainListItem
{
    public void Refresh(MonsterTrainListItemComp listItem)
    {
        MonsterTrainListItemComp.MonsterTrainCommon[] itemGrids = listItem.ItemGrids;
        PetData petData = listItem.MonsterData.petData;
        // A null row here makes every grid show the max display at the bottom.
        pet_train_food.row rowData = InstanceService<PetService>.Instance.GetPetTrainFoodRow(petData);

        // Whether the food list is visible at all depends on the pet's star level and level, and
        // the result is passed to every slot.
        bool isVisibleFoodList = InstanceService<PlayerPetService>.Instance.IsCanFeedFood(petData.StarLevel, petData.Level);

        if (rowData != null)
        {
            for (int i = 0; i < itemGrids.Length; ++i)
            {
                item_train.row row = rowData.GetTrainFoodData(i);

                if (row != null)
                {
                    IItem item = InstanceService<RewardService>.Instance.GetRewardInfo(ItemType.train, row.id);
                    player_item.row playerItemRow = InstanceService<PlayerItemService>.Instance.GetPlayerItemFromClient(item.Type, item.ID);
                    bool isCountHave = false; bool isAlreadyFeed = false;
                    if (playerItemRow != null)
                    {
                        isAlreadyFeed = listItem.MonsterData.petData.IsAlreadyFeed(playerItemRow, i);
                        // A slot counts as owned only when the player holds a positive count; a
                        // missing inventory row leaves both flags false.
                        isCountHave = playerItemRow.count > 0 ? true : false;
                    }

                    itemGrids[i].SetEatFoodItem(item.Icon, isCountHave, isAlreadyFeed, isVisibleFoodList, item.Rarity);
                }
                else if (i == 5)
                {
                    // If the sixth slot was already fed and the pet row kept a positive item id
                    // for it, that eaten item is shown as fed and not owned.
                    if (listItem.MonsterData.petData.IsAlreadyFeed(i, ItemType.train) 
                        && listItem.MonsterData.petData.PlayerPetRow.TrainItemIds[i] > 0)
                    {
                        IItem item = InstanceService<RewardService>.Instance.GetRewardInfo(ItemType.train, listItem.MonsterData.petData.PlayerPetRow.TrainItemIds[i]);
                        itemGrids[i].SetEatFoodItem(item.Icon, false, true, isVisibleFoodList, item.Rarity);
                    }
                    else
                    {
                        // 물음표 활성화.
                        bool isCountHave = false;
                        // The question mark is marked owned if the player holds any food listed in
                        // FoodIds; the loop stops at the first one found.
                        for (int j = 0; j < rowData.FoodIds.Length; ++j)
                        {
                            IItem item = InstanceService<RewardService>.Instance.GetRewardInfo(ItemType.train, rowData.FoodIds[j]);
                            player_item.row playerItemRow = InstanceService<PlayerItemService>.Instance.GetPlayerItemFromClient(item.Type, item.ID);
                            if (playerItemRow != null)
                            {
                                isCountHave = playerItemRow.GetCount() > 0;
                                if (isCountHave)
                                {
                                    break;
                                }
                            }
                        }
                        itemGrids[i].SetEatFoodItem("i_qmark.png", isCountHave, false, isVisibleFoodList, Rare.E);
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < itemGrids.Length; ++i)
            {
                itemGrids[i].SetEatFoodMax(i);
            }
        }
    }

    public void OnSelectMonster(MonsterTrainListItemComp listItem)
    {
        listItem.TriggerMonsterTrainInfoUI();
    }

    public string GetTip(player_item.row player_item_row)
    {
        return string.Empty;
    }

    public string GetTitle()
    {
        return Singleton<TextService>.Instance.GetText(TextConfig.SelectMonster);
    }

    public void Destroy()
    { }

    public void OnUseItemFinished(MonsterTrainListItemComp listItem)
    { }
}
