// Plain stand-in for the game's server (the real one cannot be had). A console program listening on
// 127.0.0.1 only, on the one port given as its first argument (default 9100). The port serves both
// sides: a connection whose first byte is 'S' is a game connection with the project's 'S','M' frames
// (GameSession), anything else is read as an HTTP request for the notice, the server list,
// /CheckCanLogin and /ListServer?account=. Messages are packed and unpacked with the project's own
// SolriVio.Message. State lives in memory (World) and is lost when the program stops.
// Usage: GameServer [PORT] [CONFIG_DIR]   (CONFIG_DIR: StreamingAssets/ConfigFiles, found upwards by default)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using SolriVio.Message;

namespace SolriVio.GameServer
{
    public static class Program
    {
        public const string NoticeFile = "notice.json";
        public const string ServerListFile = "servers.json";
        public const string ServerName = "127.0.0.1";

        public static int Port { get; private set; }
        public static World World { get; private set; }

        public static void Main(string[] args)
        {
            Port = args.Length > 0 ? int.Parse(args[0]) : 9100;
            MessageCore.Instance.Init();
            World = new World(new GameConfigs(args.Length > 1 ? args[1] : null));

            TcpListener listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Console.WriteLine("GameServer listening on 127.0.0.1:{0} (HTTP and game frames)", Port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => serve(client));
            }
        }

        private static void serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    int first = stream.ReadByte();
                    if (first == 'S')
                    {
                        new GameSession(World, stream).Run();
                    }
                    else if (first >= 0)
                    {
                        serveHttp(stream, (char)first);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                Console.WriteLine("connection dropped: {0}", e);
            }
        }

        private static void serveHttp(Stream stream, char first)
        {
            StringBuilder head = new StringBuilder().Append(first);
            while (!head.ToString().EndsWith("\r\n\r\n") && !head.ToString().EndsWith("\n\n"))
            {
                int b = stream.ReadByte();
                if (b < 0) return;
                head.Append((char)b);
            }
            string[] requestLine = head.ToString().Split('\n')[0].Trim().Split(' ');
            string target = requestLine.Length > 1 ? requestLine[1] : "/";
            int q = target.IndexOf('?');
            string path = WebUtility.UrlDecode(q < 0 ? target : target.Substring(0, q)).TrimStart('/');
            Dictionary<string, string> query = new Dictionary<string, string>();
            if (q >= 0)
            {
                foreach (string pair in target.Substring(q + 1).Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0) query[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
                }
            }

            object body = answerHttp(path, query);
            Console.WriteLine("HTTP {0} -> {1}", target, body == null ? "404" : "200");
            byte[] content = body == null ? new byte[0] : JsonSerializer.SerializeToUtf8Bytes(body);
            string status = body == null ? "404 Not Found" : "200 OK";
            byte[] header = Encoding.ASCII.GetBytes(string.Format(
                "HTTP/1.1 {0}\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n",
                status, content.Length));
            stream.Write(header, 0, header.Length);
            stream.Write(content, 0, content.Length);
            stream.Flush();
        }

        /// <summary>
        /// The JSON shapes are the ones 005 reads: NoticePanel.SetNoticeInfo (array of Title, Date,
        /// Body, Tips), SelectServerPanel.SetServerList and LoginEnterPanel (groups of servers with
        /// Host, Port, ZoneId > 0), LoginEnterPanel.checkCanLogin (Ret) and
        /// LoginCharacter.fetchServerInfoImp (UID, ServerID, ServerName, ServerPort as ints).
        /// </summary>
        private static object answerHttp(string path, Dictionary<string, string> query)
        {
            if (path == NoticeFile)
            {
                return new object[]
                {
                    new Dictionary<string, object>
                    {
                        { "Title", "127.0.0.1" },
                        { "Date", World.StartTime.ToString("yyyy-MM-dd HH:mm") },
                        { "Body", string.Format("{0} characters, {1} online.", World.CharacterCount, World.OnlineCount) },
                        { "Tips", ServerName + ":" + Port }
                    }
                };
            }
            if (path == ServerListFile)
            {
                return new object[]
                {
                    new Dictionary<string, object>
                    {
                        { "GroupName", ServerName },
                        { "ServerList", new object[]
                            {
                                new Dictionary<string, object>
                                {
                                    { "ServerName", ServerName }, { "State", "Normal" }, { "Recommended", 1 },
                                    { "Host", "127.0.0.1" }, { "Port", Port }, { "AAAPort", Port }, { "ZoneId", 1 }
                                }
                            }
                        }
                    }
                };
            }
            if (path == "CheckCanLogin")
            {
                return new Dictionary<string, object> { { "Ret", true } };
            }
            if (path == "ListServer" && query.ContainsKey("account"))
            {
                return new Dictionary<string, object>
                {
                    { "UID", World.FindUID(query["account"]) },
                    { "ServerID", 1 },
                    { "ServerName", ServerName },
                    { "ServerPort", Port }
                };
            }
            return null;
        }
    }
}
