using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.GameServer;
using SolriVio.Message;
using Xunit;

namespace SolriVio.Tests
{
    /// <summary>
    /// The player-against-player jobs: a phone's requests go through one session of the server
    /// stand-in (its own World), and every frame it answers, combat messages included, goes
    /// through the client's CommandCore as the network events do.
    /// </summary>
    public class PvpTests : IDisposable
    {
        private readonly World world = new World(new GameConfigs(null));
        private readonly List<Type> received = new List<Type>();
        private readonly List<object[]> receivedValues = new List<object[]>();

        static PvpTests()
        {
            TestStart.Login();
        }

        // The shipped rows of the tables the PVP cores read, as the program caches them (the combat tables the server stand-in loads).
        public PvpTests()
        {
            foreach (string table in new[] { "Slave", "Arena", "TrialSite", "Sanctuary" })
            {
                TestConfig.Use(table, File.ReadAllText(Path.Combine(TestConfig.Dir, table + ".json")));
            }
            SlaveCore.Instance.Init();
            ArenaCore.Instance.Init();
            TrialSiteCore.Instance.Init();
            SanctuaryCore.Instance.Init();
            Dispose();
            GameWorld.Instance.Init();
        }

        // Each test's World numbers its characters from the start, and the client keeps one object
        // per UID: the test's character goes with the test.
        public void Dispose()
        {
            if (GameWorld.Instance.CurrentCharacter != null) GameWorld.Instance.CurrentCharacter.Dispose();
        }

        private CharacterState Seed(string account, int level)
        {
            CharacterState character;
            world.Create(account, account, (int)RoleType.Warrior, out character);
            character.Level = level;
            return character;
        }

        /// <summary>Logs the account in, sends the requests on one connection and runs every answer on the client.</summary>
        private Client.Character Play(string account, params byte[][] requests)
        {
            var phone = new Phone(new[] { LoginCharacter.Build(account, string.Empty, "mac", "desktop", "os") }.Concat(requests));
            new GameSession(world, phone).Run();
            byte[] replies = phone.Output.ToArray();
            for (int at = 0; at < replies.Length; )
            {
                int length = BitConverter.ToInt16(replies, at + 2);
                byte[] frame = new byte[length];
                Buffer.BlockCopy(replies, at, frame, 0, length);
                at += length;
                Type type = null;
                receivedValues.Add(MessageCore.Instance.UnpackMessage(frame, ref type));
                received.Add(type);
                CommandCore.Instance.ExecuteCommandFromMessage(frame);
            }
            return GameWorld.Instance.CurrentCharacter;
        }

        private void AssertFought(CombatSource source, int combats = 1)
        {
            Assert.Equal(Enumerable.Repeat(new object[] { (int)RoundCombatType.Auto, (int)source }, combats),
                Enumerable.Range(0, received.Count).Where(i => received[i] == typeof(CombatStart)).Select(i => receivedValues[i]));
            Assert.Equal(2 * combats, received.Count(t => t == typeof(EnterBattlefield)));
            Assert.Equal(Enumerable.Repeat(new object[] { (int)CombatResult.AttackerWin }, combats),
                Enumerable.Range(0, received.Count).Where(i => received[i] == typeof(CombatEnd)).Select(i => receivedValues[i]));
        }

        [Fact]
        public void CapturingACandidateFightsItAndPutsItInTheCage()
        {
            CharacterState me = Seed("pvp-master", 10);
            CharacterState target = Seed("pvp-captive", 1);

            Client.Character character = Play("pvp-master", RequestCandidateSlaves.Build(), StartCaptureSlave.Build(target.UID, 0, false));

            AssertFought(CombatSource.Slave);
            Assert.Equal(target.UID, character.Slaves[0].UID);
            Assert.Equal(SlaveOwnerType.Me, character.Slaves[0].OwnerType);
            Assert.Same(me, target.Owner);
        }

        [Fact]
        public void ASlaveOfAnotherAsksForConfirmThenRobbingItMovesItToTheRobber()
        {
            CharacterState owner = Seed("pvp-owner", 1);
            CharacterState slave = Seed("pvp-slave", 1);
            Seed("pvp-robber", 10);
            owner.Slaves[1] = slave.UID;
            slave.Owner = owner;

            Play("pvp-robber", RequestCandidateSlaves.Build(), StartCaptureSlave.Build(slave.UID, 0, false));
            Assert.Contains(typeof(RequireConfirmRobSlave), received);
            Assert.DoesNotContain(typeof(CombatStart), received);
            received.Clear();
            receivedValues.Clear();
            Client.Character character = Play("pvp-robber", RequestRobSlaves.Build(), StartRobSlave.Build(slave.UID, 2, true));

            AssertFought(CombatSource.Slave);
            Assert.Equal(slave.UID, character.Slaves[2].UID);
            Assert.Null(owner.Slaves[1]);
        }

