/*
 * Loads the mission, map, enemy group, goal type and event config tables into lookup dictionaries
 * keyed by stage, section, map name, goal alias and event ID, then answers queries from them.
 * Lookups on unknown keys return a sentinel such as -1, an empty string, an empty list or null,
 * though the level and factor helpers index the enemy group table directly. For a given stage and
 * step it builds the monster group with levels, star factors, attack, HP and rage adjustments. A
 * combat runs in order: StartCombat records the stage, step and monsters, VerifyCombatResult sends
 * the finished result online, and the handler subscribed to the verify result command resets that
 * state. Init must run once before any query.
 */
using System.Collections.Generic;
using System;
using SolriVio.Client.Config;
using SolriVio.Base;
using SolriVio.Client.Command;
using SolriVio.RoundCombat;
using SolriVio.Message;
using System.Reflection;

namespace SolriVio.Client
{
    public class MissionCore
    {
        /// <summary>
        /// Returns the static instance created when the type is initialized; the constructor is
        /// public, so other instances can also be made, and each one subscribes its own verify
        /// handler.
        /// </summary>
        public static MissionCore Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Stage of the combat in progress, -1 when none; StartCombat sets it and the verify
        /// handler resets it after the server answers.
        /// </summary>
        private int combatMission = -1;
        /// <summary>
        /// Step of the combat in progress, -1 when none; sent with the stage in the verify request.
        /// </summary>
        private int combatStep = -1;
        /// <summary>
        /// Stays null until the first StartCombat; disposeCombatMonsters and the verify handler
        /// both iterate or clear it, so they assume a combat was started.
        /// </summary>
        private List<Monster> combatMonsters;
        private Dictionary<int, Mission> missionConfigs;
        /// <summary>
        /// Section number to its missions in config order; GetMissionConfigsBySection sorts these
        /// lists in place by stage.
        /// </summary>
        private Dictionary<int, List<Mission>> section2MissionConfigs;
        /// <summary>
        /// Section number to the caption of the first mission met in that section during Init.
        /// </summary>
        private Dictionary<int, string> section2CaptionNames;
        /// <summary>
        /// Stage to a map from step to monster group ID, filled only from MonsterSteps of the
        /// stage's map.
        /// </summary>
        private Dictionary<int, Dictionary<int, int>> allEnemyGroups;
        /// <summary>
        /// Stage to a map from step to Boss or Normal, with the same keys as allEnemyGroups.
        /// </summary>
        private Dictionary<int, Dictionary<int, MonsterType>> allEnemyTypes;
        /// <summary>
        /// Stage to a map from event step to teleport target step, present only for stages whose
        /// map is configured.
        /// </summary>
        private Dictionary<int, Dictionary<int, int>> allEventSteps;
        private Dictionary<int, MissionEvent> allEventConfigs;
        private Dictionary<string, MissionGoalType> missionGoalTypeConfigs;
        /// <summary>
        /// Keyed by the simple class name of each concrete MissionGoal subclass found by
        /// LoadSubModules, so a goal alias must equal a class name to be resolved.
        /// </summary>
        private Dictionary<string, MissionGoal> missionGoalModules;
        private Dictionary<string, MissionMap> missionMapConfigs;
        /// <summary>
        /// Stage to its goal aliases with any parenthesized argument removed, e.g. "SeckillBoss(5)"
        /// is stored as "SeckillBoss".
        /// </summary>
        private Dictionary<int, List<string>> missionGoalAliases;
        private Dictionary<int, MissionEnemyGroup> enemyGroupConfigs;
        /// <summary>
        /// Drop item ID to the stages whose Drop list contains it, with each stage listed once.
        /// </summary>
        private Dictionary<int, List<int>> dropsSource;
        /// <summary>
        /// Stage to the round number parsed from its first SeckillBoss alias.
        /// </summary>
        private Dictionary<int, int> missionBossRounds;
        private static readonly MissionCore instance = new MissionCore();
        /// <summary>
        /// Raised with stage and step only when the server confirms the result and the attackers
        /// won.
        /// </summary>
        public event Action<int, int> OnMissionCombatSuccess;
        /// <summary>
        /// Raised after every verify response with the server's verdict, once the combat state has
        /// been reset.
        /// </summary>
        public event Action<bool> OnMissionCombatVerified;

        public MissionCore()
        {
            missionConfigs = new Dictionary<int, Mission>();
            section2CaptionNames = new Dictionary<int, string>();
            section2MissionConfigs = new Dictionary<int, List<Mission>>();
            missionGoalTypeConfigs = new Dictionary<string, MissionGoalType>();
            missionGoalModules = new Dictionary<string, MissionGoal>();
            missionMapConfigs = new Dictionary<string, MissionMap>();
            enemyGroupConfigs = new Dictionary<int, MissionEnemyGroup>();
            missionGoalAliases = new Dictionary<int, List<string>>();
            allEnemyGroups = new Dictionary<int, Dictionary<int, int>>();
            allEnemyTypes = new Dictionary<int, Dictionary<int, MonsterType>>();
            allEventSteps = new Dictionary<int, Dictionary<int, int>>();
            allEventConfigs = new Dictionary<int, MissionEvent>();
            dropsSource = new Dictionary<int, List<int>>();
            missionBossRounds = new Dictionary<int, int>();

            // The handler runs when the verify result command executes, completing the cycle
            // started by VerifyCombatResult.
            Command.MissionCombatVerifyResult.OnExecute += handleOnVerifyMissionCombatResult;
        }

