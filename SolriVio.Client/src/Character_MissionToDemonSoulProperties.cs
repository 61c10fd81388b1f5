/*
 * Holds, as stored values, the client-side state of the character for missions, equipment, arena,
 * summoning, expeditions, trial site, goddesses, tasks, divinity, honor, galaxy, exchange and
 * demon souls. Each value is a private field behind a public getter and a private setter, so only
 * code inside the Character partial class can change it, and the setters only assign. The
 * field-like events beside each group can be raised only by Character, while any code may
 * subscribe. A few getters compute on each read, from getEquipmentBaseAttribute or from Formulas.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client
{
    /// <summary>
    ///     角色结构
    /// </summary>
    public partial class Character : SimpleCharacter, IDisposable
    {
        /// <summary>
        /// Starts as false, the default for bool. The private setter only assigns, so any notice of
        /// a change is left to the code that sets it.
        /// </summary>
        private bool isStepRewardTakenForTask;
        /// <summary>
        /// Whether the step reward of the current task has already been taken; only this class can
        /// change it.
        /// </summary>
        public bool IsStepRewardTakenForTask
        {
            get
            {
                return isStepRewardTakenForTask;
            }
            private set
            {
                isStepRewardTakenForTask = value;
            }
        }

        #region Mission

        /// <summary>
        /// These events are null until something subscribes, so code raising them must first check
        /// for a subscriber; the same holds for every event declared in this class.
        /// </summary>
        public event Action OnMaxMissionChanged;
        public event Action<int, List<Reward>> OnMissionBonus;
        public event Action<int, List<Reward>> OnMissionStepBonus;
        public event Action<int, Dictionary<int, int>> OnMissionEventReward;

        public event Action OnMissionGoalInfoUpdated;
        /// <summary>
        /// 跳转到某个任务的预处理动作添加
        /// </summary>
        public event Action<int, Action> OnPreJumpToMissionStep;
        public event Action<int> OnMissionEventFired;
        public event Action<int> OnMissionEventOpened;
        public event Action<int> OnMissionEventFinished;
        public event Action OnMissionGoalProgressChanged;
        public event Action<List<string>> OnAchieveMissionGoal;
        #endregion
        #region

        private Equipment armour;
        /// <summary>
        /// Each worn slot may be null when nothing is equipped there; readers should check before
        /// use. Assignments happen inside this class and are announced through OnEquipmentAssigned.
        /// </summary>
        public Equipment Armour
        {
            // The getter returns the stored reference itself, so callers see the same Equipment
            // object held here.
            get { return armour; }
            private set { armour = value; }
        }

        /// <summary>
        /// Helmet, Gloves, Boots, Weapon and Ring follow the same pattern as Armour: each holds its
        /// reference as assigned and is null until first set.
        /// </summary>
        private Equipment helmet;
        public Equipment Helmet
        {
            get { return helmet; }
            private set { helmet = value; }
        }

        private Equipment gloves;
        public Equipment Gloves
        {
            get { return gloves; }
            private set { gloves = value; }
        }

        private Equipment boots;
        public Equipment Boots
        {
            get { return boots; }
            private set { boots = value; }
        }

        private Equipment _weapon;
        public Equipment Weapon
        {
            get { return _weapon; }
            private set { _weapon = value; }
        }

        private Equipment ring;
        public Equipment Ring
        {
            get { return ring; }
            private set { ring = value; }
        }

        /// <summary>
        /// Starts at the enum's default value until assigned; the setter raises nothing itself.
        /// </summary>
        private EquipmentUpgradeType equipmentUpgradeType;
        /// <summary>
        /// Current upgrade mode for equipment; changes are signalled through the private
        /// onCharacterEquipmentUpgradeTypeChanged event, so outside code cannot subscribe to them
        /// directly.
        /// </summary>
        public EquipmentUpgradeType EquipmentUpgradeType
        {
            get { return equipmentUpgradeType; }
            private set { equipmentUpgradeType = value; }
        }

        public int EquipmentHp
        {
            // Sums the named base attribute over the worn equipment slots via
            // getEquipmentBaseAttribute; the string key must match that helper's attribute names
            // exactly, or the property reads a wrong or zero total.
            get { return getEquipmentBaseAttribute("Hp"); }
        }
        /// <summary>
        /// Attack counterpart of EquipmentHp; the "Atk" key is passed to the same per-slot summing
        /// helper.
        /// </summary>
        public int EquipmentAtk
        {
            get { return getEquipmentBaseAttribute("Atk"); }
        }
        /// <summary>
        /// EquipmentDef, EquipmentSpeed and EquipmentMagicDef are not cached: every read calls the
        /// helper again, so each read reflects the slots as they are then.
        /// </summary>
        public int EquipmentDef
        {
            get { return getEquipmentBaseAttribute("Def"); }
        }
        public int EquipmentSpeed
        {
            get { return getEquipmentBaseAttribute("Speed"); }
        }
        public int EquipmentMagicDef
        {
            get { return getEquipmentBaseAttribute("MagicDef"); }
        }
        /// <summary>
        /// Force is read through the same helper as the stat totals, so any slot added to that
        /// helper changes this value too.
        /// </summary>
        public int EquipmentForce
        {
            get { return getEquipmentBaseAttribute("Force"); }
        }

        /// <summary>
        /// The equipment events pass the affected Equipment; OnEquipmentLevelChanged also passes an
        /// EquipmentLVRefreshType.
        /// </summary>
        public event Action<Equipment> OnEquipmentAssigned;
        public event Action<Equipment> OnEquipmentIDChanged;
        public event Action<Equipment, EquipmentLVRefreshType> OnEquipmentLevelChanged;
        public event Action OnEquipMatsChanged;
        /// <summary>
        /// Private event, reachable only from inside this partial class.
        /// </summary>
        event Action onCharacterEquipmentUpgradeTypeChanged;
        #endregion

        #region Arena

        private int ranking;
        /// <summary>
        /// Current arena rank; OnRankingChanged accompanies changes. RankingForReward is kept apart
        /// because the rank used for rewards can differ from the live rank.
        /// </summary>
        public int Ranking
        {
            get { return ranking; }
            private set { ranking = value; }
        }

        private int rankingForReward;
        public int RankingForReward
        {
            get { return rankingForReward; }
            private set { rankingForReward = value; }
        }

        /// <summary>
        /// ArenaGuard holds a Guard reference as assigned and is null until first set;
        /// OnArenaGuardChanged is the event declared for it.
        /// </summary>
        private Guard arenaGuard;
        public Guard ArenaGuard
        {
            get { return arenaGuard; }
            private set { arenaGuard = value; }
        }

        /// <summary>
        /// The block-bodied setter still only assigns and does no clamping, so a negative or
        /// overlarge count is stored as given.
        /// </summary>
        private int arenaChallengeTimes;
        public int ArenaChallengeTimes
        {
            get { return arenaChallengeTimes; }
            private set
            {
                arenaChallengeTimes = value;
            }
        }

        /// <summary>
        /// The getter returns the stored array itself, so an element a caller changes is seen by
        /// every reader without raising either event.
        /// </summary>
        private ChallengeCharacter[] arenaOpponents;
        /// <summary>
        /// Opponent list for the arena; a whole-list replacement raises OnArenaOpponentsReset, a
        /// single slot change raises OnArenaOpponentChanged with the slot index.
        /// </summary>
        public ChallengeCharacter[] ArenaOpponents
        {
            get { return arenaOpponents; }
            private set { arenaOpponents = value; }
        }

        private bool isInArenaCooling;
        public bool IsInArenaCooling
        {
            get { return isInArenaCooling; }
            private set { isInArenaCooling = value; }
        }

        private TimeSpan arenaCoolingDuration;
        /// <summary>
        /// Remaining arena cooldown; meaningful only while IsInArenaCooling is true.
        /// </summary>
        public TimeSpan ArenaCoolingDuration
        {
            get { return arenaCoolingDuration; }
            private set { arenaCoolingDuration = value; }
        }

        /// <summary>
        /// CanChallengeInArena is a stored flag set apart from IsInArenaCooling and
        /// ArenaChallengeTimes; nothing here keeps it consistent with them.
        /// </summary>
        private bool canChallengeInArena;
        public bool CanChallengeInArena
        {
            get { return canChallengeInArena; }
            private set { canChallengeInArena = value; }
        }

        /// <summary>
        /// The gem cost is stored as given and has its own event,
        /// OnArenaChallengeTimeNeedGemChanged.
        /// </summary>
        private int buyArenaChallengeTimeNeedGem;
        public int BuyArenaChallengeTimeNeedGem
        {
            get { return buyArenaChallengeTimeNeedGem; }
            private set
            {
                buyArenaChallengeTimeNeedGem = value;
            }
        }

        private bool isArenaRankRewardRecieved;
        public bool IsArenaRankRewardRecieved
        {
            get { return isArenaRankRewardRecieved; }
            private set
            {
                isArenaRankRewardRecieved = value;
            }
        }

        /// <summary>
        /// RecieveRewardDeltaTime has its own event, OnArenaRewardDeltaTimeChanged, which passes a
        /// TimeSpan to its handlers.
        /// </summary>
        private TimeSpan recieveRewardDeltaTime;
        public TimeSpan RecieveRewardDeltaTime
        {
            get { return recieveRewardDeltaTime; }
            private set
            {
                recieveRewardDeltaTime = value;
            }
        }

        private TimeSpan recieveRewardTimeForClient;
        /// <summary>
        /// Reward time kept for the client side, distinct from the server-sent delta in
        /// RecieveRewardDeltaTime.
        /// </summary>
        public TimeSpan RecieveRewardTimeForClient
        {
            get { return recieveRewardTimeForClient; }
            private set
            {
                recieveRewardTimeForClient = value;
            }
        }

        /// <summary>
        /// Starts at 0, the default for int, and changes only through assignment inside this class;
        /// OnArenaWinningStreakChanged is the event declared for it.
        /// </summary>
        private int arenaWinningStreak;
        public int ArenaWinningStreak
        {
            get
            {
                return arenaWinningStreak;
            }
            private set
            {
                arenaWinningStreak = value;
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// OnArenaReward passes two dictionaries, the first keyed by RewardType and the second by
        /// int; most other arena events pass nothing.
        /// </summary>
        public event Action OnRankingChanged;
        public event Action OnArenaGuardChanged;
        public event Action OnArenaOpponentsReset;
        public event Action<int> OnArenaOpponentChanged;
        public event Action OnArenaChallengeTimesChanged;
        public event Action OnArenaCoolingEliminated;
        public event Action OnIsInArenaCoolingChanged;
        public event Action OnIsInArenaRewardRecieveChanged;
        public event Action OnArenaCoolingDurationSet;
        public event Action OnArenaCoolingEnded;
        public event Action<Dictionary<RewardType, int>, Dictionary<int, int>> OnArenaReward;
        /// <summary>
        /// OnArenaChallengeInvalid hands its handlers a ChallengeValidation value.
        /// </summary>
        public event Action<ChallengeValidation> OnArenaChallengeInvalid;
        public event Action OnArenaChallengeTimeNeedGemChanged;
        public event Action<TimeSpan> OnArenaRewardDeltaTimeChanged;
        public event Action OnReceivedReward;
        public event Action OnArenaRankingForRewardChanged;
        public event Action OnArenaWinningStreakChanged;
        #endregion
        #region Conjure
        private int commonConjureFreeTimes;
        /// <summary>
        /// Remaining free common summons; IsCommonConjureFree and CanConjureFreely are stored
        /// flags, not derived from this count, so they must be kept in step with it when set.
        /// </summary>
        public int CommonConjureFreeTimes
        {
            get
            {
                return commonConjureFreeTimes;
            }
            private set
            {
                commonConjureFreeTimes = value;
            }
        }

        /// <summary>
        /// Common and gem summons keep separate cooling flags and durations. A flag and its
        /// duration are not tied to each other here, so a duration can be non-zero while its flag
        /// is false.
        /// </summary>
        private bool isInCommonConjureCooling;
        public bool IsInCommonConjureCooling
        {
            get
            {
                return isInCommonConjureCooling;
            }
            private set
            {
                isInCommonConjureCooling = value;
            }
        }

        private bool isInGemConjureCooling;
        public bool IsInGemConjureCooling
        {
            get
            {
                return isInGemConjureCooling;
            }
            private set
            {
                isInGemConjureCooling = value;
            }
        }

        private TimeSpan commonConjureCoolingDuration;
        public TimeSpan CommonConjureCoolingDuration
        {
            get
            {
                return commonConjureCoolingDuration;
            }
            private set
            {
                commonConjureCoolingDuration = value;
            }
        }

        private TimeSpan gemConjureCoolingDuration;
        public TimeSpan GemConjureCoolingDuration
        {
            get
            {
                return gemConjureCoolingDuration;
            }
            private set
            {
                gemConjureCoolingDuration = value;
            }
        }

        /// <summary>
        /// IsCommonConjureFree and IsGemConjureFree go with OnIsCommonConjureFreeSet and
        /// OnIsGemConjureFreeSet, which each carry a bool.
        /// </summary>
        private bool isCommonConjureFree;
        public bool IsCommonConjureFree
        {
            get
            {
                return isCommonConjureFree;
            }
            private set
            {
                isCommonConjureFree = value;
            }
        }

        private bool isGemConjureFree;
        public bool IsGemConjureFree
        {
            get
            {
                return isGemConjureFree;
            }
            private set
            {
                isGemConjureFree = value;
            }
        }

        private bool canConjureFreely;
        public bool CanConjureFreely
        {
            get
            {
                return canConjureFreely;
            }
            private set
            {
                canConjureFreely = value;
            }
        }

        /// <summary>
        /// CommonConjureTimes and GemConjureTimes are counters with their own events; their setters
        /// store any value given, including negatives.
        /// </summary>
        private int commonConjureTimes;
        public int CommonConjureTimes
        {
            get
            {
                return commonConjureTimes;
            }
            private set
            {
                commonConjureTimes = value;
            }
        }

        private int gemConjureTimes;
        public int GemConjureTimes
        {
            get
            {
                return gemConjureTimes;
            }
            private set
            {
                gemConjureTimes = value;
            }
        }

        private List<ConjureOutputBase> conjureRewardList;
        /// <summary>
        /// Items produced by the latest summon; OnTenConjureFinished hands the same type of list to
        /// listeners for a batch summon.
        /// </summary>
        public List<ConjureOutputBase> ConjureRewardList
        {
            get { return conjureRewardList; }
            private set
            {
                conjureRewardList = value;
            }
        }

        #endregion
        #region Conjure Events
        public event Action OnCommonConjureFreeTimesChanged;
        public event Action OnIsInCommonConjureCoolingChanged;
        public event Action OnIsInGemConjureCoolingChanged;
        public event Action OnCommonConjureCoolingDurationSet;
        public event Action OnGemConjureCoolingDurationSet;
        public event Action<bool> OnIsCommonConjureFreeSet;
        public event Action<bool> OnIsGemConjureFreeSet;
        /// <summary>
        /// The OnConjureOutput events carry ints only; OnTenConjureFinished carries a whole list of
        /// outputs at once.
        /// </summary>
        public event Action<int, int> OnConjureOutputSoulOfHero;
        public event Action<int, int> OnConjureOutputHero;
        public event Action<int> OnConjureOutputFaith;
        public event Action<int, int> OnConjureOutputItem;
        public event Action<int> OnConjureOutputMoney;
        public event Action<List<ConjureOutputBase>> OnTenConjureFinished;
        public event Action OnCommonConjureTimesChanged;
        public event Action OnGemConjureTimesChanged;
        #endregion

        #region Expedition
        /// <summary>
        /// MaxExpedition and MaxRewardedExpedition are stored independently; nothing here keeps
        /// MaxRewardedExpedition at or below MaxExpedition.
        /// </summary>
        private int maxExpedition;
        public int MaxExpedition
        {
            get { return maxExpedition; }
            private set
            {
                maxExpedition = value;
            }
        }

        private int maxRewardedExpedition;
        /// <summary>
        /// Highest expedition whose reward was taken; MaxExpedition is the highest reached, so the
        /// two differ while rewards are pending.
        /// </summary>
        public int MaxRewardedExpedition
        {
            get { return maxRewardedExpedition; }
            private set
            {
                maxRewardedExpedition = value;
            }
        }

        /// <summary>
        /// CanStartExpedition and CanHarvestExpeditionReward are stored flags, not derived from the
        /// step or reward fields.
        /// </summary>
        private bool canStartExpedition;
        public bool CanStartExpedition
        {
            get { return canStartExpedition; }
            private set
            {
                canStartExpedition = value;
            }
        }

        private bool canHarvestExpeditionReward;
        public bool CanHarvestExpeditionReward
        {
            get { return canHarvestExpeditionReward; }
            private set
            {
                canHarvestExpeditionReward = value;
            }
        }

        private int currentExpedition;
        public int CurrentExpedition
        {
            get { return currentExpedition; }
            private set
            {
                currentExpedition = value;
            }
        }

        /// <summary>
        /// CurrentExpeditionMap is a string reference, so it is null until first assigned.
        /// </summary>
        private string currentExpeditionMap;
        public string CurrentExpeditionMap
        {
            get { return currentExpeditionMap; }
            private set
            {
                currentExpeditionMap = value;
            }
        }

        /// <summary>
        /// CurrentExpeditionStep and MaxRewardedExpeditionStep are plain ints, and their setters do
        /// no range check.
        /// </summary>
        private int currentExpeditionStep;
        public int CurrentExpeditionStep
        {
            get { return currentExpeditionStep; }
            private set
            {
                currentExpeditionStep = value;
            }
        }

        private int maxRewardedExpeditionStep;
        public int MaxRewardedExpeditionStep
        {
            get { return maxRewardedExpeditionStep; }
            private set
            {
                maxRewardedExpeditionStep = value;
            }
        }

        private int[] occupiedExpeditionSteps;
        /// <summary>
        /// Step indices already occupied on the current expedition map; may be null before data
        /// arrives. OnOccupiedExpeditionStepsChanged signals replacement.
        /// </summary>
        public int[] OccupiedExpeditionSteps
        {
            get { return occupiedExpeditionSteps; }
            private set
            {
                occupiedExpeditionSteps = value;
            }
        }

        #endregion
        #region Expedition Events
        public event Action OnExpeditionUnlocked;
        public event Action<int, int> OnExpeditionStepBonus;
        public event Action<int> OnExpeditionBonus;
        public event Action OnExpeditionUpdated;
        public event Action OnCurrentExpeditionChanged;
        public event Action OnMaxRewardedExpeditionChanged;
        public event Action OnOccupiedExpeditionStepsChanged;
        #endregion
        #region TrialSite

        /// <summary>
        /// ChallengeTimes is separate from ArenaChallengeTimes and has its own event,
        /// OnChallengeTimesChanged.
        /// </summary>
        private int challengeTimes;
        public int ChallengeTimes
        {
            get { return challengeTimes; }
            private set
            {
                challengeTimes = value;
            }
        }

        /// <summary>
        /// ChallengeOpponents and ChallengeOpponentUIDs are separate arrays; nothing here keeps
        /// their lengths or order in step.
        /// </summary>
        private ChallengeCharacter[] challengeOpponents;
        public ChallengeCharacter[] ChallengeOpponents
        {
            get { return challengeOpponents; }
            private set { challengeOpponents = value; }
        }

        private string[] challengeOpponentUIDs;
        /// <summary>
        /// UIDs of the trial site opponents; DefeatedChallengeOpponentUIDs lists those beaten, and
        /// OnChallengeSucceeded passes the UID of each new win.
        /// </summary>
        public string[] ChallengeOpponentUIDs
        {
            get { return challengeOpponentUIDs; }
            private set { challengeOpponentUIDs = value; }
        }

        /// <summary>
        /// DefeatedChallengeOpponentUIDs is null until assigned, so code testing membership needs a
        /// null check first.
        /// </summary>
        private string[] defeatedChallengeOpponentUIDs;
        public string[] DefeatedChallengeOpponentUIDs
        {
            get { return defeatedChallengeOpponentUIDs; }
            private set { defeatedChallengeOpponentUIDs = value; }
        }

        private bool isInChallengeCooling;
        public bool IsInChallengeCooling
        {
            get { return isInChallengeCooling; }
            private set { isInChallengeCooling = value; }
        }

        /// <summary>
        /// Like the arena cooldown, ChallengeCoolingDuration is only a stored TimeSpan; nothing
        /// here counts it down.
        /// </summary>
        private TimeSpan challengeCoolingDuration;
        public TimeSpan ChallengeCoolingDuration
        {
            get { return challengeCoolingDuration; }
            private set { challengeCoolingDuration = value; }
        }

        private bool canChallengeInTrialSite;
        public bool CanChallengeInTrialSite
        {
            get { return canChallengeInTrialSite; }
            private set { canChallengeInTrialSite = value; }
        }

        private bool canChallenge;
        /// <summary>
        /// Stored separately from CanChallengeInTrialSite; both are plain flags with no shared
        /// derivation here.
        /// </summary>
        public bool CanChallenge
        {
            get { return canChallenge; }
            private set { canChallenge = value; }
        }

        private TimeSpan trialSiteChallengeRecoverDuration;
        public TimeSpan TrialSiteChallengeRecoverDuration
        {
            get { return trialSiteChallengeRecoverDuration; }
            private set
            {
                trialSiteChallengeRecoverDuration = value;
            }
        }
        #endregion
        #region TrialSite Events
        public event Action OnChallengeTimesChanged;
        public event Action OnChallengeCoolingEliminated;
        public event Action OnIsInChallengeCoolingChanged;
        public event Action OnChallengeCoolingDurationSet;
        public event Action OnChallengeOpponentsReset;
        public event Action<int> OnChallengeOpponentChanged;
        public event Action OnShouldRefreshChallengeOpponents;
        public event Action<string> OnChallengeSucceeded;
        public event Action<Dictionary<RewardType, int>, Dictionary<int, int>> OnChallengeReward;
        public event Action OnTrialSiteChallengeTimesDurationSet;
        #endregion
        #region Goddess

        private List<Goddess> _goddesses;
        /// <summary>
        /// Goddess companions owned by the character; updates to a single entry are announced with
        /// OnGoddessInfoUpdated carrying that goddess.
        /// </summary>
        public List<Goddess> Goddesses
        {
            // The getter returns the list itself, so a caller that adds or removes entries changes
            // the list that every reader sees, with no event raised.
            get { return _goddesses; }
            private set
            {
                _goddesses = value;
            }
        }

        private bool canUpgradedOrRecruited;
        /// <summary>
        /// Summary flag kept alongside the recruit, level and quality flags; it is not computed
        /// from them here.
        /// </summary>
        public bool CanUpgradedOrRecruited
        {
            get { return canUpgradedOrRecruited; }
            private set
            {
                canUpgradedOrRecruited = value;
            }
        }

        /// <summary>
        /// CanRecruiteGoddess, CanUpgradedGoddess and CanUpgradedGoddessQualityLv are each set on
        /// their own; assigning one does not change the others.
        /// </summary>
        private bool canRecruiteGoddess;
        public bool CanRecruiteGoddess
        {
            get { return canRecruiteGoddess; }
            private set
            {
                canRecruiteGoddess = value;
            }
        }

        private bool canUpgradedGoddess;
        public bool CanUpgradedGoddess
        {
            get { return canUpgradedGoddess; }
            private set
            {
                canUpgradedGoddess = value;
            }
        }

        private bool canUpgradedGoddessQualityLv;
        public bool CanUpgradedGoddessQualityLv
        {
            get { return canUpgradedGoddessQualityLv; }
            private set
            {
                canUpgradedGoddessQualityLv = value;
            }
        }
        #endregion
        #region Goddess Events
        public event Action<Goddess> OnGoddessInfoUpdated;
        /// <summary>
        /// OnGoddessBeActivated carries an int, while the other two goddess events carry a Goddess.
        /// </summary>
        public event Action<int> OnGoddessBeActivated;
        public event Action<Goddess> OnGoddessQualityLvUpgraded;
        #endregion

        #region Task

        /// <summary>
        /// CurrentMainlineTask and CurrentStoryTask are separate ints beside the single
        /// IsTaskCompleted flag; OnTaskDataChanged is the only task event declared.
        /// </summary>
        private int currentMainlineTask;
        public int CurrentMainlineTask
        {
            get
            {
                return currentMainlineTask;
            }
            private set
            {
                currentMainlineTask = value;
            }
        }

        private bool isTaskCompleted;
        public bool IsTaskCompleted
        {
            get
            {
                return isTaskCompleted;
            }
            private set
            {
                isTaskCompleted = value;
            }
        }

        private int currentStoryTask;
        public int CurrentStoryTask
        {
            get { return currentStoryTask; }
            private set { currentStoryTask = value; }
        }
        #endregion
        #region Task Events
        public event Action OnTaskDataChanged;
        #endregion
        #region Divinity
        private int divinityTemplate;
        /// <summary>
        /// Template id for divinity; the individual Divinity stat bonuses below are stored values
        /// rather than computed from it.
        /// </summary>
        public int DivinityTemplate
        {
            get { return divinityTemplate; }
            private set { divinityTemplate = value; }
        }

        /// <summary>
        /// Divinity is the one divinity value that another member reads: DivinityForce passes it to
        /// Formulas on each access.
        /// </summary>
        private int divinity;
        public int Divinity
        {
            get { return divinity; }
            private set { divinity = value; }
        }

        private int divinityAtk;
        public int DivinityAtk
        {
            get { return divinityAtk; }
            private set { divinityAtk = value; }
        }

        private int divinityDef;
        public int DivinityDef
        {
            get { return divinityDef; }
            private set { divinityDef = value; }
        }

        private int divinityHp;
        public int DivinityHp
        {
            get { return divinityHp; }
            private set { divinityHp = value; }
        }

        private int divinitySpeed;
        public int DivinitySpeed
        {
            get { return divinitySpeed; }
            private set { divinitySpeed = value; }
        }

        private int divinityMagicDef;
        public int DivinityMagicDef
        {
            get { return divinityMagicDef; }
            private set { divinityMagicDef = value; }
        }

        private int divinityCriticalHit;
        public int DivinityCriticalHit
        {
            get { return divinityCriticalHit; }
            private set { divinityCriticalHit = value; }
        }

        private int divinityDodge;
        public int DivinityDodge
        {
            get { return divinityDodge; }
            private set { divinityDodge = value; }
        }

        private int divinityBlock;
        public int DivinityBlock
        {
            get { return divinityBlock; }
            private set { divinityBlock = value; }
        }

        private int divinityHitBack;
        public int DivinityHitBack
        {
            get { return divinityHitBack; }
            private set { divinityHitBack = value; }
        }

        /// <summary>
        /// Abilities is null until assigned, and the getter hands out the array itself.
        /// </summary>
        private string[] abilities;
        public string[] Abilities
        {
            get { return abilities; }
            private set { abilities = value; }
        }

        /// <summary>
        /// CriticalHit, Dodge, HitBack and Block are stored apart from their Divinity-prefixed
        /// counterparts; no total of the two is formed here.
        /// </summary>
        private int criticalHit;
        public int CriticalHit
        {
            get { return criticalHit; }
            private set { criticalHit = value; }
        }

        private int dodge;
        public int Dodge
        {
            get { return dodge; }
            private set { dodge = value; }
        }

        private int hitBack;
        public int HitBack
        {
            get { return hitBack; }
            private set { hitBack = value; }
        }

        private int block;
        public int Block
        {
            get { return block; }
            private set { block = value; }
        }

        /// <summary>
        /// CriticalHitDamage is a float, unlike the int stats around it.
        /// </summary>
        private float criticalHitDamage;
        public float CriticalHitDamage
        {
            get { return criticalHitDamage; }
            private set { criticalHitDamage = value; }
        }

        private int divinityRage;
        public int DivinityRage
        {
            get { return divinityRage; }
            private set { divinityRage = value; }
        }

        public int DivinityForce
        {
            // Computed on every read from the current Divinity value rather than stored, so it
            // tracks Divinity with no event of its own; listeners should re-read it after
            // OnDivinityChanged or OnDivinitySet.
            get { return Formulas.CalcDivinityForce(Divinity); }
        }


        /// <summary>
        /// CanUpgradeDivinity is a stored flag, not worked out from Divinity or DivinityTemplate.
        /// </summary>
        private bool _canUpgradeDivinity;
        public bool CanUpgradeDivinity
        {
            get { return _canUpgradeDivinity; }
            private set
            {
                _canUpgradeDivinity = value;
            }
        }
        #endregion
        #region Divinity Events
        public event Action OnDivinityChanged;
        public event Action OnDivinitySet;
        #endregion
        #region Honor

        /// <summary>
        /// HonorLv is read on every access by HonorHp, HonorAtk, HonorDef, HonorMagicDef and
        /// HonorForce; Honor is a separate value with its own event.
        /// </summary>
        private int honorLv;
        public int HonorLv
        {
            get { return honorLv; }
            private set { honorLv = value; }
        }

        private int honor;
        public int Honor
        {
            get { return honor; }
            private set { honor = value; }
        }

        private bool canTakeHonorReward;
        public bool CanTakeHonorReward
        {
            get { return canTakeHonorReward; }
            private set { canTakeHonorReward = value; }
        }

        /// <summary>
        /// Honor stat bonuses are derived from HonorLv through Formulas on each read; only
        /// HonorSpeed is stored separately and must be set explicitly.
        /// </summary>
        public int HonorHp
        {
            get { return Formulas.CalcHonorLvUpgradeHp(HonorLv); }
        }

        public int HonorAtk
        {
            get { return Formulas.CalcHonorLvUpgradeAttack(HonorLv); }
        }

        public int HonorDef
        {
            get { return Formulas.CalcHonorLvUpgradeDefense(HonorLv); }
        }

        private int honorSpeed;
        /// <summary>
        /// Unlike the other honor stats this one is a stored field, so it does not follow HonorLv
        /// automatically and is only as current as its last assignment.
        /// </summary>
        public int HonorSpeed
        {
            get { return honorSpeed; }
            private set
            {
                honorSpeed = value;
            }
        }

        /// <summary>
        /// Magic defence reuses the defence formula, so HonorMagicDef always equals HonorDef for
        /// the same HonorLv.
        /// </summary>
        public int HonorMagicDef
        {
            get { return Formulas.CalcHonorLvUpgradeDefense(HonorLv); }
        }

        public int HonorForce
        {
            // Force from honor is the honor level itself, one point per level: HonorLv 12 gives
            // HonorForce 12.
            get { return HonorLv; }
        }

        private bool canUpgradeHonor;
        public bool CanUpgradeHonor
        {
            get { return canUpgradeHonor; }
            private set
            {
                canUpgradeHonor = value;
            }
        }
        #endregion
        #region Honor Events
        /// <summary>
        /// The honor stats computed on read have no events of their own; listeners can re-read them
        /// when OnHonorLevelChanged fires.
        /// </summary>
        public event Action OnHonorLevelChanged;
        public event Action OnHonorChanged;
        public event Action OnCanTakeHonorRewardChanged;
        #endregion
        #region Galaxy 银河系

        /// <summary>
        /// GalaxyLevel and the Galaxy stat values are all stored; OnGalaxyLevelChanged is the only
        /// galaxy event declared, so the stats change with no event of their own.
        /// </summary>
        private int galaxyLevel;
        public int GalaxyLevel
        {
            get { return galaxyLevel; }
            private set { galaxyLevel = value; }
        }

        private int galaxyAtk;
        public int GalaxyAtk
        {
            get { return galaxyAtk; }
            private set { galaxyAtk = value; }
        }

        private int galaxyDef;
        public int GalaxyDef
        {
            get { return galaxyDef; }
            private set { galaxyDef = value; }
        }

        private int galaxyHp;
        public int GalaxyHp
        {
            get { return galaxyHp; }
            private set { galaxyHp = value; }
        }

        private int galaxySpeed;
        public int GalaxySpeed
        {
            get { return galaxySpeed; }
            private set { galaxySpeed = value; }
        }

        private int galaxyMagicDef;
        public int GalaxyMagicDef
        {
            get { return galaxyMagicDef; }
            private set { galaxyMagicDef = value; }
        }

        private bool canUpgradeGalaxy;
        public bool CanUpgradeGalaxy
        {
            get { return canUpgradeGalaxy; }
            private set
            {
                canUpgradeGalaxy = value;
            }
        }
        #endregion
        #region Galaxy Events
        public event Action OnGalaxyLevelChanged;
        #endregion

        #region Exchange

        private int gem;
        /// <summary>
        /// Gem balance used by the exchange costs below; a CostGem value above Gem means the
        /// exchange cannot be paid.
        /// </summary>
        public int Gem
        {
            get { return gem; }
            private set { gem = value; }
        }

        /// <summary>
        /// Each exchange has a gem cost, an amount gained and a remaining count; the money set and
        /// the StrengthOfFaith set are stored separately and set independently.
        /// </summary>
        private int exchangeMoneyCostGem;
        public int ExchangeMoneyCostGem
        {
            get { return exchangeMoneyCostGem; }
            private set { exchangeMoneyCostGem = value; }
        }

        private int exchangeMoneyGained;
        public int ExchangeMoneyGained
        {
            get { return exchangeMoneyGained; }
            private set { exchangeMoneyGained = value; }
        }

        private int exchangeMoneyRemainTimes;
        /// <summary>
        /// Remaining exchange uses; CanExchange and CanExchangeMoneyFree are stored flags and are
        /// not derived from these counts here.
        /// </summary>
        public int ExchangeMoneyRemainTimes
        {
            get { return exchangeMoneyRemainTimes; }
            private set
            {
                exchangeMoneyRemainTimes = value;
            }
        }

        private int exchangeStrengthOfFaithCostGem;
        public int ExchangeStrengthOfFaithCostGem
        {
            get { return exchangeStrengthOfFaithCostGem; }
            private set { exchangeStrengthOfFaithCostGem = value; }
        }

        private int exchangeStrengthOfFaithGained;
        public int ExchangeStrengthOfFaithGained
        {
            get { return exchangeStrengthOfFaithGained; }
            private set { exchangeStrengthOfFaithGained = value; }
        }

        private int exchangeStrengthOfFaithRemainTimes;
        public int ExchangeStrengthOfFaithRemainTimes
        {
            get { return exchangeStrengthOfFaithRemainTimes; }
            private set
            {
                exchangeStrengthOfFaithRemainTimes = value;
            }
        }

        /// <summary>
        /// CanExchange is one stored flag kept beside the two sets of counts, not computed from
        /// them.
        /// </summary>
        private bool canExchange;
        public bool CanExchange
        {
            get { return canExchange; }
            private set
            {
                canExchange = value;
            }
        }

        private bool canExchangeMoneyFree;
        public bool CanExchangeMoneyFree
        {
            get { return canExchangeMoneyFree; }
            private set { canExchangeMoneyFree = value; }
        }


        #endregion
        #region Exchange Events
        public event Action<int> OnExchangeStrengOfFaithSucceed;
        public event Action OnExchangeInfoUpdated;
        public event Action<int> OnItemExchangeSucceed;
        #endregion
        #region DemonSoul

        /// <summary>
        /// BlueDemonSoul is a plain count whose setter stores any value given.
        /// </summary>
        private int blueDemonSoul;
        public int BlueDemonSoul
        {
            get
            {
                return blueDemonSoul;
            }
            private set
            {
                blueDemonSoul = value;
            }
        }

        private DemonSoulNode[] _demonSoulNodes;
        /// <summary>
        /// Demon soul nodes; may be null before data arrives. HasDemonSoulProgress is a separate
        /// stored flag.
        /// </summary>
        public DemonSoulNode[] DemonSoulNodes
        {
            // The getter returns the stored array itself, so changes a caller makes to its
            // elements are seen by every reader.
            get { return _demonSoulNodes; }
            private set
            {
                _demonSoulNodes = value;
            }
        }

        private bool hasDemonSoulProgress;
        public bool HasDemonSoulProgress
        {
            get { return hasDemonSoulProgress; }
            private set
            {
                hasDemonSoulProgress = value;
            }
        }

        /// <summary>
        /// SelectBlueDemonSoulFreeTimes and GrowDemonSoulRandomlyFreeTimes are stored counts;
        /// CanSelectDemonSoulFreely is kept apart from them and is not derived.
        /// </summary>
        private int selectBlueDemonSoulFreeTimes;
        public int SelectBlueDemonSoulFreeTimes
        {
            get
            {
                return selectBlueDemonSoulFreeTimes;
            }
            private set
            {
                selectBlueDemonSoulFreeTimes = value;
            }
        }

        private int growDemonSoulRandomlyFreeTimes;
        public int GrowDemonSoulRandomlyFreeTimes
        {
            get
            {
                return growDemonSoulRandomlyFreeTimes;
            }
            private set
            {
                growDemonSoulRandomlyFreeTimes = value;
            }
        }

        private bool canSelectDemonSoulFreely;
        public bool CanSelectDemonSoulFreely
        {
            get { return canSelectDemonSoulFreely; }
            private set
            {
                canSelectDemonSoulFreely = value;
            }
        }

        /// <summary>
        /// DemonSoulTimes is stored as assigned; nothing here raises it when
        /// DemonSoulTimesRecoveringDuration elapses.
        /// </summary>
        private int demonSoulTimes;
        public int DemonSoulTimes
        {
            get { return demonSoulTimes; }
            private set
            {
                demonSoulTimes = value;
            }
        }

        private TimeSpan demonSoulTimesRecoveringDuration;
        /// <summary>
        /// Time until DemonSoulTimes next recovers a use.
        /// </summary>
        public TimeSpan DemonSoulTimesRecoveringDuration
        {
            // Like every TimeSpan field here, this one is TimeSpan.Zero until assigned.
            get { return demonSoulTimesRecoveringDuration; }
            private set
            {
                demonSoulTimesRecoveringDuration = value;
            }
        }
        #endregion
    }
}
