/*
 * Runs dragon-slaying combats on the client. Init loads the common counts, cooldown and gem costs,
 * and indexes the per-dragon configs by type. StartCombat generates boss-group monsters for a
 * level, dragon type and group, scales the bosses' attack and hp, and starts a combat through
 * CombatCore. When the local combat finishes, VerifyCombatResult disposes those monsters and sends
 * the result to the server as an online operation. The server's reply arrives through
 * DragonCombatVerifyResult.OnExecute, which completes the operation, disposes the combat and
 * raises OnDragonCombatVerified. Init must run first, or every type lookup finds no config.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Combat;
using SolriVio.Client.Command;
using SolriVio.Client.Config;
using SolriVio.Message;
using SolriVio.RoundCombat;

namespace SolriVio.Client
{
    /// <summary>
    /// 屠龙系统核心
    /// </summary>
    public class DragonCore
    {
        #region properties
        /// <summary>
        /// Created once per process, so the constructor subscribes the verify handler exactly once.
        /// </summary>
        private static readonly DragonCore instance = new DragonCore();
        public static DragonCore Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 屠龙挑战剩余次数
        /// </summary>
        public int DragonChallengeTimes { get; private set; }

        /// <summary>
        /// 屠龙冷却时间（秒）
        /// </summary>
        public int DragonCoolTime { get; private set; }

        /// <summary>
        /// 屠龙刷新怪物消耗钻石
        /// </summary>
        public int DragonRefreshGemCost { get; private set; }

        /// <summary>
        /// 屠龙清除冷却时间消耗钻石
        /// </summary>
        public int DragonClearCoolTimeGemCost { get; private set; }

        /// <summary>
        /// 当前正在挑战的龙的类型
        /// </summary>
        public DragonType CurrentDragonType { get; private set; }

        /// <summary>
        /// Holds the monsters of the combat in progress; StartCombat sets it and VerifyCombatResult
        /// disposes its contents.
        /// </summary>
        private List<Monster> combatMonsters;
        /// <summary>
        /// Filled by Init. For a type missing here, the getters return 0, an empty string or a
        /// factor of 1.
        /// </summary>
        private Dictionary<DragonType, DragonInfo> allDragonConfigs;
        #endregion

        #region events
        public event System.Action<bool> OnDragonCombatVerified;
        #endregion

        #region constructor
        private DragonCore()
        {
            allDragonConfigs = new Dictionary<DragonType, DragonInfo>();
            // None means no dragon combat is running; StartCombat sets the type and
            // VerifyCombatResult resets it.
            CurrentDragonType = DragonType.None;

            // 注册命令接收事件
            Command.DragonCombatVerifyResult.OnExecute += handleOnVerifyDragonCombatResult;
        }
        #endregion

        #region public methods
        public void Init()
        {
            DragonCommon dragonCommonConfig = ConfigManager.Instance.GetConfig<DragonCommon>();
            DragonChallengeTimes = dragonCommonConfig.DragonChallengeTimes;
            DragonCoolTime = dragonCommonConfig.DragonCoolTime;
            DragonClearCoolTimeGemCost = dragonCommonConfig.DragonClearCoolTimeGemCost;
            DragonRefreshGemCost = dragonCommonConfig.DragonRefreshGemCost;

            bulidDragonConfig();
        }

        /// <summary>
        /// Returns the configured gem reward for the type, or 0 when the type has no config.
        /// </summary>
        public int GetRewardGem(DragonType type)
        {
            if(!allDragonConfigs.ContainsKey(type))
            {
                return 0;
            }
            return allDragonConfigs[type].Gem;
        }
        
        /// <summary>
        /// Uses the current character's level, dragon type and monster group, and does nothing when
        /// there is no character.
        /// </summary>
        public void StartCombat()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }
            StartCombat(character.Level, character.DragonType, character.DragonMonsterGroup);
        }

        /// <summary>
        /// Returns null when there is no current character.
        /// </summary>
        public List<Monster> GenerateDragonMonsters()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return null;
            }
            return GenerateDragonMonsters(character.Level, character.DragonType, character.DragonMonsterGroup);
        }

        /// <summary>
        /// The level and the config's star factor are each passed twice. For example, lv 40 with
        /// factor 1.5 passes 40, 40, 1.5, 1.5. An unknown type throws from the dictionary indexer,
        /// which is why StartCombat checks the type first.
        /// </summary>
        public List<Monster> GenerateDragonMonsters(int lv, DragonType type, int monsterGroup)
        {
            int monsterLv = lv;
            float monsterStarLevelFactor = allDragonConfigs[type].StarLevelFactor;
            List<Monster> monsters = MonsterCore.Instance.GenerateBossGroupMonsters(monsterGroup
                , monsterLv, monsterLv, monsterStarLevelFactor, monsterStarLevelFactor);
            return monsters;
        }

        public void StartCombat(int lv, DragonType type, int monsterGroup)
        {
            // Unknown dragon types return before any monster is generated.
            if (!allDragonConfigs.ContainsKey(type))
            {
                return;
            }
            List<Monster> monsters = GenerateDragonMonsters(lv, type, monsterGroup);
            // Only boss monsters are scaled. Each factor falls back to 1 when it is unset or not
            // positive.
            foreach (Monster mon in monsters)
            {
                if (!mon.IsBoss)
                {
                    continue;
                }
                mon.AdjustAttack(getBossAttackAdjustFactor(type));
                mon.AdjustHp(getBossHpAdjustFactor(type));
            }
            // The type and monsters are stored only after scaling, so verification resets this
            // type and disposes these exact monsters.
            CurrentDragonType = type;
            combatMonsters = monsters;
            List<CombatActor> attackers = GameWorld.Instance.CurrentCharacter.GetCombatants(CombatSource.Dragon);
            List<CombatActor> defenders = MonsterCore.Instance.GenerateCombatActors(monsters);
            // The configured map name passes through Utils.RemoveSuffixNumbers before it is handed
            // to CombatCore.
            string mapName = Base.Utils.RemoveSuffixNumbers(allDragonConfigs[type].MapName);
            CombatCore.Instance.StartCombat(attackers, defenders, CombatSource.Dragon, mapName, true, null);
        }

        /// <summary>
        /// 处理战斗结束通知（本地战斗结束时被调用）
        /// </summary>
        public void VerifyCombatResult()
        {
            // Nothing is sent unless the current combat is a finished ManualRoundCombat, so a call
            // before the combat ends has no effect.
            if (!(CombatCore.Instance.CurrentCombatOb is ManualRoundCombat combat))
            {
                return;
            }
            if (!combat.IsFinished)
            {
                return;
            }
            // The state is cleared and the monsters disposed before sending. The combat object
            // itself stays alive until the server's reply disposes it.
            CurrentDragonType = DragonType.None;
            disposeCombatMonsters();
            // The result code, attacker death count and last round are packed for the server
            // check.
            var combatResult = VerifyDragonCombatResult.Build((int)combat.CombatSummary.Result, combat.CombatSummary.AttackerDeathCount, combat.CombatSummary.LastRound);
            OperationCore.Instance.DoOnlineOperation(OperationType.VerifyDragonCombat, combatResult, false);
        }

        /// <summary>
        /// Returns an empty string for an unconfigured type.
        /// </summary>
        public string GetDragonName(DragonType type)
        {
            if (!allDragonConfigs.ContainsKey(type))
            {
                return string.Empty;
            }
            return allDragonConfigs[type].Name;
        }

        /// <summary>
        /// Returns the raw configured map name, without the suffix removal that StartCombat
        /// applies, or an empty string for an unknown type.
        /// </summary>
        public string GetDragonMapName(DragonType type)
        {
            if (!allDragonConfigs.ContainsKey(type))
            {
                return string.Empty;
            }
            return allDragonConfigs[type].MapName;
        }
        #endregion

        #region private method
        private void disposeCombatMonsters()
        {
            foreach (Monster mob in combatMonsters)
            {
                mob.Dispose();
            }
        }

        /// <summary>
        /// A missing config or a factor of zero or below yields 1. For example, 0 gives 1 and 1.2
        /// gives 1.2.
        /// </summary>
        private float getBossAttackAdjustFactor(DragonType type)
        {
            if (!allDragonConfigs.ContainsKey(type))
            {
                return 1f;
            }
            if (allDragonConfigs[type].BossAttackAdjustFactor <= 0f)
            {
                return 1f;
            }
            return allDragonConfigs[type].BossAttackAdjustFactor;
        }

        /// <summary>
        /// Applies the same fallback as the attack factor: missing or non-positive values become 1.
        /// </summary>
        private float getBossHpAdjustFactor(DragonType type)
        {
            if (!allDragonConfigs.ContainsKey(type))
            {
                return 1f;
            }
            if (allDragonConfigs[type].BossHpAdjustFactor <= 0f)
            {
                return 1f;
            }
            return allDragonConfigs[type].BossHpAdjustFactor;
        }

        /// <summary>
        /// The int Type is cast directly to DragonType. Only the first config for each type is
        /// kept, so later rows with the same Type are skipped.
        /// </summary>
        private void bulidDragonConfig()
        {
            DragonInfo[] configs = ConfigManager.Instance.GetConfig<DragonInfo[]>();
            foreach (var item in configs)
            {
                DragonType type = (DragonType)item.Type;
                if (!allDragonConfigs.ContainsKey(type))
                {
                    allDragonConfigs.Add(type, item);
                }
            }
        }
        #endregion

        #region event handlers
        // 处理验证屠龙战斗结果完成通知
        private void handleOnVerifyDragonCombatResult(bool verifyResult)
        {
            // Completes the pending online operation, disposes the combat kept alive since
            // VerifyCombatResult, and then passes the server's verdict to listeners.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.VerifyDragonCombat);
            CombatCore.Instance.DisposeCurrentCombatOb();
            if (OnDragonCombatVerified != null)
            {
                OnDragonCombatVerified(verifyResult);
            }
        }
        #endregion
    }
}