        /// <summary>
        /// Builds every lookup table; the missions table must be loaded first because the map and
        /// enemy group passes index missionConfigs. Each table uses Add, so a second call on the
        /// same instance, or a duplicate key within a table, throws an ArgumentException.
        /// </summary>
        public void Init()
        {
            //读取关卡配置表
            Mission[] missions = ConfigManager.Instance.GetConfig<Mission[]>();
            foreach (Mission missionConfig in missions)
            {
                int stage = missionConfig.Stage;
                int section = missionConfig.Section;
                // A repeated stage in the mission table throws here, stopping the rest of Init.
                missionConfigs.Add(stage, missionConfig);
                if (!section2MissionConfigs.ContainsKey(section))
                    section2MissionConfigs.Add(section, new List<Mission>());
                section2MissionConfigs[section].Add(missionConfig);
                // Only the first mission seen in a section sets its caption; later ones with a
                // different caption are ignored.
                if (!section2CaptionNames.ContainsKey(section))
                    section2CaptionNames.Add(section, missionConfig.Caption);

                List<string> myAliases = new List<string>();
                foreach (string alias in missionConfig.GoalAliases)
                {
                    // Example: "SeckillBoss(5)" splits into "SeckillBoss" and "5)"; the first part
                    // becomes the alias, and the second is cut at ')' to give round 5.
                    string[] strs = alias.Split('(');
                    myAliases.Add(strs[0]);
                    // A SeckillBoss alias must carry a parenthesized integer, otherwise strs[1] is
                    // out of range or Convert.ToInt32 throws a FormatException.
                    if (strs[0] == "SeckillBoss")
                    {
                        int round = Convert.ToInt32(strs[1].Split(')')[0]);
                        // When a stage lists several SeckillBoss aliases, only the first round is
                        // kept.
                        if (!missionBossRounds.ContainsKey(stage))
                            missionBossRounds.Add(stage, round);
                    }
                }
                missionGoalAliases.Add(stage, myAliases);
            }
            //读取副本地图配置表
            MissionMap[] missionMaps = ConfigManager.Instance.GetConfig<MissionMap[]>();
            foreach (MissionMap missionMap in missionMaps)
            {
                missionMapConfigs.Add(missionMap.MapName, missionMap);
            }

            // Stages whose map name has no map config get no event step entry, so
            // GetTeleportTarget returns -1 for all their steps.
            foreach (int stage in missionConfigs.Keys)
            {
                string mapName = missionConfigs[stage].MapName;
                if (!missionMapConfigs.ContainsKey(mapName))
                    continue;

                MissionMap missionMap = missionMapConfigs[mapName];
                allEventSteps.Add(stage, new Dictionary<int, int>());
                if (missionMap.EventSteps != null)
                {
                    foreach (TeleporterInfo eventStepConfig in missionMap.EventSteps)
                    {
                        // Maps event step to teleport target; a repeated EventStep within one map
                        // throws.
                        allEventSteps[stage].Add(eventStepConfig.EventStep, eventStepConfig.TeleportTarget);
                    }
                }
            }

            //读取关卡敌人配置表
            MissionEnemyGroup[] enemyGroups = ConfigManager.Instance.GetConfig<MissionEnemyGroup[]>();
            foreach (MissionEnemyGroup enemyGroup in enemyGroups)
            {
                // The enemy group table is keyed by stage, so each stage may have at most one
                // enemy group row.
                int stage = enemyGroup.MissionStage;
                enemyGroupConfigs.Add(stage, enemyGroup);
                allEnemyGroups.Add(stage, new Dictionary<int, int>());
                allEnemyTypes.Add(stage, new Dictionary<int, MonsterType>());

                // The group's stage must exist in the mission table or the indexer throws
                // KeyNotFoundException. The empty step tables above are already added, so a stage
                // whose map is missing keeps empty tables rather than no entry.
                string mapName = missionConfigs[stage].MapName;
                if (!missionMapConfigs.ContainsKey(mapName))
                    continue;
                MissionMap missionMap = missionMapConfigs[mapName];
                if (missionMap.MonsterSteps != null)
                {
                    int[] normalGroupIDs = enemyGroup.NormalGroups;
                    int index = 0;
                    // Walks the map's monster steps in order: the boss step gets BossGroup and
                    // every other step takes the next normal group, wrapping round. Example: steps
                    // [3,5,8,10], BossStep 10, NormalGroups [101,102] give 3→101, 5→102, 8→101,
                    // 10→BossGroup.
                    foreach (int step in missionMap.MonsterSteps)
                    {
                        if (step == missionMap.BossStep)
                        {
                            allEnemyGroups[stage].Add(step, enemyGroup.BossGroup);
                            allEnemyTypes[stage].Add(step, MonsterType.Boss);
                        }
                        else
                        {
                            // An empty NormalGroups array throws here as soon as a non-boss step
                            // is met; a step repeated in MonsterSteps throws on Add.
                            int normalGroup = normalGroupIDs[index];
                            allEnemyGroups[stage].Add(step, normalGroup);
                            allEnemyTypes[stage].Add(step, MonsterType.Normal);
                            index++;
                            if (index >= normalGroupIDs.Length)
                                index = 0;
                        }
                    }
                }
            }

            //读取关卡目标类型表
            MissionGoalType[] goalTypeConfigs = ConfigManager.Instance.GetConfig<MissionGoalType[]>();
            foreach (MissionGoalType goalType in goalTypeConfigs)
                missionGoalTypeConfigs.Add(goalType.Alias, goalType);

            //建立道具掉落配置索引

            foreach (KeyValuePair<int, Mission> pair in missionConfigs)
            {
                // Inverts each mission's Drop list into dropsSource so GetDropSource can find
                // every stage that drops an item.
                int[] missionDrop = pair.Value.Drop;
                for (int ii = 0; ii < missionDrop.Length; ++ii)
                {
                    if (!dropsSource.ContainsKey(missionDrop[ii]))
                        dropsSource.Add(missionDrop[ii], new List<int>());
                    // The Contains check keeps a stage from being listed twice when its Drop list
                    // repeats an item.
                    if (!dropsSource[missionDrop[ii]].Contains(pair.Key))
                        dropsSource[missionDrop[ii]].Add(pair.Key);
                }
            }

            LoadSubModules();

            //读取副本事件配置表
            MissionEvent[] missionEvents = ConfigManager.Instance.GetConfig<MissionEvent[]>();
            foreach (MissionEvent missionEvent in missionEvents)
            {
                // A repeated event ID throws, as with the other tables.
                allEventConfigs.Add(missionEvent.ID, missionEvent);
            }
        }

