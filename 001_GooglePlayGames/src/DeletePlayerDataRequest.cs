/*
 * Fieldless request to delete the player's data, sent under the EVENT_DELETE_PLAYER_DATA message
 * type and routed to the GameBenchmarkService extension.
 */
using Cyterix;

///傳送刪除玩家人物資料 Send and delete the player's personage information
public class DeletePlayerDataRequest : CyterixMessageObject
{
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_DELETE_PLAYER_DATA);
    }
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.GameBenchmarkService);
    }
}
