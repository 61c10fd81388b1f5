/*
 * Shows the player's captured characters in a row of cages and reacts to the current character's
 * slave events. Awake clones the template cage up to the configured maximum and builds one
 * SlaveInfoContainer per cage. Init subscribes to the character, computes each cage's CageStatus
 * and opens a window chosen by ActionType. Status changes always go through setCageStatus and then
 * redrawCage, while obtainSlave and loseSlave also load or destroy that cage's model. Models load
 * asynchronously through CharacterResource into arrays indexed by cage, and Dispose releases them
 * and unsubscribes from the same character Init subscribed to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class SlavePanelGUIBehaviour : GUIBehaviour
    {
        /// <summary>
        /// Each value owns one child object of a cage in statusToCageElement, and redrawCage
        /// activates only the child matching the stored status. A fresh SlaveInfoContainer starts
        /// as Locked because that is the value 0.
        /// </summary>
        public enum CageStatus
        {
            Locked = 0, // 未解锁
            Empty = 1, // 空置，等待玩家俘虏
            Working = 2, // 正在工作，可以派出防守阵容
        }

        /// <summary>
        /// Set to -1 in Awake and changed only by onClickCage. redrawHarvestAndBleedWhiteButtons
        /// treats -1 as no cage selected, and the harvest, adjust, dispatch and service-period
        /// paths all act on whatever cage this holds.
        /// </summary>
        public int SelectedCageIndex { get; private set; } // 玩家选中的笼子编号

        /// <summary>
        /// Added as a component on the OpponentPanel object in Awake. Its Init, Refresh and Close
        /// are called from this panel's Init, Refresh and Dispose.
        /// </summary>
        public CandidateSlavePanel CandidateSlavePanel
        {
            get;
            private set;
        }
        /// <summary>
        /// Slave shows the cage panel and CandidateOrRobSlave shows the opponent panel;
        /// SwitchToWindow keeps exactly one of the two active.
        /// </summary>
        public enum WindowType
        {
            Slave,
            CandidateOrRobSlave,
        }
        public WindowType CurrentWindow
        {
            get;
            private set;
        }


        /// <summary>
        /// Must be set before Init, which branches on it. Capture opens the cage window, requests
        /// candidates when the opponent list opens, and hides the energy display; any other value
        /// opens the opponent list, requests rob targets and shows energy.
        /// </summary>
        public SlaveActionType ActionType;

        void Awake()
        {
            var root = gameObject.GetComponent<GameObjectRef>();

            cachedSlaveResources = new List<CharacterResource>();

            labelForce = root["Label_Force"].GetComponent<UILabel>();
            labelMoney = root["Label_Money"].GetComponent<UILabel>();
            labelEnergy = root["Label_Energy"].GetComponent<UILabel>();

            goButtonAdjust = root["Button_Adjust"];

            cagesParent = root["Cages"].transform;
            // Cloning runs before childCount is read, so both arrays are sized to the cage count
            // after cloning. For example, a maximum of 4 leaves Cage1 plus the clones Cage2 to
            // Cage4.
            cloneCages(SlaveCore.Instance.SlaveConfig.MaxSlaveNum);
            var slaveCount = cagesParent.childCount;
            slaveInfos = new SlaveInfoContainer[slaveCount];
            gosCage = new GameObject[slaveCount];

            foreach (Transform t in cagesParent)
            {
                // The index comes from the first number in the object's name minus one, not from
                // sibling order. Cage3 therefore lands at index 2 wherever the grid places it, and
                // every cage name needs a number starting from 1.
                var index = CommonUtils.GetFirstNumber(t.gameObject.name) - 1;

                slaveInfos[index] = new SlaveInfoContainer();
                slaveInfos[index].Parent = t;

                var transLocked = t.Find("Cage_Locked");
                var transEmpty = t.Find("Cage_Empty");
                var transWorking = t.Find("Cage_Working");

                // redrawCage walks these keys and enables only the element whose key equals the
                // cage's stored status.
                slaveInfos[index].statusToCageElement = new Dictionary<CageStatus, GameObject>()
                {
                    { CageStatus.Locked, transLocked.gameObject },
                    { CageStatus.Empty, transEmpty.gameObject },
                    { CageStatus.Working, transWorking.gameObject },
                };
                slaveInfos[index].GoCageSelected = t.Find("Cage_Selected").gameObject;

                slaveInfos[index].LabelUnlockLevel = transLocked.Find("Label_UnlockLevel").GetComponent<UILabel>();

                slaveInfos[index].TransModelParent = transWorking.Find("ModelParent");
                slaveInfos[index].LabelName = transWorking.Find("Label_Name").GetComponent<UILabel>();
                // Labels are reached through fixed child paths. If a child in the prefab is
                // renamed, Find returns null and the next call makes Awake throw.
                slaveInfos[index].LabelRemainingServiceTime = (transWorking.Find("Background")).Find("Label_RemainingServiceTime").GetComponent<UILabel>();
                slaveInfos[index].LabelNumHarvest = (transWorking.Find("Background").Find("Cage")).Find("Harvest").Find("Label_Num_Harvest").GetComponent<UILabel>();
                // Both harvest labels share the name Label_Num_Harvest and are told apart by their
                // parents. Harvest holds the current amount (redrawHarvestableMoney) and Speed
                // holds the hourly rate (redrawHarvestPerHour).
                slaveInfos[index].LabelNumHarvestHour = (transWorking.Find("Background").Find("Cage")).Find("Speed").Find("Label_Num_Harvest").GetComponent<UILabel>();
                gosCage[index] = t.gameObject;
            }

            SelectedCageIndex = -1;

            goCageAndOpponentCommon = root["CageAndOpponent_Common"];
            goCagePanel = root["CagePanel"];

            {
                // Starts with the cage panel visible and the opponent panel hidden. Init then
                // switches to the right one through SwitchToWindow.
                goCandidateSlavePanel = root["OpponentPanel"];
                CandidateSlavePanel = goCandidateSlavePanel.AddComponent<CandidateSlavePanel>();
                goCagePanel.SetActive(true);
                goCandidateSlavePanel.SetActive(false);
            }

            goReportPanel = root["ReportPanel"];
            goReportPanel.SetActive(false);

            // 奴隶的说明界面
            {
                // The popup starts hidden. Its three buttons, in list order, line up by index with
                // SlaveConfig.SlaveServicePeriods, because selectSettingTime indexes both.
                goOpponentDefeatedWindow = root["OpponentDefeated"];
                goOpponentDefeatedWindow.SetActive(false);
                var r = goOpponentDefeatedWindow.GetComponent<GameObjectRef>();
                var b1 = r["Button1"];
                var b2 = r["Button2"];
                var b3 = r["Button3"];
                goSettingButtons = new List<GameObject>() { b1, b2, b3 };
            }

        }

        /// <summary>
        /// Statuses are computed before SwitchToWindow and redraw because redraw only reads the
        /// stored CageStatus. Without that step every cage would be drawn as Locked.
        /// </summary>
        public override void Init()
        {
            registerEventHandlers();
            refreshAllCagesStatus();//重新绘制界面数据

            // Capture starts on the cage window. Any other action type opens the opponent list,
            // which also sends RequestRobSlaves from SwitchToWindow.
            switch (ActionType)
            {
                case SlaveActionType.Capture:
                        SwitchToWindow(WindowType.Slave);
                    break;

                default:
                        SwitchToWindow(WindowType.CandidateOrRobSlave);
                    break;
            }

            // Resets the popup so that only the first period button shows its SelectEffect.
            selectSettingTime = 0;
            for (var i = 0; i < goSettingButtons.Count; i++)
            {
                goSettingButtons[i].transform.Find("SelectEffect").gameObject.SetActive(i == selectSettingTime);
            }

            redraw();

            // 检查玩家当前已有的奴隶，在需要的笼子里加载奴隶

            var character = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(character != null);
            // When the slave list has not been fetched, this branch only sends a request and loads
            // no models. Models then appear only through handlers such as handleOnSlaveChanged
            // calling obtainSlave.
            if (character.Slaves == null)
            {
                requestSlaves();
            }
            else
            {
                // Only occupied cages load a model. loadAndShowSlaveModel returns early when a
                // cage already holds a model of the same Surface.
                for (var index = 0; index < gosCage.Length; index++)
                {
                    if (character.GetSlave(index) != null)
                    {
                        loadAndShowSlaveModel(index);
                    }
                }
            }

            CandidateSlavePanel.Init();
        }

        /// <summary>
        /// Redraws from the stored cage statuses; it does not recompute them from the character.
        /// </summary>
        public override void Refresh()
        {
            redraw();
            CandidateSlavePanel.Refresh();
        }

        /// <summary>
        /// Models are destroyed and surfaces cleared so that a later load compares against no stale
        /// surface. Resources are released both for live slots and for those loseSlave parked in
        /// cachedSlaveResources; slaveResources is set to null so loadSlaveModel allocates it
        /// again.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            destroySlaveModels();
            slaveSurfaces = null;
            if (slaveResources != null)
            {
                foreach (var resource in slaveResources)
                {
                    if (resource != null)
                        resource.Release();
                }
                slaveResources = null;
            }
            if(cachedSlaveResources != null)
            {
                foreach (var resource in cachedSlaveResources)
                {
                    if (resource != null)
                        resource.Release();
                }
                cachedSlaveResources.Clear();
            }

            // Reads CurrentCharacter again, so it must still be the object Init subscribed to, or
            // the old subscriptions stay attached.
            deregisterEventHandlers();

            CandidateSlavePanel.Close();
        }

        /// <summary>
        /// Every switch to CandidateOrRobSlave sends a fresh request, even when that window is
        /// already open. Switching to Slave re-activates loaded models and replays their Idle
        /// animation.
        /// </summary>
        public void SwitchToWindow(WindowType window)
        {

            if (window == WindowType.CandidateOrRobSlave)
            {
                CurrentWindow = WindowType.CandidateOrRobSlave;
                goCagePanel.SetActive(false);
                goCandidateSlavePanel.SetActive(true);

                switch (ActionType)
                {
                    case SlaveActionType.Capture:
                        NetworkCore.Instance.Send(Message.RequestCandidateSlaves.Build(), null);
                        break;

                    default:
                        NetworkCore.Instance.Send(Message.RequestRobSlaves.Build(), null);
                        break;
                }
            }
            else if (window == WindowType.Slave)
            {
                CurrentWindow = WindowType.Slave;
                goCagePanel.SetActive(true);
                goCandidateSlavePanel.SetActive(false);
                ShowSlaveModels();
            }
        }

        /// <summary>
        /// Entries that are null, either empty cages or loads that have not completed, are skipped
        /// by showSlaveModel.
        /// </summary>
        public void ShowSlaveModels() // 召唤所有已经加载完毕的Modles
        {
            if (slaveModels != null)
            {
                foreach (var model in slaveModels)
                {
                    showSlaveModel(model, true);
                }
            }
        }

        public void ShowCommonElements(bool show)
        {
            goCageAndOpponentCommon.SetActive(show);
        }

        public void ShowCagePanel(bool show)
        {
            goCagePanel.SetActive(show);
        }

        /// <summary>
        /// Returns the cage whose name carries number 1. It returns null only before Awake has
        /// filled gosCage.
        /// </summary>
        public GameObject GetFirstCage()
        {
            if (gosCage == null)
                return null;
            return gosCage[0];
        }

        #region 界面控制逻辑

        /// <summary>
        /// Copies Cage1 for numbers 2 to cageCount and names each copy CageN so Awake can derive
        /// its index. With cageCount of 1 or less the loop does nothing and only Cage1 exists.
        /// Reposition then lays the grid out.
        /// </summary>
        private void cloneCages(int cageCount)
        {
            UIGrid grid = cagesParent.GetComponent<UIGrid>();
            GameObject cage = grid.transform.Find("Cage1").gameObject;
            for (var index = 2; index <= cageCount; ++index)
            {
                GameObject clone = UnityEngine.Object.Instantiate(cage) as GameObject;
                clone.name = string.Format("Cage{0}", index);
                // Assigning parent keeps the world transform, so the local position, rotation and
                // scale are reset afterwards to match the template.
                clone.transform.parent = cagesParent.transform;
                clone.transform.localPosition = cage.transform.localPosition;
                clone.transform.localRotation = Quaternion.identity;
                clone.transform.localScale = Vector3.one;
            }
            grid.Reposition();
        }

        /// <summary>
        /// Subscribes 13 handlers. deregisterEventHandlers removes the same 13, so any handler
        /// added here must also be removed there.
        /// </summary>
        private void registerEventHandlers()
        {
            var character = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(character != null);
            character.OnSlaveChanged += handleOnSlaveChanged;
            character.OnCaptureSlaveSucceeded += handleOnCaptureSlaveSucceeded;
            character.OnCaptureSlaveFailed += handleOnCaptureSlaveFailed;
            character.OnRobSlaveSucceeded += handleOnRobSlaveSucceeded;
            character.OnRobSlaveFailed += handleOnRobSlaveFailed;
            character.OnElapsedSecondsSinceCaptureChanged += handleOnElapsedSecondsSinceCaptureChanged;
            character.OnHarvestMoneyFromSlaveSucceeded += handleOnHarvestMoneyFromSlaveSucceeded;
            character.OnBleedSlaveWhiteSucceeded += handleOnBleedSlaveWhiteSucceeded;
            character.OnLiberateSlaveSucceeded += handleOnLiberateSlaveSucceeded;
            character.OnSlaveExpired += handleOnSlaveExpired;
            character.OnSlaveIsRobbed += handleOnSlaveIsRobbed;
            character.OnEnergyChanged += handleOnEnergyChanged;
            character.OnFormationForSlaveGuardEnd += handleOnFormationForSlaveGuardEnd;
        }

        private void deregisterEventHandlers()
        {
            var character = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(character != null);
            character.OnSlaveChanged -= handleOnSlaveChanged;
            character.OnCaptureSlaveSucceeded -= handleOnCaptureSlaveSucceeded;
            character.OnCaptureSlaveFailed -= handleOnCaptureSlaveFailed;
            character.OnRobSlaveSucceeded -= handleOnRobSlaveSucceeded;
            character.OnRobSlaveFailed -= handleOnRobSlaveFailed;
            character.OnElapsedSecondsSinceCaptureChanged -= handleOnElapsedSecondsSinceCaptureChanged;
            character.OnHarvestMoneyFromSlaveSucceeded -= handleOnHarvestMoneyFromSlaveSucceeded;
            character.OnBleedSlaveWhiteSucceeded -= handleOnBleedSlaveWhiteSucceeded;
            character.OnLiberateSlaveSucceeded -= handleOnLiberateSlaveSucceeded;
            character.OnSlaveExpired -= handleOnSlaveExpired;
            character.OnSlaveIsRobbed -= handleOnSlaveIsRobbed;
            character.OnEnergyChanged -= handleOnEnergyChanged;
            character.OnFormationForSlaveGuardEnd -= handleOnFormationForSlaveGuardEnd;
        }


        private void refreshAllCagesStatus()
        {
            for (var index = 0; index < gosCage.Length; index++)
            {
                refreshCageStatus(index);
            }
        }

        /// <summary>
        /// An occupied slot is Working whether or not it counts as unlocked. An unoccupied slot is
        /// Empty if unlocked and Locked otherwise. Only the status is stored; redrawCage must run
        /// to show it.
        /// </summary>
        private void refreshCageStatus(int index)
        {
            var character = GameWorld.Instance.CurrentCharacter;
            if (character.GetSlave(index) != null)
            {
                setCageStatus(index, CageStatus.Working);
            }
            else
            {
                setCageStatus(index, character.IsSlaveSlotUnlocked(index) ? CageStatus.Empty : CageStatus.Locked);
            }
        }

        private void setCageStatus(int index, CageStatus status)
        {
            OlympusDebug.Assert(index >= 0 && index < slaveInfos.Length);
            slaveInfos[index].CageStatus = status;
        }

        private void requestSlaves()
        {
            NetworkCore.Instance.Send(Message.RequestSlaves.Build(), null);
        }

        private void openOpponentDefeatedWindow()
        {
            goOpponentDefeatedWindow.SetActive(true);
        }

        private void redrawOpponentDefeatedWindow()
        {

        }

        /// <summary>
        /// Hides the popup, then sends the service period chosen by selectSettingTime for the
        /// selected cage. For example, with selectSettingTime 2 and three configured periods, the
        /// third period is sent. When the configuration lacks that index or the cage is empty, it
        /// returns without resetting the selection.
        /// </summary>
        private void closeOpponentDefeatedWindow()
        {
            goOpponentDefeatedWindow.SetActive(false);

            if (SlaveCore.Instance.SlaveConfig.SlaveServicePeriods == null
                 || SlaveCore.Instance.SlaveConfig.SlaveServicePeriods.Count <= selectSettingTime)
            {
                return;
            }

            var servicePeriod = SlaveCore.Instance.SlaveConfig.SlaveServicePeriods[selectSettingTime];

             var character = GameWorld.Instance.CurrentCharacter;
             var slave = character.GetSlave(SelectedCageIndex);//指定第几个奴隶

             if (slave == null)
             {
                 return;
             }

            // Reinit on pop again;
            selectSettingTime = 0;
            for (var i = 0; i < goSettingButtons.Count; i++)
            {
                goSettingButtons[i].transform.Find("SelectEffect").gameObject.SetActive(selectSettingTime == i);
            }

            // 修改服务时间
            NetworkCore.Instance.Send(Message.SetSlaveServicePeriod.Build(slave.UID, servicePeriod), null);
        }

        private void onClickCage(GameObject go)
        {
            // Array.IndexOf on gosCage gives the same index slaveInfos uses, because Awake filled
            // both arrays from the same name-derived index.
            SelectedCageIndex = Array.IndexOf(gosCage, go); // 玩家选择了这个笼子

            redrawHarvestAndBleedWhiteButtons();
            var status = slaveInfos[SelectedCageIndex].CageStatus; // 获取这个笼子的状态，准备 根据笼子的状态 作出相应动作
            // Only an Empty cage raises OnPreStartCapture. Clicking other cages only updates the
            // selection and the adjust button.
            if (status == CageStatus.Empty)
            {
                if (OnPreStartCapture != null)
                    OnPreStartCapture();
            }
            else
            {
            }
        }

        /// <summary>
        /// The request amount is the total output for the slave's level and the seconds since
        /// capture, minus what was already harvested from that cage, with a null harvested list
        /// counted as 0. For example, output 150 minus 100 harvested sends 50; if 150 was already
        /// harvested, nothing is sent.
        /// </summary>
        private void onClickHarvestButton()
        {
            var character = GameWorld.Instance.CurrentCharacter;
            if (character.Slaves == null || character.Slaves[SelectedCageIndex] == null)
            {
                return;
            }

            var seconds = character.ElapsedTimeSpansSinceCapture[SelectedCageIndex].TotalSeconds;
            var outputMoney = character.GetOutputMoneyFromSlave(character.Slaves[SelectedCageIndex].Level, seconds, SelectedCageIndex);
            var harvestedMoney = 0;
            if (character.HarvestedMoneyFromSlaves != null)
            {
                harvestedMoney = character.HarvestedMoneyFromSlaves[SelectedCageIndex];
            }
            var harvestMoney = outputMoney - harvestedMoney;
            if (harvestMoney > 0)
            {
                NetworkCore.Instance.Send(Message.HarvestMoneyFromSlave.Build(character.Slaves[SelectedCageIndex].UID, harvestMoney), null);
            }
        }

        /// <summary>
        /// When the guard formation is not cached, it is requested as an online operation, and
        /// handleOnFormationForSlaveGuardEnd later opens the same GUI. Otherwise the formation GUI
        /// opens at once, centred on the SlaveStage scene.
        /// </summary>
        private void onClickAdjustButton()
        {
            var character = GameWorld.Instance.CurrentCharacter;
            var slave = character.GetSlave(SelectedCageIndex);//指定第几个奴隶

            if (slave == null)
            {
                NotifyCore.DisplayTextNotify("■ 呃啊！这个家伙突然间就消失了 ■\n看来只能再找一个了");
                return;
            }


            if (character.FormationForSlaveGuard == null)
            {
                OperationCore.Instance.DoOnlineOperation(OperationType.RequestFormationForSlaveGuard,
                Message.RequestFormationForSlaveGuard.Build(), false);

            }
            else
            {
                var stage = GameStageManager.Instance.CurrentStage;
                OlympusDebug.Assert(stage is SlaveStage);

                GUIManager.Instance.OpenGUI(GUITab.SlaveGuardFormation, ((SlaveStage)stage).SceneCenter);
            }
        }

        private void onClickCloseButton()
        {

            // Subscribers run before ChangeStage leaves for the city town stage.
            if (OnPreClosePanel != null)
                OnPreClosePanel();

            GameStageManager.Instance.ChangeStage(StageTag.CityTown);
        }

        /// <summary>
        /// Follows the same formation flow as the adjust button. It first closes the popup, and
        /// closing the popup sends the chosen service period for the selected cage.
        /// </summary>
        private void onClickDispatchButton() // 派遣：奴隶防守 布阵
        {
            var character = GameWorld.Instance.CurrentCharacter;
            var slave = character.GetSlave(SelectedCageIndex);//指定第几个奴隶

            if (slave == null)
            {
                NotifyCore.DisplayTextNotify("■ 呃啊！这个家伙突然间就消失了 ■\n看来只能再找一个了");
                return;
            }

            closeOpponentDefeatedWindow();

            if (character.FormationForSlaveGuard == null)
            {
                OperationCore.Instance.DoOnlineOperation(OperationType.RequestFormationForSlaveGuard,
                Message.RequestFormationForSlaveGuard.Build(), false);
            }
            else
            {
                var stage = GameStageManager.Instance.CurrentStage;
                OlympusDebug.Assert(stage is SlaveStage);

                GUIManager.Instance.OpenGUI(GUITab.SlaveGuardFormation, ((SlaveStage)stage).SceneCenter);
            }
        }

        void onClickSetServicePeriod(GameObject sender)
        {
            // The clicked object is a child of a period button, so its parent is looked up. Clicks
            // from anything outside goSettingButtons are ignored.
            var settingButton = sender.transform.parent.gameObject;
            if (!goSettingButtons.Contains(settingButton))
            {
                return;
            }

            var nextSelectSettingTime = goSettingButtons.IndexOf(settingButton);
            // Re-clicking the current choice does nothing; otherwise the SelectEffect moves from
            // the old button to the new one.
            if (selectSettingTime == nextSelectSettingTime)
            {
                return;
            }

            goSettingButtons[selectSettingTime].transform.Find("SelectEffect").gameObject.SetActive(false);
            selectSettingTime = nextSelectSettingTime;
            goSettingButtons[selectSettingTime].transform.Find("SelectEffect").gameObject.SetActive(true);
        }

        void onClickCloseOpponentDefeatedWindowButton()
        {
            closeOpponentDefeatedWindow();
        }

        #endregion

        #region 界面绘制逻辑

        /// <summary>
        /// OnPreClosePanel is raised by onClickCloseButton before the stage change.
        /// OnPreStartCapture is raised when an Empty cage is clicked.
        /// </summary>
        public event Action OnPreClosePanel;
        public event Action OnPreStartCapture;

        private Transform cagesParent;

        private UILabel labelForce;
        private UILabel labelMoney;
        private UILabel labelEnergy;

        private UnityEngine.GameObject goButtonAdjust;
        private UnityEngine.GameObject goCageAndOpponentCommon;
        private UnityEngine.GameObject goCagePanel;
        private UnityEngine.GameObject goCandidateSlavePanel;
        private UnityEngine.GameObject goReportPanel;

        /// <summary>
        /// Holds one cage's view references, filled once in Awake. CageStatus is the stored state
        /// that redrawCage and onClickCage read.
        /// </summary>
        public class SlaveInfoContainer
        {
            public Transform Parent;
            public string UID;
            public Dictionary<CageStatus, GameObject> statusToCageElement;
            public CageStatus CageStatus;
            public GameObject GoCageSelected;
            public UILabel LabelUnlockLevel;
            public Transform TransModelParent;
            public UILabel LabelName;
            public UILabel LabelRemainingServiceTime;
            public UILabel LabelNumHarvest;
            public UILabel LabelNumHarvestHour;
        }

        private SlaveInfoContainer[] slaveInfos;
        private GameObject[] gosCage;

        /// <summary>
        /// The arrays are indexed by cage and created lazily with MaxSlaveNum entries.
        /// slaveResources holds the loader for each occupied cage, and cachedSlaveResources keeps
        /// loaders of lost slaves until Dispose releases them.
        /// </summary>
        private CharacterResource[] slaveResources;
        private List<CharacterResource> cachedSlaveResources;
        /// <summary>
        /// slaveSurfaces records the Surface each loaded model was built from.
        /// loadAndShowSlaveModel compares it with the slave's current Surface to decide whether to
        /// reload.
        /// </summary>
        private GameObject[] slaveModels;
        private uint[] slaveSurfaces;

        // 侵犯界面 弹框 窗口 按钮
        private GameObject goOpponentDefeatedWindow;
        private List<GameObject> goSettingButtons;

        /// <summary>
        /// Indexes both goSettingButtons and SlaveServicePeriods, and is reset to 0 by Init and
        /// after a period is sent.
        /// </summary>
        private int selectSettingTime;

        /// <summary>
        /// Cages are drawn from their stored statuses, so refreshCageStatus or setCageStatus must
        /// run first for a change to appear.
        /// </summary>
        private void redraw()
        {
            redrawForce();
            redrawMoney();
            redrawEnergy();
            redrawHarvestAndBleedWhiteButtons();//根据当前是否已俘虏gosCage[SelectedCageIndex]笼子 设置显示

            redrawAllCages();
        }

        private void redrawForce()
        {
            labelForce.text = GameWorld.Instance.CurrentCharacter.GetTotalForce().ToString();
        }

        private void redrawMoney()
        {
            labelMoney.text = Utils.FormatMoneyStr((GameWorld.Instance.CurrentCharacter).Money);
        }

        private void redrawEnergy()
        {
            // The energy label's parent container is hidden in Capture mode and shown for every
            // other action type.
            labelEnergy.transform.parent.gameObject.SetActive(this.ActionType != SlaveActionType.Capture);

            labelEnergy.text = GameWorld.Instance.CurrentCharacter.Energy.ToString();
        }

        private void redrawHarvestAndBleedWhiteButtons()//根据奴隶是否已成功俘虏 点击相应笼子 显示相应信息
        {
            // The adjust button appears only when a cage is selected and that cage holds a slave.
            if (SelectedCageIndex != -1 && GameWorld.Instance.CurrentCharacter.GetSlave(SelectedCageIndex) != null)
            {
                goButtonAdjust.SetActive(true);
            }
            else
            {
                goButtonAdjust.SetActive(false);
            }
        }

        private void redrawAllCages()
        {
            for (var index = 0; index < slaveInfos.Length; index++)
            {
                redrawCage(index);
            }
        }

        /// <summary>
        /// Out-of-range indices are ignored. Empty cages get only their element toggled, while
        /// Locked and Working also refresh their labels.
        /// </summary>
        private void redrawCage(int index)
        {
            if (index < 0 || index >= slaveInfos.Length)
                return;
            var info = slaveInfos[index];
            foreach (var status in info.statusToCageElement.Keys)
            {
                info.statusToCageElement[status].SetActive(status == info.CageStatus);
            }

            switch (info.CageStatus)
            {
                case CageStatus.Locked:
                    redrawUnlockLevel(index);
                    break;
                case CageStatus.Working:
                    redrawSlaveInfo(index);
                    break;
            }
        }

        private void redrawUnlockLevel(int index)
        {
            OlympusDebug.Assert(index >= 0 && index < slaveInfos.Length);
            // The unlock level is looked up per cage index from SlaveCore.
            slaveInfos[index].LabelUnlockLevel.text = string.Format("Lv.{0}开启", SlaveCore.Instance.GetSlotUnlockLevel(index));
        }

        private void redrawSlaveInfo(int slaveIndex)
        {
            var character = GameWorld.Instance.CurrentCharacter;


            if (character.Slaves == null || character.Slaves[slaveIndex] == null)
            {
                return;
            }

            // Only the name and remaining time are drawn here. The harvest amount and hourly rate
            // are updated by handleOnElapsedSecondsSinceCaptureChanged.
            redrawSlaveName(slaveIndex);
            redrawRemainingServiceTime(slaveIndex);
        }

        private void redrawSlaveName(int index)
        {
            OlympusDebug.Assert(index >= 0 && index < slaveInfos.Length);
            slaveInfos[index].LabelName.text = GameWorld.Instance.CurrentCharacter.GetSlave(index).Name;
        }

        private void redrawRemainingServiceTime(int index)
        {
            var character = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(index >= 0 && index < slaveInfos.Length && index < character.ElapsedTimeSpansSinceCapture.Length);
            // The period in hours comes from the slave's own record, or from the configured
            // default when there is no record list or no record for this cage.
            var servicePeriod = character.SlaveRecords == null || character.SlaveRecords[index] == null ? SlaveCore.Instance.SlaveConfig.SlaveServicePeriod : character.SlaveRecords[index].SlaveServicePeriod;
            // Remaining time is the period minus the time elapsed since capture, clamped at zero.
            // For example, an 8-hour period with 2:30:15 elapsed shows 05:29:45; the bracketed hex
            // codes are NGUI colour tags.
            var t = TimeSpan.FromHours(servicePeriod) - character.ElapsedTimeSpansSinceCapture[index];
            if (t < TimeSpan.Zero)
                t = TimeSpan.Zero;
            slaveInfos[index].LabelRemainingServiceTime.text = string.Format("[fff5af]奴役时间[-] [00ff00]{0:00}:{1:00}:{2:00}[-]", t.Hours, t.Minutes, t.Seconds);
        }

        private void redrawHarvestPerHour(int index)
        {
            var character = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(index >= 0 && index < slaveInfos.Length && index < character.ElapsedTimeSpansSinceCapture.Length);
            var slaveRecord = character.SlaveRecords[index];
            if (slaveRecord != null)
            {
                // Scales the formula's result by 3600 and truncates it to an int, so a value of
                // 0.05 is shown as 180 per hour.
                int rewardPerHour = (int)(Formulas.CalcSlaveProductMoney(slaveRecord.TotalForce, slaveRecord.SlaveLv) * 3600);
                slaveInfos[index].LabelNumHarvestHour.text = string.Format("{0}/小时", rewardPerHour);


            }
            
        }

        private void redrawHarvestableMoney(int index)
        {
            var character = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(index >= 0 && index < slaveInfos.Length && index < character.Slaves.Length && index < character.SlaveRecords.Length);
            var slaveRecord = character.SlaveRecords[index];
            // A cage without a record shows 0.
            int productMoney = slaveRecord != null ? slaveRecord.CurrentProductMoney() : 0;
            slaveInfos[index].LabelNumHarvest.text = productMoney.ToString();
        }

        #endregion


        #region 界面行为控制
        #region 奴隶模型

        private void loadAndShowSlaveModel(int index)
        {
            var character = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(character != null);

            // If a model is already loaded for this cage and was built from the same Surface,
            // nothing is reloaded. A changed Surface triggers a new load whose result replaces the
            // old model.
            if (isSlaveModelLoaded(index))
            {
                var slave = character.GetSlave(index);
                OlympusDebug.Assert(slave != null);
                OlympusDebug.Assert(slaveSurfaces != null && index < slaveSurfaces.Length);
                if (slaveSurfaces[index] == slave.Surface)
                {
                    return;
                }
            }

            loadSlaveModel(index, (GameObject slaveModel) =>
            {
                cacheSlaveModel(slaveModel, index);
                placeSlaveModel(slaveModel, index);

                // The model is placed under its cage in every case but only shown while the
                // current stage is a SlaveStage.
                if (GameStageManager.Instance.CurrentStage is SlaveStage)
                {
                    showSlaveModel(slaveModel, true);
                }
            });
        }

        private void loadSlaveModel(int index, Action<GameObject> todo)
        {
            var character = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(character != null);

            var slave = character.GetSlave(index);
            OlympusDebug.Assert(slave != null);

            // Surface and UID are captured now. The completion callback checks that the same slave
            // still occupies the cage when loading ends.
            var surface = slave.Surface;
            var uid = slave.UID;

            {
                string name = CharacterResource.GetCharacterModelName(surface);


                var cr = new CharacterResource(name, null);
                // Only the Idle clip is requested, which is the clip showSlaveModel plays.
                cr.AddAnimationClip("Idle", false);
                if (slaveResources == null)
                {
                    slaveResources = new CharacterResource[SlaveCore.Instance.SlaveConfig.MaxSlaveNum];
                }
                // The new loader replaces whatever slaveResources held for this cage.
                slaveResources[index] = cr;
                cr.OnComplete += () =>
                {
                    var slave0 = character.GetSlave(index);
                    // If the cage was emptied while loading, the loaded object is destroyed and
                    // neither the surface nor the model is recorded.
                    if (slave0 == null)
                    {
                        UnityEngine.Object.Destroy(cr.Resource);
                    }
                    else
                    {
                        OlympusDebug.Assert(slave0.UID.Equals(uid));
                        cacheSlaveSurface(surface, index);
                        if (todo != null)
                        {
                            todo(cr.Resource);
                        }
                    }
                };
            }
        }

        private void showSlaveModel(GameObject slaveModel, bool show)
        {
            if (slaveModel == null)
                return;
            if (show)
            {
                slaveModel.SetActive(true);
                // Idle is replayed every time a model is shown, including each switch back to the
                // Slave window.
                CommonUtils.PlayAnim(slaveModel, "Idle");
            }
            else
            {
                slaveModel.SetActive(false);
            }
        }

        private bool isSlaveModelLoaded(int index)
        {
            if (slaveModels != null && index >= 0 && index < slaveModels.Length && slaveModels[index] != null)
            {
                return true;
            }

            return false;
        }

        private void cacheSlaveModel(GameObject slave, int index)
        {
            if (slaveModels == null)
            {
                slaveModels = new GameObject[SlaveCore.Instance.SlaveConfig.MaxSlaveNum];
            }
            OlympusDebug.Assert(index < slaveModels.Length);
            // Destroys any earlier model in this slot first, so each cage holds at most one model.
            destroySlaveModel(index);
            slaveModels[index] = slave;
        }

        private void cacheSlaveSurface(uint surface, int index)
        {
            if (slaveSurfaces == null)
            {
                slaveSurfaces = new uint[SlaveCore.Instance.SlaveConfig.MaxSlaveNum];
            }
            OlympusDebug.Assert(index < slaveSurfaces.Length);
            slaveSurfaces[index] = surface;
        }

        private void placeSlaveModel(GameObject slaveModel, int index)
        {
            if (slaveModel == null)
                return;
            OlympusDebug.Assert(index >= 0 && index < slaveInfos.Length);
            var trans = slaveModel.transform;
            trans.parent = slaveInfos[index].TransModelParent;

            trans.localPosition = Vector3.zero;
            // The model sits at the cage's ModelParent with no offset, turned 180 degrees around
            // Y. It is moved to the CustomUI layer so it renders with the interface.
            trans.localRotation = Quaternion.Euler(0, 180, 0);
            trans.localScale = Vector3.one;
            CommonUtils.SetLayer(slaveModel, "CustomUI"); // 渲染为UI对象
        }

        private void destroySlaveModels()
        {
            if (slaveModels != null)
            {
                for (var index = 0; index < slaveModels.Length; index++)
                {
                    destroySlaveModel(index);
                }
                slaveModels = null;
            }
        }

        private void destroySlaveModel(int index)
        {
            if (slaveModels == null || index < 0 || index >= slaveModels.Length || slaveModels[index] == null)
                return;
            // Object.Destroy takes effect only at the end of the frame, so the model is
            // deactivated first to leave view immediately.
            showSlaveModel(slaveModels[index], false);
            UnityEngine.Object.Destroy(slaveModels[index]);
            slaveModels[index] = null;
        }
        #endregion

        /// <summary>
        /// Marks the cage Working, redraws it, then loads its model, which is skipped if a model
        /// with the same Surface is already there.
        /// </summary>
        private void obtainSlave(int index)
        {
            setCageStatus(index, CageStatus.Working);
            redrawCage(index);
            loadAndShowSlaveModel(index);
        }

        private void loseSlave(int index)
        {
            setCageStatus(index, CageStatus.Empty);
            redrawCage(index);
            // The loader is not released here. It moves to cachedSlaveResources and is released in
            // Dispose, after which the cage's model is destroyed.
            cachedSlaveResources.Add(slaveResources[index]);
            slaveResources[index] = null;
            destroySlaveModel(index);
        }
        #endregion

        #region 事件处理区
        /// <summary>
        /// Every slave change is handled as a gain, so the cage is set to Working and a model is
        /// loaded.
        /// </summary>
        private void handleOnSlaveChanged(int index)
        {
            obtainSlave(index);
        }

        private void handleOnCaptureSlaveSucceeded(int slaveIndex)
        {
            // The popup opened here acts on SelectedCageIndex when it closes, which is the cage
            // last clicked, not slaveIndex.
            SwitchToWindow(WindowType.Slave);
            obtainSlave(slaveIndex);
            redrawHarvestAndBleedWhiteButtons();
            openOpponentDefeatedWindow();
            redrawOpponentDefeatedWindow();
        }

        private void handleOnCaptureSlaveFailed()
        {
        }

        private void handleOnRobSlaveSucceeded(int slaveIndex)
        {
            // A rob success only refreshes the money and requests a new rob list; no cage changes
            // here.
            redrawMoney();
            NetworkCore.Instance.Send(Message.RequestRobSlaves.Build(), null);
        }

        private void handleOnRobSlaveFailed()
        {
        }

        private void handleOnElapsedSecondsSinceCaptureChanged()
        {
            var character = GameWorld.Instance.CurrentCharacter;
            if (character.Slaves == null)
            {
                return;
            }

            // Updates the time, harvestable amount and hourly rate only for occupied slots. Empty
            // entries are skipped.
            for (var index = 0; index < character.Slaves.Length; index++)
            {
                if (character.Slaves[index] == null)
                {
                    continue;
                }
                redrawRemainingServiceTime(index);
                redrawHarvestableMoney(index);
                redrawHarvestPerHour(index);
            }
        }

        private void handleOnEnergyChanged()
        {
            redrawEnergy();
        }


        private void handleOnHarvestMoneyFromSlaveSucceeded(int slaveIndex, int harvestMoney)
        {
             // Only the money and this cage's harvestable label change; the slave stays in its
             // cage.
             NotifyCore.DisplayTextNotify("获得金钱" + harvestMoney);
            redrawMoney();
            redrawHarvestableMoney(slaveIndex);
        }

        private void handleOnBleedSlaveWhiteSucceeded(int slaveIndex, int harvestMoney)
        {
            NotifyCore.DisplayTextNotify("获得金钱" + harvestMoney);
            redrawMoney();
            // Losing the slave empties its cage. The following redraw hides the adjust button if
            // that cage was the one selected.
            loseSlave(slaveIndex);
            redrawHarvestAndBleedWhiteButtons();
        }

        private void handleOnLiberateSlaveSucceeded(int slaveIndex, int harvestMoney)
        {
            NotifyCore.DisplayTextNotify("获得金钱" + harvestMoney);
            redrawMoney();
            // Follows the same loss sequence as the bleed-white handler: notify, update the money,
            // empty the cage, then update the adjust button.
            loseSlave(slaveIndex);
            redrawHarvestAndBleedWhiteButtons();
        }

        //奴役时间结束，系统自动收取奴隶伙食费并且该奴隶自动逃跑（销毁）
        private void handleOnSlaveExpired(int slaveIndex, string slaveName, int harvestMoney)
        {
           
            // Announces the final amount, then empties the cage the same way as the other loss
            // handlers.
            NotifyCore.DisplayTextNotify(string.Format("■ {0}奴役时间结束，获得金钱{1} ■", slaveName, harvestMoney));
            redrawMoney();
            loseSlave(slaveIndex);
            redrawHarvestAndBleedWhiteButtons();
        }

        private void handleOnSlaveIsRobbed(int slaveIndex, string slaveName, string robberName, int harvestMoney)
        {
            // Shows the robber, the slave and the money received before the cage is emptied.
            NotifyCore.DisplayTextNotify(string.Format("■ 不好啦！{0}抢走了您的奴隶{1} ■\n您只获得金钱{2}", robberName, slaveName, harvestMoney));
            redrawMoney();
            // Like the other loss handlers, this one calls loseSlave to empty the cage and drop
            // the model.
            loseSlave(slaveIndex);
            redrawHarvestAndBleedWhiteButtons();
        }

        private void handleOnFormationForSlaveGuardEnd()
        {
            // Completes the operation that the adjust or dispatch button started, then opens the
            // formation GUI. The cast requires the current stage to be a SlaveStage.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestFormationForSlaveGuard);

            var stage = GameStageManager.Instance.CurrentStage;
            OlympusDebug.Assert(stage is SlaveStage);

            GUIManager.Instance.OpenGUI(GUITab.SlaveGuardFormation, ((SlaveStage)stage).SceneCenter);
        }

        #endregion
    }
}
