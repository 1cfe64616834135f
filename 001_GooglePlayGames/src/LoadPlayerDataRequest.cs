/*
 * Fieldless request to load player data, using the same LoadPlayerData type and PlayerDataService
 * routing as LoadPlayerDataResponse.
 */
using Cyterix;

///讀取玩家資料 load player data

public class LoadPlayerDataRequest : CyterixMessageObject
{
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.LoadPlayerData);
    }
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerDataService);
    }
}
