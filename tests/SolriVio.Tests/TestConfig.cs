using System.Collections.Generic;
using System.Reflection;
using SolriVio.Base;

namespace SolriVio.Tests
{
    /// <summary>
    /// ConfigManager keeps one table per name for the whole process, as the program loads each once.
    /// Tests that need their own rows replace the table here before the program's code reads it.
    /// </summary>
    internal static class TestConfig
    {
        /// <summary>The shipped config tables, StreamingAssets/ConfigFiles of the clone the tests run from.</summary>
        public static readonly string Dir = findDir();

        private static string findDir()
        {
            for (var d = new System.IO.DirectoryInfo(System.AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                string candidate = System.IO.Path.Combine(d.FullName, "StreamingAssets", "ConfigFiles");
                if (System.IO.Directory.Exists(candidate)) return candidate;
            }
            throw new System.IO.DirectoryNotFoundException("StreamingAssets/ConfigFiles");
        }

        public static void Use(string name, string json)
        {
            foreach (string field in new[] { "configs", "nameToContent" })
            {
                var dict = (System.Collections.IDictionary)typeof(ConfigManager)
                    .GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ConfigManager.Instance);
                dict.Remove(name);
            }
            ConfigManager.Instance.CacheConfigContent(name, json);
        }

        /// <summary>The shipped MainGame view (bundle GUIs/MainGame), as GUIResource loads it.</summary>
        public static UnityEngine.GameObject MainGameView()
        {
            string bundle = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Dir), "GUIs", "MainGame.unity3d");
            return (UnityEngine.GameObject)new UnityEngine.WWW("file://" + bundle).assetBundle.Load("MainGame", typeof(UnityEngine.GameObject));
        }

        /// <summary>The panel at PATH of a copy of the MainGame view (with its MainGameGUIBehaviour), given the behaviour
        /// GUIResource puts on it, shown and initialised.</summary>
        public static T MainGamePanel<T>(string path) where T : Client.Olympus.GUIBehaviour
        {
            var mainGame = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(MainGameView());
            mainGame.AddComponent<Client.Olympus.MainGameGUIBehaviour>();
            UnityEngine.GameObject panel = mainGame.transform.Find(path).gameObject;
            T behaviour = panel.AddComponent<T>();
            panel.SetActive(true);
            behaviour.Init();
            return behaviour;
        }
    }

    internal static class TestMessages
    {
        // The wire frame carries 'S','M' and a 2-byte length ahead of the code (Connection).
        public static byte[] Frame(byte[] built)
        {
            byte[] frame = new byte[built.Length + 4];
            System.Buffer.BlockCopy(built, 0, frame, 4, built.Length);
            return frame;
        }
    }

    // The engine loads every script assembly before the first script runs, and ConfigManager
    // registers the [ConfigClass] types of the assemblies loaded when it is first touched.
    internal static class ClientAssembly
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Load()
        {
            System.GC.KeepAlive(typeof(SolriVio.Client.GameWorld).Assembly);
            System.GC.KeepAlive(typeof(SolriVio.RoundCombat.RoundCombat).Assembly);
        }
    }

    /// <summary>The start chain's steps that tests need, each run once per test process as the program runs it once.</summary>
    internal static class TestStart
    {
        private static bool chat, login;
        private static int serverPort;

        /// <summary>The server stand-in in this process, on a free 127.0.0.1 port, started once.</summary>
        public static int Server()
        {
            if (serverPort != 0) return serverPort;
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            new System.Threading.Thread(() => SolriVio.GameServer.Program.Main(new[] { port.ToString() })) { IsBackground = true }.Start();
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    using (new System.Net.Sockets.TcpClient("127.0.0.1", port)) return serverPort = port;
                }
                catch (System.Net.Sockets.SocketException) when (watch.Elapsed < System.TimeSpan.FromSeconds(10))
                {
                    System.Threading.Thread.Sleep(20);
                }
            }
        }

        // As the program starts: config content cached once, then the cores a new Character reads.
        public static void Chat()
        {
            if (chat) return;
            chat = true;
            ConfigManager.Instance.CacheConfigContent("Chat", "{\"MaxDisplayedMsgCount\": 50}");
            SolriVio.Client.ChatCore.Instance.Init();
        }

        // What the start chain does before the login stage: configs cached, then the cores that
        // read them, then the message registries.
        public static void Login()
        {
            if (login) return;
            login = true;
            TestConfig.Use("Common", "{\"MaxCharacterLevel\": 10, \"MaxCharacterStarLevel\": 5, \"MaxCharactersInCitytown\": 20}");
            TestConfig.Use("CharacterInitAttrs", "[{\"Role\": 0, \"Attack\": 10, \"Defense\": 5, \"HP\": 100, \"Speed\": 3, \"MagicDef\": 5}]");
            TestConfig.Use("CharacterGrowthFactors", "[{\"Role\": 0, \"Level\": 1, \"HPFactor\": 1, \"AttackFactor\": 1, \"DefenseFactor\": 1, \"SpeedFactor\": 1, \"MagicDefFactor\": 1}]");
            TestConfig.Use("CharacterStarLevels", "[{\"StarLevel\": 1, \"StarLevelFactor\": 1.0}]");
            SolriVio.Client.ConfigCore.Instance.Init();
            SolriVio.Client.LevelCore.Instance.Init();
            Chat();
            SolriVio.Message.MessageCore.Instance.Init();
            SolriVio.Client.CommandCore.Instance.Init();
        }
    }
}
