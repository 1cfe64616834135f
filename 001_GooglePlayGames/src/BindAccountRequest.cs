/*
 * Binds an account using the account string, a login type that defaults to machine, an access
 * token, and first-step and new-save flags. It is tagged EVENT_BIND_ACCOUNT for GameLoginService.
 */
using Cyterix;

public class BindAccountRequest : CyterixMessageObject
{
    //Request
    public string bindingaccount = string.Empty;
	public LoginType bindingType = LoginType.machine;
	public string accessToken = string.Empty;
    public bool isFirstStep = true;
    public bool useNewSave = false;

	protected override MessageType GetMessageType ()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BIND_ACCOUNT);
	}
	
	protected override SFSXtType GetXtType ()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.GameLoginService);
	}
}
