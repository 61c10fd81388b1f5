/*
 * Loads monster, monster-group, initial-attribute and growth-factor configuration from
 * ConfigManager into lookup dictionaries, and answers queries and builds monster instances from
 * them. Init must run once after construction: it fills the maps that the getters read, and three
 * of them are still null until it runs. Group generation reads member IDs and formation poses from
 * the group maps, creates Monster objects at the requested level and star factor, and
 * GenerateCombatActors then wraps them as defender-side combat actors. Most getters answer an
 * unknown ID with null, -1, 0 or an empty value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolriVio.Message;
using SolriVio.RoundCombat;
using SolriVio.Base;
using SolriVio.Client.Config;
using SolriVio.Client.Combat;

namespace SolriVio.Client
{
	/// <summary>
	/// 所有的怪物都定义在MonsterCore
	/// </summary>
	public class MonsterCore
	{
		private static readonly MonsterCore _instance = new MonsterCore();
		
		public static MonsterCore Instance {
			get{
				return _instance;
			}
		}

		//所有的怪物数据
		private Dictionary<int, BaseMonster> baseMonsterObjects; 

		//根据怪物分组ID，获取其由哪些怪物构成()
		private Dictionary<int, List<int>> group2MonsterIDs;		
		
		//根据怪物分组ID，获取其怪物组成员所在的阵型位置
		private Dictionary<int, List<int>> group2Poses;				
		
		//根据怪物索引，获取其模型名称(用于界面编辑器)
		private Dictionary<int, string> index2MonsterModel;			
		
		//根据怪物索引，获取其怪物ID(用于界面编辑器)
		private Dictionary<int, int> index2MonsterID;				
		
		//根据怪物ID，获取其怪物索引(用于界面编辑器)
		private Dictionary<int, int> monsterID2Index;

		//怪物配置数据
		private Dictionary<int, Config.Monster> allMonsters;

		//怪物组数据
		private Dictionary<int, List<SolriVio.Client.Config.Monster>> allMonsterGroups;

		//怪物初始属性配置数据
		private Dictionary<int, SolriVio.Base.AttributesInfo> templateIDToInitAttrs;

		//怪物成长系数配置数据
		private Dictionary<int, Dictionary<int, MonsterGrowthFactorTemplate>> allGrowthFactorConfigs;

		/// <summary>
		/// Creates only the maps keyed by monster or template; baseMonsterObjects, group2MonsterIDs
		/// and group2Poses stay null until Init, so base-monster and group lookups throw
		/// NullReferenceException if used before it.
		/// </summary>
		public MonsterCore()
		{
			index2MonsterModel = new Dictionary<int, string> ();
			index2MonsterID = new Dictionary<int, int> ();
			monsterID2Index = new Dictionary<int, int> ();
			allMonsters = new Dictionary<int, Config.Monster> ();
			allMonsterGroups = new Dictionary<int, List<Config.Monster>> ();
			templateIDToInitAttrs = new  Dictionary<int, AttributesInfo> ();
			allGrowthFactorConfigs = new Dictionary<int, Dictionary<int, MonsterGrowthFactorTemplate>> ();
		}

		/// <summary>
		/// Every map is filled with Dictionary.Add, so calling Init twice, or loading a config with
		/// a repeated monster ID, group ID, init-attribute ID or growth template-and-level pair,
		/// throws ArgumentException. Monsters must load first because the group pass looks members
		/// up in allMonsters.
		/// </summary>
		public void Init()
		{
			//创建所有的怪物数据
			Config.Monster[] configMonsters = ConfigManager.Instance.GetConfig<Config.Monster[]> ();
			
			baseMonsterObjects = new Dictionary<int, BaseMonster>(configMonsters.Length);
			
			foreach(Config.Monster configMonster in configMonsters)
			{
				allMonsters.Add (configMonster.ID, configMonster);
				
				BaseMonster baseMonster = new BaseMonster(configMonster);
				
				baseMonsterObjects.Add(configMonster.ID, baseMonster);
			}
			
			//初始化怪物组-成员映射
			Config.MonsterGroup[] configMonsterGroups = ConfigManager.Instance.GetConfig<Config.MonsterGroup[]> ();
			group2MonsterIDs = new Dictionary<int, List<int>>();
			group2Poses = new Dictionary<int, List<int>>();
			foreach (Config.MonsterGroup monsterGroup in configMonsterGroups)
			{
				group2MonsterIDs.Add(monsterGroup.GroupID, monsterGroup.MonsterIDs);
				group2Poses.Add(monsterGroup.GroupID, monsterGroup.MonsterPoses);
			}
			
			//初始化所有怪物组数据
			foreach(KeyValuePair<int, List<int>> kvp_group_monsters in group2MonsterIDs)
			{
				int groupID = kvp_group_monsters.Key;
				allMonsterGroups.Add(groupID, new List<Config.Monster>());
				foreach (int monsterID in kvp_group_monsters.Value)
				{
					// A group member ID with no monster config throws KeyNotFoundException here
					// and stops the rest of Init.
					allMonsterGroups [groupID].Add (allMonsters [monsterID]);
				}
			}
			
			//怪物模型名称和其ID的映射
			buildMonsterModelMap();

			//初始化怪物初始属性配置数据
			MonsterInitAttr[] monsterInitAttrConfigs = ConfigManager.Instance.GetConfig<MonsterInitAttr[]> ();
			foreach(MonsterInitAttr cfg in monsterInitAttrConfigs)
			{
				int templateID = cfg.ID;
				templateIDToInitAttrs.Add (templateID, new AttributesInfo (cfg.Attack, cfg.Defense, cfg.HP, cfg.Speed, 
				                                                           cfg.MagicDef));
			}

			//初始化怪物成长系数配置数据
			MonsterGrowthFactorTemplate[] monsterGrowthFactorConfigs = ConfigManager.Instance.GetConfig<MonsterGrowthFactorTemplate[]> ();
			foreach(MonsterGrowthFactorTemplate cfg in monsterGrowthFactorConfigs)
			{
				int templateID = cfg.ID;
				// Growth rows are grouped per template into a level-keyed map: one template can
				// hold many levels, but each level only once.
				if(!allGrowthFactorConfigs.ContainsKey(templateID))
				{
					allGrowthFactorConfigs.Add (templateID, new Dictionary<int, MonsterGrowthFactorTemplate> ());
				}
				
				allGrowthFactorConfigs[templateID].Add (cfg.Level, cfg);
			}
		}

		/// <summary>
		/// Returns the BaseMonster built once in Init and shared by every caller, or null when the
		/// ID has no config.
		/// </summary>
		public BaseMonster GetBaseMonsterObject(int monsterID)
		{
			if(!baseMonsterObjects.ContainsKey(monsterID))
			{
				return null;
			}
			return baseMonsterObjects[monsterID];
		}

		/// <summary>
		/// 通过怪物ID获取怪物配置
		/// </summary>
		/// <returns>The monster by ID.</returns>
		/// <param name="monsterID">Monster I.</param>
		public Config.Monster GetMonsterByID(int monsterID)
		{
			if(!allMonsters.ContainsKey(monsterID))
			{
				return null;
			}
			return allMonsters [monsterID];
		}

		/// <summary>
		/// 获取所有怪物的配置数据
		/// （用于扭蛋传承等功能）
		/// </summary>
		/// <returns>The all monsters.</returns>
		public Config.Monster[] GetAllMonsters()
		{
			// Builds a new array on each call, ordered as the dictionary enumerates its values.
			List<Config.Monster> allCfgs = new List<Config.Monster> ();
			foreach(Config.Monster mCfg in allMonsters.Values)
			{
				allCfgs.Add (mCfg);
			}
			return allCfgs.ToArray ();
		}

		/// <summary>
		/// 获取可以通过扭蛋获得的怪物配置数据
		/// </summary>
		/// <returns>The conjureable monsters.</returns>
		public Config.Monster[] GetConjureableMonsters()
		{
			List<Config.Monster> allCfgs = new List<Config.Monster> ();
			foreach(Config.Monster mCfg in allMonsters.Values)
			{
				//如果初始星级 > 0，则该怪物可以被扭蛋获得
				if(mCfg.InitStarLevel > 0)
				{
					allCfgs.Add (mCfg);
				}
			}
			return allCfgs.ToArray ();
		}

		/// <summary>
		/// 通过怪物ID获取怪物模型
		/// </summary>
		/// <returns>The monster model by I.</returns>
		/// <param name="monsterID">Monster I.</param>
		public string GetMonsterModelByID(int monsterID)
		{
			if(!allMonsters.ContainsKey(monsterID))
			{
				return null;
			}
			return allMonsters [monsterID].Model;
		}

		/// <summary>
		/// 通过怪物ID获取怪物名称
		/// </summary>
		/// <returns>The monster name by I.</returns>
		/// <param name="monsterID">Monster I.</param>
		public string GetMonsterNameByID(int monsterID)
		{
			if(!allMonsters.ContainsKey(monsterID))
			{
				return null;
			}
			return allMonsters[monsterID].Name;
		}

		/// <summary>
		/// 通过怪物ID获取怪物名称
		/// 对名字进行拆分，返回最后一段名字（通常怪物的名字都是多个名字通过 · 组合而成的，如：雅典娜 · 帕忒里甲）
		/// </summary>
		/// <returns>The monster last name by ID.</returns>
		/// <param name="monsterID">Monster I.</param>
		public string GetMonsterLastNameByID(int monsterID)
		{
            string[] names = getMonsterSplitNames(monsterID);
            if (names == null)
            {
                return null;
            }
            // A name without the separator comes back whole, so first and last name are then the
            // same trimmed string.
            return names[names.Length - 1].Trim();
		}

		/// <summary>
		/// 通过怪物ID获取怪物名称
		/// 对名字进行拆分，返回第一段名字（通常怪物的名字都是多个名字通过 · 组合而成的，如：雅典娜 · 帕忒里甲）
		/// </summary>
		/// <returns>The first name by ID.</returns>
		/// <param name="monsterID">Monster I.</param>
		public string GetMonsterFirstNameByID(int monsterID)
		{
            string[] names = getMonsterSplitNames(monsterID);
            if(names == null)
            {
                return null;
            }
            return names[0].Trim();
		}


		/// <summary>
		/// 通过怪物ID获取怪物的简略描述（一句话描述）
		/// </summary>
		/// <returns>The monster brief description by I.</returns>
		/// <param name="monsterID">Monster I.</param>
		public string GetMonsterBriefDescriptionByID(int monsterID)
		{
			if(!allMonsters.ContainsKey(monsterID))
			{
				return null;
			}
			return allMonsters[monsterID].BriefDescription;
		}

		/// <summary>
		/// 通过怪物ID获取怪物的详细描述
		/// </summary>
		/// <returns>The monster description by I.</returns>
		/// <param name="monsterID">Monster I.</param>
		public string GetMonsterDescriptionByID(int monsterID)
		{
			if(!allMonsters.ContainsKey(monsterID))
			{
				return null;
			}
			return allMonsters [monsterID].Description;
		}

		/// <summary>
		/// 通过怪物ID获取怪物的战斗类型
		/// </summary>
		/// <returns>The fighting mode by I.</returns>
		/// <param name="monsterID">Monster I.</param>
		public FightingMode GetFightingModeByID(int monsterID)
		{
			// Unlike the other ID getters this one does not check the key, so an unknown ID throws
			// KeyNotFoundException.
			return allMonsters [monsterID].FightingMode;
		}

		/// <summary>
		/// 获取怪物的绝技ID
		/// </summary>
		/// <returns>The monster unique skill I.</returns>
		/// <param name="monsterID">Monster I.</param>
		public int GetMonsterUniqueSkillID(int monsterID)
		{
			if(!allMonsters.ContainsKey(monsterID))
			{
				return -1;
			}
			
			return allMonsters [monsterID].UniqueSkill;
		}

		/// <summary>
		/// 通过初始属性配方ID获取怪物的初始属性
		/// </summary>
		/// <returns>The init attrs.</returns>
		/// <param name="templateID">Template I.</param>
		public AttributesInfo GetInitAttrs(int templateID)
		{
			if(!templateIDToInitAttrs.ContainsKey(templateID))
			{
				// An unknown template yields a new all-zero AttributesInfo rather than null, so
				// callers get a usable value.
				return new AttributesInfo(0, 0, 0, 0, 0);
			}

			return templateIDToInitAttrs[templateID];
		}

		/// <summary>
		/// 获取怪物收集时的初始星级
		/// </summary>
		/// <returns>The init star level.</returns>
		/// <param name="monsterID">Monster I.</param>
		public int GetInitStarLevel(int monsterID)
		{
			if(!allMonsters.ContainsKey(monsterID))
			{
				// Returning 0 for an unknown monster matches the InitStarLevel > 0 rule in
				// GetConjureableMonsters, so unknown IDs read as not obtainable.
				return 0;
			}
			
			return allMonsters [monsterID].InitStarLevel;
		}

		/// <summary>
		/// 通过成长系数配方ID和等级获取成长系数
		/// 当前没有该数据的话，使用比自身等级低的等级数据
		/// </summary>
		/// <returns>The growth factor.</returns>
		/// <param name="templateID">Template I.</param>
		/// <param name="level">Level.</param>
		public GrowthFactor GetGrowthFactor(int templateID, int level)
		{
			// Returns null for an unknown template or for a level of 0 or below.
			if(!allGrowthFactorConfigs.ContainsKey(templateID)
			   || level <= 0)
			{
				return null;
			}

			// Scans levels 0 through level and keeps the highest one present, so a missing level
			// falls back to the nearest lower configured level. Example: with levels 1, 10 and 20,
			// level 15 checks 0..15 and picks 10; level 25 picks 20.
			int searchLevel = -1;
			int targetSearchLevel = -1;
			while(searchLevel < level)
			{
				searchLevel ++;
				if(allGrowthFactorConfigs [templateID].ContainsKey (searchLevel))
				{
					targetSearchLevel = searchLevel;
				}
			}

			// If no configured level is at or below the requested one, for example only level 5
			// exists and level is 3, targetSearchLevel is still -1 and this lookup throws
			// KeyNotFoundException.
			MonsterGrowthFactorTemplate mgft = allGrowthFactorConfigs [templateID] [targetSearchLevel];

			return new GrowthFactor(mgft.HPFactor, mgft.AttackFactor, mgft.DefenseFactor, 
			                        mgft.SpeedFactor, mgft.MagicDefFactor);
		}

		/// <summary>
		/// 获取怪物成长系数的最大等级数据
		/// </summary>
		/// <returns>The growth factor for max level.</returns>
		/// <param name="templateID">Template I.</param>
		public GrowthFactor GetGrowthFactorForMaxLevel(int templateID)
		{
			if(!allGrowthFactorConfigs.ContainsKey(templateID))
			{
				return null;
			}
			
			// Takes the largest level key; the inner map is never empty, because Init creates it
			// only while adding a row to it.
			int maxLevel = -1;
			foreach(int level in allGrowthFactorConfigs [templateID].Keys)
			{
				if(level > maxLevel)
				{
					maxLevel = level;
				}
			}
			
			MonsterGrowthFactorTemplate mgft = allGrowthFactorConfigs [templateID] [maxLevel];
			
			return new GrowthFactor(mgft.HPFactor, mgft.AttackFactor, mgft.DefenseFactor, 
			                        mgft.SpeedFactor, mgft.MagicDefFactor);
		}

		/// <summary>
		/// 通过怪物的索引来获取怪物的模型名称(用于编辑器)
		/// </summary>
		/// <returns>The monster model by index.</returns>
		/// <param name="monsterIndex">Monster index.</param>
		public string GetMonsterModelByIndex(int monsterIndex)
		{
			// The index is the monster's position in ID-sorted order from buildMonsterModelMap; an
			// unknown index gives null here, -1 in the two index getters below.
			if(!index2MonsterModel.ContainsKey(monsterIndex))
			{
				return null;
			}
			return index2MonsterModel[monsterIndex];
		}

		/// <summary>
		/// 通过怪物的索引获取怪物的ID(用于编辑器)
		/// </summary>
		/// <returns>The monster I dby index.</returns>
		/// <param name="monsterIndex">Monster index.</param>
		public int GetMonsterIDByIndex(int monsterIndex)
		{
			if(!index2MonsterID.ContainsKey(monsterIndex))
			{
				return -1;
			}
			return index2MonsterID[monsterIndex];
		}

		/// <summary>
		/// 通过怪物ID获取其在界面编辑器中所在的索引(用于编辑器)
		/// </summary>
		/// <returns>The monster index.</returns>
		/// <param name="monsterID">Monster I.</param>
		public int GetMonsterIndex(int monsterID)
		{
			if(!monsterID2Index.ContainsKey(monsterID))
			{
				return -1;
			}
			return monsterID2Index[monsterID];
		}

        /// <summary>
        /// 生成普通怪物组怪物实例
        /// </summary>
        public List<Monster> GenerateNormalGroupMonsters(int monsterGroupID, int level, float starLevelFactor)
        {
            //取得怪物组中的所有怪物ID
            List<int> monsterIDs = GetMonsterIDsByGroupID(monsterGroupID);
            if (monsterIDs == null)
            {
                return null;
            }

            //生成怪物实例
            List<Monster> monsters = new List<Monster>();
            // An unknown group gives an empty ID list, so the result is then an empty list.
            // Members without a BaseMonster are skipped rather than failing.
            foreach (int monsterID in monsterIDs)
            {
                //检测对应怪物组成员ID的怪物是否存在
                if (!baseMonsterObjects.ContainsKey(monsterID))
                {
                    continue;
                }

                //创建怪物实例
                Monster monster = new Monster(monsterID, level, starLevelFactor, false);
                monsters.Add(monster);
            }

            //设置阵型位置
            List<int> poses = Instance.GetMonsterPosesByGroupID(monsterGroupID);
            // Poses are assigned by position in the built list, so the group's pose list needs at
            // least as many entries as monsters created, otherwise poses[i] throws
            // ArgumentOutOfRangeException.
            for (int i = 0; i < monsters.Count; i++)
            {
                monsters[i].FormationIndex = poses[i];
            }

            return monsters;
        }

        /// <summary>
        /// 生成Boss的怪物组的怪物实例
        /// </summary>
        public List<Monster> GenerateBossGroupMonsters(int monsterGroupID, int bossLevel, int normalLevel, 
                                                       float bossStarLevelFactor, float normalStarLevelFactor)
        {
            List<int> monsterIDs = GetMonsterIDsByGroupID(monsterGroupID);
            if (monsterIDs == null)
            {
                return null;
            }
            
            //生成怪物实例
            List<Monster> monsters = new List<Monster>();
            // Boss status comes from position: the first ID in the group gets bossLevel and
            // bossStarLevelFactor, the rest get the normal values. If that first ID has no
            // BaseMonster it is skipped and the group then has no boss.
            for (int index = 0; index < monsterIDs.Count; index++)
            {
                int monsterID = monsterIDs[index];
                //检测对应怪物组成员ID的怪物是否存在
                if (!baseMonsterObjects.ContainsKey(monsterID))
                {
                    continue;
                }

                Monster monster = null;

                //创建怪物实例
                if (index == 0)
                {
                    //第一个怪物是Boss
                    //Boss的等级，星级为服务器指定数值
                    monster = new Monster(monsterID, bossLevel, bossStarLevelFactor, true);    
                }
                else
                {
                    //随后的怪物使用普通怪物的等级、星级
                    monster = new Monster(monsterID, normalLevel, normalStarLevelFactor, false);
                }
                
                monsters.Add(monster);
            }

            //设置阵型位置
            List<int> poses = Instance.GetMonsterPosesByGroupID(monsterGroupID);
            // Uses the same positional pose assignment as GenerateNormalGroupMonsters, with the
            // same length requirement.
            for (int i = 0; i < monsters.Count; i++)
            {
                monsters[i].FormationIndex = poses[i];
            }

            return monsters;
        }

        /// <summary>
        /// Wraps each non-null monster as a Defender-side actor, choosing the SaTan boss actor
        /// class by BossType and passing IsBoss through. A null list returns an empty list; null
        /// entries are dropped, so the result can be shorter than the input and its indexes then no
        /// longer match it.
        /// </summary>
        public List<CombatActor> GenerateCombatActors(List<Monster> monsters)
        {
            List<CombatActor> combatants = new List<CombatActor>();

            if (monsters == null)
            {
                return combatants;
            }

            for (int i = 0; i < monsters.Count; i++)
            {
                Monster monster = monsters[i];

                if (monster == null)
                {
                    continue;
                }
                
                CombatActor ca = null;
                
                if (monster.BossType == BossType.SaTan)
                {
                    ca = new CombatActorBossSaTanClient(monster, CampType.Defender, monster.IsBoss);
                }
                else
                {
                    ca = new CombatActorMonsterClient(monster, CampType.Defender, monster.IsBoss);
                }
                
                combatants.Add(ca);
            }

            return combatants;
        }

        /// <summary>
        /// 通过怪物组ID查找该怪物组的Boss的怪物ID
        /// </summary>
        public int GetBossMonsterIDForGroup(int groupID)
        {
            if (!group2MonsterIDs.ContainsKey(groupID))
            {
                return -1;
            }

            // Takes the first member as the boss, the same position GenerateBossGroupMonsters
            // treats as boss; a group with an empty ID list throws ArgumentOutOfRangeException.
            return group2MonsterIDs[groupID][0];
        }

        /// <summary>
		/// 通过怪物组获取其所包含的怪物在怪物阵型位置
		/// </summary>
		/// <returns>The monster poses by group I.</returns>
		/// <param name="monsterGroupID">Monster group I.</param>
		public List<int> GetMonsterPosesByGroupID(int monsterGroupID)
        {
            // Unknown groups get a new empty list; known groups get the stored list itself, so a
            // caller that changes it changes the loaded group data.
            if (!group2Poses.ContainsKey(monsterGroupID))
            {
                return new List<int>();
            }
            return group2Poses[monsterGroupID];
        }

        /// <summary>
        /// 通过怪物组ID查询其组成怪物的怪物ID
        /// </summary>
        /// <returns>The monster I ds by group I.</returns>
        /// <param name="monsterGroupID">Monster group I.</param>
        public List<int> GetMonsterIDsByGroupID(int monsterGroupID)
        {
            // Same as the pose lookup: a new empty list for an unknown group, otherwise the stored
            // list itself, which callers share.
            if (!group2MonsterIDs.ContainsKey(monsterGroupID))
            {
                return new List<int>();
            }
            return group2MonsterIDs[monsterGroupID];
        }

		/// <summary>
		/// 构建怪物模型到怪物ID的映射数据(用于编辑器)
		/// </summary>
		private void buildMonsterModelMap()
		{
            Config.Monster[] monsters = ConfigManager.Instance.GetConfig<Config.Monster[]> ();
            // Sorting by ID fixes each editor index as the monster's position in ascending ID
            // order. Example: IDs 30, 10, 20 become indexes 0→10, 1→20 and 2→30, and
            // monsterID2Index maps each ID back to its index.
            Array.Sort(monsters, (x, y) => x.ID.CompareTo(y.ID));

            for (int i = 0; i < monsters.Length; i++)
            {
                index2MonsterModel.Add(i, monsters[i].Model);
                index2MonsterID.Add(i, monsters[i].ID);
                monsterID2Index.Add(monsters[i].ID, i);
            }
		}

        /// <summary>
        /// 对怪物的名字进行拆分
        /// </summary>
        /// <returns>The monster split names.</returns>
        /// <param name="monsterID">Monster I.</param>
        private string[] getMonsterSplitNames(int monsterID)
        {
            if (!allMonsters.ContainsKey(monsterID))
            {
                return null;
            }
            string monsterName = allMonsters[monsterID].Name;
            // Splits on the middle dot and drops empty pieces, so "A · B" gives "A " and " B",
            // which callers trim; a name made only of separators yields an empty array and the
            // method returns null.
            string[] names = monsterName.Split(new string[] { "·" }, StringSplitOptions.RemoveEmptyEntries);
            if(names == null || names.Length <= 0)
            {
                return null;
            }

            return names;
        }
	}
}
