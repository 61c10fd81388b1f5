// Part of the plain stand-in for the game's server: the player-against-player jobs (arena, trial site,
// sanctuary, slaves). Opponents are the other characters of the World. Their combats are
// server-driven: the project's own RoundCombat (004) runs between the two characters, their stats
// from the CharacterInitAttrs/CharacterGrowthFactors rows and skills from CharacterSkills, and
// every combat message it produces goes to the client as it is built.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using SolriVio.Base;
using SolriVio.Message;
using SolriVio.RoundCombat;

namespace SolriVio.GameServer
{
    public partial class CharacterState
    {
        public int ArenaRanking;
        public int SanctuaryRanking;
        public int ArenaChallenges;
        public int SanctuaryChallenges;
        public int TrialSiteChallenges;
        /// <summary>Arena challenges bought, arena wins in a row and the exploit they brought.</summary>
        public int ArenaChallengesBought, ArenaWinningStreak, Exploit;
        /// <summary>The end of the arena cooling a lost challenge starts, and when the arena ranking reward was last taken.</summary>
        public DateTime ArenaCoolingEnd, ArenaRewardTaken;
        /// <summary>Guard formations by kind ("pvp", "slave:UID", "sanctuary-guard:round", "sanctuary:round").</summary>
        public Dictionary<string, Dictionary<string, int>> Formations = new Dictionary<string, Dictionary<string, int>>();
        public int SanctuaryPoint;
        /// <summary>The ranking reward's points counted so far, and when they were last counted.</summary>
        public double SanctuaryRankPoints;
        public DateTime SanctuaryRankPointsSince;
        public CharacterState SanctuaryOpponent;
        public int[] SanctuaryRounds;
        /// <summary>Slaves by cage index (UIDs), and the money each has brought.</summary>
        public string[] Slaves = new string[3];
        public int[] SlaveMoney = new int[3];
        public int[] SlaveServicePeriods = new int[3];
        public DateTime[] SlaveSince = new DateTime[3];
        public CharacterState Owner;
        public List<string> CandidateSlaves = new List<string>();
        public List<string> RobSlaves = new List<string>();
        /// <summary>Energy for robbing slaves; -1 until first asked, then Slave.MaxEnergy.</summary>
        public int Energy = -1;
        public List<string> ChallengeOpponents = new List<string>();
        public List<string> DefeatedOpponents = new List<string>();
    }

    public partial class GameSession
    {
        /// <summary>Up to count other characters, taken from a random place in the World's list.</summary>
        private List<CharacterState> pickOpponents(int count, Func<CharacterState, bool> fits)
        {
            List<CharacterState> all = world.Characters.Where(c => c != Character && fits(c)).ToList();
            int start = all.Count == 0 ? 0 : random.Next(all.Count);
            return all.Skip(start).Concat(all.Take(start)).Take(count).ToList();
        }

        private CharacterState byUID(string uid)
        {
            return world.Characters.FirstOrDefault(c => c.UID == uid);
        }

        /// <summary>Arena and sanctuary rankings: the next free place, given by the arena's guard or when first seen in the sanctuary.</summary>
        private int rank(CharacterState c, bool sanctuary)
        {
            if (sanctuary ? c.SanctuaryRanking == 0 : c.ArenaRanking == 0)
            {
                int next = world.Characters.Max(o => sanctuary ? o.SanctuaryRanking : o.ArenaRanking) + 1;
                if (sanctuary) c.SanctuaryRanking = next; else c.ArenaRanking = next;
            }
            return sanctuary ? c.SanctuaryRanking : c.ArenaRanking;
        }

        /// <summary>TotalHp, TotalAtk, TotalDef, TotalSpeed, TotalMagicDef: the role's init row plus its growth per level.</summary>
        private int[] totals(CharacterState c)
        {
            string[] names = { "HP", "Attack", "Defense", "Speed", "MagicDef" };
            int[] result = new int[names.Length];
            foreach (JsonElement row in world.Configs.Rows("CharacterInitAttrs").Where(r => GameConfigs.Int(r, "Role", -1) == (int)c.Role).Take(1))
                for (int i = 0; i < names.Length; i++) result[i] = GameConfigs.Int(row, names[i], 0);
            foreach (JsonElement row in world.Configs.Rows("CharacterGrowthFactors").Where(r => GameConfigs.Int(r, "Role", -1) == (int)c.Role).Take(1))
                for (int i = 0; i < names.Length; i++) result[i] += GameConfigs.Int(row, names[i] + "Factor", 0) * (c.Level - 1);
            return result;
        }

        private int force(CharacterState c)
        {
            return ServerFighter.ForceOf(totals(c));
        }

        /// <summary>The fields an opponent's info carries (PVPOpponentInfo, TitanOpponentInfo).</summary>
        private object[] opponentFields(CharacterState opponent)
        {
            int[] t = totals(opponent);
            return new object[] { "UID", opponent.UID, "Name", opponent.Name, "Level", opponent.Level, "TotalHp", t[0],
                "TotalAtk", t[1], "TotalDef", t[2], "TotalSpeed", t[3], "TotalMagicDef", t[4], "Surface", opponent.Surface };
        }