        [Fact]
        public void BeatingTheGuardGivesARankingAndWinningAChallengeTakesTheOpponents()
        {
            CharacterState champion = Seed("pvp-champion", 1);
            champion.ArenaRanking = 1;
            Seed("pvp-challenger", 10);

            Client.Character character = Play("pvp-challenger", RequestArenaGuard.Build(), ChallengeArenaGuard.Build(),
                RefreshArenaOpponents.Build(), ArenaChallengeStart.Build(champion.UID, 2, 1));

            Assert.Contains(typeof(ArenaGuardInfo), received);
            Assert.Equal(champion.UID, character.ArenaOpponents[0].UID);
            AssertFought(CombatSource.Arena, 2);
            Assert.Equal(1, character.Ranking);
            Assert.Equal(2, champion.ArenaRanking);
        }

        [Fact]
        public void DefeatingATrialSiteOpponentMarksItAndPays()
        {
            CharacterState opponent = Seed("pvp-trial-opponent", 3);
            Seed("pvp-trial-player", 10);

            Client.Character character = Play("pvp-trial-player", RequestChallengeOpponents.Build(), ChallengeStart.Build(opponent.UID));

            AssertFought(CombatSource.TrialSite);
            Assert.Contains(opponent.UID, character.DefeatedChallengeOpponentUIDs);
            Assert.Equal(30, character.Money);
        }

        [Fact]
        public void SanctuaryMatchIsWonInTwoRoundsAndScoresAPoint()
        {
            CharacterState opponent = Seed("pvp-sanctuary-opponent", 2);
            Seed("pvp-sanctuary-player", 10);

            Client.Character character = Play("pvp-sanctuary-player", OpenSanctuarySystem.Build(), RefreshSanctuaryOpponents.Build(),
                SanctuaryChallengeStart.Build(opponent.UID, 1, 2), RequestSanctuaryCombat.Build(), RequestSanctuaryCombat.Build(),
                RequestSanctuaryCombat.Build());

            Assert.Equal(opponent.UID, character.SanctuaryOpponents[0].UID);
            AssertFought(CombatSource.Sanctuary, 2);
            Assert.Equal(new[] { 1, 1, -1 }, character.SanctuaryRounds);
            Assert.Equal(1, character.SanctuaryPoint);
            // The match's honor reward is credited, not only shown.
            Assert.Equal(1, character.Honor);
        }

        [Fact]
        public void SanctuaryFormationKeepsTheRoundsHeroAfterThePanelClearsItsChanges()
        {
            Seed("pvp-sanctuary-formation", 10);
            Client.Character character = Play("pvp-sanctuary-formation");
            var changes = new Dictionary<string, int> { { character.UID, 2 } };

            OperationCore.Instance.DoOfflineOperation(new OperationChangeSanctuaryFormation(1, changes));
            changes.Clear();

            Assert.Equal(2, character.FormationForSanctuary[1][character.UID]);
            Assert.Empty(character.FormationForSanctuary[0]);
        }

        /// <summary>A connection: the request frames to read (the first 'S' already taken, as Program takes it), the answers written.</summary>
        private sealed class Phone : Stream
        {
            private readonly MemoryStream input = new MemoryStream();
            public readonly MemoryStream Output = new MemoryStream();

            public Phone(IEnumerable<byte[]> requests)
            {
                foreach (byte[] message in requests)
                {
                    input.Write(new byte[] { (byte)'S', (byte)'M' }, 0, 2);
                    input.Write(BitConverter.GetBytes((short)(message.Length + 4)), 0, 2);
                    input.Write(message, 0, message.Length);
                }
                input.Position = 1;
            }

            public override int Read(byte[] buffer, int offset, int count) { return input.Read(buffer, offset, count); }
            public override void Write(byte[] buffer, int offset, int count) { Output.Write(buffer, offset, count); }
            public override bool CanRead { get { return true; } }
            public override bool CanWrite { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
        }
    }
}
