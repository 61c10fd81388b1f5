/*
 * Adds client-side state to the shared character for summoning, expeditions, trial-site
 * challenges, goddesses, tasks and divinity. The refresh switches write pushed key/value pairs
 * into properties and raise change events. The register methods wire those events to recompute
 * derived flags such as CanConjureFreely, CanStartExpedition, CanChallengeInTrialSite and the
 * goddess recruit and upgrade hints. The forward-time methods count cooldowns down by the elapsed
 * span and raise the same events, so an expiring cooldown goes through the same recompute path.
 * OnTaskDataChanged, raised by RefreshTaskInfo, re-checks module unlocks for several features, and
 * the dispose methods null out events to release subscribers.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using JsonFx.Json;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
	/// <summary>
	/// 全局游戏人物数据
	/// </summary>
	public partial class Character : SimpleCharacter, IDisposable
	{
		[PartialRefresh]
		void refreshConjure(string key, object value)
		{
			// Each case unboxes value to the exact property type, so a boxed value of another
			// type, such as a long for an int field, throws InvalidCastException. Durations arrive
			// as float milliseconds.
			switch (key)
			{
				case "CommonConjureFreeTimes":
					CommonConjureFreeTimes = (int)value;
					if (OnCommonConjureFreeTimesChanged != null)
						OnCommonConjureFreeTimesChanged();
					break;
				case "IsInCommonConjureCooling":
					IsInCommonConjureCooling = (bool)value;
					if (OnIsInCommonConjureCoolingChanged != null)
						OnIsInCommonConjureCoolingChanged();
					break;
				case "IsInGemConjureCooling":
					IsInGemConjureCooling = (bool)value;
					if (OnIsInGemConjureCoolingChanged != null)
						OnIsInGemConjureCoolingChanged();
					break;
				case "CommonConjureCoolingDuration":
					// Example: a boxed 1500f becomes a 1.5 second TimeSpan. The Set event then
					// runs refreshIsCommonConjureFree through the handler registered below.
					CommonConjureCoolingDuration = TimeSpan.FromMilliseconds((float)value);
					if (OnCommonConjureCoolingDurationSet != null)
						OnCommonConjureCoolingDurationSet();
					break;
				case "GemConjureCoolingDuration":
					GemConjureCoolingDuration = TimeSpan.FromMilliseconds((float)value);
					if (OnGemConjureCoolingDurationSet != null)
						OnGemConjureCoolingDurationSet();
					break;
				case "CommonConjureTimes":
					CommonConjureTimes = (int)value;
					if (OnCommonConjureTimesChanged != null)
						OnCommonConjureTimesChanged();
					break;
				case "GemConjureTimes":
					GemConjureTimes = (int)value;
					if (OnGemConjureTimesChanged != null)
						OnGemConjureTimesChanged();
					break;
			}
		}

		[PartialForwardTime]
		void forwardTimeForConjure(TimeSpan timeSpan)
		{
			// Both cooldowns count down by the same elapsed span, and each method skips itself
			// once its duration is zero or below.
			refreshCommonConjureCoolingDuration(timeSpan);
			refreshGemConjureCoolingDuration(timeSpan);
		}


		/// <summary>
		/// 开始获宝
		/// </summary>
		/// <param name="isten">Isten.</param>
		public void StartConjure(bool isten)
		{
			// Must run before the Obtain methods of a summon. The flag sends each reward either
			// into the ten-pull list or straight to its single-reward event, and clearing drops
			// rewards left from an earlier ten-pull. The list is cleared only if it already
			// exists.
			isTenConjure = isten;
			if(ConjureRewardList!=null)
				ConjureRewardList.Clear();
		}

		/// <summary>
		/// 获得召唤输出类型为招募魂奖励时所作出的相关处理
		/// </summary>
		/// <param name="monsterID">魔物ID</param>
		/// <param name="amount">获得数量</param>
		public void ObtainConjureOutputSoulOfHero(int monsterID, int amount)
		{
			// The reward goes into inventory first in both modes, and only the notification
			// differs. The soul item ID is looked up from the monster ID.
			AddItem(ItemCore.Instance.GetSoulOfHeroItemID(monsterID), amount);
			if(isTenConjure)
			{
				ConjureOutputNotAttr outputNotAttr = new ConjureOutputNotAttr(ConjureOutputType.SoulOfHero, monsterID, amount);
				refreshTenConjure(outputNotAttr);
				return;
			}
			if(OnConjureOutputSoulOfHero!=null)
				OnConjureOutputSoulOfHero(monsterID, amount);
		}

		/// <summary>
		/// 获得召唤输出类型为魔物时所作出的相关处理
		/// </summary>
		/// <param name="monsterID">魔物ID</param>
		/// <param name="convertedAmount">转化为魂魄数量</param>
		public void ObtainConjureOutputHero(int monsterID, int convertedAmount)
		{
			// Souls are added only for a positive converted amount. A zero amount adds nothing,
			// but the hero output is still recorded or announced with that amount.
			if(convertedAmount>0)
				AddItem(ItemCore.Instance.GetSoulOfHeroItemID(monsterID), convertedAmount);
			if(isTenConjure)
			{
				ConjureOutputHero outputHero = new ConjureOutputHero(ConjureOutputType.Hero, monsterID, convertedAmount);
				refreshTenConjure(outputHero);
				return;
			}
			if(OnConjureOutputHero!=null)
				OnConjureOutputHero(monsterID, convertedAmount);
		}

		/// <summary>
		/// 获得召唤输出类型为信仰值时所作出的相关处理
		/// </summary>
		/// <param name="amount">获得数量</param>
		public void ObtainConjureOutputFaith(int amount)
		{
			// Same pattern as the other outputs: apply the reward, then buffer it for a ten-pull
			// or raise the single event.
			addFaith(amount);
			if(isTenConjure)
			{
				ConjureOutputAttr outputAttr = new ConjureOutputAttr(ConjureOutputType.Faith, amount);
				refreshTenConjure(outputAttr);
				return;
			}
			if(OnConjureOutputFaith!=null)
				OnConjureOutputFaith(amount);
		}

		/// <summary>
		/// 获得召唤输出类型为道具时所作出的相关处理
		/// </summary>
		/// <param name="itemID">道具ID</param>
		/// <param name="amount">道具数量</param>
		public void ObtainConjureOutputItem(int itemID, int amount)
		{
			AddItem(itemID, amount);
			if(isTenConjure)
			{
				ConjureOutputNotAttr outputItem = new ConjureOutputNotAttr(ConjureOutputType.Item, itemID, amount);
				refreshTenConjure(outputItem);
				return;
			}
			if(OnConjureOutputItem!=null)
				OnConjureOutputItem(itemID, amount);
		}

		/// <summary>
		/// 获得召唤输出类型为钻石时所作出的相关处理
		/// </summary>
		/// <param name="amount">获得钻石数量</param>
		public void ObtainConjureOutputMoney(int amount)
		{
			addMoney(amount);
			if(isTenConjure)
			{
				// Held through the base type, but the entry is still a ConjureOutputAttr tagged
				// Money.
				ConjureOutputBase outputMoney = new ConjureOutputAttr(ConjureOutputType.Money, amount);
				refreshTenConjure(outputMoney);
				return;
			}
			if(OnConjureOutputMoney!=null)
				OnConjureOutputMoney(amount);
		}

		/// <summary>
		/// 刷新十连召唤奖励结果
		/// </summary>
		/// <param name="conjure">Conjure.</param>
		void refreshTenConjure(ConjureOutputBase conjure)
		{
			// Rewards build up and earlier calls return silently. Once the list holds 10 entries
			// it is reordered and handed to OnTenConjureFinished. There is no null check on the
			// list, so it must exist before a ten-pull starts.
			ConjureRewardList.Add(conjure);
			if(ConjureRewardList.Count<10)
				return;

			disruptOrder(ConjureRewardList);
			if(OnTenConjureFinished!=null)
				OnTenConjureFinished(ConjureRewardList);
		}

		/// <summary>
		/// Shuffles in place with five random swaps among every entry except the first. That entry
		/// is removed beforehand and appended afterwards, so the first reward received always ends
		/// up last. Example with 10 rewards: index 0 is set aside, the swaps pick positions 0 to 8
		/// of the remaining 9, and the held reward then becomes index 9. When both picks coincide,
		/// that swap changes nothing.
		/// </summary>
		void disruptOrder(List<ConjureOutputBase> ConjureRewardList)
		{
			ConjureOutputBase temp = ConjureRewardList[0];
			ConjureRewardList.RemoveAt(0);

			int range = ConjureRewardList.Count;
			for(int i=0;i<5;i++)
			{
				// The upper bound of Random.Next is exclusive, so indexes run from 0 to range − 1.
				int firstDisruptor = Base.Utils.GetRandom().Next(0, range);
				int secondDisruptor = Base.Utils.GetRandom().Next(0, range);
				ConjureOutputBase aTemp = ConjureRewardList[firstDisruptor];

				ConjureRewardList[firstDisruptor] = ConjureRewardList[secondDisruptor];
				ConjureRewardList[secondDisruptor] = aTemp;
			}
			ConjureRewardList.Add(temp);
		}

		void refreshCommonConjureCoolingDuration(TimeSpan timeSpan)
		{
			// Once the duration is zero or negative, nothing changes and no event fires. The
			// subtraction can overshoot: 500 ms left and an 800 ms tick leave −300 ms, which the
			// free check treats the same as zero.
			if (CommonConjureCoolingDuration <= TimeSpan.Zero)
				return;
			
			CommonConjureCoolingDuration -= timeSpan;
			
			if (OnCommonConjureCoolingDurationSet != null)
				OnCommonConjureCoolingDurationSet();
		}

		void refreshGemConjureCoolingDuration(TimeSpan timeSpan)
		{
			// The same countdown as the common cooldown, applied to the gem cooldown.
			if (GemConjureCoolingDuration <= TimeSpan.Zero)
				return;
			
			GemConjureCoolingDuration -= timeSpan;
			
			if (OnGemConjureCoolingDurationSet != null)
				OnGemConjureCoolingDurationSet();
		}

		void refreshIsCommonConjureFree()
		{
			// The old value is passed to OnIsCommonConjureFreeSet so listeners can tell a
			// transition from a repeat. A common summon is free only with no cooling flag, an
			// expired countdown and fewer free uses today than the configured daily count. With 5
			// per day, a count of 4 is free and a count of 5 is not.
			bool isCommonConjureFreeOld = IsCommonConjureFree;
			
			IsCommonConjureFree = !IsInCommonConjureCooling && CommonConjureCoolingDuration <= TimeSpan.Zero && CommonConjureFreeTimes < ConjureCore.Instance.ConjureConfig.CommonConjureFreeTimesPerDay;	
			refreshCanConjureFreely();
			
			if (OnIsCommonConjureFreeSet != null)
				OnIsCommonConjureFreeSet(isCommonConjureFreeOld);
		}

		void refreshIsGemConjureFree()
		{
			bool isGemConjureFreeOld = IsGemConjureFree;
			
			// Gem summons have no daily cap; only the cooling flag and the countdown matter.
			IsGemConjureFree = !IsInGemConjureCooling && GemConjureCoolingDuration <= TimeSpan.Zero;
			refreshCanConjureFreely();

			if (OnIsGemConjureFreeSet != null)
				OnIsGemConjureFreeSet(isGemConjureFreeOld);
		}

		void refreshCanConjureFreely()
		{
			// Needs the Conjure module unlocked and either kind free. The unlock is re-checked on
			// every task data change.
			CanConjureFreely = ModuleUnlockCore.Instance.IsModuleUnlocked("Conjure") 
				&& (IsCommonConjureFree || IsGemConjureFree);
		}

		[PartialRegisterEvent]
		void registerConjureEventHandlers()
		{
			// These handlers close the loop. A change to cooling, duration or free count
			// recomputes the free flags. Every countdown tick raises the duration event, so the
			// duration condition is met on the first tick at or past zero.
			OnIsInCommonConjureCoolingChanged += () => refreshIsCommonConjureFree();
			OnCommonConjureCoolingDurationSet += () => refreshIsCommonConjureFree();
			OnCommonConjureFreeTimesChanged += () => refreshIsCommonConjureFree();
			OnTaskDataChanged += () => refreshCanConjureFreely();
			
			OnIsInGemConjureCoolingChanged += () => refreshIsGemConjureFree();
			OnGemConjureCoolingDurationSet += () => refreshIsGemConjureFree();
		}

		[DefaultInit]
		void defaultInitExpedition()
		{
			// Starts locked; refreshIsExpeditionUnlocked sets it from the module unlock check.
			isExpeditionUnlocked = false;
		}

		[PartialDispose]
		void disposeExpedition()
		{
			// Clearing the events releases every subscriber, including the handlers wired in
			// registerExpeditionEventHandlers.
			OnExpeditionUnlocked = null;
			OnExpeditionStepBonus = null;
			OnExpeditionBonus = null;
			OnExpeditionUpdated = null;
			OnCurrentExpeditionChanged = null;
			OnMaxRewardedExpeditionChanged = null;
			OnOccupiedExpeditionStepsChanged = null;
		}

		[PartialRefresh]
		void refreshExpedition(string key, object value)
		{
			// Only the rewarded-expedition, current-expedition and occupied-step keys raise
			// events; the map, step and maximum fields change silently. Steps arrive as an int
			// array and follow the same exact-type cast rule.
			switch (key)
			{
				case "MaxExpedition":
					MaxExpedition = (int)value;
					break;
				case "MaxRewardedExpedition":
					MaxRewardedExpedition = (int)value;
					if (OnExpeditionUpdated != null)
						OnExpeditionUpdated();
					if (OnMaxRewardedExpeditionChanged != null)
						OnMaxRewardedExpeditionChanged();
					break;
				case "CurrentExpedition":
					CurrentExpedition = (int)value;
					if (OnExpeditionUpdated != null)
						OnExpeditionUpdated();
					if (OnCurrentExpeditionChanged != null)
						OnCurrentExpeditionChanged();
					break;
				case "CurrentExpeditionMap":
					CurrentExpeditionMap = (string)value;
					break;
				case "CurrentExpeditionStep":
					CurrentExpeditionStep = (int)value;
					break;
				case "MaxRewardedExpeditionStep":
					MaxRewardedExpeditionStep = (int)value;
					break;
				case "OccupiedExpeditionSteps":
					OccupiedExpeditionSteps = (int[])value;
					if (OnOccupiedExpeditionStepsChanged != null)
						OnOccupiedExpeditionStepsChanged();
					break;
			}
		}

		public void ResetExpeditionProgress()
		{
			// -1 marks no expedition or step in progress. MoveExpeditionStep does nothing while
			// CurrentExpedition is -1. No events are raised here.
			CurrentExpedition = -1;
			CurrentExpeditionMap = string.Empty;
			CurrentExpeditionStep = -1;
			MaxRewardedExpeditionStep = -1;
			OccupiedExpeditionSteps = new int[] { };
		}

		public void MoveExpeditionStep(int step)
		{
			if (CurrentExpedition == -1)
				return;
			// The reward is taken before the step is marked occupied. Occupying then raises
			// OnOccupiedExpeditionStepsChanged, which re-checks whether the final step has been
			// reached.
			CurrentExpeditionStep = step;
			takeExpeditionStepReward(step);
			OccupyExpeditionStep(step);
		}

		/// <summary>
		/// 信仰值加成远征战斗胜利奖励
		/// </summary>
		/// <param name="strengthOfFaith">FaithPower.</param>
		public void DoExpeditionBonus(int strengthOfFaith)
		{
			if (OnExpeditionBonus != null)
				OnExpeditionBonus(strengthOfFaith);
		}

		public void OccupyExpeditionStep(int step)
		{
			// A step that is already occupied is ignored, with no duplicate entry and no event.
			// Otherwise a new array is built with the step appended, and null counts as empty.
			if (OccupiedExpeditionSteps != null && Array.IndexOf<int>(OccupiedExpeditionSteps, step) != -1)
				return;
			
			List<int> steps = OccupiedExpeditionSteps != null ? new List<int>(OccupiedExpeditionSteps) : new List<int>();
			steps.Add(step);
			OccupiedExpeditionSteps = steps.ToArray();

            if (OnOccupiedExpeditionStepsChanged != null)
                OnOccupiedExpeditionStepsChanged();
		}

		void takeExpeditionStepReward(int step)
		{
			// Steps at or below the highest rewarded one pay nothing, so revisiting a step never
			// pays twice. Example: with MaxRewardedExpeditionStep at 3, moving to 3 returns here,
			// while moving to 4 pays and raises the maximum to 4. Step 0 and below never pay.
			if (step <= 0 || step <= MaxRewardedExpeditionStep)
				return;
			
			int floor = 0;
			// The final step of the current map uses the boss reward and any other step uses the
			// normal step reward. Both are computed from the expedition index and paid as money.
			if (ExpeditionCore.Instance.IsFinalStep(CurrentExpeditionMap, step))
			{
				floor = ExpeditionCore.Instance.CalcExpeditionBossReward(CurrentExpedition);
			}
			else
			{
				floor = ExpeditionCore.Instance.CalcExpeditionStepReward(CurrentExpedition);
			}
			doPropBonus(RewardType.Money, floor);

			MaxRewardedExpeditionStep = step;
			if (OnExpeditionStepBonus != null)
				OnExpeditionStepBonus(floor, step);
		}

		void refreshCanStartExpedition()
		{
			// Starting is allowed only while unlocked and before the final step of the current map
			// is occupied.
			CanStartExpedition = isExpeditionUnlocked && !isExpeditionConquered();
		}

		void refreshCanHarvestExpeditionReward()
		{
			// With no expedition in progress (CurrentExpedition -1), the reward counts as not
			// taken, so this flag is true whenever the module is unlocked.
			CanHarvestExpeditionReward = isExpeditionUnlocked && !isExpeditionRewardTaken();
		}

		void refreshIsExpeditionUnlocked()
		{
			// Once unlocked, the method unsubscribes itself, so OnExpeditionUnlocked fires at most
			// once per registration. Removing by method group matches the method-group
			// subscription in registerExpeditionEventHandlers.
			isExpeditionUnlocked = ModuleUnlockCore.Instance.IsModuleUnlocked("Expedition");
			if (isExpeditionUnlocked)
			{
				if (OnExpeditionUnlocked != null)
					OnExpeditionUnlocked();
				OnTaskDataChanged -= refreshIsExpeditionUnlocked;
			}
		}

		bool isExpeditionConquered()
		{
			return OccupiedExpeditionSteps != null && 
				Array.IndexOf<int>(OccupiedExpeditionSteps, ExpeditionCore.Instance.GetFinalStep(CurrentExpeditionMap)) != -1;
		}

		bool isExpeditionRewardTaken()
		{
			// Example: a current expedition of 2 with MaxRewardedExpedition 2 counts as taken;
			// with MaxRewardedExpedition 1 it does not.
			return CurrentExpedition > -1 && MaxRewardedExpedition >= CurrentExpedition;
		}

		[PartialRegisterEvent]
		void registerExpeditionEventHandlers()
		{
			// The unlock event feeds both the start and harvest flags. They are first computed
			// when the module unlocks, then again on each step, current-expedition or reward
			// change.
			OnTaskDataChanged += refreshIsExpeditionUnlocked;

			OnExpeditionUnlocked += () => refreshCanStartExpedition();
			OnOccupiedExpeditionStepsChanged += () => refreshCanStartExpedition();

			OnExpeditionUnlocked += () => refreshCanHarvestExpeditionReward();
			OnCurrentExpeditionChanged += () => refreshCanHarvestExpeditionReward();
			OnMaxRewardedExpeditionChanged += () => refreshCanHarvestExpeditionReward();
		}

		[DefaultInit]
		void DefaultInitTrialSite()
		{
			ChallengeCoolingDuration = TimeSpan.Zero;
			// The defeated list must not be null, because ChallengeSucceeded reads its Length
			// without a check.
			ChallengeCoolingStartTime = DateTime.MinValue;
			DefeatedChallengeOpponentUIDs = new string[0];
		}

		[PartialDispose]
		void disposeTrialSite()
		{
			ChallengeOpponents = null;
			ChallengeOpponentUIDs = null;
			OnChallengeTimesChanged = null;
			OnChallengeCoolingEliminated = null;
			OnIsInChallengeCoolingChanged = null;
			OnChallengeCoolingDurationSet = null;
			OnChallengeOpponentsReset = null;
			OnChallengeOpponentChanged = null;
			OnShouldRefreshChallengeOpponents = null;
			OnChallengeSucceeded = null;
			OnChallengeReward = null;
			OnTrialSiteChallengeTimesDurationSet = null;
		}

		[PartialRefresh]
		void refreshTrialSite(string key, object value)
		{
			switch (key)
			{
				case "ChallengeTimes":
					ChallengeTimes = (int)value;
					if (OnChallengeTimesChanged != null)
						OnChallengeTimesChanged();
					break;
				case "IsInChallengeCooling":
					IsInChallengeCooling = (bool)value;
					if (OnIsInChallengeCoolingChanged != null)
						OnIsInChallengeCoolingChanged();
					break;
				case "ChallengeCoolingDuration":
					// The start time is recorded only for a positive cooldown, using local
					// DateTime.Now. A zero value leaves the previous start time in place.
					ChallengeCoolingDuration = TimeSpan.FromMilliseconds((float)value);
					if (OnChallengeCoolingDurationSet != null)
						OnChallengeCoolingDurationSet();
					if (ChallengeCoolingDuration.TotalSeconds > 0)
					{
						ChallengeCoolingStartTime = DateTime.Now;
					}
					break;
				case "TrialSiteChallengeRecoverDuration":
					TrialSiteChallengeRecoverDuration = TimeSpan.FromMilliseconds((float)value);
					if (OnTrialSiteChallengeTimesDurationSet != null)
						OnTrialSiteChallengeTimesDurationSet();
					break;
			}
		}

		[PartialForwardTime]
		void forwardTimeForTrialSite(TimeSpan timeSpan)
		{
			// Both trial-site countdowns advance by the same span and stop at zero or below, like
			// the conjure countdowns.
			refreshChallengeCoolingDuration(timeSpan);
			refreshTrialSiteChallengeTimesCoolingDuration(timeSpan);
		}

		[PartialRegisterEvent]
		void registerTrialSiteEventHandlers()
		{
			// The trial-site flag is recomputed on challenge count, cooling, level and task
			// changes. Duration ticks do not affect it.
			OnChallengeTimesChanged += () => refreshCanChallengeInTrialSite();
			OnIsInChallengeCoolingChanged += () => refreshCanChallengeInTrialSite();
			OnChallengeCoolingEliminated += () => refreshCanChallengeInTrialSite();
			OnLevelChanged += (info) => refreshCanChallengeInTrialSite();
			OnTaskDataChanged += () => refreshCanChallengeInTrialSite();
		}

		public void ResetChallengeOpponents()
		{
			// Both arrays are sized from the configured opponent count and start with null slots.
			// Emptying the defeated list means a fresh opponent set starts with nothing beaten.
			int opponentCount = TrialSiteCore.Instance.TrialSiteConfig.OpponentNum;
			ChallengeOpponents = new ChallengeCharacter[opponentCount];
			ChallengeOpponentUIDs = new string[opponentCount];
			DefeatedChallengeOpponentUIDs = new string[0];

			if (OnChallengeOpponentsReset != null)
				OnChallengeOpponentsReset();
		}

		public void RefreshChallengeOpponentUID(int characterIndex, string UID)
		{
			int opponentCount = TrialSiteCore.Instance.TrialSiteConfig.OpponentNum;
			// The array is created lazily when missing. characterIndex must lie in 0 to
			// OpponentNum − 1, or the store throws IndexOutOfRangeException.
			if (ChallengeOpponentUIDs == null)
				ChallengeOpponentUIDs = new string[opponentCount];
			
			ChallengeOpponentUIDs[characterIndex] = UID;
		}

		public void RefreshChallengeOpponent(int characterIndex,
		                                     string UID,
		                                     RoleType role,
		                                     string name,
		                                     int level,
		                                     int force,
		                                     uint surface)
		{
			int opponentCount = TrialSiteCore.Instance.TrialSiteConfig.OpponentNum;
			if (ChallengeOpponents == null)
				ChallengeOpponents = new ChallengeCharacter[opponentCount];
			if (ChallengeOpponentUIDs == null)
				ChallengeOpponentUIDs = new string[opponentCount];
			
			// An existing slot object is refreshed in place rather than replaced, so references
			// held elsewhere stay current. The last argument is 0 in both paths.
			if (ChallengeOpponents[characterIndex] == null)
			{
				ChallengeOpponents[characterIndex] = new ChallengeCharacter(UID,
				                                                            role,
				                                                            name,
				                                                            level,
				                                                            force,
				                                                            surface, 0);
			}
			else
			{
				ChallengeOpponents[characterIndex].Refresh(UID,
				                                           role,
				                                           name,
				                                           level,
				                                           force,
				                                           surface, 0);
			}
			// The UID array is kept in step with the opponent array, so AreAllOpponentsDefeated
			// sees the same opponents.
			ChallengeOpponentUIDs[characterIndex] = UID;

			if (OnChallengeOpponentChanged != null)
				OnChallengeOpponentChanged(characterIndex);
		}

		public void ShouldRefreshChallengeOpponents()
		{
			if (OnShouldRefreshChallengeOpponents != null)
				OnShouldRefreshChallengeOpponents();
		}

		public void ChallengeSucceeded(string opponentUID)
		{
			// A UID that is already recorded is ignored and raises no event. Otherwise the array
			// is copied into one that is one slot longer, with the new UID last; for example, [a,
			// b] plus c becomes [a, b, c].
			if (Array.IndexOf<string>(DefeatedChallengeOpponentUIDs, opponentUID) != -1)
				return;
			
			string[] UIDs = null;
			int length = DefeatedChallengeOpponentUIDs.Length;
			UIDs = new string[length + 1];
			Array.Copy(DefeatedChallengeOpponentUIDs, UIDs, length);
			UIDs[length] = opponentUID;
			DefeatedChallengeOpponentUIDs = UIDs;

			if (OnChallengeSucceeded != null)
				OnChallengeSucceeded(opponentUID);
		}

		public bool AreAllOpponentsDefeated()
		{
			// A missing or empty opponent list, or no defeats at all, counts as not all defeated.
			if (ChallengeOpponentUIDs == null ||
			    ChallengeOpponentUIDs.Length <= 0)
				return false;
			if (DefeatedChallengeOpponentUIDs == null ||
			    DefeatedChallengeOpponentUIDs.Length <= 0)
				return false;
			
			// Empty slots are skipped, so unfilled positions do not block the result. Example:
			// opponents [a, null, b] with defeated [b, a] return true, while defeated [a] alone
			// returns false.
			foreach (string uid in ChallengeOpponentUIDs)
			{
				if (string.IsNullOrEmpty(uid))
					continue;
				
				if (Array.IndexOf<string>(DefeatedChallengeOpponentUIDs, uid) == -1)
					return false;
			}
			return true;
		}

		public void DoChallengeReward(int blueSoul)
		{
			// Only the blue-soul amount is filled in, and the item dictionary is passed empty.
			// Nothing is applied to the character here; the reward is only announced.
			Dictionary<RewardType, int> simpleTypeRewards = new Dictionary<RewardType, int>();
			Dictionary<int, int> itemRewards = new Dictionary<int, int>();

			simpleTypeRewards.Add(RewardType.BlueSoul, blueSoul);
			
			if (OnChallengeReward != null)
				OnChallengeReward(simpleTypeRewards, itemRewards);
		}

		public void DelayChallengeCooling(int delaySeconds)
		{
			// Extends the cooldown without raising OnChallengeCoolingDurationSet.
			ChallengeCoolingDuration += TimeSpan.FromSeconds(delaySeconds);
		}

		public void EliminateChallengeCooling()
		{
			// Clears both the flag and the countdown, then raises the event that recomputes
			// CanChallengeInTrialSite.
			IsInChallengeCooling = false;
			ChallengeCoolingDuration = TimeSpan.Zero;
			if (OnChallengeCoolingEliminated != null)
				OnChallengeCoolingEliminated();
		}

		void refreshChallengeCoolingDuration(TimeSpan timeSpan)
		{
			if (ChallengeCoolingDuration <= TimeSpan.Zero)
				return;
			
			ChallengeCoolingDuration -= timeSpan;
			
			if (OnChallengeCoolingDurationSet != null)
				OnChallengeCoolingDurationSet();
		}

		void refreshTrialSiteChallengeTimesCoolingDuration(TimeSpan timeSpan)
		{
			if (TrialSiteChallengeRecoverDuration <= TimeSpan.Zero)
				return;
			
			TrialSiteChallengeRecoverDuration -= timeSpan;
			
			if (OnTrialSiteChallengeTimesDurationSet != null)
				OnTrialSiteChallengeTimesDurationSet();
		}

		void refreshCanChallenge()
		{
			// Combines the arena and sanctuary flags, and is re-run after each trial-site
			// recompute.
			CanChallenge = CanChallengeInArena || CanChallengeInSanctuary;
		}

		void refreshCanChallengeInTrialSite()
		{
			// Requires the module unlocked, at least one challenge left and no cooling flag.
			CanChallengeInTrialSite = ModuleUnlockCore.Instance.IsModuleUnlocked("TrialSite") 
				&& ChallengeTimes > 0 
				&& !IsInChallengeCooling;
			refreshCanChallenge();
		}

		public static int GetGoddessIDBySurface(uint surface)
		{
			RoleType role = GetRoleBySurface(surface);
			// ~(-1 << 29) masks the low 29 bits, so the ID is the surface with its top three bits
			// cleared; for example, 0x20000007 gives 7.
			return (int)surface & ~(-1 << 29);
		}

		[DefaultInit]
		public void DefaultInitCharacterGoddess()
		{
			Goddesses = new List<Goddess>();
		}

		[PartialDispose]
		void disposeGoddess()
		{
			// Each goddess is disposed before the list is cleared.
			foreach (Goddess goddess in Goddesses)
			{
				goddess.Dispose();
			}
			Goddesses.Clear();

			OnGoddessQualityLvUpgraded = null;
		}

		public void RefreshGoddessInfo(string goddessUID, Dictionary<string, object> fields)
		{
			Goddess goddess = GetGoddessByUID(goddessUID);

			// Null or empty fields mean the goddess is dropped: it is removed and disposed if
			// present, and no update event fires.
			if (fields == null || fields.Count == 0)
			{
				if (goddess != null)
				{
					Goddesses.Remove(goddess);
					goddess.Dispose();
				}
				return;
			}

			if (goddess == null)
			{
				// A new goddess gets this character as owner, and its activation event is
				// forwarded through hanleOnGoddessBeActivated. Existing goddesses keep their
				// subscription, so the handler is added only once per goddess.
				goddess = new Goddess(goddessUID, this);
				Goddesses.Add(goddess);

				goddess.OnGoddessBeActivated += hanleOnGoddessBeActivated;
			}
			goddess.RefreshFields(fields);

			if (OnGoddessInfoUpdated != null)
				OnGoddessInfoUpdated(goddess);
		}

		public void UpgradeGoddessQualityLv(string goddessUID)
		{
			// There is no null check, so the UID must belong to a loaded goddess. Two events fire,
			// the quality event first.
			Goddess goddess = GetGoddessByUID(goddessUID);
			goddess.UpgradeQualityLv();

			if (OnGoddessQualityLvUpgraded != null)
				OnGoddessQualityLvUpgraded(goddess);
			if (OnGoddessInfoUpdated != null)
				OnGoddessInfoUpdated(goddess);
		}

		public void ActivateGoddess(string goddessUID)
		{
			// The active goddess is deactivated before the lookup, so an unknown UID leaves no
			// goddess active.
			Goddess lastActivatedGoddess = GetActiveGoddess();
			if (lastActivatedGoddess != null)
				lastActivatedGoddess.Activate(false);

			Goddess goddess = GetGoddessByUID(goddessUID);
			if (goddess == null)
				return;

			goddess.Activate(true);
		}

		void hanleOnGoddessBeActivated(int goddessID)
		{
			if (OnGoddessBeActivated != null)
				OnGoddessBeActivated(goddessID);
		}

		public Goddess GetGoddessByUID(string goddessUID)
		{
			// These lookups are linear scans that return the first match, or null when nothing
			// matches.
			foreach (Goddess goddess in Goddesses)
			{
				if (goddess.UID.Equals(goddessUID))
					return goddess;
			}
			return null;
		}

		public Goddess GetActiveGoddess()
		{
			foreach (Goddess goddess in Goddesses)
			{
				if (goddess.IsActive)
					return goddess;
			}
			return null;
		}

		public Goddess GetGoddessByID(int goddessID)
		{
			foreach (Goddess goddess in Goddesses)
			{
				if (goddess.ID.Equals(goddessID))
					return goddess;
			}
			return null;
		}

		public bool HasGoddess(int goddessID)
		{
			return GetGoddessByID(goddessID) != null;
		}

		public bool DidGoddessRecruitable(int goddessID)
		{
			if (HasGoddess(goddessID))
				return false;
			
			SolriVio.Client.Config.Goddess goddessConfig = GoddessCore.Instance.GetGoddessConfig(goddessID);
			if (goddessConfig == null)
				return false;
			
			// Recruiting needs all of the following: not already owned, a config entry, the
			// matching achievement present, its value past the threshold, and enough honor level.
			if (!Achievements.ContainsKey(goddessConfig.AchievementType))
				return false;
			
			AchievementInfo info = Achievements[goddessConfig.AchievementType];
			int val = info.Progress;
			// Finished achievements take their value from AchievementCore instead of the stored
			// progress.
			if (info.CompleteType == AchievementCompleteType.Finish)
			{
				val = AchievementCore.Instance.GetCompleteValue(info.Id);
			}
			// Arena-ranking tasks pass while the rank is at most CompleteValue. All other tasks
			// pass once the value reaches CompleteValue.
			if (info.TaskType == AchievementTaskType.ArenaRanking)
			{
				// Example with CompleteValue 10: a ranking task passes at rank 7 and fails at 12,
				// while any other task passes at 12 and fails at 7.
				if (val > goddessConfig.CompleteValue)
					return false;
			}
			else
			{
				if (val < goddessConfig.CompleteValue)
					return false;
			}
			if (HonorLv < goddessConfig.RequiredHonorLv)
				return false;
			
			return true;
		}

		void refreshHasGoddessRecruited()
		{
			// Evaluates recruit and upgrade hints over every configured goddess ID. Owned
			// goddesses feed the upgrade flags. The first unowned goddess that passes the same
			// tests as DidGoddessRecruitable sets the recruit flags and ends the loop, so
			// goddesses after it are not visited.
			List<int> goddessIDs = GoddessCore.Instance.GetAllGoddessIDs();
			bool hasGoddessRecruttedOrUpgraded = false;
			bool hasGoddessRecruitted = false;
			bool hasGoddessUpgraded = false;
			bool hasGoddessUpgradeQualityLv = false;
			foreach (int goddessID in goddessIDs)
			{
				if (HasGoddess(goddessID))
				{
					Goddess goddess = GetGoddessByID(goddessID);

					// 女神升级按钮红点
					int requiredItemID = ItemCore.Instance.TearOfGoddessItemId;
					int requiredItemCount = Formulas.CalcGoddessUpgradeTearCost();
					// A level upgrade needs the goddess below the character's level, below the
					// maximum level and below the level required for her next quality step, plus
					// enough tears. The quality check below needs the level at or above that
					// required level, so at most one of the two hints can come from a given
					// goddess.
					if (goddess.Level < this.Level &&
					    goddess.Level < GoddessCore.Instance.MaxGoddessLevel &&
					    goddess.Level < Formulas.CalcGoddessUpgradeQualityLvNeedLevel(goddess.QualityLv) &&
					    this.HasEnoughItem(requiredItemID, requiredItemCount))
					{
						hasGoddessRecruttedOrUpgraded = true;
						hasGoddessUpgraded = true;
					}

					// 女神升级品质按钮红点
					requiredItemCount = Formulas.CalcGoddessUpgradeQualityCostTearOfGoddess(goddess.QualityLv);
					if (this.HasEnoughItem(requiredItemID, requiredItemCount) &&
					    goddess.Level < GoddessCore.Instance.MaxGoddessLevel &&
					    Formulas.CalcGoddessUpgradeQualityLvNeedLevel(goddess.QualityLv) <= goddess.Level)
					{
						hasGoddessUpgradeQualityLv = true;
					}
					continue;
				}

				SolriVio.Client.Config.Goddess goddessConfig = GoddessCore.Instance.GetGoddessConfig(goddessID);
				if (goddessConfig == null)
					continue;
				
				if (!Achievements.ContainsKey(goddessConfig.AchievementType))
					continue;
				
				AchievementInfo info = Achievements[goddessConfig.AchievementType];
				int achievementValue = info.Progress;
				if (info.CompleteType == AchievementCompleteType.Finish)
				{
					achievementValue = AchievementCore.Instance.GetCompleteValue(info.Id);
				}
				if (info.TaskType == AchievementTaskType.ArenaRanking)
				{
					if (achievementValue > goddessConfig.CompleteValue)
						continue;
				}
				else
				{
					if (achievementValue < goddessConfig.CompleteValue)
						continue;
				}
				if (HonorLv < goddessConfig.RequiredHonorLv)
					continue;
					
				hasGoddessRecruttedOrUpgraded = true;
				hasGoddessRecruitted = true;
				break;
			}
			
			// All four flags are overwritten on each run, so a condition that clears turns its
			// hint off.
			CanUpgradedOrRecruited = hasGoddessRecruttedOrUpgraded;
			CanRecruiteGoddess = hasGoddessRecruitted;
			CanUpgradedGoddess = hasGoddessUpgraded;
			CanUpgradedGoddessQualityLv = hasGoddessUpgradeQualityLv;
		}

		[PartialRegisterEvent]
		void registerGoddessEventHandlers()
		{
			// Achievement, goddess, item and honor changes all re-run the full evaluation.
			OnAchievementInfoRefreshed += (arg1, arg2, arg3, arg4) => refreshHasGoddessRecruited();
			OnGoddessInfoUpdated += (Goddess goddess) => refreshHasGoddessRecruited();
			OnItemChanged += () => refreshHasGoddessRecruited();
			OnHonorLevelChanged += () => refreshHasGoddessRecruited();
		}

		[PartialRefresh]
		void refreshTask(string key, object value)
		{
			switch (key)
			{
				case "CurrentStoryTask":
					CurrentStoryTask = (int)value;
					break;
			}
		}

		public void RefreshTaskInfo(int taskID, bool isCompleted)
		{
			// Raising OnTaskDataChanged re-checks the module unlocks for conjure, expedition and
			// trial site through the handlers registered in this class.
			CurrentMainlineTask = taskID;
			IsTaskCompleted = isCompleted;
			if (OnTaskDataChanged != null)
				OnTaskDataChanged();
		}

		public void RefreshStoryTask(int taskID)
		{
			// Unlike RefreshTaskInfo, this raises no event.
			CurrentStoryTask = taskID;
		}

		[PartialDispose]
		void disposeDivinity()
		{
			OnDivinitySet = null;
			OnDivinityChanged = null;
		}

		[PartialRefresh]
		void refreshDivinity(string key, object value)
		{
			switch (key)
			{
				case "Divinity":
					// Pushed divinity raises OnDivinitySet, while RefreshDivinity raises
					// OnDivinityChanged. Both recompute the derived attributes first, so listeners
					// read fresh values.
					Divinity = (int)value;
					refreshDivinityAttributes();
					if (OnDivinitySet != null)
						OnDivinitySet();
					break;
				
				case "CriticalHitDamage":
					CriticalHitDamage = (float)value;
					break;
			}
		}

		public void RefreshDivinity(int divinity)
		{
			Divinity = divinity;
			refreshDivinityAttributes();
			if (OnDivinityChanged != null)
				OnDivinityChanged();
		}

		void refreshDivinityAttributes()
		{
			// Rage comes from the level and the configured per-upgrade rage. The other stats are
			// copied from the template's totals at the current level.
			DivinityRage = Formulas.CalcDivinityRage(Divinity, ConfigCore.Instance.CommonConfig.DivinityUpgradeRage);
			DivinityAttributes attributes = DivinityCore.Instance.GetTotalDivinityAttributes(DivinityTemplate, Divinity);
			DivinityHp = attributes.Hp;
			DivinityAtk = attributes.Attack;
			DivinityDef = attributes.Defense;
			DivinitySpeed = attributes.Speed;
			DivinityMagicDef = attributes.MagicDef;
			DivinityCriticalHit = attributes.CriticalHit;
			DivinityHitBack = attributes.HitBack;
			DivinityBlock = attributes.Block;
			DivinityDodge = attributes.Dodge;
		}

		void refreshCanUpgradeDivinity()
		{
			// Requires the Divinity module unlocked and either upgrade check to pass.
			CanUpgradeDivinity = ModuleUnlockCore.Instance.IsModuleUnlocked("Divinity") && (canUpgradeDivinity() || canUpgradePetDivinityAgain());
		}
	}
}