        /// <summary>RequestPVPOppoentInfo(uid, source): the opponent's fields and formation (alone in cell 2, front middle: cells count from 1), then the end mark.</summary>
        private void onRequestPVPOppoentInfo(object[] args)
        {
            CharacterState opponent = byUID((string)args[0]);
            if (Character == null || opponent == null) return;
            // A slave is fought for against the one who holds it.
            if (((CombatSource)args[1] == CombatSource.Slave || (CombatSource)args[1] == CombatSource.SlaveRob) && opponent.Owner != null) opponent = opponent.Owner;
            Send(PVPOpponentInfo.Build(opponentFields(opponent).Concat(new object[] { "Force", force(opponent) }).ToArray()));
            // A sanctuary match has three rounds, each against a formation of its own.
            for (int round = 0; round < ((CombatSource)args[1] == CombatSource.Sanctuary ? 3 : 1); round++)
                Send(PVPOpponentFormationInfo.Build(round, new Dictionary<string, int> { { opponent.UID, 2 } }));
            Send(PVPOppoentInfoEnd.Build());
            trace("PVPOpponentInfo, PVPOpponentFormationInfo, PVPOppoentInfoEnd", opponent.Name + " for " + args[1]);
        }

        /// <summary>Runs the combat between the character (attacker) and the opponent; true when the attacker wins.</summary>
        private bool fight(CharacterState opponent, CombatSource source)
        {
            return fight(fighter(opponent, CampType.Defender), source);
        }

        private bool fight(CombatActor defender, CombatSource source)
        {
            foreach (string table in new[] { "Common", "Skills", "SkillEffects", "BuffStatus", "SkillOffsets", "AuraSkillEffects" })
            {
                if (ConfigManager.Instance.GetConfig(table) == null)
                {
                    string text = string.Join(",", world.Configs.Rows(table).Select(r => r.GetRawText()));
                    ConfigManager.Instance.CacheConfigContent(table, table == "Common" ? (text.Length > 0 ? text : "{}") : "[" + text + "]");
                }
            }
            float width = 20, height = 10;
            foreach (JsonElement row in world.Configs.Rows("Battlefields").Take(1))
            {
                width = (float)row.GetProperty("Width").GetDouble();
                height = (float)row.GetProperty("Height").GetDouble();
            }
            int maxRound = world.Configs.Rows("CombatMaxRound").Where(r => GameConfigs.Int(r, "CombatSource", -1) == (int)source)
                .Select(r => GameConfigs.Int(r, "MaxRound", 100)).DefaultIfEmpty(100).First();
            var attackers = new List<CombatActor> { fighter(Character, CampType.Attacker) };
            var defenders = new List<CombatActor> { defender };
            // The two sides' forces, which the force comparison panel shows after the combat.
            Send(NoticeTeamForce.Build(CombatActor.GetTeamForce(attackers), CombatActor.GetTeamForce(defenders)));
            var combat = new ServerCombat(attackers, defenders, source, width, height, maxRound, Send);
            CombatResult result = CombatResult.DrawGame;
            combat.OnCombatFinished += summary => result = summary.Result;
            combat.StartCombat();
            trace("combat " + source, Character.Name + " against " + defender.Name + ": " + result);
            return result == CombatResult.AttackerWin;
        }

        private CombatActor fighter(CharacterState c, CampType camp)
        {
            int[] t = totals(c);
            JsonElement? skills = world.Configs.Rows("CharacterSkills").Where(r => GameConfigs.Int(r, "Role", -1) == (int)c.Role).Cast<JsonElement?>().FirstOrDefault();
            float x = camp == CampType.Attacker ? -3 : 3;
            foreach (JsonElement row in world.Configs.Rows("FormationPositions").Where(r => GameConfigs.Int(r, "CampType", -1) == (int)camp && GameConfigs.Int(r, "Index", -1) == 1))
                x = (float)row.GetProperty("PosX").GetDouble();
            return new ServerFighter(c.UID, c.Name, c.Level, c.Surface, camp, t, skills, x);
        }

        /// <summary>The arena's guard: the first Monsters row, its MonsterInitAttrs row and growth per level.</summary>
        private CombatActor guard()
        {
            foreach (JsonElement monster in world.Configs.Rows("Monsters").Take(1))
            {
                int id = GameConfigs.Int(monster, "ID", 0), level = GameConfigs.Int(monster, "Level", 1);
                string[] names = { "HP", "Attack", "Defense", "Speed", "MagicDef" };
                int[] t = new int[names.Length];
                foreach (JsonElement row in world.Configs.Rows("MonsterInitAttrs").Where(r => GameConfigs.Int(r, "ID", -1) == id).Take(1))
                    for (int i = 0; i < names.Length; i++) t[i] = GameConfigs.Int(row, names[i], 0);
                return new ServerFighter("G" + id, GameConfigs.Str(monster, "Name"), level, 0, CampType.Defender, t, monster, 3);
            }
            return null;
        }

        private int opponentNum(string table)
        {
            return world.Configs.Value(table, "OpponentNum", 3);
        }

        // ---- Arena ----

        /// <summary>A lost arena challenge cools the arena down for this long: the stand-in's own (no table or formula of the project holds it).</summary>
        private const int ArenaCoolingSeconds = 600;

