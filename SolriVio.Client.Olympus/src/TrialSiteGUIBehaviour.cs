/*
 * Drives the trial-site screen: it builds one opponent card per child slot, then fills in the
 * player's force, challenge count, refresh cost and cooldown from the current Character and the
 * TrialSiteCore config. Awake clones the opponent template into each slot and caches the labels in
 * arrays indexed by slot. Init draws once and then subscribes to Character events, and Dispose
 * unsubscribes again. Each event handler redraws only the part of the screen it affects. Buttons
 * check the player's money or gems on the client first, then start an online operation or send a
 * network request.
 */
namespace SolriVio.Client.Olympus
{
    using SolriVio.Base;
    using SolriVio.Client;
    using SolriVio.Message;
    using UnityEngine;

    /// <summary>
    /// Relies on the GUIBehaviour lifecycle: Awake must run before Init or Refresh, because every
    /// redraw reads the labels Awake caches.
    /// </summary>
    public class TrialSiteGUIBehaviour : GUIBehaviour
    {
        private GameObject goForce;
        private GameObject goTimes;
        private GameObject spriteSlash;

        private GameObject goOpponentsNode;
        private GameObject goCoolingRoot;
        private GameObject spriteMoney;
        private GameObject goComponentTemplate;
        /// <summary>
        /// goOpponents, labelNames, labelLvs and labelForces are parallel arrays. Slot i in each
        /// array belongs to the same opponent card, which is also ChallengeOpponents[i].
        /// </summary>
        private GameObject[] goOpponents;
        private UILabel[] labelNames;
        private UILabel[] labelLvs;
        private UILabel[] labelForces;
        private UILabel labelCoolingDuration;
        private UILabel labelCoolingInfo;
        private UILabel labelRefreshCost;
        private UILabel labelFree;
        private UILabel labelForceNum;
        private UILabel labelTimesNum; 
        
        private void Awake()
        {
            GameObjectRef reference = base.GetComponent<GameObjectRef>();
            this.goOpponentsNode = reference["Opponents"];
            this.goComponentTemplate = reference["Opponent_Template"];
            this.goComponentTemplate.SetActive(false);

            int childCount = this.goOpponentsNode.transform.childCount;
            this.goOpponents = new GameObject[childCount];
            this.labelNames = new UILabel[childCount];
            this.labelLvs = new UILabel[childCount];
            this.labelForces = new UILabel[childCount];
            foreach (Transform transform in this.goOpponentsNode.transform)
            {
                // Slot names must carry a 1-based number that runs from 1 to childCount. For
                // example, a child whose first number is 3 fills index 2. A number above
                // childCount or below 1 would index outside the arrays.
                int index = CommonUtils.GetFirstNumber(transform.gameObject.name) - 1;
                this.goOpponents[index] = transform.gameObject;
                // Each slot gets its own copy of the hidden template, so the Force, Name and Lv
                // labels looked up below belong to this slot alone.
                GameObject goOpponent = Instantiate(this.goComponentTemplate) as GameObject;
                CommonUtils.SetParent(goOpponent, transform);
                goOpponent.SetActive(true);

                GameObjectRef refRole = goOpponent.GetComponent<GameObjectRef>();
                UILabel labelForce = refRole["Force"].GetComponent<UILabel>();
                UILabel labelName = refRole["Name"].GetComponent<UILabel>();
                UILabel labelLv = refRole["Lv"].GetComponent<UILabel>();

                this.labelForces[index] = labelForce;
                this.labelNames[index] = labelName;
                this.labelLvs[index] = labelLv;
            }

            this.goCoolingRoot = reference["CoolDown"];
            this.labelCoolingDuration = reference["Label_CoolDown"].GetComponent<UILabel>();
            this.labelCoolingInfo = reference["Label_Info"].GetComponent<UILabel>();
            this.labelRefreshCost = reference["Label_Cost"].GetComponent<UILabel>();
            this.labelFree = reference["Label_Free"].GetComponent<UILabel>();
            this.labelForceNum = reference["Label_Force_Num"].GetComponent<UILabel>();
            this.labelTimesNum = reference["Label_Times_Num"].GetComponent<UILabel>();
            this.spriteMoney = reference["Sprite_Money"];

            // Cards start hidden and only appear once RedrawOpponent fills them with opponent
            // data.
            this.HideOpponents();
        }

        public override void Init()
        {
            // Drawing happens before subscribing, so the first frame shows the current state even
            // if no event fires.
            this.redraw();
            this.RegisterEventHandlers();
        }

        public override void Refresh()
        {
            this.redraw();
        }

        public override void Dispose()
        {
            // Handlers are removed from the same CurrentCharacter they were added to in Init. If
            // the current character changed in between, the old one would keep these handlers.
            base.Dispose();
            this.DeregisterEventHandlers();
            this.HideOpponents();
        }

        public void OnClickCloseButton()
        {
            GameStageManager.Instance.ChangeStage(StageTag.CityTown);
        }

