// Part of the plain stand-in for the game's server: heroes and pets (star level, synthesize,
// skills), goddesses, divinity, hallow power and demon soul. Each answer is computed from the
// request, the character's state and the client's own config tables, with the project's Formulas;
// a request the character cannot pay for, or that the rules refuse, changes nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.GameServer
{
    public class PetState
    {
        public string UID;
        public int ID;
        public int StarLevel;
        public int Divinity;
        public int HallowPowerLv = 1;
        public List<int> HallowPositions = new List<int>();
        public Dictionary<int, int> Skills = new Dictionary<int, int>();
    }

    public class GoddessState
    {
        public string UID;
        public int ID;
        public int Level = 1;
        public int QualityLv = 1;
        public int Exp;
        public bool IsActive;
    }

    public partial class CharacterState
    {
        public int Divinity;
        public int HallowPowerLv = 1;
        public List<int> HallowPositions = new List<int>();
        /// <summary>Skill levels changed from the starting level 1.</summary>
        public Dictionary<int, int> Skills = new Dictionary<int, int>();
        public List<PetState> Pets = new List<PetState>();
        public List<GoddessState> Goddesses = new List<GoddessState>();
        public int[] DemonSoulNodes;
        public int DemonSoulTimes = -1;
        public int DemonSoulBoughtTimes;
        /// <summary>The free growths and free visits used (the client compares them with the config's allowance).</summary>
        public int GrowDemonSoulRandomlyFreeTimes;
        public int SelectBlueDemonSoulFreeTimes;
        private int nextObjectID;

        public int SkillLevel(int skillId)
        {
            int lv;
            return Skills.TryGetValue(skillId, out lv) ? lv : 1;
        }

        public string NewObjectUID(string kind)
        {
            return UID + kind + (++nextObjectID);
        }
    }

    public partial class GameSession
    {
        private static int prop(JsonElement row, string name)
        {
            return GameConfigs.Int(row, name, 0);
        }

        private JsonElement? configRow(string table, string key, int value)
        {
            foreach (JsonElement row in world.Configs.Rows(table))
            {
                if (GameConfigs.Int(row, key, int.MinValue) == value) return row;
            }
            return null;
        }

        private int common(string name, int fallback)
        {
            return world.Configs.Value("Common", name, fallback);
        }

        private PetState pet(string uid)
        {
            return Character == null ? null : Character.Pets.FirstOrDefault(p => p.UID == uid);
        }

        private GoddessState goddess(string uid)
        {
            return Character == null ? null : Character.Goddesses.FirstOrDefault(g => g.UID == uid);
        }

        /// <summary>The item of a monster's souls (SoulOfHeroMapping), -1 when it has none.</summary>
        private int soulOfHero(int monsterId)
        {
            JsonElement? row = configRow("SoulOfHeroMapping", "MonsterId", monsterId);
            return row.HasValue ? prop(row.Value, "ItemId") : -1;
        }

        /// <summary>The first item of type SoulOfHero, which the character's own star level costs (CharacterPanel).</summary>
        private int characterSoul()
        {
            JsonElement? row = configRow("Items", "Type", (int)ItemType.SoulOfHero);
            return row.HasValue ? prop(row.Value, "Id") : -1;
        }

        /// <summary>What the client needs at login (the items come with the economy's push): divinity, demon soul state, potential, honor, galaxy, hallow power, pets, goddesses.</summary>
        private void pushHeroes(CharacterState c)
        {
            JsonElement? config = world.Configs.Rows("SynthesizeDemonSoul").Cast<JsonElement?>().FirstOrDefault();
            if (c.DemonSoulTimes < 0 && config.HasValue)
            {
                c.DemonSoulTimes = prop(config.Value, "MaxDemonSoulTimes");
            }
            Send(SolriVio.Message.CharacterInfo.Build("Divinity", c.Divinity, "StrengthOfFaith", c.StrengthOfFaith,
                "BlueDemonSoul", c.BlueDemonSoul, "HasDemonSoulProgress", c.DemonSoulNodes != null,
                "DemonSoulTimes", Math.Max(0, c.DemonSoulTimes), "SelectBlueDemonSoulFreeTimes", c.SelectBlueDemonSoulFreeTimes,
                "GrowDemonSoulRandomlyFreeTimes", c.GrowDemonSoulRandomlyFreeTimes,
                "CurrentSelectDemonSoulCost", selectDemonSoulCost(c), "CurrentGrowDemonSoulCost", growDemonSoulCost(c),
                "Potential", c.Potential, "Honor", c.Honor, "GalaxyAtk", c.GalaxyBonus[(int)PropBonusType.Attack], "GalaxyDef", c.GalaxyBonus[(int)PropBonusType.Defense],
                "GalaxyHp", c.GalaxyBonus[(int)PropBonusType.Hp], "GalaxySpeed", c.GalaxyBonus[(int)PropBonusType.Speed],
                "GalaxyMagicDef", c.GalaxyBonus[(int)PropBonusType.MagicDef], "GalaxyLevel", c.GalaxyLevel));
            Send(SolriVio.Message.HallowPowerInfo.Build(c.HallowPowerLv, c.HallowPositions.ToArray()));
            if (c.DemonSoulNodes != null)
            {
                for (int i = 0; i < c.DemonSoulNodes.Length; i++) Send(DemonSoulNodeInfo.Build((int)DemonSoulType.Blue, c.DemonSoulNodes[i], i));
            }
            foreach (PetState p in c.Pets) sendPet(p);
            foreach (GoddessState g in c.Goddesses) sendGoddess(g);
        }

        private void sendPet(PetState p)
        {
            Send(SolriVio.Message.PetInfo.Build(p.UID, p.ID, p.Divinity, p.StarLevel));
            Send(SolriVio.Message.PetHallowPowerInfo.Build(p.UID, p.HallowPowerLv, p.HallowPositions.ToArray()));
            foreach (var skill in p.Skills) Send(SolriVio.Message.PetSkillInfo.Build(p.UID, skill.Key, skill.Value));
            Send(PetInfoSendCompleted.Build(p.UID));
        }

        private void sendGoddess(GoddessState g)
        {
            Send(SolriVio.Message.GoddessInfo.Build(g.UID, "ID", g.ID, "Level", g.Level, "QualityLv", g.QualityLv, "Exp", g.Exp,
                "MaxExp", Formulas.CalcLevelUpExpForGoddess(g.Level), "Attack", Formulas.CalcGoddessAttack(g.Level),
                "CriticalHit", Formulas.CalcGoddessCriticalHit(g.Level), "CriticalHitDamage", Formulas.CalcGoddessCriticalHitDamage(g.Level),
                "IsActive", g.IsActive));
        }

        #region Heroes and pets

        /// <summary>UpgradeStarLevel: the character's next star costs souls of the first SoulOfHero item.</summary>
        private void onUpgradeStarLevel(object[] args)
        {
            if (Character == null || Character.StarLevel >= common("MaxCharacterStarLevel", 5)) return;
            int soul = characterSoul();
            int cost = Formulas.CalcSoulOfHeroCostForPetStarLevelUpgrade(Character.StarLevel + 1);
            if (soul < 0 || Character.Count(soul) < cost) return;
            setItem(soul, Character.Count(soul) - cost);
            Character.StarLevel++;
            Send(SolriVio.Message.CharacterStarLevelChanged.Build(Character.StarLevel));
            trace("UpdateItem, CharacterStarLevelChanged", Character.StarLevel);
        }

        /// <summary>UpgradePetStarLevel(petUID): the pet's next star costs its own souls.</summary>
        private void onUpgradePetStarLevel(object[] args)
        {
            PetState p = pet((string)args[0]);
            if (p == null || p.StarLevel >= common("MaxPetStarLevel", 5)) return;
            int soul = soulOfHero(p.ID);
            int cost = Formulas.CalcSoulOfHeroCostForPetStarLevelUpgrade(p.StarLevel + 1);
            if (soul < 0 || Character.Count(soul) < cost) return;
            setItem(soul, Character.Count(soul) - cost);
            p.StarLevel++;
            Send(SolriVio.Message.PetStarLevelInfo.Build(p.UID, p.StarLevel));
            trace("UpdateItem, PetStarLevelInfo", p.UID + " " + p.StarLevel);
        }

        /// <summary>
        /// SynthesizeHero(monsterID): a conjurable monster (InitStarLevel > 0) not yet owned joins as a
        /// pet at its initial star level, for the souls of stars 1..InitStarLevel (PetCore), with its
        /// skills at level 1.
        /// </summary>
        private void onSynthesizeHero(object[] args)
        {
            int monsterId = (int)args[0];
            JsonElement? monster = configRow("Monsters", "ID", monsterId);
            if (Character == null || !monster.HasValue || Character.Pets.Any(p => p.ID == monsterId)) return;
            int initStar = prop(monster.Value, "InitStarLevel");
            int soul = soulOfHero(monsterId);
            int cost = 0;
            for (int i = 1; i <= initStar; i++) cost += Formulas.CalcSoulOfHeroCostForPetStarLevelUpgrade(i);
            if (initStar <= 0 || soul < 0 || Character.Count(soul) < cost) return;
            setItem(soul, Character.Count(soul) - cost);
            PetState created = new PetState { UID = Character.NewObjectUID("P"), ID = monsterId, StarLevel = initStar };
            foreach (string key in new[] { "BasicSkill", "NormalSkills", "PassiveSkills", "UniqueSkill" })
            {
                JsonElement v;
                if (!monster.Value.TryGetProperty(key, out v)) continue;
                foreach (JsonElement id in v.ValueKind == JsonValueKind.Array ? v.EnumerateArray().ToArray() : new[] { v })
                {
                    if (id.GetInt32() > 0) created.Skills[id.GetInt32()] = 1;
                }
            }
            Character.Pets.Add(created);
            sendPet(created);
            Send(ObtainedPet.Build(created.UID));
            trace("UpdateItem, PetInfo.., ObtainedPet", created.UID + " monster " + monsterId);
        }

        /// <summary>The level cap and blue soul cost of a skill level-up (SkillPanel.onClickUpgradeButton).</summary>
        private bool paySkillUpgrade(int skillId, int level, int ownerLevel)
        {
            JsonElement? skill = configRow("Skills", "ID", skillId);
            int quality = skill.HasValue ? prop(skill.Value, "RequiredQualityLevel") : 0;
            int cost = Formulas.CalcSkillUpgradeCostSoul(level, quality);
            if (!skill.HasValue || level >= Formulas.CalcMaxSkillLevel(quality, ownerLevel) || Character.BlueDemonSoul < cost) return false;
            Character.BlueDemonSoul -= cost;
            Send(SolriVio.Message.CharacterInfo.Build("BlueDemonSoul", Character.BlueDemonSoul));
            return true;
        }

        /// <summary>UpgradeSkill(skillId): one of the character's skills one level up.</summary>
        private void onUpgradeSkill(object[] args)
        {
            int skillId = (int)args[0];
            if (Character == null || !roleSkills(Character.Role).Contains(skillId)) return;
            int lv = Character.SkillLevel(skillId);
            if (!paySkillUpgrade(skillId, lv, Character.Level)) return;
            Character.Skills[skillId] = lv + 1;
            Send(SolriVio.Message.SkillInfo.Build(skillId, lv + 1));
            Send(UpgradeCharacterSkillSuccess.Build(skillId));
            trace("CharacterInfo, SkillInfo, UpgradeCharacterSkillSuccess", skillId + " lv " + (lv + 1));
        }

        /// <summary>UpgradePetSkill(petUID, skillId): one of the pet's skills one level up (a pet's level is the character's).</summary>
        private void onUpgradePetSkill(object[] args)
        {
            PetState p = pet((string)args[0]);
            int skillId = (int)args[1];
            if (p == null || !p.Skills.ContainsKey(skillId) || !paySkillUpgrade(skillId, p.Skills[skillId], Character.Level)) return;
            p.Skills[skillId]++;
            Send(SolriVio.Message.PetSkillInfo.Build(p.UID, skillId, p.Skills[skillId]));
            Send(UpgradePetSkillSuccess.Build(p.UID, skillId));
            trace("CharacterInfo, PetSkillInfo, UpgradePetSkillSuccess", p.UID + " " + skillId + " lv " + p.Skills[skillId]);
        }

        /// <summary>The ids of the role's CharacterSkills row, as login sends them.</summary>
        private List<int> roleSkills(RoleType role)
        {
            List<int> ids = new List<int>();
            JsonElement? row = configRow("CharacterSkills", "Role", (int)role);
            if (!row.HasValue) return ids;
            foreach (string key in new[] { "BasicSkill", "NormalSkills", "UniqueSkills" })
            {
                JsonElement v = row.Value.GetProperty(key);
                foreach (JsonElement id in v.ValueKind == JsonValueKind.Array ? v.EnumerateArray().ToArray() : new[] { v }) ids.Add(id.GetInt32());
            }
            return ids;
        }

        #endregion

        #region Divinity

        /// <summary>
        /// The next divinity point costs strength of faith (Formulas.CalcDivinityUpgradeCost), up to
        /// Common.MaxDivinityLevel, and its rank may not pass the owner's star level.
        /// </summary>
        private bool payDivinity(int divinity, int starLevel)
        {
            int cost = Formulas.CalcDivinityUpgradeCost(divinity);
            if (divinity >= common("MaxDivinityLevel", 0) || Formulas.CalcDivinityRank(divinity + 1) > starLevel
                || Character.StrengthOfFaith < cost) return false;
            Character.StrengthOfFaith -= cost;
            Send(SolriVio.Message.CharacterInfo.Build("StrengthOfFaith", Character.StrengthOfFaith));
            return true;
        }

        private void onUpgradeDivinity(object[] args)
        {
            if (Character == null || !payDivinity(Character.Divinity, Character.StarLevel)) return;
            Character.Divinity++;
            Send(SolriVio.Message.DivinityInfo.Build(Character.Divinity));
            trace("CharacterInfo, DivinityInfo", Character.Divinity);
        }

        private void onUpgradePetDivinity(object[] args)
        {
            PetState p = pet((string)args[0]);
            if (p == null || !payDivinity(p.Divinity, p.StarLevel)) return;
            p.Divinity++;
            Send(SolriVio.Message.PetDivinityInfo.Build(p.UID, p.Divinity));
            trace("CharacterInfo, PetDivinityInfo", p.UID + " " + p.Divinity);
        }

        #endregion

        #region Goddess

        private int tearOfGoddess()
        {
            JsonElement? row = configRow("Items", "Type", (int)ItemType.TearOfGoddess);
            return row.HasValue ? prop(row.Value, "Id") : -1;
        }

        /// <summary>RecruitGoddess(goddessID): a Goddesses row not yet recruited, when the honor level reaches its RequiredHonorLv.</summary>
        private void onRecruitGoddess(object[] args)
        {
            int id = (int)args[0];
            JsonElement? row = configRow("Goddesses", "ID", id);
            if (Character == null || !row.HasValue || Character.Goddesses.Any(g => g.ID == id)
                || Character.HonorLv < prop(row.Value, "RequiredHonorLv")) return;
            GoddessState created = new GoddessState { UID = Character.NewObjectUID("G"), ID = id, IsActive = Character.Goddesses.Count == 0 };
            Character.Goddesses.Add(created);
            sendGoddess(created);
            trace("GoddessInfo", created.UID + " goddess " + id);
        }

        /// <summary>ActivateGoddess(goddessUID), an offline operation: the client already switched; the state follows.</summary>
        private void onActivateGoddess(object[] args)
        {
            GoddessState g = goddess((string)args[0]);
            if (g == null) return;
            foreach (GoddessState other in Character.Goddesses) other.IsActive = other == g;
        }

        /// <summary>One tear of goddess for experience of a drawn multiple; levels follow while the experience lasts, up to the character's level.</summary>
        private int gainGoddessExp(GoddessState g, out int multipleIndex)
        {
            int tear = tearOfGoddess();
            multipleIndex = -1;
            int cost = Formulas.CalcGoddessUpgradeTearCost();
            if (tear < 0 || Character.Count(tear) < cost || g.Level >= Character.Level || g.Level >= common("MaxGoddessLevel", 0)) return 0;
            setItem(tear, Character.Count(tear) - cost);
            multipleIndex = Formulas.CalcUpgradeExpMultipleIndexByTearOfGoddess();
            int gained = Formulas.CalcExpGainedByTearOfGoddess(Character.Level, multipleIndex);
            g.Exp += gained;
            while (g.Exp >= Formulas.CalcLevelUpExpForGoddess(g.Level) && g.Level < Character.Level && g.Level < common("MaxGoddessLevel", 0))
            {
                g.Exp -= Formulas.CalcLevelUpExpForGoddess(g.Level);
                g.Level++;
            }
            return gained;
        }

        /// <summary>UpgradeGoddess(goddessUID): GoddessGainExp before the new fields, as the panel compares with the old ones.</summary>
        private void onUpgradeGoddess(object[] args)
        {
            GoddessState g = goddess((string)args[0]);
            if (g == null) return;
            int index;
            int gained = gainGoddessExp(g, out index);
            if (index < 0) return;
            Send(SolriVio.Message.GoddessGainExp.Build(index, gained));
            sendGoddess(g);
            trace("UpdateItem, GoddessGainExp, GoddessInfo", g.UID + " x" + (index + 1) + " +" + gained + " lv " + g.Level);
        }

        /// <summary>UpgradeGoddessByOneKey(goddessUID): tears one by one while they last and the goddess may grow; how often each multiple came.</summary>
        private void onUpgradeGoddessByOneKey(object[] args)
        {
            GoddessState g = goddess((string)args[0]);
            if (g == null) return;
            int[] times = new int[5];
            int total = 0, index;
            for (int gained = gainGoddessExp(g, out index); index >= 0; gained = gainGoddessExp(g, out index))
            {
                times[index]++;
                total += gained;
            }
            if (total == 0) return;
            Send(SolriVio.Message.GoddessGainExpByOneKey.Build(times, total));
            sendGoddess(g);
            trace("UpdateItem, GoddessGainExpByOneKey, GoddessInfo", g.UID + " +" + total + " lv " + g.Level);
        }

        /// <summary>UpgradeGoddessQualityLv(goddessUID): tears by quality, once the goddess reached the quality's level.</summary>
        private void onUpgradeGoddessQualityLv(object[] args)
        {
            GoddessState g = goddess((string)args[0]);
            int tear = tearOfGoddess();
            if (g == null || tear < 0) return;
            int cost = Formulas.CalcGoddessUpgradeQualityCostTearOfGoddess(g.QualityLv);
            if (Character.Count(tear) < cost || g.Level < Formulas.CalcGoddessUpgradeQualityLvNeedLevel(g.QualityLv)) return;
            setItem(tear, Character.Count(tear) - cost);
            g.QualityLv++;
            Send(SolriVio.Message.UpgradeGoddessQualityLv.Build(g.UID));
            trace("UpdateItem, UpgradeGoddessQualityLv", g.UID + " quality " + g.QualityLv);
        }

        #endregion

        #region Hallow power

        /// <summary>The HallowPowerTemplates row's Item1..Item6 for the template and level.</summary>
        private List<int> hallowItems(int template, int lv)
        {
            foreach (JsonElement row in world.Configs.Rows("HallowPowerTemplates"))
            {
                if (prop(row, "ID") != template || prop(row, "Lv") != lv) continue;
                return Enumerable.Range(1, 6).Select(i => prop(row, "Item" + i)).ToList();
            }
            return null;
        }

        private int hallowTemplate(int? monsterId)
        {
            JsonElement? row = monsterId.HasValue ? configRow("Monsters", "ID", monsterId.Value) : configRow("CharacterRoles", "Role", (int)Character.Role);
            return row.HasValue ? prop(row.Value, "HallowPowerTemplate") : -1;
        }

        /// <summary>Puts the position's item in when it is held, the position is free and the level reaches its LvLimit.</summary>
        private bool install(int template, int lv, List<int> positions, int pos)
        {
            List<int> items = hallowItems(template, lv);
            if (items == null || pos < 0 || pos >= items.Count || positions.Contains(pos) || Character.Count(items[pos]) < 1) return false;
            JsonElement? info = configRow("HallowPowerInfos", "Id", items[pos]);
            if (!info.HasValue || Character.Level < prop(info.Value, "LvLimit")) return false;
            Character.Items[items[pos]] = Character.Count(items[pos]) - 1;
            if (Character.Items[items[pos]] <= 0) Character.Items.Remove(items[pos]);
            positions.Add(pos);
            return true;
        }

        /// <summary>InstallHallowPowerItem(pos): the client takes the item itself on the reply.</summary>
        private void onInstallHallowPowerItem(object[] args)
        {
            int pos = (int)args[0];
            if (Character == null || !install(hallowTemplate(null), Character.HallowPowerLv, Character.HallowPositions, pos)) return;
            Send(SolriVio.Message.InstallHallowPowerItem.Build(pos));
            trace("InstallHallowPowerItem", pos);
        }

        private void onPetInstallHallowPowerItem(object[] args)
        {
            PetState p = pet((string)args[0]);
            int pos = (int)args[1];
            if (p == null || !install(hallowTemplate(p.ID), p.HallowPowerLv, p.HallowPositions, pos)) return;
            Send(SolriVio.Message.PetInstallHallowPowerItem.Build(p.UID, pos));
            trace("PetInstallHallowPowerItem", p.UID + " " + pos);
        }

        /// <summary>The next level needs every position of this level filled and a template row for the next.</summary>
        private bool canUpgradeHallow(int template, int lv, List<int> positions)
        {
            List<int> items = hallowItems(template, lv);
            return items != null && hallowItems(template, lv + 1) != null && Enumerable.Range(0, items.Count).All(positions.Contains);
        }

        private void onUpgradeHallowPowerLv(object[] args)
        {
            if (Character == null || !canUpgradeHallow(hallowTemplate(null), Character.HallowPowerLv, Character.HallowPositions)) return;
            Character.HallowPowerLv++;
            Character.HallowPositions.Clear();
            Send(SolriVio.Message.UpgradeHallowPowerLv.Build());
            trace("UpgradeHallowPowerLv", Character.HallowPowerLv);
        }

        private void onPetUpgradeHallowPowerLv(object[] args)
        {
            PetState p = pet((string)args[0]);
            if (p == null || !canUpgradeHallow(hallowTemplate(p.ID), p.HallowPowerLv, p.HallowPositions)) return;
            p.HallowPowerLv++;
            p.HallowPositions.Clear();
            Send(SolriVio.Message.PetUpgradeHallowPowerLv.Build(p.UID));
            trace("PetUpgradeHallowPowerLv", p.UID + " " + p.HallowPowerLv);
        }

        #endregion

        #region Demon soul

        private JsonElement demonSoulConfig()
        {
            return world.Configs.Rows("SynthesizeDemonSoul").First();
        }

        private int selectDemonSoulCost(CharacterState c)
        {
            JsonElement? config = world.Configs.Rows("SynthesizeDemonSoul").Cast<JsonElement?>().FirstOrDefault();
            return !config.HasValue || c.SelectBlueDemonSoulFreeTimes < prop(config.Value, "SelectBlueFreeTimes") ? 0 : prop(config.Value, "SelectionCostBlue");
        }

        private int growDemonSoulCost(CharacterState c)
        {
            JsonElement? config = world.Configs.Rows("SynthesizeDemonSoul").Cast<JsonElement?>().FirstOrDefault();
            return !config.HasValue || c.GrowDemonSoulRandomlyFreeTimes < prop(config.Value, "RandomGrowthFreeTimes") ? 0 : prop(config.Value, "RandomGrowthCostBlue");
        }

        private void sendDemonSoulState()
        {
            Send(SolriVio.Message.CharacterInfo.Build("Money", Character.Money, "Gem", Character.Gem, "BlueDemonSoul", Character.BlueDemonSoul,
                "HasDemonSoulProgress", Character.DemonSoulNodes != null, "DemonSoulTimes", Character.DemonSoulTimes,
                "SelectBlueDemonSoulFreeTimes", Character.SelectBlueDemonSoulFreeTimes, "GrowDemonSoulRandomlyFreeTimes", Character.GrowDemonSoulRandomlyFreeTimes,
                "CurrentSelectDemonSoulCost", selectDemonSoulCost(Character), "CurrentGrowDemonSoulCost", growDemonSoulCost(Character)));
        }

        /// <summary>StartSynthesizeDemonSoul: one visit (a free one first, else money) fills NodeNum nodes with MinInitDemonSoul..MaxInitDemonSoul.</summary>
        private void onStartSynthesizeDemonSoul(object[] args)
        {
            if (Character == null || Character.DemonSoulNodes != null || Character.DemonSoulTimes <= 0) return;
            JsonElement config = demonSoulConfig();
            int cost = selectDemonSoulCost(Character);
            if (Character.Money < cost) return;
            Character.Money -= cost;
            if (cost == 0) Character.SelectBlueDemonSoulFreeTimes++;
            Character.DemonSoulTimes--;
            Character.DemonSoulNodes = new int[prop(config, "NodeNum")];
            for (int i = 0; i < Character.DemonSoulNodes.Length; i++)
            {
                Character.DemonSoulNodes[i] = random.Next(prop(config, "MinInitDemonSoul"), prop(config, "MaxInitDemonSoul") + 1);
                Send(DemonSoulNodeInfo.Build((int)DemonSoulType.Blue, Character.DemonSoulNodes[i], i));
            }
            sendDemonSoulState();
            trace("DemonSoulNodeInfo x" + Character.DemonSoulNodes.Length + ", CharacterInfo", string.Join(",", Character.DemonSoulNodes));
        }

        /// <summary>A node grows by the amount; past MaxDemonSoul it overflows back to MinDemonSoul.</summary>
        private void growNode(int index, int amount)
        {
            JsonElement config = demonSoulConfig();
            int lv = Character.DemonSoulNodes[index] + amount;
            Character.DemonSoulNodes[index] = lv > prop(config, "MaxDemonSoul") ? prop(config, "MinDemonSoul") : lv;
            Send(DemonSoulNodeInfo.Build((int)DemonSoulType.Blue, Character.DemonSoulNodes[index], index));
        }

        /// <summary>GrowDemonSoulByMoney(index): a free growth first, else money; MinGrowth..MaxGrowth.</summary>
        private void onGrowDemonSoulByMoney(object[] args)
        {
            int index = (int)args[0];
            if (Character == null || Character.DemonSoulNodes == null || index < 0 || index >= Character.DemonSoulNodes.Length) return;
            JsonElement config = demonSoulConfig();
            int cost = growDemonSoulCost(Character);
            if (Character.Money < cost) return;
            Character.Money -= cost;
            if (cost == 0) Character.GrowDemonSoulRandomlyFreeTimes++;
            growNode(index, random.Next(prop(config, "MinGrowth"), prop(config, "MaxGrowth") + 1));
            sendDemonSoulState();
            trace("DemonSoulNodeInfo, CharacterInfo", index + " -> " + Character.DemonSoulNodes[index]);
        }

        /// <summary>
        /// GrowDemonSoulByGem: from VIP level MaxGrowthRequireVipLv, MaxGrowthCostBlue gems fill every node to
        /// MaxDemonSoul. A refusal has no answer: the client has no refusal message for it, and a node sent would
        /// end the panel's wait with a harvest (onDemonSoulNodeAnimEnd); the panel's next opening (Init) ends the wait.
        /// </summary>
        private void onGrowDemonSoulByGem(object[] args)
        {
            if (Character == null || Character.DemonSoulNodes == null) return;
            JsonElement config = demonSoulConfig();
            int cost = prop(config, "MaxGrowthCostBlue");
            if (Character.VipLevel < prop(config, "MaxGrowthRequireVipLv") || Character.Gem < cost) return;
            Character.Gem -= cost;
            for (int i = 0; i < Character.DemonSoulNodes.Length; i++) growNode(i, prop(config, "MaxDemonSoul") - Character.DemonSoulNodes[i]);
            sendDemonSoulState();
            trace("DemonSoulNodeInfo x" + Character.DemonSoulNodes.Length + ", CharacterInfo", "Gem " + Character.Gem);
        }

        /// <summary>
        /// HarvestDemonSoul: the nodes give blue soul (Formulas.CalcOutputDemonSoul), and one soul of a
        /// hero with the chance the panel shows (Formulas.CalcDemonSoulHarvestOutputSoulOfHero of the nodes' levels,
        /// all blue) when any SoulOfHeroMapping row exists (-1 otherwise).
        /// </summary>
        private void onHarvestDemonSoul(object[] args)
        {
            if (Character == null || Character.DemonSoulNodes == null) return;
            int total = Character.DemonSoulNodes.Sum(lv => Formulas.CalcOutputDemonSoul(DemonSoulType.Blue, lv));
            List<int> souls = world.Configs.Rows("SoulOfHeroMapping").Select(r => prop(r, "ItemId")).ToList();
            int rate = Formulas.CalcDemonSoulHarvestOutputSoulOfHero(Character.DemonSoulNodes.Sum(), 0);
            int itemId = souls.Count > 0 && random.Next(100) < rate ? souls[random.Next(souls.Count)] : -1;
            Character.DemonSoulNodes = null;
            Character.BlueDemonSoul += total;
            if (itemId >= 0) setItem(itemId, Character.Count(itemId) + 1);
            Send(ReturnHarvestDemonSoul.Build(total, itemId));
            sendDemonSoulState();
            trace("ReturnHarvestDemonSoul, CharacterInfo", total + " blue soul, item " + itemId);
        }

        /// <summary>BuyDemonSoulTimes(amount): DemonSoulCostGem gems a visit, up to the VIP level's DemonSoulBuyTimes and MaxDemonSoulTimes.</summary>
        private void onBuyDemonSoulTimes(object[] args)
        {
            int amount = (int)args[0];
            if (Character == null || amount <= 0) return;
            JsonElement config = demonSoulConfig();
            JsonElement? vip = configRow("Vips", "VipLevel", Character.VipLevel);
            int cost = amount * prop(config, "DemonSoulCostGem");
            if (!vip.HasValue || Character.DemonSoulBoughtTimes + amount > prop(vip.Value, "DemonSoulBuyTimes")
                || Character.DemonSoulTimes + amount > prop(config, "MaxDemonSoulTimes") || Character.Gem < cost) return;
            Character.Gem -= cost;
            Character.DemonSoulBoughtTimes += amount;
            Character.DemonSoulTimes += amount;
            Send(SolriVio.Message.BuyDemonSoulTimes.Build(amount));
            sendDemonSoulState();
            trace("BuyDemonSoulTimes, CharacterInfo", amount + ", DemonSoulTimes " + Character.DemonSoulTimes);
        }

        #endregion
    }
}