        /// <summary>
        /// The arena fields its screen reads: ranking, challenges left and the gems one more costs, the
        /// cooling left (milliseconds), the ranking reward (the ranking held; taken once a day) and the wins in a row.
        /// </summary>
        private void sendArenaInfo()
        {
            double cooling = Math.Max(0, (Character.ArenaCoolingEnd - DateTime.Now).TotalMilliseconds);
            Send(SolriVio.Message.CharacterInfo.Build("Ranking", Character.ArenaRanking, "ArenaChallengeTimes",
                world.Configs.Value("Arena", "MaxChallengeTimes", 5) - Character.ArenaChallenges, "BuyArenaChallengeTimeNeedGem",
                arenaChallengePrice(), "ArenaCoolingDuration", (float)cooling, "IsInArenaCooling", cooling > 0,
                "RankingForReward", Character.ArenaRanking, "IsArenaRankRewardRecieved", DateTime.Now < Character.ArenaRewardTaken.AddDays(1),
                "ArenaWinningStreak", Character.ArenaWinningStreak));
        }

        /// <summary>
        /// The gems one more challenge costs (the Arena row, as Config/Arena.cs describes it): BuyChallengeTimeCost
        /// first, AddGem more for each one bought, no more than BuyChallengeTimeMaxCost.
        /// </summary>
        private int arenaChallengePrice()
        {
            return Math.Min(world.Configs.Value("Arena", "BuyChallengeTimeCost", 0) + world.Configs.Value("Arena", "AddGem", 0) * Character.ArenaChallengesBought,
                world.Configs.Value("Arena", "BuyChallengeTimeMaxCost", int.MaxValue));
        }

        private void onRequestArenaGuard(object[] args)
        {
            CombatActor g = guard();
            if (Character == null || g == null) return;
            if (Character.ArenaRanking > 0)
            {
                // Rankings are not in the login fields: one already won is told, with its opponents, instead of the guard.
                onRefreshArenaOpponents(args);
                return;
            }
            sendArenaInfo();
            Send(ArenaGuardInfo.Build(int.Parse(g.UID.Substring(1)), g.Level, g.Force));
        }

        /// <summary>ChallengeArenaGuard: a character with no ranking fights the guard; a win gives it the next ranking.</summary>
        private void onChallengeArenaGuard(object[] args)
        {
            CombatActor g = guard();
            if (Character == null || g == null || Character.ArenaRanking > 0) return;
            if (fight(g, CombatSource.Arena)) Send(SolriVio.Message.CharacterInfo.Build("Ranking", rank(Character, false)));
        }

        /// <summary>RefreshArenaOpponents: the ranking, then the ranked characters just above (or below) it.</summary>
        private void onRefreshArenaOpponents(object[] args)
        {
            if (Character == null || Character.ArenaRanking == 0) return;
            int mine = Character.ArenaRanking;
            List<CharacterState> opponents = world.Characters.Where(c => c != Character && c.ArenaRanking > 0).OrderBy(c => Math.Abs(c.ArenaRanking - mine + 1))
                .Take(opponentNum("Arena")).OrderBy(c => c.ArenaRanking).ToList();
            sendArenaInfo();
            Send(ResetArenaOpponents.Build());
            for (int i = 0; i < opponents.Count; i++)
            {
                CharacterState o = opponents[i];
                Send(ArenaOpponentInfo.Build(i, o.UID, (int)o.Role, o.Name, o.Level, force(o), o.ArenaRanking, o.Surface));
            }
            trace("ResetArenaOpponents, ArenaOpponentInfo", opponents.Count + " opponents");
        }

        /// <summary>
        /// ArenaChallengeStart(uid, selfRanking, opponentRanking): the combat; a win over a better ranking swaps
        /// the two, a loss starts the cooling and ends the wins in a row. The row's winning-streak rewards are paid
        /// Formulas.CalcArenaWinningStreakRewardTimes times (none below three wins in a row). None is taken while
        /// cooling or with no challenges left.
        /// </summary>
        private void onArenaChallengeStart(object[] args)
        {
            CharacterState opponent = byUID((string)args[0]);
            if (Character == null || opponent == null || Character.ArenaRanking == 0) return;
            if (Character.ArenaChallenges >= world.Configs.Value("Arena", "MaxChallengeTimes", 5) || DateTime.Now < Character.ArenaCoolingEnd)
            {
                Send(ArenaChallengeInvalid.Build(0));
                return;
            }
            Character.ArenaChallenges++;
            int mine = rank(Character, false), theirs = rank(opponent, false);
            bool won = fight(opponent, CombatSource.Arena);
            if (won && theirs < mine)
            {
                Character.ArenaRanking = theirs;
                opponent.ArenaRanking = mine;
            }
            if (!won) Character.ArenaCoolingEnd = DateTime.Now.AddSeconds(ArenaCoolingSeconds);
            Character.ArenaWinningStreak = won ? Character.ArenaWinningStreak + 1 : 0;
            int times = Formulas.CalcArenaWinningStreakRewardTimes(Character.ArenaWinningStreak);
            Dictionary<RewardType, int> reward = new[] { RewardType.Gem, RewardType.Money, RewardType.Honor, RewardType.Exploit }.Where(t => times > 0)
                .ToDictionary(t => t, t => world.Configs.Value("Arena", "WinningStreakInitReward" + t, 0) * times);
            give(reward);
            Send(ArenaReward.Build(reward));
            sendArenaInfo();
        }

