/*
 * Holds the client-side view of a pet owned by a TitanCharacter, filled in piece by piece from
 * key/value updates. RefreshFields sends each entry to refresh, which casts the value and stores
 * it. Setting "ID" also copies the name, model, surface, skill IDs, ability names and fighting
 * mode from the monster table, and setting "Divinity" recomputes the divinity rage. SkillsInfo is
 * replaced as a whole by RefreshSkillsInfo, and the NormalSkills, UniqueSkills and PassiveSkills
 * views rebuild a filtered copy from it on every read. GetInitRage combines the divinity rage with
 * the consume info stored by UpdateTitanConsume, depending on the opponent's first-titan-combat
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolriVio.Base;

namespace SolriVio.Client
{
    /// <summary>
    /// 图纳（巨兽）对象
    /// 巨兽大师的宠物
    /// </summary>
    public class TitanPet
    {
        #region 字段

        /// <summary>
        /// Each scalar field below is written only through its private setter inside refresh, so it
        /// stays at its default (0, 0f or null) until a matching key arrives in RefreshFields.
        /// </summary>
        private string uid;
        private int id;
        private int level;
        private int divinity;
        private int totalHp;
        private int totalAtk;
        private int totalDef;
        private int totalSpeed;
        private int totalMagicDef;
        private int totalCriticalHit;
        private int totalBlock;
        private int totalHitBack;
        private int totalDodge;
        private float criticalHitDamage;
        private int hallowPowerLv;
        private int starLevel;

        /// <summary>
        /// Force breakdown values are stored as received; Force is its own key and is not summed
        /// from the parts here.
        /// </summary>
        private int equipmentForce;
        private int skillForce;
        private int hallowPowerForce;
        private int divinityForce;
        private int starLevelForce;
        private int force;

        /// <summary>
        /// Name through fightingMode are not sent as keys of their own; refresh fills them from the
        /// monster table when the "ID" key is applied.
        /// </summary>
        private string name;
        private string model;
        private uint surface;
        private int basicSkill;
        /// <summary>
        /// Stays null until RefreshSkillsInfo is called, and the three skill-type views enumerate
        /// it, so they need that call first.
        /// </summary>
        private Dictionary<int, int> skillsInfo;
        private int hitBackSkill;
        private int rushSkill;
        private string[] abilities;
        private FightingMode fightingMode;
        /// <summary>
        /// Derived from Divinity inside refresh rather than set directly, so it changes only when a
        /// "Divinity" key is applied.
        /// </summary>
        private int divinityRage;
        /// <summary>
        /// Stays null until UpdateTitanConsume is called; GetInitRage reads its Rage, so that call
        /// must come before asking for the initial rage.
        /// </summary>
        private TitanConsumeInfo titanConsume;

        /// <summary>
        /// Set once by the constructor and never replaced; GetInitRage reads its IsFirstTitanCombat
        /// flag.
        /// </summary>
        private Character opponent;
        /// <summary>
        /// Not set by the constructor; stays null until SetOwner is called.
        /// </summary>
        private TitanCharacter owner;

        #endregion

        #region 属性

        /// <summary>
        /// 图纳编号
        /// </summary>
        public string UID { get { return this.uid; } private set { this.uid = value; } }

        /// <summary>
        /// 萌兽ID
        /// </summary>
        public int ID { get { return this.id; } private set { this.id = value; } }

        /// <summary>
        /// 图纳等级
        /// </summary>
        public int Level { get { return this.level; } private set { this.level = value; } }

        /// <summary>
        /// 神性等级
        /// </summary>
        public int Divinity { get { return this.divinity; } private set { this.divinity = value; } }

        /// <summary>
        /// 总生命
        /// </summary>
        public int TotalHp { get { return this.totalHp; } private set { this.totalHp = value; } }

        /// <summary>
        /// 总攻击
        /// </summary>
        public int TotalAtk { get { return this.totalAtk; } private set { this.totalAtk = value; } }

        /// <summary>
        /// 总防御
        /// </summary>
        public int TotalDef { get { return this.totalDef; } private set { this.totalDef = value; } }

        /// <summary>
        /// 总速度
        /// </summary>
        public int TotalSpeed { get { return this.totalSpeed; } private set { this.totalSpeed = value; } }

        /// <summary>
        /// 总法防
        /// </summary>
        public int TotalMagicDef { get { return this.totalMagicDef; } private set { this.totalMagicDef = value; } }

        /// <summary>
        /// 总暴击
        /// </summary>
        public int TotalCriticalHit { get { return this.totalCriticalHit; } private set { this.totalCriticalHit = value; } }

        /// <summary>
        /// 总格挡
        /// </summary>
        public int TotalBlock { get { return this.totalBlock; } private set { this.totalBlock = value; } }

        /// <summary>
        /// 总反击
        /// </summary>
        public int TotalHitBack { get { return this.totalHitBack; } private set { this.totalHitBack = value; } }

        /// <summary>
        /// 总闪避
        /// </summary>
        public int TotalDodge { get { return this.totalDodge; } private set { this.totalDodge = value; } }

        /// <summary>
        /// 暴击时伤害倍数
        /// </summary>
        public float CriticalHitDamage { get { return this.criticalHitDamage; } private set { this.criticalHitDamage = value; } }

        /// <summary>
        /// 圣力等级（未升阶前）
        /// </summary>
        public int HallowPowerLv { get { return this.hallowPowerLv; } private set { this.hallowPowerLv = value; } }

        /// <summary>
        /// 圣力阶级（已升阶）
        /// </summary>
        public int StarLevel { get { return this.starLevel; } private set { this.starLevel = value; } }

        /// <summary>
        /// 装备战力
        /// </summary>
        public int EquipmentForce { get { return this.equipmentForce; } private set { this.equipmentForce = value; } }

        /// <summary>
        /// 技能战力
        /// </summary>
        public int SkillForce { get { return this.skillForce; } private set { this.skillForce = value; } }

        /// <summary>
        /// 圣力战力
        /// </summary>
        public int HallowPowerForce { get { return this.hallowPowerForce; } private set { this.hallowPowerForce = value; } }

        /// <summary>
        /// 神性战力
        /// </summary>
        public int DivinityForce { get { return this.divinityForce; } private set { this.divinityForce = value; } }

        /// <summary>
        /// 阶级战力
        /// </summary>
        public int StarLevelForce { get { return this.starLevelForce; } private set { this.starLevelForce = value; } }

        /// <summary>
        /// 伙伴战力
        /// </summary>
        public int Force { get { return this.force; } private set { this.force = value; } }


        /// <summary>
        /// 图纳名
        /// </summary>
        public string Name { get { return this.name; } private set { this.name = value; } }

        /// <summary>
        /// 图纳模型
        /// </summary>
        public string Model { get { return this.model; } private set { this.model = value; } }

        /// <summary>
        /// 图纳面板编号
        /// </summary>
        public uint Surface { get { return this.surface; } private set { this.surface = value; } }

        /// <summary>
        /// 斗气技能ID
        /// </summary>
        public int BasicSkill { get { return this.basicSkill; } private set { this.basicSkill = value; } }

        /// <summary>
        /// 技能信息
        /// Key为技能ID
        /// Value为技能等级
        /// </summary>
        public Dictionary<int, int> SkillsInfo { get { return this.skillsInfo; } private set { this.skillsInfo = value; } }

        /// <summary>
        /// 击退技能ID
        /// </summary>
        public int HitBackSkill { get { return this.hitBackSkill; } private set { this.hitBackSkill = value; } }

        /// <summary>
        /// 擒拿技能ID
        /// </summary>
        public int RushSkill { get { return this.rushSkill; } private set { this.rushSkill = value; } }

        /// <summary>
        /// 固有能力中文名列表
        /// </summary>
        public string[] Abilities { get { return this.abilities; } private set { this.abilities = value; } }

        /// <summary>
        /// 战斗模式
        /// </summary>
        public FightingMode FightingMode { get { return this.fightingMode; } private set { this.fightingMode = value; } }

        /// <summary>
        /// 神性初始怒气
        /// </summary>
        public int DivinityRage { get { return this.divinityRage; } private set { this.divinityRage = value; } }
        /// <summary>
        /// 图纳释放消耗相关信息
        /// </summary>
        public TitanConsumeInfo TitanConsume { get { return this.titanConsume; } private set { this.titanConsume = value; } }

        /// <summary>
        /// 宿敌
        /// </summary>
        public Character Opponent { get { return this.opponent; } private set { this.opponent = value; } }

        /// <summary>
        /// 宠物主人
        /// </summary>
        public TitanCharacter Owner { get { return this.owner; } private set { this.owner = value; } }

        /// <summary>
        /// 普通技能
        /// </summary>
        public Dictionary<int, int> NormalSkills
        {
            // Builds a new dictionary on every read, so changing the result never touches
            // SkillsInfo, and each read pays for a type lookup per skill.
            get
            {
                var dict = new Dictionary<int, int>();
                foreach (var kv in this.SkillsInfo)
                {
                    // The type comes from SkillCore by skill ID, so the same SkillsInfo can split
                    // differently if SkillCore's data changes between reads.
                    var skillType = SkillCore.Instance.GetSkillType(kv.Key);
                    if (skillType != SkillType.Normal)
                        continue;
                    // Add cannot hit a duplicate key here because the keys are taken from another
                    // dictionary.
                    dict.Add(kv.Key, kv.Value);
                }
                return dict;
            }
        }

        /// <summary>
        /// 专有技能
        /// </summary>
        public Dictionary<int, int> UniqueSkills
        {
            // Same filtering as NormalSkills, keeping only skills whose type is SkillType.Unique;
            // a new dictionary is built on each read.
            get
            {
                var dict = new Dictionary<int, int>();
                foreach (var kv in this.SkillsInfo)
                {
                    var skillType = SkillCore.Instance.GetSkillType(kv.Key);
                    if (skillType != SkillType.Unique)
                        continue;
                    dict.Add(kv.Key, kv.Value);
                }
                return dict;
            }
        }

        /// <summary>
        /// 被动技能
        /// </summary>
        public Dictionary<int, int> PassiveSkills
        {
            // Same filtering again for SkillType.Passive; a skill whose type is none of the three
            // kinds appears in none of these views.
            get
            {
                var dict = new Dictionary<int, int>();
                foreach (var kv in this.SkillsInfo)
                {
                    var skillType = SkillCore.Instance.GetSkillType(kv.Key);
                    if (skillType != SkillType.Passive)
                        continue;
                    dict.Add(kv.Key, kv.Value);
                }
                return dict;
            }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// Only the opponent is set here; the owner, fields, skills and consume info all arrive
        /// through later calls.
        /// </summary>
        public TitanPet(Character opponent)
        {
            this.Opponent = opponent;
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 设置主人
        /// </summary>
        /// <param name="owner"></param>
        public void SetOwner(TitanCharacter owner)
        {
            this.Owner = owner;
        }

        /// <summary>
        /// 刷新基本信息
        /// </summary>
        /// <param name="fields"></param>
        public void RefreshFields(Dictionary<string, object> fields)
        {
            // Entries are applied in the dictionary's enumeration order, and each key writes its
            // own fields, so order between keys does not change the result; unknown keys are
            // ignored by refresh.
            foreach (var kv in fields)
            {
                // refresh casts the boxed value to the exact expected type, so an "int" field sent
                // as a boxed long or double throws InvalidCastException and stops the remaining
                // entries from being applied.
                this.refresh(kv.Key, kv.Value);
            }
        }

        /// <summary>
        /// 刷新技能信息
        /// </summary>
        /// <param name="skillsInfo"></param>
        public void RefreshSkillsInfo(Dictionary<int, int> skillsInfo)
        {
            // Stores the caller's dictionary reference itself, so later edits made by the caller
            // to that dictionary show up in SkillsInfo and in the skill views.
            this.SkillsInfo = skillsInfo;
        }

        /// <summary>
        /// 更新图纳释放消耗
        /// </summary>
        /// <param name="consumeInfo"></param>
        public void UpdateTitanConsume(TitanConsumeInfo consumeInfo)
        {
            // Replaces the whole consume info; the next GetInitRage call reads its Rage.
            this.TitanConsume = consumeInfo;
        }

        /// <summary>
        /// 获取初始怒气
        /// </summary>
        /// <returns></returns>
        public int GetInitRage()
        {
            // On the opponent's first titan combat the larger of the two rages wins, for example
            // DivinityRage 30 and consume Rage 20 give 30, while DivinityRage 10 gives 20;
            // otherwise only the consume Rage is used, so 20 in both cases.
            return this.Opponent.IsFirstTitanCombat ? Math.Max(this.DivinityRage, this.TitanConsume.Rage) : this.TitanConsume.Rage;
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 刷新图纳的基本信息
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private void refresh(string key, object value)
        {
            // Keys match the property names exactly and case-sensitively; a key spelled any other
            // way falls through to default and is silently dropped.
            switch (key)
            {
                case "UID":
                    this.UID = (string)value;
                    break;
                case "ID":
                    // Besides storing the ID, this case overwrites every monster-derived field, so
                    // a later "ID" update fully replaces name, model, surface, skills, abilities
                    // and fighting mode.
                    this.ID = (int)value;
                    // The monster entry is dereferenced right away, so an ID the monster table
                    // cannot resolve stops the update here.
                    var monster = MonsterCore.Instance.GetMonsterByID(this.ID);
                    this.Name = monster.Name;
                    this.Model = monster.Model;
                    // The surface is built from the monster's index in MonsterCore, not from the
                    // ID itself.
                    this.Surface = SurfaceHelper.BuildMonsterSurface(MonsterCore.Instance.GetMonsterIndex(this.ID));
                    this.HitBackSkill = monster.HitBackSkill;
                    this.RushSkill = monster.RushSkill;
                    this.BasicSkill = monster.BasicSkill;
                    // Ability names are looked up through the monster's ability template and
                    // stored as returned.
                    this.Abilities = AbilityCore.Instance.GetAbilityNames(monster.AbilityTemplate);
                    this.FightingMode = monster.FightingMode;
                    break;
                case "Level":
                    this.Level = (int)value;
                    break;
                case "Divinity":
                    this.Divinity = (int)value;
                    // The rage is computed from the new divinity level and the configured upgrade
                    // rage; a later config change is not picked up until another "Divinity" key
                    // arrives.
                    this.DivinityRage = Formulas.CalcDivinityRage(this.Divinity, ConfigCore.Instance.CommonConfig.DivinityUpgradeRage);
                    break;
                case "TotalHp":
                    this.TotalHp = (int)value;
                    break;
                case "TotalAtk":
                    this.TotalAtk = (int)value;
                    break;
                case "TotalDef":
                    this.TotalDef = (int)value;
                    break;
                case "TotalSpeed":
                    this.TotalSpeed = (int)value;
                    break;
                case "TotalMagicDef":
                    this.TotalMagicDef = (int)value;
                    break;
                case "TotalCriticalHit":
                    this.TotalCriticalHit = (int)value;
                    break;
                case "TotalBlock":
                    this.TotalBlock = (int)value;
                    break;
                case "TotalHitBack":
                    this.TotalHitBack = (int)value;
                    break;
                case "TotalDodge":
                    this.TotalDodge = (int)value;
                    break;
                case "CriticalHitDamage":
                    // Unboxing to float needs a boxed float; a boxed double or int here throws
                    // InvalidCastException.
                    this.CriticalHitDamage = (float)value;
                    break;
                case "HallowPowerLv":
                    this.HallowPowerLv = (int)value;
                    break;
                case "StarLevel":
                    this.StarLevel = (int)value;
                    break;
                case "EquipmentForce":
                    this.EquipmentForce = (int)value;
                    break;
                case "SkillForce":
                    this.SkillForce = (int)value;
                    break;
                case "HallowPowerForce":
                    this.HallowPowerForce = (int)value;
                    break;
                case "DivinityForce":
                    this.DivinityForce = (int)value;
                    break;
                case "StarLevelForce":
                    this.StarLevelForce = (int)value;
                    break;
                case "Force":
                    this.Force = (int)value;
                    break;
                // Unknown keys do nothing, so the sender can include extra fields without
                // affecting this object.
                default:
                    break;
            }
        }

        #endregion
    }
}