        /// <summary>
        /// An event step on the current character takes precedence over the map table and yields
        /// that event's monster group. The check uses only the step number, not the stage. Returns
        /// -1 when neither source knows the step.
        /// </summary>
        public int GetMonsterGroup(int missionStage, int missionStep)
        {
            if (GameWorld.Instance.CurrentCharacter.IsEventStep(missionStep))
            {
                // Indexes the character's events by step, so the step must be present there
                // whenever IsEventStep returns true.
                int event_id = GameWorld.Instance.CurrentCharacter.MissionEvents[missionStep];
                return instance.GetEventMonsterGroupID(event_id);
            }

            if (allEnemyGroups.ContainsKey(missionStage) && allEnemyGroups[missionStage].ContainsKey(missionStep))
                return allEnemyGroups[missionStage][missionStep];
            else
                return -1;
        }

        /// <summary>
        /// The group ID can be -1 for an unknown step; it is passed on unchanged to MonsterCore.
        /// </summary>
        public int GetBossMonsterID(int missionStage, int missionStep)
        {
            int groupID = instance.GetMonsterGroup(missionStage, missionStep);
            return MonsterCore.Instance.GetBossMonsterIDForGroup(groupID);
        }

        /// <summary>
        /// Returns a new list, so callers can change it without touching the table; its order is
        /// the dictionary's enumeration order.
        /// </summary>
        public List<int> GetMonsterSteps(int missionStage)
        {
            if (!allEnemyGroups.ContainsKey(missionStage))
                return new List<int>();

            return new List<int>(allEnemyGroups[missionStage].Keys);
        }

        /// <summary>
        /// Event steps on the current character are Special before any table lookup; unknown steps
        /// fall back to Normal rather than a sentinel, which makes the level and factor helpers use
        /// normal values.
        /// </summary>
        public MonsterType GetMonsterType(int missionStage, int missionStep)
        {
            if (GameWorld.Instance.CurrentCharacter.IsEventStep(missionStep))
                return MonsterType.Special;

            if (allEnemyTypes.ContainsKey(missionStage) && allEnemyTypes[missionStage].ContainsKey(missionStep))
                return allEnemyTypes[missionStage][missionStep];
            else
                return MonsterType.Normal;
        }

        public Mission GetMissionInfoByStage(int stage)
        {
            if (!missionConfigs.ContainsKey(stage))
                return null;
            else
                return missionConfigs[stage];
        }

        public MissionMap GetMissionMapConfig(string mapName)
        {
            if (!missionMapConfigs.ContainsKey(mapName))
                return null;
            else
                return missionMapConfigs[mapName];
        }

        /// <summary>
        /// Combines the map's BossStep with the stage's group table; -1 when either the stage or
        /// its boss step is absent.
        /// </summary>
        public int GetBossGroup(int missionStage)
        {
            if (!allEnemyGroups.ContainsKey(missionStage))
                return -1;

            int bossStep = GetBossStep(missionStage);
            if (!allEnemyGroups[missionStage].ContainsKey(bossStep))
                return -1;

            return allEnemyGroups[missionStage][bossStep];
        }

        /// <summary>
        /// Resolves the stage to its map name and delegates; -1 for an unknown stage or map.
        /// </summary>
        public int GetFirstStep(int stage)
        {
            Mission missionInfo = GetMissionInfoByStage(stage);
            if (missionInfo == null)
                return -1;
            else
                return GetFirstStep(missionInfo.MapName);
        }

        public int GetFirstStep(string mapName)
        {
            if (!missionMapConfigs.ContainsKey(mapName))
                return -1;
            return missionMapConfigs[mapName].FirstStep;
        }

        public int GetFinalStep(string mapName)
        {
            if (!missionMapConfigs.ContainsKey(mapName))
                return -1;
            return missionMapConfigs[mapName].FinalStep;
        }

        /// <summary>
        /// An empty name from GetMissionMapName marks an unknown stage.
        /// </summary>
        public int GetBossStep(int stage)
        {
            string mapName = GetMissionMapName(stage);
            if (mapName.Length == 0)
                return -1;

            if (!missionMapConfigs.ContainsKey(mapName))
                return -1;
            return missionMapConfigs[mapName].BossStep;
        }

        public int GetIslandEntryStep(int missionStage)
        {
            if (!missionConfigs.ContainsKey(missionStage))
                return -1;
            Mission missionConfig = missionConfigs[missionStage];
            return GetIslandEntryStep(missionConfig.MapName);
        }

        public int GetIslandEntryStep(string mapName)
        {
            if (!missionMapConfigs.ContainsKey(mapName))
                return -1;
            return missionMapConfigs[mapName].IslandEntryStep;
        }

        public int GetIslandExitStep(int missionStage)
        {
            if (!missionConfigs.ContainsKey(missionStage))
                return -1;
            Mission missionConfig = missionConfigs[missionStage];
            return GetIslandExitStep(missionConfig.MapName);
        }

