/*
 * Status that drains a fixed amount of rage from its owner at each round end, then calls
 * AddValidTimes. The amount comes from an optional SubRage entry. Without that entry the field
 * stays 0 and SubRage(0) is called every round. Dispose unsubscribes from the round-end event.
 */
#region namespace
using System.Collections.Generic;
using SolriVio.Base;
#endregion

namespace SolriVio.RoundCombat
{
    /// <summary>
    /// 命中气馁
    /// </summary>
    public class CombatStatusSick : CombatStatus
    {
        private int subRage;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="owner"></param>
        public CombatStatusSick(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
            if (statusInfo.ContainsKey("SubRage"))
            {
                // The value is unboxed directly, so it must be stored as a boxed int.
                subRage = (int)statusInfo["SubRage"];
            }
            owner.CombatOb.RoundEnded += handleRoundEnded;
        }

        /// <summary>
        /// 取得状态别名
        /// </summary>
        /// <returns></returns>
        public override string GetStatusAlias()
        {
            return "气馁";
        }


        /// <summary>
        /// 资源清理
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            owner.CombatOb.RoundEnded -= handleRoundEnded;
        }

        /// <summary>
        /// 立即执行
        /// </summary>
        public override void ApplyImmediately()
        {
            // nothing
        }

        private void handleRoundEnded(int roundIndex)
        {
            // Rage is drained before AddValidTimes runs at every round end.
            owner.SubRage(subRage);
            AddValidTimes();
        }
    }
}