        /// <summary>ArenaCoolingDelay(seconds): after a lost combat the client reports the seconds it played; the cooling starts that much later.</summary>
        private void onArenaCoolingDelay(object[] args)
        {
            if (Character == null || DateTime.Now >= Character.ArenaCoolingEnd) return;
            Character.ArenaCoolingEnd = Character.ArenaCoolingEnd.AddSeconds((int)args[0]);
            Send(ArenaCoolingDelay.Build((int)args[0]));
        }

        // ---- Trial site ----

        private void onRequestChallengeOpponents(object[] args)
        {
            if (Character == null) return;
            Character.ChallengeOpponents.RemoveAll(uid => byUID(uid) == null);
            if (Character.ChallengeOpponents.All(Character.DefeatedOpponents.Contains))
            {
                Character.DefeatedOpponents.Clear();
                Character.ChallengeOpponents = pickOpponents(opponentNum("TrialSite"), c => true).Select(c => c.UID).ToList();
            }
            Send(ResetChallengeOpponents.Build());
            for (int i = 0; i < Character.ChallengeOpponents.Count; i++)
            {
                CharacterState o = byUID(Character.ChallengeOpponents[i]);
                Send(ChallengeOpponentInfo.Build(i, o.UID, (int)o.Role, o.Name, o.Level, force(o), o.Surface));
            }
            foreach (string uid in Character.DefeatedOpponents) Send(ChallengeSucceeded.Build(uid));
            sendTrialSiteChallengeTimes();
            trace("ResetChallengeOpponents, ChallengeOpponentInfo", Character.ChallengeOpponents.Count + " opponents");
        }

        /// <summary>The challenges left today (TrialSite.MaxChallengeTimes a day), which the client checks before a challenge.</summary>
        private void sendTrialSiteChallengeTimes()
        {
            Send(SolriVio.Message.CharacterInfo.Build("ChallengeTimes", world.Configs.Value("TrialSite", "MaxChallengeTimes", 5) - Character.TrialSiteChallenges));
        }

        /// <summary>RefreshChallengeOpponents: new opponents for the money the TrialSite table asks.</summary>
        private void onRefreshChallengeOpponents(object[] args)
        {
            if (Character == null) return;
            int cost = world.Configs.Value("TrialSite", "RefreshOpponentsMoney", 0);
            if (Character.Money >= cost)
            {
                Character.Money -= cost;
                Character.ChallengeOpponents.Clear();
                Send(SolriVio.Message.CharacterInfo.Build("Money", Character.Money));
            }
            onRequestChallengeOpponents(args);
        }

        /// <summary>
        /// ChallengeStart(uid): the combat, which counts for the trial-site daily task; won or lost it pays
        /// Formulas.CalcTrialSiteReward of the opponent's level in blue soul (what the client's ChallengeReward
        /// carries, Character.DoChallengeReward); a win marks the opponent defeated; with all defeated the client
        /// is told to refresh the list.
        /// </summary>
        private void onChallengeStart(object[] args)
        {
            CharacterState opponent = byUID((string)args[0]);
            if (Character == null || opponent == null || !Character.ChallengeOpponents.Contains(opponent.UID)
                || Character.DefeatedOpponents.Contains(opponent.UID)
                || Character.TrialSiteChallenges >= world.Configs.Value("TrialSite", "MaxChallengeTimes", 5)) return;
            Character.TrialSiteChallenges++;
            CountDailyTask(DailyTaskType.ChallengeTrialSiteTimes);
            sendTrialSiteChallengeTimes();
            bool won = fight(opponent, CombatSource.TrialSite);
            int blueSoul = Formulas.CalcTrialSiteReward(opponent.Level, won);
            give(new Dictionary<RewardType, int> { { RewardType.BlueSoul, blueSoul } });
            Send(ChallengeReward.Build(blueSoul));
            if (!won) return;
            Character.DefeatedOpponents.Add(opponent.UID);
            Send(ChallengeSucceeded.Build(opponent.UID));
            if (Character.DefeatedOpponents.Count == Character.ChallengeOpponents.Count) Send(ShouldRefreshChallengeOpponents.Build());
        }

        // ---- Sanctuary ----

        private void onOpenSanctuarySystem(object[] args)
        {
            if (Character == null) return;
            Send(SolriVio.Message.CharacterInfo.Build("SanctuaryRanking", rank(Character, true), "SanctuaryChallengeTimes",
                world.Configs.Value("Sanctuary", "MaxChallengeTimes", 5) - Character.SanctuaryChallenges, "SanctuaryPoint", Character.SanctuaryPoint));
            Send(OpenSanctuarySystem.Build());
        }

        private void onRefreshSanctuaryOpponents(object[] args)
        {
            if (Character == null) return;
            int mine = rank(Character, true);
            List<CharacterState> opponents = world.Characters.Where(c => c != Character).OrderBy(c => Math.Abs(rank(c, true) - mine + 1))
                .Take(opponentNum("Sanctuary")).OrderBy(c => c.SanctuaryRanking).ToList();
            Send(ResetSanctuaryOpponents.Build());
            for (int i = 0; i < opponents.Count; i++)
            {
                CharacterState o = opponents[i];
                Send(SanctuaryOpponentInfo.Build(i, o.UID, (int)o.Role, o.Name, o.Level, force(o), o.SanctuaryRanking, o.Surface));
            }
            trace("ResetSanctuaryOpponents, SanctuaryOpponentInfo", opponents.Count + " opponents");
        }

