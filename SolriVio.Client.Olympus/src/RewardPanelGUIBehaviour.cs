/*
 * Runs a modal reward panel that lists the daily login gems, honor money, VIP card gems, vitality
 * and sign-in entries, plus one row per daily task type, each with a button that either sends a
 * claim request or jumps to the matching activity. Awake resolves the prefab's named children,
 * clones a task row for every daily task type and saves each row's base name. Init restores the
 * scroll position, redraws all rows and subscribes to character and command events. Every redraw
 * sets visibility, button state and a one-digit priority prefix on the row name, then repositions
 * the grid. Handlers later redraw only the affected row or open a reward popup, and Dispose
 * unsubscribes and halts the scroll spring.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Client.Command;
using SolriVio.Message;
using SolriVio.Client.Config;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Panel behaviour that keeps the reward rows in step with the current character's state. Awake
    /// must run before Init, because Init and every redraw use the references and base names that
    /// Awake stores.
    /// </summary>
    [ShowCharacter]
    [ShowOtherCharacters]
    [ShowCharacterName]
    public class RewardPanelGUIBehaviour : ModalGUIBehaviour
    {

        /// <summary>
        /// Display priorities for rows. Each value maps through displayPriorityStrings to one digit
        /// that is prepended to a row's saved base name. Claimable rows get First and waiting rows
        /// get Second or Third, so comparing names by their first character orders the rows by
        /// priority.
        /// </summary>
        private enum displayPriority
        {
            First = 1,
            Second = 2,
            Third = 3,
            Fourth = 4,
            Fifth = 5
        }

        /// <summary>
        /// Top-level reward rows. Their names are rewritten on every redraw, so the unprefixed
        /// names are saved in Awake.
        /// </summary>
        private GameObject goHonorReward;
        private GameObject goDailyReward;
        private GameObject goVipCardReward;
        private GameObject goVitilityReward;
        private GameObject goSignInReward;

        /// <summary>
        /// Active claim buttons. Each one is toggled opposite to its grey twin below, so only one
        /// of the pair is shown at a time.
        /// </summary>
        private GameObject goButtonDaily;
        private GameObject goButtonHonor;
        private GameObject goButtonVipCard;
        private GameObject goButtonVitality;

        private GameObject goButtonDailyGrey;
        private GameObject goButtonHonorGrey;
        private GameObject goButtonVipCardGrey;
        private GameObject goButtonVitalityGrey;

        /// <summary>
        /// Hidden prefab row cloned once per daily task type in Awake.
        /// </summary>
        private GameObject goDailyTaskTemplete;

        /// <summary>
        /// Grid that holds every reward row. Its parent carries the clipping UIPanel whose position
        /// and clip offset Init resets.
        /// </summary>
        private GameObject goGrid;

        private UILabel labelDailyTimes;

        private UILabel labelTimes;
        private UILabel labelSignIn;
        private UILabel labelReward;
        private UILabel labelDailyLogin;
        private UILabel labelDailyHonor;
        private UILabel labelVipCard;
        private UILabel labelVipCardGem;
        private UILabel labelVipCardRemain;
        private UILabel labelVitality;
        private UILabel labelVitalityDescribe;

        private UISprite spriteDailyLogin;
        private UISprite spriteDailyHonor;

        /// <summary>
        /// Two-way maps between cloned task rows and their task types. Click handling looks up by
        /// row and redraws look up by type. Both are filled only in Awake.
        /// </summary>
        private Dictionary<GameObject, DailyTaskType> goMappingDailyTaskType;
        private Dictionary<DailyTaskType, GameObject> dailyTaskTypeMappingGo;

        /// <summary>
        /// Local position of the scroll panel when Awake runs, which Init restores on each opening.
        /// </summary>
        private Vector3 initPos;
        /// <summary>
        /// Row names before any priority digit is added. Each redraw builds the name as prefix +
        /// base, so repeated redraws never stack digits. For example, "1Reward_Daily" becomes
        /// "11Reward_Daily" or "31Reward_Daily", never "311Reward_Daily".
        /// </summary>
        private string dailyRewardName;
        private string vitilityRewardName;
        private string vipCardRewardName;
        private string honorRewardName;
        private string signInRewardName;
        /// <summary>
        /// Base names of the cloned task rows, keyed by row, used the same way as the fixed base
        /// names above.
        /// </summary>
        private Dictionary<GameObject, string> dailyTaskRewardNames;

        private Dictionary<displayPriority, string> displayPriorityStrings;
        void Awake()
        {
            // The GameObjectRef indexer resolves children by the names set in the prefab. These
            // keys must match the prefab exactly.
            GameObjectRef refs = GetComponent<GameObjectRef>();

            goHonorReward = refs["3Reward_Honor"];
            goDailyReward = refs["1Reward_Daily"];
            goVipCardReward = refs["4Reward_Card"];
            goVitilityReward = refs["5Reward_Vitality"];
            goSignInReward = refs["2Reward_Singnin"];


            goButtonDaily = refs["Button_Daily"];
            goButtonHonor = refs["Button_Honor"];
            goButtonVipCard = refs["Button_VipCard"];
            goButtonVitality = refs["Button_Sigin"];

            goButtonDailyGrey = refs["Button_Daily_Grey"];
            goButtonHonorGrey = refs["Button_Honor_Grey"];
            goButtonVipCardGrey = refs["Button_VipCard_Grey"];
            goButtonVitalityGrey = refs["Button_Sigin_Grey"];

            labelDailyTimes = refs["Daily_Label_Times"].GetComponent<UILabel>();
            labelTimes = refs["Label_Times"].GetComponent<UILabel>();
            labelSignIn = refs["Label_SignIn"].GetComponent<UILabel>();
            labelReward = refs["Label_Reward"].GetComponent<UILabel>();
            labelDailyLogin = refs["DailyLoginLabel"].GetComponent<UILabel>();
            labelDailyHonor = refs["DailyHonorLabel"].GetComponent<UILabel>();
            labelVipCard = refs["VipCardLabel"].GetComponent<UILabel>();
            labelVipCardGem = refs["VipCardRewardGem"].GetComponent<UILabel>();
            labelVipCardRemain = refs["VipCardRemain"].GetComponent<UILabel>();
            labelVitality = refs["VitalityLabel"].GetComponent<UILabel>();
            labelVitalityDescribe = refs["VitalityLabelAdd"].GetComponent<UILabel>();

            spriteDailyHonor = refs["DailyHonorSprite"].GetComponent<UISprite>();
            spriteDailyLogin = refs["DailyLoginSprite"].GetComponent<UISprite>();


            goDailyTaskTemplete = refs["RewardDaliyTaskTemplete"];

            goGrid = refs["Grid"];

            // Builds one row per task type from the template. Types in the list must be unique,
            // because Dictionary.Add throws on a duplicate key. A null list leaves the maps empty,
            // so no task rows appear.
            List<DailyTaskType> types = DailyTaskCore.Instance.GetAllDailyTaskType();
            goMappingDailyTaskType = new Dictionary<GameObject, DailyTaskType>();
            dailyTaskTypeMappingGo = new Dictionary<DailyTaskType, GameObject>();

            dailyTaskRewardNames = new Dictionary<GameObject, string>();

            int index = 0;
            if(types != null)
            {
                foreach(DailyTaskType type in types)
                {
                    GameObject go = Instantiate(goDailyTaskTemplete) as GameObject;
                    go.transform.parent = goGrid.transform;
                    go.transform.localScale = Vector3.one;
                    // Zero-pads single-digit indexes so the names compare in list order. Index 3
                    // gives "6Reward_DailyTask03" and index 12 gives "6Reward_DailyTask12".
                    go.name = string.Format("6Reward_DailyTask{0}", (index < 10 ? ("0" + index.ToString()) : index.ToString()));

                    go.SetActive(true);

                    goMappingDailyTaskType.Add(go, type);
                    dailyTaskTypeMappingGo.Add(type, go);

                    dailyTaskRewardNames.Add(go, go.name);

                    index++;
                }
            }

            // Saved before any scrolling, so Init can return the list to this starting position.
            initPos = goGrid.transform.parent.localPosition;

            // Read before any redraw has changed the names, so these are the unprefixed names.
            dailyRewardName = goDailyReward.name;
            vitilityRewardName = goVitilityReward.name;
            honorRewardName = goHonorReward.name;
            vipCardRewardName = goVipCardReward.name;
            signInRewardName = goSignInReward.name;

            displayPriorityStrings = new Dictionary<displayPriority, string>();
            displayPriorityStrings.Add(displayPriority.First, "1");
            displayPriorityStrings.Add(displayPriority.Second, "2");
            displayPriorityStrings.Add(displayPriority.Third, "3");
            displayPriorityStrings.Add(displayPriority.Fourth, "4");
            displayPriorityStrings.Add(displayPriority.Fifth, "5");
        }

        public override void Init()
        {
            // With no current character nothing is drawn or subscribed, and the panel keeps
            // whatever it last showed.
            Character Character = GameWorld.Instance.CurrentCharacter;
            if (Character == null)
            {
                return;
            }

            // Redraw runs before the handlers are attached, so the first draw comes from the
            // character's current state rather than from events.
            redraw();
            RegisterEventHandlers();

            // Resets scrolling: the panel goes back to its saved position and the clip offset is
            // set to the negated y. For example, with initPos.y = 120 the clipOffset.y becomes
            // -120, which shows the list from the top.
            goGrid.transform.parent.localPosition = initPos;

            Vector2 clipOffset = goGrid.transform.parent.gameObject.GetComponent<UIPanel>().clipOffset;
            clipOffset.y = -initPos.y;
            goGrid.transform.parent.gameObject.GetComponent<UIPanel>().clipOffset = clipOffset;
        }

        public override void Dispose()
        {
            // Stops the SpringPanel animation so that an unfinished scroll does not keep moving
            // the panel after it closes.
            base.Dispose();
            DeregisterEventHandlers();

            SpringPanel panel = goGrid.transform.parent.gameObject.GetComponent<SpringPanel>();
            if(panel != null)
            {
                panel.enabled = false;
            }
        }

        public override void Refresh()
        {
            redraw();
        }

        public void RegisterEventHandlers()
        {
            // Every handler added here has a matching removal in DeregisterEventHandlers, so both
            // lists must be edited together. The two Command events are static and are attached
            // alongside the character events.
            Character Character = GameWorld.Instance.CurrentCharacter;
            if (Character == null)
            {
                return;
            }

            Character.OnCanTakeDailyRewardChanged += handleCanTakeDailyRewardChanged;
            Character.OnCanTakeHonorRewardChanged += handleCanTakeHonorRewardChanged;
            Character.OnVipCardRewardGot += handleOnVipCardRewardGot;
            Character.OnVipDataRecovered += handleCanTakeVipCardRewardChanged;
            Character.OnVipDataRefreshed += handleOnVipDataRefreshed;
            Character.OnVitalityRecieveChanged += handleCanTakeVitalityRewardChanged;
            Character.OnVitalityRecieved += handleOnVitalityRecieved;
            Character.OnVitalityRecieveTimeChanged += handleOnVitalityDeltaTimeChanged;
            Character.OnSignInSuccessed += handleOnSignInChanged;
            // Two sign-in events share one handler name through two overloads: one takes no
            // arguments and one takes an index.
            Character.OnRecieveSignInChanged += handleOnSignInChanged;
            Character.OnDailyRewardDurationSet += handleOnDailyRewardDurationSet;
            Character.OnDailyTaskReseted += handleOnDailyTaskReseted;
            Character.OnDailyTaskInfoRefreshed += handleOnDailyTaskRefreshed;
            Character.OnRecieveDailyTaskSuccessed += handleOnRecieveDailyTaskSuccessed;
            SolriVio.Client.Command.TakeDailyRewardReturn.OnExecute += handleOnTakeDailyRewardExecute;
            Command.TakeHonorReward.OnExecute += handleOnTakeHonorRewardExecute;
            Character.OnTitanInfoEnded += handleOnTitanInfoEnded;
        }

        public void DeregisterEventHandlers()
        {
            // Detaches from whichever character is current when this runs. If there is none,
            // nothing is removed, including the static command handlers.
            Character Character = GameWorld.Instance.CurrentCharacter;
            if (Character == null)
            {
                return;
            }

            Character.OnCanTakeDailyRewardChanged -= handleCanTakeDailyRewardChanged;
            Character.OnCanTakeHonorRewardChanged -= handleCanTakeHonorRewardChanged;
            Character.OnVipCardRewardGot -= handleOnVipCardRewardGot;
            Character.OnVipDataRecovered -= handleCanTakeVipCardRewardChanged;
            Character.OnVipDataRefreshed -= handleOnVipDataRefreshed;
            Character.OnVitalityRecieveChanged -= handleCanTakeVitalityRewardChanged;
            Character.OnVitalityRecieved -= handleOnVitalityRecieved;
            Character.OnVitalityRecieveTimeChanged -= handleOnVitalityDeltaTimeChanged;
            Character.OnSignInSuccessed -= handleOnSignInChanged;
            Character.OnRecieveSignInChanged -= handleOnSignInChanged;
            Character.OnDailyRewardDurationSet -= handleOnDailyRewardDurationSet;
            Character.OnDailyTaskReseted -= handleOnDailyTaskReseted;
            Character.OnDailyTaskInfoRefreshed -= handleOnDailyTaskRefreshed;
            Character.OnRecieveDailyTaskSuccessed -= handleOnRecieveDailyTaskSuccessed;
            SolriVio.Client.Command.TakeDailyRewardReturn.OnExecute -= handleOnTakeDailyRewardExecute;
            Command.TakeHonorReward.OnExecute -= handleOnTakeHonorRewardExecute;
            Character.OnTitanInfoEnded -= handleOnTitanInfoEnded;
        }

        /// <summary>
        /// Sends the request only when the character flag allows it. Otherwise the click does
        /// nothing, and the UI updates once the server response raises a character event.
        /// </summary>
        private void onClickRecieveVitalityButton()
        {
            Character Character = GameWorld.Instance.CurrentCharacter;
            if (Character.CanRecieveVitality == true)
            {
                NetworkCore.Instance.Send(SolriVio.Message.RecieveVitality.Build());

            }
        }

        private void onClickDailyRewardButton()
        {
            Character Character = GameWorld.Instance.CurrentCharacter;
            if (Character.CanTakeDailyReward == true)
            {
                NetworkCore.Instance.Send(TakeDailyReward.Build());
            }
        }

        /// <summary>
        /// A card that is still running and not yet claimed sends a claim request. Every other
        /// state, claimed or without a card, only shows a text notice.
        /// </summary>
        private void onClickCardRewardButton()
        {
            Character Character = GameWorld.Instance.CurrentCharacter;
            if (Character.VipCardDuration > 0 && !Character.IsVipCardRewardGot)
            {
                NetworkCore.Instance.Send(GetVipCardReward.Build());
            }
            else
            {
                NotifyCore.DisplayTextNotify("功能尚未开启，敬请期待");
                return;
            }
        }

        private void onClickHonorRewardButton()
        {
            Character Character = GameWorld.Instance.CurrentCharacter;
            if (Character.CanTakeHonorReward == true)
            {
                NetworkCore.Instance.Send(Message.TakeHonorReward.Build());
            }
        }

        private void onClickSignInButton()
        {
            GUIManager.Instance.OpenGUI(GUITab.SignIn);
        }

        private void onClickCloseButton()
        {
            GUIManager.Instance.CloseGUI(GUIPanel.Reward);
        }

        /// <summary>
        /// The clicked button is a child of the task row, so the row found through the parent is
        /// the key into goMappingDailyTaskType. Clicks from any other object are ignored.
        /// </summary>
        private void onClickDailyTaskButton(GameObject sender)
        {
            GameObject go = sender.transform.parent.gameObject;
            if(!goMappingDailyTaskType.ContainsKey(go))
            {
                return;
            }

            DailyTaskType type = goMappingDailyTaskType[go];
            Character character = GameWorld.Instance.CurrentCharacter;
            // A task with no entry, or with progress below its completion count, takes the
            // navigation branch. Because of short-circuiting, the claim branch below only runs
            // when DailyTasks contains the type, so indexing it there cannot miss.
            if(!character.DailyTasks.ContainsKey(type) || character.DailyTasks[type].Progress < DailyTaskCore.Instance.GetCompleteTimes(type))
            {
                switch(type)
                {
                    case DailyTaskType.CaptureSlaveTimes:
                        // The Slave panel's ActionType is set before the stage change so the panel
                        // opens in capture mode. The Rob case below does the same with Rob.
                        SlavePanelGUIBehaviour slavePanel = GUIResource.GetGUIBehaviour(GUIPanel.Slave) as SlavePanelGUIBehaviour;
                        slavePanel.ActionType = SlaveActionType.Capture;
                        GameStageManager.Instance.ChangeStage(StageTag.Slave);
                        break;

                    case DailyTaskType.ChallengeArenaTimes:
                        GameStageManager.Instance.ChangeStage(StageTag.Arena);
                        break;

                    case DailyTaskType.ChallengeDragonTimes:
                        GUIManager.Instance.OpenGUI(GUITab.Dragon);
                        break;

                    case DailyTaskType.ChallengeExpeditionTimes:
                        OperationCore.Instance.DoOnlineOperation(
                            OperationType.ExpeditionStart, SolriVio.Message.ExpeditionStart.Build(), false);
                        break;

                    case DailyTaskType.ChallengeGodTrialTimes:
                        GUIManager.Instance.OpenGUI(GUITab.GodTrial);
                        break;

                    case DailyTaskType.ChallengeTitanTimes:
                        // A Titan step other than -1 lets the player enter the stage directly.
                        // Otherwise an online operation requests Titan info first, and
                        // handleOnTitanInfoEnded finishes that operation and then changes stage.
                        if(character.CurrentTitanStep != -1)
                        {
                            GameStageManager.Instance.ChangeStage(StageTag.Titan);
                        }
                        else
                        {
                            OperationCore.Instance.DoOnlineOperation(
                                OperationType.RequestTitanInfo, RequestTitanInfo.Build(), false);
                        }
                        break;

                    case DailyTaskType.ChallengeTrialSiteTimes:
                        GameStageManager.Instance.ChangeStage(StageTag.TrialSite);
                        break;

                    case DailyTaskType.CompleteEliteMissionTimes:
                        GUIManager.Instance.OpenGUI(GUITab.EliteMission);
                        break;

                    case DailyTaskType.CompleteMissionTimes:
                        GUIManager.Instance.OpenGUI(GUITab.Mission);
                        break;

                    case DailyTaskType.ExchangeMoneyTimes:
                        GUIManager.Instance.OpenGUI(GUITab.Exchange);
                        break;

                    case DailyTaskType.ConjureTimes:
                        GUIManager.Instance.OpenGUI(GUITab.Conjure);
                        break;

                    case DailyTaskType.HarvestDemonSoulTimes:

                        // The Demon Soul GUI opens at a world position: the camera rig's
                        // constrained follow target when a SmoothFollow is on the camera's parent,
                        // otherwise the local character's position.
                        Vector3 pos = Vector3.zero;
                        SmoothFollow follow = Camera.main.transform.parent.GetComponent<SmoothFollow>();
                        if (follow != null)
                        {
                            pos = follow.ConstrainedTargetPos;
                        }
                        else
                        {
                            pos = CharacterManager.Instance.MyCharacter.transform.position;
                        }
                        GUIManager.Instance.OpenGUI(GUITab.DemonSoul, pos);

                        break;

                    case DailyTaskType.HarvestExpeditionTimes:
                        OperationCore.Instance.DoOnlineOperation(
                            OperationType.ExpeditionStart, SolriVio.Message.ExpeditionStart.Build(), false);
                        break;

                    case DailyTaskType.RobSlaveTimes:
                        SlavePanelGUIBehaviour slavePanel1 = GUIResource.GetGUIBehaviour(GUIPanel.Slave) as SlavePanelGUIBehaviour;
                        slavePanel1.ActionType = SlaveActionType.Rob;
                        GameStageManager.Instance.ChangeStage(StageTag.Slave);
                        break;
                }
                return;
            }
            else
            {
                // The task is complete. Claiming twice only shows a notice, and a first claim
                // sends the task type as an int to the server.
                if(character.DailyTasks[type].HasRecieveReward == true)
                {
                    NotifyCore.DisplayTextNotify("■ 日常任务奖励已领取 ■");
                    return;
                }

                NetworkCore.Instance.Send(SolriVio.Message.RecieveDailyTaskReward.Build((int)type));
            }
        }

        /// <summary>
        /// Redraws the rows in a fixed order and then repositions once, so the grid sees every
        /// row's final visibility and name. redrawDailyTasks also repositions on its own.
        /// </summary>
        private void redraw()
        {
            redrawDailyReward();
            redrawHonorReward();
            redrawVipCardReward();
            redrawVitalityReward();
            redrawSignInReward();
            redrawDailyTasks();

            goGrid.GetComponent<UIGrid>().Reposition();
        }

        private void redrawDailyReward()
        {
            // The two buttons are always opposite, and the row is given First priority when the
            // reward can be taken and Third when it cannot.
            goButtonDaily.SetActive(GameWorld.Instance.CurrentCharacter.CanTakeDailyReward);
            goButtonDailyGrey.SetActive(!GameWorld.Instance.CurrentCharacter.CanTakeDailyReward);

            if (GameWorld.Instance.CurrentCharacter.CanTakeDailyReward == true)
            {
                goDailyReward.name = displayPriorityStrings[displayPriority.First] + dailyRewardName;
            }
            else
            {
                goDailyReward.name = displayPriorityStrings[displayPriority.Third] + dailyRewardName;
            }

            DailyReward[] DailyReward = ConfigCore.Instance.DailyRewardsConfig;

            // Picks the gem amount to show. If a config entry's Minute equals the character's
            // CanTakeDailyRewardMinute, that entry's Gem is used and the loop stops. Otherwise the
            // smallest Gem is used. minMinute only covers the entries checked before a match. For
            // example, entries (30 min, 10), (60 min, 20), (90 min, 30) with current minute 60
            // give "+20" and minMinute 30. An empty config leaves minGem at int.MaxValue.
            int minGem = int.MaxValue;
            int minMinute = int.MaxValue;
            foreach (DailyReward item in DailyReward)
            {
                if(minMinute > item.Minute)
                {
                    minMinute = item.Minute;
                }
                if (item.Minute == GameWorld.Instance.CurrentCharacter.CanTakeDailyRewardMinute)
                {
                    minGem = item.Gem;
                    break;
                }
                else if (item.Gem < minGem)
                {
                    minGem = item.Gem;
                }
            }

            spriteDailyLogin.spriteName = "Icon_Gem";
            labelDailyLogin.text = "+" + minGem.ToString();

            if (GameWorld.Instance.CurrentCharacter.CanTakeDailyReward)
            {
                goDailyReward.SetActive(true);
            }
            else
            {
                // When the reward cannot be taken, the row is hidden only if the character is on
                // the smallest minute tier and the duration, rounded to whole minutes, has reached
                // that tier. For example, tier 30 with 29.6 minutes rounds to 30 and hides the
                // row. Any other case keeps it visible as a waiting row.
                Character Character = GameWorld.Instance.CurrentCharacter;
                TimeSpan ts = Character.CanTakeDailyRewardDuration;
                if (GameWorld.Instance.CurrentCharacter.CanTakeDailyRewardMinute == minMinute
                    &&
                    Convert.ToInt32(ts.TotalMinutes) >= minMinute)
                {
                    goDailyReward.SetActive(false);
                }
                else
                {
                    goDailyReward.SetActive(true);
                }
            }
        }

        private void redrawHonorReward()
        {
            // Hidden while the "Honor" module is locked or nothing can be taken. In the visible
            // branch CanTakeHonorReward is true, so the active button is shown and the grey one is
            // hidden.
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Honor") ||
                !GameWorld.Instance.CurrentCharacter.CanTakeHonorReward)
            {
                goHonorReward.SetActive(false);
            }
            else
            {
                goHonorReward.SetActive(true);
                goHonorReward.name = displayPriorityStrings[displayPriority.First] + honorRewardName;
                goButtonHonor.SetActive(GameWorld.Instance.CurrentCharacter.CanTakeHonorReward);
                goButtonHonorGrey.SetActive(!GameWorld.Instance.CurrentCharacter.CanTakeHonorReward);

                // The amount shown comes from the same formula, with the same HonorLv, that
                // handleOnTakeHonorRewardExecute uses for its popup.
                int gold = Formulas.CalcHonorMoneyReward(GameWorld.Instance.CurrentCharacter.HonorLv);

                spriteDailyHonor.spriteName = "Horcrux_Money";
                labelDailyHonor.text = "+" + gold.ToString();
            }
        }

        private void redrawVipCardReward()
        {
            // Three states. A running card that is unclaimed shows a claim row with First
            // priority. A running card that is claimed hides the row. No card (duration 0 or less)
            // shows the row with Second priority and a different button label.
            Character Character = GameWorld.Instance.CurrentCharacter;
            if (Character.VipCardDuration > 0 && !Character.IsVipCardRewardGot)
            {
                goVipCardReward.SetActive(true);
                goVipCardReward.name = displayPriorityStrings[displayPriority.First] + vipCardRewardName;
                goButtonVipCard.SetActive(true);
                goButtonVipCardGrey.SetActive(false);
                labelReward.text = "领取";
            }
            else if(Character.VipCardDuration > 0 && Character.IsVipCardRewardGot)
            {
                goVipCardReward.SetActive(false);
                goButtonVipCard.SetActive(false);
                goButtonVipCardGrey.SetActive(true);
            }
            else
            {
                goVipCardReward.SetActive(true);
                goVipCardReward.name = displayPriorityStrings[displayPriority.Second] + vipCardRewardName;
                goButtonVipCard.SetActive(true);
                goButtonVipCardGrey.SetActive(false);
                labelReward.text = "前往";
            }

            // The labels are filled in every state, so the remaining-days text reads 0 or less
            // when there is no card.
            int gem = Formulas.CalcVipEverydayRewardGem();
            labelVipCard.text = string.Format("购买月卡每日领取{0}钻石", gem);
            labelVipCardGem.text = "+" + gem.ToString();
            labelVipCardRemain.text = string.Format("剩余{0}天", Character.VipCardDuration);

        }

        private void redrawVitalityReward()
        {
            Character Character = GameWorld.Instance.CurrentCharacter;
            goButtonVitality.SetActive(Character.CanRecieveVitality);
            goButtonVitalityGrey.SetActive(!Character.CanRecieveVitality);

            // 体力
            int vitality = 0;
            int hours = 0;
            int hourse = 0;
            // RefreshPresentedTime holds at least two start hours, both of which are read. Each
            // window lasts PresentDelay hours. Hours are compared with local DateTime.Now.
            VitalityCommon config = VitalityCore.Instance.VitalityCommonConfig;
            vitality = config.PresentVitality;
            DateTime now = DateTime.Now;
            // While claimable, the label shows the first window if the current hour falls inside
            // it, otherwise the second. With starts [12, 18], a delay of 2 and hour 13 the label
            // reads 12:00-14:00, and at hour 19 it reads 18:00-20:00.
            if (Character.CanRecieveVitality)
            {
                if (config.RefreshPresentedTime[0] <= now.Hour && config.RefreshPresentedTime[0] + config.PresentDelay > now.Hour)
                {
                    hours = config.RefreshPresentedTime[0];
                    hourse = config.RefreshPresentedTime[0] + config.PresentDelay;
                }
                else
                {
                    hours = config.RefreshPresentedTime[1];
                    hourse = config.RefreshPresentedTime[1] + config.PresentDelay;
                }
                goVitilityReward.SetActive(true);
                goVitilityReward.name = displayPriorityStrings[displayPriority.First] + vitilityRewardName;
            }
            else if (ModuleUnlockCore.Instance.IsModuleUnlocked("RecieveVitality"))
            {
                // Not claimable but unlocked. Between the two start hours the next window is the
                // second, shown with Third priority. Otherwise the first window is shown.
                if (now.Hour < config.RefreshPresentedTime[1] && now.Hour >= config.RefreshPresentedTime[0])
                {
                    hours = config.RefreshPresentedTime[1];
                    hourse = config.RefreshPresentedTime[1] + config.PresentDelay;
                    goVitilityReward.SetActive(true);
                    goVitilityReward.name = displayPriorityStrings[displayPriority.Third] + vitilityRewardName;
                }
                else
                {
                    hours = config.RefreshPresentedTime[0];
                    hourse = config.RefreshPresentedTime[0] + config.PresentDelay;

                    // Hides the row when RecieveVitalityDeltaTime, rounded to whole hours, reaches
                    // the first start hour minus NewDayFlagHour. With a start of 12 and a
                    // NewDayFlagHour of 5 the limit is 7, so a delta of 6.6 hours (rounded to 7)
                    // hides the row.
                    if (Convert.ToInt32(Character.RecieveVitalityDeltaTime.TotalHours) >= hours - ConfigCore.Instance.CommonConfig.NewDayFlagHour)
                    {
                        goVitilityReward.SetActive(false);
                    }
                    else
                    {
                        goVitilityReward.SetActive(true);
                        goVitilityReward.name = displayPriorityStrings[displayPriority.Third] + vitilityRewardName;
                    }

                }
            }
            else
            {
                goVitilityReward.SetActive(false);
            }

            // In the locked branch hours and hourse stay 0, but the text is still written.
            labelVitality.text = string.Format("领取{0}点体力【{1}:00-{2}:00】",
                vitality, hours, hourse);
            labelVitalityDescribe.text = "+" + vitality.ToString();
        }

        private void redrawSignInReward()
        {
            // The sign-in row is never hidden here. Only its priority and button label change with
            // today's claim state.
            Character Character = GameWorld.Instance.CurrentCharacter;
            if (Character.HasRecieveTodaySignInReward)
            {
                goSignInReward.name = displayPriorityStrings[displayPriority.Second] + signInRewardName;
                labelSignIn.text = "查看";
            }
            else
            {
                goSignInReward.name = displayPriorityStrings[displayPriority.First] + signInRewardName;
                labelSignIn.text = "领取";
            }
        }

        private void redrawVitalityDeltaTime()
        {
            Character Character = GameWorld.Instance.CurrentCharacter;

            TimeSpan ts = Character.RecieveVitalityDeltaTime;
            // TimeSpan.Hours drops whole days, so a span of 25 hours displays as 01:00:00.
            labelTimes.text = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
        }

        private void redrawDailyTasks()
        {
            List<DailyTaskType> types = DailyTaskCore.Instance.GetAllDailyTaskType();
            // Passes isUpdate false so each row skips its own reposition, and the grid is
            // repositioned once after the loop.
            foreach(DailyTaskType type in types)
            {
                redrawDailyTask(type, false);
            }

            goGrid.GetComponent<UIGrid>().Reposition();
        }

        private void redrawDailyTask(DailyTaskType type, bool isUpdate = true)
        {
            // Types added after Awake have no row and are skipped.
            if (!dailyTaskTypeMappingGo.ContainsKey(type))
            {
                return;
            }

            GameObject go = dailyTaskTypeMappingGo[type];

            string function = DailyTaskCore.Instance.GetFunction(type);
            // An empty function string means the task has no unlock requirement. When there is one
            // and its module is locked, the row is hidden and left unfilled.
            if (function != string.Empty && !ModuleUnlockCore.Instance.IsModuleUnlocked(function))
            {
                go.SetActive(false);
                if(isUpdate)
                {
                    goGrid.GetComponent<UIGrid>().Reposition();
                }
                return;
            }

            // A task with no entry on the character counts as progress 0 and not yet claimed.
            int progress = 0;
            bool hasRecieveReward = false;
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character.DailyTasks.ContainsKey(type))
            {
                progress = character.DailyTasks[type].Progress;
                hasRecieveReward = character.DailyTasks[type].HasRecieveReward;
            }

            // A claimed task disappears from the list but is still filled, so it is ready if a
            // reset shows it again.
            go.SetActive(!hasRecieveReward);

            UILabel labelTips = go.transform.Find("Label_Tips").GetComponent<UILabel>();
            string describe = DailyTaskCore.Instance.GetDescribe(type);
            int completeTimes = DailyTaskCore.Instance.GetCompleteTimes(type);
            if (describe != string.Empty)
            {
                // The config description is a format string that receives {0} = completion count,
                // {1} = progress and {2} = completion count again. With an empty description the
                // tip label keeps its old text.
                labelTips.text = string.Format(describe, completeTimes, progress, completeTimes);
            }

            UILabel labelTitle = go.transform.Find("Label_Title").GetComponent<UILabel>();
            labelTitle.text = DailyTaskCore.Instance.GetName(type);

            GameObjectRef refs = go.GetComponent<GameObjectRef>();
            UISprite spriteIcon = refs["Sprite_Icon"].GetComponent<UISprite>();
            spriteIcon.spriteName = DailyTaskCore.Instance.GetIcon(type);

            UILabel labelInfo = refs["Sprite"].GetComponent<UILabel>();
            // A finished task gets First priority and the claim label. An unfinished one gets
            // Second and the go-to label, which matches the branch that onClickDailyTaskButton
            // takes.
            if (progress >= DailyTaskCore.Instance.GetCompleteTimes(type))
            {
                go.name = displayPriorityStrings[displayPriority.First] + dailyTaskRewardNames[go];
                labelInfo.text = "领取";
            }
            else
            {
                go.name = displayPriorityStrings[displayPriority.Second] + dailyTaskRewardNames[go];
                labelInfo.text = "前往";
            }

            UILabel labelMoney = refs["MoneyLabel"].GetComponent<UILabel>();
            UILabel labelExp = refs["ExpLabel"].GetComponent<UILabel>();
            UILabel labelItem = refs["ItemLabel"].GetComponent<UILabel>();
            UISprite spriteItem = refs["ItemSprite"].GetComponent<UISprite>();

            // All three reward parts are hidden first and then re-shown per reward. If the rewards
            // list has two entries of the same type, the last one's amount is shown.
            labelMoney.transform.parent.gameObject.SetActive(false);
            labelExp.transform.parent.gameObject.SetActive(false);
            labelItem.transform.parent.gameObject.SetActive(false);

            List<DailyTaskReward> rewards = DailyTaskCore.Instance.GetRewards(type);
            if(rewards != null)
            {
                foreach(DailyTaskReward reward in rewards)
                {
                    if(reward.RewardType == (int)RewardType.Money)
                    {
                        labelMoney.text = reward.Amount.ToString();
                        labelMoney.transform.parent.gameObject.SetActive(true);
                    }
                    else if(reward.RewardType == (int)RewardType.Exp)
                    {
                        labelExp.text = reward.Amount.ToString();
                        labelExp.transform.parent.gameObject.SetActive(true);
                    }
                    else if(reward.RewardType == (int)RewardType.Item)
                    {
                        labelItem.text = reward.Amount.ToString();
                        labelItem.transform.parent.gameObject.SetActive(true);

                        // Items of the TearOfGoddess type use a fixed sprite name. Every other
                        // item uses the icon from ItemCore.
                        if(ItemCore.Instance.GetItemType(reward.Id) == ItemType.TearOfGoddess)
                        {
                            spriteItem.spriteName = "Icon_Tear";
                        }
                        else
                        {
                            spriteItem.spriteName = ItemCore.Instance.GetItemIcon(reward.Id);
                        }
                        
                    }
                }
            }

            // Repositions the row's inner reward grid so only the visible reward parts are laid
            // out.
            UIGridEx gridReward = refs["Reward"].GetComponent<UIGridEx>();
            gridReward.Reposition();

            if(isUpdate)
            {
                goGrid.GetComponent<UIGrid>().Reposition();
            }
        }

        private void handleOnDailyTaskReseted()
        {
            redrawDailyTasks();
        }

        private void handleOnDailyTaskRefreshed(DailyTaskType type, DailyTaskInfo info)
        {
            // redrawDailyTask already repositions because isUpdate defaults to true. The extra
            // call repeats the layout.
            redrawDailyTask(type);
            goGrid.GetComponent<UIGrid>().Reposition();
        }

        private void handleOnRecieveDailyTaskSuccessed(DailyTaskType type)
        {
            List<DailyTaskReward> rewards = DailyTaskCore.Instance.GetRewards(type);
            if (rewards == null)
            {
                return;
            }

            // Splits rewards into a RewardType-to-amount map and an item-id-to-amount map for the
            // shared popup. Two entries with the same type, or the same item id, would make Add
            // throw.
            Dictionary<RewardType, int> mappingRewards = new Dictionary<RewardType, int>();
            Dictionary<int, int> itemRewards = new Dictionary<int, int>();
            foreach (DailyTaskReward reward in rewards)
            {
                if (reward.RewardType == (int)RewardType.Item)
                {
                    itemRewards.Add(reward.Id, reward.Amount);
                }
                else
                {
                    mappingRewards.Add((RewardType)reward.RewardType, reward.Amount);
                }
            }

            CommonRewardPanelGUIBehaviour commonReward = GUIResource.GetGUIBehaviour(GUIPanel.CommonReward) as CommonRewardPanelGUIBehaviour;
            commonReward.SetRewardInfo("■ 获得奖励 ■", mappingRewards, itemRewards);
        }

        private void handleOnVitalityRecieveChanged()
        {
            redrawVitalityReward();
            goGrid.GetComponent<UIGrid>().Reposition();
        }

        private void handleCanTakeDailyRewardChanged()
        {
            redrawDailyReward();
            goGrid.GetComponent<UIGrid>().Reposition();
        }

        private void handleCanTakeHonorRewardChanged()
        {
            redrawHonorReward();
            goGrid.GetComponent<UIGrid>().Reposition();
        }

        private void handleCanTakeVipCardRewardChanged()
        {
            redrawVipCardReward();
            goGrid.GetComponent<UIGrid>().Reposition();
        }

        private void handleCanTakeVitalityRewardChanged()
        {
            redrawVitalityReward();
            goGrid.GetComponent<UIGrid>().Reposition();
        }

        private void handleOnVitalityRecieved()
        {
            // Shows the configured PresentVitality amount in a text notice. The row itself is
            // redrawn through the separate availability event.
            int vitality = VitalityCore.Instance.VitalityCommonConfig.PresentVitality;

            string text = string.Format("{0} + {1}", "体力", vitality);
            NotifyCore.DisplayTextNotify(text);
            goGrid.GetComponent<UIGrid>().Reposition();
        }

        /// <summary>
        /// The gem amount comes from the command's OnExecute argument, not from the config that
        /// redrawDailyReward reads.
        /// </summary>
        private void handleOnTakeDailyRewardExecute(int gem)
        {
            int amount = gem;
            Dictionary<RewardType, int> rewards = new Dictionary<RewardType, int>();
            Dictionary<int, int> itemRewards = new Dictionary<int, int>();

            rewards.Add(RewardType.Gem, amount);

            CommonRewardPanelGUIBehaviour commonReward = GUIResource.GetGUIBehaviour(GUIPanel.CommonReward) as CommonRewardPanelGUIBehaviour;
            commonReward.SetRewardInfo("■ 获得奖励 ■", rewards, itemRewards);

            goGrid.GetComponent<UIGrid>().Reposition();
        }

        private void handleOnTakeHonorRewardExecute()
        {
            Character Character = GameWorld.Instance.CurrentCharacter;

            // Recomputes the amount from the character's current HonorLv, so it matches the label
            // drawn by redrawHonorReward for the same level.
            int amount = Formulas.CalcHonorMoneyReward(Character.HonorLv);
            Dictionary<RewardType, int> rewards = new Dictionary<RewardType, int>();
            Dictionary<int, int> itemRewards = new Dictionary<int, int>();

            rewards.Add(RewardType.Money, amount);

            CommonRewardPanelGUIBehaviour commonReward = GUIResource.GetGUIBehaviour(GUIPanel.CommonReward) as CommonRewardPanelGUIBehaviour;
            commonReward.SetRewardInfo("■ 获得奖励 ■", rewards, itemRewards);

            goGrid.GetComponent<UIGrid>().Reposition();
        }

        private void handleOnVipCardRewardGot()
        {
            int amount = Formulas.CalcVipEverydayRewardGem();
            Dictionary<RewardType, int> rewards = new Dictionary<RewardType, int>();
            Dictionary<int, int> itemRewards = new Dictionary<int, int>();

            rewards.Add(RewardType.Gem, amount);

            CommonRewardPanelGUIBehaviour commonReward = GUIResource.GetGUIBehaviour(GUIPanel.CommonReward) as CommonRewardPanelGUIBehaviour;
            commonReward.SetRewardInfo("■ 获得奖励 ■", rewards, itemRewards);

            // Redraws after the popup so that the now-claimed card row is hidden.
            redrawVipCardReward();
            goGrid.GetComponent<UIGrid>().Reposition();
        }

        private void handleOnVitalityDeltaTimeChanged()
        {
            redrawVitalityDeltaTime();
        }

        private void handleOnVipDataRefreshed()
        {
            redrawVipCardReward();
            goGrid.GetComponent<UIGrid>().Reposition();
        }

        private void handleOnSignInChanged()
        {
            redrawSignInReward();
            goGrid.GetComponent<UIGrid>().Reposition();
        }

        /// <summary>
        /// Overload for the index-carrying sign-in event. The index is ignored and the whole
        /// sign-in row is redrawn.
        /// </summary>
        private void handleOnSignInChanged(int index)
        {
            redrawSignInReward();
            goGrid.GetComponent<UIGrid>().Reposition();
        }

        private void handleOnDailyRewardDurationSet()
        {

            Character Character = GameWorld.Instance.CurrentCharacter;

            TimeSpan ts = Character.CanTakeDailyRewardDuration;
            // Countdown until the daily reward, in the same hh:mm:ss format, where whole days are
            // dropped.
            labelDailyTimes.text = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
        }

        private void handleOnTitanInfoEnded()
        {
            // Ends the RequestTitanInfo operation started from the Titan task click, then enters
            // the Titan stage.
            OperationCore.Instance.CompleteOnlineOperation(OperationType.RequestTitanInfo);
            GameStageManager.Instance.ChangeStage(StageTag.Titan);
        }
    }
}
