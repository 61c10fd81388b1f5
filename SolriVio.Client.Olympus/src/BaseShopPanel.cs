/*
 * Drives a shop window with eight offer slots, leaving it to subclasses to supply the offers, the
 * bought slots, the shop type and the next refresh hour. Awake builds the slots once by cloning a
 * template, Init subscribes to the current character's shop events and draws everything, and
 * Dispose must undo exactly those subscriptions. Clicking a slot's item opens a confirm panel and
 * records the slot in selectIndex. A buy click then checks the balance in the offer's currency and
 * sends a BuyItem request, and the purchase event completes that request, shows the reward and
 * redraws the bought slot. A slot's position in the list doubles as its key in the offered-items
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client.Config;
using SolriVio.Message;


namespace SolriVio.Client.Olympus
{
    public abstract class BaseShopPanel : MonoBehaviour
    {
        protected GameObject goConfirm;
        protected UILabel labelRemainRefresh;
        protected UILabel labelShopRemainGem;
        protected UILabel labelShopCostGem;
        protected UISprite spriteRes;
        /// <summary>
        /// Slot key of the offer last opened in the confirm panel. It is set only when
        /// redrawConfirm gets past all its checks, and both onClickBuy and the purchase handler
        /// read it to know which offer is meant.
        /// </summary>
        protected int selectIndex;
        private GameObject goItemTemplate;
        private GameObject goItems;
        private UILabel labelCountDown;
        /// <summary>
        /// The eight slot clones. A clone's position in this list is the slot key looked up in
        /// getShopSellItems and getShopBuyItems, so position 0 (named Item1) shows key 0.
        /// </summary>
        private List<GameObject> goShopItems;
        private UIGrid itemsGrid;

        protected abstract ShopType getShopType();
        /// <summary>
        /// Slot keys already bought; a key found here shows the bought marker and blocks opening or
        /// buying that slot.
        /// </summary>
        protected abstract List<int> getShopBuyItems();
        /// <summary>
        /// Offers keyed by slot; a slot whose key is absent is hidden.
        /// </summary>
        protected abstract Dictionary<int, ShopItemInfo> getShopSellItems();
        /// <summary>
        /// Read as an hour of the day and compared with the local current hour in
        /// redrawNextRefreshTime.
        /// </summary>
        protected abstract int getShopNextRefreshTime();
        protected abstract void onClickRefresh();
        protected abstract void redrawShopRemainRefreshTime();

        private void Awake()
        {
            // Every widget is reached by name through the GameObjectRef on the child named Ref, so
            // these names must match the prefab.
            GameObjectRef objRef = gameObject.transform.Find("Ref").gameObject.GetComponent<GameObjectRef>();
            labelCountDown = objRef["CountDown"].GetComponent<UILabel>();
            labelRemainRefresh = objRef["Label"].GetComponent<UILabel>();
            labelShopRemainGem = objRef["Label_Resource_Remain"].GetComponent<UILabel>();
            labelShopCostGem = objRef["Label_Resource"].GetComponent<UILabel>();
            spriteRes = objRef["Res_Cost"].GetComponent<UISprite>();

            goConfirm = objRef["Confirm"];
            goItemTemplate = objRef["Item_Template"];
            goItems = objRef["Items"];

            // init nodes. They will be visible in future
            GameObjectRef confirm = goConfirm.GetComponent<GameObjectRef>();
            GameObject goConfirmItem = confirm["Mat"];
            GameObject dropItem = MainGameGUIBehaviour.Instance.InstantiateGUIElement("DropItem");
            CommonUtils.SetParent(dropItem, goConfirmItem.transform);

            // init shop nodes. Can be reused in future
            GameObjectRef shopItem = goItemTemplate.GetComponent<GameObjectRef>();
            GameObject buyItem = shopItem["Buy"];
            // The DropItem goes into the template before the clones below are made, so each clone
            // already carries one under its Buy node, which redrawShopInfo later finds by name.
            GameObject dropItem2 = MainGameGUIBehaviour.Instance.InstantiateGUIElement("DropItem");
            CommonUtils.SetParent(dropItem2, buyItem.transform);
            
            goShopItems = new List<GameObject>();
            // Exactly eight slots are built, so an offer keyed 8 or higher never gets a slot.
            for (int i = 1; i <= 8; ++i)
            {
                GameObject go = UnityEngine.Object.Instantiate(goItemTemplate) as GameObject;
                go.name = string.Format("Item{0}", i);
                go.SetActive(true);
                CommonUtils.SetParent(go, goItems.transform);
                goShopItems.Add(go);
            }
            itemsGrid = goItems.GetComponent<UIGrid>();
            itemsGrid.Reposition();

            // The confirm panel stays hidden until a slot's item is clicked.
            goConfirm.SetActive(false);
        }

        /// <summary>
        /// Subscribes to the current character's shop events and draws the panel; calling it again
        /// without Dispose in between would attach every handler a second time, so each event would
        /// redraw twice.
        /// </summary>
        public virtual void Init()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            character.OnShopItemRefreshed += handleOnShopItemRefreshed;
            // Both refresh events go to the handler that also closes the confirm panel, since the
            // offer it shows may have changed.
            character.OnBuyShopItemsRefreshed += handleOnShopItemRefreshed;
            character.OnShopItemBuyed += handleOnShopItemBuyed;
            character.OnShopItemsRefreshFinished += handleOnShopItemsRefreshFinished;
            character.OnRefreshNextTimeChanged += handleOnRefreshNextTimeChanged;
            character.OnShopInfoReseted += handleOnShopInfoReseted;
            redraw();
        }
        /// <summary>
        /// Hides the confirm panel and detaches the same six handlers Init attached, from the
        /// character that is current at the moment of the call.
        /// </summary>
        public  virtual  void Dispose()
        {
            goConfirm.SetActive(false);
            Character character = GameWorld.Instance.CurrentCharacter;
            character.OnShopItemRefreshed -= handleOnShopItemRefreshed;
            character.OnBuyShopItemsRefreshed -= handleOnShopItemRefreshed;
            character.OnShopItemBuyed -= handleOnShopItemBuyed;
            character.OnShopItemsRefreshFinished -= handleOnShopItemsRefreshFinished;
            character.OnRefreshNextTimeChanged -= handleOnRefreshNextTimeChanged;
            character.OnShopInfoReseted -= handleOnShopInfoReseted;
        }

        #region 响应事件

        void onClickShopItem(GameObject sender)
        {
            // The click callback receives the clicked item widget. Walking up to the nearest
            // GameObjectRef gives the slot clone that holds it, and redrawConfirm ignores anything
            // that is not one of the eight clones.
            GameObject go = CommonUtils.FindParentWithComponentRecursive<GameObjectRef>(sender);
            redrawConfirm(go);
        }

        void onClickCloseConfirm()
        {
            goConfirm.SetActive(false);
        }

        void onClickBuy()
        {
            // The panel closes before any check, so it also closes when the purchase is refused
            // below.
            goConfirm.SetActive(false);

            var sell = getShopSellItems();
            var buy = getShopBuyItems();

            // The sold offers are a dictionary keyed by slot, so the key itself is checked.
            if (sell == null || !sell.ContainsKey(selectIndex))
                return;

            ShopItemInfo item = sell[selectIndex];
            if (item == null)
                return;

            Character character = GameWorld.Instance.CurrentCharacter;
            // An already-bought slot only shows a notice and sends nothing.
            if (buy.Contains(selectIndex))
            {
                NotifyCore.DisplayTextNotify("已购买此商品");
            }
            else
            {
                int shopId = item.ShopId;
                Shop shop = ShopCore.Instance.GetShopConfig(shopId);
                if (shop == null)
                    return;

                ShopCostType moneyType = (ShopCostType)shop.MoneyType;
                int cost = shop.Value;
                // Each empty branch means the balance in the offer's currency covers the total
                // price, unit value times amount, and lets control fall through to the request; a
                // value of 50 with an amount of 3 needs 150 of that currency.
                if (moneyType == ShopCostType.Money && character.Money >= cost * item.ItemAmount)
                {
                }
                else if (moneyType == ShopCostType.Gem && character.Gem >= cost * item.ItemAmount)
                {
                }
                else if (moneyType == ShopCostType.Feat && character.Feat >= cost * item.ItemAmount)
                {
                }
                else if (moneyType == ShopCostType.Exploit && character.Exploit >= cost * item.ItemAmount)
                {
                }
                else if (moneyType == ShopCostType.Sanctuary && character.SanctuaryPoint >= cost * item.ItemAmount)
                {
                }
                else
                {
                    // When funds are short, money and gems open the resource acquisition prompt,
                    // the other currencies show a text notice, and an unlisted cost type just
                    // returns; in each case nothing is sent.
                    switch (moneyType)
                    {
                        case ShopCostType.Money:
                            GUIHelper.ResourceAcquireAppear(Resource.Money);
                            break;
                        case ShopCostType.Gem:
                            GUIHelper.ResourceAcquireAppear(Resource.Gem);
                            break;
                        case ShopCostType.Feat:
                            NotifyCore.DisplayTextNotify("功勋不足");
                            break;
                        case ShopCostType.Exploit:
                            NotifyCore.DisplayTextNotify("战绩不足");
                            break;
                        case ShopCostType.Sanctuary:
                            NotifyCore.DisplayTextNotify("冠军点数不足");
                            break;
                    }
                    return;
                }

                // The request carries the slot key and the shop type as an int;
                // handleOnShopItemBuyed completes the pending operation.
                OperationCore.Instance.DoOnlineOperation(OperationType.BuyItem, BuyItem.Build(selectIndex, (int)getShopType()), false);
            }
        }

        #endregion

        #region handler

        /// <summary>
        /// Full redraw: slots first, then the next refresh hour, then the subclass's
        /// remaining-refresh display.
        /// </summary>
        private void redraw()
        {
            redrawShopInfos();
            redrawNextRefreshTime();
            redrawShopRemainRefreshTime();
        }

        private void redrawShopInfos()
        {
            for (int i = 0; i < goShopItems.Count; ++i)
                redrawShopInfo(i);
            // The grid is laid out again after slots were shown or hidden.
            itemsGrid.Reposition();
        }

        private void redrawShopInfo(int index)
        {
            Dictionary<int, ShopItemInfo> shopItemsInfo = getShopSellItems();
            // Slots without an offer are hidden rather than drawn empty.
            if (!shopItemsInfo.ContainsKey(index))
            {
                goShopItems[index].SetActive(false);
                return;
            }


            goShopItems[index].SetActive(true);
            ShopItemInfo sii = shopItemsInfo[index];
            Shop shopItem = ShopCore.Instance.GetShopConfig(sii.ShopId);
            GameObjectRef objRef = goShopItems[index].GetComponent<GameObjectRef>();
            GameObject buy = objRef["Buy"];
            GameObject buyed = objRef["Buyed"];
            UILabel nameLabel = objRef["Name"].GetComponent<UILabel>();
            UILabel valueLabel = objRef["MoneyValue"].GetComponent<UILabel>();
            GameObject gem = objRef["Gem"];
            GameObject money = objRef["Money"];
            nameLabel.text = ItemCore.Instance.GetItemName(sii.ItemId);
            // Shows the total price, not the unit value: a value of 50 with an amount of 3 reads
            // 150.
            valueLabel.text = (shopItem.Value * sii.ItemAmount).ToString();
            // The gem node is always hidden, and the money node shows every currency by swapping
            // its sprite; an unlisted cost type keeps whatever sprite the slot had before.
            gem.SetActive(false);
            money.SetActive(true);
            UISprite moneyIcon = money.GetComponent<UISprite>();
            switch ((ShopCostType)shopItem.MoneyType)
            {
                case ShopCostType.Money:
                    moneyIcon.spriteName = "Horcrux_Money";
                    break;
                case ShopCostType.Gem:
                    moneyIcon.spriteName = "Icon_Gem";
                    break;
                case ShopCostType.Feat:
                    moneyIcon.spriteName = "Icon_Feat";
                    break;
                case ShopCostType.Exploit:
                    moneyIcon.spriteName = "Icon_Exploit";
                    break;
                case ShopCostType.Sanctuary:
                    moneyIcon.spriteName = "Icon_SanctuaryPoint";
                    break;
            }

            List<int> buyShopItems = getShopBuyItems();
            if (buyShopItems.Contains(index))
            {
                buy.SetActive(false);
                buyed.SetActive(true);
            }
            else
            {
                buy.SetActive(true);
                buyed.SetActive(false);
                // Only the unbought branch redraws the item, since the bought branch hides the Buy
                // node that holds it.
                GameObject dropItem = buy.transform.Find("DropItem").gameObject;
                redrawShopItem(dropItem, sii.ItemId, sii.ItemAmount);
            }
        }

        private void redrawNextRefreshTime()
        {
            int refreshtime = getShopNextRefreshTime();
            // At 14:xx, a refresh hour of 21 shows today, while 9 or 14 show tomorrow, because an
            // hour equal to the current one counts as passed.
            string format = refreshtime <= DateTime.Now.Hour ? "明日 {0} 点" : "今日 {0} 点";
            labelCountDown.text = string.Format(format, refreshtime);
        }

        private void redrawShopItem(GameObject dropItem, int itemId, int itemCount)
        {
            // Every item drawn here, in the slots and in the confirm panel, reports its clicks to
            // onClickShopItem.
            UIDropItem.RedrawDropItem(dropItem, itemId, itemCount, onClickShopItem);
        }

        private void redrawConfirm(GameObject go)
        {
            // Clicks that resolve to anything other than a slot clone end here.
            if (!goShopItems.Contains(go))
                return;

            Character character = GameWorld.Instance.CurrentCharacter;
            int index = goShopItems.IndexOf(go);
            Dictionary<int, ShopItemInfo> shopItemsInfo = getShopSellItems();
            if (shopItemsInfo == null)
                return;
            if (!shopItemsInfo.ContainsKey(index))
                return;
            List<int> shopBuyItemsInfo = getShopBuyItems();
            // A bought slot gets a notice instead of the panel and leaves selectIndex unchanged.
            if (shopBuyItemsInfo.Contains(index))
            {
                NotifyCore.DisplayTextNotify("已购买此商品");
                return;
            }
            goConfirm.SetActive(true);
            ShopItemInfo item = shopItemsInfo[index];

            GameObjectRef objRef = goConfirm.GetComponent<GameObjectRef>();
            GameObject goMat = objRef["Mat"];
            GameObject dropItemMat = goMat.transform.Find("DropItem").gameObject;
            UILabel labelMatName = objRef["MatName"].GetComponent<UILabel>();
            UILabel labelNumber = objRef["Label"].GetComponent<UILabel>();
            UILabel labelDesc = objRef["LabelDesc"].GetComponent<UILabel>();
            labelMatName.text = ItemCore.Instance.GetItemName(item.ItemId);
            labelDesc.text = getItemDesc(item.ItemId);
            // The owned count comes from the character's inventory, while the drop item below
            // shows the amount on offer.
            int itemCount = character.GetItemCount(item.ItemId);
            labelNumber.text = "拥有： " + itemCount.ToString();
            redrawShopItem(dropItemMat, item.ItemId, item.ItemAmount);

            // Set last, so selectIndex only changes when the panel has really opened for this
            // slot.
            selectIndex = index;
        }

        /// <summary>
        /// Builds the confirm text as a blue function line over a grey description using color
        /// tags; the type checks form an else-if chain, so at most one of them changes the text.
        /// </summary>
        string getItemDesc(int itemID)
        {
            string itemDesc = ItemCore.Instance.GetItemDescribe(itemID);
            ItemType type = ItemCore.Instance.GetItemType(itemID);
            string itemFunc = ItemCore.Instance.GetItemFunction(itemID);

            // For hero souls the function text is a format string, filled with the cost, an
            // operation word, the pet name and a star word.
            if (type == ItemType.SoulOfHero)
            {
                int petId = ItemCore.Instance.GetMonsterId(itemID);
                int cost = 0;
                string petName = MonsterCore.Instance.GetMonsterNameByID(petId);
                Character character = GameWorld.Instance.CurrentCharacter;
                string opType = string.Empty;
                string starString = string.Empty;

                // An owned pet shows the cost of its next star level (current plus one) with the
                // upgrade wording; otherwise the text shows the cost to summon the pet, with an
                // empty star word.
                if (character.HasPet(petId))
                {
                    Pet pet= character.GetPetByID(petId);
                    cost = Formulas.CalcSoulOfHeroCostForPetStarLevelUpgrade(pet.StarLevel + 1);
                    opType = "提升";
                    starString = "星级";
                }
                else
                {
                    cost = PetCore.Instance.GetCostForSyethesizingHero(petId);
                    opType = "召唤";
                }
                
                itemFunc = string.Format(itemFunc, cost, opType, petName, starString);
            }
            else if (type == ItemType.SoulOfCharacter)
            {
                Character character = GameWorld.Instance.CurrentCharacter;
                // The same cost formula is applied to the character's own next star level.
                int cost = Formulas.CalcSoulOfHeroCostForPetStarLevelUpgrade(character.StarLevel + 1);
                itemFunc = string.Format(itemFunc, cost);
            }
            else if (type == ItemType.EquipMaterial && !ModuleUnlockCore.Instance.IsModuleUnlocked("UpgradeEquipment"))
            {
                int taskId = ModuleUnlockCore.Instance.GetUnlockTaskIDByModuleName("UpgradeEquipment");
                string suf = string.Format("\n\n[ff0000]■ 用于【装备升阶】\n通关副本【{0}】后开启【升阶系统】[-]", Utils.GetTaskMissionShortCaptionAndName(taskId));
                itemDesc = itemDesc + suf;
            }
            else if (type == ItemType.HallowPower && !ModuleUnlockCore.Instance.IsModuleUnlocked("HallowPower"))
            {
                int taskId = ModuleUnlockCore.Instance.GetUnlockTaskIDByModuleName("HallowPower");
                string suf = string.Format("\n\n[ff0000]■ 用于【神力注入】\n通关副本【{0}】后开启【神力系统】[-]", Utils.GetTaskMissionShortCaptionAndName(taskId));
                itemDesc = itemDesc + suf;
            }
            else if (type == ItemType.ExchangeMoney && !ModuleUnlockCore.Instance.IsModuleUnlocked("Exchange"))
            {
                int taskId = ModuleUnlockCore.Instance.GetUnlockTaskIDByModuleName("Exchange");
                string suf = string.Format("\n\n[ff0000]■ 用于【兑换金钱】\n通关副本【{0}】后开启【兑换系统】[-]", Utils.GetTaskMissionShortCaptionAndName(taskId));
                itemDesc = itemDesc + suf;
            }

            string format = "[6699FF]{0}[-]\n\n[999999]{1}[-]";
            return string.Format(format, itemFunc, itemDesc);
        }

        void handleOnShopItemBuyed()
        {
            // Completes the operation started in onClickBuy before anything else, so the early
            // returns below still complete it.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.BuyItem);
            var sell = getShopSellItems();
            if (sell == null)
                return;

            // Relies on selectIndex still naming the bought slot; reading through the indexer
            // needs that key to be present.
            ShopItemInfo item = sell[selectIndex];
            if (item == null)
                return;

            // The reward panel gets no resource entries and a single item entry holding the
            // offer's item id and amount.
            var rewardsResource = new Dictionary<RewardType, int>();
            var rewardItems = new Dictionary<int, int>();
            rewardItems.Add(item.ItemId, item.ItemAmount);
            CommonRewardPanelGUIBehaviour renownPanel = GUIResource.GetGUIBehaviour(GUIPanel.CommonReward) as CommonRewardPanelGUIBehaviour;
            renownPanel.SetRewardInfo("■ 获得奖励 ■", rewardsResource, rewardItems);

            // Only the bought slot and the remaining-refresh display are redrawn, not the whole
            // shop.
            redrawShopInfo(selectIndex);
            redrawShopRemainRefreshTime();
        }

        void handleOnBuyShopItemsRefreshed()
        {
            redraw();
        }


        void handleOnShopItemRefreshed()
        {
            goConfirm.SetActive(false);
            redraw();
        }

        /// <summary>
        /// Unlike the refresh handler, this redraws without closing the confirm panel.
        /// </summary>
        void handleOnShopItemsRefreshFinished()
        {
            redraw();
        }

        void handleOnRefreshNextTimeChanged()
        {
            redrawNextRefreshTime();
        }

        void handleOnShopInfoReseted()
        {
            redrawShopRemainRefreshTime();
        }
        #endregion
    }
}
