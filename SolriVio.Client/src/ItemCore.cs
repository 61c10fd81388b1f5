/*
 * Indexes item configuration by id at startup and answers lookups from the rest of the client.
 * Init must run once before any query. It copies the Item array into a dictionary, finds the
 * TearOfGoddess item id, and builds four more tables from other configs: compose recipes by item
 * id, soul-box item to monster and back, and quality to background color. Every lookup by key
 * returns a fixed fallback for unknown keys instead of throwing, so callers must tell a fallback
 * apart from a real value themselves.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    /// <summary>
    /// 物品核心类
    /// </summary>
    public class ItemCore
    {
        /// <summary>
        /// Item configs by id; when the config array repeats an id, the first entry wins because
        /// Init skips keys already present.
        /// </summary>
        private Dictionary<int, SolriVio.Client.Config.Item> itemConfigs;
        private Dictionary<int, ItemCompose> allItemComposeConfig;
        /// <summary>
        /// Both soul-box tables come from the same SoulOfHeroMapping array but keep the first entry
        /// per key independently, so they are exact inverses only when item ids and monster ids are
        /// each unique in that array.
        /// </summary>
        private Dictionary<int, int> allItemMappingSoulOfHero;
        private Dictionary<int, int> allSoulOfHeroMappingItem;
        private Dictionary<int, int> allItemQualityMappingColor;

        /// <summary>
        /// Created by the static field initializer and stays empty until Init is called on it.
        /// </summary>
        private static readonly ItemCore instance = new ItemCore();

        /// <summary>
        /// 取得物品核心类对象
        /// </summary>
        public static ItemCore Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Set by Init from the first item of type TearOfGoddess; reads 0 before Init runs.
        /// </summary>
        public int TearOfGoddessItemId
        {
            get;
            private set;
        }

        /// <summary>
        /// 构造<see cref="ItemCore"/>
        /// </summary>
        public ItemCore()
        {
            itemConfigs = new Dictionary<int, SolriVio.Client.Config.Item>();
            allItemComposeConfig = new Dictionary<int, ItemCompose>();
            allItemMappingSoulOfHero = new Dictionary<int, int>();
            allSoulOfHeroMappingItem = new Dictionary<int, int>();
            allItemQualityMappingColor = new Dictionary<int, int>();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            var items = ConfigManager.Instance.GetConfig<SolriVio.Client.Config.Item[]>();
            foreach (SolriVio.Client.Config.Item item in items)
            {
                if (!itemConfigs.ContainsKey(item.Id))
                {
                    itemConfigs.Add(item.Id, item);
                }
            }
            // Filling itemConfigs has to come first, because recordItemIds searches it by type;
            // the build steps after it read separate configs.
            recordItemIds();
            buildItemCompose();
            buildItemMappingSoulOfHero();
            buildSoulOfHeroMappingItem();
            buildQualityMappingColor();
        }

        /// <summary>
        /// 取得物品图标
        /// </summary>
        /// <param name="itemId">物品id</param>
        /// <returns>物品图标名称</returns>
        public string GetItemIcon(int itemId)
        {
            // Missing ids yield string.Empty, as do GetItemName, GetItemDescribe and
            // GetItemFunction, so an empty result cannot show whether the item exists or its text
            // is simply empty.
            if (!itemConfigs.ContainsKey(itemId))
            {
                return string.Empty;
            }

            return itemConfigs[itemId].Icon;
        }

        /// <summary>
        /// 取得物品名字
        /// </summary>
        /// <param name="itemId">物品id</param>
        /// <returns>物品名字</returns>
        public string GetItemName(int itemId)
        {
            if (!itemConfigs.ContainsKey(itemId))
            {
                return string.Empty;
            }

            return itemConfigs[itemId].Name;
        }

        /// <summary>
        /// 取得物品描述
        /// </summary>
        /// <param name="itemId">物品id</param>
        /// <returns>物品描述</returns>
        public string GetItemDescribe(int itemId)
        {
            if (!itemConfigs.ContainsKey(itemId))
            {
                return string.Empty;
            }

            return itemConfigs[itemId].Describe;
        }

        /// <summary>
        /// 取得物品功能描述
        /// </summary>
        /// <param name="itemId">物品id</param>
        /// <returns>物品功能描述</returns>
        public string GetItemFunction(int itemId)
        {
            if (!itemConfigs.ContainsKey(itemId))
            {
                return string.Empty;
            }

            return itemConfigs[itemId].Function;
        }

        /// <summary>
        /// 根据物品类型取得物品id集合
        /// </summary>
        /// <param name="itemType">物品类型</param>
        /// <returns>物品id集合</returns>
        public List<int> GetItemIdsFromType(ItemType itemType)
        {
            // Scans every config in dictionary enumeration order and compares the raw int Type
            // with the enum value; returns an empty list, never null, when nothing matches.
            List<int> itemIds = new List<int>();
            foreach (SolriVio.Client.Config.Item item in itemConfigs.Values)
            {
                if (item.Type == (int)itemType)
                {
                    itemIds.Add(item.Id);
                }
            }
            return itemIds;
        }

        /// <summary>
        /// 取得物品类型
        /// </summary>
        /// <param name="itemId">物品id</param>
        /// <returns>物品类型</returns>
        public ItemType GetItemType(int itemId)
        {
            if (!itemConfigs.ContainsKey(itemId))
            {
                // ItemType.None marks an unknown id; a known item whose Type is not a defined
                // ItemType value is still cast and returned as that number.
                return ItemType.None;
            }

            return (ItemType)itemConfigs[itemId].Type;
        }

        /// <summary>
        /// 取得物品品质
        /// </summary>
        /// <param name="itemId">物品ID</param>
        /// <returns>物品品质</returns>
        public int GetItemQuality(int itemId)
        {
            if (!itemConfigs.ContainsKey(itemId))
            {
                // 0 is returned for unknown ids, which is also the white quality in the Item
                // config, so a missing item looks white.
                return 0;
            }

            return itemConfigs[itemId].Quality;
        }

        /// <summary>
        /// 取得物品形状
        /// </summary>
        /// <param name="itemId">物品id</param>
        /// <returns>物品形状</returns>
        public ShapeType GetItemShape(int itemId)
        {
            if (!itemConfigs.ContainsKey(itemId))
            {
                return ShapeType.Normal;
            }

            int shape = itemConfigs[itemId].Shape;
            // Config shapes outside the enum fall back to Normal, the same result as a missing
            // item.
            if (!Enum.IsDefined(typeof(ShapeType), shape))
            {
                return ShapeType.Normal;
            }

            return (ShapeType)shape;
        }

        /// <summary>
        /// 取得物品的合成信息
        /// </summary>
        /// <param name="itemId">物品id</param>
        /// <returns>合成信息</returns>
        public List<ComposeItemInfo> GetItemComposes(int itemId)
        {
            if (!allItemComposeConfig.ContainsKey(itemId))
            {
                // Unknown ids give null rather than an empty list, so callers must null-check
                // before iterating.
                return null;
            }

            return allItemComposeConfig[itemId].ComposeItems;
        }

        /// <summary>
        /// 取得魂匣物品关联的怪物ID
        /// </summary>
        /// <param name="itemId">魂匣物品ID</param>
        /// <returns>怪物ID</returns>
        public int GetMonsterId(int itemId)
        {
            if (!allItemMappingSoulOfHero.ContainsKey(itemId))
            {
                // -1 signals no soul-box mapping; GetValueType and GetSoulOfHeroItemID use the
                // same sentinel.
                return -1;
            }

            return allItemMappingSoulOfHero[itemId];
        }

        /// <summary>
        /// 取得道具数值计算类型
        /// </summary>
        /// <param name="itemId">物品ID</param>
        /// <returns>数值计算类型</returns>
        public int GetValueType(int itemId)
        {
            if (!itemConfigs.ContainsKey(itemId))
            {
                return -1;
            }

            return itemConfigs[itemId].ValueType;
        }

        /// <summary>
        /// 取得关联怪物的魂匣道具ID
        /// </summary>
        /// <param name="monster">怪物ID</param>
        /// <returns>魂匣道具ID</returns>
        public int GetSoulOfHeroItemID(int monster)
        {
            if (!allSoulOfHeroMappingItem.ContainsKey(monster))
            {
                return -1;
            }

            return allSoulOfHeroMappingItem[monster];
        }

        /// <summary>
        /// 由物品品质取得格子背景颜色
        /// </summary>
        /// <param name="quality">物品品质</param>
        /// <returns>UI对应的背景颜色枚举值</returns>
        public int GetQualityColor(int quality)
        {
            if (!allItemQualityMappingColor.ContainsKey(quality))
            {
                // Unmapped qualities give 0, and the caller cannot tell this from a quality mapped
                // to color 0.
                return 0;
            }

            return allItemQualityMappingColor[quality];
        }

        // 记录物品ID
        private void recordItemIds()
        {
            // Relies on itemConfigs being filled already and takes the first match, so the config
            // needs at least one TearOfGoddess item or indexing the empty list throws
            // ArgumentOutOfRangeException. With several matches, which one comes first depends on
            // enumeration order.
            List<int> itemIds = ItemCore.Instance.GetItemIdsFromType(ItemType.TearOfGoddess);
            int tearOfGoddessId = itemIds[0];
            TearOfGoddessItemId = tearOfGoddessId;
        }

        //物品标识 -> 合成配置
        private void buildItemCompose()
        {
            // Compose configs are keyed by their Id, the item id GetItemComposes looks up; a
            // repeated Id keeps its first row.
            ItemCompose[] itemCompose = ConfigManager.Instance.GetConfig<ItemCompose[]>();
            foreach (ItemCompose x in itemCompose)
            {
                if (!allItemComposeConfig.ContainsKey(x.Id))
                {
                    allItemComposeConfig.Add(x.Id, x);
                }
            }
        }

        //魂匣道具标识 -> 怪物标识
        private void buildItemMappingSoulOfHero()
        {
            SoulOfHeroMapping[] itemMapping = ConfigManager.Instance.GetConfig<SoulOfHeroMapping[]>();
            foreach (SoulOfHeroMapping mapping in itemMapping)
            {
                if (!allItemMappingSoulOfHero.ContainsKey(mapping.ItemId))
                {
                    allItemMappingSoulOfHero.Add(mapping.ItemId, mapping.MonsterId);
                }
            }
        }

        //怪物标识 ->魂匣道具标识
        private void buildSoulOfHeroMappingItem()
        {
            // Reads the same SoulOfHeroMapping config again and inverts it, keyed by MonsterId.
            SoulOfHeroMapping[] soulOfHeroMapping = ConfigManager.Instance.GetConfig<SoulOfHeroMapping[]>();
            foreach (SoulOfHeroMapping mapping in soulOfHeroMapping)
            {
                if (!allSoulOfHeroMappingItem.ContainsKey(mapping.MonsterId))
                {
                    allSoulOfHeroMappingItem.Add(mapping.MonsterId, mapping.ItemId);
                }
            }
        }

        //物品品质 -> 物品背景色
        private void buildQualityMappingColor()
        {
            // Keys are item quality values, as returned by GetItemQuality, mapped to a UI
            // background color value.
            QualityColorMapping[] qualityMapping = ConfigManager.Instance.GetConfig<QualityColorMapping[]>();
            foreach (QualityColorMapping mapping in qualityMapping)
            {
                if (!allItemQualityMappingColor.ContainsKey(mapping.Quality))
                {
                    allItemQualityMappingColor.Add(mapping.Quality, mapping.BackgroundColor);
                }
            }
        }
    }
}
