/*
 * Singleton item machine for food training: GetTrainPetElement totals the effects of the pet's
 * queued train items, execute commits them through RealTrainItem, and useFail cancels the train
 * category.
 */
using Cyterix;
using UnityEngine;

public class FoodTrainItemMachine : Singleton<FoodTrainItemMachine>, IItemMachine
{
	public PetElement GetTrainPetElement(PetData petData)
	{
		var petElement = new PetElement ();
		var itemDic = petData.TrainItems;
		if (itemDic != null) 
		{
			foreach (ItemType key in itemDic.Keys)
			{
				// Only the train key is read; items of other types in TrainItems add nothing.
				if (key != ItemType.train)
					continue;
				var playerItemInfos = itemDic [key];
				for (int itemIndex = 0, itemLen = playerItemInfos.Count; itemIndex < itemLen; itemIndex++)
				{
					var PlayerItemInfo = playerItemInfos [itemIndex];

					if (PlayerItemInfo.PlayerItemRow != null)
					{
						var item = InstanceService<ItemService>.Instance.GetmItemTrainTableRow (PlayerItemInfo.PlayerItemRow.item_id);
						// An item missing from the train table is skipped rather than failing the
						// whole total.
						if (item == null)
							continue;
						// Each table row gives up to three type/value effects, all accumulated
						// into the same PetElement.
						petElement.AddValue (ref petElement, item.affect_type1, item.affect_value1);
						petElement.AddValue (ref petElement, item.affect_type2, item.affect_value2);
						petElement.AddValue (ref petElement, item.affect_type3, item.affect_value3);
					}
				}

			}
		}

		return petElement;
	}

	public int execute(PlayerItemInfo[] playerItemInfo, PetData petData)
	{
		petData.RealTrainItem ();
		return 0;
	}

	public void useFail(PlayerItemInfo[] playerItemInfo, PetData petData)
	{
		petData.CancelTrainItem (ItemType.train);
	}

}
