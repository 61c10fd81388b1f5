/*
 * Builds and runs expedition combats for the current character and reports their results. Init
 * loads the Expedition config and indexes every ExpeditionEnemy row by map name and then by step.
 * The lookups for monster group, boss rage and normal rage read that index and return -1 on a
 * miss. StartCombat generates monsters for one step, keeps the step and monsters in fields, and
 * hands both sides to CombatCore. VerifyCombatResult later disposes those monsters and sends the
 * outcome as an online operation. The verify-result handler, subscribed in the constructor,
 * completes that operation, resets the stored state and notifies listeners. Init must run before
 * any reward or level calculation, because expeditionConfig stays null until then.
 */
using System.Collections.Generic;

namespace SolriVio.Client
{
    public class ExpeditionCore
    {
        /// <summary>
        /// Assigned only by Init. CalcExpeditionStepReward, the other reward methods and
        /// GetMonsterLevel dereference it.
        /// </summary>
        SolriVio.Client.Config.Expedition expeditionConfig;
        // key - 地图名， value - 步骤配置(key - stepIndex, value -  MonsterGroupID)
        Dictionary<string, Dictionary<int, SolriVio.Client.Config.ExpeditionEnemy>> enemyGroupConfigs;
        /// <summary>
        /// -1 means no combat is waiting for verification. StartCombat sets it to the fought step,
        /// VerifyCombatResult sends it, and the verify handler puts -1 back.
        /// </summary>
        int combatStep = -1;
        /// <summary>
        /// Null until StartCombat first assigns it. VerifyCombatResult disposes its monsters, and
        /// the verify handler empties it.
        /// </summary>
        List<Monster> combatMonsters;

        public static ExpeditionCore Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Raised at the end of the verify handler with the result flag, after the operation is
        /// completed and the combat state is cleared.
        /// </summary>
        public event System.Action<bool> OnExpeditionCombatVerified;

        public ExpeditionCore()
        {
            enemyGroupConfigs = new Dictionary<string, Dictionary<int, SolriVio.Client.Config.ExpeditionEnemy>>();
            // The handler is attached to a static event, so it stays subscribed for the life of
            // the process once this instance is constructed.
            SolriVio.Client.Command.ExpeditionCombatVerifyResult.OnExecute += handleOnVerifyExpeditionCombatResult;
        }

        public void Init()
        {
            expeditionConfig = SolriVio.Base.ConfigManager.Instance.GetConfig<SolriVio.Client.Config.Expedition>();
            SolriVio.Client.Config.ExpeditionEnemy[] expeditionEnemyConfigs = SolriVio.Base.ConfigManager.Instance.GetConfig<SolriVio.Client.Config.ExpeditionEnemy[]>();
            // Each config row is filed under its map and step, with a new inner dictionary created
            // the first time a map appears.
            foreach (SolriVio.Client.Config.ExpeditionEnemy expeditionEnemyConfig in expeditionEnemyConfigs)
            {
                if (!enemyGroupConfigs.ContainsKey(expeditionEnemyConfig.MapName))
                {
                    enemyGroupConfigs.Add(expeditionEnemyConfig.MapName, new Dictionary<int, SolriVio.Client.Config.ExpeditionEnemy>());
                }
                // Only the first row for a given map and step is kept. For example, if two rows
                // both have map "A" and step 2, the first one is stored and the second is skipped
                // without an error.
                if (!enemyGroupConfigs[expeditionEnemyConfig.MapName].ContainsKey(expeditionEnemyConfig.Step))
                {
                    enemyGroupConfigs[expeditionEnemyConfig.MapName].Add(expeditionEnemyConfig.Step, expeditionEnemyConfig);
                }
            }
        }

        /// <summary>
        /// 获取某天地图的随机挑战领主怪
        /// </summary>
        /// <param name="stage"></param>
        /// <param name="mapName"></param>
        /// <returns></returns>
        public Dictionary<int, int> GetLeaderMonsters(int stage, string mapName)
        {
            // An unknown map yields an empty dictionary rather than null, so callers can iterate
            // the result directly.
            if (!enemyGroupConfigs.ContainsKey(mapName))
            {
                return new Dictionary<int, int>();
            }

            Dictionary<int, SolriVio.Client.Config.ExpeditionEnemy> mapStepMonsters = enemyGroupConfigs[mapName];
            Dictionary<int, int> leaderMonsters = new Dictionary<int, int>();
            // For each configured step, the first monster ID of that step's group becomes the
            // step's leader. A step whose group has no monsters is left out. For example, steps 1
            // and 2 with groups giving IDs [7, 8] and [] produce {1: 7}.
            foreach (KeyValuePair<int, SolriVio.Client.Config.ExpeditionEnemy> pair in mapStepMonsters)
            {
                int setp = pair.Key;
                int monsterGroupID = pair.Value.MonsterGroupID;
                List<int> monsterIDs = MonsterCore.Instance.GetMonsterIDsByGroupID(monsterGroupID);
                if (monsterIDs.Count > 0)
                {
                    leaderMonsters.Add(setp, monsterIDs[0]);
                }
            }
            return leaderMonsters;
        }

