/*
 * Runs a modal exchange panel with three tabs: gems for money, exchange items for money, and an
 * embedded shop. Awake resolves named children through a GameObjectRef and builds lookups that tie
 * eight item ids to their normal buttons, grey buttons and generated drop-item views. Init asks
 * the server for exchange info, subscribes to character and command events, and draws the current
 * tab. Dispose removes those same handlers. Every tab switch, server update and successful
 * exchange ends in redraw, which dispatches on currentTab and refreshes the upgrade-tip markers. A
 * rolling set of record rows, tracked by displayIndex, lists recent gem exchanges, and scene NPC
 * colliders are switched off while this is the only open panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Client;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    [ShowOtherCharacters]
    [ShowCharacter]
    [ShowCharacterName]
    public class ExchangePanelGUIBehaviour : ModalGUIBehaviour
    {

        /// <summary>
        /// SetGUITab casts its int into this enum, so declaration order fixes the values: Shop = 0,
        /// ItemExchange = 1, Exchange = 2. Because Shop is 0, it is also the default tab when
        /// SetGUITab is never called.
        /// </summary>
        enum Tab
        {
            Shop,
            ItemExchange,
            Exchange,
        }

        //兑换界面
        private UILabel labelGainedMoney;
        private UILabel labelCostGem;
        private UILabel labelRemainGem;
        private UILabel labelRemainExchangeTimes;

        /// <summary>
        /// Hidden in Awake and shown through GUIHelper.ShowMultipleEffect after each successful gem
        /// or item exchange.
        /// </summary>
        private GameObject goEffectGoldDisperse;

        /// <summary>
        /// The tab highlights: each redraw method activates only the pair (tab and content) that
        /// belongs to currentTab.
        /// </summary>
        private GameObject goGemTab;
        private GameObject goItemTab;
        private GameObject goShopTab;

        private GameObject goGem;
        private GameObject goItem;
        private GameObject goShop;
        /// <summary>
        /// Active whenever the "Shop" module is unlocked, whichever tab is selected.
        /// </summary>
        private GameObject goShopLow;

        /// <summary>
        /// Hidden by Init and by the item and shop tabs; shown once a gem exchange succeeds.
        /// </summary>
        private GameObject goResult;

        /// <summary>
        /// Children of RecordRoot in hierarchy order, one row per recent gem exchange;
        /// redrawNewRecord fills them from index 0 downward.
        /// </summary>
        private List<GameObject> goRecords;
        /// <summary>
        /// Index of the next record row to fill. It is reset to 0 by Init and whenever the item or
        /// shop tab is drawn, and it stops growing at goRecords.Count, after which rows scroll.
        /// </summary>
        private int displayIndex;

        /// <summary>
        /// Gem cost read when the exchange request is sent, then written into the new record row
        /// when the success event arrives.
        /// </summary>
        private int costGem;

        private GameObject goLabelFree;
        private GameObject goLabelNotFree;

        //tips
        private GameObject goSelExchangeUpgradeTips;
        /// <summary>
        /// The Sel* objects mark the selected tab and the plain ones mark the unselected tabs;
        /// redrawUpgradeTips decides which ones show.
        /// </summary>
        private GameObject goExchangeUpgradeTips;
        private GameObject goSelItemExchangeUpgradeTips;
        private GameObject goItemExchangeUpgradeTips;

        private GameObject goSelShopUpgradeTips;
        private GameObject goShopUpgradeTips;

        private Tab currentTab;

        private UIGrid itemsGrid;
        /// <summary>
        /// Keyed by button GameObject; onClickItemExchange resolves the clicked widget's parent
        /// through this map to get the item id.
        /// </summary>
        private Dictionary<GameObject, int> buttonMappingItem;
        private Dictionary<int, GameObject> itemMappingButton;  //背景中正常按钮
        private Dictionary<int, GameObject> itemMappingButtonGrey;  //背景中灰色按钮
        private Dictionary<int, GameObject> itemMappingGo;

        private int selectIndex;

        //商店item
        private List<GameObject> goShopItems;
        //道具魔化特效资源
        private List<EffectResource> hallowEffectResources;

        /// <summary>
        /// Added to goShop in Awake. It is Init'd when the shop tab is drawn and Dispose'd whenever
        /// the gem or item tab is drawn.
        /// </summary>
        private NormalShopPanel normalShopPanel;

        void Awake()
        {
            var b = GetComponent<GameObjectRef>();

            labelGainedMoney = b["LabelGainedMoney"].GetComponent<UILabel>();
            labelCostGem = b["LabelCostGem"].GetComponent<UILabel>();
            labelRemainGem = b["LabelRemainGem"].GetComponent<UILabel>();
            labelRemainExchangeTimes = b["LabelRemainExchangeTimes"].GetComponent<UILabel>();

            goEffectGoldDisperse = b["Effect_GoldDisperse"];

            goShopLow = b["ShopLow"];

            goGemTab = b["GemTab"];
            goItemTab = b["ItemTab"];
            goShopTab = b["ShopTab"];

            goGem = b["GemExchange"];
            goItem = b["ItemExchange"];

            goLabelFree = b["LabelFree"];
            goLabelNotFree = b["LabelNotFree"];

            goResult = b["Result"];

            goRecords = new List<GameObject>();
            GameObject goRecordRoot = b["RecordRoot"];
            // Rows are collected in transform child order, so the top-to-bottom order in the
            // hierarchy is the order records fill.
            foreach (Transform child in goRecordRoot.transform)
            {
                goRecords.Add(child.gameObject);
            }


            // Located by hierarchy path rather than through the GameObjectRef table, so renaming
            // Anchor_Right or Shop breaks this lookup.
            goShop = gameObject.transform.Find("Anchor_Right/Shop").gameObject;

            // tips
            goExchangeUpgradeTips = b["ExchangeUpgradeTips"];
            goSelExchangeUpgradeTips = b["SelExchangeUpgradeTips"];
            goSelItemExchangeUpgradeTips = b["SelDealUpgradeTips"];
            goItemExchangeUpgradeTips = b["DealUpgradeTips"];
            goSelShopUpgradeTips = b["SelShopUpgradeTips"];
            goShopUpgradeTips = b["ShopUpgradeTips"];


            //绑定道具
            GameObject goButton1 = b["Button1"];
            GameObject goButton2 = b["Button2"];
            GameObject goButton3 = b["Button3"];
            GameObject goButton4 = b["Button4"];
            GameObject goButton5 = b["Button5"];
            GameObject goButton6 = b["Button6"];
            GameObject goButton7 = b["Button7"];
            GameObject goButton8 = b["Button8"];

            GameObject goButtonGrey1 = b["ButtonGrey1"];
            GameObject goButtonGrey2 = b["ButtonGrey2"];
            GameObject goButtonGrey3 = b["ButtonGrey3"];
            GameObject goButtonGrey4 = b["ButtonGrey4"];
            GameObject goButtonGrey5 = b["ButtonGrey5"];
            GameObject goButtonGrey6 = b["ButtonGrey6"];
            GameObject goButtonGrey7 = b["ButtonGrey7"];
            GameObject goButtonGrey8 = b["ButtonGrey8"];

            List<int> itemIds = ExchangeCore.Instance.GetItemIds();
            // Index 0 is Button8, so itemIds[0] binds to Button8 and ButtonGrey8, and itemIds[7]
            // binds to Button1 and ButtonGrey1. For ids [a..h], a goes to the eighth slot and h to
            // the first.
            List<GameObject> goButtons = new List<GameObject>() { goButton8, goButton7, goButton6, goButton5, goButton4, goButton3, goButton2, goButton1 };//传参是倒序,使用清单的时候是正序
            List<GameObject> goButtonGreys = new List<GameObject>() { goButtonGrey8, goButtonGrey7, goButtonGrey6, goButtonGrey5, goButtonGrey4, goButtonGrey3, goButtonGrey2, goButtonGrey1 };//传参是倒序,使用清单的时候是正序

            List<GameObject> goDropItems = new List<GameObject>();
            // One DropItem is created per button and parented to that button's parent, so
            // goDropItems[i] sits beside goButtons[i] and shares its id in the loop below.
            foreach (var button in goButtons)
            {
                var dropItem = MainGameGUIBehaviour.Instance.InstantiateGUIElement("DropItem");
                dropItem.SetActive(true);
                CommonUtils.SetParent(dropItem, button.transform.parent);
                goDropItems.Add(dropItem);
            }

            // The loop indexes the eight-entry lists by itemIds position, so more than eight ids
            // would run past the end. Dictionary.Add throws on a duplicate id or a repeated
            // button.
            OlympusDebug.Assert(itemIds != null && itemIds.Count == 8);
            this.buttonMappingItem = new Dictionary<GameObject, int>();
            this.itemMappingButton = new Dictionary<int, GameObject>();
            this.itemMappingGo = new Dictionary<int, GameObject>();
            this.itemMappingButtonGrey = new Dictionary<int, GameObject>();
            hallowEffectResources = new List<EffectResource>();
            for (int i = 0; i < itemIds.Count; i++)
            {
                buttonMappingItem.Add(goButtons[i], itemIds[i]);
                itemMappingButton.Add(itemIds[i], goButtons[i]);
                itemMappingButtonGrey.Add(itemIds[i], goButtonGreys[i]);
                itemMappingGo.Add(itemIds[i], goDropItems[i]);
            }

            goEffectGoldDisperse.SetActive(false);


            //绑定商城内容
            if (normalShopPanel == null)
            {
                normalShopPanel = goShop.AddComponent<NormalShopPanel>();
            }
            normalShopPanel.gameObject.SetActive(true);
        }

        /// <summary>
        /// The first redraw uses whatever data the character already holds. When the server
        /// answers, OnExchangeInfoUpdated fires and handleExchangeInfoUpdated draws again.
        /// </summary>
        public override void Init()
        {
            // 向服务器申请兑换信息
            NetworkCore.Instance.Send(RequestExchangeInfo.Build(ExchangeType.Money));


            var character = GameWorld.Instance.CurrentCharacter;
            character.OnExchangeInfoUpdated += handleExchangeInfoUpdated;
            Command.ExchangeMoneySucceed.OnExecute += handleExchangeMoneySucceed;
            character.OnItemExchangeSucceed += handleItemExchangeMoneySucceed;
            character.OnShopOpened += handleOnShopOpened;


            // 隐藏兑换结果界面
            goResult.SetActive(false);
            displayIndex = 0;

            // 更新界面
            redraw();

            // The collider is only toggled when the panel count is exactly 1, so panels opened on
            // top of another leave the scene state untouched.
            if (GUIManager.Instance.PanelCount == 1)
            {
                // 禁用场景中npc模型碰撞体
                enableNpcModelCollider(false);
            }
        }

        /// <summary>
        /// Must unsubscribe every handler that Init subscribed; otherwise the character and the
        /// command would keep calling into a disposed panel.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            releaseHallowPowerEffects();

            if (GUIManager.Instance.PanelCount == 1)
            {
                // 启用场景中npc模型碰撞体
                enableNpcModelCollider(true);
            }

            var character = GameWorld.Instance.CurrentCharacter;
            character.OnExchangeInfoUpdated -= handleExchangeInfoUpdated;
            Command.ExchangeMoneySucceed.OnExecute -= handleExchangeMoneySucceed;
            character.OnItemExchangeSucceed -= handleItemExchangeMoneySucceed;
            character.OnShopOpened -= handleOnShopOpened;
        }

        /// <summary>
        /// Values not defined in Tab are ignored; for example, 2 selects Exchange and 5 does
        /// nothing. No redraw happens here, so the new tab appears on the next Init or Refresh.
        /// </summary>
        public override void SetGUITab(int guiTabIndex)
        {
            if (!Enum.IsDefined(typeof(Tab), guiTabIndex))
            {
                return;
            }

            currentTab = (Tab)guiTabIndex;
        }

        public override void Refresh()
        {
            redraw();
        }



        public void OnClickCloseButton()
        {
            GUIManager.Instance.CloseGUI(GUIPanel.Exchange, true, false);
        }

        /// <summary>
        /// Checks run in order: remaining times first, then gems. With 10 gems and a cost of 20,
        /// the resource-acquire prompt opens and nothing is sent. With zero times left, only the
        /// notice shows, whatever the gem balance.
        /// </summary>
        public void OnClickExchangeButton()
        {
            var character = GameWorld.Instance.CurrentCharacter;
            if (character.ExchangeMoneyRemainTimes <= 0)
            {
                NotifyCore.DisplayTextNotify("■ 今日兑换次数全用完啦 ■\n提升VIP等级可增加兑换次数呦");
                return;
            }

            if (character.Gem < character.ExchangeMoneyCostGem)
            {
                GUIHelper.ResourceAcquireAppear(Resource.Gem);
                return;
            }
            costGem = character.ExchangeMoneyCostGem;
            NetworkCore.Instance.Send(Exchange.Build(ExchangeType.Money));
        }

        public void OnClickContinuousExchangeButton()
        {
        }

        /// <summary>
        /// The early return skips a redraw when the already-selected tab is clicked again.
        /// </summary>
        private void onClickTabItemExchange()
        {
            if (currentTab == Tab.ItemExchange)
            {
                return;
            }
            currentTab = Tab.ItemExchange;

            this.redraw();
        }

        private void onClickTabExchange()
        {
            if (currentTab == Tab.Exchange)
            {
                return;
            }
            currentTab = Tab.Exchange;

            this.redraw();
        }

        /// <summary>
        /// The first visit marks the shop as opened, so the next redrawUpgradeTips stops showing
        /// the shop tip.
        /// </summary>
        private void onClickTabShop()
        {
            if (currentTab == Tab.Shop)
            {
                return;
            }
            currentTab = Tab.Shop;

            var character = GameWorld.Instance.CurrentCharacter;
            if (!character.HasShopOpened)
            {
                character.SetShopHasOpened();
            }

            this.redraw();
        }

        /// <summary>
        /// The sender is a child of the mapped button, hence the parent lookup. Only a local check
        /// for at least one item happens here; the server reply triggers
        /// handleItemExchangeMoneySucceed.
        /// </summary>
        private void onClickItemExchange(GameObject sender)
        {
            var go = sender.transform.parent.gameObject;
            var character = GameWorld.Instance.CurrentCharacter;
            if (!buttonMappingItem.ContainsKey(go))
            {
                return;
            }

            int itemId = buttonMappingItem[go];
            if (!character.HasEnoughItem(itemId, 1))
            {
                NotifyCore.DisplayTextNotify(string.Format("{0}不足", ItemCore.Instance.GetItemName(itemId)));
                return;
            }

            NetworkCore.Instance.Send(ItemExchange.Build(itemId));
        }

        /// <summary>
        /// money is the amount gained and doubleTimes is the multiplier shown on the new record
        /// row.
        /// </summary>
        private void handleExchangeMoneySucceed(int money, int doubleTimes)
        {
            GUIHelper.ShowMultipleEffect(goEffectGoldDisperse);

            goResult.SetActive(true);
            redrawNewRecord(money, doubleTimes);
        }

        /// <summary>
        /// There are two modes. While rows remain, the row at displayIndex is filled and rows up to
        /// it are shown. Once all rows are used, texts shift up one row and the last row takes the
        /// new entry. With 3 rows, the first three successes fill rows 0, 1 and 2. On the fourth,
        /// row 0 gets row 1's text, row 1 gets row 2's text, row 2 gets the new values, and
        /// displayIndex stays at 3.
        /// </summary>
        private void redrawNewRecord(int money, int doubleTimes)
        {
            if (displayIndex >= goRecords.Count)
            {
                for (int i = 0; i < goRecords.Count - 1; i++)
                {
                    goRecords[i].transform.Find("Label_Gem_Cost").gameObject.GetComponent<UILabel>().text = goRecords[i + 1].transform.Find("Label_Gem_Cost").gameObject.GetComponent<UILabel>().text;
                    goRecords[i].transform.Find("Label_Double").gameObject.GetComponent<UILabel>().text = goRecords[i + 1].transform.Find("Label_Double").gameObject.GetComponent<UILabel>().text;
                    goRecords[i].transform.Find("Label_Money_Gain").gameObject.GetComponent<UILabel>().text = goRecords[i + 1].transform.Find("Label_Money_Gain").gameObject.GetComponent<UILabel>().text;
                    goRecords[i].SetActive(true);
                }

                goRecords[goRecords.Count - 1].transform.Find("Label_Gem_Cost").gameObject.GetComponent<UILabel>().text = costGem.ToString();
                goRecords[goRecords.Count - 1].transform.Find("Label_Money_Gain").gameObject.GetComponent<UILabel>().text = money.ToString();
                // A multiplier of 1 or less leaves the label empty; 3 shows the critical text with
                // 3.
                goRecords[goRecords.Count - 1].transform.Find("Label_Double").gameObject.GetComponent<UILabel>().text = doubleTimes <= 1 ? string.Empty : string.Format("暴击 X {0}", doubleTimes);
                goRecords[goRecords.Count - 1].SetActive(true);
                return;
            }

            for (int i = 0; i < goRecords.Count; i++)
            {
                // Rows past the one being filled stay hidden, so after two successes only rows 0
                // and 1 are visible.
                goRecords[i].SetActive(displayIndex >= i);
                if (displayIndex == i)
                {
                    goRecords[i].transform.Find("Label_Gem_Cost").gameObject.GetComponent<UILabel>().text = costGem.ToString();
                    goRecords[i].transform.Find("Label_Money_Gain").gameObject.GetComponent<UILabel>().text = money.ToString();
                    goRecords[i].transform.Find("Label_Double").gameObject.GetComponent<UILabel>().text = doubleTimes <= 1 ? string.Empty : string.Format("暴击 X {0}", doubleTimes);
                }
            }

            displayIndex += 1;
        }

        /// <summary>
        /// Redraws the whole panel so item counts and the grey or normal buttons match the new
        /// inventory.
        /// </summary>
        private void handleItemExchangeMoneySucceed(int money)
        {
            NotifyCore.DisplayTextNotify(string.Format("获得金钱:{0}", money));
            GUIHelper.ShowMultipleEffect(goEffectGoldDisperse);
            redraw();
        }

        private void handleExchangeInfoUpdated()
        {
            redraw();
        }

        /// <summary>
        /// goShopLow is set before dispatch, so it tracks the unlock state on every tab.
        /// </summary>
        private void redraw()
        {
            goShopLow.SetActive(ModuleUnlockCore.Instance.IsModuleUnlocked("Shop"));

            switch (currentTab)
            {
                case Tab.Exchange:
                    redrawGemExchangeMoney();

                    break;
                case Tab.ItemExchange:
                    redrawItemExchangeMoney();

                    break;

                case Tab.Shop:

                    redrawShopExchange();

                    break;
            }
        }

        /// <summary>
        /// The gem tab leaves goResult and displayIndex alone, so exchange records persist while it
        /// stays selected.
        /// </summary>
        private void redrawGemExchangeMoney()
        {
            goGemTab.SetActive(true);
            goGem.SetActive(true);
            goItem.SetActive(false);
            goItemTab.SetActive(false);

            normalShopPanel.Dispose();
            goShop.SetActive(false);
            goShopTab.SetActive(false);

            var character = GameWorld.Instance.CurrentCharacter;

            labelRemainGem.text = string.Format("(现有{0})", character.Gem.ToString());

            labelCostGem.text = character.ExchangeMoneyCostGem.ToString();
            labelGainedMoney.text = character.ExchangeMoneyGained.ToString();
            labelRemainExchangeTimes.text = character.ExchangeMoneyRemainTimes.ToString();
            // Re-aligns the cost label's parent after its text changes.
            labelCostGem.transform.parent.gameObject.GetComponent<ResourceAlignment>().Reposition();

            // A cost of 0 or below counts as free and swaps the button caption from LabelNotFree
            // to LabelFree.
            var free = character.ExchangeMoneyCostGem <= 0;
            //按钮特殊处理
            goLabelFree.SetActive(free);
            goLabelNotFree.SetActive(!free);

            redrawUpgradeTips();
        }

        /// <summary>
        /// Leaving for this tab hides the results and resets displayIndex, so the next gem exchange
        /// starts filling at row 0 again.
        /// </summary>
        private void redrawItemExchangeMoney()
        {
            goGemTab.SetActive(false);
            goGem.SetActive(false);
            goItem.SetActive(true);
            goItemTab.SetActive(true);

            normalShopPanel.Dispose();
            goShop.SetActive(false);
            goShopTab.SetActive(false);
            goResult.SetActive(false);

            displayIndex = 0;

            var character = GameWorld.Instance.CurrentCharacter;

            // A count of 0 shows the grey button and hides the normal one; any positive count does
            // the opposite.
            foreach (int itemId in itemMappingGo.Keys)
            {
                int count = character.GetItemCount(itemId);
                GameObject go = itemMappingGo[itemId];
                redrawExchangeItem(go, itemId, count);

                // Ids without both a normal and a grey button still get their drop item redrawn,
                // but their buttons are skipped.
                if (!itemMappingButton.ContainsKey(itemId) || !itemMappingButtonGrey.ContainsKey(itemId)) continue;
                itemMappingButton[itemId].SetActive(count > 0);
                itemMappingButtonGrey[itemId].SetActive(count <= 0);
            }

            redrawUpgradeTips();
        }

        /// <summary>
        /// When the shop is locked, only the notice shows and the method returns. No objects are
        /// switched, although currentTab is already Shop.
        /// </summary>
        private void redrawShopExchange()
        {
            //被unlocktable隐藏后还是会向服务器请求，弹locktip
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Shop"))
            {
                NotifyCore.DisplayTextNotify("■ 商店未开启 ■");
                return;
            }
            goGemTab.SetActive(false);
            goGem.SetActive(false);
            goItem.SetActive(false);
            goItemTab.SetActive(false);

            goShop.SetActive(true);
            normalShopPanel.Init();
            goShopTab.SetActive(true);

            goResult.SetActive(false);

            displayIndex = 0;
            redrawUpgradeTips();
        }

        private void redrawExchangeItem(GameObject dropItem, int itemId, int itemCount)
        {
            UIDropItem.RedrawDropItem(dropItem, itemId, itemCount);
        }

        /// <summary>
        /// The exchange tip shows when the formula gives a cost of 0 or less for
        /// VipExchangeMoneyTimes. The item tip shows when any ExchangeMoney-type item is held. For
        /// example, on the ItemExchange tab with one such item and a free exchange, the selected
        /// item tip and the plain exchange tip are on, and the rest stay off.
        /// </summary>
        private void redrawUpgradeTips()
        {
            bool enableExchange = false;
            bool enableItemExchange = false;

            var character = GameWorld.Instance.CurrentCharacter;

            // The free check comes from Formulas, not from character.ExchangeMoneyCostGem, which
            // the gem tab's own labels use.
            enableExchange = Formulas.CalcCurrentExchangeMoneyCost(character.VipExchangeMoneyTimes) <= 0;

            // 计算是否有足够的表示上限为1的道具
            List<int> itemList = ItemCore.Instance.GetItemIdsFromType(ItemType.ExchangeMoney);

            foreach (int itemId in itemList)
            {
                if (character.HasEnoughItem(itemId, 1))
                {
                    enableItemExchange = true;
                    break;
                }
            }

            if (currentTab == Tab.Exchange)
            {
                goSelExchangeUpgradeTips.SetActive(enableExchange);
                goExchangeUpgradeTips.SetActive(false);
                goSelItemExchangeUpgradeTips.SetActive(false);
                goItemExchangeUpgradeTips.SetActive(enableItemExchange);
                goSelShopUpgradeTips.SetActive(false);
                goShopUpgradeTips.SetActive(!character.HasShopOpened);
            }
            else if (currentTab == Tab.ItemExchange)
            {
                goSelExchangeUpgradeTips.SetActive(false);
                goExchangeUpgradeTips.SetActive(enableExchange);
                goSelItemExchangeUpgradeTips.SetActive(enableItemExchange);
                goItemExchangeUpgradeTips.SetActive(false);
                goSelShopUpgradeTips.SetActive(false);
                goShopUpgradeTips.SetActive(!character.HasShopOpened);
            }
            else
            {
                goSelExchangeUpgradeTips.SetActive(false);
                goExchangeUpgradeTips.SetActive(enableExchange);
                goSelItemExchangeUpgradeTips.SetActive(false);
                goItemExchangeUpgradeTips.SetActive(enableItemExchange);
                goSelShopUpgradeTips.SetActive(!character.HasShopOpened);
                goShopUpgradeTips.SetActive(false);
            }
        }


        /// <summary>
        /// Clones goEffect under the same parent with the same local position, rotation and scale,
        /// then records the clone in effectCollection for the caller to manage. Only the first
        /// particle system found is stopped, cleared and replayed, so it restarts from the
        /// beginning.
        /// </summary>
        private void displayGoldDisperseEffect(GameObject goEffect,
                                               List<GameObject> effectCollection,
                                               AnimationTriggerDelegate animDelegate)
        {
            GameObject instance = UnityEngine.Object.Instantiate(goEffect) as GameObject;

            instance.transform.parent = goEffect.transform.parent;
            instance.transform.localPosition = goEffect.transform.localPosition;
            instance.transform.localRotation = goEffect.transform.localRotation;
            instance.transform.localScale = goEffect.transform.localScale;

            effectCollection.Add(instance);

            instance.SetActive(true);
            instance.animation.Play();

            // 重新播放特效
            ParticleSystem[] pss = instance.GetComponentsInChildren<ParticleSystem>(true);
            // Both asserts run before pss[0] and ps are used, so an effect with no particle system
            // is reported first.
            OlympusDebug.Assert(pss != null && pss.Length > 0);
            ParticleSystem ps = pss[0];
            OlympusDebug.Assert(ps != null);
            ps.Stop();
            ps.Clear();
            ps.Play();

            // 播放动画声音
            AudioSource audioSource = instance.GetComponent<AudioSource>();

            if (audioSource != null)
            {
                AudioPlayer.PlaySound(audioSource.clip);
            }

            // 增加动画完成事件代理
            AnimationListener listener = instance.GetComponent<AnimationListener>();

            if (listener == null)
            {
                listener = instance.AddComponent<AnimationListener>();
            }

            // The delegate is attached to the clone's AnimationListener, adding one if the clone
            // has none.
            listener.RegisterAnimationTriggerDelegate(animDelegate, false);
        }

        /// <summary>
        /// Only the tip markers change when the shop is first opened; the tab content is not
        /// redrawn.
        /// </summary>
        private void handleOnShopOpened()
        {
            redrawUpgradeTips();
        }

        // 释放道具魔化特效的资源
        private void releaseHallowPowerEffects()
        {
            foreach (var effectResource in hallowEffectResources)
            {
                effectResource.Release();
            }

            // Clearing after release means a second call finds an empty list and releases nothing
            // twice.
            hallowEffectResources.Clear();
        }

        // 启用或禁用NPC模型的碰撞体
        private void enableNpcModelCollider(bool enableCollider)
        {
            if (!GameStageManager.Instance.IsAtStage(StageTag.CityTown))
            {
                return;
            }

            CityTownStage stage = GameStageManager.Instance.CurrentStage as CityTownStage;
            GameObject scene = stage.Scene;

            CityTownSceneBehaviour behaviour = scene.GetComponent<CityTownSceneBehaviour>();
            behaviour.EnableExchangeNpcCollider(enableCollider);
        }
    }
}
