/*
 * Asks BattleService for the lucky souls of the section given by section_id, under
 * EVENT_BATTLE_ASK_LUCKY_SOUL.
 */
using Cyterix;

public class AskLuckySoulRequest: CyterixMessageObject
{
	public int section_id;

    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BATTLE_ASK_LUCKY_SOUL);
    }

    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.BattleService);
    }
}
