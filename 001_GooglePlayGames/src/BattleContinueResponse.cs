/*
 * Battle-continue reply holding a TableInfo for the player and an int error_message. It is tagged
 * EVENT_BATTLE_CONTINUE, with its SFSXtType taken from BattleService.
 */
using Cyterix;

public class BattleContinueResponse: CyterixMessageObject
{
	public Cyterix.TableService.TableInfo player_info;
	public int error_message;

    protected override MessageType GetMessageType()
    {
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BATTLE_CONTINUE);
    }

    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.BattleService);
    }
}
