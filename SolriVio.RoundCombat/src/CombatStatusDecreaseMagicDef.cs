/*
 * Status that lowers its owner's magic defense by a configured amount while it is attached. It
 * registers a refresher that returns the negated amount on the owner, then has the owner recompute
 * magic defense. Dispose unregisters the refresher and recomputes again, which removes the
 * reduction. Each round end calls AddValidTimes.
 */
#region namespace
using System;
using System.Collections.Generic;
using SolriVio.Base;
#endregion

namespace SolriVio.RoundCombat
{
    /// <summary>
    /// 命中减魔法防御状态
    /// </summary>
    public class CombatStatusDecreaseMagicDef : CombatStatus
    {
        // 魔防减少数值
        private int magicDefDecrease;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="owner"></param>
        public CombatStatusDecreaseMagicDef(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
            // EffectValue must be present and convertible to int; e.g. 30 makes the refresher
            // below contribute -30.
            magicDefDecrease = Convert.ToInt32(statusInfo["EffectValue"]);

            owner.ExtraMagicDefRefreshers += refreshExtraMagicDefense;
            // Recomputing right after registering makes the reduction take effect at once rather
            // than at the next refresh.
            owner.RefreshMagicDefense();

            owner.CombatOb.RoundEnded += handleRoundEnded;
        }

        /// <summary>
        /// 取得状态别名
        /// </summary>
        /// <returns></returns>
        public override string GetStatusAlias()
        {
            return "减魔防";
        }

        /// <summary>
        /// 资源清理
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            owner.ExtraMagicDefRefreshers -= refreshExtraMagicDefense;
            // Runs after the unsubscribe, so the recomputed value no longer includes this status.
            owner.RefreshMagicDefense();
            owner.CombatOb.RoundEnded -= handleRoundEnded;
        }

        /// <summary>
        /// 立即执行操作
        /// </summary>
        public override void ApplyImmediately()
        {
            // nothing
        }

        #region private methods
        /// <summary>
        /// 回合结束事件响应函数
        /// </summary>
        /// <param name="round"></param>
        private void handleRoundEnded(int round)
        {
            AddValidTimes();
        }

        /// <summary>
        /// 刷新减魔防数值
        /// </summary>
        /// <returns></returns>
        private int refreshExtraMagicDefense()
        {
            // Negated because the same refresher list also receives positive values from the
            // increase status.
            return -magicDefDecrease;
        }
        #endregion
    }
}