        public int GetIslandExitStep(string mapName)
        {
            if (!missionMapConfigs.ContainsKey(mapName))
                return -1;
            return missionMapConfigs[mapName].IslandExitStep;
        }

        /// <summary>
        /// The -1 check keeps a missionStep of -1 from matching a stage or map that has no exit
        /// step.
        /// </summary>
        public bool IsIslandExitStep(int missionStage, int missionStep)
        {
            int step = GetIslandExitStep(missionStage);
            return step != -1 && missionStep == step;
        }

        /// <summary>
        /// -1 when the stage has no event step table or the step is not an event step.
        /// </summary>
        public int GetTeleportTarget(int missionStage, int missionStep)
        {
            if (!allEventSteps.ContainsKey(missionStage) || !allEventSteps[missionStage].ContainsKey(missionStep))
                return -1;

            return allEventSteps[missionStage][missionStep];
        }

        /// <summary>
        /// Casts the stored integer to the enum without checking that it names a defined member;
        /// null only for an unknown event ID.
        /// </summary>
        public MissionEventType? GetEventType(int eventID)
        {
            if (!allEventConfigs.ContainsKey(eventID))
                return null;

            return (MissionEventType)allEventConfigs[eventID].EventType;
        }

        public string GetEventModelBefore(int eventID)
        {
            if (!allEventConfigs.ContainsKey(eventID))
                return string.Empty;

            return allEventConfigs[eventID].ModelBefore;
        }

        public string GetEventComboAnimBefore(int eventID)
        {
            if (!allEventConfigs.ContainsKey(eventID))
                return string.Empty;

            return allEventConfigs[eventID].ComboAnimBefore;
        }

        public int GetEventMonsterGroupID(int eventID)
        {
            if (!allEventConfigs.ContainsKey(eventID))
                return -1;

            return allEventConfigs[eventID].MonsterGroup;
        }

        public string GetUnopenedDialogForEvent(int eventID)
        {
            if (!allEventConfigs.ContainsKey(eventID))
                return string.Empty;

            return allEventConfigs[eventID].UnopenedDialog;
        }

        public string GetGotItemDialogForEvent(int eventID)
        {
            if (!allEventConfigs.ContainsKey(eventID))
                return string.Empty;

            return allEventConfigs[eventID].GotItemDialog;
        }

        public string GetNoItemDialogForEvent(int eventID)
        {
            if (!allEventConfigs.ContainsKey(eventID))
                return string.Empty;

            return allEventConfigs[eventID].NoItemDialog;
        }

        /// <summary>
        /// Resolves the stage to its map and delegates; false for unknown stages and null entries.
        /// </summary>
        public bool IsStepConnect(int stage, int fromStep, int toStep)
        {
            if (!missionConfigs.ContainsKey(stage))
                return false;

            Mission missionConfig = missionConfigs[stage];
            if (missionConfig == null)
                return false;
            else
                return IsStepConnect(missionConfig.MapName, fromStep, toStep);
        }

