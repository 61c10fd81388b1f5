/*
 * Runs the modal VIP panel, which has two views switched by isPrivilege. The charge view shows
 * gems, VIP progress and a list of top-up items. The privilege view is a horizontally scrolled
 * strip of per-level perk cards. Awake creates every charge item and every perk card once, from
 * VipCore data. Init records the starting VIP level, draws, and subscribes to Character events,
 * and Dispose unsubscribes them. Perk-strip paging keeps selectLevel and the strip's SpringPanel
 * target in step: arrow clicks move both, and Update derives selectLevel back from the strip's
 * position while the spring is running.
 */
namespace SolriVio.Client.Olympus
{
    using System.Collections.Generic;
    using System.Linq;
    using SolriVio.Base;
    using SolriVio.Client;
    using SolriVio.Client.Config;
    using UnityEngine;
    using Vector3 = UnityEngine.Vector3;

    /// <summary>
    /// The perk strip is goGrid inside goTitle. goTitle carries the UIPanel and the SpringPanel
    /// that scroll it by whole cellWidth steps.
    /// </summary>
    public class VIPPanelGUIBehaviour : ModalGUIBehaviour
    {
        #region MemberVar
        private SmoothFillSprite progressVip;
        private UILabel labelVipLevel;
        private UILabel labelVipProgress;
        private UILabel labelGem;
        private UILabel labelRemainGem;
        private UILabel labelVipNext;

        /// <summary>
        /// Maps each instantiated charge item to what it sells, so redrawChargeItems can refill
        /// every item from its entry.
        /// </summary>
        private Dictionary<GameObject, VipChargeInfo> item2BuyInfos;

        private GameObject goChargeTab;
        private GameObject goPrivilegeTab;

        private Tab tab;
        /// <summary>
        /// Holds false for the charge view and true for the privilege view, and it selects which
        /// path redraw takes.
        /// </summary>
        private bool isPrivilege;

        private GameObject goCharge;
        private GameObject goPrivilege;

        /// <summary>
        /// currentLevel is the VIP level last seen by this panel, used to detect a level-up when
        /// saved gems change. selectLevel is the 1-based perk card centred in the strip.
        /// </summary>
        private int currentLevel;
        private int selectLevel;

        private GameObject goVipLevelUp;
        private UILabel labelVipLeft;
        private UILabel labelVipRight;
        private UILabel labelVipListLevelup;

        private GameObject goLeft;
        private GameObject goRight;
        private GameObject goSpriteCharge;
        private GameObject goSpritePrivilege;

        private GameObject goVipTemplete;
        private GameObject goGrid;
        private GameObject goTitle;
        private GameObject goLabelCost;
        private GameObject goResCost;

        /// <summary>
        /// Width of one perk card, read from the grid. Strip offsets, paging steps and selectLevel
        /// all convert through it.
        /// </summary>
        private float cellWidth;

        #endregion

