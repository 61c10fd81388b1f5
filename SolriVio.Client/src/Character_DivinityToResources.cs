/*
 * Keeps the client copy of a character in step with server data and derives from it flags that
 * show whether the player can upgrade or act on divinity, honor, galaxy, exchanges, demon souls,
 * skills and the daily reward. Server values come in through keyed refresh methods and public
 * Refresh and Do calls, which store each value and raise an event. The register methods subscribe
 * recompute methods to those events, so a flag is recalculated whenever an event tied to one of
 * its inputs fires. Methods marked for time forwarding count down the recovery and reward
 * durations by each elapsed span. The class also builds combat actor lists and starting rage and
 * HP, and holds a PVP opponent snapshot; Dispose clears the event handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolriVio.Base;
using SolriVio.Client.Combat;
using SolriVio.RoundCombat;

namespace SolriVio.Client
{
    public partial class Character : SimpleCharacter, IDisposable
    {
        /// <summary>
        /// Returns true only when all three checks pass: divinity is below the configured maximum,
        /// the star level reaches the rank that the next divinity level demands, and
        /// StrengthOfFaith covers the upgrade cost. The cost is computed from the current Divinity,
        /// not from Divinity + 1.
        /// </summary>
        private bool canUpgradeDivinity()
        {
            if (Divinity >= DivinityCore.Instance.MaxDivinityLevel)
            {
                return false;
            }

            var demandedDiviLevel = Formulas.CalcDivinityRank(Divinity + 1);
            if (demandedDiviLevel > StarLevel)
            {
                return false;
            }

            var costStrengthOfFaith = Formulas.CalcDivinityUpgradeCost(Divinity);
            if (StrengthOfFaith < costStrengthOfFaith)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each divinity input gets its own subscription, so a change to divinity, a pet's
        /// divinity, faith, task data, pet count or either star level re-runs
        /// refreshCanUpgradeDivinity.
        /// </summary>
        [SolriVio.Base.PartialRegisterEvent]
        void registerDivinityEventHandlers()
		{
            OnDivinitySet += () => refreshCanUpgradeDivinity();

            OnDivinityChanged += () => refreshCanUpgradeDivinity();

            OnPetDivinityChanged += (petUID) => refreshCanUpgradeDivinity();
 
            OnStrengthOfFaithChanged += () => refreshCanUpgradeDivinity();

            OnTaskDataChanged += () => refreshCanUpgradeDivinity();

            OnPetIncreased += (id) => refreshCanUpgradeDivinity();

            OnStarLevelChanged += () => refreshCanUpgradeDivinity();

            OnPetStarLevelChanged += (obj) => refreshCanUpgradeDivinity();

            // This is a second subscriber on OnDivinityChanged. It recomputes force and notifies,
            // after the upgrade check registered above.
            OnDivinityChanged += () => refreshForceWithNotify();
        }
		
        #region Honor

        [Base.PartialDispose]
        void disposeHonor()
        {
            OnHonorLevelChanged = null;
            OnHonorChanged = null;
        }

        /// <summary>
        /// Handles one server field per call. Unknown keys fall through to default and leave the
        /// state as it was. Raising OnHonorLevelChanged or OnHonorChanged runs
        /// refreshHasHonorUpgraded through the handlers registered below.
        /// </summary>
        [Base.PartialRefresh]
        void refreshHonor(string key, object value)
        {
            switch (key)
            {
                case "HonorLv":
                    {
                        HonorLv = (int)value;
                        if (OnHonorLevelChanged != null)
                        {
                            OnHonorLevelChanged();
                        }
                    } 
                    break;

                case "Honor":
                    {
                        Honor = (int)value;
                        if (OnHonorChanged != null)
                        {
                            OnHonorChanged();
                        }
                    }
                    break;

                case "CanTakeHonorReward":
                    {
                        CanTakeHonorReward = (bool)value;
                        if (OnCanTakeHonorRewardChanged != null)
                        {
                            OnCanTakeHonorRewardChanged();
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Clears CanUpgradeHonor at the maximum honor level, or when Honor is below the cost for
        /// the current level. For example, with HonorLv 3, a cost of 500 and Honor 499, the flag
        /// stays false.
        /// </summary>
        void refreshHasHonorUpgraded()
        {
            if (HonorLv >= HonorCore.Instance.MaxHonorLevel)
            {
                CanUpgradeHonor = false;
                return;
            }

            var needHonor = Formulas.CalcHonorLvUpgradeCost(HonorLv);
            if (Honor < needHonor)
            {
                CanUpgradeHonor = false;
                return;
            }
            
            CanUpgradeHonor = true;            
        }
		
		/// <summary>
		/// A level change triggers both the upgrade check and a notifying force refresh. A plain
		/// honor change triggers only the upgrade check.
		/// </summary>
		[SolriVio.Base.PartialRegisterEvent]
		void registerHonorEventHandlers()
		{
            OnHonorLevelChanged += () => refreshHasHonorUpgraded();

            OnHonorChanged += () => refreshHasHonorUpgraded();

            OnHonorLevelChanged += () => refreshForceWithNotify();
		}
		#endregion

        #region Galaxy

        [Base.PartialDispose]
        void disposeGalaxy()
        {

        }

        /// <summary>
        /// Only GalaxyLevel raises an event. The attack, defense, HP, speed and magic defense
        /// values are stored silently and take effect wherever they are next read.
        /// </summary>
        [Base.PartialRefresh]
        void refreshGalaxy(string key, object value)
        {
            switch (key)
            {
                case "GalaxyLevel":
                    {
                        GalaxyLevel = (int)value;
                        if (OnGalaxyLevelChanged != null)
                        {
                            OnGalaxyLevelChanged();
                        }
                    }
                    break;

                case "GalaxyAtk":
                    {
                        GalaxyAtk = (int)value;
                    }
                    break;

                case "GalaxyDef":
                    {
                        GalaxyDef = (int)value;
                    }
                    break;

                case "GalaxyHp":
                    {
                        GalaxyHp = (int)value;
                    }
                    break;

                case "GalaxySpeed":
                    {
                        GalaxySpeed = (int)value;
                    }
                    break;

                case "GalaxyMagicDef":
                    {
                        GalaxyMagicDef = (int)value;
                    }
                    break;
            }
        }

        /// <summary>
        /// Checks the level one above the current one. At GalaxyLevel equal to MaxGalaxyLv, the
        /// next level exceeds the maximum and the flag is cleared. The potential cost depends on
        /// that next level and on the configured upgrade interval.
        /// </summary>
        void refreshHasGalaxyUpgraded()
        {
            var nextGalaxyLevel = GalaxyLevel + 1;
            if (nextGalaxyLevel > GalaxyCore.Instance.MaxGalaxyLv)
            {
                CanUpgradeGalaxy = false;
                return;
            }

            var costPotential = Formulas.CalcPotentialCostForGalaxyLevel(nextGalaxyLevel, ConfigCore.Instance.CommonConfig.GalaxyUpgradeInterval);
            if (Potential < costPotential)
            {
                CanUpgradeGalaxy = false;
                return;
            }
            
            CanUpgradeGalaxy = true;
        }

        /// <summary>
        /// Also recomputes after addPotential, because that method raises OnPotentialChanged.
        /// </summary>
        [SolriVio.Base.PartialRegisterEvent]
		void registerGalaxyEventHandlers()
		{
            OnGalaxyLevelChanged += () => refreshHasGalaxyUpgraded();

            OnPotentialChanged += () => refreshHasGalaxyUpgraded();
		}
		#endregion

		#region Exchange

        [Base.PartialDispose]
        void disposeExchange()
        {
            OnExchangeStrengOfFaithSucceed = null;
            OnExchangeInfoUpdated = null;
            OnItemExchangeSucceed = null;
        }

        /// <summary>
        /// Any exchange type other than Money or StrengthOfFaith is ignored and no event is raised.
        /// </summary>
        public void RefreshExchangeInfo(int exchangeTimes, ExchangeType exchangeType)
        {
            if (exchangeType == ExchangeType.Money)
            {
                refreshExchangeMoneyInfo(exchangeTimes);
            }
            else if (exchangeType == ExchangeType.StrengthOfFaith)
            {
                refreshExchangeStrengthOfFaithInfo(exchangeTimes);
            }
        }

        /// <summary>
        /// VipExchangeMoneyTimes is stored before OnExchangeInfoUpdated fires. The subscribed
        /// refreshCanExchangeMoneyFree therefore prices the new count.
        /// </summary>
        void refreshExchangeMoneyInfo(int exchangeTimes)
        {
            VipExchangeMoneyTimes = exchangeTimes;

            ExchangeMoneyCostGem = Formulas.CalcCurrentExchangeMoneyCost(exchangeTimes);
            ExchangeMoneyGained = Formulas.CalcCurrentExchangeMoneyGain();

            var maxExchangeMoneyTimes = VipCore.Instance.GetExchangeMoneyTimes(VipLevel);
            // The remaining count is clamped at zero. For example, a VIP allowance of 5 with 7
            // exchanges already used gives 0, not -2.
            ExchangeMoneyRemainTimes = Math.Max(0, maxExchangeMoneyTimes - exchangeTimes);
            
            if (OnExchangeInfoUpdated != null)
            {
                OnExchangeInfoUpdated();
            }
        }

        void refreshExchangeStrengthOfFaithInfo(int exchangeTimes)
        {
            ExchangeStrengthOfFaithCostGem = Formulas.CalcCurrentExchangeStrengthOfFaithCost(exchangeTimes);
            // The gain depends on MaxExpedition, while the cost and maximum count depend only on
            // the number of exchanges.
            ExchangeStrengthOfFaithGained = ExpeditionCore.Instance.CalcCurrentExchangeStrengthOfFaithGain(MaxExpedition);
            var maxExchangeStrengthOfFaithTimes = Formulas.CalcMaxExchangeStrengthOfFaithTimes();
            ExchangeStrengthOfFaithRemainTimes = Math.Max(0, maxExchangeStrengthOfFaithTimes - exchangeTimes);
           
            if (OnExchangeInfoUpdated != null)
            {
                OnExchangeInfoUpdated();
            }
        }

        /// <summary>
        /// Looks at every item id of the ExchangeMoney type and stops at the first one held at
        /// least once. With no such items, or an empty id list, CanExchange is false.
        /// </summary>
        void refreshCanExchange()
        {
            var hasEnough = false;
            var itemIds = ItemCore.Instance.GetItemIdsFromType(ItemType.ExchangeMoney);
            foreach (var itemId in itemIds)
            {
                if (HasEnoughItem(itemId, 1))
                {
                    hasEnough = true;
                    break;
                }
            }

            CanExchange = hasEnough;           
        }

        /// <summary>
        /// A computed cost of zero or less counts as a free exchange at the current VIP exchange
        /// count.
        /// </summary>
        void refreshCanExchangeMoneyFree()
        {
            var moneyForExchange = Formulas.CalcCurrentExchangeMoneyCost(VipExchangeMoneyTimes);
            if (moneyForExchange <= 0)
            {
                CanExchangeMoneyFree = true;
            }
            else
            {
                CanExchangeMoneyFree = false;
            }            
        }

        public void DoExchangeStrengOfFaithSucceed(int strengthOfFaith)
        {
            if(OnExchangeStrengOfFaithSucceed != null)
            {
                OnExchangeStrengOfFaithSucceed(strengthOfFaith);
            }
        }

        /// <summary>
        /// OnExchangeInfoUpdated carries two recomputes, so one exchange update refreshes both the
        /// exchange flag and the free-exchange flag.
        /// </summary>
        [Base.PartialRegisterEvent]
        void registerExchangeEventHandlers()
        { 
            OnGemChanged += () => refreshCanExchange();

            OnItemChanged += () => refreshCanExchange();

            OnExchangeInfoUpdated += () => refreshCanExchange();
                        
            OnExchangeInfoUpdated += () => refreshCanExchangeMoneyFree();

            OnVipDataRecovered += () => refreshCanExchangeMoneyFree();
        }

        /// <summary>
        /// Reads the money amount from the exchange config for the item and passes it to the
        /// success handlers. Character state is not changed here.
        /// </summary>
        public void DoItemExchange(int itemId)
        {
            var itemExchangeMoneyConfig = ExchangeCore.Instance.GetItemExcangeMoneyConfig(itemId);
            int money = itemExchangeMoneyConfig.Money;

            if (OnItemExchangeSucceed != null)
            {
                OnItemExchangeSucceed(money);
            }
        }

		#endregion //Exchange

        #region DemonSoul

        [Base.PartialDispose]
        void disposeDemonSoul()
        {
            OnSelectBlueDemonSoulFreeTimesChanged = null;
            OnDemonSoulProgressChanged = null;
            OnDemonSoulChanged = null;
            OnDemonSoulNodeChanged = null;
            OnDemonSoulNodeOverflowed = null;
            OnDemonSoulRandomGrowthFreeTimesChanged = null;
            OnDemonSoulHarvested = null;
            OnDemonSoulTimesRecoveringDurationSet = null;
            OnDemonSoulTimesChanged = null;
            OnBuyDemonSoulTimesSuccessed = null;
        }

        /// <summary>
        /// Raising OnDemonSoulChanged leads to refreshCanUpgradeSkill.
        /// OnDemonSoulSelectionCostChanged and OnDemonSoulGrowCostChanged are raised here, but
        /// disposeDemonSoul leaves them in place.
        /// </summary>
        [Base.PartialRefresh]
        void refreshDemonSoul(string key, object value)
        {
            switch (key)
            {
                case "BlueDemonSoul":
                    {
                        BlueDemonSoul = (int)value;
                        if (OnDemonSoulChanged != null)
                        {
                            OnDemonSoulChanged();
                        }
                    } 
                    break;

                case "HasDemonSoulProgress":
                    {
                        HasDemonSoulProgress = (bool)value;
                        if(OnDemonSoulProgressChanged != null)
                        {
                            OnDemonSoulProgressChanged();
                        }
                    }
                    break;

                case "SelectBlueDemonSoulFreeTimes":
                    {
                        SelectBlueDemonSoulFreeTimes = (int)value;
                        if(OnSelectBlueDemonSoulFreeTimesChanged != null)
                        {
                            OnSelectBlueDemonSoulFreeTimesChanged();
                        }
                    }
                    break;

                case "GrowDemonSoulRandomlyFreeTimes":
                    {
                        GrowDemonSoulRandomlyFreeTimes = (int)value;
                        if (OnDemonSoulRandomGrowthFreeTimesChanged != null)
                        {
                            OnDemonSoulRandomGrowthFreeTimesChanged();
                        }
                    }
                    break;

                case "DemonSoulTimes":
                    {
                        DemonSoulTimes = (int)value;
                        if (OnDemonSoulTimesChanged != null)
                        {
                            OnDemonSoulTimesChanged();
                        }
                    }
                    break;

                case "DemonSoulTimesRecoveringDuration":
                    {
                        // The server value is unboxed as a float in milliseconds and rounded up to
                        // whole seconds. For example, 2500 becomes 2.5 and then 3 seconds.
                        DemonSoulTimesRecoveringDuration = TimeSpan.FromSeconds(Math.Ceiling((float)value / 1000f));                        
                        if (OnDemonSoulTimesRecoveringDurationSet != null)
                        {
                            OnDemonSoulTimesRecoveringDurationSet();
                        }
                    }
                    break;

                case "CurrentSelectDemonSoulCost":
                    {
                        CurrentSelectDemonSoulCost = (int)value;
                        if(OnDemonSoulSelectionCostChanged != null)
                        {
                            OnDemonSoulSelectionCostChanged();
                        }
                    }
                    break;

                case "CurrentGrowDemonSoulCost":
                    {
                        CurrentGrowDemonSoulCost = (int)value;
                        if (OnDemonSoulGrowCostChanged != null)
                        {
                            OnDemonSoulGrowCostChanged();
                        }
                    }
                    break;                    
            }
        }

        /// <summary>
        /// Counts down the demon soul times recovery duration by the elapsed span.
        /// </summary>
        [Base.PartialForwardTime]
        void forwardTimeForDemonSoul(TimeSpan timeSpan)
        {
            refreshDemonSoulTimesRecoveringDuration(timeSpan);          
        }

        /// <summary>
        /// Nearly every input of refreshCanSelectDemonSoulFreely is wired here, including money,
        /// task data and node changes. A demon soul count change refreshes the skill upgrade flag
        /// instead.
        /// </summary>
        [Base.PartialRegisterEvent]
        void registerDemonSoulEventHandlers()
        {
            OnDemonSoulRandomGrowthFreeTimesChanged += () => refreshCanSelectDemonSoulFreely();

            OnSelectBlueDemonSoulFreeTimesChanged += () => refreshCanSelectDemonSoulFreely();

            OnTaskDataChanged += () => refreshCanSelectDemonSoulFreely();

            OnBuyDemonSoulTimesSuccessed += () => refreshCanSelectDemonSoulFreely();

            OnDemonSoulProgressChanged += () => refreshCanSelectDemonSoulFreely();

            OnDemonSoulHarvested += (arg1, arg2) => refreshCanSelectDemonSoulFreely();

            OnDemonSoulNodeChanged += (arg1, arg2) => refreshCanSelectDemonSoulFreely();

            OnDemonSoulNodeOverflowed += (arg1, arg2) => refreshCanSelectDemonSoulFreely();

			OnDemonSoulChanged += () => refreshCanUpgradeSkill();

            OnDemonSoulTimesChanged += () => refreshCanSelectDemonSoulFreely();

            OnMoneyChanged += () => refreshCanSelectDemonSoulFreely();
        }

        /// <summary>
        /// The node array is created on first use, or after HarvestDemonSoul cleared it, with the
        /// configured node count. nodeIndex must fall inside that length.
        /// </summary>
        public void RefreshDemonSoulNode(DemonSoulType demonSoulType, int amount, int nodeIndex)
        {
            if (DemonSoulNodes == null || DemonSoulNodes.Length <= 0)
            {
                var syncConfig = DemonSoulCore.Instance.SynthesizeConfig;
                DemonSoulNodes = new DemonSoulNode[syncConfig.NodeNum];
            }

            bool overFlow = false;
            // A node created fresh can never report an overflow, because there is no earlier level
            // to compare with.
            if (DemonSoulNodes[nodeIndex] == null)
            {
                DemonSoulNodes[nodeIndex] = new DemonSoulNode(demonSoulType, amount);
            }
            else
            {
                int lv = DemonSoulNodes[nodeIndex].Lv;
                DemonSoulNodes[nodeIndex].Type = demonSoulType;
                DemonSoulNodes[nodeIndex].Lv = amount;
                // A level lower than before is treated as an overflow. For example, a node at Lv 5
                // that receives amount 2 raises OnDemonSoulNodeChanged first and then
                // OnDemonSoulNodeOverflowed.
                if (amount < lv)
                {
                    overFlow = true;
                }
            }

            if(OnDemonSoulNodeChanged != null)
            {
                OnDemonSoulNodeChanged(DemonSoulNodes[nodeIndex], nodeIndex);
            }

            if(overFlow)
            {
                if (OnDemonSoulNodeOverflowed != null)
                {
                    OnDemonSoulNodeOverflowed(DemonSoulNodes[nodeIndex], nodeIndex);
                }  
            }                       
        }

        /// <summary>
        /// Clearing the nodes and the progress flag resets synthesis. The next RefreshDemonSoulNode
        /// allocates a fresh array, and the harvest handlers recompute the free-selection flag.
        /// </summary>
        public void HarvestDemonSoul(int total,int itemId)
        {
            DemonSoulNodes = null;
            HasDemonSoulProgress = false;

            if (OnDemonSoulHarvested != null)
            {
                OnDemonSoulHarvested(total, itemId);
            }               
        }

        /// <summary>
        /// The bought count accumulates. The success event recomputes whether a selection is
        /// allowed.
        /// </summary>
        public void BuyDemonSoulTimes(int amount)
        {
            VipDemonSoulBuyTimes += amount;

            if (OnBuyDemonSoulTimesSuccessed != null)
            {
                OnBuyDemonSoulTimesSuccessed();
            }
        }

        /// <summary>
        /// Sums node levels separately for blue and purple nodes. Empty slots and other types add
        /// nothing. With no node array the rate is 0, without calling the formula.
        /// </summary>
        public int GetDemonSoulHarvestSoulOfHeroRate()
        {
            var blueLv = 0;
            var purpleLv = 0;
            if (DemonSoulNodes == null)
            {
                return 0;
            }

            foreach (var node in DemonSoulNodes)
            {
                if (node == null)
                {
                    continue;
                }
                if (node.Type == DemonSoulType.Blue)
                {
                    blueLv += node.Lv;
                }
                else if (node.Type == DemonSoulType.Purple)
                {
                    purpleLv += node.Lv;
                }
            }
            return Formulas.CalcDemonSoulHarvestOutputSoulOfHero(blueLv, purpleLv);
        }

        /// <summary>
        /// When the DemonSoul module is locked the flag is false. When a synthesis is in progress
        /// the flag is true with no further checks.
        /// </summary>
        void refreshCanSelectDemonSoulFreely()
        {
            var syncConfig = DemonSoulCore.Instance.SynthesizeConfig;

            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("DemonSoul"))
            {
                CanSelectDemonSoulFreely = false;
                return;
            }

            // With no progress, a selection needs remaining times. Once the configured free blue
            // selections are used up, it also needs money for the blue cost. For example, with 3
            // free selections all used, a cost of 500 and Money 100, the flag is false.
            if (!HasDemonSoulProgress)
            {
                if (DemonSoulTimes <= 0)
                {
                    CanSelectDemonSoulFreely = false;
                    return;
                }

                if (SelectBlueDemonSoulFreeTimes >= syncConfig.SelectBlueFreeTimes && Money < syncConfig.SelectionCostBlue)
                {
                    CanSelectDemonSoulFreely = false;
                    return;
                }
            }          

            CanSelectDemonSoulFreely = true;            
        }

        /// <summary>
        /// The countdown stops at zero or below. The last subtraction can leave a negative value,
        /// such as 3 s minus a 5 s tick giving -2 s, and later ticks then return early.
        /// </summary>
        void refreshDemonSoulTimesRecoveringDuration(TimeSpan timeSpan)
        {
            if (DemonSoulTimesRecoveringDuration <= TimeSpan.Zero)
            {
                return;
            }

            DemonSoulTimesRecoveringDuration -= timeSpan;

            if (OnDemonSoulTimesRecoveringDurationSet != null)
            {
                OnDemonSoulTimesRecoveringDurationSet();
            }
        }

        #endregion //DemonSoul      
                
        #region Reward

        /// <summary>
        /// A zero duration means no countdown is running until RefreshDailyRewardInfo sets one.
        /// </summary>
        [Base.DefaultInit]
        public void DefaultInitReward()
        {
            CanTakeDailyRewardDuration = TimeSpan.Zero;
        }

        [Base.PartialDispose]
        void disposeReward()
        {
            OnCanTakeDailyRewardChanged = null;
            OnDailyRewardDurationSet = null;
        }

        [Base.PartialForwardTime]
        void forwardTimeForReward(TimeSpan timeSpan)
        {
            refreshDailyRewardDuration(timeSpan);
        }

        /// <summary>
        /// The duration arrives in seconds. The reward is takeable immediately only when the minute
        /// value is positive and no wait remains. For example, minute 30 with duration 0 gives
        /// true, and minute 30 with duration 60 gives false until the countdown ends.
        /// </summary>
        public void RefreshDailyRewardInfo(int minute, int duration)
        {
            CanTakeDailyRewardDuration = TimeSpan.FromSeconds(duration);
            CanTakeDailyRewardMinute = minute;

            if (CanTakeDailyRewardMinute > 0 && CanTakeDailyRewardDuration <= TimeSpan.Zero)
            {
                CanTakeDailyReward = true;
            }
            else
            {
                CanTakeDailyReward = false;
            }

            if (OnCanTakeDailyRewardChanged != null)
            {
                OnCanTakeDailyRewardChanged();
            }
        }
        
        /// <summary>
        /// Raises the duration event on each tick while the countdown runs. When a tick brings it
        /// to zero or below, it marks the reward as takeable and notifies.
        /// </summary>
        void refreshDailyRewardDuration(TimeSpan timeSpan)
        {
            if (CanTakeDailyRewardDuration <= TimeSpan.Zero)
            {
                return;
            }

            CanTakeDailyRewardDuration -= timeSpan;

            if (OnDailyRewardDurationSet != null)
            {
                OnDailyRewardDurationSet();
            }

            if (CanTakeDailyRewardDuration <= TimeSpan.Zero)
            {
                CanTakeDailyReward = true;
                if (OnCanTakeDailyRewardChanged != null)
                {
                    OnCanTakeDailyRewardChanged();
                }
            }      
        }

        #endregion //Reward

        #region Refresh Canidate Skill

		/// <summary>
		/// Level changes refresh force without notifying, while skill changes refresh it with
		/// notification. Both refresh the skill upgrade flag.
		/// </summary>
		[SolriVio.Base.PartialRegisterEvent]
		void registerSkillEventHandlers()
		{
			OnSkillsChanged += (skill) => refreshCanUpgradeSkill();

            OnSkillUpgraded += () => refreshCanUpgradeSkill();

            OnLevelChanged += (info) => refreshCanUpgradeSkill();

			OnSkillsChanged += (skill) => refreshForceWithNotify();
			OnLevelChanged += (info) => refreshForceWithoutNotify();
		}

		#endregion Refresh Canidate Skill
        
		#region Refresh Character

        /// <summary>
        /// Forwards the elapsed span to the vitality recovery and vitality receive countdowns.
        /// </summary>
        [SolriVio.Base.PartialForwardTime]
		void forwardTime(TimeSpan timeSpan)
		{
            refreshVitalityRecoveringDuration(timeSpan);

            refreshRecieveVitalityDeltaTime(timeSpan);
		}

		/// <summary>
		/// Nulling each event drops every subscriber, including the handlers added by the register
		/// methods. After that, the partial dispose methods run, the timer subscription is removed
		/// and finalization is suppressed.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();			
			OnLevelChanged = null;
			OnMoneyChanged = null;
			OnSurfaceChanged = null;
			OnNameChanged = null;
			OnStarLevelChanged = null;
			OnStrengthOfFaithChanged = null;
			OnSkillsChanged = null;
			OnVitalityChanged = null;
			OnVitalityRecoveringDurationSet = null;
			OnGemChanged = null;
			OnPotentialChanged = null;
			OnSelectSkillsChanged = null;
			OnUniqueSkillUpgradedFailed = null;
			OnSkillUpgraded = null;
			OnVitalityRecieveChanged = null;
			OnVitalityRecieveTimeChanged = null;
			OnVitalityRecieved = null;
			OnBuyVitalitySuccessful = null;
			OnFeatChanged = null;
			OnExploitChanged = null;
            OnForceChanged = null;

            Base.Utils.InvokeMethods(this, allPartialDispose, new object[0]);
			TimerCore.Instance.OnElapsed -= handleOnTimeElapsed;
			System.GC.SuppressFinalize(this);
		}

        /// <summary>
        /// While an operation is cached, the whole batch is dropped and not deferred. Fields are
        /// applied one by one in the dictionary's enumeration order.
        /// </summary>
        public void RefreshCharacter(Dictionary<string, object> fields)
		{
			//操作态时，不再刷新角色信息
            if (OperationCore.Instance.HasCachedOperation)
            {
                return;
            }

            foreach (var pair in fields)
            {
                refreshCharacter(pair.Key, pair.Value);
            }
		}
		
		/// <summary>
		/// oldForce is captured after refreshBaseAttributes, so the baseline for later force
		/// changes includes the freshly computed attributes.
		/// </summary>
		public void CharacterInfoEnd()
        {
            CharacterInfoReceived = true;

            refreshBaseAttributes(true, true);

            oldForce = Force;
            
            if (OnCharacterInfoReceived != null)
            {
                OnCharacterInfoReceived();
            }
		}

        /// <summary>
        /// Subscribers include refreshCanSelectDemonSoulFreely, so calling this re-checks whether a
        /// demon soul selection can be afforded.
        /// </summary>
        public void TriggerMoneyChanged()
        {
            if (OnMoneyChanged != null)
            {
                OnMoneyChanged();
            }
        }

        /// <summary>
        /// The snapshot reads the lowercase level field and the totals before Level changes. Its
        /// Vitality is the maximum vitality at the old level, which lets handlers compare before
        /// and after values.
        /// </summary>
        public void RefreshLevel(int newLevel)
        {
            var beforeLevelUpInfo = new CharacterBeforeLevelUpInfo();
            beforeLevelUpInfo.Level = level;
            beforeLevelUpInfo.TotalAtk = TotalAtk;
            beforeLevelUpInfo.TotalDef = TotalDef;
            beforeLevelUpInfo.TotalHp = TotalHp;
            beforeLevelUpInfo.TotalMagicDef = TotalMagicDef;
            beforeLevelUpInfo.Vitality = Formulas.CalcMaxVitality(level);
            beforeLevelUpInfo.Force = Force;

            Level = newLevel;
            refreshBaseAttributes(true, true);

            // Pets are brought to the new level before OnLevelChanged fires, so handlers see
            // consistent pet data.
            foreach (var pet in pets)
            {
                pet.RefreshLevel(Level);
            }

            if (OnLevelChanged != null)
            {
                OnLevelChanged(beforeLevelUpInfo);
            }
        }

        public void RefreshStarLevel(int newStarLevel)
        {
            StarLevel = newStarLevel;
            refreshBaseAttributes(true, true);

            if (OnStarLevelChanged != null)
            {
                OnStarLevelChanged();
            }
        }

        /// <summary>
        /// Level 0 means removal, and the event fires only if the skill was present. Any other
        /// level adds or overwrites the entry and always raises OnSkillsChanged.
        /// </summary>
        public void RefreshSkill(int skillId, int lv)
        {
            if (SkillsInfo == null)
            {
                SkillsInfo = new Dictionary<int, int>();
            }

			if (lv == 0)
			{
				if(SkillsInfo.ContainsKey(skillId))
				{
					SkillsInfo.Remove(skillId);
					if(OnSkillsChanged != null)
					{
						OnSkillsChanged(skillId);
					}
				}
				return;
			}
			
            if (!SkillsInfo.ContainsKey(skillId))
            {
                SkillsInfo.Add(skillId, lv);
            }
            else
            {
                SkillsInfo[skillId] = lv;
            }

            if (OnSkillsChanged != null)
            {
                OnSkillsChanged(skillId);
            }
			
        }

        /// <summary>
        /// The delta time arrives in seconds and is stored as a countdown before the receive flag
        /// is recomputed.
        /// </summary>
        public void RefreshHasRecieveVitality(bool hasRecieve, int deltaTime)
        {
            HasRecieveVitality = hasRecieve;
            RecieveVitalityDeltaTime = TimeSpan.FromSeconds(deltaTime);
            refreshCanRecieveVitality();
        }             
        #endregion Refresh Character

        #region Recieve Vitality

        public void RecieveVitality()
        {
            if (OnVitalityRecieved != null)
            {
                OnVitalityRecieved();
            }
        }

        #endregion Recieve Vitality

		#region Buy Vitality
		public void BuyVitalitySuccessful()
		{
			if(OnBuyVitalitySuccessful != null)
			{
				OnBuyVitalitySuccessful();
			}
		}
		#endregion Buy Vitality   

        #region Multi Attribute

        /// <summary>
        /// Builds attacker actors from the formation for the combat source, in the formation's
        /// enumeration order. Each UID is matched first against this character, then pets, then
        /// goddesses. A UID that matches none of these is skipped, and a missing or empty formation
        /// gives an empty list.
        /// </summary>
        public List<CombatActor> GetCombatants(CombatSource combatSource)
        {
            List<CombatActor> combatActors = new List<CombatActor>();
            CombatActor combatActor = null;
            var formationType = GetFormationType(CampType.Attacker, combatSource);
            var formationInfo = GetFormationInfo(formationType);
            if (formationInfo != null && formationInfo.Count != 0)
            {
                foreach (var item in formationInfo)
                {
                    var uid = item.Key;
                    var index = item.Value;

                    if (uid == UID)
                    {
                        combatActor = new CombatActorCharacterClient(this, CampType.Attacker, combatSource);
                        combatActors.Add(combatActor);
                    }
                    else if (GetPetByUID(uid) != null)
                    {
                        combatActor = new CombatActorPetClient(GetPetByUID(uid), CampType.Attacker, combatSource);
                        combatActors.Add(combatActor);
                    }
                    else if (GetGoddessByUID(uid) != null)
                    {
                        combatActor = new CombatActorGoddessClient(GetGoddessByUID(uid), CampType.Attacker, combatSource);
                        combatActors.Add(combatActor);
                    }
                }
            }
            return combatActors;
        }

        /// <summary>
        /// Mission combat starts with the larger of divinity rage and mission rage. For example,
        /// DivinityRage 20 and MissionRage 50 give 50. Titan combat uses the rage carried over in
        /// TitanConsume, raised to at least DivinityRage only on the first Titan combat.
        /// </summary>
        public int GetInitRage(CombatSource combatSource)
        {
            switch (combatSource)
            {
                case CombatSource.Mission:
                    return Math.Max(DivinityRage, MissionRage);
                case CombatSource.Titan:
                    if (IsFirstTitanCombat)
                    {
                        return Math.Max(DivinityRage, TitanConsume.Rage);
                    }
                    else
                    {
                        return TitanConsume.Rage;
                    }
                default:
                    return DivinityRage;
            }
        }

        /// <summary>
        /// Titan combat carries lost HP between fights. For example, TotalHp 1000 with LostHp 300
        /// starts at 700.
        /// </summary>
        public int GetInitHp(CombatSource combatSource)
        {
            switch (combatSource)
            {
                case CombatSource.Titan:
                    return TotalHp - TitanConsume.LostHp;
                default:
                    return TotalHp;
            }
        }

        /// <summary>
        /// Adds the force of the character, the Mission formation pets and the Mission formation
        /// goddess, if there is one.
        /// </summary>
        public int GetTotalForce()
        {
            int totalForce = Force;

            var normalPets = GetFormationPets(FormationType.Mission);
            foreach (var pet in normalPets)
            {
                totalForce += pet.Force;
            }

            var normalGoddess = GetFormationGoddess(FormationType.Mission);
            if (normalGoddess != null)
            {
                totalForce += normalGoddess.GoddessForce;
            }

            return totalForce;
        }

        #endregion Multi Attribute

        /// <summary>
        /// Monsters take their index from the 9 bits at positions 20 to 28. Other roles take it
        /// from the 5 bits at positions 24 to 28. For example, surface 0x23000000 has role value 1
        /// and, in the non-monster branch, index 3.
        /// </summary>
        public static int GetModelIndexBySurface(uint surface)
        {
            var role = GetRoleBySurface(surface);
            if (role == RoleType.Monster)
            {
                //宠物和神将是20位
                return ((int)surface & 0x1FF00000) >> 20;
            }

            return ((int)surface & 0x1F000000) >> 24;
        }

        /// <summary>
        /// Only the top three bits select the role, so the result lies between 0 and 7.
        /// </summary>
        public static RoleType GetRoleBySurface(uint surface)
        {
            return (RoleType)(int)((surface & 0xffffffffe0000000) >> 29);
        }

        [SolriVio.Base.DefaultInit]
		void defaultInitCharacter()
		{
			CharacterInfoReceived = false;
		}

        #region UpgradeSkill

        public void DoCharacterUpgradeSkill(int skillId)
        {
            if (OnSkillUpgraded != null)
            {
                OnSkillUpgraded();
            }
        }

        #endregion UpgradeSkill

        /// <summary>
        /// Uses the first SoulOfHero item id and the pet star upgrade cost formula for the next
        /// star level. An item that is not held counts as zero.
        /// </summary>
        public bool CanUpgradeStarLevel()
        {
            var maxLevel = LevelCore.Instance.MaxCharacterStarLevel;
            if (StarLevel >= maxLevel)
            {
                return false;
            }

            var ids = ItemCore.Instance.GetItemIdsFromType(ItemType.SoulOfHero);
            if (ids == null || ids.Count <= 0)
            {
                return false;
            }

            var id = ids[0];
            var soulOfHeroCost = Formulas.CalcSoulOfHeroCostForPetStarLevelUpgrade(StarLevel + 1);
            var amount = Items.ContainsKey(id) ? Items[id] : 0;

            if (amount < soulOfHeroCost)
            {
                return false;
            }

            return true;
        }

		#region PVPOpponent
        /// <summary>
        /// Each call replaces the previous opponent. Pets, formations and goddesses are attached
        /// only after this, and calls made while no opponent exists are dropped.
        /// </summary>
        public void RefreshPVPOpponent(Dictionary<string, object> fields)
        {
            PVPCharacter opponent = new PVPCharacter();
            opponent.RefreshFields(fields);
            this.PVPOpponent = opponent;
        }

        public void RefreshPVPOpponentPet(Dictionary<string, object> fields)
        {
            PVPPet pet = new PVPPet();
            pet.RefreshFields(fields);
            if (this.PVPOpponent != null)
            {
                this.PVPOpponent.AddPet(pet);
            }
        }

        public void RefreshPVPOpponentFormation(int index, Dictionary<string, int> formation)
        {
            if (this.PVPOpponent != null)
            {
                this.PVPOpponent.RefreshFormation(index, formation);
            }
        }

        public void RefreshPVPOpponentGoddess(Dictionary<string, object> fields)
        {
            PVPGoddess goddess = new PVPGoddess();
            goddess.RefreshFields(fields);
            if (this.PVPOpponent != null)
            {
                this.PVPOpponent.AddGoddess(goddess);
            }
        }

        public void PVPOppoentInfoEnd()
        {
            if (OnPVPOppoentInfoEnd != null)
            {
                OnPVPOppoentInfoEnd();
            }
        }

        /// <summary>
        /// The opponent's UID comes first, followed by its pet UIDs. With no opponent the list is
        /// empty.
        /// </summary>
        public List<string> GetPVPOpponentUIDs()
        {
            List<string> uids = new List<string>();
            if (this.PVPOpponent == null)
            {
                return uids;
            }

            uids.Add(this.PVPOpponent.UID);
            if (this.PVPOpponent.Pets == null)
            {
                return uids;
            }

            foreach (var pet in PVPOpponent.Pets)
            {
                uids.Add(pet.UID);
            }

            return uids;
        }

        /// <summary>
        /// Returns the first goddess's UID, or an empty string when there is no opponent or no
        /// goddess.
        /// </summary>
        public string GetPVPOpponentGoddessUID()
        {
            if (this.PVPOpponent == null || this.PVPOpponent.Goddesses == null || this.PVPOpponent.Goddesses.Count <= 0)
            {
                return string.Empty;
            }

            return PVPOpponent.Goddesses[0].UID;
        }

        /// <summary>
        /// Forces are summed as a float and truncated to an int at return.
        /// </summary>
        public int GetPVPOpponentTotalForce()
        {
            float totalForce = 0;
            if (this.PVPOpponent == null)
            {
                return (int)totalForce;
            }

			totalForce += PVPOpponent.Force;
            if (this.PVPOpponent.Pets == null)
            {
                return (int)totalForce;
            }

            foreach (var pet in PVPOpponent.Pets)
            {
                totalForce += pet.Force;                                
            }

            return (int)totalForce;
        }

        public bool IsPVPOpponent(string uid)
        {
            return this.PVPOpponent != null && this.PVPOpponent.UID.Equals(uid);
        }

        /// <summary>
        /// Sets pvpPet only on a match. Otherwise the caller's value is left unchanged.
        /// </summary>
        public bool IsPVPOpponentPet(string uid, ref PVPPet pvpPet)
        {
            if (this.PVPOpponent == null)
            {
                return false;
            }

            if (this.PVPOpponent.Pets == null)
            {
                return false;
            }

            foreach (var petInfo in this.PVPOpponent.Pets)
            {
                if (petInfo.UID.Equals(uid))
                {
                    pvpPet = petInfo;
                    return true;
                }
            }
            return false;
        }
        #endregion PVPOpponent

        #region Exp
        /// <summary>
        /// Carries surplus experience over across several levels. For example, Exp 80 plus 150
        /// against MaxExp 100 gives 130 after the first level-up, and the loop continues against
        /// the new threshold. MaxExp is recomputed after RefreshLevel, so OnLevelChanged handlers
        /// still see the previous threshold. At the maximum level the loop stops and Exp may stay
        /// above MaxExp.
        /// </summary>
        void addExp(int amount)
        {            
            Exp += amount;
            while (Exp >= MaxExp && Level<LevelCore.Instance.MaxCharacterLevel)
            {
                var changeAmount = MaxExp;
                Exp -= changeAmount;
                RefreshLevel(Level + 1);
                MaxExp = Formulas.CalcExpCostForLevelUp(Level);
            }
        }
        #endregion
        #region Potential

        /// <summary>
        /// Raising OnPotentialChanged re-runs the galaxy upgrade check.
        /// </summary>
        void addPotential(int amount)
        {
            Potential += amount;
            if (OnPotentialChanged != null)
            {
                OnPotentialChanged();
            }
        }

        #endregion Potential
        
        #region Money

        void addMoney(int amount)
        {
            Money += amount;
        }

		/// <summary>
		/// Raises the money event through TriggerMoneyChanged, which re-checks demon soul
		/// affordability.
		/// </summary>
		void subMoney(int amount)
		{
			Money -= amount;
            TriggerMoneyChanged();
		}

		#endregion Money
        
		#region Gem
		void subGem(int amount)
		{
			Gem -= amount;
		}
		#endregion Gem
		#region StrengthOfFaith
		/// <summary>
		/// The faith event re-runs the divinity upgrade check.
		/// </summary>
		void addFaith(int amount)
        {
            StrengthOfFaith += amount;
            if (OnStrengthOfFaithChanged != null)
            {
                OnStrengthOfFaithChanged();
            }
        }
		#endregion StrengthOfFaith


        #region BlueSoul
        void addBlueSoul(int amount)
        {
            BlueDemonSoul += amount;
        }
        #endregion BlueSoul


        #region Energy
        void addEnergy(int amount)
        {
            Energy += amount;
            if (OnEnergyChanged != null)
            {
                OnEnergyChanged();
            }
        }
        #endregion Energy
		#region Honor
		void addHonor(int amount)
		{
			Honor += amount;
		}
		#endregion Honor
		
	}
}
