/*
 * Server message carrying a logout type string, sent through the login service as the
 * forced-logout event.
 */
using System.Xml.Serialization;
using Cyterix;

/// <summary>
/// Force to logout
/// </summary>
public class ForceLogoutResponse : CyterixMessageObject
{	
	public string type;
	
	protected override SFSXtType GetXtType()
	{
		return SFSXtType.LoginService;
	}

	protected override MessageType GetMessageType()
	{
		return MessageType.EVENT_SERVER_FORCE_LOGOUT;
	}
}