        #region Unity Methods
        private void Awake()
        {
            this.item2BuyInfos = new Dictionary<GameObject, VipChargeInfo>();

            GameObjectRef refer = base.gameObject.GetComponent<GameObjectRef>();
            this.labelVipProgress = refer["LabelVipProgress"].GetComponent<UILabel>();
            this.progressVip = refer["VipProgress"].GetComponent<SmoothFillSprite>();
            this.labelVipLevel = refer["Label_VIP_Level"].GetComponent<UILabel>();
            this.labelGem = refer["Label_Gem"].GetComponent<UILabel>();
            this.labelRemainGem = refer["Label_Resource"].GetComponent<UILabel>();
            this.labelVipNext = refer["Label_Resource_Remain"].GetComponent<UILabel>();
            this.goLabelCost = refer["Label_Cost"];
            this.goResCost = refer["Res_Cost"];

            this.goChargeTab = refer["ChargeTab"];
            this.goPrivilegeTab = refer["PrivilegeTab"];

            GameObject goItem = refer["Item_Template"];
            goItem.SetActive(false);
            UIGridEx grid = goItem.transform.parent.GetComponent<UIGridEx>();

            // Creates one more item than there are charge IDs, because item 0 is the VIP card and
            // items 1 and up map to ChargeIDs[i - 1].
            var total = VipCore.Instance.ChargeIDs.Count + 1; 
            for (int i = 0; i < total; i++)
            {
                GameObject item = Instantiate(goItem) as GameObject;
                item.name = string.Format("Item{0}", i);
                CommonUtils.SetParent(item, goItem.transform.parent);
                item.SetActive(true);

                VipChargeInfo info;
                if (i == 0)
                {
                    // Type is left unset here and defaults to VipCard, the first enum member.
                    // Value holds a gem amount, whereas for Normal items it holds a charge ID.
                    info = new VipChargeInfo {Value = VipCore.Instance.GetVipCardChargeAmount()};
                    item2BuyInfos.Add(item, info);
                }
                else
                {
                    int id = VipCore.Instance.ChargeIDs[i - 1];
                    info = new VipChargeInfo {Type = VipChargeType.Normal, Value = id};
                    item2BuyInfos.Add(item, info);
                }
            }

            // Repositions the grid once, after all items exist, so it lays out the full set.
            grid.Reposition();
            this.tab = Tab.Charge;

            this.goCharge = refer["Charge"];
            this.goPrivilege = refer["Privilege"];
            this.goVipLevelUp = refer["VIPLevelup"];

            this.goSpriteCharge = refer["Sprite_Charge"];
            this.goSpritePrivilege = refer["Sprite_Privilege"];

            this.labelVipLeft = refer["Label_VIP_Level_Left"].GetComponent<UILabel>();
            this.labelVipRight = refer["Label_VIP_Level_Right"].GetComponent<UILabel>();
            this.goLeft = refer["Anchor_Left"];
            this.goRight = refer["Anchor_Right"];
            this.labelVipListLevelup = refer["Label_VIPList_LevelUp"].GetComponent<UILabel>();

            this.goVipTemplete = refer["VIPTemplete"];
            this.goGrid = refer["Grid"];
            this.goTitle = this.goGrid.transform.parent.gameObject;
            this.cellWidth = goGrid.GetComponent<UIGrid>().cellWidth;

            // Builds one perk card per VIP level from 1 to MaxVipLevel. Card n sits at grid
            // position n - 1, which the offset maths in setDefaultPage and Update depend on.
            for (int i = 1; i <= VipCore.Instance.MaxVipLevel; i++)
            {
                GameObject goCell = Instantiate(this.goVipTemplete) as GameObject;
                goCell.transform.parent = goGrid.transform;
                goCell.transform.localScale = Vector3.one;
                // Zero-pads levels below 10, for example Vip03 and Vip12, so sorting by name keeps
                // level order up to 99.
                goCell.name = string.Format("Vip{0}", i < 10 ? "0" + i : i.ToString());
                goCell.SetActive(true);

                GameObjectRef r = goCell.GetComponent<GameObjectRef>();
                UILabel level = r["Label_VIP_Level"].GetComponent<UILabel>();
                UILabel lv = r["Label_VIPList"].GetComponent<UILabel>();
                level.text = i.ToString();
                lv.text = getVipPriviligeDes(i);
            }

            this.goSpriteCharge.SetActive(true);
            this.goSpritePrivilege.SetActive(false);
            this.goCharge.SetActive(true);
            this.goPrivilege.SetActive(false);
        }