        /// <summary>
        /// SanctuaryChallengeStart(uid, selfRanking, opponentRanking): a best-of-three match begins;
        /// the client asks for each round's combat with RequestSanctuaryCombat.
        /// </summary>
        private void onSanctuaryChallengeStart(object[] args)
        {
            CharacterState opponent = byUID((string)args[0]);
            if (Character == null || opponent == null || Character.SanctuaryChallenges >= world.Configs.Value("Sanctuary", "MaxChallengeTimes", 5))
            {
                Send(SanctuaryChallengeInvalid.Build(0));
                return;
            }
            Character.SanctuaryChallenges++;
            Character.SanctuaryOpponent = opponent;
            Character.SanctuaryRounds = new[] { -1, -1, -1 };
            Send(SanctuaryRoundInfo.Build(Character.SanctuaryRounds, 0));
            Send(CanRequestSanctuaryCombat.Build());
        }

        /// <summary>
        /// RequestSanctuaryCombat: the next round's combat (1 won, 0 lost). Two won or two lost
        /// ends the match: a win takes a better ranking (both rankings' points counted up to then) and scores a point.
        /// </summary>
        private void onRequestSanctuaryCombat(object[] args)
        {
            CharacterState opponent = Character == null ? null : Character.SanctuaryOpponent;
            if (opponent == null) return;
            int round = Array.IndexOf(Character.SanctuaryRounds, -1);
            Character.SanctuaryRounds[round] = fight(opponent, CombatSource.Sanctuary) ? 1 : 0;
            Send(SanctuaryRoundInfo.Build(Character.SanctuaryRounds, round + 1));
            int wins = Character.SanctuaryRounds.Count(r => r == 1), losses = Character.SanctuaryRounds.Count(r => r == 0);
            if (wins < 2 && losses < 2) return;
            Character.SanctuaryOpponent = null;
            int mine = rank(Character, true), theirs = rank(opponent, true);
            if (wins >= 2 && theirs < mine)
            {
                sanctuaryRankPoints(Character);
                sanctuaryRankPoints(opponent);
                Character.SanctuaryRanking = theirs;
                opponent.SanctuaryRanking = mine;
            }
            if (wins >= 2) Character.SanctuaryPoint++;
            Dictionary<RewardType, int> reward = new Dictionary<RewardType, int> { { RewardType.Honor, wins >= 2 ? 1 : 0 } };
            give(reward);
            Send(SanctuaryReward.Build(reward));
            Send(SolriVio.Message.CharacterInfo.Build("SanctuaryRanking", Character.SanctuaryRanking, "SanctuaryPoint", Character.SanctuaryPoint,
                "SanctuaryChallengeTimes", world.Configs.Value("Sanctuary", "MaxChallengeTimes", 5) - Character.SanctuaryChallenges));
            onRequestTotalSanctuaryPoint(args);
        }

        /// <summary>
        /// The ranking reward's points (the panel's TotalSanctuaryPoint): Formulas.CalcAddSanctuaryPointByRank an
        /// hour at the ranking held, counted up to now; counting starts when first asked with a ranking.
        /// </summary>
        private double sanctuaryRankPoints(CharacterState c)
        {
            if (c.SanctuaryRankPointsSince > DateTime.MinValue)
                c.SanctuaryRankPoints += Formulas.CalcAddSanctuaryPointByRank(c.SanctuaryRanking) * (DateTime.Now - c.SanctuaryRankPointsSince).TotalHours;
            c.SanctuaryRankPointsSince = DateTime.Now;
            return c.SanctuaryRankPoints;
        }

        private void onRequestTotalSanctuaryPoint(object[] args)
        {
            if (Character == null) return;
            Send(TotalSanctuaryPoint.Build((int)sanctuaryRankPoints(Character)));
        }

        // ---- Guard formations, coolings, challenge times, rank rewards ----

        /// <summary>The stored formation of that kind, else the mission formation, else the character alone in cell 0.</summary>
        private Dictionary<string, int> formation(string kind)
        {
            Dictionary<string, int> f;
            if (!Character.Formations.TryGetValue(kind, out f))
            {
                f = new Dictionary<string, int>(Character.FormationForMission ?? new Dictionary<string, int> { { Character.UID, 0 } });
                Character.Formations[kind] = f;
            }
            return f;
        }

        /// <summary>Applies {heroUID: cell} changes; cell -1 takes the hero out.</summary>
        private void changeFormation(string kind, Dictionary<string, int> changes)
        {
            Dictionary<string, int> f = formation(kind);
            foreach (var change in changes)
            {
                if (change.Value < 0) f.Remove(change.Key);
                else f[change.Key] = change.Value;
            }
        }

        private void onRequestFormationForSlaveGuard(object[] args)
        {
            if (Character == null) return;
            foreach (string uid in Character.Slaves.Where(uid => uid != null)) Send(FormationForSlaveGuard.Build(uid, formation("slave:" + uid)));
            Send(FormationForSlaveGuardEnd.Build());
        }

