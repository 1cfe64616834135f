/*
 * Field-less EVENT_BATTLE_CONTINUE message whose SFSXtType converts from
 * CustomSFSXtType.PlayerDataService.
 */
using Cyterix;

public class BattleContinueRequest: CyterixMessageObject
{
    protected override MessageType GetMessageType()
    {
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BATTLE_CONTINUE);
    }

    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerDataService);
    }
}
