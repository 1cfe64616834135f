/*
 * Message object reporting how the login-end step went: a success flag, an error text and a
 * re-login flag, with the EVENT_LOGIN_END type.
 */
using UnityEngine;

public class LoginEndResponse : Cyterix.CyterixMessageObject
{
    public bool success = false;
    public string error;
    public bool isReLogin = false;  //原本快要斷掉的連新
    protected override Cyterix.SFSXtType GetXtType()
    {
        return Cyterix.SFSXtType.None;
    }

    protected override Cyterix.MessageType GetMessageType()
    {
        return Cyterix.MessageType.EVENT_LOGIN_END;
    }
}