        public bool IsStepConnect(string mapName, int fromStep, int toStep)
        {
            if (!missionMapConfigs.ContainsKey(mapName) || missionMapConfigs[mapName] == null)
                return false;

            // Connections is indexed by the source step, each row listing the steps it leads to.
            // Example: [[1],[2,3]] makes 1→3 connected but not 0→2.
            int[][] connections = missionMapConfigs[mapName].Connections;
            // A fromStep at or past the array length counts as not connected.
            if (connections == null || connections.Length <= fromStep)
                return false;

            foreach (int step in connections[fromStep])
            {
                if (step == toStep)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// int.MaxValue for an unknown stage means no character level passes an unlock comparison
        /// against it.
        /// </summary>
        public int GetMissionUnlockLevel(int stage)
        {
            if (!missionConfigs.ContainsKey(stage))
                return int.MaxValue;
            else
                return missionConfigs[stage].UnlockLevel;
        }

        public int GetMissionSection(int missionStage)
        {
            if (!missionConfigs.ContainsKey(missionStage))
                return -1;
            else
                return missionConfigs[missionStage].Section;
        }

        public string GetMissionNameByStage(int stage)
        {
            if (!missionConfigs.ContainsKey(stage))
                return string.Empty;
            else
                return missionConfigs[stage].Name;
        }

        public string GetMissionMapName(int stage)
        {
            if (!missionConfigs.ContainsKey(stage))
                return string.Empty;
            else
                return missionConfigs[stage].MapName;
        }

        public string GetMissionCaptionName(int stage)
        {
            if (!missionConfigs.ContainsKey(stage))
                return string.Empty;
            else
                return missionConfigs[stage].Caption;
        }

        /// <summary>
        /// Returns the stored list itself for known stages, so a caller that modifies it changes
        /// the table; unknown stages get a fresh empty list.
        /// </summary>
        public List<string> GetMissionGoalAliases(int missionStage)
        {
            if (!missionGoalAliases.ContainsKey(missionStage))
                return new List<string>();
            else
                return missionGoalAliases[missionStage];
        }

        public MissionGoalType GetMissionGoalConfig(string goalAlias)
        {
            if (!missionGoalTypeConfigs.ContainsKey(goalAlias))
                return null;
            else
                return missionGoalTypeConfigs[goalAlias];
        }

        /// <summary>
        /// Resolves the alias to a goal module by class name and lets the module build the text;
        /// empty string when no class matches.
        /// </summary>
        public string GetMissionGoalDesc(int mission, string goalAlias, MissionType missionType)
        {
            if (!missionGoalModules.ContainsKey(goalAlias))
                return string.Empty;

            MissionGoal goalModule = missionGoalModules[goalAlias];
            return goalModule.GetGoalDesc(mission, missionType);
        }

        /// <summary>
        /// -1 when the alias has no goal type row.
        /// </summary>
        public int GetMissionGoalPriority(string goalAlias)
        {
            if (!missionGoalTypeConfigs.ContainsKey(goalAlias))
                return -1;

            return missionGoalTypeConfigs[goalAlias].Priority;
        }

        /// <summary>
        /// An alias without a matching goal module counts as Failed rather than throwing.
        /// </summary>
        public MissionGoalState GetMissionGoalState(int mission, string goalAlias)
        {
            if (!missionGoalModules.ContainsKey(goalAlias))
                return MissionGoalState.Failed;

            MissionGoal goalModule = missionGoalModules[goalAlias];
            return goalModule.GetMissionGoalState(mission);
        }

        /// <summary>
        /// false when no goal module matches the alias.
        /// </summary>
        public bool IsAchieveMissionGoal(int mission, string goalAlias)
        {
            if (!missionGoalModules.ContainsKey(goalAlias))
                return false;

            MissionGoal goalModule = missionGoalModules[goalAlias];
            return goalModule.IsAchieveMissionGoal(mission);
        }

        /// <summary>
        /// Counts only map-defined monster steps; event steps from the character are not included.
        /// </summary>
        public int GetEnemyStepsCount(int missionStage)
        {
            return GetMonsterSteps(missionStage).Count;
        }

        public int GetBossCount(int missionStage)
        {
            return 1;
        }

        /// <summary>
        /// One inner list per section, with sections ascending and stages ascending inside each.
        /// </summary>
        public List<List<int>> GetStageListOfAllSections()
        {
            List<List<int>> ret = new List<List<int>>();
            List<int> sections = GetSectionList();
            foreach (int section in sections)
            {
                List<Mission> configs = GetMissionConfigsBySection(section);
                List<int> stages = new List<int>();
                foreach (Mission config in configs)
                {
                    stages.Add(config.Stage);
                }
                ret.Add(stages);
            }
            return ret;
        }

        /// <summary>
        /// Sorts the cached list in place and returns that same instance, so the table stays sorted
        /// afterwards and callers share it.
        /// </summary>
        public List<Mission> GetMissionConfigsBySection(int section)
        {
            if (!section2MissionConfigs.ContainsKey(section))
                return new List<Mission>();
            List<Mission> ret = section2MissionConfigs[section];
            ret.Sort((a, b) =>
            {
                return a.Stage.CompareTo(b.Stage);
            });
            return ret;
        }

        /// <summary>
        /// After the sort the first entry is the lowest stage, and its UnlockLevel is taken as the
        /// section's minimum; an empty section gives 0.
        /// </summary>
        public int GetMinCharacterLevelForSection(int section)
        {
            List<Mission> missionConfigs = GetMissionConfigsBySection(section);
            if (missionConfigs == null || missionConfigs.Count == 0)
                return 0;
            return missionConfigs[0].UnlockLevel;
        }

        /// <summary>
        /// Sections are assumed to be numbered consecutively. Example: if section 2 starts at
        /// unlock level 20, section 1 ends at 19. When section+1 has no missions its minimum is 0,
        /// so the common max character level is returned.
        /// </summary>
        public int GetMaxCharacterLevelForSection(int section)
        {
            int nextSectionMinCharacterLevel = GetMinCharacterLevelForSection(section + 1);
            if (nextSectionMinCharacterLevel <= 0)
                return ConfigCore.Instance.CommonConfig.MaxCharacterLevel;
            return nextSectionMinCharacterLevel - 1;
        }

        /// <summary>
        /// Walks missions in the dictionary's enumeration order and stops at the first one whose
        /// unlock level is above characterLevel, so the result depends on that order being by stage
        /// with non-decreasing unlock levels. Example: levels 1, 5, 10 for stages 1, 2, 3 and
        /// characterLevel 7 give 2. Returns 0 if the first mission is already locked.
        /// </summary>
        public int GetMaxChallengeMission(int characterLevel)
        {
            int ret = 0;
            foreach (Mission missionConfig in missionConfigs.Values)
            {
                if (missionConfig.UnlockLevel > characterLevel)
                    break;
                ret = missionConfig.Stage;
            }
            return ret;
        }

        /// <summary>
        /// When no mission is unlocked the stage is 0, which maps to -1 unless stage 0 is
        /// configured.
        /// </summary>
        public int GetMaxChallengeSection(int characterLevel)
        {
            int mission = GetMaxChallengeMission(characterLevel);
            return GetMissionSection(mission);
        }

        public List<int> GetSectionList()
        {
            List<int> allSections = new List<int>(section2MissionConfigs.Keys);
            allSections.Sort();
            return allSections;
        }

        public string GetCaptionNameBySection(int section)
        {
            if (!section2CaptionNames.ContainsKey(section))
                return string.Empty;
            else
                return section2CaptionNames[section];
        }

        /// <summary>
        /// Holds up to two reward types: the boss reward type when the formula gives one, and
        /// TearOfGoddess when that stage has it.
        /// </summary>
        public List<RewardType> GetMissionDropInfo(int stage)
        {
            List<RewardType> ret = new List<RewardType>();
            Reward missionBossRewardInfo = Formulas.CalcMissionBossReward(stage);
            if (missionBossRewardInfo != null)
            {
                ret.Add(missionBossRewardInfo.Type);
            }
            if (Formulas.HasTearOfGoddess(stage))
            {
                ret.Add(RewardType.TearOfGoddess);
            }
            return ret;
        }

        /// <summary>
        /// Returns null, not an empty list, for an item no stage drops; the list returned for a
        /// known item is the stored one.
        /// </summary>
        public List<int> GetDropSource(int matId)
        {
            if (dropsSource.ContainsKey(matId))
                return dropsSource[matId];
            else
                return null;
        }

        /// <summary>
        /// Copies the stage's Drop array into a new list so callers cannot alter the config; empty
        /// for unknown stages.
        /// </summary>
        public List<int> GetMissionDrops(int stage)
        {
            List<int> ret = new List<int>();
            if (!missionConfigs.ContainsKey(stage))
                return ret;

            foreach (int dropId in missionConfigs[stage].Drop)
            {
                ret.Add(dropId);
            }
            return ret;
        }

        /// <summary>
        /// Same as GetMissionDrops but for ChestDrops; empty for unknown stages.
        /// </summary>
        public List<int> GetMissionChestDropItems(int stage)
        {
            List<int> ret = new List<int>();
            if (!missionConfigs.ContainsKey(stage))
                return ret;

            foreach (int dropId in missionConfigs[stage].ChestDrops)
            {
                ret.Add(dropId);
            }
            return ret;
        }

        /// <summary>
        /// Indexes enemyGroupConfigs directly, so a stage without an enemy group row throws
        /// KeyNotFoundException. isBoss matters only on the boss step, where false selects the
        /// level of the boss group's other members.
        /// </summary>
        public int GetMonsterLevel(int missionStage, int missionStep, bool isBoss = true)
        {
            int monsterLevel = 0;
            switch (GetMonsterType(missionStage, missionStep))
            {
                case MonsterType.Boss:
                    monsterLevel = isBoss ? enemyGroupConfigs[missionStage].BossLevel : enemyGroupConfigs[missionStage].NormalLevel;
                    break;
                case MonsterType.Normal:
                    monsterLevel = enemyGroupConfigs[missionStage].NormalLevel;
                    break;
                case MonsterType.Special:
                    monsterLevel = enemyGroupConfigs[missionStage].PandoraLevel;
                    break;
                default:
                    monsterLevel = enemyGroupConfigs[missionStage].NormalLevel;
                    break;
            }
            return monsterLevel;
        }

        /// <summary>
        /// Uses the boss-level star factor for the step and passes the pet star factors at star 1
        /// and at the maximum star level to the formula together with the maximum star level.
        /// </summary>
        public int GetMonsterStarLevel(int missionStage, int missionStep)
        {
            int monsterLevel = GetMonsterLevel(missionStage, missionStep, true);
            float monsterStarLevelFactor = getMonsterStarLevelFactor(missionStage, missionStep, monsterLevel);
            float lowestStarLevelFactor = PetCore.Instance.GetStarLevelFactor(PetCore.Instance.MaxPetStarLevel);
            float highestStarLevelFactor = PetCore.Instance.GetStarLevelFactor(1);
            return Formulas.CalcMonsterStarLevel(monsterStarLevelFactor, highestStarLevelFactor, lowestStarLevelFactor, PetCore.Instance.MaxPetStarLevel);
        }

        /// <summary>
        /// Gathers the group, level and factors for the step, then builds either a normal group or
        /// a boss group. In a normal or Special group every monster gets the same attack and HP
        /// factors and a formula-based rage. In a boss group, members with IsBoss get the boss
        /// factors and the flat boss rage, and the rest get the normal-side factors and formula
        /// rage.
        /// </summary>
        public List<Monster> GenerateMissionMonsters(int mission, int step)
        {
            // For a Pandora event step the group comes from the character's event, and
            // GetMonsterType gives Special, so the Pandora level and factors apply.
            int groupID = GetMonsterGroup(mission, step);
            int monsterLevel = GetMonsterLevel(mission, step, true);
            float monsterStarLevelFactor = getMonsterStarLevelFactor(mission, step, monsterLevel);
            float monsterAttackAdjustFactor = getMonsterAttackAdjustFactor(mission, step, true);
            float monsterHpAdjustFactor = getMonsterHpAdjustFactor(mission, step, true);

            int bossRage = GetBossRageByMission(mission);
            int maxNormalRage = GetMaxNormalRageByMission(mission);

            List<Monster> newMonsters = null;
            if (GetMonsterType(mission, step) != MonsterType.Boss)
            {
                newMonsters = MonsterCore.Instance.GenerateNormalGroupMonsters(groupID, monsterLevel, monsterStarLevelFactor);
                foreach (Monster monster in newMonsters)
                {
                    monster.AdjustAttack(monsterAttackAdjustFactor);
                    monster.AdjustHp(monsterHpAdjustFactor);
                    // Rage is recomputed per monster from the stage's max normal rage, unlike the
                    // fixed bossRage given to boss members.
                    monster.AdjustInitialRage(Formulas.CalcMonsterInitialRage(maxNormalRage));
                }
            }
            else
            {
                //第三参数是小怪等级
                int normalMonsterLevel = GetMonsterLevel(mission, step, false);
                float minionStarLevelFactor = getMonsterStarLevelFactor(mission, step, normalMonsterLevel, false);
                float minionAttackAdjustFactor = getMonsterAttackAdjustFactor(mission, step, false);
                float minionHpAdjustFactor = getMonsterHpAdjustFactor(mission, step, false);
                newMonsters = MonsterCore.Instance.GenerateBossGroupMonsters(groupID, monsterLevel, normalMonsterLevel, monsterStarLevelFactor, minionStarLevelFactor);
                foreach (Monster monster in newMonsters)
                {
                    if (monster.IsBoss)
                    {
                        monster.AdjustAttack(monsterAttackAdjustFactor);
                        monster.AdjustHp(monsterHpAdjustFactor);
                        monster.AdjustInitialRage(bossRage);
                    }
                    else
                    {
                        monster.AdjustAttack(minionAttackAdjustFactor);
                        monster.AdjustHp(minionHpAdjustFactor);
                        monster.AdjustInitialRage(Formulas.CalcMonsterInitialRage(maxNormalRage));
                    }
                }
            }
            return newMonsters;
        }

        /// <summary>
        /// Does nothing when the step has neither a map-defined group nor a Pandora event. The
        /// stage, step and monsters are stored before the combat starts so VerifyCombatResult can
        /// report them and dispose the monsters later.
        /// </summary>
        public void StartCombat(int mission, int step)
        {
            if (!hasEnemy(mission, step))
                return;

            List<Monster> newMonsters = GenerateMissionMonsters(mission, step);
            combatMission = mission;
            combatStep = step;
            combatMonsters = newMonsters;
            List<CombatActor> attackList = GameWorld.Instance.CurrentCharacter.GetCombatants(CombatSource.Mission);
            List<CombatActor> defenderList = MonsterCore.Instance.GenerateCombatActors(newMonsters);
            // Trailing digits are stripped from the stage's map name before it is passed to the
            // combat as the scene name.
            Mission missionConfig = missionConfigs[mission];

            string mapNameNoSuffix = Base.Utils.RemoveSuffixNumbers(missionConfig.MapName);
            CombatCore.Instance.StartCombat(attackList, defenderList, CombatSource.Mission, mapNameNoSuffix, true, null);
        }

        /// <summary>
        /// Proceeds only when a current combat exists and has finished; otherwise it returns and
        /// nothing is sent. The answer arrives through the verify result command, whose handler
        /// resets the combat state.
        /// </summary>
        public void VerifyCombatResult()
        {
            ManualRoundCombat combatOb = CombatCore.Instance.CurrentCombatOb;
            if (combatOb == null)
                return;
            if (!combatOb.IsFinished)
                return;

            // Monsters are disposed before the request is sent, while combatMonsters still holds
            // the list that the handler later clears.
            disposeCombatMonsters();
            // Also writes each surviving attacker's rage back to the character and pets, and the
            // rage map is sent with the result.
            var missionMonsterRages = updateMissionRages();
            byte[] opData = VerifyMissionCombatResult.Build(combatMission, combatStep, (int)combatOb.CombatSummary.Result, combatOb.CombatSummary.AttackerDeathCount, combatOb.CombatSummary.DefenderDeathCount, combatOb.CombatSummary.LastRound, missionMonsterRages);
            OperationCore.Instance.DoOnlineOperation(OperationType.VerifyMissionCombat, opData, false);
        }

        /// <summary>
        /// 0 when the stage has no SeckillBoss alias.
        /// </summary>
        public int GetBossRound(int mission)
        {
            if (!missionBossRounds.ContainsKey(mission))
                return 0;
            else
                return missionBossRounds[mission];
        }

        /// <summary>
        /// 0 for a stage without an enemy group row.
        /// </summary>
        public int GetBossRageByMission(int mission)
        {
            if (!enemyGroupConfigs.ContainsKey(mission))
                return 0;
            else
                return enemyGroupConfigs[mission].BossRage;
        }

        public int GetMaxNormalRageByMission(int mission)
        {
            if (!enemyGroupConfigs.ContainsKey(mission))
                return 0;
            else
                return enemyGroupConfigs[mission].MaxNormalRage;
        }

        /// <summary>
        /// Completes the pending online operation first, reads the current combat before it is
        /// disposed, and raises the success event only for a confirmed attacker win. The state is
        /// reset and the combat disposed whatever the verdict, and the verified event is raised
        /// last so listeners see the cleared state.
        /// </summary>
        private void handleOnVerifyMissionCombatResult(bool verifyResult)
        {
            OperationCore.Instance.CompleteOnlineOperation(OperationType.VerifyMissionCombat);
            ManualRoundCombat combat = CombatCore.Instance.CurrentCombatOb;
            if (verifyResult)
            {
                if (combat.CombatSummary.Result == CombatResult.AttackerWin && OnMissionCombatSuccess != null)
                {
                    OnMissionCombatSuccess.Invoke(combatMission, combatStep);
                }
            }
            combatMission = -1;
            combatStep = -1;
            // Assumes a combat was started on this instance, since combatMonsters is null until
            // then.
            combatMonsters.Clear();
            CombatCore.Instance.DisposeCurrentCombatOb();

            if (OnMissionCombatVerified != null)
            {
                OnMissionCombatVerified.Invoke(verifyResult);
            }
        }

        /// <summary>
        /// Returns an empty map unless the attackers won. Otherwise each character or pet attacker
        /// is keyed by UID with its rage, 0 if dead, and the same value is stored on the character
        /// or the pet. A repeated UID would throw on Add.
        /// </summary>
        private Dictionary<string, int> updateMissionRages()
        {
            ManualRoundCombat finishedCombatOb = CombatCore.Instance.CurrentCombatOb;

            Dictionary<string, int> newMonsterRages = new Dictionary<string, int>();
            if (finishedCombatOb.CombatSummary.Result != CombatResult.AttackerWin)
                return newMonsterRages;

            Character character = GameWorld.Instance.CurrentCharacter;
            foreach (CombatActor attacker in finishedCombatOb.Attackers)
            {
                if (attacker.CombatantType != CombatantType.Character && attacker.CombatantType != CombatantType.Pet)
                    continue;

                int rage = attacker.IsDead ? 0 : attacker.Rage;
                newMonsterRages.Add(attacker.UID, rage);

                if (attacker.CombatantType == CombatantType.Character)
                {
                    character.UpdateMissionRage(rage);
                }
                else if (attacker.CombatantType == CombatantType.Pet)
                {
                    // A pet attacker whose UID the character does not own is still put in the map
                    // but not updated.
                    Pet pet = character.GetPetByUID(attacker.UID);
                    if (pet != null)
                        pet.UpdateMissionRage(rage);
                }
            }
            return newMonsterRages;
        }

        /// <summary>
        /// Scans every assembly loaded in the current domain and creates one instance of each
        /// concrete class assignable to MissionGoal through its parameterless constructor.
        /// Assemblies loaded after Init are not scanned. Two such classes with the same simple name
        /// make Add throw.
        /// </summary>
        private void LoadSubModules()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            Assembly[] assemblies = domain.GetAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                foreach (Type classType in assembly.GetTypes())
                {
                    if (!classType.IsClass)
                        continue;
                    if (classType.IsAbstract)
                        continue;
                    if (typeof(MissionGoal).IsAssignableFrom(classType) == false)
                        continue;
                    MissionGoal goalModuleInstance = (MissionGoal)System.Activator.CreateInstance(classType);
                    missionGoalModules.Add(classType.Name, goalModuleInstance);
                }
            }
        }

