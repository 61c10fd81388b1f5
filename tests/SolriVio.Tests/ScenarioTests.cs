/*
 * Tests drive a CombatScenarioPlayer from a queue-backed converter and record, as strings, the
 * events the player raises. Each test creates a new QueuedConverter before the player, fills its
 * list with actions, and pumps engine frames with EngineHost.RunFrame until the player has taken
 * them in. The tests then check the order of the recorded events and whether the result can be
 * shown early. Each test destroys its player and runs one more frame.
 */
using System.Collections.Generic;
using System.Threading;
using SolriVio.Base;
using SolriVio.Client.Olympus;
using UnityEngine;
using Xunit;

namespace SolriVio.Tests
{
    public class ScenarioTests
    {
        // Hands the player the actions converted so far, each once, as the game's converter does.
        private class QueuedConverter : CombatScenarioConverter
        {
            public readonly List<BaseAction> Converted = new List<BaseAction>();

            /// <summary>
            /// Sets the base class's instance field to this converter; each test makes a new one
            /// before its player.
            /// </summary>
            public QueuedConverter() { instance = this; }

            public override List<BaseAction> PeekConvertedCombatScenario()
            {
                // Copies the list and then clears it, so each action is returned once; a call with
                // nothing new added returns an empty list.
                var actions = new List<BaseAction>(Converted);
                Converted.Clear();
                return actions;
            }
        }

        /// <summary>
        /// Reads the arguments as key, value pairs: Data("action", "roundEnd", "roundCounter", 1)
        /// gives two entries. A repeated key keeps its last value, and an odd count throws at
        /// pairs[i + 1].
        /// </summary>
        private static Dictionary<string, object> Data(params object[] pairs)
        {
            var data = new Dictionary<string, object>();
            for (int i = 0; i < pairs.Length; i += 2)
                data[(string)pairs[i]] = pairs[i + 1];
            return data;
        }

        // A combat's actions: an attacker enters, a round ends, its rage changes, the attacker wins.
        private static CombatScenarioPlayer StartCombat(QueuedConverter converter, List<string> events)
        {
            var player = new GameObject("Battlefield").AddComponent<CombatScenarioPlayer>();
            player.ActorEnterBattlefield("A1", Data("surface", 1u, "name", "Hero", "camp", CampType.Attacker,
                "combatant", CombatantType.Character, "maxHp", 100, "hp", 100, "maxRage", 100, "rage", 0,
                "position", new float[] { -2, 0 }, "hallowPowerLv", 0, "starLevel", 1, "modelScale", 1f,
                "isBoss", false, "formation", 0));
            converter.Converted.Add(new ActionCombatRoundEnd(Data("action", "roundEnd", "roundCounter", 1), player));
            converter.Converted.Add(new ActionActorRageChanged(Data("action", "rageChanged", "source", "A1", "rageValue", 40), player));
            converter.Converted.Add(new ActionCombatEnd(Data("action", "combatEnd", "result", "AttackerWin"), player));
            // Handlers are attached before StartInit, so no event the player raises can be missed.
            player.CombatRoundEnded += round => events.Add("round " + round);
            player.ActorRageChanged += (uid, rage) => events.Add("rage " + uid + " " + rage);
            player.CombatEnded += result => events.Add("end " + result);

            player.StartInit();
            // Gives up after ten 0.02 s frames; a player that is still not ready fails the
            // caller's ReadyToPlay assertion.
            for (int frame = 0; frame < 10 && !player.ReadyToPlay; frame++)
                EngineHost.RunFrame(0.02f);
            return player;
        }

        [Fact]
        public void PlayerPlaysTheConvertedActionsInOrderAndReportsTheResult()
        {
            var converter = new QueuedConverter();
            var events = new List<string>();
            var player = StartCombat(converter, events);

            Assert.True(player.ReadyToPlay);
            // Loading alone raises no events; they only come once StartPlay is called.
            Assert.Empty(events);
            Assert.True(player.IsCombatResultGenerated());

            player.StartPlay();
            // The end action reports the result a second after it starts.
            for (int frame = 0; frame < 100 && !events.Contains("end AttackerWin"); frame++)
            {
                EngineHost.RunFrame(0.02f);
                player.CustomUpdate();
                // With 100 frames of 20 ms sleep each, about two seconds pass, twice the
                // one-second delay.
                Thread.Sleep(20);
            }

            Assert.Equal(new[] { "round 1", "rage A1 40", "end AttackerWin" }, events);
            // Unity finishes a Destroy at the end of a frame, so one more frame is run.
            Object.Destroy(player.gameObject);
            EngineHost.RunFrame(0.02f);
        }

        [Fact]
        public void ResultIsViewedInAdvanceOnlyOnceItHasArrived()
        {
            var converter = new QueuedConverter();
            var events = new List<string>();
            var player = new GameObject("Battlefield").AddComponent<CombatScenarioPlayer>();
            player.CombatEnded += result => events.Add("end " + result);
            converter.Converted.Add(new ActionCombatRoundEnd(Data("action", "roundEnd", "roundCounter", 1), player));
            player.StartInit();
            EngineHost.RunFrame(0.02f);

            // Only the round-end action has arrived so far, so nothing is reported yet.
            player.ViewCombatResultInAdvance();
            Assert.Empty(events);

            // The result is given as its integer value here, while StartCombat gives its name.
            converter.Converted.Add(new ActionCombatEnd(Data("action", "combatEnd", "result", (int)CombatResult.DefenserWin), player));
            EngineHost.RunFrame(0.02f);
            player.ViewCombatResultInAdvance();

            Assert.Equal(new[] { "end DefenserWin" }, events);
            Assert.False(player.IsPlaying());
            Object.Destroy(player.gameObject);
            EngineHost.RunFrame(0.02f);
        }
    }
}
