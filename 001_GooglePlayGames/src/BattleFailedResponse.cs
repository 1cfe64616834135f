/*
 * Battle-failed reply returning action points, the action-point time left and an error code. It is
 * tagged EVENT_BATTLE_FAILED for BattleService.
 */
using Cyterix;

public class BattleFailedResponse: CyterixMessageObject
{
    public int action_point;
    public int ap_left_time;

    public int error_code;//0. ok

    protected override MessageType GetMessageType()
    {
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BATTLE_FAILED);
    }

    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.BattleService);
    }
}
