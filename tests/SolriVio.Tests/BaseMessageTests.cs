/*
 * Checks round trips through the shared message layer and config loading without any session.
 * Messages built with the Build helpers are framed by TestMessages.Frame and unpacked by
 * MessageCore. Each unpack gives back the message type and the values with the same runtime types.
 * Config JSON registered through TestConfig is read by ConfigManager into a Common object. A last
 * test checks one worked value of the strengthen cost formula.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;
using Xunit;

namespace SolriVio.Tests
{
    public class BaseMessageTests
    {
        [Fact]
        public void CharacterInfoUnpacksToTheValuesItWasBuiltWith()
        {
            // Set up again in each test, because xUnit runs the tests in no fixed order.
            MessageCore.Instance.Init();
            // 300 characters, more than a single byte can count.
            string longName = new string('n', 300);
            // Keys and values alternate; the unpacked dictionary must keep each value's runtime
            // type (int, uint, float, bool, int[]) for Assert.Equal to pass.
            byte[] built = CharacterInfo.Build("Name", longName, "Level", 12, "Surface", 7u,
                "Speed", 1.5f, "Potential", true, "Abilities", new int[] { 3, 5, 8 });

            Type type = null;
            object[] values = MessageCore.Instance.UnpackMessage(TestMessages.Frame(built), ref type);

            Assert.Equal(typeof(CharacterInfo), type);
            var info = (Dictionary<string, object>)values[0];
            Assert.Equal(longName, info["Name"]);
            Assert.Equal(12, info["Level"]);
            Assert.Equal(7u, info["Surface"]);
            Assert.Equal(1.5f, info["Speed"]);
            Assert.Equal(true, info["Potential"]);
            Assert.Equal(new int[] { 3, 5, 8 }, info["Abilities"]);
        }

        [Fact]
        public void RewardDictionariesSurviveTheRoundTrip()
        {
            MessageCore.Instance.Init();
            var props = new Dictionary<RewardType, int> { { RewardType.Money, 500 } };
            var items = new Dictionary<int, int> { { 1001, 2 }, { 1002, 1 } };
            // Two ints followed by a RewardType-keyed and an int-keyed dictionary; both must
            // compare equal after unpacking.
            byte[] built = CleanUpEliteMissionResult.Build(3, 2, props, items);

            Type type = null;
            object[] values = MessageCore.Instance.UnpackMessage(TestMessages.Frame(built), ref type);

            Assert.Equal(typeof(CleanUpEliteMissionResult), type);
            Assert.Equal(3, values[0]);
            Assert.Equal(2, values[1]);
            Assert.Equal(props, values[2]);
            Assert.Equal(items, values[3]);
        }

        [Fact]
        public void ConfigManagerFillsPrivateSettersFromJson()
        {
            // The JSON is registered before GetConfig, and the properties are filled even though
            // their setters are private; the list keeps its order 30, 10.
            TestConfig.Use("Common",
                "{\"MaxCharacterLevel\": 80, \"BossModelScale\": 1.25, \"CloseServerNoticeTimes\": [30, 10]}");
            var common = ConfigManager.Instance.GetConfig<SolriVio.Base.Config.Common>();

            Assert.Equal(80, common.MaxCharacterLevel);
            Assert.Equal(1.25f, common.BossModelScale);
            Assert.Equal(new List<int> { 30, 10 }, common.CloseServerNoticeTimes);
        }

        [Fact]
        public void StrengthenCostRoundsTheWeaponShareUpToHundreds()
        {
            // Level 0 reaches n = 1: 109*49 - 1451*7 + 5536 = 720; a weapon pays 22 %, 158.4, rounded up to 200.
            Assert.Equal(200, Formulas.CalcEquipmentStrengthenCost(0, EquipmentType.Weapon));
        }
    }
}
