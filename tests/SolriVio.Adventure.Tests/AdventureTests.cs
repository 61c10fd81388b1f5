using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.GameServer;
using SolriVio.Message;
using Xunit;

namespace SolriVio.Tests
{
    /// <summary>
    /// The adventure features against the server stand-in: each test is one phone, its own connection
    /// to a GameSession of a world of these tests; the reply frames go through CommandCore as
    /// the client's Connection hands them on.
    /// </summary>
    public class AdventureTests : IDisposable
    {
        private static readonly World world = new World(new GameConfigs(null));
        private static readonly int port = Listen();

        private static int Listen()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    NetworkStream stream = listener.AcceptTcpClient().GetStream();
                    // GameSession.Run expects the first 'S' read, as Program reads it.
                    new Thread(() => { stream.ReadByte(); new GameSession(world, stream).Run(); }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        // The login tests' start: configs and cores that a logged-in Character reads, message registries,
        // and the cores the titan fields read (the map's steps, the unlocks, the opponent's role), from the shipped tables.
        static AdventureTests()
        {
            TestStart.Login();
            if (TitanCore.Instance.TitanConfig != null) return;
            foreach (string table in new[] { "Missions", "MissionMaps", "MissionEnemyGroups", "MissionGoalTypes", "MissionEvents", "Titan", "TitanEvents", "ModuleUnlocks", "DragonCommon", "DragonInfos", "GodTrialCommon", "CharacterRoles", "AbilityTemplates" })
            {
                TestConfig.Use(table, System.IO.File.ReadAllText(System.IO.Path.Combine(TestConfig.Dir, table + ".json")));
            }
            MissionCore.Instance.Init();
            TitanCore.Instance.Init();
            ModuleUnlockCore.Instance.Init();
            DragonCore.Instance.Init();
            GodTrialCore.Instance.Init();
            RoleCore.Instance.Init();
            AbilityCore.Instance.Init();
        }

        private readonly NetworkStream stream;

        /// <summary>Logs in a character made in the world and changed by seed, as CurrentCharacter.</summary>
        private AdventureTests Login(string account, Action<CharacterState> seed)
        {
            lock (world.Lock)
            {
                CharacterState created;
                world.Create(account, account, (int)RoleType.Warrior, out created);
                // UIDs of its own: the login tests' world numbers its characters the same way.
                created.UID = "adv-" + created.UID;
                created.Level = 5;
                seed(created);
            }
            Request(LoginCharacter.Build(account, string.Empty, "mac", "desktop", "os"), LoginCharacterResult.Build(LoginErrorCode.Success));
            return this;
        }

        public AdventureTests()
        {
            stream = new TcpClient("127.0.0.1", port).GetStream();
            stream.ReadTimeout = 5000;
        }

        public void Dispose()
        {
            stream.Dispose();
        }

        /// <summary>Sends a request and executes the replies up to the first one of until's type (none: no wait).</summary>
        private void Request(byte[] message, byte[] until)
        {
            byte[] frame = TestMessages.Frame(message);
            frame[0] = (byte)'S';
            frame[1] = (byte)'M';
            Buffer.BlockCopy(BitConverter.GetBytes((short)frame.Length), 0, frame, 2, 2);
            stream.Write(frame, 0, frame.Length);
            if (until == null) return;
            short last = BitConverter.ToInt16(until, 0);
            while (true)
            {
                byte[] header = read(4);
                byte[] reply = new byte[BitConverter.ToInt16(header, 2)];
                Buffer.BlockCopy(header, 0, reply, 0, 4);
                Buffer.BlockCopy(read(reply.Length - 4), 0, reply, 4, reply.Length - 4);
                CommandCore.Instance.ExecuteCommandFromMessage(reply);
                if (BitConverter.ToInt16(reply, 4) == last) return;
            }
        }

        private byte[] read(int count)
        {
            byte[] buffer = new byte[count];
            for (int n = 0; n < count; n += stream.Read(buffer, n, count - n)) { }
            return buffer;
        }

        private static Client.Character Me
        {
            get { return GameWorld.Instance.CurrentCharacter; }
        }

        [Fact]
        public void ActivatingTheNextGalaxyNodePaysPotentialAndRaisesItsStat()
        {
            Login("adv-galaxy", c => c.Potential = 5000);
            Request(ActivateGalaxyNode.Build(1), CharacterInfo.Build());
            Assert.Equal(1, Me.GalaxyLevel);
            Assert.Equal(10, Me.GalaxyAtk);
            Assert.Equal(2500, Me.Potential);

            // Node 3 is not the next one and has no answer; the next answer is node 2's.
            Request(ActivateGalaxyNode.Build(3), null);
            // Node 2 is a Common.GalaxyUpgradeInterval-th node: the character's star rises with it.
            Request(ActivateGalaxyNode.Build(2), CharacterStarLevelChanged.Build(0));
            Assert.Equal(2, Me.GalaxyLevel);
            Assert.Equal(10, Me.GalaxyDef);
            Assert.Equal(0, Me.Potential);
            Assert.Equal(2, Me.StarLevel);
        }

        [Fact]
        public void HonorLevelUpIsPaidWithHonorAndTheDailyRewardIsTakenOnce()
        {
            Login("adv-honor", c => { c.HonorLv = 1; c.Honor = 150; c.Money = 0; });
            Request(UpgradeHonorLevel.Build(), CharacterInfo.Build());
            Assert.Equal(2, Me.HonorLv);
            Assert.Equal(50, Me.Honor);

            bool taken = false;
            Action onTaken = () => taken = true;
            Client.Command.TakeHonorReward.OnExecute += onTaken;
            try
            {
                Request(TakeHonorReward.Build(), CharacterInfo.Build());
            }
            finally
            {
                Client.Command.TakeHonorReward.OnExecute -= onTaken;
            }
            Assert.True(taken);
            Assert.Equal(Formulas.CalcHonorMoneyReward(2), Me.Money);
            Assert.False(Me.CanTakeHonorReward);
        }

        [Fact]
        public void ExploringSpendsATimeForAnEventAndFailsWhenNoneAreLeft()
        {
            Login("adv-explore", c => c.ExploreTimes = 1);
            Request(RequestExploreInfo.Build(), ExploreInfoEnd.Build());
            Assert.Equal(1, Me.ExploreTimes);

            Request(StartExplore.Build(), ExploreSucceed.Build(0, new System.Collections.Generic.Dictionary<RewardType, int>(), new System.Collections.Generic.Dictionary<int, int>()));
            Assert.Equal(0, Me.ExploreTimes);
            Assert.Contains(Me.ExploreEventID, new[] { 1, 2 });
            Assert.Equal(Formulas.CalcPerExploreExp(), Me.ExploreExp);

            bool failed = false;
            Action onFailed = () => failed = true;
            Client.Command.ExploreFailed.OnExecute += onFailed;
            try
            {
                Request(StartExplore.Build(), ExploreFailed.Build());
            }
            finally
            {
                Client.Command.ExploreFailed.OnExecute -= onFailed;
            }
            Assert.True(failed);
        }

        [Fact]
        public void AnExpeditionStartsOnItsMapAndItsBonusNeedsTheFinalStep()
        {
            Login("adv-expedition", c => { });
            Request(ExpeditionStart.Build(), ExpeditionStart.Build());
            Assert.Equal(0, Me.CurrentExpedition);
            Assert.Equal("Expedition02", Me.CurrentExpeditionMap);

            int faith = -1;
            Me.OnExpeditionBonus += f => faith = f;
            // Step 3 is Expedition02's final step; the bonus before it is none.
            Request(RequestExpeditionBonus.Build(), ExpeditionBonus.Build(0));
            Assert.Equal(0, faith);
            Request(ExpeditionMoveStep.Build(3), null);
            Request(RequestExpeditionBonus.Build(), CharacterInfo.Build());
            Assert.Equal(100, faith);
            Assert.Equal(100, Me.StrengthOfFaith);
            Assert.Equal(0, Me.MaxRewardedExpedition);
            // The next start opens the next stage.
            Request(ExpeditionStart.Build(), ExpeditionStart.Build());
            Assert.Equal(1, Me.CurrentExpedition);
        }

        [Fact]
        public void ARefreshedDragonBeatenPaysItsGemsAndStartsTheCooling()
        {
            Login("adv-dragon", c => { c.Gem = 15; c.FormationForMission = new System.Collections.Generic.Dictionary<string, int> { { c.UID, 2 } }; });
            Request(DragonRequireData.Build(), DragonRecieveData.Build(false, 0, 0, 0, 0, 0));
            Assert.Equal(0, Me.DragonChallengeTimes);
            Assert.False(Me.DragonIsCooling);

            Request(DragonRequireRefresh.Build(), CharacterInfo.Build());
            Assert.Equal(5, Me.Gem);
            // Five gems pay no second refresh (DragonCommon.DragonRefreshGemCost 10).
            Request(DragonRequireRefresh.Build(), null);
            int reward = DragonCore.Instance.GetRewardGem(Me.DragonType);
            TeamForce ours = null, theirs = null;
            Action<TeamForce, TeamForce> compared = (attacker, defender) => { ours = attacker; theirs = defender; };
            Client.Command.NoticeTeamForce.OnExecute += compared;
            Request(VerifyDragonCombatResult.Build((int)CombatResult.AttackerWin, 0, 3), CharacterInfo.Build());
            Client.Command.NoticeTeamForce.OnExecute -= compared;
            Assert.Equal(5 + reward, Me.Gem);
            // The town's force comparison after the win has both sides' totals: the mission formation's and the dragon group's.
            Assert.True(ours.TotalForce > 0 && theirs.TotalForce > 0);
            Assert.Equal(1, Me.DragonChallengeTimes);
            Assert.True(Me.DragonIsCooling);
            // The cooling paid off (DragonCommon.DragonClearCoolTimeGemCost 10): the panel redraws on DragonClearCoolingTime with the gems already paid.
            Request(DragonClearCoolingTime.Build(), DragonClearCoolingTime.Build());
            Assert.False(Me.DragonIsCooling);
            Assert.Equal(5 + reward - 10, Me.Gem);
        }

        [Fact]
        public void TheGodTrialOfTheDayComesAtLoginAndAFightCountsItsDamageWithTheFirstFree()
        {
            Login("adv-godtrial", c => c.Vitality = 20);
            Assert.Equal(1, Me.GodTrialGoddessId);
            Assert.Equal(0, Me.GodTrialChallengeTimes);

            int damage = -1;
            Me.OnGodTrialCombatEndChanged += d => damage = d;
            Request(VerifyGodTrialCombatResult.Build((int)CombatResult.DefenserWin, 1234, 5, 10), UpdateItem.Build(0, 0));
            Assert.Equal(1234, damage);
            // The tears of goddess the panel shows (Formulas.CalcGodTrialRewardTear) come as the first TearOfGoddess item.
            Assert.Equal(Formulas.CalcGodTrialRewardTear(1234), Me.GetItemCount(1));
            Assert.Equal(1, Me.GodTrialChallengeTimes);
            Assert.Equal(1234, Me.GodTrialTopDamage);
            // The day's first fight is free (IsFirstGodTrialChallenge); the next costs GodTrialCommon.VitalityCost.
            Assert.Equal(20, Me.Vitality);
            Request(VerifyGodTrialCombatResult.Build((int)CombatResult.AttackerWin, 999, 0, 3), CharacterInfo.Build());
            Assert.Equal(2, Me.GodTrialChallengeTimes);
            Assert.Equal(1234, Me.GodTrialTopDamage);
            Assert.Equal(14, Me.Vitality);
        }

        [Fact]
        public void TitanInfoPlacesTheCharacterOnTheMapsFirstStepAndOnlyBeatenStepsAreHeld()
        {
            Login("adv-titan", c => { });
            bool ended = false;
            Me.OnTitanInfoEnded += () => ended = true;
            Request(RequestTitanInfo.Build(), TitanInfoEnd.Build());

            Assert.True(ended);
            Assert.Equal(0, Me.CurrentTitanStep);
            Assert.Equal(new[] { 0 }, Me.OccupiedTitanSteps);

            // Leaving the fight on step 1 beats no one; a draw on step 2 (both sides fallen) does.
            var consumes = new System.Collections.Generic.Dictionary<string, SolriVio.Base.TitanConsumeInfo>();
            Request(VerifyTitanCombatResult.Build(1, (int)CombatResult.AttackerLeave, 3, 0, 2, consumes), TitanCombatVerifyResult.Build(true));
            Request(VerifyTitanCombatResult.Build(2, (int)CombatResult.DrawGame, 3, 3, 5, consumes), TitanCombatVerifyResult.Build(true));
            Request(RequestTitanInfo.Build(), TitanInfoEnd.Build());
            Assert.Equal(new[] { 0, 2 }, Me.OccupiedTitanSteps);
        }

        [Fact]
        public void ATitanOpponentIsAnotherCharacterAndBeatingItPaysOnItsStep()
        {
            Login("adv-titan-fight", c => { c.Money = 0; world.Create("adv-titan-other", "adv-titan-other", (int)RoleType.Assassin, out _); });
            Request(RequestTitanInfo.Build(), TitanInfoEnd.Build());
            Assert.True(Me.TitanConsume.Alive);
            Assert.NotNull(Me.FormationForTitan);

            Request(RequestTitanOpponent.Build(), TitanOpponentConsumeInfo.Build("", new SolriVio.Base.TitanConsumeInfo()));
            TitanCharacter opponent = Me.TitanOpponent;
            Assert.NotEqual(Me.UID, opponent.UID);
            Assert.Equal(2, opponent.FormationForPVPGuard[opponent.UID]);
            Assert.NotEmpty(opponent.SkillsInfo);
            Assert.True(opponent.TotalHp > 0 && opponent.TitanConsume.Alive);

            // The first opponent beaten is told its reward (Formulas.CalcTitanMoneyReward(1), 20000 +- 10%) before the verify
            // result, and the server pays it when the hero reaches the step, as the client does.
            var consumes = new System.Collections.Generic.Dictionary<string, SolriVio.Base.TitanConsumeInfo> { { opponent.UID, new SolriVio.Base.TitanConsumeInfo { LostHp = opponent.TotalHp, Alive = false } } };
            Request(VerifyTitanCombatResult.Build(1, (int)CombatResult.AttackerWin, 0, 1, 4, consumes), TitanCombatVerifyResult.Build(true));
            int reward = Me.TitanPropRewards[RewardType.Money];
            Assert.InRange(reward, 18000, 22000);
            Request(TitanMoveStep.Build(1), CharacterInfo.Build());
            Assert.Equal(reward, Me.Money);
        }

        [Fact]
        public void SweepsPayVitalityPerRunAndEliteSweepsCountAgainstTheStagesChallenges()
        {
            Login("adv-sweep", c => { c.MaxMission = 1; c.Vitality = 100 + 12; c.Gem = 20; });
            int swept = -1;
            Client.Command.CleanUpMissionResult.CleanUpMissionResultHandler onSwept = (m, p, i) => swept = m;
            Client.Command.CleanUpMissionResult.OnExecute += onSwept;
            try
            {
                // Mission 1 is not passed yet: no answer.
                Request(CleanUpMission.Build(1, 1), null);
                Request(CleanUpMission.Build(0, 2), CleanUpMissionResult.Build(0, new System.Collections.Generic.Dictionary<RewardType, int>(), new System.Collections.Generic.Dictionary<int, int>()));
            }
            finally
            {
                Client.Command.CleanUpMissionResult.OnExecute -= onSwept;
            }
            Assert.Equal(0, swept);
            Assert.Equal(112 - 2 * 6, Me.Vitality);

            // Elite stage 0 is swept once won; the win counts one of its three challenges.
            Request(CleanUpEliteMission.Build(0, 2), null);
            Request(VerifyEliteMissionCombatResult.Build(0, (int)CombatResult.AttackerWin, 0, 4), EliteMissionCombatVerifyResult.Build(true));
            Request(CleanUpEliteMission.Build(0, 2), CleanUpEliteMissionResult.Build(0, 0, new System.Collections.Generic.Dictionary<RewardType, int>(), new System.Collections.Generic.Dictionary<int, int>()));
            Assert.Equal(2, Me.EliteMissionChallengeRecords[0]);
            // All three challenges are used; bought times clear them for 20 gems.
            Request(CleanUpEliteMission.Build(0, 1), null);
            Request(BuyEliteMissionChallengeTimes.Build(0), BuyEliteMissionChallengeTimesResult.Build(0, true));
            // The win's and the sweeps' experience reach level 7, each level giving vitality back.
            Assert.Equal(7, Me.Level);
            Assert.Equal(112 - 2 * 6 - 3 * 12 + Formulas.CalcRecoverVitalityWhenUpgrade(6) + Formulas.CalcRecoverVitalityWhenUpgrade(7), Me.Vitality);
            Assert.False(Me.EliteMissionChallengeRecords.ContainsKey(0));
            Assert.Equal(0, Me.Gem);
            // Main-line task 1, done at login, gave two items 101, each run of mission 0 its drop, one more.
            Assert.Equal(2 + 2, Me.GetItemCount(101));
        }

        /// <summary>
        /// An elite stage won on the client (EliteMissionCore.StartCombat, the combat run as the battle screen runs it)
        /// whose verification the server answers false: the win counts no challenge of the stage and costs no vitality.
        /// </summary>
        [Fact]
        public void AnEliteWinTheServerDoesNotVerifyCountsNoChallengeAndCostsNoVitality()
        {
            // The shipped tables but the hero's of the login tests' start, then the cores a hero and the stage's monsters read.
            foreach (string file in System.IO.Directory.GetFiles(TestConfig.Dir, "*.json"))
            {
                string table = System.IO.Path.GetFileNameWithoutExtension(file);
                if (Array.IndexOf(new[] { "CharacterInitAttrs", "CharacterGrowthFactors", "CharacterStarLevels", "Chat" }, table) < 0)
                    TestConfig.Use(table, System.IO.File.ReadAllText(file));
            }
            // Monsters, the boss too, that the login tests' hero (100 HP, 10 attack) can beat, as in the mission tests.
            TestConfig.Use("MonsterInitAttrs", "[{\"ID\": 1, \"HP\": 20, \"Attack\": 1, \"Defense\": 0, \"Speed\": 1, \"MagicDef\": 0}]");
            TestConfig.Use("MonsterGrowthFactorTemplates", "[{\"ID\": 1, \"Level\": 1, \"HPFactor\": 0, \"AttackFactor\": 0, \"DefenseFactor\": 0, \"SpeedFactor\": 0, \"MagicDefFactor\": 0}]");
            foreach (Action init in new Action[] { ConfigCore.Instance.Init, SkillCore.Instance.Init, StatusCore.Instance.Init, ItemCore.Instance.Init,
                EquipmentCore.Instance.Init, MonsterCore.Instance.Init, PetCore.Instance.Init, GoddessCore.Instance.Init, ConjureCore.Instance.Init,
                CombatCore.Instance.Init, VitalityCore.Instance.Init, EliteMissionCore.Instance.Init })
            {
                init();
            }
            Login("adv-elite", c => { c.MaxMission = 1; c.Vitality = 50; });
            Request(RequestFormationForMission.Build(), FormationForMissionEnd.Build());

            EliteMissionCore.Instance.StartCombat(0);
            ManualRoundCombat combat = CombatCore.Instance.CurrentCombatOb;
            for (int action = 0; action < 1000 && !combat.IsFinished; action++)
            {
                combat.ExecuteNextAction();
            }
            Assert.Equal(CombatResult.AttackerWin, combat.CombatSummary.Result);
            CommandCore.Instance.ExecuteCommandFromMessage(TestMessages.Frame(EliteMissionCombatVerifyResult.Build(false)));

            Assert.False(Me.EliteMissionChallengeRecords.ContainsKey(0));
            Assert.Equal(50, Me.Vitality);
            Assert.Null(CombatCore.Instance.CurrentCombatOb);
        }
    }
}
