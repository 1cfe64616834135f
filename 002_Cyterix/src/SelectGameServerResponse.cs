/*
 * Reply to the game server selection, with the same message and Xt types as the request; it
 * carries a pass, IP, port, success flag and creation time.
 */
using UnityEngine;

public class SelectGameServerResponse : Cyterix.CyterixMessageObject
{
    public string pass;
    public string ip;
    public int port;
    public bool success = false;
    public long create_time;

    protected override Cyterix.SFSXtType GetXtType()
    {
        return Cyterix.SFSXtType.LoginService;
    }
    protected override Cyterix.MessageType GetMessageType()
    {
        return Cyterix.MessageType.EVENT_PLAYER_SELECT_GAME_SERVER;
    }
}
