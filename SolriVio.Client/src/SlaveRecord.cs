/*
 * Snapshot of one slave's money production taken at a refresh, from which the current amount is
 * projected on demand. Refresh stores the values and stamps RefreshTime with the local clock.
 * CurrentProductMoney then adds earnings for the seconds since that stamp, and UpdateRobbedMoney
 * replaces only the robbed amount.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Client
{
    /// <summary>
    /// 奴隶信息
    /// </summary>
    public class SlaveRecord
    {
        /// <summary>
        /// 奴隶uid
        /// </summary>
        public string SlaveUID
        {
            get;
            private set;
        }

        /// <summary>
        /// 密室产金速度
        /// </summary>
        public int ProducedMoney
        {
            get;
            private set;
        }

        /// <summary>
        /// 已被掠夺的金币数额
        /// </summary>
        public int RobbedMoney
        {
            get;
            private set;
        }

        /// <summary>
        /// 奴隶总战力
        /// </summary>
        public int TotalForce
        {
            get;
            private set;
        }

        /// <summary>
        /// 上次刷新开始至今已产金时间
        /// </summary>
        public int HasProducedTime
        {
            get;
            private set;
        }

        /// <summary>
        /// 刷新时间
        /// </summary>
        public DateTime RefreshTime
        {
            get;
            private set;
        }

        /// <summary>
        /// 奴隶等级
        /// </summary>
        public int SlaveLv
        {
            get;
            private set;
        }

        /// <summary>
        /// 服侍时间
        /// </summary>
        public int SlaveServicePeriod
        {
            get;
            private set;
        }

        /// <summary>
        /// deltaTime is stored as HasProducedTime, production seconds already counted before this
        /// refresh, and is added to the elapsed seconds later.
        /// </summary>
        public void Refresh(string uid, int producedMoney, int robbedMoney, int totalForce, int deltaTime, int lv, int slaveServicePeriod)
        {
            SlaveUID = uid;
            ProducedMoney = producedMoney;
            RobbedMoney = robbedMoney;
            TotalForce = totalForce;
            HasProducedTime = deltaTime;
            RefreshTime = DateTime.Now;
            SlaveLv = lv;
            SlaveServicePeriod = slaveServicePeriod;
        }

        /// <summary>
        /// 取得当前已产金钱
        /// </summary>
        /// <returns>已产金钱</returns>
        public int CurrentProductMoney()
        {
            System.TimeSpan timeDelta = DateTime.Now - RefreshTime;
            int deltaSeconds = Convert.ToInt32(timeDelta.TotalSeconds);
            // Elapsed time is capped at the service period times 3600, treating the period as
            // hours; the cap applies only to the new seconds, not to HasProducedTime. Example: a
            // period of 2 with 9000 seconds elapsed gives 7200.
            deltaSeconds = deltaSeconds > SlaveServicePeriod * 3600 ? SlaveServicePeriod * 3600 : deltaSeconds;
            // Result is ProducedMoney, plus the rate from Formulas.CalcSlaveProductMoney for this
            // force and level times all produced seconds, minus RobbedMoney, truncated to int.
            int profit = (int)(ProducedMoney + Formulas.CalcSlaveProductMoney(TotalForce, SlaveLv) * (HasProducedTime + deltaSeconds) - RobbedMoney);
            return profit;
        }

        public void UpdateRobbedMoney(int robbedMoney)
        {
            RobbedMoney = robbedMoney;
        }
    }
}
