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
        /// Whether the step reward of the current task has already been taken; only this class can
        /// change it.
        /// </summary>
        public bool IsStepRewardTakenForTask
        {
            get
            {
                return pq;
            }
            private set
            {
                pq = value;
            }
        }

        #region Mission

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

        /// <summary>
        /// Each worn slot may be null when nothing is equipped there; readers should check before
        /// use. Assignments happen inside this class and are announced through OnEquipmentAssigned.
        /// </summary>
        public Equipment Armour
        {
            get { return pr; }
            private set { pr = value; }
        }

        public Equipment Helmet
        {
            get { return ps; }
            private set { ps = value; }
        }

        public Equipment Gloves
        {
            get { return pt; }
            private set { pt = value; }
        }

        public Equipment Boots
        {
            get { return pu; }
            private set { pu = value; }
        }

        public Equipment Weapon
        {
            get { return pv; }
            private set { pv = value; }
        }

        public Equipment Ring
        {
            get { return pw; }
            private set { pw = value; }
        }

        /// <summary>
        /// Current upgrade mode for equipment; changes are signalled through the private
        /// onCharacterEquipmentUpgradeTypeChanged event, so outside code cannot subscribe to them
        /// directly.
        /// </summary>
        public EquipmentUpgradeType EquipmentUpgradeType
        {
            get { return px; }
            private set { px = value; }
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

        /// <summary>
        /// Current arena rank; OnRankingChanged accompanies changes. RankingForReward is kept apart
        /// because the rank used for rewards can differ from the live rank.
        /// </summary>
        public int Ranking
        {
            get { return py; }
            private set { py = value; }
        }

        public int RankingForReward
        {
            get { return pz; }
            private set { pz = value; }
        }

        public Guard ArenaGuard
        {
            get { return qa; }
            private set { qa = value; }
        }

        public int ArenaChallengeTimes
        {
            get { return qb; }
            private set
            {
                qb = value;
            }
        }

        /// <summary>
        /// Opponent list for the arena; a whole-list replacement raises OnArenaOpponentsReset, a
        /// single slot change raises OnArenaOpponentChanged with the slot index.
        /// </summary>
        public ChallengeCharacter[] ArenaOpponents
        {
            get { return qc; }
            private set { qc = value; }
        }

        public bool IsInArenaCooling
        {
            get { return qd; }
            private set { qd = value; }
        }

        /// <summary>
        /// Remaining arena cooldown; meaningful only while IsInArenaCooling is true.
        /// </summary>
        public TimeSpan ArenaCoolingDuration
        {
            get { return qe; }
            private set { qe = value; }
        }

        public bool CanChallengeInArena
        {
            get { return qf; }
            private set { qf = value; }
        }

        public int BuyArenaChallengeTimeNeedGem
        {
            get { return qg; }
            private set
            {
                qg = value;
            }
        }

        public bool IsArenaRankRewardRecieved
        {
            get { return qh; }
            private set
            {
                qh = value;
            }
        }

        public TimeSpan RecieveRewardDeltaTime
        {
            get { return qi; }
            private set
            {
                qi = value;
            }
        }

        /// <summary>
        /// Reward time kept for the client side, distinct from the server-sent delta in
        /// RecieveRewardDeltaTime.
        /// </summary>
        public TimeSpan RecieveRewardTimeForClient
        {
            get { return qj; }
            private set
            {
                qj = value;
            }
        }

        public int ArenaWinningStreak
        {
            get
            {
                return qk;
            }
            private set
            {
                qk = value;
            }
        }
        #endregion
        #region Events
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
        public event Action<ChallengeValidation> OnArenaChallengeInvalid;
        public event Action OnArenaChallengeTimeNeedGemChanged;
        public event Action<TimeSpan> OnArenaRewardDeltaTimeChanged;
        public event Action OnReceivedReward;
        public event Action OnArenaRankingForRewardChanged;
        public event Action OnArenaWinningStreakChanged;
        #endregion
        #region Conjure
        /// <summary>
        /// Remaining free common summons; IsCommonConjureFree and CanConjureFreely are stored
        /// flags, not derived from this count, so they must be kept in step with it when set.
        /// </summary>
        public int CommonConjureFreeTimes
        {
            get
            {
                return ql;
            }
            private set
            {
                ql = value;
            }
        }

        public bool IsInCommonConjureCooling
        {
            get
            {
                return qm;
            }
            private set
            {
                qm = value;
            }
        }

        public bool IsInGemConjureCooling
        {
            get
            {
                return qn;
            }
            private set
            {
                qn = value;
            }
        }

        public TimeSpan CommonConjureCoolingDuration
        {
            get
            {
                return qo;
            }
            private set
            {
                qo = value;
            }
        }

        public TimeSpan GemConjureCoolingDuration
        {
            get
            {
                return qp;
            }
            private set
            {
                qp = value;
            }
        }

        public bool IsCommonConjureFree
        {
            get
            {
                return qq;
            }
            private set
            {
                qq = value;
            }
        }

        public bool IsGemConjureFree
        {
            get
            {
                return qr;
            }
            private set
            {
                qr = value;
            }
        }

        public bool CanConjureFreely
        {
            get
            {
                return qs;
            }
            private set
            {
                qs = value;
            }
        }

        public int CommonConjureTimes
        {
            get
            {
                return qt;
            }
            private set
            {
                qt = value;
            }
        }

        public int GemConjureTimes
        {
            get
            {
                return qu;
            }
            private set
            {
                qu = value;
            }
        }

        /// <summary>
        /// Items produced by the latest summon; OnTenConjureFinished hands the same type of list to
        /// listeners for a batch summon.
        /// </summary>
        public List<ConjureOutputBase> ConjureRewardList
        {
            get { return qv; }
            private set
            {
                qv = value;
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
        public int MaxExpedition
        {
            get { return qw; }
            private set
            {
                qw = value;
            }
        }

        /// <summary>
        /// Highest expedition whose reward was taken; MaxExpedition is the highest reached, so the
        /// two differ while rewards are pending.
        /// </summary>
        public int MaxRewardedExpedition
        {
            get { return qx; }
            private set
            {
                qx = value;
            }
        }

        public bool CanStartExpedition
        {
            get { return qy; }
            private set
            {
                qy = value;
            }
        }

        public bool CanHarvestExpeditionReward
        {
            get { return qz; }
            private set
            {
                qz = value;
            }
        }

        public int CurrentExpedition
        {
            get { return ra; }
            private set
            {
                ra = value;
            }
        }

        public string CurrentExpeditionMap
        {
            get { return rb; }
            private set
            {
                rb = value;
            }
        }

        public int CurrentExpeditionStep
        {
            get { return rc; }
            private set
            {
                rc = value;
            }
        }

        public int MaxRewardedExpeditionStep
        {
            get { return rd; }
            private set
            {
                rd = value;
            }
        }

        /// <summary>
        /// Step indices already occupied on the current expedition map; may be null before data
        /// arrives. OnOccupiedExpeditionStepsChanged signals replacement.
        /// </summary>
        public int[] OccupiedExpeditionSteps
        {
            get { return re; }
            private set
            {
                re = value;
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

        public int ChallengeTimes
        {
            get { return rf; }
            private set
            {
                rf = value;
            }
        }

        public ChallengeCharacter[] ChallengeOpponents
        {
            get { return rg; }
            private set { rg = value; }
        }

        /// <summary>
        /// UIDs of the trial site opponents; DefeatedChallengeOpponentUIDs lists those beaten, and
        /// OnChallengeSucceeded passes the UID of each new win.
        /// </summary>
        public string[] ChallengeOpponentUIDs
        {
            get { return rh; }
            private set { rh = value; }
        }

        public string[] DefeatedChallengeOpponentUIDs
        {
            get { return ri; }
            private set { ri = value; }
        }

        public bool IsInChallengeCooling
        {
            get { return rj; }
            private set { rj = value; }
        }

        public TimeSpan ChallengeCoolingDuration
        {
            get { return rk; }
            private set { rk = value; }
        }

        public bool CanChallengeInTrialSite
        {
            get { return rl; }
            private set { rl = value; }
        }

        /// <summary>
        /// Stored separately from CanChallengeInTrialSite; both are plain flags with no shared
        /// derivation here.
        /// </summary>
        public bool CanChallenge
        {
            get { return rm; }
            private set { rm = value; }
        }

        public TimeSpan TrialSiteChallengeRecoverDuration
        {
            get { return rn; }
            private set
            {
                rn = value;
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

        /// <summary>
        /// Goddess companions owned by the character; updates to a single entry are announced with
        /// OnGoddessInfoUpdated carrying that goddess.
        /// </summary>
        public List<Goddess> Goddesses
        {
            get { return ro; }
            private set
            {
                ro = value;
            }
        }

        /// <summary>
        /// Summary flag kept alongside the recruit, level and quality flags; it is not computed
        /// from them here.
        /// </summary>
        public bool CanUpgradedOrRecruited
        {
            get { return rp; }
            private set
            {
                rp = value;
            }
        }

        public bool CanRecruiteGoddess
        {
            get { return rq; }
            private set
            {
                rq = value;
            }
        }

        public bool CanUpgradedGoddess
        {
            get { return rr; }
            private set
            {
                rr = value;
            }
        }

        public bool CanUpgradedGoddessQualityLv
        {
            get { return rs; }
            private set
            {
                rs = value;
            }
        }
        #endregion
        #region Goddess Events
        public event Action<Goddess> OnGoddessInfoUpdated;
        public event Action<int> OnGoddessBeActivated;
        public event Action<Goddess> OnGoddessQualityLvUpgraded;
        #endregion

        #region Task

        public int CurrentMainlineTask
        {
            get
            {
                return rt;
            }
            private set
            {
                rt = value;
            }
        }

        public bool IsTaskCompleted
        {
            get
            {
                return ru;
            }
            private set
            {
                ru = value;
            }
        }

        public int CurrentStoryTask
        {
            get { return rv; }
            private set { rv = value; }
        }
        #endregion
        #region Task Events
        public event Action OnTaskDataChanged;
        #endregion
        #region Divinity
        /// <summary>
        /// Template id for divinity; the individual Divinity stat bonuses below are stored values
        /// rather than computed from it.
        /// </summary>
        public int DivinityTemplate
        {
            get { return rw; }
            private set { rw = value; }
        }

        public int Divinity
        {
            get { return rx; }
            private set { rx = value; }
        }

        public int DivinityAtk
        {
            get { return ry; }
            private set { ry = value; }
        }

        public int DivinityDef
        {
            get { return rz; }
            private set { rz = value; }
        }

        public int DivinityHp
        {
            get { return sa; }
            private set { sa = value; }
        }

        public int DivinitySpeed
        {
            get { return sb; }
            private set { sb = value; }
        }

        public int DivinityMagicDef
        {
            get { return sc; }
            private set { sc = value; }
        }

        public int DivinityCriticalHit
        {
            get { return sd; }
            private set { sd = value; }
        }

        public int DivinityDodge
        {
            get { return se; }
            private set { se = value; }
        }

        public int DivinityBlock
        {
            get { return sf; }
            private set { sf = value; }
        }

        public int DivinityHitBack
        {
            get { return sg; }
            private set { sg = value; }
        }

        public string[] Abilities
        {
            get { return sh; }
            private set { sh = value; }
        }

        public int CriticalHit
        {
            get { return si; }
            private set { si = value; }
        }

        public int Dodge
        {
            get { return sj; }
            private set { sj = value; }
        }

        public int HitBack
        {
            get { return sk; }
            private set { sk = value; }
        }

        public int Block
        {
            get { return sl; }
            private set { sl = value; }
        }

        public float CriticalHitDamage
        {
            get { return sm; }
            private set { sm = value; }
        }

        public int DivinityRage
        {
            get { return sn; }
            private set { sn = value; }
        }

        public int DivinityForce
        {
            // Computed on every read from the current Divinity value rather than stored, so it
            // tracks Divinity with no event of its own; listeners should re-read it after
            // OnDivinityChanged or OnDivinitySet.
            get { return Formulas.CalcDivinityForce(Divinity); }
        }


        public bool CanUpgradeDivinity
        {
            get { return so; }
            private set
            {
                so = value;
            }
        }
        #endregion
        #region Divinity Events
        public event Action OnDivinityChanged;
        public event Action OnDivinitySet;
        #endregion
        #region Honor

        public int HonorLv
        {
            get { return sp; }
            private set { sp = value; }
        }

        public int Honor
        {
            get { return sq; }
            private set { sq = value; }
        }

        public bool CanTakeHonorReward
        {
            get { return sr; }
            private set { sr = value; }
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

        /// <summary>
        /// Unlike the other honor stats this one is a stored field, so it does not follow HonorLv
        /// automatically and is only as current as its last assignment.
        /// </summary>
        public int HonorSpeed
        {
            get { return ss; }
            private set
            {
                ss = value;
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

        public bool CanUpgradeHonor
        {
            get { return st; }
            private set
            {
                st = value;
            }
        }
        #endregion
        #region Honor Events
        public event Action OnHonorLevelChanged;
        public event Action OnHonorChanged;
        public event Action OnCanTakeHonorRewardChanged;
        #endregion
        #region Galaxy 银河系

        public int GalaxyLevel
        {
            get { return su; }
            private set { su = value; }
        }

        public int GalaxyAtk
        {
            get { return sv; }
            private set { sv = value; }
        }

        public int GalaxyDef
        {
            get { return sw; }
            private set { sw = value; }
        }

        public int GalaxyHp
        {
            get { return sx; }
            private set { sx = value; }
        }

        public int GalaxySpeed
        {
            get { return sy; }
            private set { sy = value; }
        }

        public int GalaxyMagicDef
        {
            get { return sz; }
            private set { sz = value; }
        }

        public bool CanUpgradeGalaxy
        {
            get { return ta; }
            private set
            {
                ta = value;
            }
        }
        #endregion
        #region Galaxy Events
        public event Action OnGalaxyLevelChanged;
        #endregion

        #region Exchange

        /// <summary>
        /// Gem balance used by the exchange costs below; a CostGem value above Gem means the
        /// exchange cannot be paid.
        /// </summary>
        public int Gem
        {
            get { return tb; }
            private set { tb = value; }
        }

        public int ExchangeMoneyCostGem
        {
            get { return tc; }
            private set { tc = value; }
        }

        public int ExchangeMoneyGained
        {
            get { return td; }
            private set { td = value; }
        }

        /// <summary>
        /// Remaining exchange uses; CanExchange and CanExchangeMoneyFree are stored flags and are
        /// not derived from these counts here.
        /// </summary>
        public int ExchangeMoneyRemainTimes
        {
            get { return te; }
            private set
            {
                te = value;
            }
        }

        public int ExchangeStrengthOfFaithCostGem
        {
            get { return tf; }
            private set { tf = value; }
        }

        public int ExchangeStrengthOfFaithGained
        {
            get { return tg; }
            private set { tg = value; }
        }

        public int ExchangeStrengthOfFaithRemainTimes
        {
            get { return th; }
            private set
            {
                th = value;
            }
        }

        public bool CanExchange
        {
            get { return ti; }
            private set
            {
                ti = value;
            }
        }

        public bool CanExchangeMoneyFree
        {
            get { return tj; }
            private set { tj = value; }
        }


        #endregion
        #region Exchange Events
        public event Action<int> OnExchangeStrengOfFaithSucceed;
        public event Action OnExchangeInfoUpdated;
        public event Action<int> OnItemExchangeSucceed;
        #endregion
        #region DemonSoul

        public int BlueDemonSoul
        {
            get
            {
                return tk;
            }
            private set
            {
                tk = value;
            }
        }

        /// <summary>
        /// Demon soul nodes; may be null before data arrives. HasDemonSoulProgress is a separate
        /// stored flag.
        /// </summary>
        public DemonSoulNode[] DemonSoulNodes
        {
            get { return tl; }
            private set
            {
                tl = value;
            }
        }

        public bool HasDemonSoulProgress
        {
            get { return tm; }
            private set
            {
                tm = value;
            }
        }

        public int SelectBlueDemonSoulFreeTimes
        {
            get
            {
                return tn;
            }
            private set
            {
                tn = value;
            }
        }

        public int GrowDemonSoulRandomlyFreeTimes
        {
            get
            {
                return to;
            }
            private set
            {
                to = value;
            }
        }

        public bool CanSelectDemonSoulFreely
        {
            get { return tp; }
            private set
            {
                tp = value;
            }
        }

        public int DemonSoulTimes
        {
            get { return tq; }
            private set
            {
                tq = value;
            }
        }

        /// <summary>
        /// Time until DemonSoulTimes next recovers a use.
        /// </summary>
        public TimeSpan DemonSoulTimesRecoveringDuration
        {
            get { return tr; }
            private set
            {
                tr = value;
            }
        }
        #endregion
    }
}
