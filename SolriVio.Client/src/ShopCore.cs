/*
 * Indexes shop configs by ShopId and collects the distinct shop types they use. Init reads the
 * Shop config array from ConfigManager into the dictionary, and GetShopConfig looks entries up by
 * id. Until Init runs, every lookup returns null and ShopTypes stays empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolriVio.Client.Config;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client
{
    /**
     * 商店数据核心类。
     */
    public class ShopCore
    {
        /// <summary>
        /// Single shared instance built eagerly; Init must run after configs are loaded, before
        /// GetShopConfig is used.
        /// </summary>
        private static readonly ShopCore instance = new ShopCore();
        public static ShopCore Instance { 
            get {
                return instance;
            }
        }

        private Dictionary<int, SolriVio.Client.Config.Shop> allShopConfigs;
        /// <summary>
        /// A public mutable list, kept in the order each type first appears in the config.
        /// </summary>
        public List<ShopType> ShopTypes;

        /// <summary>
        /// The constructor is public, so any other instance is separate from Instance and needs its
        /// own Init.
        /// </summary>
        public ShopCore() {
            allShopConfigs = new Dictionary<int, SolriVio.Client.Config.Shop>();
            ShopTypes = new List<ShopType>();
        }

        public void Init() {
            buildShopConfigs();
        }

        /// <summary>
        /// Returns null for an unknown shop id rather than throwing.
        /// </summary>
        public SolriVio.Client.Config.Shop GetShopConfig(int shopId) {
            if (!allShopConfigs.ContainsKey(shopId)) {
                return null;
            }
            return allShopConfigs[shopId];
        }

        /*
         * 构建全部配置
         */
        private void buildShopConfigs(){
            SolriVio.Client.Config.Shop[] shopConfigList = ConfigManager.Instance.GetConfig<SolriVio.Client.Config.Shop[]>();
            foreach (SolriVio.Client.Config.Shop conf in shopConfigList) {
                // The first config with a given ShopId wins. A later duplicate is skipped whole,
                // so its shop type is not added either.
                if (allShopConfigs.ContainsKey(conf.ShopId)) {
                    continue;
                }
                allShopConfigs.Add(conf.ShopId, conf);

                // For example, configs with types 1, 2 and 1 give ShopTypes [1, 2].
                if (!ShopTypes.Contains((ShopType)conf.ShopType)) {
                    ShopTypes.Add((ShopType)conf.ShopType);
                }
            }
        }
    }
}
