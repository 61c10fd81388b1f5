using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SolriVio.Base;
using SolriVio.Client;
using Olympus = SolriVio.Client.Olympus;
using SolriVio.GameServer;
using SolriVio.Message;
using Xunit;

namespace SolriVio.Tests
{
    /// <summary>
    /// Login over loopback TCP: the server stand-in runs in this process on a free 127.0.0.1 port,
    /// the client connects with its own NetworkCore and pumps events as Main.Update does.
    /// </summary>
    public class LoginTests
    {
        private static readonly int port = TestStart.Server();

        static LoginTests()
        {
            TestStart.Login();
        }

        /// <summary>GameWorld.Init as the start does it (no current character); one connection for all tests.</summary>
        private static void Connect()
        {
            GameWorld.Instance.Init();
            if (!NetworkCore.Instance.IsConnected)
            {
                NetworkCore.Instance.SetServer(1, "127.0.0.1", new[] { "127.0.0.1" }, port);
                NetworkCore.Instance.AssureConnect();
                PumpUntil(() => NetworkCore.Instance.IsConnected);
            }
        }

        /// <summary>Main.Update's network part, once per frame, until the condition holds.</summary>
        private static void PumpUntil(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "no answer from the server stand-in");
                ClientCore.Instance.Update();
                Thread.Sleep(10);
            }
        }

        private static void Seed(string account, string name, int level)
        {
            lock (Program.World.Lock)
            {
                CharacterState character;
                Program.World.Create(account, name, (int)RoleType.Warrior, out character);
                character.Level = level;
            }
        }

        /// <summary>Sends LoginCharacter as LoginCharacter.startLoginCharacterImp does and waits for its result.</summary>
        private static LoginErrorCode? Login(string account)
        {
            LoginErrorCode? result = null;
            Action<LoginErrorCode> onResult = r => result = r;
            Client.Command.LoginCharacterResult.OnExecute += onResult;
            try
            {
                NetworkCore.Instance.Send(LoginCharacter.Build(account, string.Empty, "mac-" + account, "desktop", "os"));
                PumpUntil(() => result.HasValue);
            }
            finally
            {
                Client.Command.LoginCharacterResult.OnExecute -= onResult;
            }
            return result;
        }

        [Fact]
        public void LoginOfAnExistingAccountSetsTheCurrentCharacter()
        {
            Seed("login-existing", "Brannoc", 3);
            Connect();

            Assert.Equal(LoginErrorCode.Success, Login("login-existing"));
            Client.Character character = GameWorld.Instance.CurrentCharacter;
            Assert.Equal("Brannoc", character.Name);
            Assert.Equal(3, character.Level);
            Assert.True(character.Online);
        }

        [Fact]
        public void AServerHostThatDoesNotResolveReportsAFailedOpen()
        {
            // A host name goes through the DNS lookup; a name that cannot resolve ends the attempt as a failed open.
            Connection conn = new Connection("nohost.invalid", port);
            conn.Connect();
            bool? opened = null;
            Stopwatch watch = Stopwatch.StartNew();
            while (opened == null && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                conn.PeekEvent((type, data) => { if (type == NetworkCore.EVENT_OPEN) opened = (bool)data; });
                Thread.Sleep(10);
            }
            Assert.False(opened ?? true, "no open event for the unresolved host");
            Assert.Equal(Connection.UNCONNECTED, conn.Status);
        }

        [Fact]
        public void AnotherCharacterEnteringTheTownAppearsInTheWorld()
        {
            Seed("login-resident", "Oswin", 2);
            Seed("login-visitor", "Maelis", 4);
            Connect();
            Assert.Equal(LoginErrorCode.Success, Login("login-resident"));
            NetworkCore.Instance.Send(EnterCityTown.Build(0, 0f, 0f, 0f, 0f, 0f, 0f, 1f));
            string visitorUID = null;
            Action<string> onAppear = uid => visitorUID = uid;
            GameWorld.Instance.OnOtherCharacterAppear += onAppear;

            // The visitor is a second phone: its own connection, frames written as Connection does.
            using (TcpClient visitor = new TcpClient("127.0.0.1", port))
            {
                NetworkStream stream = visitor.GetStream();
                foreach (byte[] message in new[] { LoginCharacter.Build("login-visitor", string.Empty, "mac-v", "desktop", "os"),
                    EnterCityTown.Build(0, 1f, 0f, 1f, 0f, 0f, 0f, 1f) })
                {
                    byte[] frame = new byte[message.Length + 4];
                    frame[0] = (byte)'S';
                    frame[1] = (byte)'M';
                    Buffer.BlockCopy(BitConverter.GetBytes((short)frame.Length), 0, frame, 2, 2);
                    Buffer.BlockCopy(message, 0, frame, 4, message.Length);
                    stream.Write(frame, 0, frame.Length);
                }
                PumpUntil(() => visitorUID != null);
            }
            GameWorld.Instance.OnOtherCharacterAppear -= onAppear;

            Assert.Equal("Maelis", GameWorld.Instance.GetOtherCharacter(visitorUID).Name);
        }

        [Fact]
        public void CreatingWithATakenNameIsNameOccupiedAndLeavesNoCharacter()
        {
            Seed("login-owner", "Selwyn", 1);
            Connect();
            CreateCharacterErrorCode? result = null;
            Action<CreateCharacterErrorCode> onResult = r => result = r;
            Client.Command.CreateCharacterResult.OnExecute += onResult;
            try
            {
                NetworkCore.Instance.Send(CreateAndLogin.Build("login-newcomer", "Selwyn", string.Empty, "mac-2", "desktop", "os", (int)RoleType.Sorceress));
                PumpUntil(() => result.HasValue);
            }
            finally
            {
                Client.Command.CreateCharacterResult.OnExecute -= onResult;
            }

            Assert.Equal(CreateCharacterErrorCode.DuplicatedName, result);
            Assert.Null(GameWorld.Instance.CurrentCharacter);
        }

        /// <summary>
        /// The newbie guides as the start joins them (NewbieGuideMonitor on the Core object, the
        /// guide arrows of the GUI root): at login one script per NewbieGuides row; a step tapped
        /// before the step chained after it waits for it, a finished step finishes the steps
        /// chained before it, each one reported to the server, and at the next login they stay off.
        /// </summary>
        [Fact]
        public void FinishedGuidesFinishTheirChainAndStayOffAtTheNextLogin()
        {
            TestConfig.Use("NewbieGuides", File.ReadAllText(Path.Combine(TestConfig.Dir, "NewbieGuides.json")));
            NewbieGuideCore.Instance.Init();
            new UnityEngine.GameObject("NewbieGuidePanel").AddComponent<Olympus.GameObjectRef>().gameObject.AddComponent<Olympus.NewbieGuideDisplayer>();
            Olympus.NewbieGuideMonitor monitor = new UnityEngine.GameObject("Core").AddComponent<Olympus.NewbieGuideMonitor>();
            Func<string, Olympus.NewbieGuide> guide = script => (Olympus.NewbieGuide)monitor.GetComponent(script);
            Seed("guide-newcomer", "Rowenna", 10);
            Connect();
            Assert.Equal(LoginErrorCode.Success, Login("guide-newcomer"));
            PumpUntil(() => guide("Guide_Click_Adventure_Expedition") != null);
            Assert.All(NewbieGuideCore.Instance.GetAllNewbieGuideIDs(), id => Assert.True(guide(NewbieGuideCore.Instance.GetNewbieGuideScript(id)).enabled));

            // The adventure panel shows: the guides pointing at its NPC wait for the panel's own steps.
            Olympus.NewbieGuideMonitor.Instance.FireGUIPanelAppearedEvent(Olympus.GUIPanel.Adventure);
            Assert.True(guide("Guide_Click_Adventure_Expedition").enabled);
            Olympus.NewbieGuideMonitor.Instance.FireRequestExpeditionBonusEvent();
            string[] expedition = { "Guide_Click_Adventure_Expedition", "Guide_Click_Expedition", "Guide_Expedition_Combat", "Guide_Request_Expedition_Bouns" };
            Assert.All(expedition, script => Assert.False(guide(script).enabled));
            Assert.True(guide("Guide_Click_Adventure_Dragon").enabled);
            PumpUntil(() => GameWorld.Instance.CurrentCharacter.CompletedNewbieGuides.Count == 4);

            // The next start makes its character and its guide scripts anew from what the server kept.
            GameWorld.Instance.CurrentCharacter.Dispose();
            foreach (int id in NewbieGuideCore.Instance.GetAllNewbieGuideIDs())
                UnityEngine.Object.DestroyImmediate(guide(NewbieGuideCore.Instance.GetNewbieGuideScript(id)));
            Connect();
            Assert.Equal(LoginErrorCode.Success, Login("guide-newcomer"));
            PumpUntil(() => guide("Guide_Click_Adventure_Dragon") != null);
            Assert.All(expedition, script => Assert.False(guide(script).enabled));
            Assert.True(guide("Guide_Click_Adventure_Dragon").enabled);
        }

        /// <summary>
        /// An account login (the Lab dist's account and password entry, as LoginEnterPanel shows it under
        /// LoginGUIBehaviour) asks the AAA port for /account/password: a password with a '#' or a '/' reaches
        /// the server whole in its own path segment, which it reads decoded.
        /// </summary>
        [Fact]
        public void AnAccountLoginSendsThePasswordWholeInItsPathSegment()
        {
            TcpListener aaa = new TcpListener(IPAddress.Loopback, 0);
            aaa.Start();
            UnityEngine.GameObject core = new UnityEngine.GameObject("Core");
            core.SetActive(false);
            core.AddComponent<global::Main>();
            core.AddComponent<Olympus.ClientVersion>();
            core.AddComponent<Olympus.LoginCharacter>().enabled = false;
            core.SetActive(true);
            string bundle = Path.Combine(Path.GetDirectoryName(TestConfig.Dir), "GUIs", "Login.unity3d");
            var login = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(new UnityEngine.WWW("file://" + bundle).assetBundle.Load("Login", typeof(UnityEngine.GameObject)));
            login.SetActive(false);
            login.AddComponent<Olympus.LoginGUIBehaviour>().enabled = false; // no notice fetch
            login.SetActive(true);
            Olympus.LoginEnterPanel enter = login.transform.Find("LoginEnterPanel").GetComponent<Olympus.LoginEnterPanel>();
            enter.SetDistType(DistType.Lab);
            enter.gameObject.SetActive(true);
            try
            {
                enter.transform.Find("Account_Login/Input_Account").GetComponent<UIInput>().value = "reader";
                enter.transform.Find("Account_Login/Input_Password").GetComponent<UIInput>().value = "pa#ss/w0rd";
                enter.SetCurrentServer(new System.Collections.Generic.Dictionary<string, object>
                    { { "ServerName", "aaa" }, { "Host", "127.0.0.1" }, { "Port", port }, { "AAAPort", ((IPEndPoint)aaa.LocalEndpoint).Port } });
                UICamera.Click(enter.transform.Find("Account_Login/Button_Login").gameObject);

                var accepted = aaa.AcceptTcpClientAsync();
                Assert.True(accepted.Wait(TimeSpan.FromSeconds(10)), "no AAA request");
                using (TcpClient client = accepted.Result)
                {
                    string target = new StreamReader(client.GetStream()).ReadLine().Split(' ')[1];
                    Assert.Equal(new[] { "", "reader", "pa#ss/w0rd" }, Array.ConvertAll(target.Split('/'), WebUtility.UrlDecode));
                }
            }
            finally
            {
                enter.gameObject.SetActive(false);
                aaa.Stop();
            }
        }
    }
}
