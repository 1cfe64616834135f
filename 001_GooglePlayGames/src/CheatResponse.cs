using Cyterix;

/// <summary>
/// The type is always LoadPlayerData, because nothing here sets it.
/// </summary>
public class CheatResponse : CyterixMessageObject
{
    private CustomMessageType mCustomMessageType = CustomMessageType.LoadPlayerData;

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
