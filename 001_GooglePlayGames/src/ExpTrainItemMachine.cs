/*
 * Singleton item machine for experience books: execute logs, calls RealUseExpBook on the pet data
 * and returns 0, while useFail logs and calls UseExpBookFail; neither reads the item array.
 */
using Cyterix;
using UnityEngine;

public class ExpTrainItemMachine : Singleton<ExpTrainItemMachine>, IItemMachine
{
	public int execute(PlayerItemInfo[] playerItemInfo, PetData petData)
	{
		CyterixDebug.Log(CyterixDebug.Type.USER_INTERFACE, CyterixDebug.Level.INFO, "=== ExpTrainItemMachine execute ===");
		petData.RealUseExpBook();
		return 0;
	}

	public void useFail(PlayerItemInfo[] playerItemInfo, PetData petData)
	{
		CyterixDebug.Log(CyterixDebug.Type.USER_INTERFACE, CyterixDebug.Level.INFO, "=== ExpTrainItemMachine useFail ===");
		petData.UseExpBookFail();
	}

}
