/*
 * Cheat command whose message type is chosen per instance: the only constructor replaces the
 * LoadPlayerData initializer with the given CustomMessageType, which GetMessageType converts. Its
 * SFSXtType is fixed to CheatService.
 */
using Cyterix;

public class CheatRequest: CyterixMessageObject
{
    public string[] stringParam;

    private CustomMessageType mCustomMessageType = CustomMessageType.LoadPlayerData;

    public CheatRequest(CustomMessageType message)
    {
        mCustomMessageType = message;
    }

	protected override Cyterix.MessageType GetMessageType ()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(mCustomMessageType);	
	}
	
	protected override SFSXtType GetXtType ()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.CheatService);
	}
}