        /// <summary>
        /// A configured factor above zero wins; otherwise the factor is derived from the monster
        /// level, e.g. a config of 0 at level 30 gives CalcMonsterStarLevelFactor(30). isBoss only
        /// changes the result on the boss step.
        /// </summary>
        private float getMonsterStarLevelFactor(int missionStage, int missionStep, int monsterLevel, bool isBoss = true)
        {
            float starLevelFactor = 0f;
            switch (GetMonsterType(missionStage, missionStep))
            {
                case MonsterType.Boss:
                    starLevelFactor = isBoss ? enemyGroupConfigs[missionStage].BossStarLevelFactor : enemyGroupConfigs[missionStage].NormalStarLevelFactor;
                    break;
                case MonsterType.Normal:
                    starLevelFactor = enemyGroupConfigs[missionStage].NormalStarLevelFactor;
                    break;
                case MonsterType.Special:
                    starLevelFactor = enemyGroupConfigs[missionStage].PandoraStarLevelFactor;
                    break;
                default:
                    starLevelFactor = enemyGroupConfigs[missionStage].NormalStarLevelFactor;
                    break;
            }
            if (starLevelFactor > 0f)
                return starLevelFactor;
            return Formulas.CalcMonsterStarLevelFactor(monsterLevel);
        }

