/*
 * Shows the opponents for capturing or robbing a slave and starts the fight against the one
 * picked. Awake builds one UI slot per child of the opponent anchor and hides them all.
 * RedrawCandidateSlaveInfo fills a slot from either the candidate list or the rob list, chosen by
 * the Slave panel's ActionType. SelectSlave checks the pick, records SelectedSlaveIndex and
 * requests the PVP opponent info. The character event handlers registered in Init and removed in
 * Close complete the pending online operation and show a notice; when opponent info arrives, the
 * mission formation is fetched if it is missing, then the SlaveFormation tab opens.
 */
using System;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.RoundCombat;
using SolriVio.Message;
using SlaveAttribute = SolriVio.Base.SlaveAttribute;

namespace SolriVio.Client.Olympus
{
    public class CandidateSlavePanel : SubGUIBehaviour
    {
        /// <summary>
        /// Widgets of one on-screen slot; UID is written by RedrawCandidateSlaveInfo and later read
        /// by startCombat to name the target.
        /// </summary>
        public class CandidateSlaveInfoContainer
        {
            public Transform Parent;
            public string UID;
            public UILabel LabelLevel;
            public UILabel LabelForce;
            public UILabel LabelName;
            public GameObject GoRob;
            public GameObject GoReward;
        }

        /// <summary>
        /// Slot i sits under the anchor child whose name's first number is i + 1.
        /// </summary>
        private CandidateSlaveInfoContainer[] candidateSlaveInfos;
        private GameObject goOpponentTemplete;
        public event Action OnBackFromCandidateSlavePanel;
        public event Action OnConfirmRob;

        /// <summary>
        /// -1 until a pick passes SelectSlave; the indexed handlers ignore events for any other
        /// slot.
        /// </summary>
        public int SelectedSlaveIndex { get; private set; }


        private void Awake()
        {
            GameObjectRef gor = GetComponent<GameObjectRef>();

            this.goOpponentTemplete = gor["Opponent_Template"];
            Transform anchor = gor["Anchor_Opponent"].transform;

            this.candidateSlaveInfos = new CandidateSlaveInfoContainer[anchor.childCount];
            // The copies must exist before the second loop, whose Find calls look under each child
            // for "Player/...", the name given here.
            foreach (Transform t in anchor)
            {
                GameObject player = Instantiate(goOpponentTemplete) as GameObject;
                player.transform.parent = t;
                player.transform.localPosition = Vector3.zero;
                player.transform.localScale = Vector3.one;
                player.name = "Player";
            }

            foreach (Transform t in anchor)
            {
                // For example, a child whose name's first number is 3 fills slot 2; the array is
                // sized by childCount, so the numbers must run from 1 to childCount.
                int index = CommonUtils.GetFirstNumber(t.gameObject.name) - 1;
                candidateSlaveInfos[index] = new CandidateSlaveInfoContainer();
                candidateSlaveInfos[index].Parent = t;
                candidateSlaveInfos[index].LabelLevel = t.Find("Player/Label_Lv").GetComponent<UILabel>();
                candidateSlaveInfos[index].LabelForce = t.Find("Player/Label_Force/Label_Force").GetComponent<UILabel>();
                candidateSlaveInfos[index].LabelName = t.Find("Player/Label_Name").GetComponent<UILabel>();
                candidateSlaveInfos[index].GoRob = t.Find("Player/Label_Loot").gameObject;
                candidateSlaveInfos[index].GoReward = t.Find("Player/Label_Reward").gameObject;
            }

            // Slots stay hidden until RedrawCandidateSlaveInfo fills and shows them.
            HideCandidateSlaveInfos();

            SelectedSlaveIndex = -1;
        }

        public override void Init()
        {
            base.Init();

            // Subscribes to the character current at Init; Close must run while that same
            // character is current so the same handlers come off.
            registerEventHandlers();
        }

        public override void Close()
        {
            base.Close();

            this.HideCandidateSlaveInfos();

            deregisterEventHandlers();
        }

