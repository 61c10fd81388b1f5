/*
 * Keeps the client copy of a character's resources: vitality, exploit, feat, items, elite-mission
 * progress, slaves and energy. Values change in three ways. Server key/value refreshes overwrite
 * them, local add/sub calls apply deltas, and time ticks run countdowns down, with each change
 * raising its own event. refreshCharacter handles the core keys itself and passes any other key,
 * with its value, to the methods in allPartialRefresh. The Items and elite-mission dictionaries
 * are indexed without null checks, so the default-init step that creates them must run before any
 * item or mission method.
 */
using System;
using System.Collections.Generic;
using SolriVio.Message;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
	public partial class Character : SimpleCharacter, IDisposable
	{
		// 人物数据修改
		// --------------------------------------------------------------------------------
		// 角色访问接口的命名规则：addXXX，subXXX，否则很可能造成歧义（比如Refresh，收到消息时也会用到）

		private void addVitality(int amount)
		{
			// No bounds check: a negative amount lowers vitality, and the event still fires after
			// the new value is stored.
			Vitality += amount;

			if (OnVitalityChanged != null)
			{
				OnVitalityChanged();
			}
		}
		/// <summary>
		/// The counter is updated before the event fires, so handlers read the new total.
		/// </summary>
		private void addExploit(int amount)
		{
			Exploit += amount;

			if (OnExploitChanged != null)
			{
				OnExploitChanged();
			}
		}
		private void addFeat(int amount)
		{
			Feat += amount;

			if (OnFeatChanged != null)
			{
				OnFeatChanged();
			}
		}
		/// <summary>
		/// No floor at zero: subtracting 6 from 4 leaves -2, and OnVitalityChanged still fires.
		/// </summary>
		private void subVitality(int amount)
		{
			Vitality -= amount;

			if (OnVitalityChanged != null)
			{
				OnVitalityChanged();
			}
		}
		/// <summary>
		/// Routes one reward entry to the matching add method so that each resource raises its own
		/// change event. Tears are added as items through AddItem. Reward types not listed fall
		/// into default and change nothing.
		/// </summary>
		private void doPropBonus(RewardType rewardType, int amount)
		{
			switch (rewardType)
			{
			case RewardType.Exp:
				addExp(amount);
                break;
            case RewardType.Money:
				addMoney(amount);
				break;
			case RewardType.StrengthOfFaith:
				addFaith(amount);
				break;
			case RewardType.BlueSoul:
				addBlueSoul(amount);
				break;
			case RewardType.Gem:
				Gem += amount;
				break;
			case RewardType.Honor:
				addHonor(amount);
				break;
			case RewardType.Energy:
				addEnergy(amount);
				break;
			case RewardType.Vitality:
				addVitality(amount);
				break;
			case RewardType.Exploit:
				addExploit(amount);
				break;
			case RewardType.Feat:
				addFeat(amount);
				break;
			case RewardType.TearOfGoddess:
				// Tears of goddess are stored as a count of one fixed item rather than as a property.
				AddItem(ItemCore.Instance.TearOfGoddessItemId, amount);
				break;
            default:
				break;
			}
		}

		/// <summary>
		/// Runs each method in allDefaultInit on this instance. The collections these create must
		/// exist before AddItem, SubItem or the elite-mission methods are called.
		/// </summary>
		private void defaultInit()
		{
			Base.Utils.InvokeMethods(this, allDefaultInit);
		}
		private void registerEventHandlers()
		{
			Base.Utils.InvokeMethods(this, allPartialRegisterEvent);
		}
		/// <summary>
		/// Passes one elapsed interval to each method in allPartialForwardTime, so each per-feature
		/// countdown advances by the same tick.
		/// </summary>
		private void handleOnTimeElapsed(TimeSpan timeSpan)
		{
			Base.Utils.InvokeMethods(this, allPartialForwardTime, timeSpan);
		}
		/// <summary>
		/// A zero change is dropped, so listeners only receive real force deltas, passed through
		/// unchanged.
		/// </summary>
		private void handleOnPetForceChanged(int value)
		{
			if (value == 0) return;
			if (OnForceChanged != null) OnForceChanged(value);
		}
		/// <summary>
		/// Applies one server key/value pair. Each value is unboxed straight to the expected type,
		/// so a key arriving with a different boxed type throws InvalidCastException. Keys not
		/// listed here go to the methods in allPartialRefresh.
		/// </summary>
		private void refreshCharacter(string key, object value)
		{
			switch (key)
			{
			// 人物相关
			case "Surface":
				// Order matters: the role comes from the surface, then the fighting mode and the
				// three templates come from the role, and the ability names come from the ability
				// template.
				Surface = (uint)value;

				Role = GetRoleBySurface(Surface);
				FightingMode = RoleCore.Instance.GetFightingModeByRoleType(Role);

				AbilityTemplate = RoleCore.Instance.GetAbilityTemplateByRoleType(Role);
				HallowPowerTemplate = RoleCore.Instance.GetHallowPowerTemplateByRoleType(Role);
				DivinityTemplate = RoleCore.Instance.GetDivinityTemplateByRoleType(Role);
				Abilities = AbilityCore.Instance.GetAbilityNames(AbilityTemplate);

				if (OnSurfaceChanged != null)
				{
					OnSurfaceChanged();
				}

				break;

			case "Name":
				Name = (string)value;

				if (OnNameChanged != null)
				{
					OnNameChanged();
				}

				break;

			case "Level":
				// Each pet is re-levelled to match the character's new level.
				Level = (int)value;
				foreach (var pet in pets) {
					pet.RefreshLevel(Level);
				}

				break;

			case "VipLevel":
				VipLevel = (int)value;

				break;

			case "StarLevel":
				StarLevel = (int)value;

				break;

			case "Atk":
				Atk = (int)value;

				break;

			case "Def":
				Def = (int)value;

				break;

			case "Hp":
				Hp = (int)value;

				break;

			case "Speed":
				Speed = (int)value;

				break;

			case "MagicDef":
				MagicDef = (int)value;

				break;

			case "Exp":
				Exp = (int)value;

				if (OnExpChanged != null)
				{
					OnExpChanged();
				}

				break;

			case "MaxExp":
				MaxExp = (int)value;

				if (OnMaxExpChanged != null)
				{
					OnMaxExpChanged();
				}

				break;

			case "Feat":
				Feat = (int)value;

				if (OnFeatChanged != null)
				{
					OnFeatChanged();
				}

				break;

			case "Exploit":
				Exploit = (int)value;

				if (OnExploitChanged != null)
				{
					OnExploitChanged();
				}

				break;

			case "Money":
				Money = (int)value;
				TriggerMoneyChanged();

				break;

			case "Vitality":
				Vitality = (int)value;

				if (OnVitalityChanged != null)
				{
					OnVitalityChanged();
				}

				break;

			case "VitalityRecoveringDuration":
				// The duration arrives boxed as a float of milliseconds; 90000f becomes 1 min 30
				// s.
				VitalityRecoveringDuration = TimeSpan.FromMilliseconds((float)value);

				if (OnVitalityRecoveringDurationSet != null)
				{
					OnVitalityRecoveringDurationSet();
				}

				break;

			case "StrengthOfFaith":
				StrengthOfFaith = (int)value;

				if (OnStrengthOfFaithChanged != null)
				{
					OnStrengthOfFaithChanged();
				}

				break;

			case "Potential":
				Potential = (int)value;

				if (OnPotentialChanged != null)
				{
					OnPotentialChanged();
				}

				break;

			case "MaxCombatHeroNumber":
				MaxCombatHeroNumber = (int)value;

				break;

			case "Gem":
				Gem = (int)value;

				if (OnGemChanged != null)
				{
					OnGemChanged();
				}

				break;

			default:
				// Any key not matched above is forwarded with its raw value to the other refresh
				// handlers.
				Base.Utils.InvokeMethods(this, allPartialRefresh, key, value);

				break;
			}
		}
		/// <summary>
		/// Recomputes the five base stats from the role's initial attributes, Level, GrowthFactor
		/// and StarLevelFactor. Run refreshGrowthFactor and refreshStarLevelFactor first if Level,
		/// Role or StarLevel has changed, or stale factors are used.
		/// </summary>
		private void refreshBaseAttributes(bool trace = true, bool sendMsg = true)
		{
			var attrs = LevelCore.Instance.GetCharacterInitAttrs(Role);

			Hp = Formulas.CalcBaseAttributes(attrs.Hp, Level, GrowthFactor.HPFactor, StarLevelFactor);
			Atk = Formulas.CalcBaseAttributes(attrs.Atk, Level, GrowthFactor.AttackFactor, StarLevelFactor);
			Def = Formulas.CalcBaseAttributes(attrs.Def, Level, GrowthFactor.DefenseFactor, StarLevelFactor);
			Speed = Formulas.CalcBaseAttributes(attrs.Speed, Level, GrowthFactor.SpeedFactor, StarLevelFactor);
			MagicDef = Formulas.CalcBaseAttributes(attrs.MagicDef, Level, GrowthFactor.MagicDefFactor, StarLevelFactor);

			// These four combat abilities are looked up by name in AbilityTemplate at the current
			// level, not computed by the growth formula.
			CriticalHit = AbilityCore.Instance.GetAbilityValue(AbilityTemplate, "CriticalHit", Level);
			HitBack = AbilityCore.Instance.GetAbilityValue(AbilityTemplate, "HitBack", Level);
			Block = AbilityCore.Instance.GetAbilityValue(AbilityTemplate, "Block", Level);
			Dodge = AbilityCore.Instance.GetAbilityValue(AbilityTemplate, "Dodge", Level);
		}
		private void refreshGrowthFactor()
		{
			GrowthFactor = LevelCore.Instance.GetCharacterGrowthFactor(Role, Level);
		}
		private void refreshStarLevelFactor()
		{
			StarLevelFactor = LevelCore.Instance.GetCharacterStarLevelFactor(StarLevel);
		}

		/// <summary>
		/// Becomes true as soon as one skill is both below its cap and affordable; the first match
		/// returns early. A locked module or null SkillsInfo gives false.
		/// </summary>
		private void refreshCanUpgradeSkill()
		{
			if (! ModuleUnlockCore.Instance.IsModuleUnlocked("PetSkill"))
			{
				CanUpgradeSkill = false;

				return;
			}

			if (SkillsInfo == null)
			{
				CanUpgradeSkill = false;

				return;
			}

			foreach (var kv in SkillsInfo)
			{
				int id = kv.Key;
				int skillLevel = kv.Value;
				int qualityLevel = SkillCore.Instance.GetRequiredQualityLevel(id);
				// The cap depends on the skill's required quality level and the character's level;
				// the cost depends on the current skill level and that quality.
				int maxSkillLevel = Formulas.CalcMaxSkillLevel(qualityLevel, Level);
				int costSoul = Formulas.CalcSkillUpgradeCostSoul(skillLevel, qualityLevel);

				// Both conditions must hold for the same skill. For example, a skill at level 5
				// with cap 10 and cost 300 counts only when BlueDemonSoul is at least 300.
				if (skillLevel < maxSkillLevel && BlueDemonSoul >= costSoul)
				{
					CanUpgradeSkill = true;

					return;
				}
			}

			CanUpgradeSkill = false;
		}
		private void refreshForceWithoutNotify()
		{
			refreshForce(false);
		}
		private void refreshForceWithNotify()
		{
			refreshForce(true);
		}
		/// <summary>
		/// Compares Force with the last recorded oldForce, and does nothing until
		/// CharacterInfoReceived is set. When they differ, oldForce advances even if the event is
		/// suppressed. Example: oldForce 1000 and Force 1200 fires +200 and stores 1200; a later
		/// call with no change reports nothing.
		/// </summary>
		private void refreshForce(bool needShowChange)
		{
			if (CharacterInfoReceived)
			{
				int deltaForce = Force - oldForce;

				if (deltaForce != 0)
				{
					oldForce = Force;

					if (needShowChange)
					{
						if (OnForceChanged != null)
						{
							OnForceChanged(deltaForce);
						}
					}
				}
			}
		}
		/// <summary>
		/// Counts down by each tick and stops once at or below zero, so it can end slightly
		/// negative. With 0.5 s left, a 1 s tick leaves -0.5 s and also fires
		/// OnVitalityRecieveChanged.
		/// </summary>
		private void refreshRecieveVitalityDeltaTime(TimeSpan timeSpan)
		{
			if (RecieveVitalityDeltaTime <= TimeSpan.Zero) return;

			RecieveVitalityDeltaTime -= timeSpan;
			if (OnVitalityRecieveTimeChanged != null) OnVitalityRecieveTimeChanged();
			if (RecieveVitalityDeltaTime <= TimeSpan.Zero && OnVitalityRecieveChanged != null) OnVitalityRecieveChanged();
		}
		/// <summary>
		/// Same countdown shape as the receive timer, but only OnVitalityRecoveringDurationSet
		/// fires, on every tick while the duration is positive.
		/// </summary>
		private void refreshVitalityRecoveringDuration(TimeSpan timeSpan)
		{
			if (VitalityRecoveringDuration <= TimeSpan.Zero) return;

			VitalityRecoveringDuration -= timeSpan;
			if (OnVitalityRecoveringDurationSet != null) OnVitalityRecoveringDurationSet();
		}
		private void refreshCanUpgradeStarLevelForCurrent()
		{
			CanUpgradeStarLevelForCurrent = CanUpgradeStarLevel();
		}
		/// <summary>
		/// Claimable only when not yet claimed, the countdown has finished and the module is
		/// unlocked. The event fires on every call, even when the flag did not change.
		/// </summary>
		private void refreshCanRecieveVitality()
		{
			CanRecieveVitality = ! HasRecieveVitality && RecieveVitalityDeltaTime <= TimeSpan.Zero && ModuleUnlockCore.Instance.IsModuleUnlocked("RecieveVitality");
			if (OnVitalityRecieveChanged != null) OnVitalityRecieveChanged();
		}

		/// <summary>
		/// Star-level and item changes both recompute CanUpgradeStarLevelForCurrent. A star-level
		/// change also re-syncs force silently, so oldForce absorbs that change and no force delta
		/// is shown for it.
		/// </summary>
		[PartialRegisterEvent]
		private void registerStarLevelEventHandlers()
        {
            OnStarLevelChanged +=
                () =>
                {
                    refreshCanUpgradeStarLevelForCurrent();
                };
            OnItemChanged +=
                () =>
                {
                    refreshCanUpgradeStarLevelForCurrent();
                };
            OnLevelChanged +=
                (info) =>
                {
                    refreshCanRecieveVitality();
                };
            OnStarLevelChanged +=
                () =>
                {
                    refreshForceWithoutNotify();
                };
        }

        //NewbieGuideData
        [PartialRefresh]
        private void refreshNewbieGuide(string key, object value)
        {
            switch (key)
            {
				case "CompletedNewbieGuides":
					// `value as int[]` yields null for any other type, and constructing a List
					// from null throws ArgumentNullException.
					CompletedNewbieGuides = new List<int>(value as int[]);
					if (OnCompletedNewbieGuidesChanged != null)
						OnCompletedNewbieGuidesChanged();
					break;
			}
		}


		// 活动数据

		[DefaultInit]
		private void defaultInitEliteMission()
		{
			// MaxEliteMission stays -1 until the server sends the MaxEliteMission key.
			MaxEliteMission = -1;
			EliteMissionChallengeRecords = new Dictionary<int, int>();
			EliteMissionResetTimes = new Dictionary<int, int>();
		}
		[PartialDispose]
		private void disposeEliteMission()
		{
			// Clears every elite-mission event, so the disposed character keeps no references to
			// its subscribers.
			OnMaxEliteMissionChanged = null;
			OnEliteMissionChallengeRecordChanged = null;
			OnEliteMissionChallengeRecordsChanged = null;
			OnEliteMissionChallengeRecordsReset = null;
			OnEliteMissionBonus = null;
			OnEliteMissionGoalInfoUpdated = null;
			OnBuyEliteMissionChallengeTimesResult = null;
		}
		[PartialRefresh]
		private void refreshEliteMission(string key, object value)
		{
			switch (key)
			{
			case "EliteMissionGoalsCompleteInfo":
				// Each element is the goal bit mask for the mission at that index, read by
				// IsEliteMissionGoalCompleted.
				EliteMissionGoalsCompleteInfo = (int[])value;

				if (OnEliteMissionGoalInfoUpdated != null)
				{
					OnEliteMissionGoalInfoUpdated();
				}

				break;

			case "MaxEliteMission":
				MaxEliteMission = (int)value;

				if (OnMaxEliteMissionChanged != null)
				{
					OnMaxEliteMissionChanged();
				}

				break;
			}
		}
		/// <summary>
		/// Stores the caller's dictionary by reference, so later challenge records are written into
		/// that same instance.
		/// </summary>
		public void RefreshEliteMissionChallengeRecords(Dictionary<int, int> records)
		{
			EliteMissionChallengeRecords = records;
			if (OnEliteMissionChallengeRecordsChanged != null) OnEliteMissionChallengeRecordsChanged();
		}
		public void RefreshEliteMissionResetTimes(Dictionary<int, int> resetTimes)
		{
			EliteMissionResetTimes = resetTimes;
		}
		/// <summary>
		/// Clears in place, so any other holder of the same dictionaries also sees them emptied.
		/// </summary>
		public void ResetEliteMissionChallengeRecords()
		{
			EliteMissionChallengeRecords.Clear();
			EliteMissionResetTimes.Clear();
			if (OnEliteMissionChallengeRecordsReset != null) OnEliteMissionChallengeRecordsReset();
		}
		/// <summary>
		/// On success, the stage's used attempts are removed, restoring the full allowance, and its
		/// reset count goes up by one, which raises the next reset cost. The event fires for
		/// success and failure alike.
		/// </summary>
		public void BuyEliteMissionChallengeTimesResult(int stage, bool result)
		{
			if (result)
			{
				if (EliteMissionChallengeRecords.ContainsKey(stage))
				{
					EliteMissionChallengeRecords.Remove(stage);
				}

				if (!EliteMissionResetTimes.ContainsKey(stage))
				{
					EliteMissionResetTimes.Add(stage, 1);
				}
				else
				{
					++EliteMissionResetTimes[stage];
				}
			}

			if (OnBuyEliteMissionChallengeTimesResult != null)
			{
				OnBuyEliteMissionChallengeTimesResult(stage, result);
			}
		}
		/// <summary>
		/// After a won elite combat, deducts the configured vitality cost and records one used
		/// attempt for the stage.
		/// </summary>
		public void DoWhenEliteMissionCombatWon(int stage)
		{
			int costVitality = VitalityCore.Instance.VitalityCostPerEliteMission;
			subVitality(costVitality);
			addEliteMissionChallengeRecord(stage, 1);
		}
		/// <summary>
		/// Applies property rewards, then item rewards, each raising its own change event.
		/// OnEliteMissionBonus then fires once with both dictionaries.
		/// </summary>
		public void DoEliteMissionBonus(Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
        {
            foreach (var kv in propRewards)
            {
				doPropBonus(kv.Key, kv.Value);
            }
            foreach (var kv in itemRewards)
            {
                AddItem(kv.Key, kv.Value);
            }
			if (OnEliteMissionBonus != null) OnEliteMissionBonus(propRewards, itemRewards);
        }
		/// <summary>
		/// Records times attempts at once and grants the rewards, without raising
		/// OnEliteMissionBonus.
		/// </summary>
		public void DoCleanUpEliteMissionBonus(int stage, int times, Dictionary<RewardType, int> propRewards, Dictionary<int, int> itemRewards)
		{
			addEliteMissionChallengeRecord(stage, times);
			foreach (var kv in propRewards)
			{
				doPropBonus(kv.Key, kv.Value);
			}
			foreach (var kv in itemRewards)
			{
				AddItem(kv.Key, kv.Value);
			}
		}
		
		/// <summary>
		/// The goal count comes from the mission's alias list, so a mission with no aliases counts
		/// as fully complete.
		/// </summary>
		public bool IsAllEliteMissionGoalComplete(int mission)
		{
			var goalAliases = EliteMissionCore.Instance.GetEliteMissionGoalAliases(mission);
			for (int i = 0; i < goalAliases.Count; ++i)
			{
				if (! IsEliteMissionGoalCompleted(mission, i)) return false;
			}

			return true;
		}
		public bool IsEliteMissionGoalCompleted(int mission, int goalIndex)
		{
			if (goalIndex < 0) return false;

			if (EliteMissionGoalsCompleteInfo == null) return false;

			// Missing data or a mission beyond the array counts as not completed.
			if (mission >= EliteMissionGoalsCompleteInfo.Length) return false;

			int value = EliteMissionGoalsCompleteInfo[mission];

			// Tests bit goalIndex of the mission's mask. For example, a value of 5 (binary 101)
			// means goals 0 and 2 are done and goal 1 is not.
			return (value & (1 << goalIndex)) > 0;
		}
		/// <summary>
		/// Counts completed goals in the same way as IsAllEliteMissionGoalComplete, then maps that
		/// count to a rank.
		/// </summary>
		public MissionRankType GetEliteMissionCompleteRank(int mission)
		{
			var goalAliases = EliteMissionCore.Instance.GetEliteMissionGoalAliases(mission);
			int completedNum = 0;
			for (int i = 0; i < goalAliases.Count; ++i)
			{
				if (IsEliteMissionGoalCompleted(mission, i)) ++completedNum;
			}

			return Formulas.CalcMissionRankLevel(completedNum);
		}
		/// <summary>
		/// Remaining attempts are the per-mission allowance minus the recorded attempts; an
		/// allowance of 3 with 1 recorded gives 2. The result is not clamped at zero.
		/// </summary>
		public int GetEliteMissionRemainingChallengeTimes(int stage)
		{
			int initChallengeTimes = EliteMissionCore.Instance.ChallengeTimesPerEliteMission;

			int remainingChallengeTimes;
			if (! EliteMissionChallengeRecords.ContainsKey(stage))
			{
				remainingChallengeTimes = initChallengeTimes;
			}
			else
			{
				remainingChallengeTimes = initChallengeTimes - EliteMissionChallengeRecords[stage];
			}

			return remainingChallengeTimes;
		}
		public int GetEliteMissionResetTimes(int stage)
		{
			return EliteMissionResetTimes.ContainsKey(stage) ? EliteMissionResetTimes[stage] : 0;
		}
		/// <summary>
		/// Prices the next reset: a stage already reset twice is charged for reset number 3.
		/// </summary>
		public int GetCostForResetingEliteMission(int stage)
		{
			int initLifetime = GetEliteMissionResetTimes(stage);

			return Formulas.CalcCostForResetingEliteMission(initLifetime + 1);
		}

		/// <summary>
		/// Creates the entry at 0 on first use, adds times, then notifies with the stage.
		/// </summary>
		private void addEliteMissionChallengeRecord(int stage, int times)
		{
			if (!EliteMissionChallengeRecords.ContainsKey(stage))
				EliteMissionChallengeRecords.Add(stage, 0);
			EliteMissionChallengeRecords[stage] += times;
			if (OnEliteMissionChallengeRecordChanged != null) OnEliteMissionChallengeRecordChanged(stage);
		}

		// 材料

		[DefaultInit]
		public void DefaultInitItem()
		{
			Items = new Dictionary<int, int>();
		}

		[PartialDispose]
		private void disposeItem()
		{
			OnItemComposed = null;
		}

		/// <summary>
		/// Creates the entry at 0, then adds. Unlike SubItem, this never removes the entry, so a
		/// negative num can leave a zero or negative count.
		/// </summary>
		public void AddItem(int itemId, int num)
		{
			if (! Items.ContainsKey(itemId))
			{
				Items.Add(itemId, 0);
			}
            
			Items[itemId] += num;
            if (OnItemChanged != null) OnItemChanged();
		}
		/// <summary>
		/// The item must already be present, since indexing a missing key throws
		/// KeyNotFoundException. A count that reaches zero or below removes the entry, so
		/// GetItemCount then returns 0.
		/// </summary>
		public void SubItem(int itemId, int num)
		{
			Items[itemId] -= num;

			if (Items[itemId] <= 0)
			{
				Items.Remove(itemId);
			}
            if (OnItemChanged != null) OnItemChanged();
		}
		public int GetItemCount(int itemId)
		{
			if (! Items.ContainsKey(itemId)) return 0;

			return Items[itemId];
		}
		/// <summary>
		/// Overwrites each listed count rather than adding to it, and removes entries at zero or
		/// below; items not listed keep their counts. OnEquipMatsChanged fires at most once if any
		/// listed item is an equipment material, then OnItemChanged fires once for the whole batch.
		/// </summary>
		public void RefreshItems(Dictionary<int, int> items)
        {
            bool hasEquipMats = false;
            foreach (var kv in items)
            {
				if (Items.ContainsKey(kv.Key))
				{
					Items[kv.Key] = kv.Value;
				}
				else
				{
					Items.Add(kv.Key, kv.Value);
				}

				if (Items[kv.Key] <= 0)
				{
					Items.Remove(kv.Key);
				}
                // The type is checked after removal too, so a material dropping to zero still
                // triggers OnEquipMatsChanged.
                if (ItemCore.Instance.GetItemType(kv.Key) == ItemType.EquipMaterial)
                {
                    hasEquipMats = true;
                }
            }
            if (hasEquipMats && OnEquipMatsChanged != null) OnEquipMatsChanged();
            if (OnItemChanged != null) OnItemChanged();
        }
		/// <summary>
		/// Single-item form of RefreshItems: the count is overwritten and removed at zero or below,
		/// with the same event order.
		/// </summary>
		public void RefreshItem(int itemId, int num)
		{
			if (! Items.ContainsKey(itemId))
			{
				Items.Add(itemId, num);
			}
			else
			{
				Items[itemId] = num;
			}

			if (Items[itemId] <= 0)
			{
				Items.Remove(itemId);
			}
            if (ItemCore.Instance.GetItemType(itemId) == ItemType.EquipMaterial)
            {
                if(OnEquipMatsChanged != null) OnEquipMatsChanged();
            }
            if (OnItemChanged != null) OnItemChanged();
		}
		/// <summary>
		/// An absent item fails even when itemNum is 0, because the key check fails before the
		/// count is compared.
		/// </summary>
		public bool HasEnoughItem(int itemId, int itemNum)
		{
			if (! Items.ContainsKey(itemId) || Items[itemId] < itemNum)
			{
				return false;
			}

			return true;
		}
		public bool HasEnoughItems(Dictionary<int, int> items)
		{
            foreach (var kv in items)
            {
                if (! HasEnoughItem(kv.Key, kv.Value))
                {
                    return false;
                }
            }

			return true;
		}

		/// <summary>
		/// Consumes Amount × times of each ingredient, for example 3 × 2 = 6 pieces, and adds times
		/// of the result. Quantities are not checked here, and SubItem throws on a missing
		/// ingredient, so CanComposeItem should pass first.
		/// </summary>
		public void DoItemCompose(int itemId, int times)
		{
			var composes = ItemCore.Instance.GetItemComposes(itemId);

            if (composes == null) return;

            foreach (var compose in composes)
            {
                SubItem(compose.Id, (compose.Amount * times));
            }

            AddItem(itemId, times);

            if (OnEquipMatsChanged != null)
            {
                OnEquipMatsChanged();
            }
			if (OnItemComposed != null) OnItemComposed(itemId);
		}
		/// <summary>
		/// Requires a positive times and a known recipe, and checks each ingredient against Amount
		/// × times.
		/// </summary>
		public bool CanComposeItem(int itemId, int times)
		{
			if (times <= 0) return false;

			var composes = ItemCore.Instance.GetItemComposes(itemId);

			if (composes == null) return false;

			foreach (var compose in composes)
			{
                if (!HasEnoughItem(compose.Id, compose.Amount * times))
                {
					return false;
				}
			}

			return true;
		}
		// 奴隶

		[DefaultInit]
		public void DefaultInitSlave()
		{
			// Starts with an empty list of captured slave indexes, until RefreshSlaveIndexes
			// replaces it.
			capturedSlaveIndex = new List<int>();
		}

		[PartialDispose]
		private void disposeSlave()
		{
			// Clears the slave, rob and energy events on dispose so that no handler references
			// remain.
			OnCandidateSlavesReset = null;
			OnCandidateSlaveChanged = null;
			OnCandidateSlaveOwnerChanged = null;
			OnSlaveChanged = null;
			OnSlaveSlotUnlocked = null;
			OnCaptureSlaveSucceeded = null;
			OnCaptureSlaveFailed = null;
			OnRobSlaveSucceeded = null;
			OnRobSlaveFailed = null;
			OnCaptureSlaveInvalid = null;
			OnSlaveIsUnderProtection = null;
			OnConfirmRobSlaveRequired = null;
			OnElapsedSecondsSinceCaptureChanged = null;
			OnHarvestMoneyFromSlaveSucceeded = null;
			OnBleedSlaveWhiteSucceeded = null;
			OnLiberateSlaveSucceeded = null;
			OnSlaveExpired = null;
			OnSlaveIsRobbed = null;
			OnRobSlaveChanged = null;
			OnRobSlaveOwnerChanged = null;
			OnSlaveRecordChanged = null;
			OnRobSlavesReset = null;
            OnRobSlaveInvalid = null;
			OnRobSlaveIsUnderProtection = null;
			OnEnergyChanged = null;
			OnEnergyRecoveringDurationSet = null;
			OnSlaveHasRobbed = null;
		}

		[PartialRefresh]
		private void refreshSlave(string key, object value)
		{
			switch (key)
			{
			case "HarvestedMoneyFromSlaves":
				HarvestedMoneyFromSlaves = (int[])value;

				if (OnHarvestedMoneyFromSlavesChanged != null)
				{
					OnHarvestedMoneyFromSlavesChanged();
				}

				break;

			// Stores the server's elapsed seconds for each slave slot and back-dates a local
			// capture timestamp from the current clock. For example, 120 gives a capture time two
			// minutes before now, and later ticks compare against that timestamp.
			case "ElapsedSecondsSinceCapture":
				var times = (int[])value;
				if (ElapsedTimeSpansSinceCapture == null)
				{
					initElapsedTimeSpansSinceCapture();
				}
				for (int i = 0; i < times.Length; ++i)
				{
					ElapsedTimeSpansSinceCapture[i] = TimeSpan.FromSeconds(times[i]);
				}

				if (SlavesCaptureTimeForClient == null)
				{
					initSlavesCaptureTimeForClient();
				}
				for (int i = 0; i < times.Length; ++i)
				{
					SlavesCaptureTimeForClient[i] = DateTime.Now.Subtract(ElapsedTimeSpansSinceCapture[i]);
				}

				break;

			case "UnlockedSlaveSlots":
				UnlockedSlaveSlots = (int[])value;

				break;

			case "Energy":
				Energy = (int)value;
				if (OnEnergyChanged != null) OnEnergyChanged();

				break;

			case "EnergyRecoveringDuration":
				// Milliseconds arrive as a float, are converted to seconds and rounded up, so 1500
				// ms becomes 2 s.
				double s = (float)value / 1000.0f;
				s = Math.Ceiling(s);
				EnergyRecoveringDuration = TimeSpan.FromSeconds(s);
				if (OnEnergyRecoveringDurationSet != null) OnEnergyRecoveringDurationSet();

				break;
			}
		}

		/// <summary>
		/// Advances each slot's elapsed capture time by the tick. A negative slot is skipped, as is
		/// a slot that is less than one second behind the wall-clock time since its local capture
		/// timestamp. This keeps the counter from running ahead of real time. The change event then
		/// fires on every tick, and the energy countdown runs down like the vitality one.
		/// </summary>
		[PartialForwardTime]
		private void forwardTimeForSlave(TimeSpan timeSpan)
		{
			if (ElapsedTimeSpansSinceCapture == null) return;

			for (int i = 0; i < ElapsedTimeSpansSinceCapture.Length; ++i)
			{
				if (ElapsedTimeSpansSinceCapture[i] < TimeSpan.Zero)
				{
					continue;
				}

				TimeSpan realElapsedTimeSpan = DateTime.Now - SlavesCaptureTimeForClient[i];

				// For example, captured 10 s ago with elapsed 9.5 s: the lag is 0.5 s, under one
				// second, so the slot is not advanced.
				if (realElapsedTimeSpan - ElapsedTimeSpansSinceCapture[i] < TimerCore.Instance.TimeSpanForOneSecond)
				{
					continue;
				}

				ElapsedTimeSpansSinceCapture[i] += timeSpan;
			}

			if (OnElapsedSecondsSinceCaptureChanged != null) OnElapsedSecondsSinceCaptureChanged();

			if (EnergyRecoveringDuration <= TimeSpan.Zero) return;

			EnergyRecoveringDuration -= timeSpan;
			if (OnEnergyRecoveringDurationSet != null) OnEnergyRecoveringDurationSet();
		}
		[PartialRegisterEvent]
		private void registerSlaveEventHandlers()
		{
			// CanCaptureSlaves is recomputed after every event that can change slot occupancy,
			// unlocked slots, level or task data. CanHarvest is recomputed after events that can
			// change harvestable money. Some events trigger both.
			OnSlaveChanged +=
				(index) =>
				{
					refreshCanCaptureSlaves();
				};
			OnSlaveSlotUnlocked +=
				(index) =>
				{
					refreshCanCaptureSlaves();
				};
			OnLevelChanged +=
				(info) =>
				{
					refreshCanCaptureSlaves();
				};
			OnCaptureSlaveSucceeded +=
				(index) =>
				{
					refreshCanCaptureSlaves();
				};
			OnRobSlaveSucceeded +=
				(index) =>
				{
					refreshCanCaptureSlaves();
				};
			OnCaptureSlaveIndexRefreshed +=
				() =>
				{
					refreshCanCaptureSlaves();
				};
			OnBleedSlaveWhiteSucceeded +=
				(index, money) =>
				{
					refreshCanCaptureSlaves();
				};
			OnSlaveExpired +=
				(index, name, money) =>
				{
					refreshCanCaptureSlaves();
				};
			OnSlaveIsRobbed +=
				(index, name, robberName, money) =>
				{
					refreshCanCaptureSlaves();
				};


			OnBleedSlaveWhiteSucceeded +=
				(index, money) =>
				{
					refreshCanHarvest();
				};
			OnHarvestedMoneyFromSlavesChanged +=
				() =>
				{
					refreshCanHarvest();
				};
			OnSlaveChanged +=
				(index) =>
				{
					refreshCanHarvest();
				};
			OnCaptureSlaveSucceeded +=
				(index) =>
				{
					refreshCanHarvest();
				};

			// task observer
			OnTaskDataChanged +=
				() =>
				{
					refreshCanCaptureSlaves();
				};
			OnTaskDataChanged +=
				() =>
				{
					refreshCanHarvest();
				};
		}

		public void RefreshSlaveIndexes(List<int> captureSlaves)
		{
			// Stores the list by reference, then lets the capture check re-run through
			// OnCaptureSlaveIndexRefreshed.
			capturedSlaveIndex = captureSlaves;

			if (OnCaptureSlaveIndexRefreshed != null) 
			{
				OnCaptureSlaveIndexRefreshed ();
			}
		}

		public void ResetCandidateSlaves()
		{
			int candidateSlaveNum = SlaveCore.Instance.SlaveConfig.CandidateSlaveNum;

			// A new array of nulls sized by config; RefreshCandidateSlave fills each slot later.
			CandidateSlaves = new Base.SlaveAttribute[candidateSlaveNum];

			if (OnCandidateSlavesReset != null) 
			{
				OnCandidateSlavesReset ();
			}
		}
		public void ResetRobSlaves()
		{
			int candidateSlaveNum = SlaveCore.Instance.SlaveConfig.CandidateSlaveNum;

			// Same sizing as the candidate list; RefreshRobSlave fills each slot.
			RobSlaves = new RobSlaveAttribute[candidateSlaveNum];

			if (OnRobSlavesReset != null) 
			{
				OnRobSlavesReset ();
			}
		}



		/// <summary>
		/// Creates the array if it is absent and the slot object if it is null, then refreshes that
		/// object in place. slaveIndex must be below CandidateSlaveNum, or indexing throws
		/// IndexOutOfRangeException.
		/// </summary>
		public void RefreshCandidateSlave(int slaveIndex, string uid, string name, int level, int force, uint surface)
		{
			if (CandidateSlaves == null)
			{
				int candidateSlaveNum = SlaveCore.Instance.SlaveConfig.CandidateSlaveNum;

				CandidateSlaves = new Base.SlaveAttribute[candidateSlaveNum];
			}
			if (CandidateSlaves[slaveIndex] == null)
			{
				CandidateSlaves[slaveIndex] = new Base.SlaveAttribute();
			}

			CandidateSlaves[slaveIndex].Refresh(uid, name, level, force, surface);

			if (OnCandidateSlaveChanged != null)
			{
				OnCandidateSlaveChanged(slaveIndex);
			}
		}
		/// <summary>
		/// Same lazy creation as RefreshCandidateSlave, plus the money that can be robbed for this
		/// target.
		/// </summary>
		public void RefreshRobSlave(int slaveIndex, string uid, string name, int level, int force, uint surface, int robMoney)
		{
			if (RobSlaves == null)
			{
				int candidateSlaveNum = SlaveCore.Instance.SlaveConfig.CandidateSlaveNum;
				RobSlaves = new RobSlaveAttribute[candidateSlaveNum];
			}
			if (RobSlaves[slaveIndex] == null)
			{
				RobSlaves[slaveIndex] = new RobSlaveAttribute();
			}

			RobSlaves[slaveIndex].Refresh(uid, name, level, force, surface, robMoney);

			if (OnRobSlaveChanged != null)
			{
				OnRobSlaveChanged(slaveIndex);
			}
		}

		/// <summary>
		/// The slot must already be filled by RefreshCandidateSlave; a null array or slot throws
		/// NullReferenceException.
		/// </summary>
		public void RefreshCandidateSlaveOwner(int slaveIndex,SlaveOwnerType ownerType, string ownerName, int ownerLevel, int ownerForce)
		{
			CandidateSlaves[slaveIndex].RefreshOwner(ownerType, ownerName, ownerLevel, ownerForce);

			if (OnCandidateSlaveOwnerChanged != null)
			{
				OnCandidateSlaveOwnerChanged(slaveIndex);
			}
		}
		/// <summary>
		/// The slot must already be filled by RefreshRobSlave before its owner can be set.
		/// </summary>
		public void RefreshRobSlaveOwner(int slaveIndex, SlaveOwnerType ownerType, string ownerName, int ownerLevel, int ownerForce)
		{
			RobSlaves[slaveIndex].RefreshOwner(ownerType, ownerName, ownerLevel, ownerForce);

			if (OnRobSlaveOwnerChanged != null)
			{
				OnRobSlaveOwnerChanged(slaveIndex);
			}
		}
	}
}
