/*
 * Runs the shared round-based combat with test fighters and reads every combat message back
 * through MessageCore as the client would. The constructor registers small skill, effect and
 * status tables before each test. Fighter fills a CombatActorPet from a Stats record. Battle
 * overrides the message sink and the round loop. Tests either run whole battles (rounds above 0)
 * or call Ready, which starts combat without running rounds; they then drive TryAction and
 * EndRound by hand. Damage expectations follow the K formula given below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolriVio.Base;
using SolriVio.Message;
using SolriVio.RoundCombat;
using Xunit;

namespace SolriVio.Tests
{
    public class RoundCombatTests
    {
        // Level 1 weakens defence by K = 0.0003789445571 + 248.4870497 + 129.9659327 = 378.45336;
        // a hit deals round(attack * K / (defence + K)), at least 1.
        const string Skills = @"[
  {""ID"": 9001, ""Name"": ""Strike"", ""Type"": ""Basic"", ""ApplyType"": ""Enemy"", ""Strategy"": ""NearFirst"", ""Range"": 1, ""AddRage"": 10, ""AddTargetRage"": 5, ""ComboAnimation"": ""strike""},
  {""ID"": 9002, ""Name"": ""Cleave"", ""Type"": ""Normal"", ""ApplyType"": ""Enemy"", ""Strategy"": ""NearFirst"", ""Range"": 2},
  {""ID"": 9003, ""Name"": ""Venom"", ""Type"": ""Normal"", ""ApplyType"": ""Enemy"", ""Strategy"": ""NearFirst"", ""Range"": 1},
  {""ID"": 9004, ""Name"": ""Stun"", ""Type"": ""Normal"", ""ApplyType"": ""Enemy"", ""Strategy"": ""NearFirst"", ""Range"": 1},
  {""ID"": 9011, ""Type"": ""Normal"", ""ApplyType"": ""Enemy"", ""Strategy"": ""NearFirst"", ""Range"": 3},
  {""ID"": 9012, ""Type"": ""Normal"", ""ApplyType"": ""Enemy"", ""Strategy"": ""LowHpFirst"", ""Range"": 3},
  {""ID"": 9013, ""Type"": ""Normal"", ""ApplyType"": ""Enemy"", ""Strategy"": ""WeakFirst"", ""Range"": 3},
  {""ID"": 9014, ""Type"": ""Normal"", ""ApplyType"": ""Enemy"", ""Strategy"": ""HighAtkFirst"", ""Range"": 3},
  {""ID"": 9015, ""Type"": ""Normal"", ""ApplyType"": ""Enemy"", ""Strategy"": ""HighDefFirst"", ""Range"": 3},
  {""ID"": 9016, ""Type"": ""Normal"", ""ApplyType"": ""Enemy"", ""Strategy"": ""FranticFirst"", ""Range"": 3},
  {""ID"": 9017, ""Type"": ""Normal"", ""ApplyType"": ""Enemy"", ""Strategy"": ""DebuffFirst"", ""Range"": 3},
  {""ID"": 9018, ""Type"": ""Normal"", ""ApplyType"": ""Ally"", ""Strategy"": ""LowHpFirst"", ""Range"": 1}
]";
        /// <summary>
        /// Cleave scales by 150 % and adds 30, Venom puts a two-round poison of 60, and Stun
        /// freezes for one round.
        /// </summary>
        const string SkillEffects = @"[
  {""ID"": 9001, ""SkillEffects"": [{""EffectType"": ""Damage""}]},
  {""ID"": 9002, ""SkillEffects"": [{""EffectType"": ""Damage"", ""AddtionPercent"": 150, ""FixedAddtion"": 30}]},
  {""ID"": 9003, ""SkillEffects"": [{""EffectType"": ""StatusTarget"", ""StatusName"": ""Poison"", ""Duration"": 2, ""EffectValue"": 60}]},
  {""ID"": 9004, ""SkillEffects"": [{""EffectType"": ""StatusTarget"", ""StatusName"": ""Freeze"", ""Duration"": 1}]}
]";
        /// <summary>
        /// Only Freeze forbids action, which is why a poisoned actor still acts and a frozen one
        /// does not.
        /// </summary>
        const string BuffStatus = @"[
  {""Name"": ""Poison"", ""Alias"": ""中毒"", ""StatusType"": 2, ""ForbidAction"": false},
  {""Name"": ""Freeze"", ""Alias"": ""眩晕"", ""StatusType"": 2, ""ForbidAction"": true}
]";

        /// <summary>
        /// xUnit builds a new instance per test, so the tables are registered again before each
        /// one; SkillOffsets is an empty list.
        /// </summary>
        public RoundCombatTests()
        {
            TestConfig.Use("Skills", Skills);
            TestConfig.Use("SkillEffects", SkillEffects);
            TestConfig.Use("BuffStatus", BuffStatus);
            TestConfig.Use("SkillOffsets", "[]");
            MessageCore.Instance.Init();
        }

        [Fact]
        public void TwoSidesFightUntilTheDefendersFallAndTheClientCanReadEveryMessage()
        {
            var a1 = new Fighter(CampType.Attacker, "A1", 1, -2, 0, new Stats { Attack = 300 });
            var a2 = new Fighter(CampType.Attacker, "A2", 2, -2, 2, new Stats { Attack = 200 });
            var d1 = new Fighter(CampType.Defender, "D1", 1, 2, 0, new Stats { Hp = 400 });
            var d2 = new Fighter(CampType.Defender, "D2", 2, 2, 2, new Stats { Hp = 250 });
            // The lists are given out of order, yet the expected messages have A1 before A2 and
            // attackers before defenders.
            var battle = new Battle(new List<CombatActor> { a2, a1 }, new List<CombatActor> { d2, d1 }, 20);
            CombatSummary summary = default(CombatSummary);
            battle.OnCombatFinished += s => summary = s;

            battle.StartCombat();

            // Round 1: A1 hits D1 (nearest) 300, A2 hits D2 200, D1 hits A1 100, D2 hits A2 100.
            // Round 2: A1 kills D1 (100 left), A2 kills D2 (50 left): the attackers win.
            Assert.True(battle.IsFinished);
            Assert.Equal(CombatResult.AttackerWin, summary.Result);
            Assert.Equal(2, summary.LastRound);
            Assert.Equal(0, summary.AttackerDeathCount);
            Assert.Equal(2, summary.DefenderDeathCount);
            // Only the Hp the defenders lost counts: in round 2 the hits of 300 and 200 meet just
            // 100 and 50, so 300 + 200 + 100 + 50 = 650.
            Assert.Equal(400 + 250, summary.TotalDamage);
            // D1 hits A1 once in round 1 for 100 and is dead before it acts in round 2.
            Assert.Equal(900, a1.Hp);
            // Two casts of +10 and one hit taken of +5.
            Assert.Equal(25, a1.Rage);

            Assert.DoesNotContain(battle.Messages, m => m.Type == null);
            Assert.Equal(typeof(CombatStart), battle.Messages[0].Type);
            Assert.Equal(new object[] { (int)RoundCombatType.Auto, (int)CombatSource.Mission }, battle.Messages[0].Values);
            var entered = battle.Messages.Where(m => m.Type == typeof(EnterBattlefield)).Select(m => m.Values).ToList();
            Assert.Equal(new[] { "A1", "A2", "D1", "D2" }, entered.Select(v => (string)v[0]));
            // The last two values are A1's InitialPos, and the 1000s come from the Stats default
            // Hp.
            Assert.Equal(new object[] { "A1", "A1", (int)CampType.Attacker, (int)CombatantType.Pet, false, 0u,
                1000, 1000, 0, 100, 0, 0, 1, new float[] { -2, 0 } }, entered[0]);
            var hits = battle.Messages.Where(m => m.Type == typeof(CombatAttack)).Select(m => m.Values)
                .Select(v => string.Format("{0}>{1}", v[0], string.Join(",", ((Dictionary<string, int>)v[2]).Select(p => p.Key + "=" + p.Value))));
            Assert.Equal(new[] { "A1>D1=300", "A2>D2=200", "D1>A1=100", "D2>A2=100", "A1>D1=300", "A2>D2=200" }, hits);
            Assert.Equal(typeof(CombatEnd), battle.Messages.Last().Type);
            Assert.Equal(new object[] { (int)CombatResult.AttackerWin }, battle.Messages.Last().Values);
        }

        [Fact]
        public void SurvivorsOnBothSidesAtTheLastRoundGiveTheDefendersTheWinOrADrawInTheArena()
        {
            foreach (var source in new[] { CombatSource.Mission, CombatSource.Arena })
            {
                var a = new Fighter(CampType.Attacker, "A", 1, -2, 0, new Stats());
                var d = new Fighter(CampType.Defender, "D", 1, 2, 0, new Stats());
                // Two rounds of 100 from each side leave both alive; 800 is what D keeps.
                var battle = new Battle(new List<CombatActor> { a }, new List<CombatActor> { d }, 2, source);
                battle.StartCombat();

                Assert.Equal(1000 - 2 * 100, d.Hp);
                var expected = source == CombatSource.Arena ? CombatResult.DrawGame : CombatResult.DefenserWin;
                Assert.Equal(new object[] { (int)expected }, battle.Messages.Last().Values);
            }
        }

        // Physical hits meet Defense, magic hits MagicDefense; attack never drops below 100; a hit
        // deals at least 1.
        [Theory]
        [InlineData(AttackType.PhysicalAttack, 1000, 100, 900, 791)]    // 1000 * 378.45 / 478.45 = 790.99
        [InlineData(AttackType.MagicAttack, 1000, 900, 100, 791)]
        [InlineData(AttackType.PhysicalAttack, 40, 0, 0, 100)]
        [InlineData(AttackType.PhysicalAttack, 100, 10000000, 0, 1)]    // 0.0038 rounds to 0
        public void DefenceWeakensAHit(AttackType type, int attack, int defense, int magicDefense, int expected)
        {
            var a = new Fighter(CampType.Attacker, "A", 1, -2, 1, new Stats { AttackType = type, Attack = attack });
            var d = new Fighter(CampType.Defender, "D", 1, 2, 1, new Stats { Defense = defense, MagicDefense = magicDefense });
            // Ready runs no rounds, so the single TryAction below is the only hit.
            var battle = Battle.Ready(a, d);

            Assert.True(a.TryAction());

            Assert.Equal(1000 - expected, d.Hp);
        }

        [Fact]
        public void ANormalSkillScalesByPercentSplitsOverItsRangeAndAddsItsFixedPart()
        {
            var a = new Fighter(CampType.Attacker, "A", 1, -2, 1, new Stats { Attack = 900, Basic = 9002 });
            var d1 = new Fighter(CampType.Defender, "D1", 1, 2, 1, new Stats());
            var d2 = new Fighter(CampType.Defender, "D2", 2, 2, 2, new Stats());
            var far = new Fighter(CampType.Defender, "D3", 3, 4, -2, new Stats());
            // Zero rounds: combat starts and actors are placed, but the cast is driven by hand
            // below.
            var battle = new Battle(new List<CombatActor> { a }, new List<CombatActor> { d1, d2, far }, 0);
            battle.StartCombat();

            a.TryAction();

            // 900 * 150 % = 1350, range 2 keeps 5/9: 750; the fixed 30 becomes 30 * 5 / 9 = 16.
            Assert.Equal(1000 - 766, d1.Hp);
            Assert.Equal(1000 - 766, d2.Hp);
            // D3 is outside the skill's reach and is untouched.
            Assert.Equal(1000, far.Hp);
        }

        // Rates come from 1e9 / (1e9 + 880), so an ability that may fire does fire. Block halves
        // and truncates, a critical hit multiplies before defence, a monster's hit is never blocked.
        [Theory]
        [InlineData("", "Block", CombatantType.Pet, 118, "CombatBlock")]           // 300 * K / (100 + K) = 237.30, halved
        [InlineData("", "Block", CombatantType.Monster, 237, null)]
        [InlineData("CriticalHit", "", CombatantType.Pet, 356, "CombatCriticalHit")] // 450 * K / (100 + K)
        public void AbilitiesChangeTheDamageOfAHit(string attackerAbility, string defenderAbility, CombatantType attackerType, int expected, string message)
        {
            // Rates of 1e9 go into crit, block and dodge alike, so the defender's Block and the
            // attacker's CriticalHit both fire whenever they are allowed.
            var a = new Fighter(CampType.Attacker, "A", 1, -2, 1, new Stats { Attack = 300, Type = attackerType, Abilities = attackerAbility, Rates = 1000000000 });
            var d = new Fighter(CampType.Defender, "D", 1, 2, 1, new Stats { Defense = 100, Abilities = defenderAbility, Rates = 1000000000 });
            var battle = Battle.Ready(a, d);

            a.TryAction();

            Assert.Equal(1000 - expected, d.Hp);
            var rolls = new[] { typeof(CombatBlock), typeof(CombatCriticalHit), typeof(CombatDodge) };
            var special = battle.Messages.Where(m => rolls.Contains(m.Type)).Select(m => m.Type.Name + ":" + m.Values[0]);
            // Exactly one roll message, naming D, or none when the monster's hit is not blocked.
            Assert.Equal(message == null ? new string[0] : new[] { message + ":D" }, special);
        }

        [Fact]
        public void ADodgedHitDealsNothingAndTheTargetStepsBackAndAside()
        {
            var a = new Fighter(CampType.Attacker, "A", 1, -2, 1, new Stats { Attack = 300 });
            var d = new Fighter(CampType.Defender, "D", 1, 2, 1, new Stats { Abilities = "Dodge", Rates = 1000000000 });
            var battle = Battle.Ready(a, d);

            a.TryAction();

            // Away from A by DodgeOffsetX 1, to its left by DodgeOffsetY 0.5: (2 + 1, 1 + 0.5).
            Assert.Equal(1000, d.Hp);
            Assert.Equal(3f, d.Position.X, 4);
            Assert.Equal(1.5f, d.Position.Y, 4);
            var dodge = battle.Messages.Single(m => m.Type == typeof(CombatDodge)).Values;
            Assert.Equal("D", dodge[0]);
            Assert.Equal(new float[] { 3f, 1.5f }, ((float[])dodge[1]).Select(f => (float)Math.Round(f, 4)));
            // The flag is false again once TryAction has returned.
            Assert.False(d.DodgeFlag);
        }

        [Fact]
        public void PoisonHurtsAtEachActionAndExpiresAfterItsRounds()
        {
            var a = new Fighter(CampType.Attacker, "A", 1, -2, 1, new Stats { Basic = 9003 });
            var d = new Fighter(CampType.Defender, "D", 1, 2, 1, new Stats { Defense = 100 });
            var battle = Battle.Ready(a, d);
            // 60 against defence 100: 60 * K / (100 + K) = 47.46.
            const int tick = 47;

            // A's basic skill 9003 puts Poison on D; the following checks show it listed as a
            // debuff and under All, but not as a buff.
            a.TryAction();
            Assert.Equal(new[] { "Poison" }, d.GetBuffNames(BuffType.Debuff));
            Assert.Empty(d.GetBuffNames(BuffType.Buff));
            Assert.Equal(new[] { "Poison" }, d.GetBuffNames(BuffType.All));

            d.TryAction();
            // EndRound counts the poison down from 2 to 1, and it still holds.
            battle.EndRound();
            Assert.True(d.CheckStatus("Poison"));
            d.TryAction();
            battle.EndRound();
            // The second EndRound takes it to 0 and removes it, so the third action costs nothing.
            Assert.False(d.CheckStatus("Poison"));
            d.TryAction();

            Assert.Equal(1000 - 2 * tick, d.Hp);
            Assert.Equal(new[] { 2, 1, 0 }, battle.Messages.Where(m => m.Type == typeof(CombatStatusInfoUpdated)).Select(m => (int)m.Values[2]));
            // Filtered by the value, since D's own basic attacks also produce damage messages, of
            // 100 against A.
            Assert.Equal(2, battle.Messages.Count(m => m.Type == typeof(ReceiveDamage) && (int)m.Values[1] == tick));
        }

        [Fact]
        public void AFrozenActorCannotActUntilTheFreezeExpires()
        {
            var a = new Fighter(CampType.Attacker, "A", 1, -2, 1, new Stats { Basic = 9004 });
            var d = new Fighter(CampType.Defender, "D", 1, 2, 1, new Stats());
            var battle = Battle.Ready(a, d);

            a.TryAction();
            // Freeze forbids action, so D's turn is refused until EndRound ends the one-round
            // freeze.
            Assert.False(d.TryAction());
            battle.EndRound();
            Assert.True(d.TryAction());
            // Once free, D's basic hit deals A the full 100 (no defence).
            Assert.Equal(1000 - 100, a.Hp);
        }

        // D1, D2, D3 stand at squared distances 20, 29 and 16 from A; D1 carries a debuff.
        [Theory]
        [InlineData(9011, "D3 D1 D2")]  // nearest
        [InlineData(9012, "D1 D2 D3")]  // Hp 300, 400, 500
        [InlineData(9013, "D2 D1 D3")]  // Hp share 0.2, 0.3, 0.83
        [InlineData(9014, "D2 D3 D1")]  // attack 400, 200, 100
        [InlineData(9015, "D1 D3 D2")]  // the greater defence: 50, 40 (magic), 30
        [InlineData(9016, "D3 D2 D1")]  // rage 30, 20, 10
        [InlineData(9017, "D1 D3 D2")]  // debuffed first, then nearest
        [InlineData(9018, "A")]         // allies, the caster included: Hp 350 before 450
        public void ASkillPicksItsTargetsByItsStrategy(int skillID, string expected)
        {
            var a = new Fighter(CampType.Attacker, "A", 1, -2, 0, new Stats { Hp = 350 });
            var a2 = new Fighter(CampType.Attacker, "A2", 2, -2, 2, new Stats { Hp = 450 });
            var d1 = new Fighter(CampType.Defender, "D1", 1, 2, 2, new Stats { Hp = 300, MaxHp = 1000, Attack = 100, Defense = 50, Rage = 10 });
            var d2 = new Fighter(CampType.Defender, "D2", 2, 3, -2, new Stats { Hp = 400, MaxHp = 2000, Attack = 400, Defense = 30, Rage = 20 });
            var d3 = new Fighter(CampType.Defender, "D3", 3, 2, 0, new Stats { Hp = 500, MaxHp = 600, Attack = 200, Defense = 10, MagicDefense = 40, Rage = 30 });
            // StartCombat with zero rounds places the fighters without any action, so the Hp, rage
            // and poison set here are what the strategies read.
            new Battle(new List<CombatActor> { a, a2 }, new List<CombatActor> { d1, d2, d3 }, 0).StartCombat();
            // Poison on D1 only, so the debuff strategy puts it first.
            d1.ApplyStatus("Poison", new Dictionary<string, object> { { "StatusName", "Poison" }, { "Duration", 2 } });

            var targets = SkillStrategyHelper.ChooseCastTargets(a, skillID);

            // Range 3 lists all three defenders, while the ally skill's Range 1 keeps only the
            // lowest-Hp ally.
            Assert.Equal(expected, string.Join(" ", targets.Select(t => t.UID)));
        }

        internal class Stats
        {
            /// <summary>
            /// MaxHp 0 means full health (see the Fighter constructor); Rates feeds crit, block and
            /// dodge together; Basic 9001 is Strike.
            /// </summary>
            public int Hp = 1000, MaxHp, Attack = 100, Defense, MagicDefense, Rage, Rates, Basic = 9001;
            public AttackType AttackType = AttackType.PhysicalAttack;
            public CombatantType Type = CombatantType.Pet;
            public string Abilities = "";
        }

        // Filled the way the client's actors fill themselves from a pet or a monster.
        internal class Fighter : CombatActorPet
        {
            public Fighter(CampType camp, string uid, int formation, float x, float y, Stats s) : base(camp)
            {
                CombatantType = s.Type;
                UID = uid;
                Name = uid;
                Level = 1;
                // A MaxHp given in Stats lets an actor start wounded: D1 has 300 of 1000.
                BaseHp = s.MaxHp > 0 ? s.MaxHp : s.Hp;
                MaxHp = BaseHp;
                Hp = s.Hp;
                MaxRage = 100;
                Rage = s.Rage;
                BaseAttack = s.Attack;
                BaseDefense = s.Defense;
                BaseMagicDefense = s.MagicDefense;
                BaseCriticalHit = s.Rates;
                BaseBlock = s.Rates;
                BaseDodge = s.Rates;
                CriticalHitDamage = 1.5f;
                AttackType = s.AttackType;
                ModelRadius = 0.5f;
                MaxAttackRange = 5;
                DodgeOffsetX = 1;
                DodgeOffsetY = 0.5f;
                BasicSkill = s.Basic;
                NormalSkills = new Dictionary<int, int>();
                UniqueSkills = new Dictionary<int, int>();
                PassiveSkills = new Dictionary<int, int>();
                DefaultUniqueSkill = new List<int>();
                // One ability name or none.
                Abilities = s.Abilities.Length > 0 ? new[] { s.Abilities } : new string[0];
                FormationIndex = formation;
                InitialPos = new PointF(x, y);
                Speed = 10;
            }
        }

        // Runs rounds as the client's combat does and reads each message back as the client
        // does (four header bytes ahead of the code). With no rounds to run it only sets the field.
        internal class Battle : SolriVio.RoundCombat.RoundCombat
        {
            /// <summary>
            /// Each message the combat sent, unpacked into its type and values in the order sent.
            /// </summary>
            public readonly List<(Type Type, object[] Values)> Messages = new List<(Type, object[])>();
            private readonly int roundsToRun;

            public Battle(List<CombatActor> attackers, List<CombatActor> defenders, int rounds, CombatSource source = CombatSource.Mission)
                : base(attackers, defenders, source, 10, 6)
            {
                roundsToRun = rounds;
            }

            public static Battle Ready(CombatActor attacker, CombatActor defender)
            {
                var battle = new Battle(new List<CombatActor> { attacker }, new List<CombatActor> { defender }, 0);
                battle.StartCombat();
                return battle;
            }

            /// <summary>
            /// Shows up as the first value of CombatStart.
            /// </summary>
            public override RoundCombatType CombatType { get { return RoundCombatType.Auto; } }

            /// <summary>
            /// -1 for every actor: no unique skill is ever requested.
            /// </summary>
            public override int GetInputUniqueSkillID(string actorUID) { return -1; }

            public override void SendCombatMessageToClient(byte[] message)
            {
                Type type = null;
                // The unpack also stores a null type, which the first test rules out for every
                // message.
                object[] values = MessageCore.Instance.UnpackMessage(TestMessages.Frame(message), ref type);
                Messages.Add((type, values));
            }

            /// <summary>
            /// Lets a test end a round between hand-driven actions; statuses count down here.
            /// </summary>
            public void EndRound()
            {
                didRoundEnded(++roundCounter);
            }

            /// <summary>
            /// Left empty, so rebuildRoundActorList's order is the only order in which actors act.
            /// </summary>
            protected override void adjustRoundActorList() { }

            /// <summary>
            /// Runs whole rounds up to roundsToRun and stops right after the action that ends the
            /// fight. Otherwise each round ends with didRoundEnded and a RoundEnd message. With
            /// zero rounds nothing runs and the combat stays open.
            /// </summary>
            protected override void ExecuteRound()
            {
                while (roundCounter < roundsToRun)
                {
                    didRoundStarted(++roundCounter);
                    foreach (CombatActor actor in rebuildRoundActorList())
                    {
                        actor.TryAction();
                        if (IsCombatFinish())
                        {
                            didCombatFinished();
                            return;
                        }
                    }
                    didRoundEnded(roundCounter);
                    SendCombatMessageToClient(RoundEnd.Build(roundCounter));
                }
                // Reached when both sides survive the last round; didCombatFinished then sends the
                // defender win, or a draw in the arena, as the survivors test shows.
                if (roundsToRun > 0)
                {
                    didCombatFinished();
                }
            }
        }
    }
}
