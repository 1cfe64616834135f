/*
 * Item handler that ignores the item list, raises the pet's attitude once and returns 0. useFail
 * only writes a log entry.
 */
using Cyterix;

public class AttitudeTrainItemMachine : Singleton<AttitudeTrainItemMachine>, IItemMachine
{
    public int execute(PlayerItemInfo[] playerItemInfo, PetData petData)
    {
        CyterixDebug.Log(CyterixDebug.Type.TAB_TEST_USE_ITEM, CyterixDebug.Level.Info, "=== AttitudeTrainItemMachine execute ===");

        petData.UpgradeAttitude();

        return 0;
    }

    public void useFail(PlayerItemInfo[] playerItemInfo, PetData petData)
    {
        CyterixDebug.Log(CyterixDebug.Type.TAB_TEST_USE_ITEM, CyterixDebug.Level.Info, "=== AttitudeTrainItemMachine useFail ===");
    }
}
