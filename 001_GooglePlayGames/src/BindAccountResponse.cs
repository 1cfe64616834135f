/*
 * Bind-account reply with a binding-ok flag and a has-account flag that defaults to false. Its
 * SFSXtType converts from LoginService.
 */
using Cyterix;

public class BindAccountResponse : CyterixMessageObject
{
	//Response
	public bool is_binding_ok;	
    public bool is_have_account = false;

	protected override MessageType GetMessageType ()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BIND_ACCOUNT);
	}

	protected override SFSXtType GetXtType ()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.LoginService);
	}
}
