/*
 * Holds the character's client-side state for the Titan climb, notices, world chat, daily tasks,
 * shops, mail and battle formations, and raises an event after each change so views and derived
 * flags can update. Titan step events move through the statuses Unfired, Unopened, Opened and
 * Finished. Moving to a step takes that step's pending rewards and then occupies it. Occupying a
 * new step recomputes CanResetTitan and CanCombatTitan. Handlers registered here recompute the
 * same kind of derived flags (CanResetTitan, CanCombatTitan, CanTakeDailyTasks,
 * HasUnfinishedMails) whenever their source events fire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolriVio.Base;
using SolriVio.Message;
using SolriVio.Client.Combat;
using SolriVio.RoundCombat;

namespace SolriVio.Client
{
    public partial class Character : SimpleCharacter, IDisposable
    {
        #region Titan

        /// <summary>
        /// Builds the pet from the server fields before checking for an opponent. With no
        /// TitanOpponent the built pet is simply dropped.
        /// </summary>
        public void RefreshTitanOpponentPet(Dictionary<string, object> fields)
        {
            TitanPet titanPet = new TitanPet(this);
            titanPet.RefreshFields(fields);
            if (TitanOpponent != null)
            {
                TitanOpponent.AddPet(titanPet);
            }
        }

        /// <summary>
        /// Same pattern as the pet refresh: with no current TitanOpponent, the goddess built from
        /// the fields is not kept.
        /// </summary>
        public void RefreshTitanOpponentGoddess(Dictionary<string, object> fields)
        {
            TitanGoddess goddess = new TitanGoddess();
            goddess.RefreshFields(fields);
            if (TitanOpponent != null)
            {
                TitanOpponent.AddGoddess(goddess);
            }
        }

        /// <summary>
        /// Only raises OnTitanInfoEnded, marking the end of a batch of Titan data so listeners can
        /// read the finished state at once.
        /// </summary>
        public void TitanInfoEnd()
        {
            if (OnTitanInfoEnded != null)
            {
                OnTitanInfoEnded();
            }
        }

        /// <summary>
        /// Restarts the climb: it counts one more reset, puts the character back on the first step
        /// with only that step occupied, and clears events, rewards, consumption, the opponent and
        /// the Titan formation. It finishes by raising OnTitanProgressReset, whose registered
        /// handlers recompute both CanResetTitan and CanCombatTitan.
        /// </summary>
        public void ResetTitanProgress()
        {
            TitanResetTimes++;

            // The first step is also the only occupied step afterwards, so the final step no
            // longer counts as reached.
            CurrentTitanStep = TitanCore.Instance.GetFirstStep();
            OccupiedTitanSteps = new int[1] { CurrentTitanStep };
            TitanEvents.Clear();
            TitanEventStatuses.Clear();

            TitanConsume = new Base.TitanConsumeInfo();

            // Each owned pet also clears its own Titan progress.
            foreach (Pet pet in pets)
            {
                pet.ResetTitanProgress();
            }

            FormationForTitan = new Dictionary<string, int>();

            TitanOpponent = null;
            TitanPropRewards.Clear();
            TitanItemRewards.Clear();
            TitanRewardTakenSteps.Clear();

            // TitanProgress restarts at zero. JumpTitanStep is the only code here that increments
            // it.
            IsFirstTitanCombat = true;
            TitanProgress = 0;

            if (OnTitanProgressReset != null)
            {
                OnTitanProgressReset();
            }
        }

        /// <summary>
        /// First transition of a step event, from Unfired to Unopened. Nothing happens if the step
        /// has no event, has no status entry, or is in any other status. This keeps repeated calls
        /// from raising OnTitanEventFired twice.
        /// </summary>
        public void FireTitanEvent(int eventStep)
        {
            if (!IsTitanEventStep(eventStep))
            {
                return;
            }

            if (TitanEventStatuses == null
                || !TitanEventStatuses.ContainsKey(eventStep)
                || TitanEventStatuses[eventStep] != MissionEventStatus.Unfired)
            {
                return;
            }

            SetTitanEventStatus(eventStep, MissionEventStatus.Unopened);

            if (OnTitanEventFired != null)
            {
                OnTitanEventFired(eventStep);
            }
        }

        /// <summary>
        /// Second transition, from Unopened to Opened. Like the others it does nothing unless the
        /// step has an event and the current status is exactly the expected one.
        /// </summary>
        public void OpenTitanEvent(int eventStep)
        {
            if (!IsTitanEventStep(eventStep))
            {
                return;
            }

            if (TitanEventStatuses == null
                || !TitanEventStatuses.ContainsKey(eventStep)
                || TitanEventStatuses[eventStep] != MissionEventStatus.Unopened)
            {
                return;
            }

            SetTitanEventStatus(eventStep, MissionEventStatus.Opened);

            if (OnTitanEventOpened != null)
            {
                OnTitanEventOpened(eventStep);
            }
        }

        /// <summary>
        /// Last transition, to Finished. With force true the status check is skipped, so an event
        /// in any status can be finished. For example, an Unfired event with force becomes Finished
        /// directly. A step missing from TitanEventStatuses still stays absent, because
        /// SetTitanEventStatus ignores unknown steps.
        /// </summary>
        public void FinishTitanEvent(int eventStep, bool force = false)
        {
            if (!IsTitanEventStep(eventStep))
            {
                return;
            }

            if (!force)
            {
                if (TitanEventStatuses == null
                    || !TitanEventStatuses.ContainsKey(eventStep)
                    || TitanEventStatuses[eventStep] != MissionEventStatus.Opened)
                {
                    return;
                }
            }

            SetTitanEventStatus(eventStep, MissionEventStatus.Finished);

            if (OnTitanEventFinished != null)
            {
                OnTitanEventFinished(eventStep);
            }
        }

        /// <summary>
        /// Negative steps are ignored. Rewards are taken before the step is occupied, so
        /// OnTitanStepBonus fires before the CanResetTitan and CanCombatTitan flags are recomputed.
        /// </summary>
        public void MoveTitanStep(int step)
        {
            if (step < 0)
            {
                return;
            }

            CurrentTitanStep = step;
            takeTitanStepReward(step);
            OccupyTitanStep(step);
        }

        /// <summary>
        /// Only Teleport event steps jump; other steps return at once. The target comes from
        /// TitanCore.
        /// </summary>
        public void JumpTitanStep(int jumpFromStep)
        {
            if (!IsTitanEventStep(jumpFromStep, MissionEventType.Teleport))
            {
                return;
            }

            int targetStep = TitanCore.Instance.GetTeleportTarget(jumpFromStep);

            // The actual move is wrapped in a callback so that an OnPreJumpToTitanStep handler can
            // run something first and then invoke it. If a handler never calls it, the move and
            // the progress increment do not happen. With no handler it runs immediately.
            System.Action onAfterJump = delegate()
            {
                MoveTitanStep(targetStep);
                // Each completed jump adds one to TitanProgress and notifies listeners.
                TitanProgress++;
                if (OnTitanProgressChanged != null)
                {
                    OnTitanProgressChanged();
                }
            };

            if (OnPreJumpToTitanStep != null)
            {
                OnPreJumpToTitanStep(targetStep, onAfterJump);
            }
            else
            {
                onAfterJump();
            }
        }

        /// <summary>
        /// Adding an already occupied step is a no-op and does not recompute the flags. For
        /// example, with occupied steps [1, 4], occupying 4 returns early, while occupying 7 yields
        /// [1, 4, 7] and then recomputes both flags.
        /// </summary>
        public void OccupyTitanStep(int step)
        {
            if (OccupiedTitanSteps != null && Array.IndexOf(OccupiedTitanSteps, step) != -1)
            {
                return;
            }

            // The array is rebuilt through a list because arrays cannot grow. A null array is
            // treated as empty.
            List<int> tempOccupiedSteps = OccupiedTitanSteps != null ?
                new List<int>(OccupiedTitanSteps)
                : new List<int>();
            tempOccupiedSteps.Add(step);
            OccupiedTitanSteps = tempOccupiedSteps.ToArray();
            refreshCanResetTitan();
            refreshCanCombatTitan();
        }

        /// <summary>
        /// Clearing the opponent makes the defender, force and UID getters below return empty
        /// results until a new opponent is set.
        /// </summary>
        public void ChallengeTitanOpponentSucceeded()
        {
            TitanOpponent = null;
        }

        public bool IsTitanEventStep(int step)
        {
            return TitanEvents != null && TitanEvents.ContainsKey(step);
        }

        /// <summary>
        /// GetTitanEventType returns null for steps without an event, and null never equals a real
        /// type. The first check is repeated here only to keep the result false for such steps.
        /// </summary>
        public bool IsTitanEventStep(int step, MissionEventType eventType)
        {
            return IsTitanEventStep(step)
                && GetTitanEventType(step) == eventType;
        }

        public bool IsTitanOpponent(string uid)
        {
            return TitanOpponent != null && TitanOpponent.UID.Equals(uid);
        }

        /// <summary>
        /// titanPet is assigned only on a match and is left untouched when the method returns
        /// false.
        /// </summary>
        public bool IsTitanOpponentPet(string uid, ref TitanPet titanPet)
        {
            if (TitanOpponent == null)
            {
                return false;
            }
            if (TitanOpponent.Pets == null)
            {
                return false;
            }

            foreach (TitanPet pet in TitanOpponent.Pets)
            {
                if (pet.UID.Equals(uid))
                {
                    titanPet = pet;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 获得镇宁之塔对手的防守方
        /// </summary>
        /// <returns></returns>
        public List<CombatActor> GetDefendersForTitan()
        {
            // Defenders are listed in a fixed order: the opponent hero, then its pets, then the
            // goddess. The list is empty when there is no opponent.
            List<CombatActor> defenders = new List<CombatActor>();
            if (TitanOpponent == null)
            {
                return defenders;
            }

            CombatActor defenderHero;
            // The hero and the pets join only when their TitanConsume exists and is marked alive.
            // An actor without consumption data is left out.
            if (TitanOpponent.TitanConsume != null && TitanOpponent.TitanConsume.Alive)
            {
                defenderHero = new CombatActorCharacterClient(TitanOpponent, CampType.Defender);
                defenders.Add(defenderHero);
            }
            if (TitanOpponent.Pets != null)
            {
                foreach (TitanPet titanPet in TitanOpponent.Pets)
                {
                    if (titanPet.TitanConsume != null && titanPet.TitanConsume.Alive)
                    {
                        defenderHero = new CombatActorPetClient(titanPet, CampType.Defender);
                        defenders.Add(defenderHero);
                    }
                }
            }
            // The goddess joins whenever it is present, with no alive check.
            if (TitanOpponent.Goddess != null)
            {
                defenderHero = new CombatActorGoddessClient(TitanOpponent.Goddess, CampType.Defender);
                defenders.Add(defenderHero);
            }
            return defenders;
        }

        /// <summary>
        /// 获得镇宁之塔对手的总战力(还未计算属性常量)
        /// </summary>
        /// <returns></returns>
        public int GetTitanOpponentTotalForce()
        {
            // Forces are added as floats and truncated once at the end. For example, a hero at
            // 100.6 and a pet at 50.7 sum to 151.3, which returns 151. Dead pets still count, and
            // the goddess is not included.
            float force = 0f;
            if (TitanOpponent == null)
            {
                return (int)force;
            }
            force += TitanOpponent.Force;

            if (TitanOpponent.Pets == null)
            {
                return (int)force;
            }
            foreach (TitanPet pet in TitanOpponent.Pets)
            {
                force += pet.Force;
            }

            return (int)force;
        }

        /// <summary>
        /// Returns the hero UID followed by the pet UIDs. The goddess UID is returned separately by
        /// the next method.
        /// </summary>
        public List<string> GetTitanOpponentUIDs()
        {
            List<string> heroUIDs = new List<string>();
            if (TitanOpponent == null)
            {
                return heroUIDs;
            }

            heroUIDs.Add(TitanOpponent.UID);
            if (TitanOpponent.Pets == null)
            {
                return heroUIDs;
            }
            foreach (TitanPet pet in TitanOpponent.Pets)
            {
                heroUIDs.Add(pet.UID);
            }

            return heroUIDs;
        }

        /// <summary>
        /// Returns an empty string rather than null when there is no opponent or no goddess.
        /// </summary>
        public string GetTitanOpponentGoddessUID()
        {
            if (TitanOpponent == null || TitanOpponent.Goddess == null)
            {
                return string.Empty;
            }
            return TitanOpponent.Goddess.UID;
        }

        /// <summary>
        /// Collects the character's own fallen fighters, itself first and then its pets. A fighter
        /// whose TitanConsume is null is not counted as dead.
        /// </summary>
        public List<string> GetDeadUIDsForTitan()
        {
            List<string> heroUIDs = new List<string>();

            if (TitanConsume != null && !TitanConsume.Alive)
            {
                heroUIDs.Add(UID);
            }
            foreach (Pet pet in pets)
            {
                if (pet.TitanConsume != null && !pet.TitanConsume.Alive)
                {
                    heroUIDs.Add(pet.UID);
                }
            }

            return heroUIDs;
        }

        /// <summary>
        /// TitanEvents maps a step to a value that TitanCore turns into an event type. Steps
        /// without an entry give null.
        /// </summary>
        public MissionEventType? GetTitanEventType(int step)
        {
            if (TitanEvents == null || !TitanEvents.ContainsKey(step))
            {
                return null;
            }
            return TitanCore.Instance.GetEventType(TitanEvents[step]);
        }

        public MissionEventStatus? GetTitanEventStatus(int step)
        {
            if (TitanEventStatuses == null || !TitanEventStatuses.ContainsKey(step))
            {
                return null;
            }
            return TitanEventStatuses[step];
        }

        /// <summary>
        /// Only updates steps that already have a status entry. Statuses are never added here, so
        /// the set of event steps is fixed by whoever fills TitanEventStatuses.
        /// </summary>
        public void SetTitanEventStatus(int step, MissionEventStatus status)
        {
            if (TitanEventStatuses == null || !TitanEventStatuses.ContainsKey(step))
            {
                return;
            }
            TitanEventStatuses[step] = status;
        }

        /// <summary>
        /// 领取奖励
        /// 需保证已占领进度
        /// </summary>
        /// <param name="step"></param>
        private void takeTitanStepReward(int step)
        {
            // Steps without an enemy yield no reward, and a step already in TitanRewardTakenSteps
            // is skipped. This keeps revisiting a step from granting its reward twice.
            if (!TitanCore.Instance.HasEnemy(step))
            {
                return;
            }
            if (TitanRewardTakenSteps.Contains(step))
            {
                return;
            }

            /*特权*/
            if (TitanPropRewards != null)
            {
                foreach (KeyValuePair<RewardType, int> propReward in TitanPropRewards)
                {
                    doPropBonus(propReward.Key, propReward.Value);
                }
            }
            /*物品*/
            if (TitanItemRewards != null)
            {
                foreach (KeyValuePair<int, int> itemReward in TitanItemRewards)
                {
                    AddItem(itemReward.Key, itemReward.Value);
                }
            }

            // Listeners receive the reward dictionaries before they are cleared below, so they
            // must read or copy them during the callback.
            if (OnTitanStepBonus != null)
            {
                OnTitanStepBonus(step, TitanPropRewards, TitanItemRewards);
            }

            // Recording the step before clearing means the pending rewards granted here belong to
            // this step only. The next step starts with empty reward dictionaries until new ones
            // arrive.
            TitanRewardTakenSteps.Add(step);

            TitanPropRewards.Clear();
            TitanItemRewards.Clear();
        }

        /// <summary>
        /// Reset is allowed only after the final step is occupied and while fewer than
        /// MaxTitanResetTimes resets have been used. For example, with a maximum of 2 and one reset
        /// used, reaching the final step gives true, and a second reset then makes it false.
        /// </summary>
        private void refreshCanResetTitan()
        {
            List<int> occupiedSteps = OccupiedTitanSteps == null ? new List<int>() : new List<int>(OccupiedTitanSteps);
            if (occupiedSteps.Contains(TitanCore.Instance.GetFinalStep())
                && TitanResetTimes < MaxTitanResetTimes)
            {
                CanResetTitan = true;
            }
            else
            {
                CanResetTitan = false;
            }
        }

        /// <summary>
        /// Combat is allowed while the module keyed "Titan" is unlocked and the final step is not
        /// yet occupied. Occupying the final step therefore turns combat off and can turn reset on.
        /// </summary>
        private void refreshCanCombatTitan()
        {
            List<int> occupiedSteps = OccupiedTitanSteps == null ? new List<int>() : new List<int>(OccupiedTitanSteps);
            if (ModuleUnlockCore.Instance.IsModuleUnlocked("Titan")
                && !occupiedSteps.Contains(TitanCore.Instance.GetFinalStep()))
            {
                CanCombatTitan = true;
            }
            else
            {
                CanCombatTitan = false;
            }
        }

        #region event handler
        /// <summary>
        /// Hooks the derived Titan flags to the events that can change their inputs: the reset
        /// count, a progress reset, and task data (which can affect module unlocking).
        /// </summary>
        [PartialRegisterEvent]
        private void registerTitanEventHandlers()
        {
            OnTitanResetTimesChanged += delegate()
            {
                refreshCanResetTitan();
            };
            OnTitanProgressReset += delegate()
            {
                refreshCanResetTitan();
            };

            OnTitanProgressReset += delegate()
            {
                refreshCanCombatTitan();
            };
            OnTaskDataChanged += delegate()
            {
                refreshCanCombatTitan();
            };
        }

        #endregion
        #endregion

        #region Notice

        [DefaultInit]
        public void DefaultInitNotice()
        {
            // Notices are queued per NoticeType, each list in arrival order.
            allNotices = new Dictionary<NoticeType, List<NoticeInfo>>();
        }

        /// <summary>
        /// Creates the list for a type on first use and appends, so notices of one type are shown
        /// oldest first.
        /// </summary>
        public void RecieveNotice(NoticeType type, string msg, int scanTimes)
        {
            NoticeInfo notice = new NoticeInfo(type, msg, scanTimes);
            if (!allNotices.ContainsKey(type))
            {
                allNotices.Add(type, new List<NoticeInfo>());
            }
            allNotices[type].Add(notice);
        }

        /// <summary>
        /// The notice is returned without being removed. The same one keeps being returned until
        /// DelNotice is called for it.
        /// </summary>
        public NoticeInfo GetDisplayNotice()
        {
            if (allNotices == null || allNotices.Count <= 0)
            {
                return null;
            }

            NoticeType maxNoteType = NoticeType.Game;
            // This picks the highest NoticeType that still has queued notices and ranks above
            // Game. If none qualifies, it falls back to Game, and to no notice once Game's are all deleted.
            foreach (KeyValuePair<NoticeType, List<NoticeInfo>> kvp in allNotices)
            {
                if (kvp.Key > maxNoteType && kvp.Value.Count > 0)
                {
                    maxNoteType = kvp.Key;
                }
            }

            if (allNotices.ContainsKey(maxNoteType) && allNotices[maxNoteType].Count > 0)
            {
                return allNotices[maxNoteType][0];
            }
            return null;
        }

        /// <summary>
        /// Removes the first matching entry from its type's list. The empty list stays in the
        /// dictionary, and the selection loop above skips it.
        /// </summary>
        public void DelNotice(NoticeInfo notice)
        {
            if (!allNotices.ContainsKey(notice.Type))
            {
                return;
            }
            if (allNotices[notice.Type] == null || !allNotices[notice.Type].Contains(notice))
            {
                return;
            }
            allNotices[notice.Type].Remove(notice);
        }
        #endregion

        #region Chat

        [DefaultInit]
        private void defaultInitChat()
        {
            WorldChatMsgSendTimes = 0;
            // The queue's initial capacity matches the display limit enforced in
            // ReceiveWorldChatMessage.
            WorldChatMessages = new Queue<ChatMsg>(ChatCore.Instance.ChatConfig.MaxDisplayedMsgCount);

            // Starts true so that messages arriving before the first full fetch completes raise no
            // per-message events.
            ShouldRefetchWorldChatInfo = true;
        }

        [PartialDispose]
        private void disposeChat()
        {
            // Nulling the events drops every subscriber so they are no longer referenced by the
            // character.
            OnWorldChatMessageReceived = null;
            OnLastWorldChatMessageDeleted = null;
            
            OnWorldChatMsgSendTimesChanged = null;

            OnWorldChatInfoEnd = null;
        }

        [PartialRefresh]
        private void refreshChat(string key, object value)
        {
            // Only the "WorldChatMsgSendTimes" key is handled here. Other keys fall through
            // untouched.
            switch (key)
            {
                case "WorldChatMsgSendTimes":
                    WorldChatMsgSendTimes = (int)value;
                    if (OnWorldChatMsgSendTimesChanged != null)
                    {
                        OnWorldChatMsgSendTimesChanged();
                    }
                    break;
            }
        }

        /// <summary>
        /// Clears the queue so a full refetch replaces rather than appends to the old history.
        /// </summary>
        public void WorldChatInfoBegin()
        {
            WorldChatMessages.Clear();
        }

        public void ReceiveWorldChatMessage(string senderUID, string senderName, int senderLevel, int senderStarLevel,
            int senderHallowPowerLevel, uint senderSurface, string msgContent, long time)
        {
            // The timestamp is seconds since the Unix epoch, added to a DateTime of unspecified
            // kind. For example, 3600 gives one hour past the epoch start.
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0) + TimeSpan.FromSeconds(time);
            ChatMsg chatMsg = new ChatMsg()
            {
                SenderUID = senderUID,
                SenderName = senderName,
                SenderLevel = senderLevel,
                SenderStarLevel = senderStarLevel,
                SenderHallowPowerLevel = senderHallowPowerLevel,
                SenderSurface = senderSurface,
                Content = msgContent,
                Time = dt,
            };


            // The queue is kept at the configured limit by dropping the oldest message before
            // adding. For example, with a limit of 50 and 50 queued, the 51st arrival removes the
            // oldest first.
            if (WorldChatMessages.Count >= ChatCore.Instance.ChatConfig.MaxDisplayedMsgCount)
            {
                WorldChatMessages.Dequeue();
				// Removal and arrival events are suppressed while a refetch is pending, so a bulk
				// load does not trigger one UI update per message.
				if (!ShouldRefetchWorldChatInfo && OnLastWorldChatMessageDeleted != null) {
					OnLastWorldChatMessageDeleted();
				}
            }
            // The received event fires before the message is enqueued, so handlers that read
            // WorldChatMessages do not yet see it there.
            if (!ShouldRefetchWorldChatInfo && OnWorldChatMessageReceived != null)
            {
                OnWorldChatMessageReceived(chatMsg);
            }

            WorldChatMessages.Enqueue(chatMsg);
        }

        public void WorldChatInfoEnd()
        {
			// Ends the bulk load: from here on each new message raises its own events.
			ShouldRefetchWorldChatInfo = false;
            if (OnWorldChatInfoEnd != null)
            {
                OnWorldChatInfoEnd();
            }
        }

        /// <summary>
        /// Setting this true makes later messages arrive silently until the next WorldChatInfoEnd.
        /// </summary>
        public void SetRefetchWorldChatInfo(bool refetch)
        {
            ShouldRefetchWorldChatInfo = refetch;
        }
        #endregion

        #region DailyTask

        [DefaultInit]
        public void DefaultInitDailyTask()
        {
            DailyTasks = new Dictionary<DailyTaskType, DailyTaskInfo>();
        }

        [PartialDispose]
        private void disposeDailyTask()
        {
            OnDailyTaskInfoRefreshed = null;
            OnDailyTaskReseted = null;
            OnRecieveDailyTaskSuccessed = null;
        }

        /// <summary>
        /// Missing or null entries are created with zero progress before the values are written.
        /// The refresh event then makes a registered handler recompute CanTakeDailyTasks.
        /// </summary>
        public void RefreshDailyTaskInfo(DailyTaskType type, int progress, bool hasRecieved)
        {
            if(!DailyTasks.ContainsKey(type))
            {
                DailyTasks.Add(type, new DailyTaskInfo(0, false));
            }

            if(DailyTasks[type] == null)
            {
                DailyTasks[type] = new DailyTaskInfo(0, false);
            }
            DailyTasks[type].Progress = progress;
            DailyTasks[type].HasRecieveReward = hasRecieved;

            if (OnDailyTaskInfoRefreshed != null)
            {
                OnDailyTaskInfoRefreshed(type, DailyTasks[type]);
            }
        }

        /// <summary>
        /// Clearing the tasks makes the recompute triggered by OnDailyTaskReseted set
        /// CanTakeDailyTasks to false.
        /// </summary>
        public void ResetDailyTask()
        {
            DailyTasks.Clear();

            if (OnDailyTaskReseted != null)
            {
                OnDailyTaskReseted();
            }
        }

        /// <summary>
        /// Changes no task data. The recompute it triggers reads whatever the last
        /// RefreshDailyTaskInfo stored.
        /// </summary>
        public void RecieveDailyTaskSuccessed(DailyTaskType type)
        {
            if (OnRecieveDailyTaskSuccessed != null)
            {
                OnRecieveDailyTaskSuccessed(type);
            }
        }

        /// <summary>
        /// True as soon as any task has reached its required count without its reward taken. For
        /// example, a task needing 3 with progress 3 and no reward taken gives true, while progress
        /// 2 does not.
        /// </summary>
        private void refreshCanTakeDailyTasks()
        {
            bool canTake = false;

            if(DailyTasks == null)
            {
                CanTakeDailyTasks = canTake;
                return;
            }

            foreach (KeyValuePair<DailyTaskType, DailyTaskInfo> task in DailyTasks)
            {
                if(!task.Value.HasRecieveReward
                    && task.Value.Progress >= DailyTaskCore.Instance.GetCompleteTimes(task.Key))
                {
                    canTake = true;
                    break;
                }
            }

            CanTakeDailyTasks = canTake;
        }

        #region event handler
        [PartialRegisterEvent]
        private void registerDailyTaskEventHandlers()
        {
            OnDailyTaskInfoRefreshed += delegate(DailyTaskType arg1, DailyTaskInfo arg2)
            {
                refreshCanTakeDailyTasks();
            };
            OnDailyTaskReseted += delegate()
            {
                refreshCanTakeDailyTasks();
            };
            OnRecieveDailyTaskSuccessed += delegate(DailyTaskType arg)
            {
                refreshCanTakeDailyTasks();
            };
        }
        #endregion
        #endregion

        #region Shop
        [DefaultInit]
        private void DefaultInitShop()
        {
            // Each configured shop type is seeded with a next refresh time of 0 and an empty
            // bought list. The refresh-time and buy methods below ignore types that were not
            // seeded.
            ShopNextRefreshTime = new Dictionary<ShopType, int>();
            ShopBuyItems = new Dictionary<ShopType, List<int>>();

            ArenaShopBuyTimes = 0;
            TitanShopBuyTimes = 0;
            SanctuaryShopBuyTimes = 0;

            foreach (ShopType shopType in ShopCore.Instance.ShopTypes)
            {
                if (!ShopNextRefreshTime.ContainsKey(shopType))
                {
                    ShopNextRefreshTime.Add(shopType, 0);
                }

                if (!ShopBuyItems.ContainsKey(shopType))
                {
                    ShopBuyItems.Add(shopType, new List<int>());
                }
            }
        }

        [PartialDispose]
        private void disposeShop()
        {
            OnShopItemRefreshed = null;
            OnBuyShopItemsRefreshed = null;
            OnShopItemBuyed = null;
            OnShopItemsRefreshFinished = null;
            OnShopOpened = null;

            OnRefreshNextTimeChanged = null;
            OnShopInfoReseted = null;
        }

        [PartialRefresh]
        private void refreshShop(string key, object value)
        {
            switch (key)
            {
                case "HasShopOpened":
                    HasShopOpened = (bool)value;
                    if (OnShopOpened != null)
                    {
                        OnShopOpened();
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets the flag locally and tells the server. It does not raise OnShopOpened, which fires
        /// only when the server value arrives through refreshShop.
        /// </summary>
        public void SetShopHasOpened()
        {
            HasShopOpened = true;
            NetworkCore.Instance.Send(OpenShop.Build());
        }

        /// <summary>
        /// 商店物品刷新
        /// </summary>
        /// <param name="shopType"></param>
        /// <param name="index">0起始</param>
        /// <param name="shopId"></param>
        /// <param name="itemId"></param>
        /// <param name="itemAmount"></param>
        public void RefreshShopItem(ShopType shopType, int index, int shopId, int itemId, int itemAmount)
        {
            // The sold-item table is created lazily, per shop type, and keyed by the slot index.
            if (ShopSellItems == null)
            {
                ShopSellItems = new Dictionary<ShopType, Dictionary<int, ShopItemInfo>>();
            }
            if (!ShopSellItems.ContainsKey(shopType))
            {
                ShopSellItems.Add(shopType, new Dictionary<int, ShopItemInfo>());
            }

            ShopItemInfo item = new ShopItemInfo(shopId, itemId, itemAmount);

            // An existing slot is overwritten and a new slot is added. The event fires for each
            // single slot.
            if (ShopSellItems[shopType].ContainsKey(index))
            {
                ShopSellItems[shopType][index] = item;
            }
            else
            {
                ShopSellItems[shopType].Add(index, item);
            }

            if (OnShopItemRefreshed != null)
            {
                OnShopItemRefreshed();
            }
        }

        /// <summary>
        /// 商店物品全部刷新完成
        /// </summary>
        /// <param name="shopType"></param>
        public void RefreshShopItems(ShopType shopType)
        {
            // Counts one more refresh for the shop type. A Normal refresh increments
            // VipShopResetTimes, and types not listed here change no counter.
            if (shopType == ShopType.Normal)
            {
                VipShopResetTimes++;
            }
            else if (shopType == ShopType.Arena)
            {
                ArenaShopBuyTimes++;
            }
            else if (shopType == ShopType.Titan)
            {
                TitanShopBuyTimes++;
            }
            else if (shopType == ShopType.Sanctuary)
            {
                SanctuaryShopBuyTimes++;
            }

            if (OnShopItemsRefreshFinished != null)
            {
                OnShopItemsRefreshFinished();
            }
        }

        public void RefreshNextRefreshTime(int time, ShopType shopType)
        {
            if (!ShopNextRefreshTime.ContainsKey(shopType))
            {
                return;
            }
            ShopNextRefreshTime[shopType] = time;

            if (OnRefreshNextTimeChanged != null)
            {
                OnRefreshNextTimeChanged();
            }
        }

        public void RefreshCharacterBuyItems(ShopType shopType, List<int> indexes)
        {
            if (!ShopBuyItems.ContainsKey(shopType))
            {
                return;
            }

            // Stores the given list object itself, so later BuyItem calls append to the caller's
            // list.
            ShopBuyItems[shopType] = indexes;

            if (OnBuyShopItemsRefreshed != null)
            {
                OnBuyShopItemsRefreshed();
            }
        }

        public void BuyItem(int index, ShopType shopType)
        {
            if (!ShopBuyItems.ContainsKey(shopType))
            {
                return;
            }

            ShopBuyItems[shopType].Add(index);

            if (OnShopItemBuyed != null)
            {
                OnShopItemBuyed();
            }
        }

        /// <summary>
        /// Zeros the Arena, Titan and Sanctuary counters. VipShopResetTimes is not changed here.
        /// </summary>
        public void ResetShopInfo()
        {
            ArenaShopBuyTimes = 0;
            TitanShopBuyTimes = 0;
            SanctuaryShopBuyTimes = 0;

            if (OnShopInfoReseted != null)
            {
                OnShopInfoReseted();
            }
        }
        #endregion

        #region Mail
        [DefaultInit]
        private void defaultInitMail()
        {
            // Mails are keyed by their UID.
            Mails = new Dictionary<string, Mail>();
        }

        #region event handler
        /// <summary>
        /// Recomputes HasUnfinishedMails after each arrival, read and reward take.
        /// </summary>
        [PartialRegisterEvent]
        private void registerMailEventHandlers()
        {
            OnMailReceived += delegate(Mail mail)
            {
                refreshHasUnfinishedMails();
            };
            OnMailRewardsTaken += delegate()
            {
                refreshHasUnfinishedMails();
            };
            OnMailRead += delegate()
            {
                refreshHasUnfinishedMails();
            };
        }
        #endregion

        [PartialDispose]
        private void disposeMail()
        {
            OnMailReceived = null;
            OnTakeMailRewardsResult = null;
            OnMailRewardsTaken = null;
            OnMailRead = null;
        }

        /// <summary>
        /// A mail whose UID is already stored is not replaced, but OnMailReceived still fires.
        /// </summary>
        public void ReceiveMail(Mail mail)
        {
            if (!Mails.ContainsKey(mail.UID))
            {
                Mails.Add(mail.UID, mail);
            }

            if (OnMailReceived != null)
            {
                OnMailReceived(mail);
            }
        }

        /// <summary>
        /// Only unread mails change. A mail with rewards becomes ReadButRewardsNotTaken and one
        /// without becomes Read, and the read is then reported to the server.
        /// </summary>
        public void ReadMail(string uid)
        {
            if (!hasMail(uid))
            {
                return;
            }
            if (Mails[uid].Status != MailStatus.Unread)
            {
                return;
            }

            MailStatus status = HasRewardsInMail(uid) ? MailStatus.ReadButRewardsNotTaken : MailStatus.Read;
            setMailStatus(uid, status);

            NetworkCore.Instance.Send(SolriVio.Message.ReadMail.Build(uid));

            if (OnMailRead != null)
            {
                OnMailRead();
            }
        }

        /// <summary>
        /// The status changes only on success, but OnTakeMailRewardsResult is raised in both cases
        /// so the UI can show a failure.
        /// </summary>
        public void TakeMailRewardsResult(string uid, bool result, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
        {
            if (result)
            {
                setMailStatus(uid, MailStatus.ReadAndRewardsTaken);
                if (OnMailRewardsTaken != null)
                {
                    OnMailRewardsTaken();
                }
            }

            if (OnTakeMailRewardsResult != null)
            {
                OnTakeMailRewardsResult(uid, result, propRewards, itemRewards);
            }
        }

        /// <summary>
        /// A mail counts as having rewards if either reward dictionary is non-empty. Unknown UIDs
        /// give false.
        /// </summary>
        public bool HasRewardsInMail(string mailUID)
        {
            if (!Mails.ContainsKey(mailUID))
            {
                return false;
            }

            Mail mail = Mails[mailUID];
            return (mail.PropRewards != null && mail.PropRewards.Count > 0)
                || (mail.ItemRewards != null && mail.ItemRewards.Count > 0);
        }

        private void setMailStatus(string uid, MailStatus status)
        {
            if (!Mails.ContainsKey(uid))
            {
                return;
            }

            Mail mail = Mails[uid];

            if (mail != null)
            {
                mail.SetStatus(status);
            }
        }

        private bool hasMail(string uid)
        {
            return Mails.ContainsKey(uid);
        }

        /// <summary>
        /// True if any stored mail is not finished. It stops at the first one found.
        /// </summary>
        private void refreshHasUnfinishedMails()
        {
            HasUnfinishedMails = false;
            foreach (Mail mail in Mails.Values)
            {
                if (!mail.IsFinished)
                {
                    HasUnfinishedMails = true;
                    break;
                }
            }
        }

        #endregion

        #region Formation
        [PartialDispose]
        private void disposeFormation()
        {
            // Nulls each formation event so subscribers are released.
            OnFormationForMissionEnd = null;

            OnFormationForPVPGuardEnd = null;
            OnChangePVPGuardFormationSucceeded = null;
            OnChangePVPGuardFormationFailed = null;

            OnFormationForSlaveGuardEnd = null;
            OnChangeSlaveGuardFormationSucceed = null;
            OnChangeSlaveGuardFormationFailed = null;

            OnChangeTitanFormationSucceeded = null;
            OnChangeTitanFormationFailed = null;
            
            OnFormationForSanctuaryGuardEnd = null;
            OnSanctuaryChangedGuardFormationSucceed = null;
            OnSanctuaryChangedGuardFormationFailed = null;
            OnSanctuaryChangedGuardFormationClientSucceed = null;
        }

        /// <summary>
        /// 关卡战斗时的占位
        /// </summary>
        /// <param name="heroFormation"></param>
        public void RefreshFormationForMission(Dictionary<string, int> heroFormation)
        {
            // The stored formation is replaced by the given dictionary object, so the caller's
            // dictionary becomes the character's mission formation.
            if (FormationForMission == null)
            {
                FormationForMission = new Dictionary<string, int>();
            }
            FormationForMission = heroFormation;
        }

        public void FormationForMissionEnd()
        {
            if (OnFormationForMissionEnd != null)
            {
                OnFormationForMissionEnd();
            }
        }

        /// <summary>
        /// Applies a partial change map to the current mission formation through
        /// changeFormationInfo.
        /// </summary>
        public void ChangeMissionFormation(Dictionary<string, int> formationChangeInfo)
        {
            changeFormationInfo(FormationForMission, formationChangeInfo);
        }

        /// <summary>
        /// 抢占魔窟时的占位
        /// </summary>
        /// <param name="heroFormation"></param>
        public void RefreshFormationForPVPGuard(Dictionary<string, int> heroFormation)
        {
            if (FormationForPVPGuard == null)
            {
                FormationForPVPGuard = new Dictionary<string, int>();
            }
            FormationForPVPGuard = heroFormation;
        }

        public void FormationForPVPGuardEnd()
        {
            if (OnFormationForPVPGuardEnd != null)
            {
                OnFormationForPVPGuardEnd();
            }
        }

        public void ChangePVPGuardFormationSucceeded()
        {
            if (OnChangePVPGuardFormationSucceeded != null)
            {
                OnChangePVPGuardFormationSucceeded();
            }
        }

        public void ChangePVPGuardFormationFailed()
        {
            if (OnChangePVPGuardFormationFailed != null)
            {
                OnChangePVPGuardFormationFailed();
            }
        }

        /// <summary>
        /// 防守侥幸的队型设置
        /// </summary>
        /// <param name="slaveIndex"></param>
        private void initCharacterFormationIndexForSlave(int slaveIndex)
        {
            // The per-slave array is created lazily with MaxSlaveNum entries, and each entry is
            // filled on first use. slaveIndex must be below MaxSlaveNum.
            if (FormationForSlaveGuard == null)
            {
                FormationForSlaveGuard = new Dictionary<string, int>[SlaveCore.Instance.SlaveConfig.MaxSlaveNum];
            }
            if (FormationForSlaveGuard[slaveIndex] == null)
            {
                FormationForSlaveGuard[slaveIndex] = new Dictionary<string, int>();
            }
            // The character's own slot value depends on its role: 5 for Monster and 2 otherwise.
            // It is applied as a one-entry change map keyed by the character's UID.
            int bossIndex = (Role == RoleType.Monster) ? 5 : 2;

            Dictionary<string, int> formationChangeInfo = new Dictionary<string, int>();
            formationChangeInfo.Add(UID, bossIndex);
            changeFormationInfo(FormationForSlaveGuard[slaveIndex], formationChangeInfo);
        }

        public void RefreshFormationForSlaveGuard(string slaveUID, Dictionary<string, int> heroFormation)
        {
            if (FormationForSlaveGuard == null)
            {
                FormationForSlaveGuard = new Dictionary<string, int>[SlaveCore.Instance.SlaveConfig.MaxSlaveNum];
            }
            // The slave UID is turned into an array position by GetSlaveIndex, and the given
            // dictionary replaces that slot.
            int slaveIndex = GetSlaveIndex(slaveUID);
            FormationForSlaveGuard[slaveIndex] = heroFormation;
        }

        public void FormationForSlaveGuardEnd()
        {
            if (OnFormationForSlaveGuardEnd != null)
            {
                OnFormationForSlaveGuardEnd();
            }
        }

        public void RefreshFormationForSanctuaryGuard(int round, Dictionary<string, int> heroFormation)
        {
            // Sanctuary guard formations are held per round in an array of three. round must be 0
            // to 2, or the assignment throws.
            if (FormationForSanctuaryGuard == null)
            {
                FormationForSanctuaryGuard = new Dictionary<string, int>[3];
            }
            FormationForSanctuaryGuard[round] = heroFormation;
        }

        public void FormationForSanctuaryGuardEnd()
        {
            if (OnFormationForSanctuaryGuardEnd != null)
            {
                OnFormationForSanctuaryGuardEnd();
            }
        }

        /// <summary>
        /// Stores the formation locally only. Success and failure are reported separately by the
        /// two methods below, which just raise their events.
        /// </summary>
        public void ChangeSanctuaryGuardFormation(int round, Dictionary<string, int> formations)
        {
            if (FormationForSanctuaryGuard == null)
            {
                FormationForSanctuaryGuard = new Dictionary<string, int>[3];
            }
            FormationForSanctuaryGuard[round] = formations;
        }

        public void ChangeSanctuaryGuardFormationSucceed()
        {
            if (OnSanctuaryChangedGuardFormationSucceed != null)
            {
                OnSanctuaryChangedGuardFormationSucceed();
            }
        }

        public void ChangeSanctuaryGuardFormationFailed()
        {
            if (OnSanctuaryChangedGuardFormationFailed != null)
            {
                OnSanctuaryChangedGuardFormationFailed();
            }
        }

        /// <summary>
        /// Only raises the event with the slave UID. The stored slave formation is not touched
        /// here.
        /// </summary>
        public void ChangeSlaveGuardFormationSucceed(string slaveUID)
        {
            if (OnChangeSlaveGuardFormationSucceed != null)
            {
                OnChangeSlaveGuardFormationSucceed(slaveUID);
            }
        }

        public void ChangeSlaveGuardFormationFailed(string slaveUID)
        {
            if (OnChangeSlaveGuardFormationFailed != null)
            {
                OnChangeSlaveGuardFormationFailed(slaveUID);
            }
        }

        #endregion
    }
}