        public void OnClickRefreshButton()
        {
            Character ch = GameWorld.Instance.CurrentCharacter;
            // A refresh costs money only while some opponent is still undefeated. Once all are
            // defeated it goes through whatever the balance, which matches the Free label shown by
            // redrawRefreshCost.
            if (!ch.AreAllOpponentsDefeated() && ch.Money < TrialSiteCore.Instance.TrialSiteConfig.RefreshOpponentsMoney)
            {
                GUIHelper.ResourceAcquireAppear(Resource.Money);
                return;
            }

            OperationCore.Instance.DoOnlineOperation(OperationType.RefreshChallengeOpponents, RefreshChallengeOpponents.Build(), false);
        }

        public void OnConfirmShouldRefreshChallengeInfo()
        {
            // The request is sent with a null callback, so new opponent data reaches the screen
            // through Character events or outside RedrawOpponent calls, not through this call.
            NetworkCore.Instance.Send(RequestChallengeOpponents.Build(), null);
        }

        public void HideOpponents()
        {
            // Guards against a call before Awake has built the arrays.
            if (this.goOpponents == null)
            {
                return;
            }
            foreach (GameObject goOpponent in this.goOpponents)
            {
                goOpponent.SetActive(false);
            }
        }

        /// <summary>
        /// Fills and shows one card from CurrentCharacter.ChallengeOpponents. A negative index, a
        /// missing list, an index past its end or a null entry leaves the card unchanged.
        /// </summary>
        public void RedrawOpponent(int index)
        {
            if (index < 0)
            {
                return;
            }
            ChallengeCharacter[] opponents = GameWorld.Instance.CurrentCharacter.ChallengeOpponents;
            if (opponents == null || index >= opponents.Length)
            {
                return;
            }
            ChallengeCharacter opponent = opponents[index];
            if (opponent == null)
            {
                return;
            }
            OlympusDebug.Assert(this.labelNames != null && this.labelNames.Length > index);
            this.labelNames[index].text = opponent.Name;
            OlympusDebug.Assert(this.labelLvs != null && this.labelLvs.Length > index);
            // Shows the level with a Lv. prefix, for example level 12 shows as Lv.12.
            this.labelLvs[index].text = "Lv." + opponent.Level.ToString();
            this.labelForces[index].text = opponent.Force.ToString();
            this.goOpponents[index].SetActive(true);
        }

        public void RegisterEventHandlers()
        {
            Character ch = GameWorld.Instance.CurrentCharacter;
            if (ch == null)
            {
                return;
            }
            // Each handler redraws only the widgets tied to its event, rather than running the
            // full redraw.
            ch.OnChallengeOpponentsReset += new System.Action(handleOnChallengeOpponentsReset);
            ch.OnChallengeTimesChanged += new System.Action(handleOnChallengeTimesChanged);
            ch.OnChallengeCoolingEliminated += new System.Action(handleOnChallengeCoolingEliminated);
            ch.OnChallengeCoolingDurationSet += new System.Action(handleOnChallengeCoolingDurationSet);
            ch.OnIsInChallengeCoolingChanged += new System.Action(handleOnIsInChallengeCoolingChanged);

            ch.OnTrialSiteChallengeTimesDurationSet += new System.Action(handleOnTrialSiteChallengeTimesDurationSet);
        }

        public void DeregisterEventHandlers()
        {
            Character ch = GameWorld.Instance.CurrentCharacter;
            if (ch == null)
            {
                return;
            }
            // A fresh delegate for the same instance method compares equal to the one added in
            // RegisterEventHandlers, so -= removes that subscription.
            ch.OnChallengeOpponentsReset -= new System.Action(handleOnChallengeOpponentsReset);
            ch.OnChallengeTimesChanged -= new System.Action(handleOnChallengeTimesChanged);
            ch.OnChallengeCoolingEliminated -= new System.Action(handleOnChallengeCoolingEliminated);
            ch.OnChallengeCoolingDurationSet -= new System.Action(handleOnChallengeCoolingDurationSet);
            ch.OnIsInChallengeCoolingChanged -= new System.Action(handleOnIsInChallengeCoolingChanged);

            ch.OnTrialSiteChallengeTimesDurationSet -= new System.Action(handleOnTrialSiteChallengeTimesDurationSet);
        }

        public void RedrawRefreshCost()
        {
            this.redrawRefreshCost();
        }

