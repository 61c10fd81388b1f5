using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
    /// Heroes and pets, goddess, divinity, hallow power and demon soul: each request as its panel
    /// builds it, sent over the connection to the in-process server stand-in, and the replies
    /// handled by the client's own executors. Client and server read the same config files.
    /// </summary>
    public class HeroesTests
    {
        static HeroesTests()
        {
            // What the start does before the login stage, then the server stand-in on a free port.
            TestStart.Login();
            TestStart.Server();
            // Every table, as the start loads them, but those the login tests gave their own rows.
            foreach (string file in Directory.GetFiles(TestConfig.Dir, "*.json"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                if (name == "Chat" || name.StartsWith("Character") && name != "CharacterRoles" && name != "CharacterSkills") continue;
                TestConfig.Use(name, File.ReadAllText(file));
            }
            ConfigCore.Instance.Init();
            RoleCore.Instance.Init();
            AbilityCore.Instance.Init();
            SkillCore.Instance.Init();
            ItemCore.Instance.Init();
            MonsterCore.Instance.Init();
            PetCore.Instance.Init();
            GoddessCore.Instance.Init();
            DivinityCore.Instance.Init();
            HallowPowerCore.Instance.Init();
            ModuleUnlockCore.Instance.Init();
            // DemonSoulCore reads its table when first touched, which the login tests' characters
            // may have done before these rows were cached.
            typeof(DemonSoulCore).GetProperty("SynthesizeConfig").SetValue(DemonSoulCore.Instance,
                ConfigManager.Instance.GetConfig<Client.Config.SynthesizeDemonSoul>());
        }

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

        /// <summary>A character made on the server with the given state, logged in on the shared connection.</summary>
        private static Client.Character LoginAs(string account, Action<CharacterState> seed)
        {
            lock (Program.World.Lock)
            {
                CharacterState created;
                Program.World.Create(account, account, (int)RoleType.Warrior, out created);
                created.Level = 10; // the top level of the login tests' Common rows
                seed(created);
            }
            GameWorld.Instance.Init();
            if (!NetworkCore.Instance.IsConnected)
            {
                NetworkCore.Instance.SetServer(1, "127.0.0.1", new[] { "127.0.0.1" }, Program.Port);
                NetworkCore.Instance.AssureConnect();
                PumpUntil(() => NetworkCore.Instance.IsConnected);
            }
            bool done = false;
            Action<LoginErrorCode> onResult = r => done = true;
            Client.Command.LoginCharacterResult.OnExecute += onResult;
            try
            {
                NetworkCore.Instance.Send(LoginCharacter.Build(account, string.Empty, "mac", "desktop", "os"));
                PumpUntil(() => done);
            }
            finally
            {
                Client.Command.LoginCharacterResult.OnExecute -= onResult;
            }
            return GameWorld.Instance.CurrentCharacter;
        }

        [Fact]
        public void SynthesizingAHeroAddsThePetAndItsStarCostsItsSouls()
        {
            Client.Character character = LoginAs("heroes-pet", c => c.Items[301] = 100);
            string obtained = null;
            Client.Command.ObtainedPet.ObtainedPetHandler handler = uid => obtained = uid;
            Client.Command.ObtainedPet.OnExecute += handler;
            try
            {
                NetworkCore.Instance.Send(SynthesizeHero.Build(1));
                PumpUntil(() => obtained != null);
            }
            finally
            {
                Client.Command.ObtainedPet.OnExecute -= handler;
            }

            Pet pet = character.GetPetByID(1);
            Assert.Equal(obtained, pet.UID);
            Assert.Equal(1, pet.StarLevel);
            Assert.Equal(100 - PetCore.Instance.GetCostForSyethesizingHero(1), character.GetItemCount(301));

            NetworkCore.Instance.Send(UpgradePetStarLevel.Build(pet.UID));
            PumpUntil(() => pet.StarLevel == 2);
            Assert.Equal(100 - 10 - Formulas.CalcSoulOfHeroCostForPetStarLevelUpgrade(2), character.GetItemCount(301));
        }

        [Fact]
        public void AGoddessIsRecruitedAndATearGivesItExperience()
        {
            Client.Character character = LoginAs("heroes-goddess", c => c.Items[1] = 3);
            NetworkCore.Instance.Send(RecruitGoddess.Build(1));
            PumpUntil(() => character.GetGoddessByID(1) != null);
            Client.Goddess goddess = character.GetGoddessByID(1);
            int gained = -1;
            Action<int, int> onGain = (index, exp) => gained = exp;
            Client.Command.GoddessGainExp.OnExecute += onGain;
            try
            {
                NetworkCore.Instance.Send(UpgradeGoddess.Build(goddess.UID));
                PumpUntil(() => gained >= 0 && goddess.Exp + goddess.Level > 1);
            }
            finally
            {
                Client.Command.GoddessGainExp.OnExecute -= onGain;
            }

            // A tear gives at least 1950 experience, more than level 1's 1500: the rest stays after the levels reached.
            Assert.True(goddess.Level >= 2);
            Assert.Equal(gained - Enumerable.Range(1, goddess.Level - 1).Sum(Formulas.CalcLevelUpExpForGoddess), goddess.Exp);
            Assert.Equal(2, character.GetItemCount(ItemCore.Instance.TearOfGoddessItemId));
        }

        [Fact]
        public void AGoddessQualityRisesOnceItsLevelIsReachedForItsTears()
        {
            // One experience short of level 10, the quality's level (Formulas.CalcGoddessUpgradeQualityLvNeedLevel(1)).
            Client.Character character = LoginAs("heroes-quality", c =>
            {
                c.Items[1] = 20;
                c.Goddesses.Add(new GoddessState { UID = "heroes-quality-G", ID = 1, Level = 9, Exp = Formulas.CalcLevelUpExpForGoddess(9) - 1 });
            });
            Client.Goddess goddess = character.GetGoddessByID(1);
            NetworkCore.Instance.Send(UpgradeGoddessQualityLv.Build(goddess.UID));
            NetworkCore.Instance.Send(UpgradeGoddess.Build(goddess.UID));
            PumpUntil(() => goddess.Level == 10);
            // The promote sent at level 9 was refused: only the tear of the experience is gone.
            Assert.Equal(1, goddess.QualityLv);
            Assert.Equal(19, character.GetItemCount(1));

            NetworkCore.Instance.Send(UpgradeGoddessQualityLv.Build(goddess.UID));
            PumpUntil(() => goddess.QualityLv == 2);
            Assert.Equal(19 - Formulas.CalcGoddessUpgradeQualityCostTearOfGoddess(1), character.GetItemCount(1));
        }

        /// <summary>
        /// The goddess panel of the shipped MainGame view, with a second goddess in its list: a promote answered while the
        /// player has turned to the goddess not yet recruited leaves promote open for the recruited one.
        /// </summary>
        [Fact]
        public void APromoteAnsweredWhileAnUnrecruitedGoddessIsShownLeavesPromoteOpen()
        {
            string goddesses = File.ReadAllText(Path.Combine(TestConfig.Dir, "Goddesses.json")).TrimEnd().TrimEnd(']');
            TestConfig.Use("Goddesses", goddesses + ", {\"ID\": 2, \"Name\": \"Dusk\", \"Model\": \"Goddess01\", \"UniqueSkill\": 9003, "
                + "\"AuraSkill\": 9003, \"Abilities\": {\"Attack\": 1}, \"AchievementType\": \"UpLevelToValue\", \"CompleteValue\": 99, \"Index\": 1}]");
            GoddessCore.Instance.Init();
            TestConfig.Use("CharacterAnimations", File.ReadAllText(Path.Combine(TestConfig.Dir, "CharacterAnimations.json")));
            Client.Character character = LoginAs("heroes-goddess-shown", c =>
            {
                c.Items[1] = 3;
                c.Goddesses.Add(new GoddessState { UID = "heroes-goddess-shown-G", ID = 1, IsActive = true });
            });
            // The GUI root's colour table, which the portraits read, and the MainGame screen.
            new UnityEngine.GameObject("GUI").AddComponent<Client.Olympus.GlobalColorInfo>();
            var behaviour = TestConfig.MainGamePanel<Client.Olympus.GoddessPanelGUIBehaviour>("GoddessPanel");
            UnityEngine.Transform portraits = behaviour.transform.Find("ScrollableArcList/Grid");
            UnityEngine.GameObject promote = behaviour.transform.Find("Buttons/Button_Promote").gameObject;
            int answers = 0;
            Action<int, int> onGain = (index, exp) => answers++;
            Client.Command.GoddessGainExp.OnExecute += onGain;
            try
            {
                // The answer comes while the second portrait is picked; back on the first, promote sends again.
                UICamera.Click(promote);
                UICamera.Click(portraits.Find("Item2").gameObject);
                PumpUntil(() => answers == 1);
                UICamera.Click(portraits.Find("Item1").gameObject);
                UICamera.Click(promote);
                PumpUntil(() => answers == 2);
            }
            finally
            {
                Client.Command.GoddessGainExp.OnExecute -= onGain;
                behaviour.Dispose();
            }
            Assert.Equal(1, character.GetItemCount(1));
        }

        [Fact]
        public void DivinityRisesForStrengthOfFaithUpToTheStarLevelsRank()
        {
            Client.Character character = LoginAs("heroes-divinity", c => c.StrengthOfFaith = 6000);
            for (int i = 0; i < 10; i++) NetworkCore.Instance.Send(UpgradeDivinity.Build());
            PumpUntil(() => character.Divinity == 10);
            int paid = Enumerable.Range(0, 10).Sum(Formulas.CalcDivinityUpgradeCost);
            Assert.Equal(6000 - paid, character.StrengthOfFaith);

            // Divinity 11 is rank 2, above star level 1: refused, nothing taken. The recruit sent
            // after it is answered once the refused request has been handled.
            NetworkCore.Instance.Send(UpgradeDivinity.Build());
            NetworkCore.Instance.Send(RecruitGoddess.Build(1));
            PumpUntil(() => character.GetGoddessByID(1) != null);
            Assert.Equal(10, character.Divinity);
            Assert.Equal(6000 - paid, character.StrengthOfFaith);
        }

        [Fact]
        public void TheSixRelicsInstalledRaiseTheHallowPowerLevel()
        {
            Client.Character character = LoginAs("heroes-hallow", c =>
            {
                for (int id = 201; id <= 206; id++) c.Items[id] = 1;
            });
            for (int pos = 0; pos < 6; pos++) NetworkCore.Instance.Send(InstallHallowPowerItem.Build(pos));
            PumpUntil(() => character.HallowPowerItems.Count == 6);
            Assert.Equal(0, character.GetItemCount(206));

            NetworkCore.Instance.Send(UpgradeHallowPowerLv.Build());
            PumpUntil(() => character.HallowPowerLv == 2);
            Assert.Empty(character.HallowPowerItems);
        }

        [Fact]
        public void ADemonSoulVisitFillsTheNodesAndTheHarvestGivesBlueSoul()
        {
            Client.Character character = LoginAs("heroes-demonsoul", c => c.Money = 100);
            int times = character.DemonSoulTimes;
            NetworkCore.Instance.Send(StartSynthesizeDemonSoul.Build());
            PumpUntil(() => character.HasDemonSoulProgress && character.DemonSoulTimes == times - 1);
            int expected = character.DemonSoulNodes.Sum(node => Formulas.CalcOutputDemonSoul(node.Type, node.Lv));
            Assert.Equal(5, character.DemonSoulNodes.Length);

            NetworkCore.Instance.Send(HarvestDemonSoul.Build());
            PumpUntil(() => character.DemonSoulNodes == null && !character.HasDemonSoulProgress && character.BlueDemonSoul > 0);
            Assert.Equal(expected, character.BlueDemonSoul);
        }

        [Fact]
        public void ASkillLevelIsBoughtWithBlueSoulUpToTheCharactersLevel()
        {
            Client.Character character = LoginAs("heroes-skill", c => c.BlueDemonSoul = 100000);
            bool upgraded = false;
            character.OnSkillUpgraded += () => upgraded = true;
            NetworkCore.Instance.Send(UpgradeSkill.Build(1002));
            PumpUntil(() => upgraded && character.SkillsInfo[1002] == 2);
            int paid = Formulas.CalcSkillUpgradeCostSoul(1, 0);
            Assert.Equal(100000 - paid, character.BlueDemonSoul);

            // Level 10 is the cap of a skill that opens at quality 0 for a level 10 character: the
            // ninth request is refused.
            for (int lv = 2; lv <= 10; lv++) NetworkCore.Instance.Send(UpgradeSkill.Build(1002));
            NetworkCore.Instance.Send(RecruitGoddess.Build(1));
            PumpUntil(() => character.GetGoddessByID(1) != null);
            paid += Enumerable.Range(2, 8).Sum(lv => Formulas.CalcSkillUpgradeCostSoul(lv, 0));
            Assert.Equal(10, character.SkillsInfo[1002]);
            Assert.Equal(100000 - paid, character.BlueDemonSoul);
        }
    }
}
