/*
 * Paints the arena screen from the current character in GameWorld and keeps it current by
 * listening to that character's events. Awake caches the widgets once through GameObjectRef
 * lookups. Init resets the selection, hides the reward and shop panels, subscribes to the
 * character and calls redraw; Dispose must follow to unsubscribe and hide the slots again. Button
 * handlers send requests through OperationCore or NetworkCore. The matching character event then
 * completes the pending operation and redraws only the part it changed. A challenge runs as an
 * opponent-info request, then, only the first time, a formation request, and then the
 * ArenaFormation panel opens.
 */
namespace SolriVio.Client.Olympus
{
    using System;
    using SolriVio.Base;
    using SolriVio.Client;
    using SolriVio.Message;
    using UnityEngine;

    /// <summary>
    /// Arena screen: the player's ranking and challenge attempts, the opponent slots (one is
    /// selected at a time and its model is shown by ArenaStage), the guard fought while the player
    /// has no ranking yet, the cooldown with its paid skip, the ranking reward chest and the arena shop.
    /// Challenging an opponent first asks for its formation info, then opens the arena formation;
    /// that panel calls StartChallenge when the player confirms.
    /// </summary>
    public class ArenaGUIBehaviour : GUIBehaviour
    {
        /// <summary>Raised with the index that was selected before.</summary>
        public event Action<int> OnSelectedOpponentChanged;
        /// <summary>
        /// Raised by OnClickCloseButton before the stage changes.
        /// </summary>
        public event Action OnPreClosePanel;
        /// <summary>
        /// Raised with true when the purchase dialog opens and with false when either of its
        /// buttons closes it.
        /// </summary>
        public event Action<bool> OnShowBuyChallengeTimesDialog;
        /// <summary>Raised with true when the ranking reward panel or the shop opens and false when it closes.</summary>
        public event Action<bool> hasPanelOpened;

        private GameObject goGuard;
        private UILabel labelGuardLv;
        private UILabel labelGuardForce;
        /// <summary>
        /// Both arrays are indexed by slot number minus one and have one entry per child of the
        /// Opponents node.
        /// </summary>
        private GameObject[] goOpponents;
        private GameObjectRef[] opponentRefs;
        private GameObject goCoolingRoot;
        private UILabel labelCoolingDuration;
        private UILabel labelCoolingCost;
        private UILabel labelRanking;
        private UILabel labelTimesNum;
        private GameObject goRankingReward;
        private GameObject goRewardChest;
        private UILabel labelRankingForReward;
        private GameObject shopPanel;
        private ArenaShopPanel arenaShopPanel;

        /// <summary>
        /// Zero-based. Init resets it to the first slot, and only OnClickOpponent changes it after
        /// that.
        /// </summary>
        public int SelectedOpponentIndex { get; private set; }

        private void Awake()
        {
            GameObjectRef reference = GetComponent<GameObjectRef>();
            goGuard = reference["Guard"];
            GameObjectRef guardRef = goGuard.GetComponent<GameObjectRef>();
            labelGuardLv = guardRef["Lv"].GetComponent<UILabel>();
            labelGuardForce = guardRef["Force"].GetComponent<UILabel>();

            // Slots are named with a 1-based number, e.g. "Opponent2" is index 1.
            Transform opponentsNode = reference["Opponents"].transform;
            goOpponents = new GameObject[opponentsNode.childCount];
            opponentRefs = new GameObjectRef[opponentsNode.childCount];
            foreach (Transform slot in opponentsNode)
            {
                // The index comes from the name, not from the child order, so the numbers must run
                // from 1 to childCount without gaps or repeats; otherwise an index falls outside
                // the arrays or a slot stays null.
                int index = CommonUtils.GetFirstNumber(slot.gameObject.name) - 1;
                goOpponents[index] = slot.gameObject;
                opponentRefs[index] = slot.GetComponent<GameObjectRef>();
            }

            goCoolingRoot = reference["CoolDown"];
            labelCoolingDuration = reference["Label_CoolDown"].GetComponent<UILabel>();
            labelCoolingCost = reference["Label_Info"].GetComponent<UILabel>();
            labelRanking = reference["Label_Ranking"].GetComponent<UILabel>();
            labelTimesNum = reference["Label_Times_Num"].GetComponent<UILabel>();
            goRankingReward = reference["RankingReward"];
            goRewardChest = reference["Sprite_Reward"];
            labelRankingForReward = reference["Label_RankingForReward"].GetComponent<UILabel>();
            shopPanel = reference["ShopPanel"];
            if (arenaShopPanel == null)
            {
                arenaShopPanel = shopPanel.transform.Find("Anim").Find("Shop").gameObject.AddComponent<ArenaShopPanel>();
            }
            // The shop child is switched on here; whether the shop shows depends only on
            // shopPanel, which Init turns off.
            arenaShopPanel.gameObject.SetActive(true);

            goRankingReward.SetActive(false);
            // Slots stay hidden until RedrawOpponent has data to put in one.
            HideOpponents();
        }