        /// <summary>
        /// Picks the attack factor by monster type, using the boss value only for boss members of a
        /// boss step; zero or negative config falls back to 1.
        /// </summary>
        private float getMonsterAttackAdjustFactor(int missionStage, int missionStep, bool isBoss = true)
        {
            float attackAdjustFactor = 0f;
            switch (GetMonsterType(missionStage, missionStep))
            {
                case MonsterType.Boss:
                    attackAdjustFactor = isBoss ? enemyGroupConfigs[missionStage].BossAttackAdjustFactor : enemyGroupConfigs[missionStage].NormalAttackAdjustFactor;
                    break;
                case MonsterType.Normal:
                    attackAdjustFactor = enemyGroupConfigs[missionStage].NormalAttackAdjustFactor;
                    break;
                case MonsterType.Special:
                    attackAdjustFactor = enemyGroupConfigs[missionStage].PandoraAttackAdjustFactor;
                    break;
                default:
                    attackAdjustFactor = enemyGroupConfigs[missionStage].NormalAttackAdjustFactor;
                    break;
            }
            return attackAdjustFactor > 0f ? attackAdjustFactor : 1f;
        }

        /// <summary>
        /// Same selection as the attack factor but for HP; zero or negative config falls back to 1.
        /// </summary>
        private float getMonsterHpAdjustFactor(int missionStage, int missionStep, bool isBoss = true)
        {
            float hpAdjustFactor = 0f;
            switch (GetMonsterType(missionStage, missionStep))
            {
                case MonsterType.Boss:
                    hpAdjustFactor = isBoss ? enemyGroupConfigs[missionStage].BossHpAdjustFactor : enemyGroupConfigs[missionStage].NormalHpAdjustFactor;
                    break;
                case MonsterType.Normal:
                    hpAdjustFactor = enemyGroupConfigs[missionStage].NormalHpAdjustFactor;
                    break;
                case MonsterType.Special:
                    hpAdjustFactor = enemyGroupConfigs[missionStage].PandoraHpAdjustFactor;
                    break;
                default:
                    hpAdjustFactor = enemyGroupConfigs[missionStage].NormalHpAdjustFactor;
                    break;
            }
            return hpAdjustFactor > 0f ? hpAdjustFactor : 1f;
        }

        /// <summary>
        /// An unknown stage gives a boss step of -1, so only step -1 would match.
        /// </summary>
        private bool isBossStep(int stage, int step)
        {
            return step == GetBossStep(stage);
        }

        /// <summary>
        /// A step has enemies when the map table lists it for the stage or the current character
        /// has a Pandora event on it.
        /// </summary>
        private bool hasEnemy(int stage, int step)
        {
            if (allEnemyGroups.ContainsKey(stage) && allEnemyGroups[stage].ContainsKey(step))
                return true;

            if (GameWorld.Instance.CurrentCharacter.IsEventStep(step, MissionEventType.Pandora))
                return true;

            return false;
        }

        /// <summary>
        /// Disposes each monster but leaves them in the list; the verify handler clears the list
        /// afterwards.
        /// </summary>
        private void disposeCombatMonsters()
        {
            foreach (Monster monster in combatMonsters)
            {
                monster.Dispose();
            }
        }
    }
}