        public void HideCandidateSlaveInfos()
        {
            // Guards against a call before Awake has built the slots.
            if (this.candidateSlaveInfos == null)
                return;

            foreach (CandidateSlaveInfoContainer info in this.candidateSlaveInfos)
            {
                info.Parent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The list is chosen by the Slave panel's ActionType: CandidateSlaves for Capture,
        /// RobSlaves otherwise. A null list or a null entry leaves the slot as it was.
        /// </summary>
        public void RedrawCandidateSlaveInfo(int index)
        {

            SlavePanelGUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.Slave) as SlavePanelGUIBehaviour;
            SlaveAttribute[] slaves;
            if (panel.ActionType == SlaveActionType.Capture)
            {
                slaves = GameWorld.Instance.CurrentCharacter.CandidateSlaves;
            }
            else
            {
                slaves = GameWorld.Instance.CurrentCharacter.RobSlaves;
            }


            if (slaves == null)
                return;
            OlympusDebug.Assert(index >= 0 && index < slaves.Length);
            SlaveAttribute slave = slaves[index];
            if (slave == null)
                return;

            // A slave with an OwnerAttribute shows the owner's level and force instead of its own.
            int level = slave.OwnerAttribute != null ? slave.OwnerAttribute.Level : slave.Level;
            int force = slave.OwnerAttribute != null ? slave.OwnerAttribute.Force : slave.Force;

            OlympusDebug.Assert(index < candidateSlaveInfos.Length);
            candidateSlaveInfos[index].UID = slave.UID;
            candidateSlaveInfos[index].LabelName.text = slave.Name;
            candidateSlaveInfos[index].LabelLevel.text = "Lv." + level.ToString();
            candidateSlaveInfos[index].LabelForce.text = force.ToString();

            candidateSlaveInfos[index].Parent.gameObject.SetActive(true);

            if (panel.ActionType == SlaveActionType.Capture)
            {
                candidateSlaveInfos[index].GoRob.SetActive(false);
                candidateSlaveInfos[index].GoReward.SetActive(true);

                SlaveAttribute attrb = slave;

                UILabel labelReward = candidateSlaveInfos[index].GoReward.transform.Find("Label_Reward").gameObject.GetComponent<UILabel>();
                // The cast truncates: if the rate came back as 0.25, the label would read 900.
                int hourlyReward = (int)(Formulas.CalcSlaveProductMoney(0, attrb.Level) * 3600);// get per hour.
                labelReward.text = string.Format("{0}/小时",
                    hourlyReward);
            }
            else
            {
                candidateSlaveInfos[index].GoRob.SetActive(true);
                candidateSlaveInfos[index].GoReward.SetActive(false);

                // Entries of the rob list are read as RobSlaveAttribute to get robbedMoney.
                RobSlaveAttribute attrb = slave as RobSlaveAttribute;
                UILabel labelRob = candidateSlaveInfos[index].GoRob.transform.Find("Label_Reward").gameObject.GetComponent<UILabel>();
                labelRob.text = attrb.robbedMoney.ToString();
            }

        }

        /// <summary>
        /// Checks the pick before any request is sent: one of the player's own slaves is refused,
        /// and robbing also needs enough energy. Only a pick that passes sets SelectedSlaveIndex
        /// and starts combat.
        /// </summary>
        public void SelectSlave(int index)
        {
            Character character = GameWorld.Instance.CurrentCharacter;

            SlavePanelGUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.Slave) as SlavePanelGUIBehaviour;
            if (panel.ActionType == SlaveActionType.Capture)
            {
                SlaveAttribute slave = character.GetCandidateSlave(index);
                OlympusDebug.Assert(slave != null);
                if (character.IsMySlave(slave.UID))
                {
                    NotifyCore.DisplayTextNotify("■ 对方已经是你的奴隶啦 ■");
                    return;
                }

                this.SelectedSlaveIndex = index;
            }
            else
            {
                SlaveAttribute slave = character.GetRobSlave(index);
                OlympusDebug.Assert(slave != null);
                if (character.IsMySlave(slave.UID))
                {
                    NotifyCore.DisplayTextNotify("■ 对方已经是你的奴隶啦 ■");
                    return;
                }

                // Energy must be at least RobSlaveEnergyCost: with energy 4 and cost 5 the rob is
                // refused.
                if (character.Energy < SlaveCore.Instance.SlaveConfig.RobSlaveEnergyCost)
                {
                    NotifyCore.DisplayTextNotify("■ 活力不足 ■");
                    return;
                }

                this.SelectedSlaveIndex = index;
            }

            startCombat();

        }


        /// <summary>
        /// Each handler added here has a matching removal in deregisterEventHandlers; the two lists
        /// must stay in step.
        /// </summary>
        private void registerEventHandlers()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(character != null);

