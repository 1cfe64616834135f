/*
 * Public message event carrying message text and a room id that defaults to -1.
 */
using Cyterix;

public class PubMsg : CyterixMessageObject 
{
	public string message = "";
	public int roomId = -1;
	
	protected override SFSXtType GetXtType()
	{
		return SFSXtType.None;
	}

	protected override MessageType GetMessageType()
	{
		return MessageType.EVENT_PUBLIC_MESSAGE;
	}
}
