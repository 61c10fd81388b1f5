/*
 * Holds the slave configuration for the client in a single instance reachable through Instance.
 * Init loads Config.Slave from ConfigManager and must run before GetSlotUnlockLevel, which reads
 * SlaveConfig and would throw while it is still null.
 */
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    /// <summary>
    /// 奴隶核心
    /// </summary>
    public sealed class SlaveCore
    {
        private static readonly SlaveCore instance = new SlaveCore();
        /// <summary>
        /// 取得<see cref="SlaveCore"/>单件
        /// </summary>
        public static SlaveCore Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// 奴隶配置数据
        /// </summary>
        public Config.Slave SlaveConfig
        {
            get;
            private set;
        }

        private SlaveCore()
        {
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            SlaveConfig = ConfigManager.Instance.GetConfig<Config.Slave>();
        }

        /// <summary>
        /// 奴隶槽解锁VIP等级
        /// </summary>
        /// <param name="slotIndex">槽索引，从0开始</param>
        public int GetSlotUnlockLevel(int slotIndex)
        {
            // Indices outside the array, such as 3 for a three-entry array or any negative one,
            // give int.MaxValue, the largest int, as the required VIP level.
            if (slotIndex < 0 || slotIndex >= SlaveConfig.SlaveSlotUnlockLevels.Length)
            {
                return int.MaxValue;
            }
            return SlaveConfig.SlaveSlotUnlockLevels[slotIndex];
        }
    }
}