            character.OnCaptureSlaveInvalid += handleOnCaptureSlaveInvalid;
            character.OnSlaveIsUnderProtection += handleOnSlaveIsUnderProtection;

            character.OnRobSlaveInvalid += handleOnRobSlaveInvalid;
            character.OnRobSlaveIsUnderProtection += handleOnRobSlaveIsUnderProtection;
            character.OnConfirmRobSlaveRequired += handleOnConfirmRobSlaveRequired;

            character.OnPVPOppoentInfoEnd += handleOnPVPOppoentInfoEnd;


            character.OnSlaveHasRobbed += handleOnSlaveHasRobbed;
            character.OnSlaveIsExpired += handleOnSlaveIsExpired;

            // Answers the formation request that handleOnPVPOppoentInfoEnd sends when no formation
            // is cached.
            character.OnFormationForMissionEnd += handleOnFormationForMissionEnd;
                
                
        }

        private void deregisterEventHandlers()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            OlympusDebug.Assert(character != null);

            character.OnCaptureSlaveInvalid -= handleOnCaptureSlaveInvalid;
            character.OnSlaveIsUnderProtection -= handleOnSlaveIsUnderProtection;

            character.OnRobSlaveInvalid -= handleOnRobSlaveInvalid;
            character.OnRobSlaveIsUnderProtection -= handleOnRobSlaveIsUnderProtection;
            character.OnConfirmRobSlaveRequired -= handleOnConfirmRobSlaveRequired;

            character.OnPVPOppoentInfoEnd -= handleOnPVPOppoentInfoEnd;

            character.OnSlaveHasRobbed -= handleOnSlaveHasRobbed;
            character.OnSlaveIsExpired -= handleOnSlaveIsExpired;

