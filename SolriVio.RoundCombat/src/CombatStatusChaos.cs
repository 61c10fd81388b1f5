/*
 * Status that stops its owner from casting unique skills while it is attached, and calls
 * AddValidTimes at the end of every round. The constructor subscribes both handlers, one on the
 * owner and one on the owner's combat object. Dispose removes both, so the block lasts until the
 * status is disposed.
 */
#region namespace
using System.Collections.Generic;
using SolriVio.Base;
#endregion

namespace SolriVio.RoundCombat
{
    /// <summary>
    /// 命中混乱状态
    /// </summary>
    public class CombatStatusChaos : CombatStatus
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="owner"></param>
        public CombatStatusChaos(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
            // A checker that always returns false is what blocks the unique skill; it stays
            // registered until Dispose removes it.
            owner.CanCastUniqueSkillCheckers += checkCanCastUniqueSkill;
            owner.CombatOb.RoundEnded += handleRoundEnded;
        }

        /// <summary>
        /// 取得状态别名
        /// </summary>
        /// <returns></returns>
        public override string GetStatusAlias()
        {
            return "混乱";
        }

        /// <summary>
        /// 资源清理
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            owner.CanCastUniqueSkillCheckers -= checkCanCastUniqueSkill;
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
        /// 检查是否允许释放怪物技能
        /// </summary>
        /// <returns></returns>
        private bool checkCanCastUniqueSkill()
        {
            return false;
        }

        private void handleRoundEnded(int round)
        {
            // Every round end is passed to the base class through AddValidTimes; this status does
            // nothing else per round.
            AddValidTimes();
        }

        #endregion
    }
}
