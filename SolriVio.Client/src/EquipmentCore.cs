/*
 * Loads the equipment config tables into nested lookup dictionaries and answers queries from them
 * through one shared instance. Init reads each table through ConfigManager and has to run before
 * any getter. It is meant to run once, since most loads use Dictionary.Add and a second call would
 * add existing keys again. The order of steps matters: upgrade info is loaded before
 * MaxEquipmentLevel is derived, and per-level material costs are built from local copies of the
 * upgrade and material tables because the material map is filled later. Most getters return a
 * sentinel for unknown keys, such as null, -1, 0, an empty string or Int32.MaxValue, but several
 * index straight into the maps and throw instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolriVio.Base;
using SolriVio.Client.Config;


namespace SolriVio.Client
{
    /// <summary>
    /// Instance exposes one shared object created at type initialization; its maps stay empty until
    /// Init runs.
    /// </summary>
    public class EquipmentCore
    {
        #region 成员变量
        private static readonly EquipmentCore _instance = new EquipmentCore();
        /// <summary>
        /// Copied from CommonConfig at the start of Init; it also selects which upgrade-info row
        /// sets MaxEquipmentLevel.
        /// </summary>
        private int _maxEquipmentQualityLevel;                                                                                          // 装备品质等级上限
        /// <summary>
        /// Derived rather than read: it is the MaxStrengthenLv of the upgrade-info row whose
        /// quality level equals the quality cap, or 0 when no such row exists. GetGrowthFactor
        /// rejects levels above it.
        /// </summary>
        private int _maxEquipmentLevel;                                                                                                 // 装备强化等级上限
        private Dictionary<int, Config.Equipment> allConfigs;                                                                                               // 记录装备配置ID和装备配置对象的映射
        private Dictionary<int, string> allPrefixNames;                                                                                                     // 记录装备品质等级和名字前缀的映射
        private Dictionary<RoleType, Dictionary<EquipmentType, string>> allPostfixNames;                                                                    // 记录不同角色的装备名字所用后缀
        /// <summary>
        /// Filled from each row's MonsterID column, while GetPetPostfixName queries it with its
        /// templateID argument, so the two are used as the same key.
        /// </summary>
        private Dictionary<int, Dictionary<EquipmentType, string>> allPetPostfixNames;                                                                      // 记录宠物模板ID和装备名字所用后缀
        /// <summary>
        /// For each part type, holds the postfix of the first pet row with that type in table
        /// order; it is the fallback when a pet has no entry of its own.
        /// </summary>
        private Dictionary<EquipmentType, string> defaultPetPostfixNames;                                                                                   // 记录宠物模板ID不存在时所用装备名字后缀
        private Dictionary<int, EquipmentUpgradeInfo> allEquipmentUpgradeInfo;                                                // 记录装备品质等级和对应的可以强化的最大等级
        /// <summary>
        /// Built by buildEquipMatTypeConsumeMapping; each inner key is the Lv column of a consume
        /// row, which must also exist as a QualityLv in the upgrade-info table.
        /// </summary>
        private Dictionary<EquipMatType, Dictionary<int, EquipmentUpgradeData>> allEquipmentMaterialInfo;                     // 记录不同消耗类型，每一级装备强化的所需材料
        private Dictionary<FightingMode, Dictionary<EquipmentType, EquipMatType>> fightingModeToEquipMat;                              // 记录不同战斗模式和装备部位对应的强化材料类型
        private Dictionary<int, EquipmentUpgradeMaterial> allEquipmentMatConfig;                                              // 记录强化材料配置数据
        private Dictionary<int, List<int>> allEquipMatMappingMissions;                                                                      // 记录不同的强化材料对应的来源副本统关任务
        private Dictionary<RoleType, Dictionary<int, Dictionary<EquipmentType, AttributesInfo>>> initAttrs;                                                 // 记录装备的初始属性
        /// <summary>
        /// Innermost level keys may be sparse; GetGrowthFactor uses the nearest defined level at or
        /// below the requested one.
        /// </summary>
        private Dictionary<RoleType, Dictionary<int, Dictionary<EquipmentType, Dictionary<int, EquipmentGrowthFactor>>>> allGrowthFactorConfigs;                           // 记录所有的成长率数据
        private Dictionary<int, float> qualityLvToStarLevelFactor;                                                                                              // 记录品质等级到星级系数的映射
        private Dictionary<RoleType, Dictionary<int, Dictionary<EquipmentType, Dictionary<int, int>>>> qualityLvToEquipmentID;   // 记录装备所属角色、模板ID、部位、品质等级到装备ID的映射
        /// <summary>
        /// The inner int key is a dense 0-based index over that role and part's equipment IDs
        /// sorted ascending, built by buildModelIndexForEquipments.
        /// </summary>
        private Dictionary<RoleType, Dictionary<EquipmentType, Dictionary<int, int>>> modelIndexToEquipmentID;                   // 记录装备所属角色、装备部位和装备外观索引到装备ID的映射
        private Dictionary<int, Dictionary<EquipmentType, int>> petEquipmentTypeToUnlockStarLevel;                                      // 记录不同宠物装备部位对应的孔位解锁所需的星级
        private Dictionary<RoleType, CharacterEquipmentIconType> allCharacterEquipmentIconTypeConfig;                                    // 记录不同角色的武器和防具的图标类型
        private Dictionary<FightingMode, PetEquipmentIconType> allPetEquipmentIconTypeConfig;                                               // 记录不同战斗模式宠物的武器和防具的图标类型
        #endregion



        #region 构造与初始化
        public static EquipmentCore Instance { get { return _instance; } }
        public int MaxEquipmentQualityLevel { get { return _maxEquipmentQualityLevel; } private set { _maxEquipmentQualityLevel = value; } }
        public int MaxEquipmentLevel { get { return _maxEquipmentLevel; } private set { _maxEquipmentLevel = value; } }
        /// <summary>
        /// Only allocates empty maps; no config is read until Init.
        /// </summary>
        public EquipmentCore()
        {
            allConfigs = new Dictionary<int, Config.Equipment>();
            allPrefixNames = new Dictionary<int, string>();
            allPostfixNames = new Dictionary<RoleType, Dictionary<EquipmentType, string>>();
            allPetPostfixNames = new Dictionary<int, Dictionary<EquipmentType, string>>();
            defaultPetPostfixNames = new Dictionary<EquipmentType, string>();
            allEquipmentUpgradeInfo = new Dictionary<int, EquipmentUpgradeInfo>();
            allEquipmentMaterialInfo = new Dictionary<EquipMatType, Dictionary<int, EquipmentUpgradeData>>();
            allEquipmentMatConfig = new Dictionary<int, EquipmentUpgradeMaterial>();
            initAttrs = new Dictionary<RoleType, Dictionary<int, Dictionary<EquipmentType, AttributesInfo>>>();
            allGrowthFactorConfigs = new Dictionary<RoleType, Dictionary<int, Dictionary<EquipmentType, Dictionary<int, EquipmentGrowthFactor>>>>();
            qualityLvToStarLevelFactor = new Dictionary<int, float>();
            qualityLvToEquipmentID = new Dictionary<RoleType, Dictionary<int, Dictionary<EquipmentType, Dictionary<int, int>>>>();
            modelIndexToEquipmentID = new Dictionary<RoleType, Dictionary<EquipmentType, Dictionary<int, int>>>();
            petEquipmentTypeToUnlockStarLevel = new Dictionary<int, Dictionary<EquipmentType, int>>();
            fightingModeToEquipMat = new Dictionary<FightingMode, Dictionary<EquipmentType, EquipMatType>>();
            allEquipMatMappingMissions = new Dictionary<int, List<int>>();
            allCharacterEquipmentIconTypeConfig = new Dictionary<RoleType, CharacterEquipmentIconType>();
            allPetEquipmentIconTypeConfig = new Dictionary<FightingMode, PetEquipmentIconType>();
        }
        /// <summary>
        /// Reads every table once, except EquipmentUpgradeInfo and EquipmentUpgradeMaterial, which
        /// the build helpers read again. The equipment array read here is reused later for the
        /// quality-to-ID map.
        /// </summary>
        public void Init()
        {
            // 获取装备品质等级上限
            MaxEquipmentQualityLevel = ConfigCore.Instance.CommonConfig.MaxEquipmentQualityLevel;

            #region 读取装备配置
            Config.Equipment[] equipmentConfigs = ConfigManager.Instance.GetConfig<Config.Equipment[]>();
            foreach (Config.Equipment config in equipmentConfigs)
            {
                // Equipment IDs must be unique; Dictionary.Add throws on a repeated ID, which
                // stops Init midway.
                allConfigs.Add(config.ID, config);
            }
            #endregion

            #region 读取装备强化上限配置
            // Has to load before MaxEquipmentLevel is computed below, because GetMaxStrengthenLv
            // reads this map. For example, with a quality cap of 5 and a QualityLv 5 row whose
            // MaxStrengthenLv is 60, MaxEquipmentLevel becomes 60; with no such row it becomes 0.
            EquipmentUpgradeInfo[] equipmentUpgradInfos = ConfigManager.Instance.GetConfig<EquipmentUpgradeInfo[]>();
            foreach (var equipmentUpgradeInfo in equipmentUpgradInfos)
            {
                // One row per quality level; a duplicate QualityLv throws here.
                allEquipmentUpgradeInfo.Add(equipmentUpgradeInfo.QualityLv, equipmentUpgradeInfo);
            }
            // 根据最大可以强化的品质等级计算出能够强化的最大等级
            MaxEquipmentLevel = GetMaxStrengthenLv(this.MaxEquipmentQualityLevel);
            #endregion

            #region 读取装备名字前缀配置
            EquipmentPrefixName[] equipmentPrefixNames = ConfigManager.Instance.GetConfig<EquipmentPrefixName[]>();
            foreach (var equipmentPrefixName in equipmentPrefixNames)
            {
                // A duplicate quality level throws here.
                allPrefixNames.Add(equipmentPrefixName.QualityLv, equipmentPrefixName.PrefixName);
            }
            #endregion

            #region 读取装备名字后缀配置
            EquipmentPostfixName[] equipmentPostfixNames = ConfigManager.Instance.GetConfig<EquipmentPostfixName[]>();
            foreach (var equipmentPostfixName in equipmentPostfixNames)
            {
                RoleType role = (RoleType)equipmentPostfixName.RoleRequire;
                if (!allPostfixNames.ContainsKey(role))
                {
                    allPostfixNames.Add(role, new Dictionary<EquipmentType, string>());
                }
                EquipmentType type = (EquipmentType)equipmentPostfixName.Type;
                // When a role has two rows for the same part, the first row's postfix is kept and
                // later rows are ignored.
                if (!allPostfixNames[role].ContainsKey(type))
                {
                    allPostfixNames[role].Add(type, equipmentPostfixName.PostfixName);
                }
            }
            #endregion

            #region 读取宠物装备名字后缀配置
            EquipmentPostfixNameForPet[] equipmentPostfixNamesForPet = ConfigManager.Instance.GetConfig<EquipmentPostfixNameForPet[]>();
            // 调整字典中存放的数据结构
            foreach (var equipmentPostfixName in equipmentPostfixNamesForPet)
            {
                int monsterID = equipmentPostfixName.MonsterID;
                if (!allPetPostfixNames.ContainsKey(monsterID))
                {
                    allPetPostfixNames.Add(monsterID, new Dictionary<EquipmentType, string>());
                }
                EquipmentType type = (EquipmentType)equipmentPostfixName.Type;
                // The first row per monster and part wins; the same row may also seed the default
                // below.
                if (!allPetPostfixNames[monsterID].ContainsKey(type))
                {
                    allPetPostfixNames[monsterID].Add(type, equipmentPostfixName.PostfixName);
                }
                // 初始化宠物默认装备名字后缀
                if (!defaultPetPostfixNames.ContainsKey(type))
                {
                    defaultPetPostfixNames.Add(type, equipmentPostfixName.PostfixName);
                }
            }
            #endregion

            #region 读取装备初始属性
            EquipmentInitAttr[] equipmentInitAttrs = ConfigManager.Instance.GetConfig<EquipmentInitAttr[]>();
            foreach (var equipmentInitAttr in equipmentInitAttrs)
            {
                RoleType role = (RoleType)equipmentInitAttr.Role;
                if (!initAttrs.ContainsKey(role))
                {
                    initAttrs.Add(role, new Dictionary<int, Dictionary<EquipmentType, AttributesInfo>>());
                }
                int templateID = equipmentInitAttr.TemplateID;
                if (!initAttrs[role].ContainsKey(templateID))
                {
                    initAttrs[role].Add(templateID, new Dictionary<EquipmentType, AttributesInfo>());
                }
                EquipmentType type = (EquipmentType)equipmentInitAttr.Type;
                // Unlike the name tables, a second row for the same role, template and part throws
                // here instead of being ignored. AttributesInfo receives Attack, Defense, HP,
                // Speed and MagicDef in that order.
                initAttrs[role][templateID].Add(type, new AttributesInfo(equipmentInitAttr.Attack, equipmentInitAttr.Defense, equipmentInitAttr.HP, equipmentInitAttr.Speed,
                                                equipmentInitAttr.MagicDef));
            }
            #endregion

            #region 读取装备各级成长率
            EquipmentGrowthFactor[] growthFactorConfigs = ConfigManager.Instance.GetConfig<EquipmentGrowthFactor[]>();
            foreach (var growthFactorConfig in growthFactorConfigs)
            {
                RoleType role = (RoleType)growthFactorConfig.Role;
                if (!allGrowthFactorConfigs.ContainsKey(role))
                {
                    allGrowthFactorConfigs.Add(role, new Dictionary<int, Dictionary<EquipmentType, Dictionary<int, EquipmentGrowthFactor>>>());
                }
                int templateID = growthFactorConfig.TemplateID;
                if (!allGrowthFactorConfigs[role].ContainsKey(templateID))
                {
                    allGrowthFactorConfigs[role].Add(templateID, new Dictionary<EquipmentType, Dictionary<int, EquipmentGrowthFactor>>());
                }
                EquipmentType type = (EquipmentType)growthFactorConfig.Type;
                if (!allGrowthFactorConfigs[role][templateID].ContainsKey(type))
                {
                    allGrowthFactorConfigs[role][templateID].Add(type, new Dictionary<int, EquipmentGrowthFactor>());
                }
                // Levels need not be contiguous, but a repeated Level for the same role, template
                // and part throws.
                allGrowthFactorConfigs[role][templateID][type].Add(growthFactorConfig.Level, growthFactorConfig);
            }
            #endregion

            #region 初始化品质等级到星级系数的映射
            EquipmentStarLevel[] equipStarLevels = ConfigManager.Instance.GetConfig<EquipmentStarLevel[]>();
            foreach (var equipStarLevelConfig in equipStarLevels)
            {
                // A duplicate quality level throws here.
                qualityLvToStarLevelFactor.Add(equipStarLevelConfig.QualityLv, equipStarLevelConfig.StarLevelFactor);
            }
            #endregion

            // Depends on allConfigs being filled above, since it indexes every loaded equipment
            // ID.
            buildModelIndexForEquipments();

            #region 初始化宠物装备不同孔位对应的解锁星级
            PetEquipmentUnlockInfo[] petEquipmentUnlockInfos = ConfigManager.Instance.GetConfig<PetEquipmentUnlockInfo[]>();
            foreach (var petEquipmentUnlockInfo in petEquipmentUnlockInfos)
            {
                int templateID = petEquipmentUnlockInfo.TemplateID;
                // Each template may appear in only one row. Its UnlockInfo array lists part types
                // with their star levels, and a repeated template, or a repeated type within the
                // array, throws.
                petEquipmentTypeToUnlockStarLevel.Add(templateID, new Dictionary<EquipmentType, int>());
                for (int i = 0; i < petEquipmentUnlockInfo.UnlockInfo.Length; i++)
                {
                    PetEquipmentUnlockStarLevel unlockStarLevelInfo = petEquipmentUnlockInfo.UnlockInfo[i];
                    EquipmentType type = (EquipmentType)unlockStarLevelInfo.Type;
                    int starLevel = unlockStarLevelInfo.StarLevelRequired;
                    petEquipmentTypeToUnlockStarLevel[templateID].Add(type, starLevel);
                }
            }
            #endregion

            #region 构造装备品质等级到装备ID的映射
            // Reuses the equipment array read at the start. A second equipment with the same role,
            // template, part and quality level throws on the innermost Add.
            foreach (var config in equipmentConfigs)
            {
                RoleType role = (RoleType)config.RoleRequire;
                if (!qualityLvToEquipmentID.ContainsKey(role))
                {
                    qualityLvToEquipmentID.Add(role, new Dictionary<int, Dictionary<EquipmentType, Dictionary<int, int>>>());
                }
                int templateID = config.TemplateID;
                if (!qualityLvToEquipmentID[role].ContainsKey(templateID))
                {
                    qualityLvToEquipmentID[role].Add(templateID, new Dictionary<EquipmentType, Dictionary<int, int>>());
                }
                EquipmentType type = (EquipmentType)config.Type;
                if (!qualityLvToEquipmentID[role][templateID].ContainsKey(type))
                {
                    qualityLvToEquipmentID[role][templateID].Add(type, new Dictionary<int, int>());
                }
                qualityLvToEquipmentID[role][templateID][type].Add(config.QualityLv, config.ID);
            }
            #endregion

            #region 构建强化材料类型对应的消耗信息
            // Builds per-level material and money costs. It reads the upgrade and material tables
            // itself, because allEquipmentMatConfig is still empty at this point.
            buildEquipMatTypeConsumeMapping();
            #endregion

            #region 构建战斗模式对应的强化材料映射
            // GetEquipMatTypeForCharcter and GetEquipMatTypeForPet index this map directly, so
            // every mode and part they are asked about needs a row.
            buildFightingModeMappingEquipMat();
            #endregion

            #region 读取强化材料配置
            // Fills the map behind GetEquipMatConfig and the two material color getters.
            buildEquipMat();
            #endregion

            #region 读取角色武器图标ID配置
            CharacterEquipmentIconType[] characterEquipIconTypeConfigs = ConfigManager.Instance.GetConfig<CharacterEquipmentIconType[]>();
            foreach (var config in characterEquipIconTypeConfigs)
            {
                RoleType roleType = (RoleType)config.RoleType;
                if (!allCharacterEquipmentIconTypeConfig.ContainsKey(roleType))
                {
                    // The first row per role wins.
                    allCharacterEquipmentIconTypeConfig.Add(roleType, config);
                }
            }
            #endregion

            #region 读取宠物武器图标ID配置
            PetEquipmentIconType[] petEquipIconTypeConfigs = ConfigManager.Instance.GetConfig<PetEquipmentIconType[]>();
            foreach (var config in petEquipIconTypeConfigs)
            {
                FightingMode fightingMode = (FightingMode)config.FightingMode;
                if (!allPetEquipmentIconTypeConfig.ContainsKey(fightingMode))
                {
                    // The first row per fighting mode wins.
                    allPetEquipmentIconTypeConfig.Add(fightingMode, config);
                }
            }
            #endregion
        }
        #endregion



        #region 接口方法
        // 获取装备静态配置
        public Config.Equipment GetConfig(int id)
        {
            // Returns null for an unknown ID, so callers check the result before reading its
            // fields.
            if (!allConfigs.ContainsKey(id))
            {
                return null;
            }
            return allConfigs[id];
        }
        // 获取品质等级对应的颜色编号
        public int GetEquipmentEffectColorIndex(int qualityLv)
        {
            // An unknown quality level falls back to color index 1 instead of failing.
            if (!allEquipmentUpgradeInfo.ContainsKey(qualityLv))
            {
                return 1;
            }
            EquipmentUpgradeInfo config = allEquipmentUpgradeInfo[qualityLv];
            return config.ColorIndex;
        }
        // 获取指定品质等级的装备可以强化的最大等级
        public int GetMaxStrengthenLv(int qualityLv)
        {
            // Returns 0 for an unknown quality level; Init relies on this when the quality cap has
            // no upgrade row.
            if (!allEquipmentUpgradeInfo.ContainsKey(qualityLv))
            {
                return 0;
            }
            return allEquipmentUpgradeInfo[qualityLv].MaxStrengthenLv;
        }
        // 获取装备名字前缀
        public string GetPrefixName(int qualityLv)
        {
            // Returns an empty string when no prefix is configured, so names can be concatenated
            // without null checks.
            if (!allPrefixNames.ContainsKey(qualityLv))
            {
                return string.Empty;
            }
            return allPrefixNames[qualityLv];
        }
        // 获取装备名字后缀
        public string GetPostfixName(RoleType role, EquipmentType type)
        {
            // Returns an empty string when either the role or the part has no postfix.
            if (!allPostfixNames.ContainsKey(role) || !allPostfixNames[role].ContainsKey(type))
            {
                return string.Empty;
            }
            return allPostfixNames[role][type];
        }
        // 获取宠物装备名字后缀
        public string GetPetPostfixName(int templateID, EquipmentType type)
        {
            // Falls back to the first pet postfix configured for this part. If no pet row used
            // this part type at all, the fallback indexer throws KeyNotFoundException.
            if (!allPetPostfixNames.ContainsKey(templateID) || !allPetPostfixNames[templateID].ContainsKey(type))
            {
                return defaultPetPostfixNames[type];
            }
            return allPetPostfixNames[templateID][type];
        }
        // 根据强化材料ID获得其在使用界面显示的颜色
        public int GetEquipMatColor(int matId)
        {
            // Goes through GetEquipMatConfig, so it reads the map built by buildEquipMat; -1 marks
            // an unknown material.
            EquipmentUpgradeMaterial config = GetEquipMatConfig(matId);
            if (config == null)
            {
                return -1;
            }
            return config.Color;
        }
        // 根据强化材料ID获得其在使用界面显示的背景颜色
        public int GetEquipMatBackgroundColor(int matId)
        {
            // Same lookup as GetEquipMatColor, with the same -1 for an unknown material.
            EquipmentUpgradeMaterial config = GetEquipMatConfig(matId);
            if (config == null)
            {
                return -1;
            }
            return config.BackgroundColor;
        }
        // 根据装备UID获取装备
        public Equipment GetEquipmentByUID(string uid)
        {
            // Delegates to UIDUTIL.Instance with Equipment as the type argument; none of this
            // class's maps is involved.
            return UIDUTIL.Instance.GetObjectByUID<Equipment>(uid);
        }
        // 获取指定角色指定装备的初始属性
        public AttributesInfo GetInitAttrs(RoleType role, int templateID, EquipmentType type)
        {
            // An unknown combination gets a new all-zero AttributesInfo on each call; a known one
            // returns the stored instance, which all callers share.
            if (!initAttrs.ContainsKey(role) || !initAttrs[role].ContainsKey(templateID) || !initAttrs[role][templateID].ContainsKey(type))
            {
                return new AttributesInfo(0, 0, 0, 0, 0);
            }
            return initAttrs[role][templateID][type];
        }
        // 根据角色、模板ID、装备部位和强化等级，获取装备等级成长率
        public GrowthFactor GetGrowthFactor(RoleType role, int templateID, EquipmentType type, int equipmentLv)
        {
            // Levels outside 0..MaxEquipmentLevel return null; when MaxEquipmentLevel is 0, only
            // level 0 passes.
            if (equipmentLv < 0 || equipmentLv > MaxEquipmentLevel)
            {
                return null;
            }
            if (!allGrowthFactorConfigs.ContainsKey(role) || !allGrowthFactorConfigs[role].ContainsKey(templateID) || !allGrowthFactorConfigs[role][templateID].ContainsKey(type))
            {
                return null;
            }
            GrowthFactor factor = null;
            int iter = -1;
            // Walks levels 0 through equipmentLv and keeps the last defined one, so the nearest
            // configured level at or below equipmentLv applies. For example, rows at levels 0, 10
            // and 20 with equipmentLv 15 give the level-10 factor. If no row exists at or below
            // the level, the result stays null.
            while (iter < equipmentLv)
            {
                iter++;
                if (allGrowthFactorConfigs[role][templateID][type].ContainsKey(iter))
                {
                    EquipmentGrowthFactor config = allGrowthFactorConfigs[role][templateID][type][iter];
                    // A new object is built for each matched level and only the last one is
                    // returned. GrowthFactor takes HP first, then Attack, Defense, Speed and
                    // MagicDef, which differs from AttributesInfo's order.
                    factor = new GrowthFactor(config.HPFactor, config.AttackFactor, config.DefenseFactor, config.SpeedFactor, config.MagicDefFactor);
                }
            }
            return factor;
        }
        // 获取指定品质等级装备的星级系数
        public float GetStarLevelFactor(int qualityLv)
        {
            // Returns 0f for an unknown quality level.
            if (!qualityLvToStarLevelFactor.ContainsKey(qualityLv))
            {
                return 0f;
            }
            return qualityLvToStarLevelFactor[qualityLv];
        }
        // 获取宠物解锁装备所需的星级
        public int GetRequiredStarLevelToUnlockEquipment(int templateID, EquipmentType type)
        {
            if (!petEquipmentTypeToUnlockStarLevel.ContainsKey(templateID) || !petEquipmentTypeToUnlockStarLevel[templateID].ContainsKey(type))
            {
                // An unknown template or part yields Int32.MaxValue, so an ordinary star level
                // compared against it never reaches the requirement.
                return Int32.MaxValue;
            }
            return petEquipmentTypeToUnlockStarLevel[templateID][type];
        }
        // 根据装备部位和指定的外观索引获得装备的资源名字
        public string GetEquipmentModelByModelIndex(RoleType roleRequire, EquipmentType type, int modelIndex)
        {
            // Returns null when the role or the part has no equipment. modelIndex itself is not
            // checked, so an index outside 0 to count minus 1 for that part throws
            // KeyNotFoundException.
            if (!modelIndexToEquipmentID.ContainsKey(roleRequire))
            {
                return null;
            }
            if (!modelIndexToEquipmentID[roleRequire].ContainsKey(type))
            {
                return null;
            }
            int equipID = modelIndexToEquipmentID[roleRequire][type][modelIndex];
            // allConfigs holds equipID here, because the index map was built from its keys.
            return this.allConfigs[equipID].Model;
        }
        // 根据模板ID、部位和品质等级获得装备ID
        public int GetEquipmentIDFromQualityLv(RoleType role, int templateID, EquipmentType type, int qualityLv)
        {
            // Returns -1 as soon as any level of the nested lookup is missing.
            if (!qualityLvToEquipmentID.ContainsKey(role) || !qualityLvToEquipmentID[role].ContainsKey(templateID) ||
                !qualityLvToEquipmentID[role][templateID].ContainsKey(type) || !qualityLvToEquipmentID[role][templateID][type].ContainsKey(qualityLv))
            {
                return -1;
            }
            return qualityLvToEquipmentID[role][templateID][type][qualityLv];
        }
        // 根据装备强化等级获得需要的所有强化材料
        public Dictionary<int, int> GetRequiredMatForCharacterEquipmentUpgrade(int lv, RoleType roleType, EquipmentType equipmentType)
        {
            // Both wrappers first resolve the material type, which throws if the fighting mode or
            // part has no mapping, and then share GetRequiredMatForEquipmentUpgrade.
            EquipMatType equipMatType = GetEquipMatTypeForCharcter(roleType, equipmentType);
            return GetRequiredMatForEquipmentUpgrade(lv, equipMatType);
        }
        // 根据装备强化等级获得需要的所有强化材料
        public Dictionary<int, int> GetRequiredMatForPetEquipmentUpgrade(int lv, FightingMode fightingMode, EquipmentType equipmentType)
        {
            EquipMatType equipMatType = GetEquipMatTypeForPet(fightingMode, equipmentType);
            return GetRequiredMatForEquipmentUpgrade(lv, equipMatType);
        }
        /// <summary>
        /// Returns null when the material type or the level has no entry. Otherwise it returns the
        /// stored dictionary of material ID to count itself, so changing it changes every later
        /// result.
        /// </summary>
        public Dictionary<int, int> GetRequiredMatForEquipmentUpgrade(int lv, EquipMatType equipMatType)
        {
            if (!allEquipmentMaterialInfo.ContainsKey(equipMatType))
            {
                return null;
            }
            if (!allEquipmentMaterialInfo[equipMatType].ContainsKey(lv))
            {
                return null;
            }
            return allEquipmentMaterialInfo[equipMatType][lv].Material;
        }
        // 根据装备强化等级获得需要花费的金钱
        public int GetMoneyCostForCharacterEquipmentUpgrade(int lv, RoleType roleType, EquipmentType equipmentType)
        {
            // Resolves the material type the same way as the material wrappers, then reads the
            // money cost without key checks.
            EquipMatType equipMatType = GetEquipMatTypeForCharcter(roleType, equipmentType);
            return getMoneyCostForEquipmentUpgrade(lv, equipMatType);
        }
        // 根据装备强化等级获得需要花费的金钱
        public int GetMoneyCostForPetEquipmentUpgrade(int lv, FightingMode fightingMode, EquipmentType equipmentType)
        {
            EquipMatType equipMatType = GetEquipMatTypeForPet(fightingMode, equipmentType);
            return getMoneyCostForEquipmentUpgrade(lv, equipMatType);
        }
        // 根据强化材料ID获取强化材料配置
        public EquipmentUpgradeMaterial GetEquipMatConfig(int matId)
        {
            // Returns null for an unknown material ID.
            if (!allEquipmentMatConfig.ContainsKey(matId))
            {
                return null;
            }
            return allEquipmentMatConfig[matId];
        }
        // 获得玩家角色指定装备部位使用的强化材料类型
        public EquipMatType GetEquipMatTypeForCharcter(RoleType roleType, EquipmentType equipmentType)
        {
            // Maps the role to a fighting mode through RoleCore, then indexes
            // fightingModeToEquipMat directly; a missing mode or part throws KeyNotFoundException.
            FightingMode fightingMode = RoleCore.Instance.GetFightingModeByRoleType(roleType);
            return this.fightingModeToEquipMat[fightingMode][equipmentType];
        }
        // 获得宠物指定装备部位使用的强化材料类型
        public EquipMatType GetEquipMatTypeForPet(FightingMode fightingMode, EquipmentType equipmentType)
        {
            // Indexes the map directly, so a missing mode or part throws KeyNotFoundException.
            return this.fightingModeToEquipMat[fightingMode][equipmentType];
        }
        // 根据强化材料ID获得来源副本统关任务ID
        public List<int> GetEquipMappingMissions(int matId)
        {
            // Returns null when the material has no mission list.
            if (!allEquipMatMappingMissions.ContainsKey(matId))
            {
                return null;
            }
            return allEquipMatMappingMissions[matId];
        }
        // 获得角色武器图标类型
        public WeaponIconType GetWeaponIconTypeForCharacter(RoleType roleType)
        {
            // getCharacterEquipmentIconTypeConfig returns null for an unconfigured role, and
            // reading WeaponIconType from null then throws NullReferenceException. The int value
            // is cast to the enum without a range check.
            CharacterEquipmentIconType iconsConfig = getCharacterEquipmentIconTypeConfig(roleType);
            return (WeaponIconType)iconsConfig.WeaponIconType;
        }
        // 获得角色防具图标类型
        public ArmorIconType GetArmorIconTypeForCharacter(RoleType roleType)
        {
            CharacterEquipmentIconType iconsConfig = getCharacterEquipmentIconTypeConfig(roleType);
            return (ArmorIconType)iconsConfig.ArmorIconType;
        }
        // 获得宠物武器图标类型
        public WeaponIconType GetWeaponIconTypeForPet(FightingMode fightingMode)
        {
            // As with the character getters, an unconfigured fighting mode yields null and the
            // field read then throws.
            PetEquipmentIconType iconsConfig = getPetEquipmentIconTypeConfig(fightingMode);
            return (WeaponIconType)iconsConfig.WeaponIconType;
        }
        // 获得宠物防具图标类型
        public ArmorIconType GetArmorIconTypeForPet(FightingMode fightingMode)
        {
            PetEquipmentIconType iconsConfig = getPetEquipmentIconTypeConfig(fightingMode);
            return (ArmorIconType)iconsConfig.ArmorIconType;
        }
        #endregion



        #region 辅助方法
        /// <summary>
        /// Both helpers turn a missing key into null instead of throwing; the public icon getters
        /// do not check for that null.
        /// </summary>
        private CharacterEquipmentIconType getCharacterEquipmentIconTypeConfig(RoleType roleType)
        {
            if (!allCharacterEquipmentIconTypeConfig.ContainsKey(roleType))
            {
                return null;
            }
            return allCharacterEquipmentIconTypeConfig[roleType];
        }
        private PetEquipmentIconType getPetEquipmentIconTypeConfig(FightingMode fightingMode)
        {
            if (!allPetEquipmentIconTypeConfig.ContainsKey(fightingMode))
            {
                return null;
            }
            return allPetEquipmentIconTypeConfig[fightingMode];
        }
        #endregion



        #region 初始化辅助方法
        /// <summary>
        /// Gives each equipment a 0-based model index within its role and part, ordered by
        /// ascending equipment ID, so the index does not depend on table order. For example, IDs
        /// 305, 101 and 204 for one role and part become 0 for 101, 1 for 204 and 2 for 305.
        /// </summary>
        private void buildModelIndexForEquipments()
        {
            Dictionary<RoleType, Dictionary<EquipmentType, List<int>>> temp = new Dictionary<RoleType, Dictionary<EquipmentType, List<int>>>();
            foreach (var ele in allConfigs)
            {
                int equipID = ele.Key;
                var equipConfig = ele.Value;
                RoleType role = (RoleType)equipConfig.RoleRequire;
                if (!temp.ContainsKey(role))
                {
                    temp.Add(role, new Dictionary<EquipmentType, List<int>>());
                }
                EquipmentType type = (EquipmentType)equipConfig.Type;
                if (!temp[role].ContainsKey(type))
                {
                    temp[role].Add(type, new List<int>());
                }
                temp[role][type].Add(equipID);
            }
            foreach (var role in temp.Keys)
            {
                modelIndexToEquipmentID.Add(role, new Dictionary<EquipmentType, Dictionary<int, int>>());
                foreach (var type in temp[role].Keys)
                {
                    modelIndexToEquipmentID[role].Add(type, new Dictionary<int, int>());
                    List<int> idList = temp[role][type];
                    int[] ids = idList.ToArray();
                    // Sorting makes the indices stable, because enumerating the allConfigs
                    // Dictionary above gives no guaranteed order.
                    Array.Sort(ids);
                    int index = 0;
                    foreach (var id in ids)
                    {
                        modelIndexToEquipmentID[role][type].Add(index++, id);
                    }
                }
            }
        }
        /// <summary>
        /// Builds the material counts and money cost for each material type and level.
        /// </summary>
        private void buildEquipMatTypeConsumeMapping()
        {
            EquipmentUpgradeInfo[] equipmentUpgradInfos = ConfigManager.Instance.GetConfig<EquipmentUpgradeInfo[]>();
            Dictionary<int, EquipmentUpgradeInfo> equipmentUpgradInfosDic = new Dictionary<int, EquipmentUpgradeInfo>();
            foreach (var equipmentUpgradeInfo in equipmentUpgradInfos)
            {
                equipmentUpgradInfosDic.Add(equipmentUpgradeInfo.QualityLv, equipmentUpgradeInfo);
            }
            EquipmentUpgradeMaterial[] equipMats = ConfigManager.Instance.GetConfig<EquipmentUpgradeMaterial[]>();
            Dictionary<int, EquipmentUpgradeMaterial> equipMatConfigs = new Dictionary<int, EquipmentUpgradeMaterial>();
            foreach (EquipmentUpgradeMaterial equipMatConfig in equipMats)
            {
                // A repeated material Id throws here, although buildEquipMat ignores repeats.
                equipMatConfigs.Add(equipMatConfig.Id, equipMatConfig);
            }
            #region 读取装备在各个等级强化时的所需的材料
            EquipmentMatConsume[] equipMatConsumeConfigs = ConfigManager.Instance.GetConfig<EquipmentMatConsume[]>();
            int lastLv = -1;
            EquipMatType lastEquipMatType = (EquipMatType)0;
            // Holds the running cost per material ID. It carries across consecutive rows of one
            // material type and is cleared when the type changes, so costs accumulate only across
            // adjacent rows of the same type, in table order.
            Dictionary<int, int> lastMatConsume = new Dictionary<int, int>();
            foreach (var equipMatConsumeConfig in equipMatConsumeConfigs)
            {
                int lv = equipMatConsumeConfig.Lv;
                EquipMatType equipMatType = (EquipMatType)equipMatConsumeConfig.EquipMatType;
                // Compares with the previous row only; a type that reappears after another type
                // starts counting from BaseCost again.
                if (lastEquipMatType != equipMatType)
                {
                    lastMatConsume.Clear();
                }
                lastLv = lv;
                lastEquipMatType = equipMatType;
                // A row whose Lv matches no upgrade-info QualityLv is skipped without touching the
                // running costs, although the reset above has already happened.
                if (!equipmentUpgradInfosDic.ContainsKey(lv))
                {
                    continue;
                }
                if (!allEquipmentMaterialInfo.ContainsKey(equipMatType))
                {
                    allEquipmentMaterialInfo.Add(equipMatType, new Dictionary<int, EquipmentUpgradeData>());
                }
                // A second row for the same type and level is skipped, and its materials do not
                // advance the running costs.
                if (allEquipmentMaterialInfo[equipMatType].ContainsKey(lv))
                {
                    continue;
                }
                var upgradeInfo = equipmentUpgradInfosDic[lv];
                Dictionary<int, int> materials = new Dictionary<int, int>();
                foreach (int matID in equipMatConsumeConfig.MatList)
                {
                    // Every material in MatList must exist in the material table, or this indexer
                    // throws.
                    EquipmentUpgradeMaterial eqipMatConfig = equipMatConfigs[matID];
                    // A material's first appearance in the run costs BaseCost, and each later
                    // appearance adds 1. For example, a material with BaseCost 3 listed at levels
                    // 1, 2 and 3 of one type costs 3, 4 and 5. A material absent at some level
                    // keeps its count until it appears again.
                    if (!lastMatConsume.ContainsKey(matID))
                    {
                        lastMatConsume.Add(matID, eqipMatConfig.BaseCost);
                    }
                    else
                    {
                        lastMatConsume[matID] = lastMatConsume[matID] + 1;
                    }
                    int num = lastMatConsume[matID];
                    // If a row lists the same material twice, the counter advances twice but only
                    // the first count is stored.
                    if (!materials.ContainsKey(matID))
                    {
                        materials.Add(matID, num);
                    }
                }
                // The strengthen cap and money cost come from the upgrade-info row matched by Lv.
                EquipmentUpgradeData data = new EquipmentUpgradeData(upgradeInfo.MaxStrengthenLv, upgradeInfo.MoneyCost, materials);
                allEquipmentMaterialInfo[equipMatType].Add(lv, data);
            }
            #endregion
        }
        /// <summary>
        /// Maps each fighting mode and part type to a material type; the first row for a pair wins
        /// and later duplicates are ignored.
        /// </summary>
        private void buildFightingModeMappingEquipMat()
        {
            EquipmentMatTypeMapping[] equipMatTypeMappings = ConfigManager.Instance.GetConfig<EquipmentMatTypeMapping[]>();
            foreach (var equipMatTypeMapping in equipMatTypeMappings)
            {
                FightingMode fightingMode = (FightingMode)equipMatTypeMapping.FightingMode;
                if (!fightingModeToEquipMat.ContainsKey(fightingMode))
                {
                    fightingModeToEquipMat.Add(fightingMode, new Dictionary<EquipmentType, EquipMatType>());
                }
                EquipmentType equipType = (EquipmentType)equipMatTypeMapping.EquipmentType;
                if (fightingModeToEquipMat[fightingMode].ContainsKey(equipType)) continue;
                EquipMatType equipMatType = (EquipMatType)equipMatTypeMapping.EquipMatType;
                fightingModeToEquipMat[fightingMode].Add(equipType, equipMatType);
            }
        }
        private void buildEquipMat()
        {
            // Reads the material table again; the first row per Id wins here.
            EquipmentUpgradeMaterial[] equipMats = ConfigManager.Instance.GetConfig<EquipmentUpgradeMaterial[]>();
            foreach (var equipMat in equipMats)
            {
                if (!allEquipmentMatConfig.ContainsKey(equipMat.Id))
                {
                    allEquipmentMatConfig.Add(equipMat.Id, equipMat);
                }
            }
        }
        /// <summary>
        /// Has no key checks, so an unmapped type or level throws KeyNotFoundException, whereas
        /// GetRequiredMatForEquipmentUpgrade returns null for the same case.
        /// </summary>
        private int getMoneyCostForEquipmentUpgrade(int lv, EquipMatType equipMatType)
        {
            return allEquipmentMaterialInfo[equipMatType][lv].MoneyCost;
        }
        #endregion



        #region 内部成员
        /// <summary>
        /// Holds the upgrade cost of one level. Its setters are private, so the fields are fixed
        /// after construction, but Material is the dictionary passed in and stays mutable.
        /// </summary>
        public class EquipmentUpgradeData
        {
            private int _maxStrengLv;
            private int _moneyCost;
            private Dictionary<int, int> _material;

            public EquipmentUpgradeData(int maxStrengLv, int moneyCost, Dictionary<int, int> material)
            {
                MaxStrengLv = maxStrengLv;
                MoneyCost = moneyCost;
                Material = material;
            }

            /// <summary>
            /// Holds the MaxStrengthenLv of the upgrade-info row this level was matched to.
            /// </summary>
            public int MaxStrengLv { get { return _maxStrengLv; } private set { _maxStrengLv = value; } }
            public int MoneyCost { get { return _moneyCost; } private set { _moneyCost = value; } }
            public Dictionary<int, int> Material { get { return _material; } private set { _material = value; } }
        }
        #endregion
    }
}
