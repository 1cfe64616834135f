// Stands in for the game's download server: the files the client loads by URL (dynamic config, server list, manifests), over plain HTTP on the game server's port.
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Text;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>
        /// GET /PATH answers GameServerData/www/PATH (GET /unity_log?... takes a log upload). An asset bundle manifest (PATH.manifest, one
        /// bundle a line) is sent as the bundle that holds it: a ZIP archive with the entry
        /// AssetBundleManifest. An asset bundle (NAME.unity3d) is an empty one: its art is the
        /// client's blank placeholders. Anything else is 404.
        /// </summary>
        private void ServeFile(StreamReader reader, NetworkStream stream, string requestLine)
        {
            string line;
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
            {
            }
            string path = Uri.UnescapeDataString(requestLine.Split(' ')[1].Split('?')[0]).TrimStart('/');
            string file = Path.GetFullPath(Path.Combine(mDataDir, "www", path));
            string root = Path.GetFullPath(Path.Combine(mDataDir, "www"));
            byte[] body = null;
            if (Path.GetFileName(path) == "game_world_data.txt")
            {
                body = Encoding.UTF8.GetBytes(GameWorldData());
            }
            else if (path == "unity_log")
            {
                body = Encoding.UTF8.GetBytes(LogUpload(requestLine.Split(' ')[1]));
            }
            else if (file.StartsWith(root) && File.Exists(file))
            {
                body = File.ReadAllBytes(file);
            }
            else if (file.StartsWith(root) && (File.Exists(file + ".manifest") || file.EndsWith(".unity3d")))
            {
                MemoryStream zip = new MemoryStream();
                using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                {
                    if (File.Exists(file + ".manifest"))
                    {
                        using (Stream entry = archive.CreateEntry("AssetBundleManifest").Open())
                        {
                            byte[] text = File.ReadAllBytes(file + ".manifest");
                            entry.Write(text, 0, text.Length);
                        }
                    }
                }
                body = zip.ToArray();
            }
            Log("GameServer: GET /" + path + (body == null ? " (not found)" : ""));
            string status = body == null ? "404 Not Found" : "200 OK";
            body = body ?? new byte[0];
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }

        /// <summary>
        /// The server list (game_world_data table, {"Column":[...],"Value":[[...]]}): the
        /// GameWorldServers of settings.json, each at this server's address.
        /// </summary>
        private string GameWorldData()
        {
            StringBuilder rows = new StringBuilder();
            foreach (System.Text.Json.Nodes.JsonNode row in (System.Text.Json.Nodes.JsonArray)mSettings["GameWorldServers"])
            {
                rows.Append(rows.Length == 0 ? "" : ",").Append(new System.Text.Json.Nodes.JsonArray(
                    MessageCodec.ToText(row["id"]), Address, Port.ToString(), MessageCodec.ToText(row["group_id"] ?? 1),
                    MessageCodec.ToText(row["text"] ?? 0), MessageCodec.ToText(row["state"]), MessageCodec.ToText(row["max_user"]),
                    MessageCodec.ToText(row["title"])).ToJsonString());
            }
            return "{\"Column\":[\"id\",\"ip\",\"port\",\"group_id\",\"text\",\"state\",\"max_user\",\"title\"],\"Value\":[" + rows + "]}";
        }
    }
}