        public override void Init()
        {
            SelectedOpponentIndex = 0;
            goRankingReward.SetActive(false);
            shopPanel.SetActive(false);
            // C# events accept duplicates, so each Init needs a Dispose before the next Init, or
            // every handler would run twice.
            registerEventHandlers();
            redraw();
        }

        public override void Refresh()
        {
            redraw();
        }

        public override void Dispose()
        {
            base.Dispose();
            deregisterEventHandlers();
            HideOpponents();
        }

        public void HideOpponents()
        {
            // goOpponents is filled in Awake; before that there is nothing to hide.
            if (goOpponents == null)
            {
                return;
            }
            foreach (GameObject goOpponent in goOpponents)
            {
                goOpponent.SetActive(false);
            }
        }

        public void RedrawGuard()
        {
            Guard guard = GameWorld.Instance.CurrentCharacter.ArenaGuard;
            goGuard.SetActive(guard != null);
            if (guard == null)
            {
                return;
            }
            labelGuardLv.text = "Lv." + guard.Level;
            labelGuardForce.text = guard.Force.ToString();
        }

        public void RedrawOpponent(int index)
        {
            // The opponent is fetched before the bounds check. A null opponent or an index past
            // the slots leaves that slot as it was, hidden or showing its last contents.
            ChallengeCharacter opponent = GameWorld.Instance.CurrentCharacter.GetArenaOpponent(index);
            if (opponent == null || index >= goOpponents.Length)
            {
                return;
            }
            GameObjectRef slotRef = opponentRefs[index];
            slotRef["Name"].GetComponent<UILabel>().text = opponent.Name;
            slotRef["Lv"].GetComponent<UILabel>().text = "Lv." + opponent.Level;
            slotRef["Force"].GetComponent<UILabel>().text = opponent.Force.ToString();
            slotRef["Ranking"].GetComponent<UILabel>().text = opponent.Ranking.ToString();
            // Only the selected slot shows its frame, which is why a change of selection redraws
            // both the old slot and the new one.
            slotRef["Sprite_Selected"].SetActive(index == SelectedOpponentIndex);
            goOpponents[index].SetActive(true);
        }

        public bool IsDisplayingOpponent()
        {
            // The first slot's own active flag is the test for whether opponents are on screen;
            // the other slots are not checked.
            return goOpponents != null && goOpponents.Length > 0 && goOpponents[0].activeSelf;
        }

        public GameObject GetOppoent1SpriteFrame()
        {
            // Reads the first slot, so at least one Opponent child must exist.
            return opponentRefs[0]["Sprite_Frame"];
        }

        public GameObject GetOppoent1ButtonChallenge()
        {
            return opponentRefs[0]["Button_Challenge"];
        }

