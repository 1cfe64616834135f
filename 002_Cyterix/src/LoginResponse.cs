/*
 * Login reply message typed EVENT_LOGIN, carrying the outcome, account identity, server time,
 * nonce and time zone; -1 and empty defaults stand for unset values.
 */
using UnityEngine;

public class LoginResponse : Cyterix.CyterixMessageObject
{
    public bool success = false;
    public string error;
    public int userId = -1;
    public string account = "";
    public int account_id = -1;
    public long server_time;
    public int nonce = -1;
    public int time_zone;
    protected override Cyterix.SFSXtType GetXtType()
    {
        return Cyterix.SFSXtType.None;
    }

    protected override Cyterix.MessageType GetMessageType()
    {
        return Cyterix.MessageType.EVENT_LOGIN;
    }
}
