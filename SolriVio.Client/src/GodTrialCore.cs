/*
 * Runs god-trial combats on the client. Init reads GodTrialCommon for the challenge count,
 * vitality cost, fixed monster level, map name and the goddess-to-monster-group map. StartCombat
 * generates boss-group monsters for the current character's goddess and starts a combat through
 * CombatCore. When the local combat finishes, VerifyCombatResult disposes those monsters and sends
 * the result, total damage, attacker deaths and last round to the server. The reply, delivered
 * through GodTrialCombatVerifyResult.OnExecute, completes the operation, disposes the combat and
 * raises OnGodTrialCombatVerified.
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
    public class GodTrialCore
    {
        #region properties
        /// <summary>
        /// Created once per process, so the verify handler is subscribed exactly once.
        /// </summary>
        private static readonly GodTrialCore instance = new GodTrialCore();
        public static GodTrialCore Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 神迹挑战剩余次数
        /// </summary>
        public int GodTrialChallengeTimes { get; private set; }

        /// <summary>
        /// 消耗精力
        /// </summary>
        public int VitalityCost { get; private set; }

        /// <summary>
        /// 不同女神对应的怪物组
        /// </summary>
        public Dictionary<int, int> MonsterGroups { get; private set; }

        public string MapName => mapName;

        /// <summary>
        /// Fixed monster level from config, used for every god-trial combat whatever the
        /// character's level.
        /// </summary>
        private int monsterLv;
        private string mapName;
        /// <summary>
        /// Monsters of the running combat, disposed in VerifyCombatResult.
        /// </summary>
        private List<Monster> combatMonsters;
        #endregion

        #region events
        public event System.Action<bool> OnGodTrialCombatVerified;
        #endregion

        #region constructor
        private GodTrialCore()
        {
            MonsterGroups = new Dictionary<int, int>();
            // 注册命令接收事件
            Command.GodTrialCombatVerifyResult.OnExecute += handleOnVerifyDragonCombatResult;
        }
        #endregion

        #region public methods
        public void Init()
        {
            GodTrialCommon config = ConfigManager.Instance.GetConfig<GodTrialCommon>();
            GodTrialChallengeTimes = config.GodTrialChallengeTimes;
            monsterLv = config.MonsterLv;
            mapName = config.MapName;
            VitalityCost = config.VitalityCost;
            var monsterGroups = config.MonsterGroups;
            // A duplicate goddess id keeps its first group, and repeat Init calls add no
            // duplicates.
            foreach (var item in monsterGroups)
            {
                if (!MonsterGroups.ContainsKey(item.GoddessId))
                {
                    MonsterGroups.Add(item.GoddessId, item.MonsterGroup);
                }
            }
        }

        /// <summary>
        /// Looks up the group for the character's GodTrialGoddessId and returns -1 when that
        /// goddess has no group. A current character is required.
        /// </summary>
        public int GetCurrentMonsterGroup()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (!MonsterGroups.ContainsKey(character.GodTrialGoddessId))
            {
                return -1;
            }
            return MonsterGroups[character.GodTrialGoddessId];
        }

        public List<Monster> GenerateGodTrialMonsters()
        {
            int monDataKey = GetCurrentMonsterGroup();
            int monsterLv = this.monsterLv;
            // The star factor is computed from the configured level through Formulas, not read per
            // entry; both the level and the factor are passed twice.
            float monsterStarLevelFactor = Formulas.CalcMonsterStarLevelFactor(monsterLv);
            List<Monster> monsters = MonsterCore.Instance.GenerateBossGroupMonsters(monDataKey
                , monsterLv, monsterLv, monsterStarLevelFactor, monsterStarLevelFactor);
            return monsters;
        }

        public void StartCombat()
        {
            List<Monster> monsters = GenerateGodTrialMonsters();
            // The monsters are used as generated, with no boss scaling, and are stored for later
            // disposal.
            combatMonsters = monsters;
            List<CombatActor> attackers = GameWorld.Instance.CurrentCharacter.GetCombatants(CombatSource.GodTrial);
            List<CombatActor> defenders = MonsterCore.Instance.GenerateCombatActors(monsters);
            // The configured map name passes through Utils.RemoveSuffixNumbers before it is handed
            // to CombatCore.
            string mapName = Base.Utils.RemoveSuffixNumbers(this.mapName);
            CombatCore.Instance.StartCombat(attackers, defenders, CombatSource.GodTrial, mapName, false, null);
        }

        /// <summary>
        /// 处理战斗结束通知（本地战斗结束时被调用）
        /// </summary>
        public void VerifyCombatResult()
        {
            // Nothing is sent unless the current combat is a finished ManualRoundCombat.
            if (!(CombatCore.Instance.CurrentCombatOb is ManualRoundCombat combat))
            {
                return;
            }
            if (!combat.IsFinished)
            {
                return;
            }
            // The monsters are disposed before sending, while the combat object stays until the
            // verify reply disposes it. Total damage is part of this result.
            disposeCombatMonsters();
            var combatResult = VerifyGodTrialCombatResult.Build((int)combat.CombatSummary.Result, combat.CombatSummary.TotalDamage, combat.CombatSummary.AttackerDeathCount, combat.CombatSummary.LastRound);
            OperationCore.Instance.DoOnlineOperation(OperationType.VerifyGodTrialCombat, combatResult, false);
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
        #endregion

        #region event handlers
        // 处理验证神迹战斗结果完成通知
        private void handleOnVerifyDragonCombatResult(bool verifyResult)
        {
            // Completes the pending operation first, then disposes the combat, then notifies
            // listeners with the server's verdict.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.VerifyGodTrialCombat);
            CombatCore.Instance.DisposeCurrentCombatOb();
            if (OnGodTrialCombatVerified != null)
            {
                OnGodTrialCombatVerified(verifyResult);
            }
        }
        #endregion
    }
}