            character.OnFormationForMissionEnd -= handleOnFormationForMissionEnd;                
        }

        private void startCombat()
        {
            // Needs a valid SelectedSlaveIndex and the UID written by a redraw of that slot.
            OlympusDebug.Assert(candidateSlaveInfos[SelectedSlaveIndex] != null);
            string targetUID = candidateSlaveInfos[SelectedSlaveIndex].UID;
            
            SlavePanelGUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.Slave) as SlavePanelGUIBehaviour;
            if (panel.ActionType == SlaveActionType.Capture)
            {
                // The two branches differ only in CombatSource: Slave for capture, SlaveRob for
                // rob. The reply arrives through OnPVPOppoentInfoEnd.
                OperationCore.Instance.DoOnlineOperation(OperationType.RequestPVPOppoentInfo, RequestPVPOppoentInfo.Build(targetUID, CombatSource.Slave), false);
            }
            else
            {
                OperationCore.Instance.DoOnlineOperation(OperationType.RequestPVPOppoentInfo, RequestPVPOppoentInfo.Build(targetUID, CombatSource.SlaveRob), false);
            }
        }

        private void onClickBackButton()
        {
            if (OnBackFromCandidateSlavePanel != null)
                OnBackFromCandidateSlavePanel();
        }

        /// <summary>
        /// Sends a refresh request for the list that matches ActionType, with no callback.
        /// </summary>
        private void onClickRefreshButton()
        {
            SlavePanelGUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.Slave) as SlavePanelGUIBehaviour;
            if (panel.ActionType == SlaveActionType.Capture)
            {
                NetworkCore.Instance.Send(RefreshCandidateSlaves.Build(), null);
            }
            else
            {
                NetworkCore.Instance.Send(RefreshRobSlaves.Build(), null);
            }


         
        }
        /// <summary>
        /// Too few gems opens the gem acquisition prompt and stops; otherwise combat starts for the
        /// current SelectedSlaveIndex. Nothing in this method deducts gems.
        /// </summary>
        private void onClickConfirmCaptureCostGemButton()
        {
            if (GameWorld.Instance.CurrentCharacter.Gem < SlaveCore.Instance.SlaveConfig.CaptureCostGem)
            {
                GUIHelper.ResourceAcquireAppear(Resource.Gem);
                return;
            }
            startCombat();
        }
        /// <summary>
        /// Passed as the OK callback of the message box in handleOnConfirmRobSlaveRequired; it only
        /// raises OnConfirmRob.
        /// </summary>
        private void onClickConfirmRobButton()
        {
            if (OnConfirmRob != null)
                OnConfirmRob();
        }

        private void handleOnCaptureSlaveInvalid(int candidateSlaveIndex)
        {
            // Events about slots other than the current pick are ignored.
            if (candidateSlaveIndex != this.SelectedSlaveIndex)
                return;

            SlaveAttribute candidateSlave = GameWorld.Instance.CurrentCharacter.GetCandidateSlave(candidateSlaveIndex);
            OlympusDebug.Assert(candidateSlave != null);

            OperationCore.Instance.CompleteOnlineOperation(OperationType.StartCaptureSlave);
            NotifyCore.DisplayTextNotify("■ 本次抓捕不合法 ■");
        }

        private void handleOnRobSlaveInvalid(int robSlaveIndex)
        {
            if (robSlaveIndex != this.SelectedSlaveIndex)
                return;

            SlaveAttribute robSlave = GameWorld.Instance.CurrentCharacter.GetRobSlave(robSlaveIndex);
            OlympusDebug.Assert(robSlave != null);

            // The rob handlers also complete the StartCaptureSlave operation.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.StartCaptureSlave);
            NotifyCore.DisplayTextNotify("■ 本次抢夺不合法 ■");
        }


        /// <summary>
        /// The candidate is another's slave: the capture ends, and the player confirms the rob.
        /// </summary>
        private void handleOnConfirmRobSlaveRequired(int candidateSlaveIndex)
        {
            // Ends the pending capture operation before asking, so the confirm box is not blocked
            // behind it; Cancel has no callback.
            if (candidateSlaveIndex != this.SelectedSlaveIndex)
                return;

            OperationCore.Instance.CompleteOnlineOperation(OperationType.StartCaptureSlave);
            MessageBox.Instance.Show("■ 对方已是别人的奴隶，确定要抢夺吗？ ■", MessageBoxButtons.OK, onClickConfirmRobButton, MessageBoxButtons.Cancel, null);
        }

        private void handleOnSlaveIsUnderProtection(int candidateSlaveIndex)
        {
            if (candidateSlaveIndex != this.SelectedSlaveIndex)
                return;

            SlaveAttribute candidateSlave = GameWorld.Instance.CurrentCharacter.GetCandidateSlave(candidateSlaveIndex);
            OlympusDebug.Assert(candidateSlave != null);

            OperationCore.Instance.CompleteOnlineOperation(OperationType.StartCaptureSlave);
            NotifyCore.DisplayTextNotify("■ 奴隶正在受保护中 ■");
        }


        private void handleOnRobSlaveIsUnderProtection(int robSlaveIndex)
        {
            if (robSlaveIndex != this.SelectedSlaveIndex)
                return;

            SlaveAttribute robSlave = GameWorld.Instance.CurrentCharacter.GetRobSlave(robSlaveIndex);
            OlympusDebug.Assert(robSlave != null);

            OperationCore.Instance.CompleteOnlineOperation(OperationType.StartCaptureSlave);
            NotifyCore.DisplayTextNotify("■ 奴隶正在受保护中 ■");
        }

        /// <summary>
        /// Unlike the handlers above, this one and the next do not compare the index with
        /// SelectedSlaveIndex, so they react to any slot.
        /// </summary>
        private void handleOnSlaveHasRobbed(int index)
        {

            OperationCore.Instance.CompleteOnlineOperation(OperationType.StartCaptureSlave);
            NotifyCore.DisplayTextNotify("■ 奴隶被别人抓捕了 ■");
        }

        private void handleOnSlaveIsExpired(int index)
        {
            OperationCore.Instance.CompleteOnlineOperation(OperationType.StartCaptureSlave);
            NotifyCore.DisplayTextNotify("■ 奴隶被释放了 ■");
        }


        /// <summary>
        /// Completes the info request first. With no cached FormationForMission, the formation is
        /// requested and handleOnFormationForMissionEnd opens the tab later; otherwise the tab
        /// opens now.
        /// </summary>
        private void handleOnPVPOppoentInfoEnd()
        {
            OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestPVPOppoentInfo);

            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
                return;
            if (character.FormationForMission == null)
            {
                OperationCore.Instance.DoOnlineOperation(OperationType.RequestFormationForMission, RequestFormationForMission.Build(), false);           
            }
            else
            {
                GUIManager.Instance.OpenGUI(GUITab.SlaveFormation, true);
            }


        }

        private void handleOnFormationForMissionEnd()
        {
            // Completes the formation request before the formation tab opens.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestFormationForMission);
            GUIManager.Instance.OpenGUI(GUITab.SlaveFormation, true);

        }
    }
}
