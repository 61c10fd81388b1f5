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
    /// The player-against-player features: a phone's requests go through one session of the server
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
            // The opponent's role, which PVPOpponentInfo's Surface reads (RoleCore, AbilityCore), from the shipped tables.
            foreach (string table in new[] { "CharacterRoles", "AbilityTemplates" })
                TestConfig.Use(table, File.ReadAllText(Path.Combine(TestConfig.Dir, table + ".json")));
            RoleCore.Instance.Init();
            AbilityCore.Instance.Init();
        }

        // The shipped rows of the tables the PVP cores read, and of the demon-soul table the character reads at each
        // money change and of the shops the arena shop draws, as the program caches them (the combat tables the server
        // stand-in loads).
        public PvpTests()
        {
            foreach (string table in new[] { "Slave", "Arena", "TrialSite", "Sanctuary", "SynthesizeDemonSoul", "GameNotices", "Shops" })
            {
                TestConfig.Use(table, File.ReadAllText(Path.Combine(TestConfig.Dir, table + ".json")));
            }
            SlaveCore.Instance.Init();
            ArenaCore.Instance.Init();
            TrialSiteCore.Instance.Init();
            SanctuaryCore.Instance.Init();
            NoticeCore.Instance.Init();
            ShopCore.Instance.Init();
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
            // The mission formation the PVP formation panels ask for before a fight: the character alone.
            character.FormationForMission = new Dictionary<string, int> { { character.UID, 2 } };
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

        private void AssertFought(CombatSource source, int combats = 1, int fighters = 2)
        {
            Assert.Equal(Enumerable.Repeat(new object[] { (int)RoundCombatType.Auto, (int)source }, combats),
                Enumerable.Range(0, received.Count).Where(i => received[i] == typeof(CombatStart)).Select(i => receivedValues[i]));
            Assert.Equal(fighters * combats, received.Count(t => t == typeof(EnterBattlefield)));
            Assert.Equal(Enumerable.Repeat(new object[] { (int)CombatResult.AttackerWin }, combats),
                Enumerable.Range(0, received.Count).Where(i => received[i] == typeof(CombatEnd)).Select(i => receivedValues[i]));
        }

        [Fact]
        public void CapturingACandidateFightsItAndPutsItInTheCage()
        {
            Seed("pvp-master", 10);
            CharacterState target = Seed("pvp-captive", 1);

            Client.Character character = Play("pvp-master", RequestCandidateSlaves.Build(), StartCaptureSlave.Build(target.UID, 0, false));

            AssertFought(CombatSource.Slave);
            Assert.Equal(target.UID, character.Slaves[0].UID);
            Assert.Equal(SlaveOwnerType.Me, character.Slaves[0].OwnerType);
        }

        [Fact]
        public void ASlaveOfAnotherAsksForConfirmThenTheConfirmedCaptureRobsItIntoTheCage()
        {
            CharacterState owner = Seed("pvp-owner", 1);
            CharacterState slave = Seed("pvp-slave", 1);
            Seed("pvp-robber", 10);
            owner.Slaves[1] = slave.UID;
            slave.Owner = owner;

            // The capture, then what the confirmation sends (SlaveStage.handleOnConfirmRob): the candidate, the tapped cage.
            Client.Character character = Play("pvp-robber", RequestCandidateSlaves.Build(), StartCaptureSlave.Build(slave.UID, 0, false),
                StartRobSlave.Build(slave.UID, 0, true));

            Assert.InRange(received.IndexOf(typeof(RequireConfirmRobSlave)), 0, received.IndexOf(typeof(CombatStart)));
            AssertFought(CombatSource.Slave);
            Assert.Equal(slave.UID, character.Slaves[0].UID);
        }

        [Fact]
        public void TheRobEntryNamesNoCageAndTheSlaveGoesToTheFirstFreeCageTheLevelUnlocked()
        {
            CharacterState owner = Seed("pvp-rob-owner", 1);
            CharacterState slave = Seed("pvp-rob-slave", 1);
            CharacterState robber = Seed("pvp-rob-robber", 30);
            CharacterState kept = Seed("pvp-rob-kept", 1);
            owner.Slaves[0] = slave.UID;
            slave.Owner = owner;
            robber.Slaves[0] = kept.UID;
            kept.Owner = robber;
            robber.SlaveSince[0] = DateTime.Now;

            Client.Character character = Play("pvp-rob-robber", RequestRobSlaves.Build(), StartRobSlave.Build(slave.UID, -1, true));

            AssertFought(CombatSource.Slave);
            Assert.Equal(slave.UID, character.Slaves[1].UID);
        }

        [Fact]
        public void ARobbedSlaveLeavesItsOwnersCage()
        {
            CharacterState owner = Seed("pvp-robbed-owner", 20);
            CharacterState slave = Seed("pvp-robbed-slave", 1);
            owner.Slaves[0] = slave.UID;
            slave.Owner = owner;
            owner.SlaveSince[0] = DateTime.Now;

            Client.Character character = Play("pvp-robbed-owner", RequestSlaves.Build());
            Assert.Equal(slave.UID, character.Slaves[0].UID);

            // What the server sends the owner when another character robs the slave (GameSession.Pvp onStartSlaveCombat).
            CommandCore.Instance.ExecuteCommandFromMessage(TestMessages.Frame(SolriVio.Message.SlaveIsRobbed.Build(0, slave.Name, "pvp-robber", 0)));

            Assert.Null(character.Slaves[0]);
        }

        [Fact]
        public void HarvestPaysWhatTheCageMadeByTheServersClockUpToTheServicePeriod()
        {
            CharacterState me = Seed("pvp-harvester", 20);
            CharacterState slave = Seed("pvp-harvested", 5);
            me.Slaves[0] = slave.UID;
            me.SlaveServicePeriods[0] = 2;
            me.SlaveSince[0] = DateTime.Now.AddHours(-5);

            Client.Character character = Play("pvp-harvester", RequestSlaves.Build(), HarvestMoneyFromSlave.Build(slave.UID, 999999),
                HarvestMoneyFromSlave.Build(slave.UID, 999999));

            int made = (int)(Formulas.CalcSlaveProductMoney(character.SlaveRecords[0].TotalForce, 5) * 2 * 3600);
            Assert.Equal(new object[] { slave.UID, made }, receivedValues[received.IndexOf(typeof(HarvestMoneyFromSlave))]);
            Assert.Equal(new object[] { slave.UID, 0 }, receivedValues[received.LastIndexOf(typeof(HarvestMoneyFromSlave))]);
            Assert.Equal(made, character.Money);
            Assert.Equal(0, character.SlaveRecords[0].CurrentProductMoney());
        }

        [Fact]
        public void BeatingTheGuardGivesARankingAndWinningAChallengeTakesTheOpponents()
        {
            CharacterState champion = Seed("pvp-champion", 1);
            champion.ArenaRanking = 1;
            CharacterState me = Seed("pvp-challenger", 10);
            me.ArenaWinningStreak = 2;
            me.Gem = 20;

            Client.Character character = Play("pvp-challenger", RequestArenaGuard.Build(), ChallengeArenaGuard.Build(),
                RefreshArenaOpponents.Build(), ArenaChallengeStart.Build(champion.UID, 2, 1), BuyArenaChallengeTime.Build());

            Assert.Contains(typeof(ArenaGuardInfo), received);
            Assert.Equal(champion.UID, character.ArenaOpponents[0].UID);
            AssertFought(CombatSource.Arena, 2);
            Assert.Equal(1, character.Ranking);
            Assert.False(character.IsInArenaCooling);
            // The third win in a row pays the row's winning-streak rewards once (5 gems); a bought challenge
            // costs BuyChallengeTimeCost (20), the next one AddGem (10) more.
            Assert.Equal(3, character.ArenaWinningStreak);
            Assert.Equal(5, character.Gem);
            Assert.Equal(30, character.BuyArenaChallengeTimeNeedGem);
            // The arena stage then posts the streak's notice; once the banner has shown and deleted it, none is left.
            NoticeCore.Instance.AddArenaWinningStreakNotice();
            NoticeInfo notice = character.GetDisplayNotice();
            Assert.Equal("pvp-challenger has won 3 arena challenges in a row!", notice.Msg);
            character.DelNotice(notice);
            Assert.Null(character.GetDisplayNotice());
        }

        [Fact]
        public void ALostArenaChallengeCoolsTheArenaAndTheNextIsRefusedUntilTheCoolingIsPaidOff()
        {
            CharacterState champion = Seed("pvp-arena-strong", 40);
            champion.ArenaRanking = 1;
            CharacterState me = Seed("pvp-arena-weak", 1);
            me.ArenaRanking = 2;
            me.Gem = 10;

            Client.Character character = Play("pvp-arena-weak", RefreshArenaOpponents.Build(), ArenaChallengeStart.Build(champion.UID, 2, 1),
                ArenaChallengeStart.Build(champion.UID, 2, 1));

            Assert.Equal(1, received.Count(t => t == typeof(CombatStart)));
            Assert.Contains(typeof(ArenaChallengeInvalid), received);
            Assert.True(character.IsInArenaCooling);
            Assert.InRange(character.ArenaCoolingDuration.TotalSeconds, 590, 600);
            character = Play("pvp-arena-weak", EliminateArenaCooling.Build(), RefreshArenaOpponents.Build());
            Assert.False(character.IsInArenaCooling);
            Assert.Equal(0, character.Gem);
        }

        [Fact]
        public void TheArenaRankingRewardPaysByTheRankingOnceADay()
        {
            CharacterState me = Seed("pvp-arena-rewarded", 10);
            me.ArenaRanking = 3;

            Client.Character character = Play("pvp-arena-rewarded", RefreshArenaOpponents.Build(), RecieveArenaRankReward.Build(),
                RecieveArenaRankReward.Build());

            Assert.Equal(3, character.RankingForReward);
            Assert.Equal(1, received.Count(t => t == typeof(RecieveArenaRankRewardReturn)));
            Assert.Equal(Formulas.CalcArenaMoneyReward(3), character.Money);
            Assert.Equal(Formulas.CalcArenaGemReward(3), character.Gem);
            Assert.Equal(Formulas.CalcArenaHonorReward(3), character.Honor);
            character = Play("pvp-arena-rewarded", RefreshArenaOpponents.Build());
            Assert.True(character.IsArenaRankRewardRecieved);
        }

        /// <summary>The shipped MainGame view's arena with the behaviours GUIResource puts on it: while its shop is open the
        /// arena's controls are gone (its Button_Close would leave the shop undisposed), and closing the shop brings them back.</summary>
        [Fact]
        public void TheArenaShopHidesTheArenasControlsUntilItCloses()
        {
            Seed("pvp-arena-shopper", 10);
            Play("pvp-arena-shopper");
            var behaviour = TestConfig.MainGamePanel<Client.Olympus.ArenaGUIBehaviour>("Arena");
            UnityEngine.Transform arena = behaviour.transform;

            behaviour.OnClickShopButton();
            Assert.True(arena.Find("ShopPanel").gameObject.activeSelf);
            Assert.DoesNotContain(arena.Cast<UnityEngine.Transform>(), control => control.name != "ShopPanel" && control.gameObject.activeSelf);
            behaviour.OnClickCloseShopButton();
            Assert.False(arena.Find("ShopPanel").gameObject.activeSelf);
            Assert.True(arena.Find("Button_Close").gameObject.activeSelf && arena.Find("Button_Shop").gameObject.activeSelf);
            behaviour.Dispose();
        }

        [Fact]
        public void DefeatingATrialSiteOpponentMarksItPaysAndCountsTheDailyTask()
        {
            CharacterState opponent = Seed("pvp-trial-opponent", 3);
            CharacterState me = Seed("pvp-trial-player", 10);
            me.Pets.Add(new PetState { UID = "pvp-trial-P", ID = 1, StarLevel = 1 });
            me.FormationForMission["pvp-trial-P"] = 3;
            TeamForce theirs = null;
            Action<TeamForce, TeamForce> compared = (attacker, defender) => theirs = defender;
            Client.Command.NoticeTeamForce.OnExecute += compared;

            Client.Character character = Play("pvp-trial-player", RequestChallengeOpponents.Build(), ChallengeStart.Build(opponent.UID));
            Client.Command.NoticeTeamForce.OnExecute -= compared;

            // The mission formation fights: the pet with the character.
            AssertFought(CombatSource.TrialSite, 1, 3);
            Assert.Contains(opponent.UID, character.DefeatedChallengeOpponentUIDs);
            // Formulas.CalcTrialSiteReward: the opponent's level plus 20, in blue soul.
            Assert.Equal(23, character.BlueDemonSoul);
            Assert.Equal(1, character.DailyTasks[DailyTaskType.ChallengeTrialSiteTimes].Progress);
            // The force comparison panel's totals: the defender's is the force the opponent list showed.
            Assert.Equal(character.ChallengeOpponents[0].Force, theirs.TotalForce);
        }

        [Fact]
        public void SanctuaryMatchIsWonInTwoRoundsAndScoresAPointAndTheRankingRewardPaysItsHours()
        {
            CharacterState opponent = Seed("pvp-sanctuary-opponent", 2);
            CharacterState me = Seed("pvp-sanctuary-player", 10);
            opponent.Formations["sanctuary-guard:1"] = new Dictionary<string, int> { { opponent.UID, 5 } };

            // Each round's formation as the panel sets it (they start empty), the opponent's as the panel asks for it.
            Client.Character character = Play("pvp-sanctuary-player", OpenSanctuarySystem.Build(), RefreshSanctuaryOpponents.Build(),
                ChangeSanctuaryFormation.Build(0, new Dictionary<string, int> { { me.UID, 2 } }), ChangeSanctuaryFormation.Build(1, new Dictionary<string, int> { { me.UID, 2 } }),
                RequestPVPOppoentInfo.Build(opponent.UID, CombatSource.Sanctuary), SanctuaryChallengeStart.Build(opponent.UID, 1, 2),
                RequestSanctuaryCombat.Build(), RequestSanctuaryCombat.Build(), RequestSanctuaryCombat.Build());

            Assert.Equal(opponent.UID, character.SanctuaryOpponents[0].UID);
            Assert.Equal(5, character.PVPOpponent.Formations[1][opponent.UID]);
            AssertFought(CombatSource.Sanctuary, 2);
            Assert.Equal(new[] { 1, 1, -1 }, character.SanctuaryRounds);
            Assert.Equal(1, character.SanctuaryPoint);
            // The match's honor reward is credited, not only shown.
            Assert.Equal(1, character.Honor);
            // Two hours at ranking 1 bring the ranking reward's points, which go to the champion points.
            me.SanctuaryRankPointsSince = DateTime.Now.AddHours(-2);
            character = Play("pvp-sanctuary-player", RecieveSanctuaryRankReward.Build(0));
            Assert.Equal(0, character.TotalSanctuaryPoint);
            Assert.Equal(1 + 2 * Formulas.CalcAddSanctuaryPointByRank(1), character.SanctuaryPoint);
        }

        /// <summary>The shipped MainGame view's sanctuary panel: a second opponent tapped while the first one's line-up is
        /// open is refused, and the selection the challenge goes to stays on the first.</summary>
        [Fact]
        public void ASecondOpponentTappedWhileTheLineUpIsOpenLeavesTheSelectionOnTheFirst()
        {
            Seed("pvp-sanctuary-first", 2);
            Seed("pvp-sanctuary-second", 3);
            Seed("pvp-sanctuary-picker", 10);
            Client.Character character = Play("pvp-sanctuary-picker", OpenSanctuarySystem.Build(), RefreshSanctuaryOpponents.Build());
            var behaviour = TestConfig.MainGamePanel<Client.Olympus.SanctuaryPanelGUIBehaviour>("SanctuaryPanel");
            behaviour.RedrawOpponent(0);
            behaviour.RedrawOpponent(1);

            // The first tap asks for the opponent's info, whose answer opens the line-up.
            behaviour.selectOpponent(0);
            Play("pvp-sanctuary-picker", RequestPVPOppoentInfo.Build(character.SanctuaryOpponents[0].UID, CombatSource.Sanctuary));
            Assert.True(behaviour.HasPanelActived());
            behaviour.selectOpponent(1);

            Assert.Equal(0, behaviour.SelectedOpponentIndex);
            behaviour.Dispose();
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
