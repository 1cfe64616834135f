using Cyterix;

/// <summary>
/// The type is the cheat's own (the server sends it), so the reply reaches CheatService's handler.
/// </summary>
public class CheatResponse : CyterixMessageObject
{
    public CustomMessageType mCustomMessageType = CustomMessageType.LoadPlayerData;

	//Response
    public int result;

	protected override Cyterix.MessageType GetMessageType ()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(mCustomMessageType);
	}
	
	protected override SFSXtType GetXtType ()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.CheatService);
	}


}
