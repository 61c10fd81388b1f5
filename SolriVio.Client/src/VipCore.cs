/*
 * Loads VIP level rows and charge tier rows from config and answers lookups on them: the VIP level
 * for a charged gem total, per-level purchase and reset allowances, privilege unlock levels,
 * charge tier amounts and month card fields. Init must run once before any lookup. It reads the
 * month card row, then builds the level, gem range and privilege tables in a single pass over the
 * Vip rows, then stores the charge tiers and their ids sorted by amount. Getters return 0, -1,
 * null, Default or Int32.MaxValue for unknown keys instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolriVio.Base;
using SolriVio.Base.Config;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    public class VipCore
    {
        #region member variables

        /// <summary>
        /// 最高vip等级
        /// </summary>
        private int maxVipLevel;

        /// <summary>
        /// 充值ids
        /// </summary>
        private List<int> chargeIDs;

        /// <summary>
        /// 月卡配置
        /// </summary>
        private VipCard vipCardConfig;

        /// <summary>
        /// 所有vip等级对应的vip配置
        /// </summary>
        private Dictionary<int, Vip> allVipConfigs;

        /// <summary>
        /// 所有充值档配置
        /// </summary>
        private Dictionary<int, VipChargeType> allChargeTypeConfigs;

        /// <summary>
        /// 钻石元宝映射数据：[最小元宝值, 最大元宝值] --> Vip等级；
        /// 最大元宝值为-1的话代表无穷大
        /// </summary>
        private Dictionary<List<int>, int> allGemMappingLvs;

        /// <summary>
        /// 特权 对应 vip等级信息
        /// </summary>
        private Dictionary<String, int> privilegesUnlockLevel;

        #endregion

        /// <summary>
        /// Returns _instance, a static field declared at the end of the class and created when the
        /// type initializes; Init must still be called on it.
        /// </summary>
        public static VipCore Instance
        {
            get { return _instance; }
        }

        public int MaxVipLevel
        {
            get { return maxVipLevel; }
        }

        /// <summary>
        /// 充值ids
        /// </summary>
        public List<int> ChargeIDs
        {
            // Charge tier ids ordered by ChargeAmount, largest first. The internal list itself is
            // returned, so changes made through it affect this object.
            get { return chargeIDs; }
        }

        /// <summary>
        /// Only allocates empty tables; lookups return their fallbacks until Init fills them.
        /// </summary>
        public VipCore() 
        {
            allGemMappingLvs = new Dictionary<List<int>, int>();
            allVipConfigs = new Dictionary<int, Vip>();
            allChargeTypeConfigs = new Dictionary<int, VipChargeType>();
            chargeIDs = new List<int>();
            privilegesUnlockLevel = new Dictionary<string, int>();
        }

        /// <summary>
        /// Calling Init a second time throws, because the same charge tier ids are added to the
        /// dictionary again. The month card getters dereference vipCardConfig, so they also depend
        /// on Init having run.
        /// </summary>
        public void Init()
        {
            vipCardConfig = ConfigManager.Instance.GetConfig<VipCard>();
            loadVipConfigs();
            loadChargeTypeConfigs();
        }

        /// <summary>
        /// 由充值的钻石数换算vip等级
        /// </summary>
        /// <param name="chargedGem">充值的钻石数</param>
        /// <returns>vip等级</returns>
        public int GetVipLevel(int chargedGem)
        {
            // The first range with min ≤ gems and (max = -1 or gems ≤ max) wins, and both ends are
            // inclusive. Example: ranges [0,99]→0, [100,499]→1 and [500,-1]→2 map 250 gems to
            // level 1 and 10000 gems to level 2.
            foreach (List<int> minAndMaxGems in allGemMappingLvs.Keys)
            {
                if (chargedGem >= minAndMaxGems[0])
                {
                    if (minAndMaxGems[1] == -1 || chargedGem <= minAndMaxGems[1])
                    {
                        // Indexing with the enumerated key object works because List keys compare
                        // by reference, not by contents.
                        return allGemMappingLvs[minAndMaxGems];
                    }
                }
            }
            // Also the result when no ranges are loaded or the gem count is below every minimum.
            return 0;
        }

        /// <summary>
        /// 根据vip等级获取xml文件中给的vip相关信息
        /// </summary>
        /// <param name="vipLevel">vip等级</param>
        /// <returns>vip等级配置data对象</returns>
        public Vip GetVipConfig(int vipLevel)
        {
            // Returns null for a level with no row, including any level before Init.
            if (!allVipConfigs.ContainsKey(vipLevel))
            {
                return null;
            }
            return allVipConfigs[vipLevel];
        }

        /// <summary>
        /// 月卡钻石数
        /// </summary>
        /// <returns></returns>
        public int GetVipCardChargeAmount()
        {
            // Before Init, vipCardConfig is null and this dereference throws. The same holds for
            // the other three month card getters.
            return vipCardConfig.ChargeAmount;
        }

        /// <summary>
        /// 月卡赠送钻石数
        /// </summary>
        /// <returns></returns>
        public int GetVipCardPresentAmount()
        {
            return vipCardConfig.PresentAmount;
        }

        /// <summary>
        /// 月卡名称
        /// </summary>
        /// <returns></returns>
        public string GetVipCardName()
        {
            return vipCardConfig.Name;
        }

        /// <summary>
        /// 月卡说明
        /// </summary>
        /// <returns></returns>
        public string GetVipCardDesc()
        {
            return vipCardConfig.Desc;
        }

        /// <summary>
        /// 根据Lv 获得配置的该Vip需要的元宝数
        /// </summary>
        /// <param name="lv"></param>
        /// <returns></returns>
        public int GetVipUpLevelGem(int lv)
        {
            // Returns the level's MaxGem. Because an open-ended top range stores -1, a result of
            // -1 can mean either an unknown level or no upper bound.
            if (!allVipConfigs.ContainsKey(lv))
            {
                return -1;
            }
            
            return allVipConfigs[lv].MaxGem;
            
        }

        /// <summary>
        /// 根据Lv 获得配置的该Vip需要的元宝数
        /// </summary>
        /// <param name="lv"></param>
        /// <returns></returns>
        public int GetVipUpLevelGemMin(int lv)
        {
            // Returns the level's MinGem, or -1 for a level with no row.
            if (!allVipConfigs.ContainsKey(lv))
            {
                return -1;
            }

            return allVipConfigs[lv].MinGem;
        }
        /// <summary>
        /// 根据vip等级得到对应等级的可购买许多次
        /// </summary>
        /// <param name="lv">vip等级</param>
        /// <returns>可购买体力的次数</returns>
        public int GetVitalityBuyTimes(int lv)
        {
            // A level with no row, such as a negative level or one above MaxVipLevel, yields 0.
            // The allowance getters that follow use the same pattern, each reading one field of
            // the Vip row.
            if (!allVipConfigs.ContainsKey(lv))
            {
                return 0;
            }
            return allVipConfigs[lv].VitalityBuyTimes;
        }

        /// <summary>
        /// 根据vip等级得到对应等级的可购次数
        /// </summary>
        /// <param name="lv">vip等级</param>
        /// <returns>可购买竞技挑战次数</returns>
        public int GetArenaBuyChallengeTimes(int lv)
        {
            if (!allVipConfigs.ContainsKey(lv))
            {
                return 0;
            }
            return allVipConfigs[lv].ArenaBuyChallengeTimes;
        }

        /// <summary>
        /// 根据vip等级得到对应等级可吸食魔果的次数
        /// </summary>
        /// <param name="lv">vip等级</param>
        /// <returns></returns>
        public int GetBleedSlaveTimes(int lv)
        {
            if (!allVipConfigs.ContainsKey(lv))
            {
                return 0;
            }
            return allVipConfigs[lv].BleedSlaveTimes;
        }

        /// <summary>
        /// 根据vip等级得到对应等级可精英重置战斗次数
        /// </summary>
        /// <param name="lv">vip等级</param>
        /// <returns></returns>
        public int GetEliteResetTimes(int lv)
        {
            if (!allVipConfigs.ContainsKey(lv))
            {
                return 0;
            }
            return allVipConfigs[lv].EliteResetTimes;
        }

        /// <summary>
        /// Same lookup pattern, reading the row's ExpeditionRewardTimes.
        /// </summary>
        public int GetExpeditionRewardTimes(int lv)
        {
            if (!allVipConfigs.ContainsKey(lv))
            {
                return 0;
            }
            return allVipConfigs[lv].ExpeditionRewardTimes;
        }


        /// <summary>
        /// 根据vip等级得到对应等级可黑市刷新mini店次数
        /// </summary>
        /// <param name="lv">vip等级</param>
        /// <returns></returns>
        public int GetShopResetTimes(int lv)
        {
            if (!allVipConfigs.ContainsKey(lv))
            {
                return 0;
            }
            return allVipConfigs[lv].ShopResetTimes;
        }

        /// <summary>
        /// 根据vip等级得到对应等级可购买恶魔之魂的次数
        /// </summary>
        /// <param name="lv">vip等级</param>
        /// <returns></returns>
        public int GetBuyDomonSoulTimes(int lv)
        {
            if (!allVipConfigs.ContainsKey(lv))
            {
                return 0;
            }
            return allVipConfigs[lv].DemonSoulBuyTimes;
        }

        /// <summary>
        /// 根据vip等级得到对应等级的可购买许多次
        /// </summary>
        /// <param name="lv">vip等级</param>
        /// <returns>可购买jingyingfuben的次数</returns>
        public int GetTrialSiteBuyChallengeTimes(int lv)
        {
            if (!allVipConfigs.ContainsKey(lv))
            {
                return 0;
            }
            return allVipConfigs[lv].TrialSiteBuyChallengeTimes;
        }

        /// <summary>
        /// 根据vip等级得到对应等级的可兑换金币的次数
        /// </summary>
        /// <param name="lv">vip等级</param>
        /// <returns></returns>
        public int GetExchangeMoneyTimes(int lv)
        {
            if (!allVipConfigs.ContainsKey(lv))
            {
                return 0;
            }
            return allVipConfigs[lv].ExchangeMoneyTimes;
        }

        /// <summary>
        /// 根据特权名称获取对应特权的解锁等级
        /// </summary>
        /// <param name="privilege"></param>
        /// <returns></returns>
        public int GetPrivilegeVipLevel(String privilege)
        {
            // An unknown privilege gives Int32.MaxValue, which is higher than any configured VIP
            // level.
            if(!privilegesUnlockLevel.ContainsKey(privilege)) 
            {
                return Int32.MaxValue;
            }
            return privilegesUnlockLevel[privilege];
        }

        /// <summary>
        /// 获取充值档的钻石数
        /// </summary>
        /// <param name="chargeId">充值档的Id</param>
        /// <returns>充值钻石数</returns>
        public int GetChargeAmount(int chargeId)
        {
            // An unknown charge id gives 0 here and in the two present-amount getters below.
            if (!allChargeTypeConfigs.ContainsKey(chargeId))
            {
                return 0;
            }
            return allChargeTypeConfigs[chargeId].ChargeAmount;
        }

        /// <summary>
        /// 获取充值档的首次赠送钻石数
        /// </summary>
        /// <param name="chargeId">充值档的Id</param>
        /// <returns>首次赠送钻石数</returns>
        public int GetFirstChargePresent(int chargeId)
        {
            if (!allChargeTypeConfigs.ContainsKey(chargeId))
            {
                return 0;
            }
            return allChargeTypeConfigs[chargeId].FirstPresentAmount;
        }

        /// <summary>
        /// 获取充值档的赠送钻石数
        /// </summary>
        /// <param name="chargeId">充值档的Id</param>
        /// <returns>赠送钻石数</returns>
        public int GetChargePresent(int chargeId)
        {
            if (!allChargeTypeConfigs.ContainsKey(chargeId))
            {
                return 0;
            }
            return allChargeTypeConfigs[chargeId].PresentAmount;
        }
        /// <summary>
        /// 获取充值推荐类型
        /// </summary>
        /// <param name="chargeId">充值档的Id</param>
        /// <returns>充值推荐类型</returns>
        public ChargeRecommendType GetChargeRecommendType(int chargeId)
        {
            if (!allChargeTypeConfigs.ContainsKey(chargeId))
            {
                // An unknown charge id falls back to ChargeRecommendType.Default.
                return ChargeRecommendType.Default;
            }
            return allChargeTypeConfigs[chargeId].ChargeRecommendType;
        }
  


        /// <summary>
        /// 读xml，将vip配置信息载入
        /// </summary>
        private void loadVipConfigs()
        {
            Vip[] allVipConfigsArray = ConfigManager.Instance.GetConfig<Vip[]>();
            // Starting at 0 means an empty config, or one with only negative levels, leaves
            // MaxVipLevel at 0.
            int maxLv = 0;
            foreach (Vip vip in allVipConfigsArray)
            {
                if (vip.VipLevel > maxLv)
                {
                    maxLv = vip.VipLevel;
                }
                // For a repeated VipLevel only the first row is kept as the level config, but the
                // duplicate's gem range and privileges are still processed below.
                if (!allVipConfigs.ContainsKey(vip.VipLevel))
                {
                    allVipConfigs.Add(vip.VipLevel, vip);
                }
                bool containsMinOrMax = false;
                foreach (List<int> minAndMaxGems in allGemMappingLvs.Keys)
                {
                    // A row's range is mapped only if neither its MinGem nor its MaxGem appears at
                    // either end of an already mapped range. Example: after [0,99], a row
                    // [100,499] is added, but a row [99,499] is not, and gem totals in that span
                    // resolve through the remaining ranges.
                    if (minAndMaxGems.Contains(vip.MinGem) || minAndMaxGems.Contains(vip.MaxGem))
                    {
                        containsMinOrMax = true;
                        break;
                    }
                }
                if (!containsMinOrMax)
                {
                    // A new list becomes the key. Since keys compare by reference, the range can
                    // only be found by enumerating the keys, as GetVipLevel does.
                    allGemMappingLvs.Add(new List<int>( new int[]{vip.MinGem,vip.MaxGem}), vip.VipLevel );
                }
                // Rows without privileges are allowed and simply add nothing to the privilege
                // table.
                if (vip.Privileges != null)
                {
                    foreach (String pri in vip.Privileges)
                    {
                        // A privilege keeps the level of the first row that lists it, in config
                        // array order. If rows are not in ascending level order, that need not be
                        // the lowest level offering it.
                        if (!privilegesUnlockLevel.ContainsKey(pri))
                        {
                            privilegesUnlockLevel.Add(pri, vip.VipLevel);
                        }
                    }
                }

            }
            // The largest VipLevel seen across all rows, including duplicate rows that were not
            // stored.
            maxVipLevel = maxLv;

        }


        private void loadChargeTypeConfigs()
        {
            VipChargeType[] chargeTypes = ConfigManager.Instance.GetConfig<VipChargeType[]>();
            foreach (VipChargeType chargeType in chargeTypes)
            {
                // A repeated charge id throws.
                allChargeTypeConfigs.Add(chargeType.ID,chargeType);
            }
            List<VipChargeType> sortedConfigs = new List<VipChargeType>(allChargeTypeConfigs.Values);
            // Sorts by ChargeAmount in descending order. List.Sort is not stable, so tiers with
            // equal amounts may appear in any relative order.
            sortedConfigs.Sort((VipChargeType c1, VipChargeType c2) => 
            {
                return c2.ChargeAmount.CompareTo(c1.ChargeAmount);
            });
            foreach (VipChargeType config in sortedConfigs)
            {
                chargeIDs.Add(config.ID);
            }
        }

        /// <summary>
        /// Static initializer that runs before Instance is first read, even though it is declared
        /// after it.
        /// </summary>
        private static readonly VipCore _instance = new VipCore();




        
    }
}