        /// <summary>
        /// Runs only while the SpringPanel is moving, and tracks which card is centred so the arrow
        /// labels follow a drag or an animated slide.
        /// </summary>
        private void Update()
        {
            SpringPanel panel = this.goTitle.GetComponent<SpringPanel>();
            if (!panel.enabled)
            {
                return;
            }
            // A position right of zero is past the first card, and selectLevel is set to 0, which
            // redrawPrivilegeInfo treats like level 1 and so hides the left arrow.
            if (this.goTitle.transform.localPosition.x > 0)
            {
                this.selectLevel = 0;
            }
            else
            {
                float offsetX = System.Math.Abs(this.goTitle.transform.localPosition.x);
                // Converts the scroll offset into a card number. For example, x = -2.4 cellWidth
                // gives Round(2.4) = 2, so level 3. Math.Round rounds a .5 ratio to the even
                // integer.
                this.selectLevel = (int)System.Math.Round(offsetX / this.cellWidth) + 1;
            }

            redrawPrivilegeInfo();
        }
        #endregion

        #region Virtual and Abstarct Methods
        public override void Init()
        {
            Character ch = GameWorld.Instance.CurrentCharacter;
            this.currentLevel = ch.VipLevel;

            // A character at VIP 0 still opens the perk strip on level 1, because no card exists
            // for level 0.
            this.selectLevel = ch.VipLevel == 0 ? 1 : ch.VipLevel;
            this.isPrivilege = false;

            this.goVipLevelUp.SetActive(false);

            // currentLevel is captured before subscribing, so handleOnTotalSavedGemChanged can
            // compare against the level the panel opened with.
            this.redraw();
            ch.OnVipDataRefreshed += handleOnVipDataRefreshed;
            ch.OnVipDataRecovered += handleOnVipDataRecovered;
            ch.OnTotalSavedGemChanged += handleOnTotalSavedGemChanged;
            ch.OnGemChanged += handleOnGemChanged;
        }

        /// <summary>
        /// Removes the four handlers added in Init from the current character.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Character ch = GameWorld.Instance.CurrentCharacter;
            ch.OnVipDataRefreshed -= handleOnVipDataRefreshed;
            ch.OnVipDataRecovered -= handleOnVipDataRecovered;
            ch.OnTotalSavedGemChanged -= handleOnTotalSavedGemChanged;
            ch.OnGemChanged -= handleOnGemChanged;

            // Clears any UICenterOnChild finish callback on the grid, so it is not invoked after
            // the panel is closed.
            var centerOnChild = goGrid.GetComponent<UICenterOnChild>();
            if (centerOnChild != null)
                centerOnChild.onFinished = null;
        }
        #endregion

        #region Button Reaction
        /// <summary>
        /// Charge items are not wired to a purchase here. A click only shows a text notice.
        /// </summary>
        private void onClickBuyButton(GameObject sender)
        {
            NotifyCore.DisplayTextNotify("功能尚未开启，敬请期待");
        }

        private void OnClickCloseButton()
        {
            GUIManager.Instance.CloseGUI(GUIPanel.VIP, true, false);
        }


        /// <summary>
        /// Steps one card left by raising the spring target by one cellWidth and enabling it. No
        /// bound is checked here, but redrawPrivilegeInfo hides the left arrow at level 1.
        /// </summary>
        private void OnClickLeft()
        {
            this.selectLevel--;
            redrawPrivilegeInfo();

            SpringPanel panel = this.goTitle.GetComponent<SpringPanel>();
            panel.target.x += this.cellWidth;
            panel.enabled = true;
        }

        /// <summary>
        /// Mirror of OnClickLeft. The right arrow is hidden at MaxVipLevel, which keeps selectLevel
        /// in range.
        /// </summary>
        private void OnClickRight()
        {
            this.selectLevel++;
            redrawPrivilegeInfo();

            SpringPanel panel = this.goTitle.GetComponent<SpringPanel>();
            panel.target.x -= this.cellWidth;
            panel.enabled = true;
        }

        /// <summary>
        /// Flips between the charge and privilege views. It resets selectLevel to the character's
        /// level, at least 1, so the privilege view opens on the current level's card.
        /// </summary>
        private void OnClickSwitch()
        {
            this.isPrivilege = !this.isPrivilege;

            Character ch = GameWorld.Instance.CurrentCharacter;
            this.selectLevel = ch.VipLevel == 0 ? 1 : ch.VipLevel;

            this.redraw();
        }

