/*
 * Reports a win with two int arrays, one of received lucky soul types and one of counts, plus a
 * teach selection index. It is tagged EVENT_BATTLE_VICTORY_REPORT for BattleService.
 */
using Cyterix;

public class BattleVictoryReportRequest: CyterixMessageObject
{
	public int[] recive_lucky_soul_type;
	public int[] recive_lucky_soul_count;
	public Integer teach_select_index;

    protected override MessageType GetMessageType()
    {
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BATTLE_VICTORY_REPORT);
    }

    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.BattleService);
    }
}
