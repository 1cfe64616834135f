/*
 * Victory-report reply giving a tame pet id, a float taming probability and an error code. It is
 * tagged EVENT_BATTLE_VICTORY_REPORT for BattleService.
 */
using Cyterix;

public class BattleVictoryReportResponse: CyterixMessageObject
{
    public int tame_pet_id;
    public float tame_probabilty;

    public int error_code;	//0 : ok
    protected override MessageType GetMessageType()
    {
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BATTLE_VICTORY_REPORT);
    }

    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.BattleService);
    }
}