        private void onChangeSlaveGuardFormation(object[] args)
        {
            if (Character == null) return;
            string slave = (string)args[0];
            if (!Character.Slaves.Contains(slave))
            {
                Send(ChangeSlaveGuardFormationFailed.Build(slave));
                return;
            }
            changeFormation("slave:" + slave, (Dictionary<string, int>)args[1]);
            Send(ChangeSlaveGuardFormationSucceed.Build(slave));
        }

        private void onChangePVPGuardFormation(object[] args)
        {
            if (Character == null) return;
            changeFormation("pvp", (Dictionary<string, int>)args[0]);
            Send(ChangePVPGuardFormationSucceeded.Build());
        }

        private void onRequestFormationForSanctuaryGuard(object[] args)
        {
            if (Character == null) return;
            for (int round = 0; round < 3; round++) Send(FormationForSanctuaryGuard.Build(round, formation("sanctuary-guard:" + round)));
            Send(FormationForSanctuaryGuardEnd.Build());
        }

        /// <summary>ChangeSanctuaryFormation(round, changes), an offline operation: kept and confirmed.</summary>
        private void onChangeSanctuaryFormation(object[] args)
        {
            if (Character == null) return;
            changeFormation("sanctuary:" + (int)args[0], (Dictionary<string, int>)args[1]);
            Send(ChangeSanctuaryFormationSucceed.Build((int)args[0]));
        }

        /// <summary>Takes the gems the table asks; false (and nothing taken) when the character has too few.</summary>
        private bool pay(string table, string property)
        {
            int cost = world.Configs.Value(table, property, 0);
            if (Character == null || Character.Gem < cost) return false;
            Character.Gem -= cost;
            Send(SolriVio.Message.CharacterInfo.Build("Gem", Character.Gem));
            return true;
        }

        private void onBuyArenaChallengeTime(object[] args)
        {
            if (Character == null || !pay("Gem", arenaChallengePrice())) return;
            Character.ArenaChallenges--;
            Character.ArenaChallengesBought++;
            sendArenaInfo();
            Send(BuyArenaChallengeTime.Build());
        }

        private void onBuySanctuaryChallengeTime(object[] args)
        {
            if (!pay("Sanctuary", "BuyChallengeTimeCost")) return;
            Character.SanctuaryChallenges--;
            Send(SolriVio.Message.CharacterInfo.Build("SanctuaryChallengeTimes", world.Configs.Value("Sanctuary", "MaxChallengeTimes", 5) - Character.SanctuaryChallenges));
            Send(BuySanctuaryChallengeTime.Build());
        }

        /// <summary>RecieveArenaRankReward: money, gems and honor by ranking (Formulas.CalcArenaMoneyReward, CalcArenaGemReward, CalcArenaHonorReward), once a day.</summary>
        private void onRecieveArenaRankReward(object[] args)
        {
            if (Character == null || Character.ArenaRanking == 0 || DateTime.Now < Character.ArenaRewardTaken.AddDays(1)) return;
            Character.ArenaRewardTaken = DateTime.Now;
            give(new Dictionary<RewardType, int> { { RewardType.Money, Formulas.CalcArenaMoneyReward(Character.ArenaRanking) },
                { RewardType.Gem, Formulas.CalcArenaGemReward(Character.ArenaRanking) }, { RewardType.Honor, Formulas.CalcArenaHonorReward(Character.ArenaRanking) } });
            Send(RecieveArenaRankRewardReturn.Build(24 * 3600));
        }

        /// <summary>RecieveSanctuaryRankReward(points): the whole points the ranking has brought go to the champion points the shop takes.</summary>
        private void onRecieveSanctuaryRankReward(object[] args)
        {
            if (Character == null) return;
            int points = (int)sanctuaryRankPoints(Character);
            Character.SanctuaryRankPoints -= points;
            Character.SanctuaryPoint += points;
            Send(SolriVio.Message.CharacterInfo.Build("SanctuaryPoint", Character.SanctuaryPoint));
            onRequestTotalSanctuaryPoint(args);
            Send(RecieveSanctuaryRankRewardReturn.Build());
        }

        // ---- Slaves ----

        private void sendSlaves()
        {
            for (int i = 0; i < Character.Slaves.Length; i++)
            {
                CharacterState s = Character.Slaves[i] == null ? null : byUID(Character.Slaves[i]);
                if (s == null) continue;
                Send(Message.SlaveAttribute.Build(i, s.UID, s.Name, s.Level, s.Surface));
                Send(slaveRecord(i));
            }
            // Each cage's clock (-1: empty, not running) and the money harvested from it, which the harvest button counts from.
            info("ElapsedSecondsSinceCapture", Enumerable.Range(0, Character.Slaves.Length)
                .Select(i => Character.Slaves[i] == null ? -1 : (int)(DateTime.Now - Character.SlaveSince[i]).TotalSeconds).ToArray(),
                "HarvestedMoneyFromSlaves", (int[])Character.SlaveMoney.Clone(), "Energy", energy());
        }

        /// <summary>
        /// The money a cage has made and not yet given: its rate (Formulas.CalcSlaveProductMoney of the slave's force
        /// and level, a second) over the time since the capture, up to the service period (hours), less the harvested.
        /// </summary>
        private int harvestable(int cage)
        {
            CharacterState s = byUID(Character.Slaves[cage]);
            double seconds = Math.Min((DateTime.Now - Character.SlaveSince[cage]).TotalSeconds, Character.SlaveServicePeriods[cage] * 3600);
            return Math.Max(0, (int)(Formulas.CalcSlaveProductMoney(force(s), s.Level) * seconds) - Character.SlaveMoney[cage]);
        }

