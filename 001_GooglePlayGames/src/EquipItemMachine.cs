/*
 * Singleton item machine for equipping: execute logs, then calls RealEquipItem on the pet data and
 * returns 0, and useFail logs, then calls EquipFail; neither reads the item array.
 */
using Cyterix;
using UnityEngine;

public class EquipItemMachine : Singleton<EquipItemMachine>, IItemMachine
{
	public int execute(PlayerItemInfo[] playerItemInfo, PetData petData)
	{
		CyterixDebug.Log(CyterixDebug.Type.USER_INTERFACE, CyterixDebug.Level.INFO, "=== EquipItemMachine execute ===");
		petData.RealEquipItem();
		return 0;
	}

	public void useFail(PlayerItemInfo[] playerItemInfo, PetData petData)
	{
		CyterixDebug.Log(CyterixDebug.Type.USER_INTERFACE, CyterixDebug.Level.INFO, "=== EquipItemMachine useFail ===");
		petData.EquipFail();
	}
		
}
