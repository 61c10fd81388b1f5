/*
 * Builds a monster's combat profile from its base config entry. Assigning ID fetches the base
 * object behind most read-only properties, and setting Level loads a growth factor. Base stats,
 * six generated equipment pieces, ability values and unlocked skills are then derived in a fixed
 * order. Each total adds a stored base stat to the sum of that stat across the equipment, read by
 * reflection. Force feeds those totals into Formulas.CalcForce. Skills unlock by hallow power
 * level and are kept with their levels in SkillsInfo, and Dispose releases the equipment.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SolriVio.Base;

namespace SolriVio.Client
{
    /// <summary>
    /// Base stats are stored on the instance, while totals add equipment on every read. Virtual
    /// members let subclasses replace equipment creation, abilities, star level and force.
    /// </summary>
    public class Monster : IDisposable
    {
        private BaseMonster baseMonsterObject;

        protected int level;

        protected int starLevel;

        protected int hallowPowerLv;

        protected List<int> allSkills;

        public int ID
        {
            get { return baseMonsterObject.ID; }
            // Replaces the base config object and rebuilds Surface from the monster's index. It
            // must be assigned before any property that reads baseMonsterObject, since those read
            // it without a null check.
            protected set
            {
                baseMonsterObject = MonsterCore.Instance.GetBaseMonsterObject(value);
                Surface = SurfaceHelper.BuildMonsterSurface(MonsterCore.Instance.GetMonsterIndex(value));
            }
        }

        public string Name { get { return baseMonsterObject.Name; } }

        public int BasicSkill { get { return baseMonsterObject.BasicSkill; } }

        public int[] NormalSkills { get { return baseMonsterObject.NormalSkills; } }

        public int UniqueSkill { get { return baseMonsterObject.UniqueSkill; } }

        public int[] PassiveSkills { get { return baseMonsterObject.PassiveSkills; } }

        public int HitBackSkill { get { return baseMonsterObject.HitBackSkill; } }

        public int RushSkill { get { return baseMonsterObject.RushSkill; } }

        public int DivinityTemplate { get { return baseMonsterObject.DivinityTemplate; } }

        public int AbilityTemplate { get { return baseMonsterObject.AbilityTemplate; } }

        public int HallowPowerTemplate { get { return baseMonsterObject.HallowPowerTemplate; } }

        public int GrowthFactorTemplate { get { return baseMonsterObject.GrowthFactorTemplate; } }

        public int InitStarLevel { get { return baseMonsterObject.InitStarLevel; } }

        public string Model { get { return baseMonsterObject.Model; } }

        public float MaxAttackRange { get { return baseMonsterObject.MaxAttackRange; } }

        public float MinAttackRange { get { return baseMonsterObject.MinAttackRange; } }

        public float ModelRadius { get { return baseMonsterObject.ModelRadius; } }

        public float DodgeOffsetX { get { return baseMonsterObject.DodgeOffsetX; } }

        public float DodgeOffsetY { get { return baseMonsterObject.DodgeOffsetY; } }

        public FightingMode FightingMode { get { return baseMonsterObject.FightingMode; } }

        public BossType BossType { get { return baseMonsterObject.BossType; } }

        /// <summary>
        /// Maps skill id to skill level for unlocked skills only. refreshUnlockedSkills adds
        /// entries but never removes them.
        /// </summary>
        public Dictionary<int, int> SkillsInfo { get; protected set; }

        public uint Surface { get; private set; }

        public int Hp { get; protected set; }

        public int Attack { get; protected set; }

        public int Defense { get; protected set; }

        public int Speed { get; protected set; }

        public int MagicDef { get; protected set; }

        public GrowthFactor GrowthFactor { get; private set; }

        public float StarLevelFactor { get; protected set; }

        public bool IsBoss { get; private set; }

        public int InitialRage { get; private set; }

        public int CriticalHit { get; protected set; }

        public int Dodge { get; protected set; }

        public int HitBack { get; protected set; }

        public int Block { get; protected set; }

        public float CriticalHitDamage { get; protected set; }

        public Equipment Weapon { get; protected set; }

        public Equipment Gloves { get; protected set; }

        public Equipment Armour { get; protected set; }

        public Equipment Helmet { get; protected set; }

        public Equipment Boots { get; protected set; }

        public Equipment Ring { get; protected set; }

        /// <summary>
        /// Each Equipment* value sums the named property over the six slots by reflection, so the
        /// strings must match Equipment property names exactly. A slot that is null or lacks the
        /// property adds 0.
        /// </summary>
        public int EquipmentHp { get { return getEquipmentBaseAttribute("Hp"); } }

        public int EquipmentAtk { get { return getEquipmentBaseAttribute("Atk"); } }

        public int EquipmentDef { get { return getEquipmentBaseAttribute("Def"); } }

        public int EquipmentSpeed { get { return getEquipmentBaseAttribute("Speed"); } }

        public int EquipmentMagicDef { get { return getEquipmentBaseAttribute("MagicDef"); } }

        public int EquipmentForce { get { return getEquipmentBaseAttribute("Force"); } }

        public virtual string[] Abilities { get { return baseMonsterObject.Abilities; } }

        /// <summary>
        /// Recomputed on every read as the base stat plus the equipment sum, so it reflects any
        /// later change to either.
        /// </summary>
        public virtual int TotalHp { get { return Hp + EquipmentHp; } }

        public virtual int TotalAtk { get { return Attack + EquipmentAtk; } }

        public virtual int TotalDef { get { return Defense + EquipmentDef; } }

        public virtual int TotalSpeed { get { return Speed + EquipmentSpeed; } }

        public virtual int TotalMagicDef { get { return MagicDef + EquipmentMagicDef; } }

        public int SkillForce
        {
            get
            {
                // Average skill level truncated to int: levels 3, 4 and 4 give 11 / 3 = 3.67,
                // returned as 3. With no skills the result is 0.
                float averageLevel = 0f;
                int totalLevel = 0;
                foreach (KeyValuePair<int, int> skill in SkillsInfo)
                {
                    totalLevel += skill.Value;
                }
                int count = SkillsInfo.Count;
                if (count > 0)
                {
                    averageLevel = (float) totalLevel / count;
                }
                return (int) averageLevel;
            }
        }

        public virtual int HallowPowerForce { get { return HallowPowerLv; } }

        public int StarLevelForce { get { return StarLevel; } }

        public virtual int Force
        {
            get
            {
                // Combines the equipment-inclusive totals with the four ability values and Level.
                // Each read repeats the reflection sums behind the totals.
                return Formulas.CalcForce(TotalAtk, TotalDef, TotalMagicDef, TotalHp, CriticalHit, HitBack, Dodge, Block, Level);
            }
        }

        public int Level
        {
            get { return level; }
            // Negative values are ignored, keeping the current level and growth factor. Any
            // accepted value reloads GrowthFactor, which refreshBaseAttributes reads.
            protected set
            {
                if (value < 0)
                {
                    return;
                }
                level = value;
                refreshGrowthFactor();
            }
        }

        public virtual int StarLevel
        {
            get
            {
                // The star is derived from StarLevelFactor, placed between the factors of star 1
                // and the maximum pet star through PetCore and Formulas.
                float maxFactor = PetCore.Instance.GetStarLevelFactor(PetCore.Instance.MaxPetStarLevel);
                float minFactor = PetCore.Instance.GetStarLevelFactor(1);
                return Formulas.CalcMonsterStarLevel(StarLevelFactor, minFactor, maxFactor, PetCore.Instance.MaxPetStarLevel);
            }
            protected set
            {
                if (value < 0)
                {
                    return;
                }
                starLevel = value;
            }
        }

        public virtual int FormationIndex { get; set; }

        public int HallowPowerLv
        {
            get { return hallowPowerLv; }
            // Re-runs refreshUnlockedSkills, which adds skills newly unlocked at the new level and
            // keeps existing entries, so lowering the level removes nothing.
            protected set
            {
                hallowPowerLv = value;
                refreshUnlockedSkills();
            }
        }

        public List<int> AllSkills
        {
            get
            {
                // Built once and cached: normal skills, the unique skill and passives, ordered by
                // required quality ascending. List.Sort is not stable, so skills of equal quality
                // have no fixed order. Later changes to the base skill arrays are not picked up.
                if (allSkills == null)
                {
                    allSkills = new List<int>(NormalSkills);
                    allSkills.Add(UniqueSkill);
                    allSkills.AddRange(PassiveSkills);
                    allSkills.Sort((s1, s2) =>
                                   {
                                       int quality1 = SkillCore.Instance.GetRequiredQualityLevel(s1);
                                       int quality2 = SkillCore.Instance.GetRequiredQualityLevel(s2);
                                       return quality1.CompareTo(quality2);
                                   });
                }
                return allSkills;
            }
        }

        public Dictionary<int, int> NormalSkillsInfo
        {
            // Each call builds a new filtered copy of SkillsInfo; editing the copy does not change
            // the monster.
            get { return getSkillsInfoOfType(SkillType.Normal); }
        }

        public Dictionary<int, int> UniqueSkillsInfo
        {
            get { return getSkillsInfoOfType(SkillType.Unique); }
        }

        public Dictionary<int, int> PassiveSkillsInfo
        {
            get { return getSkillsInfoOfType(SkillType.Passive); }
        }

        /// <summary>
        /// Leaves the base object, stats, equipment and skills unset. Whoever uses it must assign
        /// them and run the refresh steps.
        /// </summary>
        public Monster()
        {
        }

        public Monster(int monsterID, int level, float starLevelFactor, bool isBoss = false)
        {
            // Order matters here. ID loads the base object every template lookup needs, and Level
            // loads the growth factor that refreshBaseAttributes uses. StarLevelFactor must be set
            // before stats and equipment unlock status are computed from it.
            ID = monsterID;
            Level = level;
            StarLevelFactor = starLevelFactor;
            // Writing the field skips the HallowPowerLv setter's refreshUnlockedSkills here; the
            // explicit call at the end unlocks the skills instead.
            hallowPowerLv = Formulas.CalcMonsterHallowPowerLv(level);
            IsBoss = isBoss;
            initEquipments();
            refreshBaseAttributes();
            refreshEquipmentsUnlockStatus();
            refreshAbilityAttributes();
            refreshUnlockedSkills();
        }

        public virtual void Dispose()
        {
            disposeEquipments();
            GC.SuppressFinalize(this);
        }

        public bool HasAbility(string abilityName)
        {
            // Matching is exact and case-sensitive. A base entry with no ability list means the
            // monster has no abilities.
            if (Abilities == null)
            {
                return false;
            }
            foreach (string ability in Abilities)
            {
                if (ability.Equals(abilityName))
                {
                    return true;
                }
            }
            return false;
        }

        public void AdjustAttack(float adjustFactor)
        {
            // Factors of zero or below are ignored. The result is truncated: Attack 105 with
            // factor 1.5 gives 157.5, stored as 157. Each equipment piece is scaled by the same
            // factor. A later refreshBaseAttributes recomputes Attack without the adjustment.
            if (adjustFactor > 0f)
            {
                Attack = (int) (Attack * adjustFactor);
                foreach (Equipment equipment in getAllEquipments())
                {
                    equipment.AdjustAttack(adjustFactor);
                }
            }
        }

        public void AdjustHp(float adjustFactor)
        {
            if (adjustFactor > 0f)
            {
                // Follows the same rule as AdjustAttack: Hp 999 with factor 0.5 gives 499.5,
                // stored as 499.
                Hp = (int) (Hp * adjustFactor);
                foreach (Equipment equipment in getAllEquipments())
                {
                    equipment.AdjustHp(adjustFactor);
                }
            }
        }

        public void AdjustInitialRage(int rage)
        {
            // Overwrites rather than adds. The constructor never sets it, so it stays 0 until this
            // is called.
            InitialRage = rage;
        }

        public Equipment GetEquipment(EquipmentType type)
        {
            switch (type)
            {
                case EquipmentType.Weapon:
                    return Weapon;
                case EquipmentType.Gloves:
                    return Gloves;
                case EquipmentType.Armour:
                    return Armour;
                case EquipmentType.Helmet:
                    return Helmet;
                case EquipmentType.Boots:
                    return Boots;
                case EquipmentType.Ring:
                    return Ring;
                // Unlisted types fall back to the weapon.
                default:
                    return Weapon;
            }
        }

        protected virtual void initEquipments()
        {
            int template = GrowthFactorTemplate;
            // Quality rises one step per 10 levels up to the cap, so level 25 gives 25 / 10 + 1 =
            // 3. Equipment level trails the monster level by 5 and is clamped between 1 and the
            // cap: level 3 gives 1 and level 25 gives 20.
            int qualityLevel = Math.Min(Level / 10 + 1, EquipmentCore.Instance.MaxEquipmentQualityLevel);
            int equipmentLevel = Math.Min(Math.Max(Level - 5, 1), EquipmentCore.Instance.MaxEquipmentLevel);
            // All six pieces share the growth-factor template, and each gets a fresh UID.
            Weapon = new Equipment(UIDUTIL.CreateUID(), RoleType.Monster, template, EquipmentType.Weapon, qualityLevel, equipmentLevel);
            Gloves = new Equipment(UIDUTIL.CreateUID(), RoleType.Monster, template, EquipmentType.Gloves, qualityLevel, equipmentLevel);
            Armour = new Equipment(UIDUTIL.CreateUID(), RoleType.Monster, template, EquipmentType.Armour, qualityLevel, equipmentLevel);
            Helmet = new Equipment(UIDUTIL.CreateUID(), RoleType.Monster, template, EquipmentType.Helmet, qualityLevel, equipmentLevel);
            Boots = new Equipment(UIDUTIL.CreateUID(), RoleType.Monster, template, EquipmentType.Boots, qualityLevel, equipmentLevel);
            Ring = new Equipment(UIDUTIL.CreateUID(), RoleType.Monster, template, EquipmentType.Ring, qualityLevel, equipmentLevel);
        }

        protected void refreshBaseAttributes()
        {
            // Each stat comes from the template's initial value, Level, the matching growth factor
            // and StarLevelFactor. GrowthFactor must already be loaded through the Level setter.
            AttributesInfo initAttrs = MonsterCore.Instance.GetInitAttrs(GrowthFactorTemplate);
            Hp = Formulas.CalcBaseAttributes(initAttrs.Hp, Level, GrowthFactor.HPFactor, StarLevelFactor);
            Attack = Formulas.CalcBaseAttributes(initAttrs.Atk, Level, GrowthFactor.AttackFactor, StarLevelFactor);
            Defense = Formulas.CalcBaseAttributes(initAttrs.Def, Level, GrowthFactor.DefenseFactor, StarLevelFactor);
            Speed = Formulas.CalcBaseAttributes(initAttrs.Speed, Level, GrowthFactor.SpeedFactor, StarLevelFactor);
            MagicDef = Formulas.CalcBaseAttributes(initAttrs.MagicDef, Level, GrowthFactor.MagicDefFactor, StarLevelFactor);
        }

        protected void refreshEquipmentsUnlockStatus()
        {
            foreach (Equipment equipment in getAllEquipments())
            {
                refreshEquipmentUnlockStatus(equipment);
            }
        }

        protected void refreshEquipmentUnlockStatus(Equipment equipment)
        {
            if (equipment == null)
            {
                return;
            }
            // A piece is unlocked once the derived StarLevel reaches the star required for this
            // template and slot.
            int requiredStarLevel = EquipmentCore.Instance.GetRequiredStarLevelToUnlockEquipment(GrowthFactorTemplate, equipment.Type);
            equipment.SetUnlocked(StarLevel >= requiredStarLevel);
        }

        protected virtual void refreshAbilityAttributes()
        {
            // Abilities the monster lacks give 0. Without CriticalHit the critical damage
            // multiplier is 1, adding nothing.
            CriticalHit = HasAbility("CriticalHit") ? AbilityCore.Instance.GetAbilityValue(AbilityTemplate, "CriticalHit", Level) : 0;
            Block = HasAbility("Block") ? AbilityCore.Instance.GetAbilityValue(AbilityTemplate, "Block", Level) : 0;
            HitBack = HasAbility("HitBack") ? AbilityCore.Instance.GetAbilityValue(AbilityTemplate, "HitBack", Level) : 0;
            Dodge = HasAbility("Dodge") ? AbilityCore.Instance.GetAbilityValue(AbilityTemplate, "Dodge", Level) : 0;
            CriticalHitDamage = HasAbility("CriticalHit") ? Formulas.CalcMonsterCriticalHitDamage() : 1f;
        }

        protected void refreshGrowthFactor()
        {
            GrowthFactor = MonsterCore.Instance.GetGrowthFactor(GrowthFactorTemplate, Level);
        }

        protected virtual void refreshUnlockedSkills()
        {
            // The dictionary is created on first use, so later calls keep earlier entries.
            if (SkillsInfo == null)
            {
                SkillsInfo = new Dictionary<int, int>();
            }
            List<int> skills = new List<int>(NormalSkills);
            skills.Add(UniqueSkill);
            skills.AddRange(PassiveSkills);
            // GetUnlockedSkills filters the combined list by the current hallow power level.
            skills = SkillCore.Instance.GetUnlockedSkills(skills, HallowPowerLv);
            foreach (int skill in skills)
            {
                // Known skills keep their stored level, and a skill listed twice is added once. A
                // new skill gets a level derived from the maximum for its required quality at the
                // current Level.
                if (SkillsInfo.ContainsKey(skill))
                {
                    continue;
                }
                int qualityLevel = SkillCore.Instance.GetRequiredQualityLevel(skill);
                int maxSkillLevel = Formulas.CalcMaxSkillLevel(qualityLevel, Level);
                int skillLevel = Formulas.CalcMonsterSkillLevel(maxSkillLevel, Level);
                SkillsInfo.Add(skill, skillLevel);
            }
        }

        protected Equipment[] getAllEquipments()
        {
            // Builds a new array on each call in a fixed slot order; any unassigned slot appears
            // as null.
            return new Equipment[] { Weapon, Gloves, Armour, Helmet, Boots, Ring };
        }

        private Dictionary<int, int> getSkillsInfoOfType(SkillType skillType)
        {
            Dictionary<int, int> result = new Dictionary<int, int>();
            foreach (KeyValuePair<int, int> skill in SkillsInfo)
            {
                if (SkillCore.Instance.GetSkillType(skill.Key) == skillType)
                {
                    result.Add(skill.Key, skill.Value);
                }
            }
            return result;
        }

        private int getEquipmentBaseAttribute(string attributeName)
        {
            int total = 0;
            foreach (Equipment equipment in getAllEquipments())
            {
                if (equipment == null)
                {
                    continue;
                }
                // The property is looked up on the runtime type, so a subclass of Equipment can
                // supply it. Convert.ToInt32 rounds a non-integer value to the nearest integer.
                PropertyInfo property = equipment.GetType().GetProperty(attributeName);
                if (property != null)
                {
                    total += Convert.ToInt32(property.GetValue(equipment, null));
                }
            }
            return total;
        }

        private void disposeEquipments()
        {
            // Each slot is null-checked, so a monster built with the parameterless constructor can
            // still be disposed.
            if (Weapon != null)
            {
                Weapon.Dispose();
            }
            if (Gloves != null)
            {
                Gloves.Dispose();
            }
            if (Armour != null)
            {
                Armour.Dispose();
            }
            if (Helmet != null)
            {
                Helmet.Dispose();
            }
            if (Boots != null)
            {
                Boots.Dispose();
            }
            if (Ring != null)
            {
                Ring.Dispose();
            }
        }
    }
}
