/*
 * Shows a modal listing the ways the player can get a resource they are short of, and jumps to the
 * chosen source. Callers push a Resource with SetLackingResource. Init and Refresh redraw from the
 * top of that stack, showing only the way items that ResourceAcquireCore returns for it, and
 * Dispose pops it again. A click on a way item finds its AcquireWay from the item object and
 * checks the unlock state under the mapped module name. It then opens a GUI tab, changes stage or
 * starts an online operation. Because several instances may be open, the stack depth doubles as
 * the open-instance count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Modal shown when a resource is short. Requests stack up, the top one is shown, and one is
    /// popped per close.
    /// </summary>
    public class ResourceAcquirePanelGUIBehaviour : ModalGUIBehaviour
    {
        #region 子控件
        /// <summary>
        /// Parent of all way items; its UIGridEx is repositioned after visibility changes so the
        /// visible items close up.
        /// </summary>
        GameObject goSwitchItems; 
        UILabel labelResourceName;
        UIGridEx gridWayItems;

        /// <summary>
        /// Built once in Awake from the children of WayItems and not changed afterwards. It serves
        /// as the visibility set for redraw and as the reverse lookup for clicks.
        /// </summary>
        Dictionary<AcquireWay, GameObject> name2AcquireWayItems;
        #endregion
        /// <summary>
        /// Snapshot of the stack top taken in redraw; it is what the name label shows.
        /// </summary>
        private Resource currentLackingResource;
        /// <summary>
        /// Replaced on each redraw with the list from ResourceAcquireCore for the current resource.
        /// </summary>
        private List<AcquireWay> currentAcquireWays;
        /// <summary>
        /// Created lazily by SetLackingResource, so it stays null until the first request;
        /// MultipleInstanceTimes treats that null as zero.
        /// </summary>
        private Stack<Resource> lackingResourceStack;

        void Awake()
        {
            var goComponent = GetComponent<GameObjectRef>();

            goSwitchItems = goComponent["WayItems"];
            labelResourceName = goComponent["Label_ResourceName"].GetComponent<UILabel>();

            gridWayItems = goSwitchItems.GetComponent<UIGridEx>();
            name2AcquireWayItems = new Dictionary<AcquireWay, GameObject>();
            // Every child of WayItems must be named after an AcquireWay value; Enum.Parse throws
            // on any other name.
            foreach (Transform tr in goSwitchItems.transform)
            {
                // This Enum.Parse overload is case-sensitive, so a child named "arena" would not
                // match Arena and would throw.
                AcquireWay way = (AcquireWay)Enum.Parse(typeof(AcquireWay), tr.name);
                // Dictionary.Add throws on a duplicate key, so two children that parse to the same
                // way would stop Awake.
                name2AcquireWayItems.Add(way, tr.gameObject);
            }

            currentAcquireWays = new List<AcquireWay>();
        }

        public override void Init()
        {
            // Draws whatever request is on top when the panel opens; with an empty stack the
            // previous content is left as it is.
            redraw();
        }
        
        /// <summary>
        /// Pops the request this instance was showing, so each SetLackingResource must be matched
        /// by exactly one Dispose.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // Removes the newest request, so after Dispose the next Refresh draws the request that
            // was pushed before it.
            lackingResourceStack.Pop();
        }


        public override void Refresh()
        {
            redraw();
        }

        public override bool AllowMultipleInstance
        {
            // Tells the GUI manager that this modal may be open more than once at the same time.
            get { return true; }
        }

        /// <summary>
        /// The number of stacked requests tells the GUI manager how many instances are open.
        /// </summary>
        public override int MultipleInstanceTimes
        {
            get
            {
                if (lackingResourceStack == null)
                {
                    return 0;
                }
                return lackingResourceStack.Count;
            }
        }

        /// <summary>
        /// Must be called before the panel is shown: redraw reads the stack, and the stack is only
        /// created here.
        /// </summary>
        public void SetLackingResource(Resource lackingResource)
        {
            if (lackingResourceStack == null)
            {
                // A fresh stack is made only once, and later calls push onto it. For example,
                // pushing Money then Gem shows Gem first, and Money again after one Dispose.
                lackingResourceStack = new Stack<Resource>();
            }
            lackingResourceStack.Push(lackingResource);
        }


        private void redraw()
        {
            // An empty stack returns without touching the label or the items, so whatever was
            // drawn last stays visible.
            if (lackingResourceStack.Count == 0)
            {
                return;
            }
            // Peek, not Pop; the entry is removed only in Dispose.
            currentLackingResource = lackingResourceStack.Peek();
            // The order of this list does not matter, because redrawSwitchItems only asks whether
            // each way is in it.
            currentAcquireWays = ResourceAcquireCore.Instance.GetAcquireWays(currentLackingResource);

            redrawSwitchItems();
            redrawResourceName();
        }


        private void redrawSwitchItems()
        {
            foreach (var pair in name2AcquireWayItems)
            {
                // A way item is visible exactly when its AcquireWay is in the looked-up list; ways
                // in the list with no matching child are not shown.
                bool isAcquirableWay = currentAcquireWays.Contains(pair.Key);
                pair.Value.SetActive(isAcquirableWay);
            }

            gridWayItems.Reposition();
        }

        private void redrawResourceName()
        {
            labelResourceName.text = getLackingResourceAlias(currentLackingResource);
        }
        
        void onClickCloseButton()
        {
            // Closes through the GUI manager by panel id rather than calling Dispose directly.
            GUIManager.Instance.CloseGUI(GUIPanel.ResourceAcquire);
        }

        /// <summary>
        /// A switch button sits under its way item, so the parent object is what identifies the
        /// way.
        /// </summary>
        void onClickSwitchButton(GameObject sender)
        {
            AcquireWay way = AcquireWay.None;
            foreach(var pair in name2AcquireWayItems)
            {
                // Compares the button's parent with each way item; a button placed anywhere else
                // matches none and leaves way as None.
                if (pair.Value.Equals(sender.transform.parent.gameObject))
                {
                    way = pair.Key;
                    break;
                }
            }

            // None doubles as the not-found marker, so even a child named None that mapped to this
            // value would be ignored here.
            if (way == AcquireWay.None)
            {
                return;
            }
            trySwitchToAcquireWay(way);
        }

        /// <summary>
        /// 尝试转跳到获取途径处
        /// </summary>
        private void trySwitchToAcquireWay(AcquireWay way)
        {
            // Module names default to the enum name; only three ways use a different name.
            string moduleName = getModuleNameByAcquireWay(way);
            OlympusDebug.Assert(moduleName != null);
            // Locked modules show a tip and stay on this panel.
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked(moduleName))
            {
                NotifyCore.DisplayTextNotify(Utils.GetModuleLockedTips(moduleName));
                return;
            }
            // Only reached for unlocked modules. Each case does one of three things: a stage
            // change guarded by an already-there check, a GUI tab opened on top, or an online
            // operation for Expedition.
            switch (way)
            {
                case AcquireWay.Arena:
                    trySwitchToArena();
                    break;
                case AcquireWay.TrialSite:
                    trySwitchToTrialSite();
                    break;
                case AcquireWay.Exchange:
                    trySwitchToExchange();
                    break;
                case AcquireWay.ItemExchange:
                    trySwitchToItemExchange();
                    break;
                case AcquireWay.Mission:
                    trySwitchMission();
                    break;
                case AcquireWay.Vip:
                    trySwitchToVip();
                    break;
                case AcquireWay.GodTrial:
                    trySwitchToGodRrial();
                    break;
                case AcquireWay.EliteMission:
                    trySwitchToEliteMission();
                    break;
                case AcquireWay.SynthesizeDemonSoul:
                    trySwitchToSynthesizeDemonSoul();
                    break;
                case AcquireWay.Expedition:
                    trySwitchToExpedition();
                    break;
                case AcquireWay.Conjure:
                    trySwitchToConjure();
                    break;
                case AcquireWay.DragonTreasure:
                    trySwitchToDragonTreasure();
                    break;
                case AcquireWay.Shop:
                    trySwitchToShop();
                    break;
                case AcquireWay.Slave:
                    trySwitchToSlave();
                    break;
                // None and any way without a case do nothing, even after passing the unlock check.
                default:
                    break;
            }
        }

        /// <summary>
        /// 是否切换到竞技场，若当前已经在竞技场中，弹出相应窗口
        /// </summary>
        private void trySwitchToArena()
        {
            // If the player is already on the target stage, this only shows a tip and closes the
            // modal instead of reloading the stage.
            if (GameStageManager.Instance.CurrentTag == StageTag.Arena)
            {
                string tips = string.Format("■ 亲您已在【{0}】中啦 ■",
                    GameStageManager.Instance.getStageAliasName(StageTag.Arena));
                NotifyCore.DisplayTextNotify(tips);
                GUIManager.Instance.CloseGUI(GUIPanel.ResourceAcquire);
                return;
            }
            // When the stage really changes, this method leaves the modal open; it does not close
            // it itself.
            GameStageManager.Instance.ChangeStage(StageTag.Arena);
        }
        /// <summary>
        /// 是否切换到试炼场，若当前已经在试炼场中，弹出相应窗口
        /// </summary>
        private void trySwitchToTrialSite()
        {
            if (GameStageManager.Instance.CurrentTag == StageTag.TrialSite)
            {
                string tips = string.Format("■ 亲您已在【{0}】中啦 ■",
                    GameStageManager.Instance.getStageAliasName(StageTag.TrialSite));
                NotifyCore.DisplayTextNotify(tips);
                GUIManager.Instance.CloseGUI(GUIPanel.ResourceAcquire);
                return;
            }
            GameStageManager.Instance.ChangeStage(StageTag.TrialSite);
        }

        /// <summary>
        /// 切换到兑换界面
        /// </summary>
        private void trySwitchToExchange()
        {
            GUIManager.Instance.OpenGUI(GUITab.Exchange);
        }
        /// <summary>
        /// 切换到星斗兑换界面
        /// </summary>
        private void trySwitchToItemExchange()
        {
            GUIManager.Instance.OpenGUI(GUITab.ItemExchange);
        }
        /// <summary>
        /// 切换到副本界面
        /// </summary>
        private void trySwitchMission()
        {
            GUIManager.Instance.OpenGUI(GUITab.Mission);
        }
        /// <summary>
        /// 切换到vip界面
        /// </summary>
        private void trySwitchToVip()
        {
            // Vip still goes through the unlock check first, so a locked Vip module shows the lock
            // tip and an unlocked one shows this notice; neither opens a panel.
            NotifyCore.DisplayTextNotify("功能尚未开启，敬请期待");
        }
        /// <summary>
        /// 切换到神之试炼界面
        /// </summary>
        private void trySwitchToGodRrial()
        {
            GUIManager.Instance.OpenGUI(GUITab.GodTrial);
        }
        /// <summary>
        /// 切换到精英副本界面
        /// </summary>
        private void trySwitchToEliteMission()
        {
            GUIManager.Instance.OpenGUI(GUITab.EliteMission);
        }

        /// <summary>
        /// 切换到恶魔之魂合成面板
        /// </summary>
        private void trySwitchToSynthesizeDemonSoul()
        {
            // Works out the centre point passed to the DemonSoul panel: the camera follow target
            // first, then the centre of the current stage scene, and otherwise the player's
            // position.
            Vector3 pos = Vector3.zero;
            // 可能有镜头缩放，优先取镜头对角的中心点
            var myCameraFollow = Camera.main.transform.parent.GetComponent<SmoothFollow>();

            if (myCameraFollow != null)
            {
                pos = myCameraFollow.ConstrainedTargetPos;
            }
            else if (GameStageManager.Instance.IsAtStage(StageTag.Arena))
            {
                pos = (GameStageManager.Instance.CurrentStage as ArenaStage).SceneCenter;
            }
            else if (GameStageManager.Instance.IsAtStage(StageTag.TrialSite))
            {
                pos = (GameStageManager.Instance.CurrentStage as TrialSiteStage).SceneCenter;
            }
            else if (GameStageManager.Instance.IsAtStage(StageTag.Slave))
            {
                pos = (GameStageManager.Instance.CurrentStage as SlaveStage).SceneCenter;
            }
            else
            {
                pos = CharacterManager.Instance.MyCharacter.transform.position;
            }
            // The computed position is passed as an extra argument to OpenGUI for the DemonSoul
            // tab.
            GUIManager.Instance.OpenGUI(GUITab.DemonSoul, pos);
        }

        // 切换到无限之塔界面
        private void trySwitchToExpedition()
        {
            if (GameStageManager.Instance.CurrentTag == StageTag.Expedition)
            {
                string tips = string.Format("■ 亲您已在【{0}】中啦 ■",
                    GameStageManager.Instance.getStageAliasName(StageTag.Expedition));
                NotifyCore.DisplayTextNotify(tips);
                GUIManager.Instance.CloseGUI(GUIPanel.ResourceAcquire);
                // Uses the same already-there guard as Arena, TrialSite and Slave.
                return;
            }
            // Unlike the other stage switches, entering Expedition goes through an online
            // operation rather than a local stage change.
            OperationCore.Instance.DoOnlineOperation(OperationType.ExpeditionStart,
                Message.ExpeditionStart.Build());
        }
        /// <summary>
        /// 切换到召唤界面
        /// </summary>
        private void trySwitchToConjure()
        {
            GUIManager.Instance.OpenGUI(GUITab.Conjure);
        }
        /// <summary>
        /// 切换到英雄宝舱界面
        /// </summary>
        private void trySwitchToDragonTreasure()
        {
            GUIManager.Instance.OpenGUI(GUITab.Dragon);
        }
        /// <summary>
        /// 切换到商店界面
        /// </summary>
        private void trySwitchToShop()
        {
            GUIManager.Instance.OpenGUI(GUITab.Shop);
        }
        private void trySwitchToSlave()
        {
            if (GameStageManager.Instance.CurrentTag == StageTag.Slave)
            {
                string tips = string.Format("■ 亲您已在【{0}】中啦 ■",
                    GameStageManager.Instance.getStageAliasName(StageTag.Slave));
                NotifyCore.DisplayTextNotify(tips);
                GUIManager.Instance.CloseGUI(GUIPanel.ResourceAcquire);
                return;
            }
            GameStageManager.Instance.ChangeStage(StageTag.Slave);
        }

        private string getModuleNameByAcquireWay(AcquireWay way)
        {
            // For example, ItemExchange maps to "Exchange", the same name that Exchange itself
            // gives through ToString, so both ways share one unlock check.
            string moduleName = string.Empty;
            switch (way)
            {
                case AcquireWay.ItemExchange:
                    moduleName = "Exchange";
                    break;
                case AcquireWay.SynthesizeDemonSoul:
                    moduleName = "DemonSoul";
                    break;
                case AcquireWay.DragonTreasure:
                    moduleName = "Dragon";
                    break;
                default:
                    // Any other way, None included, uses its enum name unchanged; Arena gives
                    // "Arena".
                    moduleName = way.ToString();
                    break;
            }
            return moduleName;
        }

        private string getLackingResourceAlias(Resource lackingResource)
        {
            string alias = string.Empty;
            // Each case fills the same "{0}不足" template with a resource's display name, so only
            // the inserted name differs.
            switch (lackingResource)
            {
                case Resource.Money:
                    alias = string.Format("{0}不足", "金钱");
                    break;
                case Resource.Gem:
                    alias = string.Format("{0}不足", "钻石");
                    break;
                case Resource.Potential:
                    alias = string.Format("{0}不足", "潜能");
                    break;
                case Resource.TearOfGoddess:
                    alias = string.Format("{0}不足", "女神之泪");
                    break;
                case Resource.Honor:
                    alias = string.Format("{0}不足", "荣誉");
                    break;
                case Resource.BlueSoul:
                    alias = string.Format("{0}不足", "战魂");
                    break;
                case Resource.StrengthOfFaith:
                    alias = string.Format("{0}不足", "星石");
                    break;
                // SoulOfHero has no body of its own and shares the default branch with any
                // unlisted resource.
                case Resource.SoulOfHero:
                // Unmapped resources fall through to the SeiyaSoul text.
                default:
                    alias = string.Format("{0}不足", "星魂");
                    break;
            }
            return alias;
        }
    }
}
