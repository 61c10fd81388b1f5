// Part of the plain stand-in for the game's server: the player-against-player features (arena, trial site,
// sanctuary, slaves). Opponents are the other characters of the World. Their combats are
// server-driven: the project's own RoundCombat (004) runs between the two characters (a sanctuary
// round between the two formations of the round), their totals and forces as the client's Character,
// Pet and Monster compute them from the shipped tables with the project's Formulas, skills from
// CharacterSkills, and every combat message it produces goes to the client as it is built.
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

        private int force(CharacterState c)
        {
            return stats(c).Force;
        }

        /// <summary>The fields an opponent's info carries (PVPOpponentInfo, TitanOpponentInfo), its force among them.</summary>
        private object[] opponentFields(CharacterState opponent)
        {
            HeroStats s = stats(opponent);
            int[] t = s.Totals;
            return new object[] { "UID", opponent.UID, "Name", opponent.Name, "Level", opponent.Level, "TotalHp", t[0],
                "TotalAtk", t[1], "TotalDef", t[2], "TotalSpeed", t[3], "TotalMagicDef", t[4], "Surface", opponent.Surface, "HallowPowerLv", opponent.HallowPowerLv, "Force", s.Force };
        }

        /// <summary>
        /// RequestPVPOppoentInfo(uid, source): the opponent's fields and formation (alone in cell 2, front middle: cells count
        /// from 1; a sanctuary match's three rounds its sanctuary guard formations, with the pets and goddesses they name), then the end mark.
        /// </summary>
        private void onRequestPVPOppoentInfo(object[] args)
        {
            CharacterState opponent = byUID((string)args[0]);
            if (Character == null || opponent == null) return;
            // A slave is fought for against the one who holds it.
            if (((CombatSource)args[1] == CombatSource.Slave || (CombatSource)args[1] == CombatSource.SlaveRob) && opponent.Owner != null) opponent = opponent.Owner;
            Send(PVPOpponentInfo.Build(opponentFields(opponent)));
            // A sanctuary match's three rounds, each its guard formation; otherwise the opponent alone.
            List<Dictionary<string, int>> rounds = (CombatSource)args[1] == CombatSource.Sanctuary
                ? Enumerable.Range(0, 3).Select(round => formation("sanctuary-guard:" + round, opponent)).ToList()
                : new List<Dictionary<string, int>> { new Dictionary<string, int> { { opponent.UID, 2 } } };
            List<string> guards = rounds.SelectMany(f => f.Keys).ToList();
            foreach (PetState p in opponent.Pets.Where(p => guards.Contains(p.UID)))
            {
                HeroStats s = stats(opponent, p);
                Send(PVPOpponentPetInfo.Build("UID", p.UID, "ID", p.ID, "Level", opponent.Level, "Divinity", p.Divinity, "TotalHp", s.Totals[0], "TotalAtk", s.Totals[1],
                    "TotalDef", s.Totals[2], "TotalSpeed", s.Totals[3], "TotalMagicDef", s.Totals[4], "HallowPowerLv", p.HallowPowerLv, "StarLevel", p.StarLevel,
                    "EquipmentForce", s.EquipmentForce, "SkillForce", s.SkillForce, "HallowPowerForce", s.HallowPowerForce, "DivinityForce", s.DivinityForce,
                    "StarLevelForce", s.StarLevelForce, "Force", s.Force));
            }
            foreach (GoddessState g in opponent.Goddesses.Where(g => guards.Contains(g.UID)))
                Send(PVPOpponentGoddessInfo.Build("UID", g.UID, "ID", g.ID, "Level", g.Level, "QualityLv", g.QualityLv, "Atk", Formulas.CalcGoddessAttack(g.Level),
                    "CriticalHit", Formulas.CalcGoddessCriticalHit(g.Level), "CriticalHitDamage", Formulas.CalcGoddessCriticalHitDamage(g.Level),
                    "GoddessForce", Formulas.CalcGoddessForce(g.Level)));
            for (int round = 0; round < rounds.Count; round++) Send(PVPOpponentFormationInfo.Build(round, rounds[round]));
            Send(PVPOppoentInfoEnd.Build());
            trace("PVPOpponentInfo, PVPOpponentFormationInfo, PVPOppoentInfoEnd", opponent.Name + " for " + args[1]);
        }

        /// <summary>Runs the combat between the character's mission formation (attacker) and the opponent alone; true when the attacker wins.</summary>
        private bool fight(CharacterState opponent, CombatSource source)
        {
            return fight(fighter(opponent, CampType.Defender), source);
        }

        /// <summary>The mission formation, which the PVP formation panels change, against one defender (another character or the arena's guard).</summary>
        private bool fight(CombatActor defender, CombatSource source)
        {
            return fight(fighters(Character, Character.FormationForMission, CampType.Attacker), new List<CombatActor> { defender }, source);
        }

        private bool fight(List<CombatActor> attackers, List<CombatActor> defenders, CombatSource source)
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
            noticeTeamForce(attackers, defenders);
            var combat = new ServerCombat(attackers, defenders, source, width, height, maxRound, Send);
            CombatResult result = CombatResult.DrawGame;
            combat.OnCombatFinished += summary => result = summary.Result;
            combat.StartCombat();
            trace("combat " + source, string.Join(", ", attackers.Select(a => a.Name)) + " against " + string.Join(", ", defenders.Select(d => d.Name)) + ": " + result);
            return result == CombatResult.AttackerWin;
        }

        /// <summary>The two sides' forces (CombatActor.GetTeamForce), which the force comparison panel shows after a won combat.</summary>
        private void noticeTeamForce(List<CombatActor> attackers, List<CombatActor> defenders)
        {
            Send(NoticeTeamForce.Build(CombatActor.GetTeamForce(attackers), CombatActor.GetTeamForce(defenders)));
        }

        /// <summary>
        /// After a won fight the client played (elite stage, dragon, god trial), NoticeTeamForce for the town's force comparison: the
        /// mission formation, which Character.GetCombatants takes for them, against the monster group as the client makes it (level,
        /// star factor, the boss adjusted by the adjust row's BossAttackAdjustFactor and BossHpAdjustFactor, 1 where not above 0).
        /// </summary>
        private void noticeMonsterForce(int group, int level, float star, JsonElement? adjust)
        {
            Func<string, float> factor = name => adjust.HasValue && adjust.Value.TryGetProperty(name, out JsonElement v) && v.GetDouble() > 0 ? (float)v.GetDouble() : 1;
            noticeTeamForce(fighters(Character, Character.FormationForMission, CampType.Attacker),
                monsters(group, level, star, factor("BossAttackAdjustFactor"), factor("BossHpAdjustFactor")));
        }

        /// <summary>A formation cell's place on the battlefield (FormationPositions, as CombatCore.GetCombatantPosition: (0, 0) for none).</summary>
        private PointF position(CampType camp, int cell)
        {
            foreach (JsonElement row in world.Configs.Rows("FormationPositions").Where(r => prop(r, "CampType") == (int)camp && prop(r, "Index") == cell))
                return new PointF((float)row.GetProperty("PosX").GetDouble(), (float)row.GetProperty("PosY").GetDouble());
            return new PointF(0, 0);
        }

        /// <summary>The character as a combatant, alone in cell 2 (front middle) unless a formation names its cell.</summary>
        private CombatActor fighter(CharacterState c, CampType camp, int cell = 2)
        {
            JsonElement? skills = world.Configs.Rows("CharacterSkills").Where(r => GameConfigs.Int(r, "Role", -1) == (int)c.Role).Cast<JsonElement?>().FirstOrDefault();
            return new ServerFighter(c.UID, c.Name, c.Level, c.Surface, camp, CombatantType.Character, stats(c), skills, cell, position(camp, cell));
        }

        /// <summary>
        /// The heroes of a formation as the client's Character.GetCombatants builds them: by UID the character,
        /// its pets (their monster's skills, at the character's level) and its goddesses, each in its cell.
        /// </summary>
        private List<CombatActor> fighters(CharacterState c, Dictionary<string, int> formation, CampType camp)
        {
            var team = new List<CombatActor>();
            foreach (var member in formation ?? new Dictionary<string, int>())
            {
                PetState p = c.Pets.FirstOrDefault(x => x.UID == member.Key);
                GoddessState g = c.Goddesses.FirstOrDefault(x => x.UID == member.Key);
                if (member.Key == c.UID) team.Add(fighter(c, camp, member.Value));
                else if (p != null)
                {
                    JsonElement m = configRow("Monsters", "ID", p.ID).Value;
                    team.Add(new ServerFighter(p.UID, GameConfigs.Str(m, "Name"), c.Level, monsterSurface(p.ID), camp, CombatantType.Pet, stats(c, p), m,
                        member.Value, position(camp, member.Value)));
                }
                else if (g != null) team.Add(new ServerGoddess(g, configRow("Goddesses", "ID", g.ID).Value, camp, member.Value, position(camp, member.Value)));
            }
            return team;
        }

        /// <summary>The surface of a monster's model: its index among the Monsters rows by ID (MonsterCore.GetMonsterIndex).</summary>
        private uint monsterSurface(int id)
        {
            return SurfaceHelper.BuildMonsterSurface(world.Configs.Rows("Monsters").Select(r => prop(r, "ID")).OrderBy(x => x).ToList().IndexOf(id));
        }

        /// <summary>
        /// A monster group's fighters as MonsterCore.GenerateBossGroupMonsters makes them: MonsterID1-5 in Pos1-5, all of
        /// the level and star factor, the first the boss, whose attack and HP the fight's factors adjust.
        /// </summary>
        private List<CombatActor> monsters(int group, int level, float star, float attack, float hp)
        {
            var team = new List<CombatActor>();
            JsonElement? row = configRow("MonsterGroups", "GroupID", group);
            for (int n = 1; row.HasValue && n <= 5; n++)
            {
                JsonElement? m = configRow("Monsters", "ID", prop(row.Value, "MonsterID" + n));
                if (!m.HasValue) continue;
                int cell = prop(row.Value, "Pos" + n);
                team.Add(new ServerFighter(UIDUTIL.CreateUID(), GameConfigs.Str(m.Value, "Name"), level, monsterSurface(prop(m.Value, "ID")), CampType.Defender,
                    CombatantType.Monster, monsterStats(m.Value, level, star, team.Count == 0 ? attack : 1, team.Count == 0 ? hp : 1), m, cell, position(CampType.Defender, cell)));
            }
            return team;
        }

        /// <summary>The arena's guard: the first Monsters row at its level, its star factor by Formulas.CalcMonsterStarLevelFactor.</summary>
        private CombatActor guard()
        {
            foreach (JsonElement monster in world.Configs.Rows("Monsters").Take(1))
            {
                int id = prop(monster, "ID"), level = GameConfigs.Int(monster, "Level", 1);
                return new ServerFighter("G" + id, GameConfigs.Str(monster, "Name"), level, monsterSurface(id), CampType.Defender, CombatantType.Monster,
                    monsterStats(monster, level, Formulas.CalcMonsterStarLevelFactor(level), 1, 1), monster, 2, position(CampType.Defender, 2));
            }
            return null;
        }

        // ---- Forces: the totals and forces the client's Character, Pet and Monster (001) compute, so every list shows what the hero's own screen does ----

        private static readonly string[] attributeNames = { "HP", "Attack", "Defense", "Speed", "MagicDef" };

        /// <summary>A growth row for the level: of the matching rows, the one of the highest Level not above it (LevelCore, EquipmentCore, MonsterCore).</summary>
        private JsonElement? grown(string table, Func<JsonElement, bool> matches, int level)
        {
            return world.Configs.Rows(table).Where(r => matches(r) && prop(r, "Level") <= level).OrderBy(r => prop(r, "Level")).Cast<JsonElement?>().LastOrDefault();
        }

        private float starFactor(string table, string key, int value)
        {
            JsonElement? row = configRow(table, key, value);
            return row.HasValue ? (float)row.Value.GetProperty("StarLevelFactor").GetDouble() : 0f;
        }

        /// <summary>Formulas.CalcBaseAttributes of each attribute from the init row, the growth row's factors and the star factor.</summary>
        private static void addBase(HeroStats s, JsonElement? init, JsonElement? growth, int level, float star)
        {
            for (int i = 0; i < attributeNames.Length; i++)
                s.Totals[i] += Formulas.CalcBaseAttributes(init.HasValue ? prop(init.Value, attributeNames[i]) : 0, level,
                    growth.HasValue ? prop(growth.Value, attributeNames[i] + "Factor") : 0, star);
        }

        /// <summary>AbilityCore.GetAbilityValue of critical hit, hit back, dodge and block: InitValue, and AddValue a level above the first.</summary>
        private void addAbilities(HeroStats s, int template, int level)
        {
            JsonElement? row = configRow("AbilityTemplates", "ID", template);
            string[] names = { "CriticalHit", "HitBack", "Dodge", "Block" };
            for (int i = 0; i < names.Length; i++)
            {
                JsonElement v;
                if (row.HasValue && row.Value.TryGetProperty(names[i], out v)) s.Totals[5 + i] += prop(v, "InitValue") + Math.Max(0, level - 1) * prop(v, "AddValue");
            }
        }

        /// <summary>
        /// An equipment piece (Equipment): its role, template and type's init row grown to its level, scaled by its quality's
        /// EquipmentStarLevels factor (attack and HP then by a boss's factors); Formulas.CalcEquipmentForce of its level.
        /// </summary>
        private void addEquipment(HeroStats s, JsonElement e, int level, float attack = 1, float hp = 1)
        {
            Func<JsonElement, bool> same = r => prop(r, "Role") == prop(e, "RoleRequire") && prop(r, "TemplateID") == prop(e, "TemplateID") && prop(r, "Type") == prop(e, "Type");
            HeroStats piece = new HeroStats();
            addBase(piece, world.Configs.Rows("EquipmentInitAttrs").Where(same).Cast<JsonElement?>().FirstOrDefault(), grown("EquipmentGrowthFactors", same, level), level,
                starFactor("EquipmentStarLevels", "QualityLv", prop(e, "QualityLv")));
            s.Totals[0] += (int)(piece.Totals[0] * hp);
            s.Totals[1] += (int)(piece.Totals[1] * attack);
            for (int i = 2; i < attributeNames.Length; i++) s.Totals[i] += piece.Totals[i];
            s.EquipmentForce += Formulas.CalcEquipmentForce(level);
        }

        /// <summary>DivinityCore's totals: for each point i its template's Props entry Formulas.CalcDivinityLevel(i), InitValue and AddValue a rank (CalcDivinityRank(i)) above the first.</summary>
        private void addDivinity(HeroStats s, int template, int divinity)
        {
            string[] names = { "Hp", "Attack", "Defense", "Speed", "MagicDef", "CriticalHit", "HitBack", "Dodge", "Block" };
            JsonElement? row = configRow("DivinityTemplates", "ID", template);
            for (int i = 1; row.HasValue && i <= divinity; i++)
            {
                JsonElement p = row.Value.GetProperty("Props")[Formulas.CalcDivinityLevel(i) - 1];
                int at = Array.IndexOf(names, GameConfigs.Str(p, "PropName"));
                if (at >= 0) s.Totals[at] += prop(p, "InitValue") + prop(p, "AddValue") * Math.Max(0, Formulas.CalcDivinityRank(i) - 1);
            }
            s.DivinityForce = Formulas.CalcDivinityForce(divinity);
        }

        /// <summary>
        /// HallowPowerCore: every item of the levels below (HallowPowerTemplates Item1-6, their HallowPowerInfos Type and Addition) with
        /// the level's ExtraAdditionAttrs (Formulas.CalcHallowPowerExtra*), and the level's installed positions; Formulas.CalcHallowPowerForce.
        /// </summary>
        private void addHallowPower(HeroStats s, int template, int lv, List<int> installed)
        {
            int[] at = { 1, 2, 0, 4, 6, 5, 7, 8, 1 }; // AttributeType (Attack .. MagicAttack) → Totals
            Func<int, int>[] extra = { Formulas.CalcHallowPowerExtraAttack, Formulas.CalcHallowPowerExtraDefense, Formulas.CalcHallowPowerExtraHp,
                Formulas.CalcHallowPowerExtraDefense, Formulas.CalcHallowPowerExtraHitBack, Formulas.CalcHallowPowerExtraCriticalHit,
                Formulas.CalcHallowPowerExtraDodge, Formulas.CalcHallowPowerExtraBlock, Formulas.CalcHallowPowerExtraAttack };
            int upgradeItems = 0;
            foreach (JsonElement row in world.Configs.Rows("HallowPowerTemplates").Where(r => prop(r, "ID") == template && prop(r, "Lv") <= lv))
            {
                int level = prop(row, "Lv");
                if (level == lv) upgradeItems = 6;
                for (int pos = 0; pos < 6; pos++)
                {
                    JsonElement? info = configRow("HallowPowerInfos", "Id", prop(row, "Item" + (pos + 1)));
                    if (info.HasValue && (level < lv || installed.Contains(pos))) s.Totals[at[prop(info.Value, "Type")]] += prop(info.Value, "Addition");
                }
                JsonElement attrs;
                if (level < lv && row.TryGetProperty("ExtraAdditionAttrs", out attrs) && attrs.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement a in attrs.EnumerateArray()) s.Totals[at[prop(a, "Attribute")]] += extra[prop(a, "Attribute")](level);
            }
            s.HallowPowerForce = Formulas.CalcHallowPowerForce(lv, installed.Count, upgradeItems);
            s.HallowPowerLv = lv;
        }

        private static void addHonor(HeroStats s, int honorLv)
        {
            s.Totals[0] += Formulas.CalcHonorLvUpgradeHp(honorLv);
            s.Totals[1] += Formulas.CalcHonorLvUpgradeAttack(honorLv);
            s.Totals[2] += Formulas.CalcHonorLvUpgradeDefense(honorLv);
            s.Totals[4] += Formulas.CalcHonorLvUpgradeDefense(honorLv);
        }

        /// <summary>SkillForce, the whole average skill level; a hero's force also has Formulas.CalcSkillForce of each skill (its RequiredQualityLevel, its level).</summary>
        private void addSkills(HeroStats s, Dictionary<int, int> skills, bool force)
        {
            foreach (var skill in skills)
            {
                JsonElement? row = configRow("Skills", "ID", skill.Key);
                if (force) s.Force += Formulas.CalcSkillForce(row.HasValue ? prop(row.Value, "RequiredQualityLevel") : 0, skill.Value);
            }
            if (skills.Count > 0) s.SkillForce = skills.Values.Sum() / skills.Count;
        }

        /// <summary>Formulas.CalcForce of the totals at the level, added to the skills' force.</summary>
        private static HeroStats finish(HeroStats s, int level)
        {
            int[] t = s.Totals;
            s.Force += Formulas.CalcForce(t[1], t[2], t[4], t[0], t[5], t[6], t[7], t[8], level);
            return s;
        }

        /// <summary>
        /// The character as Character (001) has it: the role's init row grown to the level and scaled by CharacterStarLevels, its
        /// abilities, equipment, divinity, honor, galaxy and hallow power (CharacterRoles' templates), its role's skills at their levels.
        /// </summary>
        private HeroStats stats(CharacterState c)
        {
            HeroStats s = new HeroStats { HonorForce = c.HonorLv, StarLevelForce = c.StarLevel };
            JsonElement? role = configRow("CharacterRoles", "Role", (int)c.Role);
            Func<string, int> template = name => role.HasValue ? prop(role.Value, name) : 0;
            addBase(s, configRow("CharacterInitAttrs", "Role", (int)c.Role), grown("CharacterGrowthFactors", r => prop(r, "Role") == (int)c.Role, c.Level), c.Level,
                starFactor("CharacterStarLevels", "StarLevel", c.StarLevel));
            addAbilities(s, template("AbilityTemplate"), c.Level);
            foreach (var e in c.Equipments.Values)
            {
                JsonElement? row = configRow("Equipments", "ID", e.Item2);
                if (row.HasValue) addEquipment(s, row.Value, e.Item3);
            }
            addDivinity(s, template("DivinityTemplate"), c.Divinity);
            addHonor(s, c.HonorLv);
            int[] galaxy = { 1, 2, 0, 3, 4 }; // PropBonusType (Attack, Defense, Hp, Speed, MagicDef) → Totals
            for (int i = 0; i < galaxy.Length; i++) s.Totals[galaxy[i]] += c.GalaxyBonus[i];
            addHallowPower(s, template("HallowPowerTemplate"), c.HallowPowerLv, c.HallowPositions);
            addSkills(s, roleSkills(c.Role).Distinct().ToDictionary(id => id, c.SkillLevel), true);
            return finish(s, c.Level);
        }

        /// <summary>A pet as Pet (001) has it: its monster's init row grown to the owner's level and scaled by PetStarLevels, its abilities, divinity and hallow power, the owner's honor, its skills.</summary>
        private HeroStats stats(CharacterState owner, PetState p)
        {
            HeroStats s = new HeroStats { StarLevelForce = p.StarLevel };
            JsonElement m = configRow("Monsters", "ID", p.ID).Value;
            int template = prop(m, "GrowthFactorTemplate");
            addBase(s, configRow("MonsterInitAttrs", "ID", template), grown("MonsterGrowthFactorTemplates", r => prop(r, "ID") == template, owner.Level), owner.Level,
                starFactor("PetStarLevels", "StarLevel", p.StarLevel));
            addAbilities(s, prop(m, "AbilityTemplate"), owner.Level);
            addDivinity(s, prop(m, "DivinityTemplate"), p.Divinity);
            addHonor(s, owner.HonorLv);
            addHallowPower(s, prop(m, "HallowPowerTemplate"), p.HallowPowerLv, p.HallowPositions);
            addSkills(s, p.Skills, true);
            return finish(s, owner.Level);
        }

        /// <summary>
        /// A monster of a fight as Monster (001) has it: its init row grown to the level and scaled by the star factor (the boss's attack and HP
        /// adjusted), its abilities, its six pieces of the level's quality (PetEquipmentUnlockInfos' star unlocks them), its skills' whole
        /// average level (those its hallow power level, Formulas.CalcMonsterHallowPowerLv, unlocks); no skill force.
        /// </summary>
        private HeroStats monsterStats(JsonElement m, int level, float star, float attack, float hp)
        {
            int template = prop(m, "GrowthFactorTemplate"), maxStar = common("MaxPetStarLevel", 5), maxQuality = common("MaxEquipmentQualityLevel", 1);
            int starLevel = Formulas.CalcMonsterStarLevel(star, starFactor("PetStarLevels", "StarLevel", 1), starFactor("PetStarLevels", "StarLevel", maxStar), maxStar);
            int hallowPowerLv = Formulas.CalcMonsterHallowPowerLv(level);
            HeroStats s = new HeroStats { HallowPowerForce = hallowPowerLv, HallowPowerLv = hallowPowerLv, StarLevelForce = starLevel };
            addBase(s, configRow("MonsterInitAttrs", "ID", template), grown("MonsterGrowthFactorTemplates", r => prop(r, "ID") == template, level), level, star);
            s.Totals[0] = (int)(s.Totals[0] * hp);
            s.Totals[1] = (int)(s.Totals[1] * attack);
            addAbilities(s, prop(m, "AbilityTemplate"), level);
            JsonElement? upgrade = configRow("EquipmentUpgradeInfo", "QualityLv", maxQuality);
            int equipmentLevel = Math.Min(Math.Max(level - 5, 1), upgrade.HasValue ? prop(upgrade.Value, "MaxStrengthenLv") : 0);
            JsonElement? unlocks = configRow("PetEquipmentUnlockInfos", "TemplateID", template);
            foreach (JsonElement e in world.Configs.Rows("Equipments").Where(r => prop(r, "RoleRequire") == (int)RoleType.Monster && prop(r, "TemplateID") == template
                && prop(r, "QualityLv") == Math.Min(level / 10 + 1, maxQuality)))
            {
                if (unlocks.HasValue && unlocks.Value.GetProperty("UnlockInfo").EnumerateArray().Any(u => prop(u, "Type") == prop(e, "Type") && prop(u, "StarLevelRequired") <= starLevel))
                    addEquipment(s, e, equipmentLevel, attack, hp);
            }
            var skills = new Dictionary<int, int>();
            foreach (JsonElement id in new[] { "NormalSkills", "UniqueSkill", "PassiveSkills" }.Select(k => m.GetProperty(k))
                .SelectMany(v => v.ValueKind == JsonValueKind.Array ? v.EnumerateArray().ToArray() : new[] { v }))
            {
                JsonElement? skill = configRow("Skills", "ID", id.GetInt32());
                int quality = skill.HasValue ? prop(skill.Value, "RequiredQualityLevel") : 0;
                if (quality <= s.HallowPowerForce) skills[id.GetInt32()] = Formulas.CalcMonsterSkillLevel(Formulas.CalcMaxSkillLevel(quality, level), level);
            }
            addSkills(s, skills, false);
            return finish(s, level);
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
        /// cooling left (milliseconds), the ranking reward (the ranking held; taken once a day), the wins in a row and
        /// the exploit they brought (the arena shop's currency, in no login field).
        /// </summary>
        private void sendArenaInfo()
        {
            double cooling = Math.Max(0, (Character.ArenaCoolingEnd - DateTime.Now).TotalMilliseconds);
            Send(SolriVio.Message.CharacterInfo.Build("Ranking", Character.ArenaRanking, "ArenaChallengeTimes",
                world.Configs.Value("Arena", "MaxChallengeTimes", 5) - Character.ArenaChallenges, "BuyArenaChallengeTimeNeedGem",
                arenaChallengePrice(), "ArenaCoolingDuration", (float)cooling, "IsInArenaCooling", cooling > 0,
                "RankingForReward", Character.ArenaRanking, "IsArenaRankRewardRecieved", DateTime.Now < Character.ArenaRewardTaken.AddDays(1),
                "ArenaWinningStreak", Character.ArenaWinningStreak, "Exploit", Character.Exploit));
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
        /// RequestSanctuaryCombat: the next round's combat (1 won, 0 lost), the round's formations against each other. Two won or two lost
        /// ends the match: a win takes a better ranking (both rankings' points counted up to then) and scores a point.
        /// </summary>
        private void onRequestSanctuaryCombat(object[] args)
        {
            CharacterState opponent = Character == null ? null : Character.SanctuaryOpponent;
            if (opponent == null) return;
            int round = Array.IndexOf(Character.SanctuaryRounds, -1);
            // Each round the character's formation for it against the opponent's guard formation for it.
            Character.SanctuaryRounds[round] = fight(fighters(Character, formation("sanctuary:" + round), CampType.Attacker),
                fighters(opponent, formation("sanctuary-guard:" + round, opponent), CampType.Defender), CombatSource.Sanctuary) ? 1 : 0;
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

        /// <summary>
        /// The stored formation of that kind (of c, else of the session's character), else the mission formation, else the
        /// character alone in cell 2; a sanctuary round's starts empty, as the client's (Character.FormationForSanctuary).
        /// </summary>
        private Dictionary<string, int> formation(string kind, CharacterState c = null)
        {
            c = c ?? Character;
            Dictionary<string, int> f;
            if (!c.Formations.TryGetValue(kind, out f))
            {
                f = kind.StartsWith("sanctuary:") ? new Dictionary<string, int>()
                    : new Dictionary<string, int>(c.FormationForMission ?? new Dictionary<string, int> { { c.UID, 2 } });
                c.Formations[kind] = f;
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

    /// <summary>A hero's or monster's totals (Hp, Atk, Def, Speed, MagicDef, CriticalHit, HitBack, Dodge, Block) and forces, as the client computes them.</summary>
    internal class HeroStats
    {
        public readonly int[] Totals = new int[9];
        public int EquipmentForce, SkillForce, HallowPowerForce, DivinityForce, HonorForce, StarLevelForce, Force;
        /// <summary>The hallow-power level the fight shows (a monster's Formulas.CalcMonsterHallowPowerLv).</summary>
        public int HallowPowerLv;
    }

    /// <summary>A character, pet or monster as a combatant: its totals and forces, the row's skills, in its formation cell.</summary>
    internal class ServerFighter : CombatActorCharacter
    {
        public ServerFighter(string uid, string name, int level, uint surface, CampType camp, CombatantType type, HeroStats stats, JsonElement? skills,
            int cell, PointF position) : base(camp)
        {
            UID = uid;
            Name = name;
            Level = level;
            Surface = surface;
            CombatantType = type;
            int[] t = stats.Totals;
            BaseHp = MaxHp = Hp = Math.Max(1, t[0]);
            BaseAttack = t[1];
            BaseDefense = t[2];
            Speed = t[3];
            BaseMagicDefense = t[4];
            EquipmentForce = stats.EquipmentForce;
            SkillForce = stats.SkillForce;
            HallowPowerForce = stats.HallowPowerForce;
            HallowPowerLv = stats.HallowPowerLv;
            DivinityForce = stats.DivinityForce;
            HonorForce = stats.HonorForce;
            StarLevelForce = stats.StarLevelForce;
            Force = stats.Force;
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
            FormationIndex = cell;
            InitialPos = position;
        }
    }

    /// <summary>A goddess as CombatActorGoddessClient makes her: no HP, her attack through the goddess skill formula, her aura and unique skill, the goddess force.</summary>
    internal class ServerGoddess : CombatActorGoddess
    {
        public ServerGoddess(GoddessState g, JsonElement row, CampType camp, int cell, PointF position)
            : base(camp, GameConfigs.Int(row, "AuraSkill", 0), Formulas.CalcAuraSkillQualityLvOfGoddess(g.QualityLv))
        {
            UID = g.UID;
            Name = GameConfigs.Str(row, "Name");
            Level = g.Level;
            Surface = SurfaceHelper.BuildGoddessSurface(g.ID);
            MaxRage = 100;
            BaseAttack = Formulas.CalcBaseSkillAttackForGoddess(Formulas.CalcGoddessAttack(g.Level), 1);
            BaseDefense = BaseMagicDefense = int.MaxValue;
            BaseCriticalHit = Formulas.CalcGoddessCriticalHit(g.Level);
            CriticalHitDamage = Formulas.CalcGoddessCriticalHitDamage(g.Level);
            MaxAttackRange = float.MaxValue;
            ModelOrRole = GameConfigs.Str(row, "Model");
            NormalSkills = new Dictionary<int, int>();
            PassiveSkills = new Dictionary<int, int>();
            UniqueSkills = new Dictionary<int, int> { { GameConfigs.Int(row, "UniqueSkill", 0), 1 } };
            DefaultUniqueSkill = new List<int>(UniqueSkills.Keys);
            HitBackSkill = RushSkill = -1;
            Abilities = row.GetProperty("Abilities").EnumerateObject().Where(a => a.Value.GetInt32() > 0).Select(a => a.Name).ToArray();
            AttackType = (AttackType)GameConfigs.Int(row, "AttackType", 0);
            FormationIndex = cell;
            InitialPos = position;
            GoddessForce = Formulas.CalcGoddessForce(g.Level);
        }
    }
}
