/*
 * Defines the request and response messages for a connection check; both report the LoginService
 * extension type and the EVENT_CHECK_CONNECTION message type.
 */
using UnityEngine;

public class CheckConnectionRequest : Cyterix.CyterixMessageObject
{
	protected override Cyterix.SFSXtType GetXtType()
	{
		return Cyterix.SFSXtType.LoginService;
	}
	protected override Cyterix.MessageType GetMessageType()
	{
		return Cyterix.MessageType.EVENT_CHECK_CONNECTION;
	}
	
    public CheckConnectionRequest()
	{
	}
}

public class CheckConnectionResponse : Cyterix.CyterixMessageObject
{
    /// <summary>
    /// Outcome of the check, carried only by the response.
    /// </summary>
    public bool is_success;

	protected override Cyterix.SFSXtType GetXtType()
	{
		return Cyterix.SFSXtType.LoginService;
	}
	protected override Cyterix.MessageType GetMessageType()
	{
		return Cyterix.MessageType.EVENT_CHECK_CONNECTION;
	}

    public CheckConnectionResponse()
	{
	}
}
