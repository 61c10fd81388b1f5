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
        private bool pq;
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

        private Equipment pr;
        /// <summary>
        /// Each worn slot may be null when nothing is equipped there; readers should check before
        /// use. Assignments happen inside this class and are announced through OnEquipmentAssigned.
        /// </summary>
        public Equipment Armour
        {
            get { return pr; }
            private set { pr = value; }
        }

        private Equipment ps;
        public Equipment Helmet
        {
            get { return ps; }
            private set { ps = value; }
        }

        private Equipment pt;
        public Equipment Gloves
        {
            get { return pt; }
            private set { pt = value; }
        }

        private Equipment pu;
        public Equipment Boots
        {
            get { return pu; }
            private set { pu = value; }
        }

        private Equipment pv;
        public Equipment Weapon
        {
            get { return pv; }
            private set { pv = value; }
        }

        private Equipment pw;
        public Equipment Ring
        {
            get { return pw; }
            private set { pw = value; }
        }

        private EquipmentUpgradeType px;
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

        private int py;
        /// <summary>
        /// Current arena rank; OnRankingChanged accompanies changes. RankingForReward is kept apart
        /// because the rank used for rewards can differ from the live rank.
        /// </summary>
        public int Ranking
        {
            get { return py; }
            private set { py = value; }
        }

        private int pz;
        public int RankingForReward
        {
            get { return pz; }
            private set { pz = value; }
        }

        private Guard qa;
        public Guard ArenaGuard
        {
            get { return qa; }
            private set { qa = value; }
        }

        private int qb;
        public int ArenaChallengeTimes
        {
            get { return qb; }
            private set
            {
                qb = value;
            }
        }

        private ChallengeCharacter[] qc;
        /// <summary>
        /// Opponent list for the arena; a whole-list replacement raises OnArenaOpponentsReset, a
        /// single slot change raises OnArenaOpponentChanged with the slot index.
        /// </summary>
        public ChallengeCharacter[] ArenaOpponents
        {
            get { return qc; }
            private set { qc = value; }
        }

        private bool qd;
        public bool IsInArenaCooling
        {
            get { return qd; }
            private set { qd = value; }
        }

        private TimeSpan qe;
        /// <summary>
        /// Remaining arena cooldown; meaningful only while IsInArenaCooling is true.
        /// </summary>
        public TimeSpan ArenaCoolingDuration
        {
            get { return qe; }
            private set { qe = value; }
        }

        private bool qf;
        public bool CanChallengeInArena
        {
            get { return qf; }
            private set { qf = value; }
        }

        private int qg;
        public int BuyArenaChallengeTimeNeedGem
        {
            get { return qg; }
            private set
            {
                qg = value;
            }
        }

        private bool qh;
        public bool IsArenaRankRewardRecieved
        {
            get { return qh; }
            private set
            {
                qh = value;
            }
        }

        private TimeSpan qi;
        public TimeSpan RecieveRewardDeltaTime
        {
            get { return qi; }
            private set
            {
                qi = value;
            }
        }

        private TimeSpan qj;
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

        private int qk;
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
        private int ql;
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

        private bool qm;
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

        private bool qn;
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

        private TimeSpan qo;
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

        private TimeSpan qp;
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

        private bool qq;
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

        private bool qr;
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

        private bool qs;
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

        private int qt;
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

        private int qu;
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

        private List<ConjureOutputBase> qv;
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
        private int qw;
        public int MaxExpedition
        {
            get { return qw; }
            private set
            {
                qw = value;
            }
        }

        private int qx;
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

        private bool qy;
        public bool CanStartExpedition
        {
            get { return qy; }
            private set
            {
                qy = value;
            }
        }

        private bool qz;
        public bool CanHarvestExpeditionReward
        {
            get { return qz; }
            private set
            {
                qz = value;
            }
        }

        private int ra;
        public int CurrentExpedition
        {
            get { return ra; }
            private set
            {
                ra = value;
            }
        }

        private string rb;
        public string CurrentExpeditionMap
        {
            get { return rb; }
            private set
            {
                rb = value;
            }
        }

        private int rc;
        public int CurrentExpeditionStep
        {
            get { return rc; }
            private set
            {
                rc = value;
            }
        }

        private int rd;
        public int MaxRewardedExpeditionStep
        {
            get { return rd; }
            private set
            {
                rd = value;
            }
        }

        private int[] re;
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

        private int rf;
        public int ChallengeTimes
        {
            get { return rf; }
            private set
            {
                rf = value;
            }
        }

        private ChallengeCharacter[] rg;
        public ChallengeCharacter[] ChallengeOpponents
        {
            get { return rg; }
            private set { rg = value; }
        }

        private string[] rh;
        /// <summary>
        /// UIDs of the trial site opponents; DefeatedChallengeOpponentUIDs lists those beaten, and
        /// OnChallengeSucceeded passes the UID of each new win.
        /// </summary>
        public string[] ChallengeOpponentUIDs
        {
            get { return rh; }
            private set { rh = value; }
        }

        private string[] ri;
        public string[] DefeatedChallengeOpponentUIDs
        {
            get { return ri; }
            private set { ri = value; }
        }

        private bool rj;
        public bool IsInChallengeCooling
        {
            get { return rj; }
            private set { rj = value; }
        }

        private TimeSpan rk;
        public TimeSpan ChallengeCoolingDuration
        {
            get { return rk; }
            private set { rk = value; }
        }

        private bool rl;
        public bool CanChallengeInTrialSite
        {
            get { return rl; }
            private set { rl = value; }
        }

        private bool rm;
        /// <summary>
        /// Stored separately from CanChallengeInTrialSite; both are plain flags with no shared
        /// derivation here.
        /// </summary>
        public bool CanChallenge
        {
            get { return rm; }
            private set { rm = value; }
        }

        private TimeSpan rn;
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

        private List<Goddess> ro;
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

        private bool rp;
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

        private bool rq;
        public bool CanRecruiteGoddess
        {
            get { return rq; }
            private set
            {
                rq = value;
            }
        }

        private bool rr;
        public bool CanUpgradedGoddess
        {
            get { return rr; }
            private set
            {
                rr = value;
            }
        }

        private bool rs;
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

        private int rt;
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

        private bool ru;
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

        private int rv;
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
        private int rw;
        /// <summary>
        /// Template id for divinity; the individual Divinity stat bonuses below are stored values
        /// rather than computed from it.
        /// </summary>
        public int DivinityTemplate
        {
            get { return rw; }
            private set { rw = value; }
        }

        private int rx;
        public int Divinity
        {
            get { return rx; }
            private set { rx = value; }
        }

        private int ry;
        public int DivinityAtk
        {
            get { return ry; }
            private set { ry = value; }
        }

        private int rz;
        public int DivinityDef
        {
            get { return rz; }
            private set { rz = value; }
        }

        private int sa;
        public int DivinityHp
        {
            get { return sa; }
            private set { sa = value; }
        }

        private int sb;
        public int DivinitySpeed
        {
            get { return sb; }
            private set { sb = value; }
        }

        private int sc;
        public int DivinityMagicDef
        {
            get { return sc; }
            private set { sc = value; }
        }

        private int sd;
        public int DivinityCriticalHit
        {
            get { return sd; }
            private set { sd = value; }
        }

        private int se;
        public int DivinityDodge
        {
            get { return se; }
            private set { se = value; }
        }

        private int sf;
        public int DivinityBlock
        {
            get { return sf; }
            private set { sf = value; }
        }

        private int sg;
        public int DivinityHitBack
        {
            get { return sg; }
            private set { sg = value; }
        }

        private string[] sh;
        public string[] Abilities
        {
            get { return sh; }
            private set { sh = value; }
        }

        private int si;
        public int CriticalHit
        {
            get { return si; }
            private set { si = value; }
        }

        private int sj;
        public int Dodge
        {
            get { return sj; }
            private set { sj = value; }
        }

        private int sk;
        public int HitBack
        {
            get { return sk; }
            private set { sk = value; }
        }

        private int sl;
        public int Block
        {
            get { return sl; }
            private set { sl = value; }
        }

        private float sm;
        public float CriticalHitDamage
        {
            get { return sm; }
            private set { sm = value; }
        }

        private int sn;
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


        private bool so;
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

        private int sp;
        public int HonorLv
        {
            get { return sp; }
            private set { sp = value; }
        }

        private int sq;
        public int Honor
        {
            get { return sq; }
            private set { sq = value; }
        }

        private bool sr;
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

        private int ss;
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

        private bool st;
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

        private int su;
        public int GalaxyLevel
        {
            get { return su; }
            private set { su = value; }
        }

        private int sv;
        public int GalaxyAtk
        {
            get { return sv; }
            private set { sv = value; }
        }

        private int sw;
        public int GalaxyDef
        {
            get { return sw; }
            private set { sw = value; }
        }

        private int sx;
        public int GalaxyHp
        {
            get { return sx; }
            private set { sx = value; }
        }

        private int sy;
        public int GalaxySpeed
        {
            get { return sy; }
            private set { sy = value; }
        }

        private int sz;
        public int GalaxyMagicDef
        {
            get { return sz; }
            private set { sz = value; }
        }

        private bool ta;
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

        private int tb;
        /// <summary>
        /// Gem balance used by the exchange costs below; a CostGem value above Gem means the
        /// exchange cannot be paid.
        /// </summary>
        public int Gem
        {
            get { return tb; }
            private set { tb = value; }
        }

        private int tc;
        public int ExchangeMoneyCostGem
        {
            get { return tc; }
            private set { tc = value; }
        }

        private int td;
        public int ExchangeMoneyGained
        {
            get { return td; }
            private set { td = value; }
        }

        private int te;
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

        private int tf;
        public int ExchangeStrengthOfFaithCostGem
        {
            get { return tf; }
            private set { tf = value; }
        }

        private int tg;
        public int ExchangeStrengthOfFaithGained
        {
            get { return tg; }
            private set { tg = value; }
        }

        private int th;
        public int ExchangeStrengthOfFaithRemainTimes
        {
            get { return th; }
            private set
            {
                th = value;
            }
        }

        private bool ti;
        public bool CanExchange
        {
            get { return ti; }
            private set
            {
                ti = value;
            }
        }

        private bool tj;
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

        private int tk;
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

        private DemonSoulNode[] tl;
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

        private bool tm;
        public bool HasDemonSoulProgress
        {
            get { return tm; }
            private set
            {
                tm = value;
            }
        }

        private int tn;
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

        private int to;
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

        private bool tp;
        public bool CanSelectDemonSoulFreely
        {
            get { return tp; }
            private set
            {
                tp = value;
            }
        }

        private int tq;
        public int DemonSoulTimes
        {
            get { return tq; }
            private set
            {
                tq = value;
            }
        }

        private TimeSpan tr;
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
