/*
 * Connection event payload holding a success flag, true by default, and error text, with no
 * extension type.
 */
using System.Xml.Serialization;
using Cyterix;

public class Connection : CyterixMessageObject
{
	public bool success = true;
	public string error = "";
	
	protected override SFSXtType GetXtType()
	{
		return SFSXtType.None;
	}

	protected override MessageType GetMessageType()
	{
		return MessageType.EVENT_ON_CONNECTION;
	}
}