        private void OnClickCloseLevelUp()
        {
            this.goVipLevelUp.SetActive(false);
        }

        #endregion

        #region InnerClass
        private enum Tab
        {
            Charge,
            Privilege,
        }

        private enum VipChargeType
        {
            VipCard,
            Normal,
        }

        /// <summary>
        /// Value is a gem amount for VipCard and a charge ID for Normal, and redrawChargeItem reads
        /// it according to Type.
        /// </summary>
        private struct VipChargeInfo
        {
            public VipChargeType Type;
            public int Value;
        }
        #endregion

        #region Private Methods
        private void redraw()
        {
            // isPrivilege is false for the top-up view and true for the perk view.
            if (!this.isPrivilege)
            {
                this.redrawCharge();
            }
            else
            {
                this.redrawPrivilige();
            }
        }

        /// <summary>
        /// The switch sprites show the other view's sprite: in the charge view goSpritePrivilege is
        /// visible, and the reverse holds in redrawPrivilige.
        /// </summary>
        private void redrawCharge()
        {
            this.goSpriteCharge.SetActive(false);
            this.goSpritePrivilege.SetActive(true);
            this.goCharge.SetActive(true);
            this.goPrivilege.SetActive(false);
            this.redrawBaseInfo();
            this.redrawVipInfo();
            this.redrawChargeItems();
        }

        /// <summary>
        /// Draws the arrows for selectLevel first, then snaps the strip to that card without
        /// animation.
        /// </summary>
        private void redrawPrivilige()
        {
            this.goSpriteCharge.SetActive(true);
            this.goSpritePrivilege.SetActive(false);
            this.goCharge.SetActive(false);
            this.goPrivilege.SetActive(true);

            this.redrawPrivilegeInfo();
            setDefaultPage();
        }

        private void redrawBaseInfo()
        {
            Character ch = GameWorld.Instance.CurrentCharacter;
            this.labelGem.text = string.Format("{0}", ch.Gem);
        }

        /// <summary>
        /// Progress is measured against the minimum gem total for the next level.
        /// </summary>
        private void redrawVipInfo()
        {
            Character ch = GameWorld.Instance.CurrentCharacter;
            this.labelVipLevel.text = string.Format("{0}", ch.VipLevel);

            int saveGem = ch.TotalSavedGem;
            int minGem = VipCore.Instance.GetVipUpLevelGemMin(ch.VipLevel + 1);

            // 达到上限
            if (minGem == -1)
            {
                this.goLabelCost.SetActive(false);
                this.goResCost.SetActive(false);

                // With no next level, the progress label shows Max and the bar is set to 1.
                this.labelVipProgress.text = "Max";
                this.progressVip.SetValue(1);
                this.labelRemainGem.text = string.Empty;
                this.labelVipNext.text = "VIP等级达到上限";
                return;
            }

            this.goLabelCost.SetActive(true);
            this.goResCost.SetActive(true);

            this.labelVipProgress.text = string.Format("{0}/{1}", saveGem, minGem);
            // The value adds the fraction of the next threshold to VipLevel - 1. For example, at
            // VIP 2 with 50 of 200 saved gems it is 0.25 + 1 = 1.25.
            this.progressVip.SetValue((float)saveGem / minGem + (ch.VipLevel - 1));
            // Remaining gems to the next level, for example 200 - 50 = 150.
            this.labelRemainGem.text = string.Format("{0}", VipCore.Instance.GetVipUpLevelGemMin(ch.VipLevel + 1) - ch.TotalSavedGem);
            this.labelVipNext.text = string.Format("即可成为VIP{0}", ch.VipLevel + 1);

            // The parent's ResourceAlignment is repositioned after the label changes, so the
            // layout follows the new text.
            GameObject goHome = this.labelRemainGem.transform.parent.gameObject;
            ResourceAlignment aligment =
                goHome.GetComponent<ResourceAlignment>();

            aligment.Reposition();
        }