        /// <summary>The cage's record as of now: the money it holds, which the cage then counts on from at its rate.</summary>
        private byte[] slaveRecord(int cage)
        {
            CharacterState s = byUID(Character.Slaves[cage]);
            return SlaveRecordInfo.Build(s.UID, cage, harvestable(cage), 0, force(s), 0, s.Level, Character.SlaveServicePeriods[cage]);
        }

        private int energy()
        {
            if (Character.Energy < 0) Character.Energy = world.Configs.Value("Slave", "MaxEnergy", 0);
            return Character.Energy;
        }

        private void onRequestSlaves(object[] args)
        {
            if (Character == null) return;
            sendSlaves();
        }

        /// <summary>Candidates: characters that are no one's slave (capture) and slaves of others (capture with confirm).</summary>
        private void onRequestCandidateSlaves(object[] args)
        {
            if (Character == null) return;
            Character.CandidateSlaves = pickOpponents(world.Configs.Value("Slave", "CandidateSlaveNum", 3),
                c => c.Owner != Character && !Character.Slaves.Contains(c.UID)).Select(c => c.UID).ToList();
            Send(ResetCandidateSlaves.Build());
            for (int i = 0; i < Character.CandidateSlaves.Count; i++)
            {
                CharacterState s = byUID(Character.CandidateSlaves[i]);
                Send(CandidateSlaveAttribute.Build(i, s.UID, s.Name, s.Level, force(s), s.Surface));
                // Only an owner has fields to send; without one the panel shows the candidate's own level and force.
                if (s.Owner != null) Send(CandidateSlaveOwnerAttribute.Build(i, (int)SlaveOwnerType.Others, s.Owner.Name, s.Owner.Level, force(s.Owner)));
            }
            trace("ResetCandidateSlaves, CandidateSlaveAttribute", Character.CandidateSlaves.Count + " candidates");
        }

        /// <summary>Rob list: slaves other characters hold, with the money they have brought so far.</summary>
        private void onRequestRobSlaves(object[] args)
        {
            if (Character == null) return;
            Character.RobSlaves = pickOpponents(world.Configs.Value("Slave", "CandidateSlaveNum", 3), c => c.Owner != null && c.Owner != Character)
                .Select(c => c.UID).ToList();
            Send(ResetRobSlaves.Build());
            for (int i = 0; i < Character.RobSlaves.Count; i++)
            {
                CharacterState s = byUID(Character.RobSlaves[i]);
                int cage = Array.IndexOf(s.Owner.Slaves, s.UID);
                Send(RobSlaveAttribute.Build(i, s.UID, s.Name, s.Level, force(s), s.Surface, s.Owner.SlaveMoney[cage]));
                Send(RobSlaveOwnerAttribute.Build(i, (int)SlaveOwnerType.Others, s.Owner.Name, s.Owner.Level, force(s.Owner)));
            }
            trace("ResetRobSlaves, RobSlaveAttribute", Character.RobSlaves.Count + " slaves of others");
        }

        /// <summary>
        /// StartCaptureSlave / StartRobSlave(uid, cage, confirm): a slave of another needs the
        /// player's confirm first (then it is robbed, from the rob list or the candidates); then the
        /// combat against the one who holds it (its owner, else the character itself). A win puts it
        /// in the cage; the rob entry names none (its -1 comes as 255 in the index byte): the rob takes
        /// the first free one the level has unlocked (Slave.SlaveSlotUnlockLevels).
        /// </summary>
        private void onStartSlaveCombat(object[] args, bool rob)
        {
            CharacterState slave = byUID((string)args[0]);
            int cage = (int)args[1];
            if (Character == null) return;
            int index = (rob && Character.RobSlaves.Contains((string)args[0]) ? Character.RobSlaves : Character.CandidateSlaves).IndexOf((string)args[0]);
            if (rob && cage >= Character.Slaves.Length) cage = Enumerable.Range(0, Character.Slaves.Length).FirstOrDefault(i => Character.Slaves[i] == null
                && world.Configs.Rows("Slave").All(r => r.GetProperty("SlaveSlotUnlockLevels")[i].GetInt32() <= Character.Level), -1);
            if (slave == null || index < 0 || cage < 0 || cage >= Character.Slaves.Length || Character.Slaves[cage] != null)
            {
                Send(rob ? RobSlaveInvalid.Build(index) : CaptureSlaveInvalid.Build(index));
                return;
            }
            if (slave.Owner != null && !(bool)args[2])
            {
                Send(RequireConfirmRobSlave.Build(index));
                return;
            }
            CharacterState owner = slave.Owner;
            if (rob)
            {
                // A rob costs Slave.RobSlaveEnergyCost energy, won or lost.
                Character.Energy = Math.Max(0, energy() - world.Configs.Value("Slave", "RobSlaveEnergyCost", 0));
                info("Energy", Character.Energy);
            }
            if (!fight(owner ?? slave, CombatSource.Slave))
            {
                Send(rob ? RobSlaveFailed.Build(slave.UID) : CaptureSlaveFailed.Build(slave.UID));
                return;
            }
            if (owner != null)
            {
                int ownerCage = Array.IndexOf(owner.Slaves, slave.UID);
                owner.Slaves[ownerCage] = null;
                GameSession ownerSession = world.Online.FirstOrDefault(s => s.Character == owner);
                if (ownerSession != null) ownerSession.Send(SlaveIsRobbed.Build(ownerCage, slave.Name, Character.Name, owner.SlaveMoney[ownerCage]));
                owner.SlaveMoney[ownerCage] = 0;
            }
            slave.Owner = Character;
            Character.Slaves[cage] = slave.UID;
            Character.SlaveMoney[cage] = 0;
            Character.SlaveSince[cage] = DateTime.Now;
            Character.SlaveServicePeriods[cage] = world.Configs.Rows("Slave").Select(r => r.GetProperty("SlaveServicePeriods")[0].GetInt32()).FirstOrDefault();
            sendSlaves();
            Send(rob ? RobSlaveSucceeded.Build(slave.UID, cage) : CaptureSlaveSucceeded.Build(slave.UID, cage));
        }

