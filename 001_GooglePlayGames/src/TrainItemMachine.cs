/*
 * Sends training item use to a type-specific machine. The first entry's item id is looked up in
 * the train item table, and its type selects the food, exp book, personality book or attitude book
 * singleton, which then receives the whole array. Missing input, a missing table row or an
 * unlisted type make execute return 0 and make useFail do nothing.
 */
using Cyterix;

public class TrainItemMachine : Singleton<TrainItemMachine>, IItemMachine
{
    private IItemMachine GetItemMachine(player_item.row playerItemRow)
    {
        if (null == playerItemRow)
        {
            return null;
        }
        item_train.row trainRow = InstanceService<ItemService>.Instance.GetmItemTrainTableRow(playerItemRow.item_id);
        if (null == trainRow)
        {
            return null;
        }
        switch (trainRow.type)
        {
            case ItemTrainType.food:
                return Singleton<FoodTrainItemMachine>.Instance;
            case ItemTrainType.exp_book:
                return Singleton<ExpTrainItemMachine>.Instance;
            case ItemTrainType.personality_book:
                return Singleton<PersonalityTrainItemMachine>.Instance;
            case ItemTrainType.attitude_book:
                return Singleton<AttitudeTrainItemMachine>.Instance;
        }
        return null;
    }

    public int execute(PlayerItemInfo[] playerItemInfo, PetData petData)
    {
        // Only the first entry's row is checked and used to choose the machine; the other entries
        // are passed on unchecked.
        if (null == playerItemInfo || playerItemInfo.Length == 0 || null == playerItemInfo[0].PlayerItemRow)
        {
            return 0;
        }
        IItemMachine itemMachine = GetItemMachine(playerItemInfo[0].PlayerItemRow);
        if (itemMachine != null)
        {
            return itemMachine.execute(playerItemInfo, petData);
        }
        return 0;
    }

    public void useFail(PlayerItemInfo[] playerItemInfo, PetData petData)
    {
        if (null == playerItemInfo || playerItemInfo.Length == 0 || null == playerItemInfo[0].PlayerItemRow)
        {
            return;
        }
        IItemMachine itemMachine = GetItemMachine(playerItemInfo[0].PlayerItemRow);
        if (itemMachine != null)
        {
            itemMachine.useFail(playerItemInfo, petData);
        }
    }
}
