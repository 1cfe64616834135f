/*
 * Carries section_id, lucky_souls as a jagged int array and an error code. It is tagged
 * EVENT_BATTLE_ASK_LUCKY_SOUL for BattleService.
 */
using Cyterix;

public class AskLuckySoulResponse: CyterixMessageObject
{
	public int section_id;
	public int[][]	lucky_souls;
	
	public int error_code;
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BATTLE_ASK_LUCKY_SOUL);
    }

    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.BattleService);
    }
}
