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
    /// The economy features: the client's requests go through one server stand-in session, its reply
    /// frames through CommandCore.ExecuteCommandFromMessage as NetworkCore hands them on, and the
    /// shipped config tables feed both sides.
    /// </summary>
    public class EconomyTests : IDisposable
    {
        /// <summary>Each test's world numbers its characters from one again: the former character leaves before and after it.</summary>
        public void Dispose()
        {
            if (GameWorld.Instance.CurrentCharacter != null) GameWorld.Instance.CurrentCharacter.Dispose();
            GameWorld.Instance.Init();
            if (configCopy != null) Directory.Delete(configCopy, true);
        }

        private static readonly string configDir = TestConfig.Dir;
        /// <summary>The copy of the config folder that a test's world reads, if it has one.</summary>
        private string configCopy;

        /// <summary>
        /// As the start does, once: every shipped config table cached, then the cores that read
        /// them (those that other tests' starts have not run already; Common is read again).
        /// </summary>
        static EconomyTests()
        {
            foreach (string file in Directory.GetFiles(configDir, "*.json"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                TestConfig.Use(name, File.ReadAllText(file));
            }
            ConfigCore.Instance.Init();
            // Chat is cached once per process, as the program does, by the client tests' start.
            TestStart.Chat();
            foreach (Action init in new Action[] { RoleCore.Instance.Init, AbilityCore.Instance.Init, SkillCore.Instance.Init, StatusCore.Instance.Init,
                ItemCore.Instance.Init, EquipmentCore.Instance.Init, MonsterCore.Instance.Init, PetCore.Instance.Init, GoddessCore.Instance.Init,
                DivinityCore.Instance.Init, HonorCore.Instance.Init, GalaxyCore.Instance.Init, HallowPowerCore.Instance.Init,
                ModuleUnlockCore.Instance.Init, TaskCore.Instance.Init, AchievementCore.Instance.Init, DailyTaskCore.Instance.Init,
                VipCore.Instance.Init, VitalityCore.Instance.Init, ShopCore.Instance.Init, ExchangeCore.Instance.Init, ConjureCore.Instance.Init })
                init();
        }

        /// <summary>A new world on the shipped tables, or on a copy of them with the VitalityCommon table given.</summary>
        private World Start(string vitalityCommon = null)
        {
            MessageCore.Instance.Init();
            CommandCore.Instance.Init();
            Dispose();
            if (vitalityCommon == null) return new World(new GameConfigs(configDir));
            configCopy = Directory.CreateTempSubdirectory().FullName;
            foreach (string file in Directory.GetFiles(configDir)) File.Copy(file, Path.Combine(configCopy, Path.GetFileName(file)));
            File.WriteAllText(Path.Combine(configCopy, "VitalityCommon.json"), vitalityCommon);
            return new World(new GameConfigs(configCopy));
        }

        private static CharacterState Seed(World world, string account, int money, int gem)
        {
            CharacterState c;
            world.Create(account, account, (int)RoleType.Warrior, out c);
            // Another test's world may have left a character of the same number behind.
            Client.Character leftBehind = UIDUTIL.Instance.GetObjectByUID<Client.Character>(c.UID);
            if (leftBehind != null) leftBehind.Dispose();
            c.Level = 5;
            c.Money = money;
            c.Gem = gem;
            return c;
        }

        /// <summary>
        /// Logs the account in and sends the requests on one session, as Connection frames them;
        /// every reply frame then reaches the client's executors. Returns the current character.
        /// </summary>
        private static Client.Character Play(World world, string account, params byte[][] requests)
        {
            MemoryStream input = new MemoryStream(), output = new MemoryStream();
            foreach (byte[] message in new[] { LoginCharacter.Build(account, string.Empty, "mac", "desktop", "os") }.Concat(requests))
            {
                input.Write(new byte[] { (byte)'S', (byte)'M' }, 0, 2);
                input.Write(BitConverter.GetBytes((short)(message.Length + 4)), 0, 2);
                input.Write(message, 0, message.Length);
            }
            input.Position = 1; // Program reads the first 'S' before it hands the connection on
            new GameSession(world, new Pipe(input, output)).Run();
            byte[] replies = output.ToArray();
            for (int at = 0; at < replies.Length; )
            {
                short length = BitConverter.ToInt16(replies, at + 2);
                CommandCore.Instance.ExecuteCommandFromMessage(replies.Skip(at).Take(length).ToArray());
                at += length;
            }
            return GameWorld.Instance.CurrentCharacter;
        }

        /// <summary>Reads the requests, collects the replies.</summary>
        private class Pipe : Stream
        {
            private readonly Stream input, output;
            public Pipe(Stream input, Stream output) { this.input = input; this.output = output; }
            public override int Read(byte[] buffer, int offset, int count) { return input.Read(buffer, offset, count); }
            public override void Write(byte[] buffer, int offset, int count) { output.Write(buffer, offset, count); }
            public override bool CanRead { get { return true; } }
            public override bool CanWrite { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
        }

        [Fact]
        public void BuyingAShopSlotPaysItsPriceAndAddsItsItems()
        {
            World world = Start();
            Seed(world, "eco-shop", 1000, 100);
            Client.Character character = Play(world, "eco-shop");
            Assert.Equal(3, character.ShopSellItems[ShopType.Normal].Count);
            int slot = character.ShopSellItems[ShopType.Normal].First(s => s.Value.ItemId == 101).Key;

            Assert.False(character.HasShopOpened);

            character = Play(world, "eco-shop", OpenShop.Build(), BuyItem.Build(slot, (int)ShopType.Normal), BuyItem.Build(slot, (int)ShopType.Normal));

            // Whetstones: five for 100 money each, bought once; the second request is refused.
            Assert.Equal(500, character.Money);
            Assert.Equal(5, character.GetItemCount(101));
            Assert.Equal(new List<int> { slot }, character.ShopBuyItems[ShopType.Normal]);
            // The shop tab opened once stays opened at the next login.
            Assert.True(Play(world, "eco-shop").HasShopOpened);
        }

        [Fact]
        public void TheSanctuaryAndTitanShopsTakeTheirPointsAndTheNextRefreshIsAnHourOfTheDay()
        {
            World world = Start();
            CharacterState me = Seed(world, "eco-sanctuary", 0, 0);
            me.SanctuaryPoint = 1;
            me.Feat = 10;
            // ShopCommon.ShopRefreshInterval is an hour: the offers are drawn anew at the next full hour.
            int hour = DateTime.Now.AddHours(1).Hour;

            Client.Character character = Play(world, "eco-sanctuary", BuyItem.Build(0, (int)ShopType.Sanctuary), BuyItem.Build(0, (int)ShopType.Titan));

            Assert.Equal(0, character.SanctuaryPoint);
            // The titan shop's offer costs feat.
            Assert.Equal(0, character.Feat);
            Assert.Equal(2, character.GetItemCount(101));
            Assert.Equal(new List<int> { 0 }, character.ShopBuyItems[ShopType.Sanctuary]);
            Assert.Equal(new List<int> { 0 }, character.ShopBuyItems[ShopType.Titan]);
            Assert.Equal(hour, character.ShopNextRefreshTime[ShopType.Normal]);
        }

        [Fact]
        public void RefreshingTheNormalShopCostsGemsOnlyWithinTheVipTimesAndTheTitanShopFeat()
        {
            World world = Start();
            Seed(world, "eco-refresh", 0, 100).Feat = 20;

            // VIP 0 may refresh once: 20 gems, then a refusal. The titan shop's first refresh: 20 feat.
            Client.Character character = Play(world, "eco-refresh", RefreshShopItems.Build((int)ShopType.Normal), RefreshShopItems.Build((int)ShopType.Normal),
                RefreshShopItems.Build((int)ShopType.Titan));

            Assert.Equal(80, character.Gem);
            Assert.Equal(1, character.VipShopResetTimes);
            Assert.Equal(0, character.Feat);
            Assert.Equal(1, character.TitanShopBuyTimes);
        }

        [Fact]
        public void ExchangingGemsForMoneyCountsTheDailyTimes()
        {
            World world = Start();
            Seed(world, "eco-exchange", 0, 100);
            int gained = 0;
            Action<int, int> onGained = (money, times) => gained += money;
            Client.Command.ExchangeMoneySucceed.OnExecute += onGained;
            try
            {
                // The first exchange of the day is free (Formulas.CalcCurrentExchangeMoneyCost(0));
                // VIP 0 has one, so the second is refused.
                Client.Character character = Play(world, "eco-exchange", RequestExchangeInfo.Build(ExchangeType.Money),
                    Exchange.Build(ExchangeType.Money), Exchange.Build(ExchangeType.Money));

                Assert.Equal(100, character.Gem);
                Assert.Equal(gained, character.Money);
                Assert.Equal(0, gained % Formulas.CalcCurrentExchangeMoneyGain());
                Assert.Equal(0, character.ExchangeMoneyRemainTimes);
            }
            finally
            {
                Client.Command.ExchangeMoneySucceed.OnExecute -= onGained;
            }
        }

        [Fact]
        public void AnExchangeItemTurnsIntoItsMoney()
        {
            World world = Start();
            Seed(world, "eco-item", 0, 0).Items[401] = 2;

            Client.Character character = Play(world, "eco-item", ItemExchange.Build(401));

            Assert.Equal(1, character.GetItemCount(401));
            Assert.Equal(5000, character.Money);
        }

        [Fact]
        public void StrengtheningEquipmentRaisesItsLevelAndTakesTheFormulasCost()
        {
            World world = Start();
            Seed(world, "eco-equip", 100000, 0);
            Client.Character character = Play(world, "eco-equip");
            Equipment weapon = character.GetEquipment(EquipmentType.Weapon);
            int cost = Formulas.CalcEquipmentStrengthenCost(1, EquipmentType.Weapon);

            character = Play(world, "eco-equip", StrengthenEquipment.Build(weapon.UID));

            Assert.Equal(2, character.GetEquipment(EquipmentType.Weapon).Level);
            Assert.Equal(100000 - cost, character.Money);
        }

        [Fact]
        public void OneKeyStrengthenStopsBelowTheCharacterLevel()
        {
            World world = Start();
            Seed(world, "eco-onekey", 1000000, 0);
            string uid = Play(world, "eco-onekey").GetEquipment(EquipmentType.Armour).UID;

            Client.Character character = Play(world, "eco-onekey", StrengthenEquipmentByOneKey.Build(uid));

            Assert.Equal(5, character.GetEquipment(EquipmentType.Armour).Level);
        }

        [Fact]
        public void UpgradingEquipmentQualityPaysItsMaterialsForTheNextQualitysRow()
        {
            World world = Start();
            Seed(world, "eco-upgrade", 1000, 0).Items[101] = 5;
            string uid = Play(world, "eco-upgrade").GetEquipment(EquipmentType.Weapon).UID;

            Client.Character character = Play(world, "eco-upgrade", UpgradeEquipmentQuality.Build(uid), UpgradeEquipmentQuality.Build(uid));

            // Quality 1 to 2: 100 money and two whetstones (EquipmentMatConsume Lv 1 at BaseCost). Quality 2 to 3
            // also asks for a fine whetstone, which is not held: refused, nothing taken.
            Equipment weapon = character.GetEquipment(EquipmentType.Weapon);
            Assert.Equal(1010, weapon.ID);
            Assert.Equal(2, weapon.QualityLv);
            Assert.Equal(900, character.Money);
            Assert.Equal(3, character.GetItemCount(101));
        }

        [Fact]
        public void ComposingTakesTheRecipesIngredients()
        {
            World world = Start();
            Seed(world, "eco-compose", 0, 0).Items[101] = 7;
            Client.Character character = Play(world, "eco-compose");

            character = Play(world, "eco-compose", ComposeItem.Build(102, 2), ComposeItem.Build(102, 1));

            // Two runs take six whetstones; a third run needs three more than the one left.
            Assert.Equal(1, character.GetItemCount(101));
            Assert.Equal(2, character.GetItemCount(102));
        }

        [Fact]
        public void TenConjuresGiveTenOutputsForTheTenCost()
        {
            World world = Start();
            Seed(world, "eco-conjure", 100, 0);
            List<ConjureOutputBase> outputs = null;
            Client.Character character = Play(world, "eco-conjure");
            character.OnTenConjureFinished += list => outputs = list;
            character.StartConjure(true);

            character = Play(world, "eco-conjure", TenCommonConjure.Build());

            Assert.Equal(10, outputs.Count);
            int money = outputs.Where(o => o.Type == ConjureOutputType.Money).Count() * 500;
            Assert.Equal(100 - 90 + money, character.Money);
            // Souls are held as the monster's SoulOfHeroMapping item, the other outputs as themselves.
            foreach (var held in outputs.OfType<ConjureOutputNotAttr>().GroupBy(o => o.Type == ConjureOutputType.SoulOfHero ? ItemCore.Instance.GetSoulOfHeroItemID(o.Id) : o.Id))
                Assert.Equal(held.Sum(o => o.Amount), character.GetItemCount(held.Key));
        }

        [Fact]
        public void OnlyTheFirstGemConjureOfTheDayIsFree()
        {
            World world = Start();
            Seed(world, "eco-gem", 0, 300);
            Assert.True(Play(world, "eco-gem").IsGemConjureFree);

            Client.Character character = Play(world, "eco-gem", GemConjure.Build(), GemConjure.Build());

            Assert.False(character.IsGemConjureFree);
            Assert.Equal(300 - ConjureCore.Instance.ConjureConfig.GemConjureCost, character.Gem);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BuyingVitalityCostsGemsOncePerVipAllowanceAndThePresentPaysOncePerWindow(bool open)
        {
            // The window is the table's: one from this hour for a day (listed a day earlier too, as the
            // server dates the hours from today, it stays the open one past midnight), or none (they last no time).
            int hour = DateTime.Now.Hour;
            string windows = open ? "[" + (hour - 24) + ", " + hour + "], \"PresentDelay\": 24" : "[12, 18], \"PresentDelay\": 0";
            World world = Start("{\"PresentVitality\": 60, \"RefreshPresentedTime\": " + windows + "}");
            Seed(world, "eco-vitality", 0, 60);
            int vitality = Play(world, "eco-vitality").Vitality;

            Client.Character character = Play(world, "eco-vitality", BuyVitality.Build(), BuyVitality.Build(), RecieveVitality.Build(), RecieveVitality.Build());

            Assert.Equal(60 - Formulas.CalcBuyVitalityCostGem(0), character.Gem);
            Assert.Equal(1, character.VipVitalityBuyTimes);
            // The open window pays once; outside one nothing. Either way the countdown runs to the next.
            Assert.Equal(vitality + 60 + (open ? 60 : 0), character.Vitality);
            Assert.False(character.CanRecieveVitality);
            Assert.True(character.RecieveVitalityDeltaTime > TimeSpan.Zero);
        }
    }
}
