/*
 * Keeps a client-side snapshot of a PVP character: identity, combat totals, force values, skills,
 * pets, goddesses and three formation slots. Data arrives as string-keyed dictionaries passed to
 * RefreshFields, which hands each entry to refresh. Most keys copy one value, but "Surface" also
 * derives role, fighting mode, ability template and ability names, and "Divinity" recomputes
 * DivinityRage. Pets and goddesses are attached with AddPet and AddGoddess. RefreshSkillsInfo
 * sends a skill table either to this character or to the pet whose UID matches. NormalSkills and
 * UniqueSkills filter SkillsInfo into new dictionaries on each read.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client;

namespace SolriVio.Client
{
    public class PVPCharacter
    {
        #region Fields

        /// <summary>
        /// RefreshSkillsInfo compares incoming uids against this value to tell the character's own
        /// skill table apart from a pet's.
        /// </summary>
        string uid;

        string name;

        int level;

        /// <summary>
        /// Received as a boxed uint; refreshing it is what fills role, fighting mode, ability
        /// template and ability names.
        /// </summary>
        uint surface;

        /// <summary>
        /// 	圣力
        /// </summary>
        int divinity;
        /// <summary>
        /// 	生命总值
        /// </summary>
        int totalHp;
        /// <summary>
        /// 	总攻击
        /// </summary>
        int totalAtk;
        /// <summary>
        /// 	总防御
        /// </summary>
        int totalDef;
        /// <summary>
        /// 	总速度
        /// </summary>
        int totalSpeed;
        /// <summary>
        /// 	总魔防
        /// </summary>
        int totalMagicDef;
        /// <summary>
        /// 	总暴击
        /// </summary>
        int totalCriticalHit;
        /// <summary>
        /// 	总格挡
        /// </summary>
        int totalBlock;
        /// <summary>
        /// 	总反击
        /// </summary>
        int totalHitBack;
        /// <summary>
        /// 	总闪避
        /// </summary>
        int totalDodge;
        /// <summary>
        /// 	暴击伤害
        /// </summary>
        float criticalHitDamage;
        /// <summary>
        /// 技能信息 （技能ID-技能等级）
        /// </summary>
        Dictionary<int, int> skillsInfo;
        /// <summary>
        /// 	神力升级次数
        /// </summary>
        int hallowPowerLv;
        /// <summary>
        /// 	星魂等级
        /// </summary>
        int starLevel;

        /// <summary>
        /// Each force value is copied from its own key; Force is received as a separate value and
        /// is not summed from these parts here.
        /// </summary>
        int equipmentForce;
        int skillForce;
        int hallowPowerForce;
        int divinityForce;
        int honorForce;
        int starLevelForce;
        int force;

        /// <summary>
        /// Role, fighting mode, ability template and abilities have no keys of their own; refresh
        /// derives them in that order from Surface, so they keep their defaults until Surface
        /// arrives.
        /// </summary>
        RoleType role;  // 职业
        FightingMode fightingMode; // 攻击类型
        int abilityTemplate;

        string[] abilities; // 属性列表

        /// <summary>
        /// 当前圣力升级至下一等级需要积攒的总圣力值
        /// </summary>
        int divinityRage;
        TitanConsumeInfo titanConsume;
        /// <summary>
        /// Both lists are created empty in the constructor, so adding and lookup work right away.
        /// </summary>
        List<PVPPet> pets;
        List<PVPGoddess> goddesses;
        /// <summary>
        /// Stays null until the first valid RefreshFormation call allocates three slots; slots that
        /// are never set stay null.
        /// </summary>
        Dictionary<string, int>[] formations;

        #endregion Fields

        #region Properties

        public string UID
        {
            get { return uid; }
            private set { uid = value; }
        }

        public string Name
        {
            get { return name; }
            private set { name = value; }
        }

        /// <summary>
        /// 	级别
        /// </summary>
        public int Level
        {
            get { return level; }
            private set { level = value; }
        }

        public uint Surface
        {
            get { return surface; }
            private set { surface = value; }
        }

        /// <summary>
        /// 	圣力
        /// </summary>
        public int Divinity
        {
            get { return divinity; }
            private set { divinity = value; }
        }
        /// <summary>
        /// 	生命总值
        /// </summary>
        public int TotalHp
        {
            get { return totalHp; }
            private set { totalHp = value; }
        }
        /// <summary>
        /// 	总攻击
        /// </summary>
        public int TotalAtk
        {
            get { return totalAtk; }
            private set { totalAtk = value; }
        }
        /// <summary>
        /// 	总防御
        /// </summary>
        public int TotalDef
        {
            get { return totalDef; }
            private set { totalDef = value; }
        }
        /// <summary>
        /// 	总速度
        /// </summary>
        public int TotalSpeed
        {
            get { return totalSpeed; }
            private set { totalSpeed = value; }
         }
        /// <summary>
        /// 总魔防
        /// </summary>
        public int TotalMagicDef
        {
            get { return totalMagicDef; }
            private set { totalMagicDef = value; }
        }
        /// <summary>
        /// 	总暴击
        /// </summary>
        public int TotalCriticalHit
        {
            get { return totalCriticalHit; }
            private set { totalCriticalHit = value; }
        }
        /// <summary>
        /// 	总格挡
        /// </summary>
        public int TotalBlock
        {
            get { return totalBlock; }
            private set { totalBlock = value; }
        }
        /// <summary>
        /// 	总反击
        /// </summary>
        public int TotalHitBack
        {
            get { return totalHitBack; }
            private set { totalHitBack = value; }
        }
        /// <summary>
        /// 	总闪避
        /// </summary>
        public int TotalDodge
        {
            get { return totalDodge; }
            private set { totalDodge = value; }
        }
        /// <summary>
        /// 	暴击伤害
        /// </summary>
        public float CriticalHitDamage
        {
            get { return criticalHitDamage; }
            private set { criticalHitDamage = value; }
        }
        /// <summary>
        /// 技能信息 （技能ID-技能等级）
        /// </summary>
        public Dictionary<int, int> SkillsInfo
        {
            // Set only by RefreshSkillsInfo, which stores the caller's dictionary itself, so later
            // changes the caller makes to it show here.
            get { return skillsInfo; }
            private set { skillsInfo = value; }
        }
        /// <summary>
        /// 	神力升级次数
        /// </summary>
        public int HallowPowerLv
        {
            get { return hallowPowerLv; }
            private set { hallowPowerLv = value; }
        }
        /// <summary>
        /// 	星魂等级
        /// </summary>
        public int StarLevel
        {
            get { return starLevel; }
            private set { starLevel = value; }
        }

        public int EquipmentForce
        {
            get { return equipmentForce; }
            private set { equipmentForce = value; }
        }

        public int SkillForce
        {
            get { return skillForce; }
            private set { skillForce = value; }
        }

        public int HallowPowerForce
        {
            get { return hallowPowerForce; }
            private set { hallowPowerForce = value; }
        }

        public int DivinityForce
        {
            get { return divinityForce; }
            private set { divinityForce = value; }
        }

        public int HonorForce
        {
            get { return honorForce; }
            private set { honorForce = value; }
        }

        public int StarLevelForce
        {
            get { return starLevelForce; }
            private set { starLevelForce = value; }
        }

		public int Force
		{
			get { return force; }
            private set { force = value; }
		}

        /// <summary>
        /// Role 职业
        /// </summary>
        public RoleType Role
        {
            get { return role; }
            private set { role = value; }
        }

        public FightingMode FightingMode
        {
            get { return fightingMode; }
            private set { fightingMode = value; }
        }

        public int AbilityTemplate
        {
            get { return abilityTemplate; }
            private set { abilityTemplate = value; }
        }

        /// <summary>
        /// 属性列表
        /// </summary>
        public string[] Abilities
        {
            get { return abilities; }
            private set { abilities = value; }
        }

        /// <summary>
        /// 当前圣力升级至下一等级需要积攒的总圣力值
        /// </summary>
        public int DivinityRage
        {
            // Recomputed only when the "Divinity" key is refreshed, using the config value read at
            // that moment; a later config change is not reflected until Divinity arrives again.
            get { return divinityRage; }
            private set { divinityRage = value; }
        }

        public TitanConsumeInfo TitanConsume
        {
            get { return titanConsume; }
            private set { titanConsume = value; }
        }

        /// <summary>
        /// 宠物信息列表
        /// </summary>
        public List<PVPPet> Pets
        {
            get { return pets; }
            private set { pets = value; }
        }

        /// <summary>
        /// 仙女信息列表
        /// </summary>
        public List<PVPGoddess> Goddesses
        {
            get { return goddesses; }
            private set { goddesses = value; }
        }

        /// <summary>
        /// 阵型
        /// </summary>
        public Dictionary<string, int>[] Formations
        {
            get { return formations; }
            private set { formations = value; }
        }

        /// <summary>
        /// 普通技能
        /// </summary>
        public Dictionary<int, int> NormalSkills
        {
            // Builds a new dictionary on each read, so edits to the result do not reach
            // SkillsInfo. SkillsInfo must already be set, since enumerating null throws. Example:
            // with SkillsInfo {101:3, 205:1} where only 101 is typed Normal, this returns {101:3}.
            get
            {
                Dictionary<int, int> skillList = new Dictionary<int, int>();
                foreach (KeyValuePair<int, int> pairs in SkillsInfo)
                {
                    SkillType skillType = SkillCore.Instance.GetSkillType(pairs.Key);
                    if (skillType != SkillType.Normal)
                    {
                        continue;
                    }
                    // Keys come from SkillsInfo, so this Add cannot hit a duplicate.
                    skillList.Add(pairs.Key, pairs.Value);
                }
                return skillList;
            }
        }

        /// <summary>
        /// 绝技
        /// </summary>
        public Dictionary<int, int> UniqueSkills
        {
            // Uses the same filtering as NormalSkills but keeps Unique skills; skills of any other
            // type appear in neither list.
            get
            {
                Dictionary<int, int> skillList = new Dictionary<int, int>();
                foreach (KeyValuePair<int, int> pairs in SkillsInfo)
                {
                    SkillType skillType = SkillCore.Instance.GetSkillType(pairs.Key);
                    if (skillType != SkillType.Unique)
                    {
                        continue;
                    }
                    skillList.Add(pairs.Key, pairs.Value);
                }
                return skillList;
            }
        }

        #endregion Properties

        /// <summary>
        /// Formations is left null here and is created on first use by RefreshFormation.
        /// </summary>
        public PVPCharacter() {
            Pets = new List<PVPPet>();
            Goddesses = new List<PVPGoddess>();
        }

        /// <summary>
        /// Entries are applied in the dictionary's enumeration order and unknown keys are ignored.
        /// A value boxed as the wrong type (a long for "Level", say) throws InvalidCastException,
        /// leaving earlier entries already applied.
        /// </summary>
        public void RefreshFields(Dictionary<string, object> fields)
        {
            foreach (var pairs in fields)
            {
                refresh(pairs.Key, pairs.Value);
            }
        }

        /// <summary>
        /// The character's own UID is checked first and takes priority. Otherwise the table goes to
        /// the matching pet, and an unknown uid is ignored. For this character, the dictionary
        /// reference is stored, not copied.
        /// </summary>
        public void RefreshSkillsInfo(string uid, Dictionary<int, int> skillsInfo)
        {
            if (uid == UID)
            {
                SkillsInfo = skillsInfo;
                // Returning here means a pet sharing the character's UID is never updated by this
                // call.
                return;
            }
            PVPPet pet = GetPetByUID(uid);
            if (pet != null)
            {
                pet.RefreshSkillsInfo(skillsInfo);
            }
        }

        public void RefreshFormation(int index, Dictionary<string, int> formationInfo)
        {
            // Only indexes 0 to 2 are accepted, matching the three slots allocated below; index 3
            // or -1 is dropped without error.
            if (index < 0 || index >= 3)
            {
                return;
            }
            // Allocated on the first call because the constructor leaves it null; the size 3 must
            // match the bound check above.
            if (Formations == null)
            {
                Formations = new Dictionary<string, int>[3];
            }
            // Replaces the slot's previous formation; passing null clears the slot.
            Formations[index] = formationInfo;
        }

        public void AddPet(PVPPet pvpPet)
        {
            if (Pets == null)
            {
                Pets = new List<PVPPet>();
            }
            // There is no duplicate check: adding a second pet with an existing UID keeps both,
            // and GetPetByUID returns the earlier one.
            Pets.Add(pvpPet);
        }

        public void AddGoddess(PVPGoddess pvpGoddess)
        {
            if (Goddesses == null)
            {
                Goddesses = new List<PVPGoddess>();
            }
            Goddesses.Add(pvpGoddess);
        }

        /// <summary>
        /// Searches linearly in insertion order, skipping null entries, and returns the first pet
        /// whose UID equals the argument, or null when none does.
        /// </summary>
        public PVPPet GetPetByUID(string UID)
        {
            if (Pets != null)
            {
                foreach (var pet in Pets)
                {
                    if (pet != null && pet.UID.Equals(UID))
                    {
                        return pet;
                    }
                }
            }
            return null;
        }

        void refresh(string key, object value)
        {
            // Keys must match exactly, including case; unmatched keys fall through with no effect.
            switch (key)
            {
                case "UID":
                    // RefreshSkillsInfo compares against this value, so a skill table for the
                    // character itself is only recognised once UID has been set.
                    UID = (string)value;
                    break;
                case "Name":
                    Name = (string)value;
                    break;
                case "Level":
                    Level = (int)value;
                    break;
                case "Surface":
                    // The value must be a boxed uint; a boxed int throws on this unboxing cast.
                    Surface = (uint)value;
                    // Order matters here because each following line reads the property set just
                    // before it. Role must precede FightingMode and AbilityTemplate, and
                    // AbilityTemplate must precede Abilities.
                    Role = Character.GetRoleBySurface(Surface) ; 
                    FightingMode = RoleCore.Instance.GetFightingModeByRoleType(Role);
                    AbilityTemplate = RoleCore.Instance.GetAbilityTemplateByRoleType(Role);
                    Abilities = AbilityCore.Instance.GetAbilityNames( AbilityTemplate);
                    break;
                case "Divinity":
                    Divinity = (int)value;
                    // Uses the new Divinity and the currently configured upgrade value, keeping
                    // DivinityRage in step with every Divinity update.
                    DivinityRage = Formulas.CalcDivinityRage(Divinity, ConfigCore.Instance.CommonConfig.DivinityUpgradeRage);
                    break;
                case "TotalHp":
                    TotalHp = (int)value;
                    break;
                case "TotalAtk":
                    TotalAtk = (int)value;
                    break;
                case "TotalDef":
                    TotalDef = (int)value;
                    break;
                case "TotalSpeed":
                    TotalSpeed = (int)value;
                    break;
                case "TotalMagicDef":
                    TotalMagicDef = (int)value;
                    break;
                case "TotalCriticalHit":
                    TotalCriticalHit = (int)value;
                    break;
                case "TotalBlock":
                    TotalBlock = (int)value;
                    break;
                case "TotalHitBack":
                    TotalHitBack = (int)value;
                    break;
                case "TotalDodge":
                    TotalDodge = (int)value;
                    break;
                case "CriticalHitDamage":
                    // Requires a boxed float; a boxed double throws here.
                    CriticalHitDamage = (float) value;
                    break;
                case "HallowPowerLv":
                    HallowPowerLv = (int)value;
                    break;
                case "StarLevel":
                    StarLevel = (int)value;
                    break;
                case "EquipmentForce":
                    EquipmentForce = (int)value;
                    break;
                case "SkillForce":
                    SkillForce = (int)value;
                    break;
                case "HallowPowerForce":
                    HallowPowerForce = (int)value;
                    break;
                case "DivinityForce":
                    DivinityForce = (int)value;
                    break;
                case "HonorForce":
                    HonorForce = (int)value;
                    break;
                case "StarLevelForce":
                    StarLevelForce = (int)value;
                    break;
                case "Force":
                    Force = (int)value;
                    break;
            }
        }
    }
}