        /// <summary>
        /// Sends the challenge of the selected opponent with both rankings as the client sees
        /// them; the server refuses it when either has changed.
        /// </summary>
        public void StartChallenge()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            ChallengeCharacter opponent = character.GetArenaOpponent(SelectedOpponentIndex);
            if (opponent == null)
            {
                return;
            }
            OperationCore.Instance.DoOnlineOperation(OperationType.ArenaChallengeStart,
                ArenaChallengeStart.Build(opponent.UID, character.Ranking, opponent.Ranking));
        }

        #region Button handlers
        public void OnClickCloseButton()
        {
            if (OnPreClosePanel != null)
            {
                OnPreClosePanel();
            }
            GameStageManager.Instance.ChangeStage(StageTag.CityTown);
        }

        /// <summary>
        /// Selects the slot the click came from (its name carries the 1-based number).
        /// </summary>
        public void OnClickOpponent(GameObject go)
        {
            int index = CommonUtils.GetFirstNumber(go.name) - 1;
            // An index outside the slots, or the slot already selected, changes nothing and raises
            // no event.
            if (index < 0 || index >= goOpponents.Length || index == SelectedOpponentIndex)
            {
                return;
            }
            int oldIndex = SelectedOpponentIndex;
            SelectedOpponentIndex = index;
            RedrawOpponent(oldIndex);
            RedrawOpponent(index);
            if (OnSelectedOpponentChanged != null)
            {
                // The event carries the old index; listeners read the new one from
                // SelectedOpponentIndex.
                OnSelectedOpponentChanged(oldIndex);
            }
        }