        private void redrawTab()
        {
            if (this.tab == Tab.Charge)
            {
                this.goChargeTab.SetActive(true);
                this.goPrivilegeTab.SetActive(false);
            }
            else
            {
                this.goChargeTab.SetActive(false);
                this.goPrivilegeTab.SetActive(true);
            }
        }

        private void redrawChargeItems()
        {
            foreach (var kvp in this.item2BuyInfos)
            {
                redrawChargeItem(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Fills one charge item's sprite, name, description, price and badge from its
        /// VipChargeInfo. The sprite is always the gem icon.
        /// </summary>
        private void redrawChargeItem(GameObject go, VipChargeInfo info)
        {
            Character ch = GameWorld.Instance.CurrentCharacter;

            GameObjectRef r = go.GetComponent<GameObjectRef>();
            UISprite sprite = r["ItemSprite"].GetComponent<UISprite>();
            UILabel lablName = r["MatName"].GetComponent<UILabel>();
            GameObject goSuperscript = r["Superscript"];
            UILabel lablContain = r["Label"].GetComponent<UILabel>();
            UILabel lablRmb = r["Rmb"].GetComponent<UILabel>();

            sprite.spriteName = "Reward_Gem";

            int gem;
            int present;
            string name;
            string desc;
            bool isFirstCharge;

            if (info.Type == VipChargeType.VipCard)
            {
                gem = info.Value;
                present = VipCore.Instance.GetVipCardPresentAmount();
                name = VipCore.Instance.GetVipCardName();
                desc = VipCore.Instance.GetVipCardDesc();
                isFirstCharge = true; // 月卡默认为首充角标
            }
            else
            {
                var firstChargeValues = GameWorld.Instance.CurrentCharacter.FirstCharges;
                // At first, isFirstCharge means this charge ID is not yet in the character's
                // FirstCharges. That choice picks the first-charge bonus over the normal bonus.
                isFirstCharge = !firstChargeValues.Contains(info.Value);
                gem = VipCore.Instance.GetChargeAmount(info.Value);
                present = !isFirstCharge ? VipCore.Instance.GetChargePresent(info.Value) : VipCore.Instance.GetFirstChargePresent(info.Value);
                name = string.Format("充值 {0}钻石", gem);
                // The description stays empty when there is no bonus.
                desc = present == 0 ? string.Empty : string.Format("另赠 {0}钻石", present);

                ChargeRecommendType type = VipCore.Instance.GetChargeRecommendType(info.Value);
                // isFirstCharge is reused to mean "show the badge". Always types always show it,
                // and FirstCharge types show it only while this ID is still uncharged. For
                // example, a FirstCharge item already in FirstCharges gets no badge.
                isFirstCharge = type == ChargeRecommendType.Always || (type == ChargeRecommendType.FirstCharge && isFirstCharge);
            }

            // The price is derived from the gem amount through Formulas.CalcChargePrice, not from
            // a stored price.
            int rmb = Formulas.CalcChargePrice(gem);
            lablRmb.text = string.Format("{0} 元", rmb);
            lablName.text = name;
            lablContain.text = desc;
            goSuperscript.SetActive(isFirstCharge);
        }

        /// <summary>
        /// Shows an arrow, labelled with the neighbouring level, only when a card exists on that
        /// side. The left arrow is hidden at level 1 or below and the right arrow at MaxVipLevel or
        /// above.
        /// </summary>
        private void redrawPrivilegeInfo()
        {
            if (this.selectLevel <= 1)
            {
                this.goLeft.SetActive(false);
            }
            else
            {
                this.goLeft.SetActive(true);
                this.labelVipLeft.text = (this.selectLevel - 1).ToString();
            }

            if (this.selectLevel >= VipCore.Instance.MaxVipLevel)
            {
                this.goRight.SetActive(false);
            }
            else
            {
                this.goRight.SetActive(true);
                this.labelVipRight.text = (this.selectLevel + 1).ToString();
            }
        }

        /// <summary>
        /// Shows the level-up popup with the perk text for the character's new level.
        /// </summary>
        private void redrawLevelUp()
        {
            Character ch = GameWorld.Instance.CurrentCharacter;
            this.labelVipListLevelup.text = this.getVipPriviligeDes(ch.VipLevel);
            this.goVipLevelUp.SetActive(true);
        }
        #endregion

        #region Event
        /// <summary>
        /// SmoothFill is turned on before the redraw, so the bar animates to its new value.
        /// </summary>
        private void handleOnTotalSavedGemChanged()
        {
            this.progressVip.SmoothFill = true;
            this.redraw();

            Character ch = GameWorld.Instance.CurrentCharacter;
            // A level above the remembered one means this top-up crossed a threshold, so the
            // level-up popup shows instead of the plain success notice.
            if (this.currentLevel < ch.VipLevel)
            {
                this.redrawLevelUp();
            }
            else
            {
                NotifyCore.DisplayTextNotify("充值成功");
            }

            // Stores the new level so the next gem change compares against it.
            this.currentLevel = ch.VipLevel;
        }

        private void handleOnGemChanged()
        {
            this.redrawBaseInfo();
        }

        /// <summary>
        /// Follows the same steps as handleOnTotalSavedGemChanged: animated redraw, then a level-up
        /// popup or success notice, then currentLevel is updated.
        /// </summary>
        private void handleOnVipCardUsed()
        {
            this.progressVip.SmoothFill = true;
            this.redraw();

            Character ch = GameWorld.Instance.CurrentCharacter;
            if (this.currentLevel < ch.VipLevel)
            {
                this.redrawLevelUp();
            }
            else
            {
                NotifyCore.DisplayTextNotify("充值成功");
            }

            this.currentLevel = ch.VipLevel;
        }

        /// <summary>
        /// Recovered or refreshed VIP data gets an animated redraw of the current view, but no
        /// popup.
        /// </summary>
        private void handleOnVipDataRecovered()
        {
            this.progressVip.SmoothFill = true;
            this.redraw();
        }

        private void handleOnVipDataRefreshed()
        {
            this.progressVip.SmoothFill = true;
            this.redraw();
        }

        #endregion

        #region  Vip特权描述
        /// <summary>
        /// Builds the perk text for one level. It starts with the gem threshold, then for levels
        /// above 1 a line saying the previous level's perks are inherited. Each counted perk
        /// follows only when it is new or larger than at the level before, and unlocked features
        /// are listed last.
        /// </summary>
        private string getVipPriviligeDes(int lv)
        {
            string str = string.Empty;
            // 默认显示充值金额
            int chargeGem = VipCore.Instance.GetVipUpLevelGemMin(lv);
            str += string.Format("累计充值{0}钻石即可享受该特权", chargeGem);
            str += "\n";

            if (lv > 1)
            {
                str += string.Format("继承VIP{0}所有特权", lv - 1);
                str += "\n";
            }

            int times;

            times = VipCore.Instance.GetExchangeMoneyTimes(lv);
            if (times != 0)
            {
                // A counter line appears only if it is nonzero and is either at level 1 or higher
                // than at lv - 1. For example, 2 exchanges at both VIP 1 and VIP 2 shows the line
                // on VIP 1 only.
                if (lv == 1 || (lv > 1 && times > VipCore.Instance.GetExchangeMoneyTimes(lv - 1)))
                {
                    str += string.Format("每日可用钻石兑换金币{0}次", times);
                    str += "\n";
                }
            }

            times = VipCore.Instance.GetVitalityBuyTimes(lv);
            if (times != 0)
            {
                if (lv == 1 || (lv > 1 && times > VipCore.Instance.GetVitalityBuyTimes(lv - 1)))
                {
                    str += string.Format("每日可购买体力{0}次", times);
                    str += "\n";
                }
            }

            times = VipCore.Instance.GetArenaBuyChallengeTimes(lv);
            if (times != 0)
            {
                if (lv == 1 || (lv > 1 && times > VipCore.Instance.GetArenaBuyChallengeTimes(lv - 1)))
                {
                    str += string.Format("每日可购买竞技场挑战次数{0}次", times);
                    str += "\n";
                }
            }

            times = VipCore.Instance.GetTrialSiteBuyChallengeTimes(lv);
            if (times != 0)
            {
                if (lv == 1 || (lv > 1 && times > VipCore.Instance.GetTrialSiteBuyChallengeTimes(lv - 1)))
                {
                    str += string.Format("每日可购买试炼场挑战次数{0}次", times);
                    str += "\n";
                }
            }

            times = VipCore.Instance.GetBuyDomonSoulTimes(lv);
            if (times != 0)
            {
                if (lv == 1 || (lv > 1 && times > VipCore.Instance.GetBuyDomonSoulTimes(lv - 1)))
                {
                    str += string.Format("每日最大购买聚魂次数{0}次", times);
                    str += "\n";
                }
            }

            times = VipCore.Instance.GetEliteResetTimes(lv);
            if (times != 0)
            {
                if (lv == 1 || (lv > 1 && times > VipCore.Instance.GetEliteResetTimes(lv - 1)))
                {
                    str += string.Format("精英副本每日可重置{0}次", times);
                    str += "\n";
                }
            }

            times = VipCore.Instance.GetExpeditionRewardTimes(lv);
            if (times != 0)
            {
                if (lv == 1 || (lv > 1 && times > VipCore.Instance.GetExpeditionRewardTimes(lv - 1)))
                {
                    str += string.Format("每日购买远征收获次数{0}次", times);
                    str += "\n";
                }
            }

            times = VipCore.Instance.GetShopResetTimes(lv);
            if (times != 0)
            {
                if (lv == 1 || (lv > 1 && times > VipCore.Instance.GetShopResetTimes(lv - 1)))
                {
                    // A shop-reset count of -1 is shown with a special word instead of the number.
                    if (times == -1)
                    {
                        str += string.Format("每日商店重置次数{0}次", "无限");
                    }
                    else
                    {
                        str += string.Format("每日商店重置次数{0}次", times);
                    }
                    
                    str += "\n";
                }
            }

            // Adds a feature-unlocked line for each recognised privilege key in the level's
            // config. Other keys add nothing.
            SolriVio.Client.Config.Vip vipconfig = VipCore.Instance.GetVipConfig(lv);
            if (vipconfig != null && vipconfig.Privileges != null)
            {
                foreach (string pri in vipconfig.Privileges)
                {
                    if (pri == "StrengthenOneKey")
                    {
                        str += string.Format("功能开启: {0}", "一键强化");
                        str += "\n";
                    }
                    else if (pri == "GoddessUpgradeOneKey")
                    {
                        str += string.Format("功能开启: {0}", "一键觉醒");
                        str += "\n";
                    }
                }
            }

            return str;
        }
        #endregion

        /// <summary>
        /// Jumps the strip straight to selectLevel, with no animation.
        /// </summary>
        private void setDefaultPage()
        {
            // Card n sits at (n - 1) cellWidth. For example, selectLevel 3 gives offsetX = 2
            // cellWidth and local x = -2 cellWidth.
            float offsetX = this.cellWidth * (this.selectLevel - 1);

            Vector3 pos = this.goTitle.transform.localPosition;
            pos.x = -offsetX;
            this.goTitle.transform.localPosition = pos;

            // The clip offset moves by the opposite amount to the position, so the clip region
            // stays over the same screen area while the content shifts.
            UIPanel panel = this.goTitle.GetComponent<UIPanel>();
            Vector2 clipPos = panel.clipOffset;
            clipPos.x = offsetX;
            panel.clipOffset = clipPos;

            // The spring target is set to the same x, so enabling the spring later does not pull
            // the strip back to an old page.
            SpringPanel sp = this.goTitle.GetComponent<SpringPanel>();
            sp.target.x = -offsetX;
        }
    }
}
