/*
 * Extends the login reply with a server address, port, login code and game world server rows.
 */
using UnityEngine;

public class LoginServerResponse : LoginResponse
{
    public string addr = "127.0.0.1";
    public int port = 9339;
    public string login_code = "";
    public game_world_server.row[] game_world_server_rows = null;

}