        /// <summary>
        /// 获取某天地图的最后一步
        /// </summary>
        /// <returns></returns>
        public int GetFinalStep(string mapName)
        {
            // The final step comes from MissionCore's data for the map, not from the enemy configs
            // indexed here.
            return MissionCore.Instance.GetFinalStep(mapName);
        }

        /// <summary>
        /// 判断当前步骤是否为某地图的最后一步
        /// </summary>
        /// <param name="mapName"></param>
        /// <param name="step"></param>
        /// <returns></returns>
        public bool IsFinalStep(string mapName, int step)
        {
            return step == GetFinalStep(mapName);
        }

        /// <summary>
        /// 根据祭祀值为地图中的某步骤计算精英怪
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        public int GetMonsterGroup(int step)
        {
            // Stage and map are read from the current character, not passed in, so the result
            // depends on which expedition the character is currently in.
            Character character = GameWorld.Instance.CurrentCharacter;
            int stage = character.CurrentExpedition;
            string mapName = character.CurrentExpeditionMap;
            // Returns -1 when either the map or the step is missing from the index.
            if (!enemyGroupConfigs.ContainsKey(mapName) || !enemyGroupConfigs[mapName].ContainsKey(step))
            {
                return -1;
            }

            return getMonsterGroup(stage, mapName, step);
        }

        /// <summary>
        /// 初始化某场杀神神谕挑战所要对决的怪物
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        public List<Monster> GenerateExpeditionMonsters(int step)
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            int stage = character.CurrentExpedition;
            string mapName = character.CurrentExpeditionMap;

            int monsterGroup = GetMonsterGroup(step);
            // The level comes from the stage and step, and the star factor is then derived from
            // that level.
            int monsterLevel = GetMonsterLevel(stage, step);
            float monsterStarLevelFactor = getMonsterStarLevelFactor(monsterLevel);
            int bossRage = getBossRageByMission(stage, mapName, step);
            int maxNormalRage = getMaxNormalRageByMission(stage, mapName, step);

            List<Monster> expeditionMonsters = null;
            // On the map's final step the group is generated as a boss group, with the same level
            // and star factor passed for both of its level/factor pairs.
            if (IsFinalStep(mapName, step))
            {
                expeditionMonsters = MonsterCore.Instance.GenerateBossGroupMonsters(monsterGroup, monsterLevel, monsterLevel, monsterStarLevelFactor, monsterStarLevelFactor);
            }
            else
            {
                expeditionMonsters = MonsterCore.Instance.GenerateNormalGroupMonsters(monsterGroup, monsterLevel, monsterStarLevelFactor);
            }

            // Bosses get the configured BossRage directly. Every other monster gets a value
            // computed by CalcMonsterInitialRage from the configured MaxNormalRage.
            foreach (Monster monster in expeditionMonsters)
            {
                if (monster.IsBoss)
                {
                    monster.AdjustInitialRage(bossRage);
                }
                else
                {
                    monster.AdjustInitialRage(SolriVio.Base.Formulas.CalcMonsterInitialRage(maxNormalRage));
                }
            }
            return expeditionMonsters;
        }

        /// <summary>
        /// 发起战斗
        /// </summary>
        /// <param name="step"></param>
        public void StartCombat(int step)
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            string mapName = character.CurrentExpeditionMap;
            List<Monster> expeditionMonsters = GenerateExpeditionMonsters(step);
            // The step and monsters are stored so that VerifyCombatResult can report the step and
            // dispose these monsters once the fight ends.
            combatStep = step;
            combatMonsters = expeditionMonsters;

            List<SolriVio.RoundCombat.CombatActor> combatCharacters = GameWorld.Instance.CurrentCharacter.GetCombatants(SolriVio.Base.CombatSource.Expedition);
            List<SolriVio.RoundCombat.CombatActor> combatEnemies = MonsterCore.Instance.GenerateCombatActors(expeditionMonsters);
            string battlefieldName = Utils.GetBattlefieldNameForExpedition(mapName);

