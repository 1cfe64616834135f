/*
 * Asks the login service to pick a game server, sending a nick, IP and port under
 * EVENT_PLAYER_SELECT_GAME_SERVER.
 */
using UnityEngine;

public class SelectGameServerRequest : Cyterix.CyterixMessageObject
{
    public string nick;
    public string ip;
    public int port;

    protected override Cyterix.SFSXtType GetXtType()
    {
        return Cyterix.SFSXtType.LoginService;
    }
    protected override Cyterix.MessageType GetMessageType()
    {
        return Cyterix.MessageType.EVENT_PLAYER_SELECT_GAME_SERVER;
    }
}
