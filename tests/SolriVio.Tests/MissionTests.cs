using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.GameServer;
using SolriVio.Message;
using Xunit;

namespace SolriVio.Tests
{
    /// <summary>
    /// One mission, first-time path, without a scene: a new character starts mission 0, gets its
    /// formation, fights the monster steps locally (MissionCore.StartCombat, one ManualRoundCombat
    /// action at a time as the battle screen asks for them), has each result verified by the server
    /// stand-in, takes each step's rewards and, on the final step, sees its MaxMission move on and
    /// is paid the drops and the first task's bonus, by which it levels up.
    /// </summary>
    public class MissionTests
    {
        // As the start chain does: the shipped config tables cached by their names, then the cores
        // that read them. The server stand-in, the message registries and LevelCore (it reads its
        // tables once) are those of the login tests' start (TestStart.Login; one server per
        // process: its world is static).
        static MissionTests()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(LoginTests).TypeHandle);

            foreach (string file in Directory.GetFiles(TestConfig.Dir, "*.json"))
            {
                TestConfig.Use(Path.GetFileNameWithoutExtension(file), File.ReadAllText(file));
            }
            // Monsters, the boss too (no growth past its level), that the login tests' level-1 character
            // (100 HP, 10 attack) can beat.
            TestConfig.Use("MonsterInitAttrs", "[{\"ID\": 1, \"HP\": 20, \"Attack\": 1, \"Defense\": 0, \"Speed\": 1, \"MagicDef\": 0}]");
            TestConfig.Use("MonsterGrowthFactorTemplates", "[{\"ID\": 1, \"Level\": 1, \"HPFactor\": 0, \"AttackFactor\": 0, \"DefenseFactor\": 0, \"SpeedFactor\": 0, \"MagicDefFactor\": 0}]");
            foreach (Action init in new Action[] {
                ConfigCore.Instance.Init, RoleCore.Instance.Init, AbilityCore.Instance.Init,
                SkillCore.Instance.Init, StatusCore.Instance.Init, ItemCore.Instance.Init, EquipmentCore.Instance.Init,
                MonsterCore.Instance.Init, PetCore.Instance.Init, MissionCore.Instance.Init, CombatCore.Instance.Init,
                GoddessCore.Instance.Init, DivinityCore.Instance.Init, DivinityEffectCore.Instance.Init,
                HonorCore.Instance.Init, HallowPowerCore.Instance.Init, VitalityCore.Instance.Init })
            {
                init();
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

        [Fact]
        public void NewCharacterWinsTheFirstMissionLocallyItsMaxMissionMovesOnAndItIsPaid()
        {
            GameWorld.Instance.Init();
            if (!NetworkCore.Instance.IsConnected)
            {
                NetworkCore.Instance.SetServer(1, "127.0.0.1", new[] { "127.0.0.1" }, Program.Port);
                NetworkCore.Instance.AssureConnect();
                PumpUntil(() => NetworkCore.Instance.IsConnected);
            }

            // CreateAndLogin, then MissionStart(0) as CreateCharacterStage.handleLoginCharacter sends it.
            bool loggedIn = false, missionStarted = false;
            GameWorld.Instance.OnLoginCharacter += () => loggedIn = true;
            Client.Command.MissionStart.MissionStartHandler onStart = () => missionStarted = true;
            Client.Command.MissionStart.OnExecute += onStart;
            NetworkCore.Instance.Send(CreateAndLogin.Build("mission-newcomer", "Tamsin", string.Empty, "mac-m", "desktop", "os", (int)RoleType.Warrior));
            PumpUntil(() => loggedIn);
            NetworkCore.Instance.Send(MissionStart.Build(0));
            PumpUntil(() => missionStarted);
            Client.Command.MissionStart.OnExecute -= onStart;
            Client.Character character = GameWorld.Instance.CurrentCharacter;
            Assert.Equal(0, character.CurrentMission);

            // Meeting the monster: the formation is asked for online (MissionStage.openCombatFormation).
            bool formationEnded = false;
            character.OnFormationForMissionEnd += () => formationEnded = true;
            OperationCore.Instance.DoOnlineOperation(OperationType.RequestFormationForMission, RequestFormationForMission.Build());
            PumpUntil(() => formationEnded);
            OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestFormationForMission);
            Assert.True(character.IsCharacterInFormation(FormationType.Mission));

            // Each monster step (1, then the boss on 2): the combat runs on the client, one action per
            // call as the battle screen drives it, and VerifyMissionCombatResult's answer completes it.
            foreach (int step in new[] { 1, 2 })
            {
                MissionCore.Instance.StartCombat(0, step);
                ManualRoundCombat combat = CombatCore.Instance.CurrentCombatOb;
                Assert.NotNull(combat);
                for (int action = 0; action < 1000 && !combat.IsFinished; action++)
                {
                    combat.ExecuteNextAction();
                }
                Assert.True(combat.IsFinished);
                Assert.Equal(CombatResult.AttackerWin, combat.CombatSummary.Result);
                Assert.Equal(0, combat.CombatSummary.AttackerDeathCount);
                Assert.Equal(MissionCore.Instance.GenerateMissionMonsters(0, step).Count, combat.CombatSummary.DefenderDeathCount);

                bool? verified = null;
                int[] succeeded = null;
                Action<bool> onVerified = ok => verified = ok;
                Action<int, int> onSuccess = (mission, won) => succeeded = new[] { mission, won };
                MissionCore.Instance.OnMissionCombatVerified += onVerified;
                MissionCore.Instance.OnMissionCombatSuccess += onSuccess;
                try
                {
                    MissionCore.Instance.VerifyCombatResult();
                    PumpUntil(() => verified.HasValue);
                }
                finally
                {
                    MissionCore.Instance.OnMissionCombatVerified -= onVerified;
                    MissionCore.Instance.OnMissionCombatSuccess -= onSuccess;
                }

                Assert.True(verified);
                Assert.Equal(new[] { 0, step }, succeeded);
                Assert.Null(CombatCore.Instance.CurrentCombatOb);
                Assert.Null(OperationCore.Instance.CurrentOnlineOperation);
                // The character steps onto the won step and takes its rewards (the first pays the vitality).
                OperationCore.Instance.DoOfflineOperation(new OperationMoveMissionStep(step));
            }
            // Moving onto the final step clears the mission and the next one opens: MaxMission moves on.
            OperationCore.Instance.DoOfflineOperation(new OperationMoveMissionStep(3));
            PumpUntil(() => character.MaxMission == 1);

            // Steps 1 and 2 share 40 experience and 840 money, the drop is one item 101, task 1 pays
            // 100 experience, 500 money and two items 101: 140 experience reach level 3 (50, then 70) with 20 left and give 6 vitality back per level.
            PumpUntil(() => character.Money == 840 + 500);
            Assert.Equal(new[] { 3, 20, 15 - 6 + 2 * 6, 3 }, new[] { character.Level, character.Exp, character.Vitality, character.GetItemCount(101) });
        }
    }
}
