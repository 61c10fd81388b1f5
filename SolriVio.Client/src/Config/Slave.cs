/*
 * Holds the global slave-system settings as one object rather than an array: ConfigClass carries
 * no name here, and SlaveCore.Init loads it with GetConfig of Config.Slave. It sets daily capture
 * limits and cost, slave and candidate capacity, service and protection periods, the energy cap
 * and the energy cost per demand, and the per-slot VIP unlock levels. All setters are public.
 */
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// 奴隶
    /// </summary>
    [ConfigClass]
    public class Slave
    {
        /// <summary>
        /// 每日最大捕获奴隶数
        /// </summary>
        public int MaxCaptureTimes
        {
            get;
            set;
        }

        /// <summary>
        /// 每日最大免费捕获奴隶数
        /// </summary>
        public int MaxFreeCaptureTimes
        {
            get;
            set;
        }

        /// <summary>
        /// 最大奴隶容量
        /// </summary>
        public int MaxSlaveNum
        {
            get;
            set;
        }

        /// <summary>
        /// 奴隶候选容量
        /// </summary>
        public int CandidateSlaveNum
        {
            get;
            set;
        }

        /// <summary>
        /// 捕获花费
        /// </summary>
        public int CaptureCostGem
        {
            get;
            set;
        }

        /// <summary>
        /// 服侍时间
        /// </summary>
        public int SlaveServicePeriod
        {
            get;
            set;
        }

        /// <summary>
        /// 保护时间
        /// </summary>
        public int SlaveProtectionPeriod
        {
            get;
            set;
        }

        /// <summary>
        /// 开启奴隶槽对应VIP等级
        /// </summary>
        public int[] SlaveSlotUnlockLevels
        {
            // Indexed by slot number from 0 in SlaveCore.GetSlotUnlockLevel, so the array length
            // also bounds which slots report a real unlock level.
            get;
            set;
        }

        /// <summary>
        /// 奴隶索取体力最大值
        /// </summary>
        public int MaxEnergy
        {
            get;
            set;
        }

        /// <summary>
        /// 奴隶每次索取花费体力值
        /// </summary>
        public int RobSlaveEnergyCost
        {
            get;
            set;
        }

        public List<int> SlaveServicePeriods
        {
            get;
            set;
        }
    }
}
