// Part of the plain stand-in for the game's server: the economy answers (equipment strengthen, item
// compose, conjure, shops, exchange, VIP data, vitality, the package's items), computed from the
// request, the character's in-memory state and the client's own config tables. Charging is not
// served: no payment is ever confirmed, so nothing is credited for a reported charge.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.GameServer
{
    public partial class CharacterState
    {
        /// <summary>EquipmentType → (UID, config ID, strengthen level).</summary>
        public Dictionary<int, Tuple<string, int, int>> Equipments = new Dictionary<int, Tuple<string, int, int>>();
        /// <summary>ShopType → the Shops row ids on sale, by slot index; and the slots bought.</summary>
        public Dictionary<int, List<int>> ShopSlots = new Dictionary<int, List<int>>();
        public Dictionary<int, List<int>> ShopOwned = new Dictionary<int, List<int>>();
        /// <summary>ShopType → when its offers are drawn anew.</summary>
        public Dictionary<int, DateTime> ShopRefreshAt = new Dictionary<int, DateTime>();
        public int VipShopResetTimes;
        public bool HasShopOpened;
        public int ExchangeMoneyTimes;
        public int ExchangeFaithTimes;
        public int VipVitalityBuyTimes;
        /// <summary>The start of the present-vitality window whose present was taken last.</summary>
        public DateTime VitalityPresentTaken = DateTime.MinValue;
        public int CommonConjureFreeTimes;
        /// <summary>A single gem conjure is free once a day: the time the next free one comes.</summary>
        public DateTime GemConjureFreeAt = DateTime.MinValue;

        /// <summary>Milliseconds until the next free gem conjure, as CharacterInfo's GemConjureCoolingDuration carries it.</summary>
        public float GemConjureCooling
        {
            get { return (float)Math.Max(0, (GemConjureFreeAt - DateTime.Now).TotalMilliseconds); }
        }

        public int Count(int itemId)
        {
            int n;
            return Items.TryGetValue(itemId, out n) ? n : 0;
        }
    }

    public partial class GameSession
    {
        /// <summary>When the present vitality's window next opens or closes: the vitality timer sends RecieveVitalityInfo then.</summary>
        private DateTime vitalityPresentChange = DateTime.MaxValue;

        private void send(byte[] message, string name, object detail = null)
        {
            Send(message);
            trace(name, detail);
        }

        private int vip(string property)
        {
            foreach (JsonElement row in world.Configs.Rows("Vips"))
            {
                if (GameConfigs.Int(row, "VipLevel", -1) == Character.VipLevel) return GameConfigs.Int(row, property, 0);
            }
            return 0;
        }

        private void setItem(int itemId, int count)
        {
            if (count <= 0) Character.Items.Remove(itemId);
            else Character.Items[itemId] = count;
            send(UpdateItem.Build(itemId, count), "UpdateItem", itemId + " x" + count);
        }

        /// <summary>
        /// Pushed at login after CharacterInfo: the items, the role's lowest-quality equipment, the
        /// shops' offers, the VIP counters and the vitality present state.
        /// </summary>
        private void loginEconomy()
        {
            CharacterState c = Character;
            send(SolriVio.Message.Items.Build(new Dictionary<int, int>(c.Items)), "Items", c.Items.Count + " kinds");
            if (c.Equipments.Count == 0)
            {
                foreach (JsonElement row in world.Configs.Rows("Equipments").Where(r => GameConfigs.Int(r, "RoleRequire", -1) == (int)c.Role).OrderBy(r => GameConfigs.Int(r, "QualityLv", 0)))
                {
                    int type = GameConfigs.Int(row, "Type", -1);
                    if (!c.Equipments.ContainsKey(type)) c.Equipments[type] = Tuple.Create(UIDUTIL.CreateUID(), GameConfigs.Int(row, "ID", 0), 1);
                }
            }
            foreach (var e in c.Equipments) Send(EquipmentInfo.Build(e.Key, e.Value.Item1, e.Value.Item2, e.Value.Item3));
            foreach (int shopType in world.Configs.Rows("Shops").Select(r => GameConfigs.Int(r, "ShopType", 0)).Distinct())
            {
                if (!c.ShopSlots.ContainsKey(shopType) || DateTime.Now >= c.ShopRefreshAt[shopType]) drawShop(shopType);
                else sendShop(shopType);
            }
            sendVipData();
            Send(SolriVio.Message.CharacterInfo.Build("CommonConjureFreeTimes", c.CommonConjureFreeTimes, "GemConjureCoolingDuration", c.GemConjureCooling,
                "HasShopOpened", c.HasShopOpened));
            trace("EquipmentInfo x" + c.Equipments.Count + ", shops, RefreshVipData");
            sendVitalityPresent();
        }

        #region Shop

        /// <summary>
        /// ShopCommon.ShopItemAmount offers drawn from the shop's Shops rows; nothing bought yet. They are
        /// drawn anew at the next multiple of ShopCommon.ShopRefreshInterval seconds of the day (seen at login).
        /// </summary>
        private void drawShop(int shopType)
        {
            List<int> rows = world.Configs.Rows("Shops").Where(r => GameConfigs.Int(r, "ShopType", 0) == shopType).Select(r => GameConfigs.Int(r, "ShopId", 0)).ToList();
            int amount = Math.Min(rows.Count, world.Configs.Value("ShopCommon", "ShopItemAmount", 6));
            int interval = Math.Max(1, world.Configs.Value("ShopCommon", "ShopRefreshInterval", 3600));
            Character.ShopRefreshAt[shopType] = DateTime.Today.AddSeconds(((int)DateTime.Now.TimeOfDay.TotalSeconds / interval + 1) * interval);
            Character.ShopSlots[shopType] = rows.OrderBy(r => random.Next()).Take(amount).ToList();
            Character.ShopOwned[shopType] = new List<int>();
            sendShop(shopType);
        }

        private void sendShop(int shopType)
        {
            List<int> slots = Character.ShopSlots[shopType];
            for (int i = 0; i < slots.Count; i++)
            {
                JsonElement row = shopRow(slots[i]).Value;
                Send(RefreshShopInfos.Build(shopType, i, slots[i], GameConfigs.Int(row, "ValueType", 0), GameConfigs.Int(row, "ItemAmount", 1)));
            }
            Send(ShopItemsOwned.Build(shopType, Character.ShopOwned[shopType].ToArray()));
            // The client reads the hour of the day of the next refresh.
            Send(RefreshNextRefreshTime.Build(Character.ShopRefreshAt[shopType].Hour, shopType));
            trace("RefreshShopInfos x" + slots.Count + ", ShopItemsOwned, RefreshNextRefreshTime", "shop " + shopType);
        }

        private JsonElement? shopRow(int shopId)
        {
            foreach (JsonElement row in world.Configs.Rows("Shops"))
            {
                if (GameConfigs.Int(row, "ShopId", -1) == shopId) return row;
            }
            return null;
        }

        /// <summary>BuyItem(slot index, shopType): price Value × ItemAmount in MoneyType (money, gems, exploit, feat or sanctuary points).</summary>
        private void onBuyItem(object[] args)
        {
            if (Character == null) return;
            int index = (int)args[0], shopType = (int)args[1];
            List<int> slots;
            if (!Character.ShopSlots.TryGetValue(shopType, out slots) || index < 0 || index >= slots.Count || Character.ShopOwned[shopType].Contains(index))
            {
                trace("BuyItem refused", "slot " + index + " of shop " + shopType);
                return;
            }
            JsonElement row = shopRow(slots[index]).Value;
            int amount = GameConfigs.Int(row, "ItemAmount", 1), price = GameConfigs.Int(row, "Value", 0) * amount;
            ShopCostType costType = (ShopCostType)GameConfigs.Int(row, "MoneyType", 0);
            if (!pay(costType == ShopCostType.Sanctuary ? "SanctuaryPoint" : costType.ToString(), price)) return;
            Character.ShopOwned[shopType].Add(index);
            int itemId = GameConfigs.Int(row, "ValueType", 0);
            setItem(itemId, Character.Count(itemId) + amount);
            send(BuyItem.Build(index, shopType), "BuyItem", "slot " + index + " of shop " + shopType);
        }

        /// <summary>Takes money, gems, exploit, feat or sanctuary points when there are enough and pushes the new balance.</summary>
        private bool pay(string currency, int price)
        {
            int have = currency == "Gem" ? Character.Gem : currency == "Money" ? Character.Money : currency == "SanctuaryPoint" ? Character.SanctuaryPoint
                : currency == "Exploit" ? Character.Exploit : currency == "Feat" ? Character.Feat : -1;
            if (have < price)
            {
                trace("refused", (currency ?? "unsupported currency") + " " + have + " < " + price);
                return false;
            }
            if (currency == "Gem") Character.Gem -= price;
            else if (currency == "Money") Character.Money -= price;
            else if (currency == "Exploit") Character.Exploit -= price;
            else if (currency == "Feat") Character.Feat -= price;
            else Character.SanctuaryPoint -= price;
            send(SolriVio.Message.CharacterInfo.Build(currency, have - price), "CharacterInfo", currency + " " + (have - price));
            return true;
        }

        /// <summary>
        /// The arena, titan and sanctuary shops' refreshes, counted from 0 at each login as the client counts them
        /// (Character.RefreshShopItems; no message tells it another count), so both price the next one alike.
        /// </summary>
        private readonly Dictionary<int, int> shopRefreshes = new Dictionary<int, int>();

        /// <summary>
        /// RefreshShopItems(shopType), priced as its panel prices it: Normal within the VIP's ShopResetTimes for
        /// Formulas.CalcRefreshShopCostGem gems, Arena CalcRefreshArenaShopCostExploit exploit, Titan
        /// CalcRefreshTitanShopCostFeat feat, Sanctuary CalcRefreshSanctuaryShopCostSanctuaryPoint points; new offers.
        /// </summary>
        private void onRefreshShopItems(object[] args)
        {
            if (Character == null) return;
            int shopType = (int)args[0], times = shopType == (int)ShopType.Normal ? Character.VipShopResetTimes : shopRefreshes.GetValueOrDefault(shopType);
            if (shopType == (int)ShopType.Normal ? times >= vip("ShopResetTimes") || !pay("Gem", Formulas.CalcRefreshShopCostGem(times))
                : shopType == (int)ShopType.Arena ? !pay("Exploit", Formulas.CalcRefreshArenaShopCostExploit(times))
                : shopType == (int)ShopType.Titan ? !pay("Feat", Formulas.CalcRefreshTitanShopCostFeat(times))
                : shopType != (int)ShopType.Sanctuary || !pay("SanctuaryPoint", Formulas.CalcRefreshSanctuaryShopCostSanctuaryPoint(times)))
            {
                trace("RefreshShopItems refused", "shop " + shopType);
                return;
            }
            if (shopType == (int)ShopType.Normal) Character.VipShopResetTimes++;
            else shopRefreshes[shopType] = times + 1;
            drawShop(shopType);
            send(RefreshShopItems.Build(shopType), "RefreshShopItems", shopType);
        }

        #endregion

        #region Exchange, VIP, vitality

        private void onRequestExchangeInfo(object[] args)
        {
            if (Character == null) return;
            ExchangeType type = (ExchangeType)args[0];
            send(ExchangeInfoUpdated.Build(type == ExchangeType.Money ? Character.ExchangeMoneyTimes : Character.ExchangeFaithTimes, type), "ExchangeInfoUpdated", type);
        }

        /// <summary>
        /// Exchange(Money): within the VIP's ExchangeMoneyTimes, Formulas.CalcCurrentExchangeMoneyCost
        /// gems give CalcCurrentExchangeMoneyGain money times a multiplier drawn from
        /// CalcExchangeMoneyDoubleInfo. Exchange(StrengthOfFaith): CalcMaxExchangeStrengthOfFaithTimes
        /// a day, CalcCurrentExchangeStrengthOfFaithCost gems for Expedition.StepRewardBase ×
        /// ExpeditionRewardTimes faith.
        /// </summary>
        private void onExchange(object[] args)
        {
            if (Character == null) return;
            ExchangeType type = (ExchangeType)args[0];
            if (type == ExchangeType.Money)
            {
                if (Character.ExchangeMoneyTimes >= vip("ExchangeMoneyTimes") || !pay("Gem", Formulas.CalcCurrentExchangeMoneyCost(Character.ExchangeMoneyTimes))) return;
                double draw = random.NextDouble();
                int times = 1;
                foreach (var kv in Formulas.CalcExchangeMoneyDoubleInfo())
                {
                    times = kv.Key;
                    if ((draw -= kv.Value) < 0) break;
                }
                int money = Formulas.CalcCurrentExchangeMoneyGain() * times;
                Character.Money += money;
                Character.ExchangeMoneyTimes++;
                Send(SolriVio.Message.CharacterInfo.Build("Money", Character.Money));
                Send(ExchangeMoneySucceed.Build(money, times));
                send(ExchangeInfoUpdated.Build(Character.ExchangeMoneyTimes, type), "CharacterInfo, ExchangeMoneySucceed, ExchangeInfoUpdated", money + " x" + times);
                return;
            }
            if (Character.ExchangeFaithTimes >= Formulas.CalcMaxExchangeStrengthOfFaithTimes() || !pay("Gem", Formulas.CalcCurrentExchangeStrengthOfFaithCost(Character.ExchangeFaithTimes))) return;
            int faith = world.Configs.Value("Expedition", "StepRewardBase", 0) * world.Configs.Value("Expedition", "ExpeditionRewardTimes", 1);
            Character.StrengthOfFaith += faith;
            Character.ExchangeFaithTimes++;
            Send(SolriVio.Message.CharacterInfo.Build("StrengthOfFaith", Character.StrengthOfFaith));
            Send(ExchangeStrengOfFaithSucceed.Build(faith));
            send(ExchangeInfoUpdated.Build(Character.ExchangeFaithTimes, type), "CharacterInfo, ExchangeStrengOfFaithSucceed, ExchangeInfoUpdated", faith);
        }

        /// <summary>ItemExchange(itemId): one held item for its ItemExchangeMoneys row's Money.</summary>
        private void onItemExchange(object[] args)
        {
            if (Character == null) return;
            int itemId = (int)args[0];
            JsonElement? row = world.Configs.Rows("ItemExchangeMoneys").Where(r => GameConfigs.Int(r, "Id", -1) == itemId).Cast<JsonElement?>().FirstOrDefault();
            if (row == null || Character.Count(itemId) < 1)
            {
                trace("ItemExchange refused", itemId);
                return;
            }
            setItem(itemId, Character.Count(itemId) - 1);
            Character.Money += GameConfigs.Int(row.Value, "Money", 0);
            Send(SolriVio.Message.CharacterInfo.Build("Money", Character.Money));
            send(ItemExchange.Build(itemId), "CharacterInfo, ItemExchange", "Money " + Character.Money);
        }

        /// <summary>The VIP counters; no VIP card is ever held, as no charge is ever paid.</summary>
        private void sendVipData()
        {
            Send(RefreshVipData.Build(0, false, Character.VipVitalityBuyTimes, 0, 0, 0, 0, 0, Character.VipShopResetTimes, Character.ExchangeMoneyTimes, 0));
        }

        /// <summary>BuyVitality: within the VIP's VitalityBuyTimes, Formulas.CalcBuyVitalityCostGem gems for Common.BuyRewardVitality.</summary>
        private void onBuyVitality(object[] args)
        {
            if (Character == null) return;
            if (Character.VipVitalityBuyTimes >= vip("VitalityBuyTimes") || !pay("Gem", Formulas.CalcBuyVitalityCostGem(Character.VipVitalityBuyTimes))) return;
            Character.VipVitalityBuyTimes++;
            Character.Vitality += world.Configs.Value("Common", "BuyRewardVitality", 0);
            Send(SolriVio.Message.CharacterInfo.Build("Vitality", Character.Vitality));
            Send(RefreshVipVitalityBuyTimes.Build(Character.VipVitalityBuyTimes));
            send(BuyVitalitySuccessful.Build(), "CharacterInfo, RefreshVipVitalityBuyTimes, BuyVitalitySuccessful", "Vitality " + Character.Vitality);
        }

        /// <summary>
        /// The start of the first present-vitality window not yet over whose present is not taken: the
        /// windows open at VitalityCommon.RefreshPresentedTime's hours of the day (local time, as the
        /// reward panel reads it) for PresentDelay hours.
        /// </summary>
        private DateTime vitalityPresentWindow(int delay)
        {
            JsonElement config = world.Configs.Rows("VitalityCommon").First();
            return new[] { 0, 1 }.SelectMany(day => config.GetProperty("RefreshPresentedTime").EnumerateArray().Select(h => DateTime.Today.AddDays(day).AddHours(h.GetInt32())))
                .First(start => start.AddHours(delay) > DateTime.Now && start != Character.VitalityPresentTaken);
        }

        /// <summary>RecieveVitalityInfo: taken in the window now open, and the seconds until the next window to take opens (0 while it is open).</summary>
        private void sendVitalityPresent()
        {
            int delay = world.Configs.Value("VitalityCommon", "PresentDelay", 0);
            DateTime window = vitalityPresentWindow(delay);
            int seconds = (int)Math.Ceiling(Math.Max(0, (window - DateTime.Now).TotalSeconds));
            vitalityPresentChange = seconds > 0 ? window : window.AddHours(delay);
            send(RecieveVitalityInfo.Build(Character.VitalityPresentTaken.AddHours(delay) > DateTime.Now, seconds), "RecieveVitalityInfo", seconds + " s");
        }

        /// <summary>RecieveVitality: VitalityCommon.PresentVitality once per window, only inside one.</summary>
        private void onRecieveVitality(object[] args)
        {
            if (Character == null) return;
            DateTime window = vitalityPresentWindow(world.Configs.Value("VitalityCommon", "PresentDelay", 0));
            if (window > DateTime.Now) return;
            Character.VitalityPresentTaken = window;
            Character.Vitality += world.Configs.Value("VitalityCommon", "PresentVitality", 0);
            Send(SolriVio.Message.CharacterInfo.Build("Vitality", Character.Vitality));
            send(RecieveVitality.Build(), "CharacterInfo, RecieveVitality", "Vitality " + Character.Vitality);
            sendVitalityPresent();
        }

        /// <summary>ReportTencentPayInfo(amount): no payment is confirmed here, so nothing is credited.</summary>
        private void onReportPay(object[] args)
        {
            trace("ReportTencentPayInfo: unpaid, nothing credited", args[0]);
        }

        #endregion

        #region Equipment, compose, conjure

        private void onStrengthenEquipment(string uid, bool oneKey)
        {
            if (Character == null) return;
            var e = Character.Equipments.FirstOrDefault(kv => kv.Value.Item1 == uid);
            if (e.Value == null) return;
            JsonElement? equipment = world.Configs.Rows("Equipments").Where(r => GameConfigs.Int(r, "ID", -1) == e.Value.Item2).Cast<JsonElement?>().FirstOrDefault();
            int quality = equipment.HasValue ? GameConfigs.Int(equipment.Value, "QualityLv", 1) : 1;
            int max = world.Configs.Rows("EquipmentUpgradeInfo").Where(r => GameConfigs.Int(r, "QualityLv", -1) == quality).Select(r => GameConfigs.Int(r, "MaxStrengthenLv", 0)).FirstOrDefault();
            int level = e.Value.Item3, total = 0;
            while (level < max && level < Character.Level)
            {
                int cost = Formulas.CalcEquipmentStrengthenCost(level, (EquipmentType)e.Key);
                if (Character.Money < total + cost) break;
                total += cost;
                level++;
                if (!oneKey) break;
            }
            if (level == e.Value.Item3) return;
            pay("Money", total);
            Character.Equipments[e.Key] = Tuple.Create(uid, e.Value.Item2, level);
            send(EquipmentLevelInfo.Build(e.Key, level), "EquipmentLevelInfo", uid + " level " + level);
        }

        /// <summary>
        /// UpgradeEquipmentQuality(uid), an offline operation the client has already applied: the
        /// piece becomes the Equipments row of the next quality (same role, template and type), for
        /// the current quality's EquipmentUpgradeInfo MoneyCost and its materials (upgradeMaterials).
        /// </summary>
        private void onUpgradeEquipmentQuality(object[] args)
        {
            if (Character == null) return;
            var e = Character.Equipments.FirstOrDefault(kv => kv.Value.Item1 == (string)args[0]);
            List<JsonElement> rows = world.Configs.Rows("Equipments").ToList();
            JsonElement? row = e.Value == null ? null : rows.Where(r => GameConfigs.Int(r, "ID", -1) == e.Value.Item2).Cast<JsonElement?>().FirstOrDefault();
            if (row == null) return;
            int quality = GameConfigs.Int(row.Value, "QualityLv", 1);
            JsonElement? next = rows.Where(r => new[] { "RoleRequire", "TemplateID", "Type" }.All(k => GameConfigs.Int(r, k, -1) == GameConfigs.Int(row.Value, k, -2))
                && GameConfigs.Int(r, "QualityLv", 0) == quality + 1).Cast<JsonElement?>().FirstOrDefault();
            int money = world.Configs.Rows("EquipmentUpgradeInfo").Where(r => GameConfigs.Int(r, "QualityLv", -1) == quality).Select(r => GameConfigs.Int(r, "MoneyCost", 0)).FirstOrDefault();
            Dictionary<int, int> mats = upgradeMaterials(e.Key, quality);
            if (next == null || quality >= world.Configs.Value("Common", "MaxEquipmentQualityLevel", 0) || mats == null || mats.Any(m => Character.Count(m.Key) < m.Value)
                || !pay("Money", money))
            {
                trace("UpgradeEquipmentQuality refused", args[0]);
                return;
            }
            foreach (var m in mats) setItem(m.Key, Character.Count(m.Key) - m.Value);
            int id = GameConfigs.Int(next.Value, "ID", 0);
            Character.Equipments[e.Key] = Tuple.Create(e.Value.Item1, id, e.Value.Item3);
            send(EquipmentIDInfo.Build(e.Key, id), "EquipmentIDInfo", args[0] + " quality " + (quality + 1));
        }

        /// <summary>
        /// The materials of an upgrade from the quality, as EquipmentCore counts them: the EquipMatType of
        /// the role's fighting mode and the piece's type (EquipmentMatTypeMapping), whose EquipmentMatConsume
        /// rows up to that Lv take each material at its BaseCost the first time and one more at each later
        /// row; the quality's row lists the materials. Null when it has no row.
        /// </summary>
        private Dictionary<int, int> upgradeMaterials(int equipmentType, int quality)
        {
            JsonElement? role = configRow("CharacterRoles", "Role", (int)Character.Role);
            FightingMode mode;
            if (!role.HasValue || !Enum.TryParse(GameConfigs.Str(role.Value, "FightingMode"), out mode)) return null;
            int matType = world.Configs.Rows("EquipmentMatTypeMapping").Where(r => GameConfigs.Int(r, "FightingMode", -1) == (int)mode && GameConfigs.Int(r, "EquipmentType", -1) == equipmentType)
                .Select(r => GameConfigs.Int(r, "EquipMatType", -1)).FirstOrDefault(-1);
            Dictionary<int, int> counts = new Dictionary<int, int>(), mats = null;
            foreach (JsonElement r in world.Configs.Rows("EquipmentMatConsume").Where(r => GameConfigs.Int(r, "EquipMatType", -1) == matType && GameConfigs.Int(r, "Lv", 0) <= quality).OrderBy(r => GameConfigs.Int(r, "Lv", 0)))
            {
                Dictionary<int, int> row = new Dictionary<int, int>();
                foreach (int id in r.GetProperty("MatList").EnumerateArray().Select(v => v.GetInt32()))
                {
                    JsonElement? mat = configRow("EquipmentUpgradeMaterial", "Id", id);
                    counts[id] = counts.ContainsKey(id) ? counts[id] + 1 : mat.HasValue ? prop(mat.Value, "BaseCost") : 0;
                    if (!row.ContainsKey(id)) row[id] = counts[id];
                }
                if (GameConfigs.Int(r, "Lv", 0) == quality) mats = row;
            }
            return mats;
        }

        /// <summary>ComposeItem(itemId, times): the ItemComposes row's ingredients times the runs.</summary>
        private void onComposeItem(object[] args)
        {
            if (Character == null) return;
            int itemId = (int)args[0], times = (int)args[1];
            JsonElement? row = world.Configs.Rows("ItemComposes").Where(r => GameConfigs.Int(r, "Id", -1) == itemId).Cast<JsonElement?>().FirstOrDefault();
            if (row == null || times <= 0) return;
            var need = row.Value.GetProperty("ComposeItems").EnumerateArray().Select(i => Tuple.Create(GameConfigs.Int(i, "Id", 0), GameConfigs.Int(i, "Amount", 0) * times)).ToList();
            if (need.Any(n => Character.Count(n.Item1) < n.Item2))
            {
                trace("ComposeItem refused", itemId);
                return;
            }
            foreach (var n in need) Character.Items[n.Item1] = Character.Count(n.Item1) - n.Item2;
            Character.Items[itemId] = Character.Count(itemId) + times;
            send(ComposeItem.Build(itemId, times), "ComposeItem", itemId + " x" + times);
        }

        /// <summary>
        /// The conjures: a common one is free CommonConjureFreeTimesPerDay times, else CommonConjureCost
        /// money; a gem one is free once a day, else GemConjureCost gems; ten of either the Ten* cost. Each draw picks a row of
        /// the Ten*ConjureOutputs list by Weight and hands on its output.
        /// </summary>
        private void conjure(bool gem, int draws)
        {
            if (Character == null) return;
            JsonElement config = world.Configs.Rows("Conjure").FirstOrDefault();
            bool free = draws == 1 && (gem ? Character.GemConjureCooling <= 0 : Character.CommonConjureFreeTimes < GameConfigs.Int(config, "CommonConjureFreeTimesPerDay", 0));
            int cost = GameConfigs.Int(config, (draws == 1 ? "" : "Ten") + (gem ? "GemConjureCost" : "CommonConjureCost"), 0);
            if (!free && !pay(gem ? "Gem" : "Money", cost)) return;
            if (free && gem) Character.GemConjureFreeAt = DateTime.Now.AddDays(1);
            if (free && !gem) Character.CommonConjureFreeTimes++;
            if (free) Send(SolriVio.Message.CharacterInfo.Build("CommonConjureFreeTimes", Character.CommonConjureFreeTimes, "GemConjureCoolingDuration", Character.GemConjureCooling));
            List<JsonElement> outputs = config.GetProperty(gem ? "TenGemConjureOutputs" : "TenCommonConjureOutputs").EnumerateArray().ToList();
            int weights = outputs.Sum(o => GameConfigs.Int(o, "Weight", 0));
            for (int d = 0; d < draws && weights > 0; d++)
            {
                int pick = random.Next(weights);
                JsonElement o = outputs.First(x => (pick -= GameConfigs.Int(x, "Weight", 0)) < 0);
                int value = GameConfigs.Int(o, "ValueType", 0), amount = GameConfigs.Int(o, "Amount", 0);
                switch (GameConfigs.Int(o, "ConjureType", 0))
                {
                    case 0: // soul of the monster ValueType, held as its SoulOfHeroMapping item
                        int soul = world.Configs.Rows("SoulOfHeroMapping").Where(r => GameConfigs.Int(r, "MonsterId", -1) == value).Select(r => GameConfigs.Int(r, "ItemId", 0)).FirstOrDefault();
                        Character.Items[soul] = Character.Count(soul) + amount;
                        Send(ConjureOutputSoulOfHero.Build(value, amount));
                        break;
                    case 1:
                        Send(ConjureOutputHero.Build(value, 0));
                        break;
                    case 2:
                        Character.StrengthOfFaith += amount;
                        Send(ConjureOutputFaith.Build(amount));
                        break;
                    case 3:
                        Character.Items[value] = Character.Count(value) + amount;
                        Send(ConjureOutputItem.Build(value, amount));
                        break;
                    default:
                        Character.Money += amount;
                        Send(ConjureOutputMoney.Build(amount));
                        break;
                }
            }
            trace("ConjureOutput x" + draws, gem ? "gem" : "common");
        }

        #endregion
    }
}
