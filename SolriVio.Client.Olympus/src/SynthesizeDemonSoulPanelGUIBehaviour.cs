/*
 * Drives the demon soul synthesis panel, where the player starts a run, grows scene nodes with
 * money or gem, and harvests them. Awake caches references from GameObjectRef and builds one
 * culture marker for each numbered child of numbersRoot. Init must run before Refresh, Hide or any
 * click handler: it finds or clones the node root in the stage scene, attaches a
 * DemonSoulDisplayer and subscribes to character and displayer events. Dispose disables the
 * displayer and unsubscribes the character handlers. Clicks mostly send network messages, and
 * labels are redrawn when the character's events come back; isLock, isGemGrow and
 * isPlayingGrowEffect gate clicks while animations play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Modal panel shown with the character, other characters and the name label visible, as the
    /// attributes request; its state lives in the fields below and is rebuilt by Init on each open.
    /// </summary>
    [ShowCharacter()]
    [ShowOtherCharacters()]
    [ShowCharacterName()]
    public class SynthesizeDemonSoulPanelGUIBehaviour : ModalGUIBehaviour
    {
        /// <summary>
        /// Scene-side component that places the node models and raises node, effect and harvest
        /// events; null until Init succeeds.
        /// </summary>
        private DemonSoulDisplayer demonSoulDisplayer;
        /// <summary>
        /// Scene of the current stage, taken in Init; the node root is looked up or parented under
        /// it.
        /// </summary>
        private GameObject cityTownScene;
        /// <summary>
        /// Ancestor carrying UICamera, found in Awake; its camera maps viewport points into UI
        /// space in onDemonSoulNodeChanged.
        /// </summary>
        private GameObject guiParent;

        private GameObject goButtonHarvest;
        private GameObject goAnchorLeft;
        private GameObject goAnchorRight;
        /// <summary>
        /// Its children are per-node label anchors: Awake reads their numeric name suffixes, and
        /// onDemonSoulNodeChanged addresses them by child order.
        /// </summary>
        private GameObject numbersRoot;
        private GameObject goResDemonSoul;
        /// <summary>
        /// Inactive template for the scene node root; only its clone, goClonedDemonSoulsRoot, is
        /// shown.
        /// </summary>
        private GameObject goDemonSoulsRoot;
        /// <summary>
        /// Clone of goDemonSoulsRoot in the stage scene, named "DemonSoulsRoot" so a later Init can
        /// find and reuse it.
        /// </summary>
        private GameObject goClonedDemonSoulsRoot;
        private GameObject goLabelLvLimit;
        private GameObject goMenu;
        private GameObject goAddButton;
        private GameObject goItemRoot;
        private GameObject dropTemplete;
        /// <summary>
        /// Template for the culture markers cloned once per numbered child in Awake.
        /// </summary>
        private GameObject goCultureTemplate;
        /// <summary>
        /// Template for the cost tips pooled in goConsumeList.
        /// </summary>
        private GameObject goConsumeTemplate;
        private GameObject goBoxGuide;

        private UILabel labelResSoul;
        private UILabel labelOptimalGrowCost;
        private UILabel labelCurrentMoney;
        private UILabel labelCurrentGem;
        
        
        private UILabel labelDemonSoulTimes;
        private UILabel labelAddTimes;
        private UILabel labelStartDemonCost;
        private UILabel labelRemainMoney;
        private UILabel labelProbility;
        /// <summary>
        /// Harvest total shown during growth; its parent object is hidden while a harvest plays
        /// out.
        /// </summary>
        private AccumulationLabelNum accHarvestSoul;
        private AccumulationLabelNum accResMoney;
        private AccumulationLabelNum accResSoul;

        /// <summary>
        /// Harvest amount stored by handleOnDemonSoulHarvested and read in handleOnHarvestAniEnd
        /// once the animation finishes.
        /// </summary>
        private int totalSouls;
        /// <summary>
        /// Item from the last harvest; -1 means no item is added to the reward.
        /// </summary>
        private int itemId;

        /// <summary>
        /// True from the harvest event until the harvest animation ends; while set the close button
        /// does nothing.
        /// </summary>
        private bool isLock;
        /// <summary>
        /// True after a gem growth request until the node animation ends, when a harvest is sent
        /// automatically; blocks the other node, gem and harvest clicks.
        /// </summary>
        private bool isGemGrow;
        private bool isPlayingGrowEffect;

        /// <summary>
        /// Maps each kept numbersRoot child to its name suffix; its Count equals the number of
        /// culture markers.
        /// </summary>
        private Dictionary<GameObject, int> goDemonSoul2Index;
        private List<GameObject> goCultureList;

        /// <summary>
        /// Pool of cost tips: redrawMoneyGrowthCost reuses the first inactive one before cloning
        /// another.
        /// </summary>
        private List<GameObject> goConsumeList;

        /// <summary>
        /// Set when starting needs a purchased time first; handleOnBuyDemonSoulTimeSuccesseed then
        /// starts the run and clears it.
        /// </summary>
        private bool openAfterBuyTime;

        private void Awake()
        {
            // Every name below must exist in the GameObjectRef; a missing one would fail here at
            // load.
            GameObjectRef gameObjectRef = GetComponent<GameObjectRef>();
            goButtonHarvest = gameObjectRef["Button_Harvest"];
            goAnchorLeft = gameObjectRef["Anchor_Left"];
            goAnchorRight = gameObjectRef["Anchor_Right"];
            numbersRoot = gameObjectRef["NumbersRoot"];
            goResDemonSoul = gameObjectRef["Res_DemonSoul"];
            goDemonSoulsRoot = gameObjectRef["DemonSoulsRoot"];
            goLabelLvLimit = gameObjectRef["Label_Lv_Limit"];
            goMenu = gameObjectRef["Menu"];
            goAddButton = gameObjectRef["Add"];
            dropTemplete = gameObjectRef["DropItem"];
            goItemRoot = gameObjectRef["Items"];
            goCultureTemplate = gameObjectRef["CultureTemplate"];
            goConsumeTemplate = gameObjectRef["ConsumeTemplate"];
            goBoxGuide = gameObjectRef["Box_Guide"];

            labelOptimalGrowCost = gameObjectRef["Label_GrowOptimally"].GetComponent<UILabel>();
            labelCurrentMoney = gameObjectRef["Label_Current_Money"].GetComponent<UILabel>();
            labelCurrentGem = gameObjectRef["Label_Current_Gem"].GetComponent<UILabel>();
            labelDemonSoulTimes = gameObjectRef["Times"].GetComponent<UILabel>();
            labelAddTimes = gameObjectRef["Addtimes"].GetComponent<UILabel>();
            labelRemainMoney = gameObjectRef["Label_Resource_Remain"].GetComponent<UILabel>();
            labelStartDemonCost = gameObjectRef["Label_Resource"].GetComponent<UILabel>();
            labelResSoul = gameObjectRef["Label_Res_Soul"].GetComponent<UILabel>();
            labelProbility = gameObjectRef["Label_Probability"].GetComponent<UILabel>();
            accHarvestSoul = gameObjectRef["Label_Harvest_Soul"].GetComponent<AccumulationLabelNum>();
            accResMoney = gameObjectRef["Label_Res_Money"].GetComponent<AccumulationLabelNum>();
            accResSoul = gameObjectRef["Label_Res_Soul"].GetComponent<AccumulationLabelNum>();

            // Templates are hidden so only their clones appear.
            goDemonSoulsRoot.SetActive(false);
            dropTemplete.SetActive(false);
            goCultureTemplate.SetActive(false);
            goConsumeTemplate.SetActive(false);

            ShowBoxGuide(false);

            // The node label anchors are positioned through this camera, so Awake asserts one was
            // found.
            guiParent = CommonUtils.FindParentWithComponentRecursive<UICamera>(gameObject);
            OlympusDebug.Assert(guiParent != null);

            //创建消耗金币的条子
            goConsumeList = new List<GameObject>();

            goCultureList = new List<GameObject>();
            goDemonSoul2Index = new Dictionary<GameObject,int>();

            // For each child of numbersRoot, a child with a negative suffix or a suffix above
            // NodeNum is skipped; with NodeNum 5, suffixes 0 to 5 are kept and 6 is not.
            foreach (Transform child in numbersRoot.transform)
            {
                int index = Base.Utils.GetSuffixNumbers(child.gameObject.name);
                if (index < 0)
                    continue;

                // 超过聚魂节点数量
                if (index > DemonSoulCore.Instance.SynthesizeConfig.NodeNum)
                    continue;

                // One culture marker is cloned under each kept child and stays there for the
                // panel's lifetime; Dispose does not destroy these.
                GameObject goCulture = Instantiate(goCultureTemplate) as GameObject;
                CommonUtils.SetParent(goCulture, child);
                goCultureList.Add(goCulture);
                goDemonSoul2Index.Add(child.gameObject, index);
            }

        }

        public override void Init()
        {
            // Without a current character Init stops before creating the displayer or subscribing
            // to anything.
            Character mySelf = GameWorld.Instance.CurrentCharacter;
            if (mySelf == null)
                return;

            IGameStage stage = GameStageManager.Instance.CurrentStage;
            cityTownScene = stage.Scene;
            isPlayingGrowEffect = false;
            isLock = false;
            isGemGrow = false;

            //加载节点模型
            var findRoot = cityTownScene.transform.Find("DemonSoulsRoot");
            // The root is cloned only the first time; later opens reactivate the one Dispose
            // deactivated.
            if (findRoot == null)
            {
                goClonedDemonSoulsRoot = Instantiate(goDemonSoulsRoot) as GameObject;
                goClonedDemonSoulsRoot.SetActive(true);
                goClonedDemonSoulsRoot.name = "DemonSoulsRoot";
                CommonUtils.SetParent(goClonedDemonSoulsRoot, cityTownScene.transform);
            }
            else
            {
                goClonedDemonSoulsRoot = findRoot.gameObject;
                goClonedDemonSoulsRoot.SetActive(true);
            }

            //挂脚本
            demonSoulDisplayer = goClonedDemonSoulsRoot.GetComponent<DemonSoulDisplayer>();
            if(demonSoulDisplayer == null)
                demonSoulDisplayer = goClonedDemonSoulsRoot.AddComponent<DemonSoulDisplayer>();

            // Dispose disables the displayer, so it is re-enabled and re-initialised here before
            // handlers are attached.
            demonSoulDisplayer.enabled = true;
            demonSoulDisplayer.Init();
            demonSoulDisplayer.OnDemonSoulNodeChanged += onDemonSoulNodeChanged;
            demonSoulDisplayer.OnDemonSoulEffectEnd += onDemonSoulNodeAnimEnd;
            demonSoulDisplayer.OnHarvestAnimEnd += handleOnHarvestAniEnd;
            // Draws the panel immediately with values set at once rather than counted up.
            redraw();

            // An existing run from an earlier session has its nodes laid out right away; otherwise
            // handleOnDemonSoulProgressChanged does it when a run begins.
            if (mySelf.HasDemonSoulProgress)
            {
                demonSoulDisplayer.PrepareForDisplay();
            }

            #region 事件监听

            // The nine character subscriptions here match the nine removals in Dispose; both
            // purchase success and times change go to one handler.
            mySelf.OnDemonSoulProgressChanged += handleOnDemonSoulProgressChanged;
            mySelf.OnDemonSoulChanged += handleOnDemonSoulChanged;
            mySelf.OnDemonSoulHarvested += handleOnDemonSoulHarvested;
            mySelf.OnMoneyChanged += handleOnMoneyChanged;
            mySelf.OnGemChanged += handleOnGemChanged;
            mySelf.OnSelectBlueDemonSoulFreeTimesChanged += handleOnSelectBlueDemonSoulFreeTimesChanged;
            mySelf.OnDemonSoulTimesRecoveringDurationSet += handleOnDemonSoulTimesRecoveringDurationSet;
            mySelf.OnBuyDemonSoulTimesSuccessed += handleOnBuyDemonSoulTimeSuccesseed;
            mySelf.OnDemonSoulTimesChanged += handleOnBuyDemonSoulTimeSuccesseed;

            // Closing the shared reward panel after a harvest redraws the controls, switching back
            // to the start menu when the run is over.
            CommonRewardPanelGUIBehaviour commonReward = GUIResource.GetGUIBehaviour(GUIPanel.CommonReward) as CommonRewardPanelGUIBehaviour;
            commonReward.OnClosed += handleOnRewardClosed;

            #endregion
        }

        /// <summary>
        /// Delegates to the displayer, then redraws every label; needs Init to have run.
        /// </summary>
        public override void Refresh()
        {
            demonSoulDisplayer.Refresh();
            redraw();
        }

        public override void Hide()
        {
            base.Hide();
            demonSoulDisplayer.Hide();
        }

        /// <summary>
        /// Tears down what Init and the clicks created, leaving the cloned node root inactive in
        /// the scene for reuse.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Character mySelf = GameWorld.Instance.CurrentCharacter;
            if (mySelf == null)
                return;

            isPlayingGrowEffect = false;
            // Everything under goItemRoot is destroyed; the children are collected first, then
            // destroyed in a second loop.
            List<Transform> itemList = new List<Transform>();
            foreach (Transform child in goItemRoot.transform)
            {
                itemList.Add(child);
            }

            for (int i = 0; i < itemList.Count; i++)
            {
                Destroy(itemList[i].gameObject);
            }

            // The cost tips are destroyed and the pool emptied, so the next growth click clones
            // fresh ones.
            foreach (GameObject go in goConsumeList)
            {
                Destroy(go);
            }

            goConsumeList.Clear();

            //删除舞台上面创建的部分
            demonSoulDisplayer.enabled = false;
            demonSoulDisplayer.Dispose();
            goClonedDemonSoulsRoot.SetActive(false);

            #region 事件监听

            mySelf.OnDemonSoulProgressChanged -= handleOnDemonSoulProgressChanged;
            mySelf.OnDemonSoulChanged -= handleOnDemonSoulChanged;
            mySelf.OnDemonSoulHarvested -= handleOnDemonSoulHarvested;
            mySelf.OnMoneyChanged -= handleOnMoneyChanged;
            mySelf.OnGemChanged -= handleOnGemChanged;
            mySelf.OnSelectBlueDemonSoulFreeTimesChanged -= handleOnSelectBlueDemonSoulFreeTimesChanged;
            mySelf.OnDemonSoulTimesRecoveringDurationSet -= handleOnDemonSoulTimesRecoveringDurationSet;
            mySelf.OnBuyDemonSoulTimesSuccessed -= handleOnBuyDemonSoulTimeSuccesseed;
            mySelf.OnDemonSoulTimesChanged -= handleOnBuyDemonSoulTimeSuccesseed;
            demonSoulDisplayer.OnHarvestAnimEnd -= handleOnHarvestAniEnd;
            demonSoulDisplayer.OnDemonSoulEffectEnd -= onDemonSoulNodeAnimEnd;

            CommonRewardPanelGUIBehaviour commonReward = GUIResource.GetGUIBehaviour(GUIPanel.CommonReward) as CommonRewardPanelGUIBehaviour;
            commonReward.OnClosed -= handleOnRewardClosed;

            #endregion
        }

        //按钮【开始聚魂】如果不能开，不显示；如果能开，正常显示
        public bool CanOpenSynthesizeDemonSoul()
        {
            Character mySelf = GameWorld.Instance.CurrentCharacter;
            Config.SynthesizeDemonSoul config = DemonSoulCore.Instance.SynthesizeConfig;

            // Example: with SelectBlueFreeTimes 2 and RandomGrowthFreeTimes 3, used counts of 2
            // and 3 give false, while 2 and 1 pass on to the money checks.
            if (mySelf.SelectBlueDemonSoulFreeTimes >= config.SelectBlueFreeTimes && mySelf.GrowDemonSoulRandomlyFreeTimes >= config.RandomGrowthFreeTimes)
                return false;
            if (!mySelf.HasDemonSoulProgress && mySelf.Money < mySelf.CurrentSelectDemonSoulCost)
                return false;
            if (mySelf.HasDemonSoulProgress && mySelf.Money < mySelf.CurrentGrowDemonSoulCost)
                return false;
            return true;
        }

        /// <summary>
        /// Reports false whenever the displayer is missing or disabled, whatever the flag holds.
        /// </summary>
        public bool IsPlayingGrowEffect()
        {
            if (demonSoulDisplayer == null || demonSoulDisplayer.enabled == false)
                return false;

            return isPlayingGrowEffect;
        }

        /// <summary>
        /// Node labels are added lazily in onDemonSoulNodeChanged, so this is false until the first
        /// node has been placed.
        /// </summary>
        public bool IsNumbersRootHasUILabel()
        {
            UILabel[] labels = numbersRoot.GetComponentsInChildren<UILabel>();
            if (labels == null || labels.Length == 0)
                return false;
            return true;
        }

        public void ShowBoxGuide(bool isActive)
        {
            goBoxGuide.SetActive(isActive);
        }

        #region OnClick

        private void onClickCloseButton()
        {
            if (isLock)
                return;

            GUIManager.Instance.CloseGUI(GUIPanel.SynthesizeDemonSoul);
        }

        /// <summary>
        /// Money is checked before times; with zero times left a purchase dialog opens, and the
        /// start is deferred through openAfterBuyTime until the bought time arrives.
        /// </summary>
        private void onClickOpen()
        {
            Character mySelf = GameWorld.Instance.CurrentCharacter;
            if (mySelf.Money < mySelf.CurrentSelectDemonSoulCost)
            {
                GUIHelper.ResourceAcquireAppear(Base.Resource.Money);
                return;
            }

            if (mySelf.DemonSoulTimes <= 0)
            {
                OnClickAddDemonSoul();
                // Set after the dialog is opened; the dialog's failure and cancel paths clear it
                // again.
                openAfterBuyTime = true;
                return;
            }

            NetworkCore.Instance.Send(StartSynthesizeDemonSoul.Build());
        }

        /// <summary>
        /// Refuses at the cap, otherwise asks to confirm buying one time for DemonSoulCostGem gems;
        /// confirming runs buyDemonSoulTimes, which repeats the checks.
        /// </summary>
        private void OnClickAddDemonSoul()
        {
            Character currChar = GameWorld.Instance.CurrentCharacter;
            if (currChar.DemonSoulTimes >= DemonSoulCore.Instance.SynthesizeConfig.MaxDemonSoulTimes)
            {
                NotifyCore.DisplayTextNotify("■ 聚魂次数已达上限 ■");
                return;
            }

            string text = string.Format("■ 确定消耗{0}钻石购买{1}次聚魂么 ■", 
                DemonSoulCore.Instance.SynthesizeConfig.DemonSoulCostGem, 1);

            MessageBox.Instance.Show(
                text,
                MessageBoxButtons.OK,
                () =>
                {
                    if (!buyDemonSoulTimes())
                    {
                        openAfterBuyTime = false;
                    }
                },
                MessageBoxButtons.Cancel,
                () =>
                {
                    openAfterBuyTime = false;
                }, true);
        }

        /// <summary>
        /// Handles a click on a numbered child: maps its suffix to a node index, checks state and
        /// money, shows the cost tip and sends a money growth request.
        /// </summary>
        private void onClickDemonSoul(GameObject sender)
        {
            if (!goDemonSoul2Index.ContainsKey(sender))
                return;

            isPlayingGrowEffect = true;
            int index = goDemonSoul2Index[sender];
            // Example with suffixes 1 to 5 and Count 5: suffix 1 gives 5, wrapped to 0; suffix 2
            // gives 4; 3 gives 3; 4 gives 2; 5 gives 1.
            index = Math.Abs(index - goDemonSoul2Index.Count - 1);
            index = (index >= goDemonSoul2Index.Count) ? (index - goDemonSoul2Index.Count) : index;

            if (isGemGrow)  // 在宝石点击之后还不能点击其它
                return;

            if (!demonSoulDisplayer.IsDemonSoulResourceLoaded())
                return;

            Character mySelf = GameWorld.Instance.CurrentCharacter;
            if (mySelf.DemonSoulNodes == null || mySelf.DemonSoulNodes.Length <= 0)
                return;

            // 货币不足以进入成长状态
            if (mySelf.Money < mySelf.CurrentGrowDemonSoulCost)
            {
                GUIHelper.ResourceAcquireAppear(Base.Resource.Money);
                return;
            }

            isGemGrow = false;
            // Markers are hidden on every growth or harvest request; showGoCultures brings them
            // back on the next controls redraw.
            hideGoCultures();
            // 计算消耗的金币
            redrawMoneyGrowthCost(sender);
            NetworkCore.Instance.Send(GrowDemonSoulByMoney.Build(index));
        }

        /// <summary>
        /// Gem growth is allowed when Gem covers MaxGrowthCostBlue, the same figure
        /// labelOptimalGrowCost shows; setting isGemGrow makes the end of the node animation send a
        /// harvest.
        /// </summary>
        private void onClickGemCulture()
        {
            if (isGemGrow)  // 在宝石点击之后还不能点击其它
                return;

            if (!demonSoulDisplayer.IsDemonSoulResourceLoaded())
                return;

            Character mySelf = GameWorld.Instance.CurrentCharacter;
            Config.SynthesizeDemonSoul config = DemonSoulCore.Instance.SynthesizeConfig;
            if (mySelf.DemonSoulNodes == null || mySelf.DemonSoulNodes.Length <= 0)
                return;

            // 货币不足以进入成长状态
            if (mySelf.Gem < config.MaxGrowthCostBlue)
            {
                GUIHelper.ResourceAcquireAppear(Base.Resource.Gem);
                return;
            }
            
            hideGoCultures();
            isGemGrow = true;
            NetworkCore.Instance.Send(GrowDemonSoulByGem.Build());
        }

        /// <summary>
        /// Blocked during gem growth and until the displayer has loaded its resources; the harvest
        /// result returns through handleOnDemonSoulHarvested.
        /// </summary>
        private void onClickHarvestButton()
        {
            if (isGemGrow)  // 在宝石点击之后还不能点击其它
                return;

            if (!demonSoulDisplayer.IsDemonSoulResourceLoaded())
                return;

            hideGoCultures();
            NetworkCore.Instance.Send(HarvestDemonSoul.Build());
        }

        private void onClickSkillUpgrade()
        {
            GUIManager.Instance.OpenGUI(GUITab.Skill, CharacterManager.Instance.MyCharacter.transform.position, CharacterManager.Instance.MyCharacter, true);
        }

        #endregion

        #region 渲染

        /// <summary>
        /// Full redraw used on open and refresh; false skips the count-up so amounts appear at
        /// once.
        /// </summary>
        private void redraw()
        {
            Character mySelf = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(mySelf != null);
            
            redrawDemonSoulControls();
            redrawRemainDemonSoul(false);
            redrawMoney(false);
            redrawProbility();
        }

        //剩余蕴魂之源
        private void redrawRemainDemonSoul(bool needAccumulate = true)
        {
            Character mySelf = GameWorld.Instance.CurrentCharacter;
            accResSoul.SetEndNumber(mySelf.BlueDemonSoul, mySelf.BlueDemonSoul, needAccumulate);
        }

        //面板上的金币数量（金钱蕴魂聚魂按钮）
        private void redrawMoney(bool needAccumulate = true)
        {
            Character mySelf = GameWorld.Instance.CurrentCharacter;
            accResMoney.SetEndNumber(mySelf.Money, mySelf.Money, needAccumulate);
        }

        //收获概率
        private void redrawProbility()
        {
            Character mySelf = GameWorld.Instance.CurrentCharacter;
            labelProbility.text = string.Format("收获时得到星魂概率 {0}%", mySelf.GetDemonSoulHarvestSoulOfHeroRate());
        }

        //刷新面板上开始聚魂按钮
        private void redrawDemonSoulControls()
        {
            Character mySelf = GameWorld.Instance.CurrentCharacter;
            if (mySelf.HasDemonSoulProgress)
            {
                goButtonHarvest.SetActive(true);
                goAnchorRight.SetActive(true);
                goAnchorLeft.SetActive(true);
                goResDemonSoul.SetActive(true);
                numbersRoot.SetActive(true);
                goLabelLvLimit.SetActive(true);
                accHarvestSoul.transform.parent.gameObject.SetActive(true);
                goMenu.SetActive(false);
                showGoCultures();
                redrawGrowthInfo();
            }
            else
            {
                goButtonHarvest.SetActive(false);
                goAnchorRight.SetActive(false);
                goAnchorLeft.SetActive(false);
                goResDemonSoul.SetActive(false);
                numbersRoot.SetActive(false);
                goLabelLvLimit.SetActive(false);
                accHarvestSoul.transform.parent.gameObject.SetActive(false);
                labelStartDemonCost.text = mySelf.CurrentSelectDemonSoulCost == 0 ? "免费" : mySelf.CurrentSelectDemonSoulCost.ToString();
                goMenu.SetActive(true);
                redrawDemonTimes();
                redrawStartDemonSoulMoney();
            }
        }

        //剩余聚魂次数(+ 时间)
        private void redrawDemonTimes()
        {
            Character mySelf = GameWorld.Instance.CurrentCharacter;
            labelDemonSoulTimes.text = string.Format("聚魂次数{0}/{1}", mySelf.DemonSoulTimes, DemonSoulCore.Instance.SynthesizeConfig.MaxDemonSoulTimes);
            if (mySelf.DemonSoulTimes >= DemonSoulCore.Instance.SynthesizeConfig.MaxDemonSoulTimes)
            {
                labelAddTimes.gameObject.SetActive(false);
                goAddButton.SetActive(false);
            }
            else
            {
                labelAddTimes.gameObject.SetActive(true);
                goAddButton.SetActive(true);
                TimeSpan span = mySelf.DemonSoulTimesRecoveringDuration;
                labelAddTimes.text = string.Format("【{0:00}:{1:00}:{2:00}】", span.Hours, span.Minutes, span.Seconds);
            }
        }

        //现有金币（聚魂灵气）
        private void redrawStartDemonSoulMoney()
        {
            Character mySelf = GameWorld.Instance.CurrentCharacter;
            labelRemainMoney.text = string.Format("(现有{0})", mySelf.Money);
            labelStartDemonCost.text = mySelf.CurrentSelectDemonSoulCost == 0 ? "免费" : mySelf.CurrentSelectDemonSoulCost.ToString();
            labelRemainMoney.transform.parent.GetComponent<ResourceAlignment>().Reposition();
        }

        private void redrawGrowthInfo()
        {
            redrawMoneyGrothInfo();
            redrawGemGrothInfo();
            redrawDemonSoulHarvest();
        }

        private void redrawMoneyGrothInfo()
        {
            redrawCurrentMoney();
        }

        private void redrawGemGrothInfo()
        {
            redrawGemGrowthCost();
            redrawCurrentGem();
        }

        /// <summary>
        /// Sums the output of every node from its type and level; with null nodes the label keeps
        /// its old value.
        /// </summary>
        private void redrawDemonSoulHarvest()
        {
            Character mySelf = GameWorld.Instance.CurrentCharacter;
            if (mySelf.DemonSoulNodes == null)
                return;

            // Local that hides the field of the same name; the harvest amount stored in the field
            // is untouched here.
            int totalSouls = 0;
            for (int i = 0; i < mySelf.DemonSoulNodes.Length; i++)
            {
                totalSouls += Formulas.CalcOutputDemonSoul(mySelf.DemonSoulNodes[i].Type, mySelf.DemonSoulNodes[i].Lv);
            }

            accHarvestSoul.SetEndNumber(totalSouls, totalSouls);
        }

        /// <summary>
        /// Shows a cost tip at the clicked child's local position, reusing an inactive pooled tip
        /// or cloning the template beside it.
        /// </summary>
        private void redrawMoneyGrowthCost(GameObject sender)
        {
            GameObject goTips = null;
            foreach (GameObject go in goConsumeList)
            {
                if (go.activeSelf == false)
                {
                    goTips = go;
                    break;
                }
            }

            if (goTips == null)
            {
                GameObject go = Instantiate(goConsumeTemplate) as GameObject;
                CommonUtils.SetParent(go, goConsumeTemplate.transform.parent);
                goTips = go;
                goConsumeList.Add(go);
            }

            goTips.transform.localPosition = sender.transform.localPosition;

            goTips.SetActive(true);
            GameObjectRef gameObjectRef = goTips.GetComponent<GameObjectRef>();
            UILabel labelConsume = gameObjectRef["Label_Consume"].GetComponent<UILabel>();
            GameObject goTitle = gameObjectRef["Label_Title"];
            GameObject goRes = gameObjectRef["Sprite"];

            Character mySelf = GameWorld.Instance.CurrentCharacter;
            // When growth is free the title and resource icon are hidden and the text reads free.
            bool isFree = mySelf.CurrentGrowDemonSoulCost == 0;
            labelConsume.text = isFree ? "免费" : mySelf.CurrentGrowDemonSoulCost.ToString();
            goTitle.SetActive(!isFree);
            goRes.SetActive(!isFree);
        }

        private void redrawCurrentMoney()
        {
            Character mySelf = GameWorld.Instance.CurrentCharacter;
            labelCurrentMoney.text = string.Format("当前金币:{0}", mySelf.Money);
        }

        private void redrawGemGrowthCost()
        {
            Config.SynthesizeDemonSoul config = DemonSoulCore.Instance.SynthesizeConfig;
            labelOptimalGrowCost.text = config.MaxGrowthCostBlue.ToString();
        }

        private void redrawCurrentGem()
        {
            Character mySelf = GameWorld.Instance.CurrentCharacter;
            labelCurrentGem.text = string.Format("【现有 {0}】", mySelf.Gem);
        }

        #endregion

        #region 事件处理

        /// <summary>
        /// Returns true once a purchase request for one time is sent, which does not mean the
        /// purchase succeeded; checks in order the times cap, the VIP purchase limit for the VIP
        /// level, and the gem cost.
        /// </summary>
        private bool buyDemonSoulTimes()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
                return false;
            if (character.DemonSoulTimes >= DemonSoulCore.Instance.SynthesizeConfig.MaxDemonSoulTimes)
            {
                NotifyCore.DisplayTextNotify("■ 聚魂次数已达上限 ■");
                return false;
            }

            if (character.VipDemonSoulBuyTimes >= VipCore.Instance.GetBuyDomonSoulTimes(character.VipLevel))
            {
                NotifyCore.DisplayTextNotify("■ 购买次数不足 ■\n提升VIP等级可增加购买次数呦");
                return false;
            }

            int cost = DemonSoulCore.Instance.SynthesizeConfig.DemonSoulCostGem;
            if (character.Gem < cost)
            {
                GUIHelper.ResourceAcquireAppear(Base.Resource.Gem);
                return false;
            }

            NetworkCore.Instance.Send(BuyDemonSoulTimes.Build(1));
            return true;
        }

        /// <summary>
        /// Markers appear only while random-growth free uses remain and at least one node label
        /// exists; example: 3 allowed with 1 used leaves 2, so they show.
        /// </summary>
        private void showGoCultures()
        {
            Character mySelf = GameWorld.Instance.CurrentCharacter;
            Config.SynthesizeDemonSoul config = DemonSoulCore.Instance.SynthesizeConfig;
            int freeTimes = config.RandomGrowthFreeTimes - mySelf.GrowDemonSoulRandomlyFreeTimes;

            // 盒子没有生成号码，或者免费次数用完了
            if (freeTimes <= 0 || !IsNumbersRootHasUILabel())
                return;

            // 显示聚魂标号
            foreach (GameObject culture in goCultureList)
                culture.SetActive(true);
        }

        private void hideGoCultures()
        {
            // 隐藏聚魂标号
            foreach (GameObject culture in goCultureList)
                culture.SetActive(false);
        }

        /// <summary>
        /// A run started or ended: the displayer lays out nodes, then controls and probability are
        /// redrawn.
        /// </summary>
        private void handleOnDemonSoulProgressChanged()
        {
            demonSoulDisplayer.PrepareForDisplay();
            redrawDemonSoulControls();
            redrawProbility();
        }

        private void handleOnDemonSoulChanged()
        {
            redrawRemainDemonSoul();
            redrawDemonSoulHarvest();
        }

        /// <summary>
        /// Locks the panel, blanks every node label, stores the reward, hides the harvest total and
        /// starts the displayer's harvest animation; the reward is shown in handleOnHarvestAniEnd.
        /// </summary>
        private void handleOnDemonSoulHarvested(int total, int itemId)
        {
            isLock = true;
            foreach (Transform child in numbersRoot.transform)
            {
                UILabel label = child.gameObject.GetComponent<UILabel>();
                if (label != null)
                {
                    label.text = string.Empty;
                }
            }

            this.totalSouls = total;
            this.itemId = itemId;
            accHarvestSoul.transform.parent.gameObject.SetActive(false);
            demonSoulDisplayer.DemonSoulHarvested();
        }

        /// <summary>
        /// Builds the reward from the stored soul total and, when itemId is not -1, one of that
        /// item, hands it to the shared reward panel, then unlocks closing.
        /// </summary>
        private void handleOnHarvestAniEnd()
        {
            Dictionary<RewardType, int> rewards = new Dictionary<RewardType, int>();
            Dictionary<int, int> itemRewards = new Dictionary<int, int>();

            rewards.Add(RewardType.BlueSoul, totalSouls);
            if (itemId != -1)
                itemRewards.Add(itemId, 1);

            CommonRewardPanelGUIBehaviour commonReward = GUIResource.GetGUIBehaviour(GUIPanel.CommonReward) as CommonRewardPanelGUIBehaviour;
            commonReward.SetRewardInfo("■ 获得奖励 ■", rewards, itemRewards);

            isLock = false;
        }
        
        /// <summary>
        /// Money affects the current money label, the harvest total and the money count-up.
        /// </summary>
        private void handleOnMoneyChanged()
        {
            redrawCurrentMoney();
            redrawDemonSoulHarvest();
            redrawMoney();
        }

        private void handleOnGemChanged()
        {
            redrawCurrentGem();
            redrawDemonSoulHarvest();
        }

        private void handleOnSelectBlueDemonSoulFreeTimesChanged()
        {
            redrawDemonSoulControls();
        }

        /// <summary>
        /// Places the label anchor for node index over the node model and writes its level and
        /// output.
        /// </summary>
        private void onDemonSoulNodeChanged(GameObject node, int index, DemonSoulNode nodeInfo)
        {
            Transform numNodeTextTransform = numbersRoot.transform.GetChild(index);
            if (numNodeTextTransform == null)
                return;

            // The anchor sits above the node by 0.3 of its height scale; a node with y scale 2 is
            // raised by 0.6 units before projection.
            float offsetY = node.transform.lossyScale.y * .3f;
            // The point goes through the main camera to viewport space, then through the UI camera
            // back to world space with z flattened to 0.
            Vector3 vp = Camera.main.WorldToViewportPoint(node.transform.position + new Vector3(0, offsetY, 0));
            Vector3 wp = guiParent.camera.ViewportToWorldPoint(vp);
            numNodeTextTransform.position = new Vector3(wp.x, wp.y, 0);
            numNodeTextTransform.localScale = node.transform.lossyScale * 2;
            redrawDemonSoulHarvest();

            UILabel numText = numNodeTextTransform.gameObject.GetComponent<UILabel>();
            // The label is created on the first update of each anchor, taking its font from
            // labelResSoul; markers are shown since IsNumbersRootHasUILabel can now be true.
            if (numText == null)
            {
                numText = numNodeTextTransform.gameObject.AddComponent<UILabel>();
                numText.trueTypeFont = labelResSoul.trueTypeFont;
                numText.fontSize = 16;
                numText.depth = 2;

                showGoCultures();
            }

            // Example: a node at level 3 reads "Lv.3" with its output on the next line.
            numText.text = ("Lv." + nodeInfo.Lv).ToString() + "\n" + Formulas.CalcOutputDemonSoul(nodeInfo.Type, nodeInfo.Lv);
            redrawProbility();
        }

        /// <summary>
        /// Growth effect over: clears the effect flag and the guide box; after a gem growth it
        /// clears isGemGrow and sends a harvest.
        /// </summary>
        private void onDemonSoulNodeAnimEnd()
        {
            isPlayingGrowEffect = false;
            ShowBoxGuide(false);
            if (isGemGrow)
            {
                isGemGrow = false;
                NetworkCore.Instance.Send(HarvestDemonSoul.Build());
            }
        }

        /// <summary>
        /// Updates only the timer text; whether the timer is visible is left to redrawDemonTimes.
        /// </summary>
        private void handleOnDemonSoulTimesRecoveringDurationSet()
        {
            Character mySelf = GameWorld.Instance.CurrentCharacter;
            TimeSpan span = mySelf.DemonSoulTimesRecoveringDuration;
            labelAddTimes.text = string.Format("【{0:00}:{1:00}:{2:00}】", span.Hours, span.Minutes, span.Seconds);
        }

        /// <summary>
        /// Redraws the times and start cost, then resumes a deferred start; onClickOpen checks
        /// money again before sending.
        /// </summary>
        private void handleOnBuyDemonSoulTimeSuccesseed()
        {
            redrawDemonTimes();
            redrawStartDemonSoulMoney();
            
            // This handler is subscribed to both the purchase-success event and the times-changed
            // event. The deferred open runs on the first of the two that finds the bought time
            // counted, and the flag is then cleared.
            if (openAfterBuyTime && GameWorld.Instance.CurrentCharacter.DemonSoulTimes > 0)
            {
                onClickOpen();
                openAfterBuyTime = false;
            }
        }
        
        /// <summary>
        /// Runs when the shared reward panel closes, so the layout follows the run's state after a
        /// harvest.
        /// </summary>
        private void handleOnRewardClosed()
        {
            redrawDemonSoulControls();
        }

        #endregion
    }
}
