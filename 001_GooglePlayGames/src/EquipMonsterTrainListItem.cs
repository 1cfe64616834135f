/*
 * Equip-mode behaviour for a monster list entry: its grids show the pet's equipment, and selecting
 * it opens the monster's training info. It has no tip and no cleanup or use-item step.
 */
using Cyterix;
using UnityEngine;

public class EquipMonsterTrainListItem : IMonsterTrainListItem
{
	#region 宣告類別

	#endregion


	#region 宣告事件
	#endregion

	#region 宣告私有參數
	#endregion

	#region 宣告共用屬性
	#endregion

	#region 宣告共用方法

	public void Refresh(MonsterTrainListItemComp listItem)
	{
		listItem.SetupUIEquip(listItem.MonsterData.petData.PetRow.max_equip_count);

		// 若玩家有裝備, 則根據寵物裝備數量來設顯示
        item_equip.row[] equipRows = listItem.MonsterData.petData.PlayerPetRow.GetEquips(PetAscription.self);

		// Grid k shows equipment k, so ItemGrids must hold at least as many grids as GetEquips
		// returns.
		for (int k = 0; k < equipRows.Length; k++)
		{
			listItem.ItemGrids[k].SetEquipImage(equipRows[k]);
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
	{
	}

	public void OnUseItemFinished(MonsterTrainListItemComp listItem)
	{
	}
	#endregion


	#region 宣告私有方法
	#endregion


	#region 宣告事件處理程序
	#endregion
}
