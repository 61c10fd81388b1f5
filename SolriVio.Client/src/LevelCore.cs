/*
 * Builds lookup tables of per-role base attributes, per-level growth factors and star-level
 * multipliers from config, and answers queries against them. Init must run once after config is
 * loaded. It sets MaxCharacterLevel before building the growth table, because that table is filled
 * for every level from 1 up to the maximum. A level without its own growth row inherits the
 * nearest lower configured row. Lookups with unknown keys return an all-zero attribute set, null
 * or 0f instead of throwing.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Base.Config;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    public class LevelCore
    {

        /// <summary>
        /// Created when the type initializes, but its tables stay empty until Init is called on it.
        /// </summary>
        private static readonly LevelCore instance = new LevelCore();

        public static LevelCore Instance
        {
            get { return instance; }
        }

        private int maxCharacterLevel;

        public int MaxCharacterLevel
        {
            get { return maxCharacterLevel; }
            private set { maxCharacterLevel = value; }
        }

        private int maxCharacterStarLevel;

        public int MaxCharacterStarLevel
        {
            get { return maxCharacterStarLevel; }
            private set { maxCharacterStarLevel = value; }
        }

        /// <summary>
        /// 初始初始属性
        /// </summary>
        private Dictionary<RoleType, AttributesInfo> characterInitAttrs;

        /// <summary>
        /// 各个英雄的成长系数
        /// </summary>
        private Dictionary<RoleType, Dictionary<int, CharacterGrowthFactor>> allCharacterGrowthFactorConfigs;

        /// <summary>
        /// 各个角色不同等级成长信息
        /// </summary>
        private Dictionary<RoleType, Dictionary<int, GrowthFactor>> lvToCharacterGrowthFactor;

        /// <summary>
        /// 不同星级的系数
        /// </summary>
        private Dictionary<int, float> starLevelToCharacterStarLevelFactor;


        /// <summary>
        /// Only allocates empty tables, so every lookup returns its fallback value until Init has
        /// run.
        /// </summary>
        public LevelCore()
        {
            characterInitAttrs = new Dictionary<RoleType, AttributesInfo>();
            allCharacterGrowthFactorConfigs = new Dictionary<RoleType, Dictionary<int, CharacterGrowthFactor>>();
            lvToCharacterGrowthFactor = new Dictionary<RoleType, Dictionary<int, GrowthFactor>>();
            starLevelToCharacterStarLevelFactor = new Dictionary<int, float>();
        }

        public void Init()
        {
            Common config = ConfigCore.Instance.CommonConfig;
            MaxCharacterLevel = config.MaxCharacterLevel;
            MaxCharacterStarLevel = config.MaxCharacterStarLevel;

            CharacterInitAttr[] characterInitAttr = ConfigManager.Instance.GetConfig<CharacterInitAttr[]>();
            foreach (CharacterInitAttr attr in characterInitAttr)
            {
                RoleType role = (RoleType)attr.Role;
                // Dictionary.Add throws on a repeated role, so each role may have only one
                // CharacterInitAttr row. AttributesInfo takes its values attack first, then
                // defense, HP, speed and magic defense.
                characterInitAttrs.Add(role, new AttributesInfo(attr.Attack, attr.Defense, attr.HP, attr.Speed, attr.MagicDef));
            }
            
            CharacterGrowthFactor[] allGrowths = ConfigManager.Instance.GetConfig<CharacterGrowthFactor[]>();
            foreach (CharacterGrowthFactor growth in allGrowths)
            {
                RoleType role = (RoleType)growth.Role;
                if (!allCharacterGrowthFactorConfigs.ContainsKey(role))
                {
                    allCharacterGrowthFactorConfigs.Add(role, new Dictionary<int, CharacterGrowthFactor>());
                }
                // A second growth row with the same role and level throws here.
                allCharacterGrowthFactorConfigs[role].Add(growth.Level, growth);
            }
            // Runs at this point because it needs the grouped rows above and the MaxCharacterLevel
            // set at the start of Init.
            generateCharacterGrowthFactorInfo();

            CharacterStarLevel[] starLevels = ConfigManager.Instance.GetConfig<CharacterStarLevel[]>();
            foreach (CharacterStarLevel starLevelConfig in starLevels)
            {
                // A repeated star level throws.
                starLevelToCharacterStarLevelFactor.Add(starLevelConfig.StarLevel, starLevelConfig.StarLevelFactor);
            }
        }

        public AttributesInfo GetCharacterInitAttrs(RoleType role)
        {
            if (!characterInitAttrs.ContainsKey(role))
            {
                // An unconfigured role gets a new all-zero attribute set on each call.
                return new AttributesInfo(0, 0, 0, 0, 0);
            }
            return characterInitAttrs[role];
        }

        /// <summary>
        /// 获取不同等级的成长系数
        /// </summary>
        /// <param name="role">角色类型</param>
        /// <param name="level">级别</param>
        /// <returns>对应的成长系数</returns>
        public GrowthFactor GetCharacterGrowthFactor(RoleType role, int level)
        {
            // Only levels 1 to MaxCharacterLevel are stored per role, so level 0, a negative
            // level, a level above the maximum or an unconfigured role all give null.
            if (!lvToCharacterGrowthFactor.ContainsKey(role) || !lvToCharacterGrowthFactor[role].ContainsKey(level))
            {
                return null;
            }
            return lvToCharacterGrowthFactor[role][level];
        }

        /// <summary>
        /// 根据星级获取角色星级增幅系数
        /// </summary>
        /// <param name="starLevel">角色星级</param>
        /// <returns>星级增幅系数</returns>
        public float GetCharacterStarLevelFactor(int starLevel)
        {
            if (!starLevelToCharacterStarLevelFactor.ContainsKey(starLevel))
            {
                // An unconfigured star level yields 0f rather than a neutral 1f.
                return 0f;
            }
            return starLevelToCharacterStarLevelFactor[starLevel];
        }

        /// <summary>
        /// 生成每个角色的每个级别的成长系数数据
        /// </summary>
        private void generateCharacterGrowthFactorInfo()
        {
            foreach (RoleType role in allCharacterGrowthFactorConfigs.Keys)
            {
                lvToCharacterGrowthFactor.Add(role, new Dictionary<int, GrowthFactor>());
                // Starting value of all ones, kept for every level below the role's first
                // configured row.
                GrowthFactor currentUse = new GrowthFactor(1, 1, 1, 1, 1);
                // The upper bound is read through the static Instance, not this object. Level 0 is
                // visited so that a level-0 row can seed the starting value.
                for (int lv = 0; lv <= Instance.MaxCharacterLevel; lv++)
                {
                    // Example with a maximum of 20: rows at levels 1 and 10 give levels 1–9 the
                    // level-1 factors and levels 10–20 the level-10 factors. A role whose first
                    // row is at level 5 gets all ones for levels 1–4.
                    if (allCharacterGrowthFactorConfigs[role].ContainsKey(lv))
                    {
                        CharacterGrowthFactor config = allCharacterGrowthFactorConfigs[role][lv];
                        // GrowthFactor takes HP first, unlike AttributesInfo. Every inherited
                        // level stores this same GrowthFactor instance.
                        currentUse = new GrowthFactor(config.HPFactor, config.AttackFactor, config.DefenseFactor,config.SpeedFactor,config.MagicDefFactor);
                    }
                    // A level-0 row can seed currentUse, but level 0 itself is never stored.
                    if (lv > 0)
                    {
                        lvToCharacterGrowthFactor[role].Add(lv, currentUse);
                    }
                }
            }
        }
    }

}