        public void OnClickChallengeButton()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // The checks run in this order. A character with 0 attempts and no ranking gets the
            // purchase dialog, not the guard fight.
            if (character.IsInArenaCooling)
            {
                NotifyCore.DisplayTextNotify("■ 冷却中 ■");
                return;
            }
            if (character.ArenaChallengeTimes <= 0)
            {
                showBuyChallengeTimesDialog();
                return;
            }
            if (character.Ranking <= 0)
            {
                // The guard fight goes straight through NetworkCore, so no OperationCore operation
                // is opened that a handler here would complete.
                NetworkCore.Instance.Send(ChallengeArenaGuard.Build());
                return;
            }
            ChallengeCharacter opponent = character.GetArenaOpponent(SelectedOpponentIndex);
            if (opponent == null)
            {
                return;
            }
            // This only asks for the opponent's info. The formation panel opens later, in
            // handleOnPVPOppoentInfoEnd.
            OperationCore.Instance.DoOnlineOperation(OperationType.RequestPVPOppoentInfo,
                RequestPVPOppoentInfo.Build(opponent.UID, CombatSource.Arena), false);
        }

        public void OnClickEliminateCoolingButton()
        {
            // The gem check against the configured cost happens on the client before anything is
            // sent; when gems are short, the acquisition prompt opens instead.
            if (GameWorld.Instance.CurrentCharacter.Gem < ArenaCore.Instance.ArenaConfig.EliminateCoolingCost)
            {
                GUIHelper.ResourceAcquireAppear(Resource.Gem);
                return;
            }
            OperationCore.Instance.DoOnlineOperation(OperationType.EliminateArenaCooling, EliminateArenaCooling.Build(), false);
        }

        public void OnClickRewardButton()
        {
            goRankingReward.SetActive(true);
            redrawRankingReward();
            if (hasPanelOpened != null)
            {
                hasPanelOpened(true);
            }
        }

        public void OnClickCloseRewardButton()
        {
            goRankingReward.SetActive(false);
            if (hasPanelOpened != null)
            {
                hasPanelOpened(false);
            }
        }

        public void OnClickReceiveRewardButton()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // Nothing is sent without a reward ranking or when the reward has already been
            // received.
            if (character.RankingForReward <= 0 || character.IsArenaRankRewardRecieved)
            {
                return;
            }
            OperationCore.Instance.DoOnlineOperation(OperationType.RecieveArenaRankReward, RecieveArenaRankReward.Build(), false);
        }

        public void OnClickShopButton()
        {
            shopPanel.SetActive(true);
            arenaShopPanel.Init();
            // As the titan and sanctuary screens: the arena's other controls hide while the shop is open
            // (Button_Close would leave it undisposed); closing it shows them again, as far as redraw lets them.
            foreach (Transform control in transform)
            {
                control.gameObject.SetActive(control.gameObject == shopPanel);
            }
            if (hasPanelOpened != null)
            {
                hasPanelOpened(true);
            }
        }

        public void OnClickCloseShopButton()
        {
            arenaShopPanel.Dispose();
            shopPanel.SetActive(false);
            foreach (Transform control in transform)
            {
                // Every control comes back except the shop and the reward panel, which stay
                // closed; redraw then hides the guard and the cooldown again if the state says so.
                control.gameObject.SetActive(control.gameObject != shopPanel && control.gameObject != goRankingReward);
            }
            redraw();
            if (hasPanelOpened != null)
            {
                hasPanelOpened(false);
            }
        }
        #endregion

        #region Internal
        private void redraw()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // A ranking of 0 or below is shown as "-" and counts as unranked, so the guard is
            // shown instead of the slots.
            labelRanking.text = character.Ranking > 0 ? character.Ranking.ToString() : "-";
            labelTimesNum.text = string.Format("{0}/{1}", character.ArenaChallengeTimes, ArenaCore.Instance.ArenaConfig.MaxChallengeTimes);
            // The guard is hidden first, and only RedrawGuard can show it again, so a ranked
            // character never sees it.
            goGuard.SetActive(false);
            if (character.Ranking <= 0)
            {
                RedrawGuard();
            }
            else
            {
                // Opponent slots are only redrawn when ranked; when unranked they stay as Awake or
                // Dispose left them.
                for (int i = 0; i < goOpponents.Length; i++)
                {
                    RedrawOpponent(i);
                }
            }
            redrawCoolingInfo();
            redrawRankingReward();
        }

        private void redrawCoolingInfo()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            TimeSpan duration = character.ArenaCoolingDuration;
            // Either the flag or any remaining time counts as cooling, so a cooldown the server
            // has flagged still shows at zero time.
            bool cooling = character.IsInArenaCooling || duration > TimeSpan.Zero;
            // As the sanctuary's banner: hidden while the shop is open, though the cooldown ticks on.
            goCoolingRoot.SetActive(cooling && !shopPanel.activeSelf);
            if (cooling)
            {
                // Minutes come from TotalMinutes, so they do not wrap at an hour: 1h05m07s shows
                // as "65:07". A negative duration is clamped to "00:00".
                labelCoolingDuration.text = string.Format("{0:00}:{1:00}", Math.Max(0, (int)duration.TotalMinutes), Math.Max(0, duration.Seconds));
                labelCoolingCost.text = ArenaCore.Instance.ArenaConfig.EliminateCoolingCost.ToString();
            }
        }

        private void redrawRankingReward()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            // The chest shows only when there is a reward ranking and the reward is not yet
            // received.
            goRewardChest.SetActive(character.RankingForReward > 0 && !character.IsArenaRankRewardRecieved);
            labelRankingForReward.text = character.RankingForReward > 0 ? character.RankingForReward.ToString() : "-";
        }

        private void showBuyChallengeTimesDialog()
        {
            if (OnShowBuyChallengeTimesDialog != null)
            {
                OnShowBuyChallengeTimesDialog(true);
            }
            // The cost is captured when the dialog opens, and the OK callback checks the gems
            // against that captured value.
            int cost = GameWorld.Instance.CurrentCharacter.BuyArenaChallengeTimeNeedGem;
            MessageBox.Instance.Show(string.Format("■ 花费{0}钻石购买挑战次数？ ■", cost), MessageBoxButtons.OK, () =>
            {
                if (OnShowBuyChallengeTimesDialog != null)
                {
                    OnShowBuyChallengeTimesDialog(false);
                }
                if (GameWorld.Instance.CurrentCharacter.Gem < cost)
                {
                    GUIHelper.ResourceAcquireAppear(Resource.Gem);
                    return;
                }
                OperationCore.Instance.DoOnlineOperation(OperationType.BuyArenaChallengeTime, BuyArenaChallengeTime.Build(), false);
            }, MessageBoxButtons.Cancel, () =>
            {
                if (OnShowBuyChallengeTimesDialog != null)
                {
                    OnShowBuyChallengeTimesDialog(false);
                }
            });
        }

        private void registerEventHandlers()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }
            // Each subscription here has its removal in deregisterEventHandlers, and the two lists
            // must stay in step.
            character.OnPVPOppoentInfoEnd += handleOnPVPOppoentInfoEnd;
            character.OnFormationForMissionEnd += handleOnFormationForMissionEnd;
            character.OnArenaChallengeTimesChanged += handleOnArenaChallengeTimesChanged;
            character.OnArenaCoolingDurationSet += redrawCoolingInfo;
            character.OnIsInArenaCoolingChanged += redrawCoolingInfo;
            character.OnArenaCoolingEliminated += handleOnArenaCoolingEliminated;
            character.OnIsInArenaRewardRecieveChanged += handleOnArenaRewardRecieved;
            character.OnArenaRankingForRewardChanged += redrawRankingReward;
        }

        private void deregisterEventHandlers()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null)
            {
                return;
            }
            character.OnPVPOppoentInfoEnd -= handleOnPVPOppoentInfoEnd;
            character.OnFormationForMissionEnd -= handleOnFormationForMissionEnd;
            character.OnArenaChallengeTimesChanged -= handleOnArenaChallengeTimesChanged;
            character.OnArenaCoolingDurationSet -= redrawCoolingInfo;
            character.OnIsInArenaCoolingChanged -= redrawCoolingInfo;
            character.OnArenaCoolingEliminated -= handleOnArenaCoolingEliminated;
            character.OnIsInArenaRewardRecieveChanged -= handleOnArenaRewardRecieved;
            character.OnArenaRankingForRewardChanged -= redrawRankingReward;
        }

        private void handleOnPVPOppoentInfoEnd()
        {
            // While the arena stage is not current, this event is ignored, so it neither completes
            // the operation nor opens the arena formation panel.
            if (!GameStageManager.Instance.IsAtStage(StageTag.Arena))
            {
                return;
            }
            OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestPVPOppoentInfo);
            // As the trial site does: the formation the panel shows is asked for once, then kept.
            if (GameWorld.Instance.CurrentCharacter.FormationForMission == null)
            {
                OperationCore.Instance.DoOnlineOperation(OperationType.RequestFormationForMission, RequestFormationForMission.Build());
                // The panel opens later, from handleOnFormationForMissionEnd, once the formation
                // has arrived.
                return;
            }
            GUIManager.Instance.OpenGUI(GUITab.ArenaFormation);
        }

        private void handleOnFormationForMissionEnd()
        {
            if (!GameStageManager.Instance.IsAtStage(StageTag.Arena))
            {
                return;
            }
            OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestFormationForMission);
            GUIManager.Instance.OpenGUI(GUITab.ArenaFormation);
        }

        private void handleOnArenaChallengeTimesChanged()
        {
            // Any change in challenge attempts completes the purchase operation, and the full
            // redraw then updates the attempt count.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.BuyArenaChallengeTime);
            redraw();
        }

        private void handleOnArenaCoolingEliminated()
        {
            OperationCore.Instance.CompleteOnlineOperation(OperationType.EliminateArenaCooling);
            redrawCoolingInfo();
        }

        private void handleOnArenaRewardRecieved()
        {
            OperationCore.Instance.CompleteOnlineOperation(OperationType.RecieveArenaRankReward);
            redrawRankingReward();
        }
        #endregion
    }
}