        /// <summary>HarvestMoneyFromSlave(uid, money): what the cage has made by the server's clock goes to the character (not the asked money).</summary>
        private void onHarvestMoneyFromSlave(object[] args)
        {
            if (Character == null) return;
            int cage = Array.IndexOf(Character.Slaves, (string)args[0]);
            if (cage < 0) return;
            int money = harvestable(cage);
            Character.SlaveMoney[cage] += money;
            Character.Money += money;
            Send(HarvestMoneyFromSlave.Build((string)args[0], money));
            Send(SolriVio.Message.CharacterInfo.Build("Money", Character.Money));
            Send(slaveRecord(cage));
        }

        private void onSetSlaveServicePeriod(object[] args)
        {
            if (Character == null) return;
            int cage = Array.IndexOf(Character.Slaves, (string)args[0]);
            if (cage >= 0) Character.SlaveServicePeriods[cage] = (int)args[1];
        }
    }

    /// <summary>RoundCombat run whole at once, rounds as the client's combat runs them; each message goes out through send.</summary>
    internal class ServerCombat : SolriVio.RoundCombat.RoundCombat
    {
        private readonly int maxRound;
        private readonly Action<byte[]> send;

        public ServerCombat(List<CombatActor> attackers, List<CombatActor> defenders, CombatSource source, float width, float height,
            int maxRound, Action<byte[]> send) : base(attackers, defenders, source, width, height)
        {
            this.maxRound = maxRound;
            this.send = send;
        }

        public override RoundCombatType CombatType { get { return RoundCombatType.Auto; } }

        public override int GetInputUniqueSkillID(string actorUID)
        {
            return GetCombatActor(actorUID).DefaultUniqueSkill.Count == 0 ? -1 : GetNextUniqueSkill(actorUID);
        }

        public override void SendCombatMessageToClient(byte[] message) { send(message); }

        protected override void adjustRoundActorList() { }

        protected override void ExecuteRound()
        {
            while (roundCounter < maxRound)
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
            didCombatFinished();
        }
    }

    /// <summary>A character (or the arena's guard) as a combatant: totals as PVPOpponentInfo gives them, the row's skills.</summary>
    internal class ServerFighter : CombatActorCharacter
    {
        /// <summary>The force the opponent lists show: a tenth of the hp plus attack, defense, speed and magic defense.</summary>
        public static int ForceOf(int[] totals)
        {
            return totals[0] / 10 + totals[1] + totals[2] + totals[3] + totals[4];
        }

        public ServerFighter(string uid, string name, int level, uint surface, CampType camp, int[] totals, JsonElement? skills, float x) : base(camp)
        {
            UID = uid;
            Name = name;
            Level = level;
            Surface = surface;
            BaseHp = MaxHp = Hp = Math.Max(1, totals[0]);
            BaseAttack = totals[1];
            BaseDefense = totals[2];
            Speed = totals[3];
            BaseMagicDefense = totals[4];
            Force = ForceOf(totals);
            MaxRage = 100;
            CriticalHitDamage = 1.5f;
            AttackType = AttackType.PhysicalAttack;
            ModelRadius = 0.5f;
            MaxAttackRange = 5;
            DodgeOffsetX = 1;
            DodgeOffsetY = 0.5f;
            NormalSkills = new Dictionary<int, int>();
            UniqueSkills = new Dictionary<int, int>();
            PassiveSkills = new Dictionary<int, int>();
            DefaultUniqueSkill = new List<int>();
            Abilities = new string[0];
            if (skills.HasValue)
            {
                BasicSkill = GameConfigs.Int(skills.Value, "BasicSkill", 0);
                foreach (JsonElement id in skills.Value.GetProperty("NormalSkills").EnumerateArray()) NormalSkills[id.GetInt32()] = 1;
                JsonElement unique;
                foreach (JsonElement id in skills.Value.TryGetProperty("UniqueSkills", out unique) ? unique.EnumerateArray().ToList()
                    : Enumerable.Repeat(skills.Value.GetProperty("UniqueSkill"), 1))
                {
                    if (id.GetInt32() <= 0) continue;
                    UniqueSkills[id.GetInt32()] = 1;
                    DefaultUniqueSkill.Add(id.GetInt32());
                }
            }
            FormationIndex = 0;
            InitialPos = new PointF(x, 0);
        }
    }
}