            // The character side comes from the current character's expedition combatants, and the
            // enemy side comes from the monsters generated above.
            CombatCore.Instance.StartCombat(combatCharacters, combatEnemies, SolriVio.Base.CombatSource.Expedition, battlefieldName, true);
        }

        /// <summary>
        /// 广播战斗结果
        /// </summary>
        public void VerifyCombatResult()
        {
            // Nothing is sent if there is no current combat or it has not finished. The stored
            // step and monsters then stay as they are.
            ManualRoundCombat combat = CombatCore.Instance.CurrentCombatOb;
            if (combat == null)
            {
                return;
            }
            else if (!combat.IsFinished)
            {
                return;
            }

            // Monsters are disposed before the message is sent. The list itself is emptied only
            // later, by the verify handler.
            disposeCombatMonsters();
            // The message carries the stored step, the result cast to int, the attacker death
            // count and the last round number.
            byte[] bytes = SolriVio.Message.VerifyExpeditionCombatResult.Build(combatStep, (int)combat.CombatSummary.Result, combat.CombatSummary.AttackerDeathCount, combat.CombatSummary.LastRound);
            // This online operation stays open until handleOnVerifyExpeditionCombatResult
            // completes it.
            OperationCore.Instance.DoOnlineOperation(OperationType.VerifyExceptionCombat, bytes);
        }

        /// <summary>
        /// 计算杀神神谕每日常规时的可获得祭祀值
        /// </summary>
        /// <param name="stage"></param>
        /// <returns></returns>
        public int CalcExpeditionStepReward(int stage)
        {
            // A negative stage earns 0. Otherwise the reward grows linearly with the stage: with
            // StepRewardBase 10 and StepRewardTimes 5, stage 3 gives 10 + 15 = 25.
            if (stage < 0)
            {
                return 0;
            }

            return expeditionConfig.StepRewardBase + stage * expeditionConfig.StepRewardTimes;
        }

        /// <summary>
        /// 计算杀神神谕boss挑战时的可获得祭祀值
        /// </summary>
        /// <param name="stage"></param>
        /// <returns></returns>
        public int CalcExpeditionBossReward(int stage)
        {
            // This is the step reward scaled by BossRewardTimes. Continuing the example, a
            // multiplier of 2 turns 25 into 50, and a negative stage still gives 0.
            return expeditionConfig.BossRewardTimes * CalcExpeditionStepReward(stage);
        }

        /// <summary>
        /// 计算每日常规时1个祭祀值可兑换的信念之力
        /// </summary>
        /// <param name="stage"></param>
        /// <returns></returns>
        public int CalcCurrentExchangeStrengthOfFaithGain(int stage)
        {
            // This is the same step reward scaled by ExpeditionRewardTimes instead of
            // BossRewardTimes.
            return expeditionConfig.ExpeditionRewardTimes * CalcExpeditionStepReward(stage);
        }

        public int GetMonsterLevel(int expeditionStage, int expeditionStep)
        {
            // A stage outside 0..MaxStage, or a step below 1, gives level 0.
            if (expeditionStage > expeditionConfig.MaxStage || expeditionStage < 0 || expeditionStep < 1)
            {
                return 0;
            }

            // Step 1 adds no step bonus. For example, with StageTimes 5, stage 2, StageBase 10,
            // StepTimes 3 and step 4, the level is 10 + 10 + 9 = 29.
            int monsterLv = expeditionConfig.StageTimes * expeditionStage + expeditionConfig.StageBase + expeditionConfig.StepTimes * (expeditionStep - 1);
            return monsterLv;
        }

        void handleOnVerifyExpeditionCombatResult(bool verifyResult)
        {
            // The operation is completed and all combat state is reset before listeners are
            // called, so any handler sees no pending combat.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.VerifyExceptionCombat);
            combatStep = -1;
            combatMonsters.Clear();
            CombatCore.Instance.DisposeCurrentCombatOb();
            if (OnExpeditionCombatVerified != null)
            {
                OnExpeditionCombatVerified(verifyResult);
            }
        }

        /// <summary>
        /// Returns the step's MonsterGroupID from the map/step index, or -1 if the map or step is
        /// absent.
        /// </summary>
        int getMonsterGroup(int expeditionStage, string mapName, int expeditionStep)
        {
            if (!enemyGroupConfigs.ContainsKey(mapName) || !enemyGroupConfigs[mapName].ContainsKey(expeditionStep))
            {
                return -1;
            }

            return enemyGroupConfigs[mapName][expeditionStep].MonsterGroupID;
        }

        float getMonsterStarLevelFactor(int monsterLevel)
        {
            // Delegates directly to the shared formula, so the star factor depends only on the
            // monster level.
            return SolriVio.Base.Formulas.CalcMonsterStarLevelFactor(monsterLevel);
        }

        int getBossRageByMission(int expeditionStage, string mapName, int expeditionStep)
        {
            if (!enemyGroupConfigs.ContainsKey(mapName) || !enemyGroupConfigs[mapName].ContainsKey(expeditionStep))
            {
                return -1;
            }

            // Returns the per-step BossRage from the index, or -1 on a miss.
            // GenerateExpeditionMonsters passes this value straight to boss monsters.
            return enemyGroupConfigs[mapName][expeditionStep].BossRage;
        }

        int getMaxNormalRageByMission(int expeditionStage, string mapName, int expeditionStep)
        {
            if (!enemyGroupConfigs.ContainsKey(mapName) || !enemyGroupConfigs[mapName].ContainsKey(expeditionStep))
            {
                return -1;
            }

            // Returns the per-step MaxNormalRage, or -1 on a miss. This value is fed into
            // CalcMonsterInitialRage for non-boss monsters.
            return enemyGroupConfigs[mapName][expeditionStep].MaxNormalRage;
        }

        void disposeCombatMonsters()
        {
            // Disposes each monster but leaves the list's contents in place. Clearing the list
            // happens in the verify handler.
            foreach (Monster monster in combatMonsters)
            {
                monster.Dispose();
            }
        }

        /// <summary>
        /// An eagerly created singleton. Its constructor, including the event subscription, runs
        /// when the type is first initialized.
        /// </summary>
        static readonly ExpeditionCore _instance = new ExpeditionCore();
    }
}
