/*
 * Item handler whose execute sets the pet's personality to the row found by the first item's
 * index. Extra items are ignored, an empty array changes nothing, and useFail only logs.
 */
using System;
using Cyterix;

public class PersonalityTrainItemMachine : Singleton<PersonalityTrainItemMachine>, IItemMachine
{
	public int execute(PlayerItemInfo[] playerItemInfo, PetData petData)
	{
		CyterixDebug.Log(CyterixDebug.Type.ITEM, CyterixDebug.Level.AUTO, "=== PersonalityTrainItemMachine execute ===", null, true, false);
		if (playerItemInfo.Length > 0)
		{
			petData.ChangePersonality(InstanceService<PetService>.Instance.GetPersonalityRow(playerItemInfo[0].index));
		}
		return 0;
	}

	public void useFail(PlayerItemInfo[] playerItemInfo, PetData petData)
	{
		CyterixDebug.Log(CyterixDebug.Type.ITEM, CyterixDebug.Level.AUTO, "=== PersonalityTrainItemMachine useFail ===", null, true, false);
	}
}