        /// <summary>
        /// Returns true only when a character exists and the slot's card is active. The index must
        /// be within goOpponents, because it is used without a range check.
        /// </summary>
        public bool IsGoOpponentActive(int index)
        {
            Character ch = GameWorld.Instance.CurrentCharacter;
            if (ch == null)
            {
                return false;
            }
            if (this.goOpponents == null || !this.goOpponents[index].activeSelf)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Covers the top bar and cooldown area only. Opponent cards are drawn separately through
        /// RedrawOpponent.
        /// </summary>
        private void redraw()
        {
            this.redrawCharacterForce();
            this.redrawCharacterChallengeTimes();
            this.redrawRefreshCost();
            this.redrawCoolingInfo();
        }

        private void redrawCharacterForce()
        {
            int force = GameWorld.Instance.CurrentCharacter.GetTotalForce();
            this.labelForceNum.text = force.ToString();
        }

        private void redrawCharacterChallengeTimes()
        {
            int currentTimes = GameWorld.Instance.CurrentCharacter.ChallengeTimes;
            int maxTimes = TrialSiteCore.Instance.TrialSiteConfig.MaxChallengeTimes;
            // Shows current over maximum challenges, for example 3/5.
            string str = string.Format("{0}/{1}", currentTimes, maxTimes);

            // A recovery countdown is appended only while it is positive. For example, 4 minutes 7
            // seconds left gives 3/5【04:07】. Only the Minutes and Seconds components are
            // formatted, so any hours are not shown.
            if (GameWorld.Instance.CurrentCharacter.TrialSiteChallengeRecoverDuration > System.TimeSpan.Zero)
            {
                str += string.Format("【{0:00}:{1:00}】",
                    GameWorld.Instance.CurrentCharacter.TrialSiteChallengeRecoverDuration.Minutes,
                     GameWorld.Instance.CurrentCharacter.TrialSiteChallengeRecoverDuration.Seconds);
            }

            this.labelTimesNum.text = str;
        }

        /// <summary>
        /// The Free label and the cost label with its money sprite are shown as exclusive
        /// alternatives, chosen by whether all opponents are defeated.
        /// </summary>
        private void redrawRefreshCost()
        {
            Character ch = GameWorld.Instance.CurrentCharacter;
            if (ch.AreAllOpponentsDefeated())
            {
                this.labelRefreshCost.gameObject.SetActive(false);
                this.spriteMoney.SetActive(false);
                this.labelFree.gameObject.SetActive(true);
            }
            else
            {
                this.labelRefreshCost.gameObject.SetActive(true);
                this.spriteMoney.SetActive(true);
                this.labelFree.gameObject.SetActive(false);
            }
        }

        private void redrawCoolingInfo()
        {
            Character ch = GameWorld.Instance.CurrentCharacter;
            // The cooldown block stays visible while the character is flagged as cooling or while
            // any positive duration remains. It is hidden only when both are false.
            if (!ch.IsInChallengeCooling && ch.ChallengeCoolingDuration <= System.TimeSpan.Zero)
            {
                this.goCoolingRoot.SetActive(false);
            }
            else
            {
                this.goCoolingRoot.SetActive(true);
                this.redrawCoolingDuration();
                this.redrawCoolingPrompt();
            }
        }

        private void redrawCoolingDuration()
        {
            System.TimeSpan duration = GameWorld.Instance.CurrentCharacter.ChallengeCoolingDuration;
            // The mm:ss format below uses only the Minutes and Seconds components, so it assumes
            // the duration is under an hour.
            OlympusDebug.Assert(duration < System.TimeSpan.FromHours(1));
            this.labelCoolingDuration.text = string.Format("{0:00}:{1:00}", duration.Minutes, duration.Seconds);
        }

        private void redrawCoolingPrompt()
        {
            // Shows the gem cost of clearing the cooldown.
            this.labelCoolingInfo.text = string.Format("{0}", TrialSiteCore.Instance.TrialSiteConfig.EliminateCoolingCost.ToString());

            // The parent's ResourceAlignment is repositioned after the text changes, so the layout
            // follows the new label content.
            GameObject goHome = this.labelCoolingInfo.transform.parent.gameObject;
            ResourceAlignment aligment = goHome.GetComponent<ResourceAlignment>();

            aligment.Reposition();
        }

        private void onClickEliminateCoolingButton()
        {
            Character ch = GameWorld.Instance.CurrentCharacter;
            // Checks gems on the client first. When the balance is short, it opens the gem-acquire
            // prompt and sends nothing.
            if (ch.Gem < TrialSiteCore.Instance.TrialSiteConfig.EliminateCoolingCost)
            {
                GUIHelper.ResourceAcquireAppear(Resource.Gem);
                return;
            }
            OperationCore.Instance.DoOnlineOperation(OperationType.EliminateChallengeCooling, EliminateChallengeCooling.Build(), false);
        }

        private void handleOnChallengeTimesChanged()
        {
            this.redrawCharacterChallengeTimes();
        }

        private void handleOnChallengeOpponentsReset()
        {
            this.redrawRefreshCost();
        }

        private void handleOnChallengeCoolingEliminated()
        {
            // Closes the EliminateChallengeCooling operation started in
            // onClickEliminateCoolingButton, then redraws so the cooldown block can hide.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.EliminateChallengeCooling);
            this.redrawCoolingInfo();
        }

        private void handleOnChallengeCoolingDurationSet()
        {
            this.redrawCoolingInfo();
        }

        private void handleOnIsInChallengeCoolingChanged()
        {
            this.redrawCoolingInfo();
        }

        private void handleOnTrialSiteChallengeTimesDurationSet()
        {
            this.redrawCharacterChallengeTimes();
        }
    }
}
