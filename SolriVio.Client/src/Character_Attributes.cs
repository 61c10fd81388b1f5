/*
 * Holds the client-side state of a character. This covers base and bonus stats, currencies,
 * skills, elite mission progress, items, slaves, hallow power, pets, dragon and demon soul data,
 * mostly as private fields behind properties with private setters, plus events for changes to
 * those values. A static constructor scans the class's instance methods by reflection and sorts
 * those carrying the DefaultInit, PartialRefresh, PartialRegisterEvent, PartialDispose or
 * PartialForwardTime attributes into five static lists, shared by every Character. Each instance
 * constructor calls defaultInit, then registerEventHandlers, and then subscribes
 * handleOnTimeElapsed to the shared TimerCore. Totals, Force, SkillForce and the per-type skill
 * dictionaries are not stored; they are recomputed from the stored values on every read.
 */
#region File Content

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using SolriVio.Base;

namespace SolriVio.Client
{
	public partial class Character : SimpleCharacter, IDisposable
	{
        /// <summary>
        /// Cost values for demon soul selection and growth. Only code inside Character can change
        /// them, and the CostChanged events further down exist for announcing such changes.
        /// </summary>
        private int currentSelectDemonSoulCost;
        public int CurrentSelectDemonSoulCost { get { return currentSelectDemonSoulCost; } private set { currentSelectDemonSoulCost = value; } }
        private int currentGrowDemonSoulCost;
        public int CurrentGrowDemonSoulCost { get { return currentGrowDemonSoulCost; } private set { currentGrowDemonSoulCost = value; } }
        /// <summary>
        /// Demon soul notifications. The node events carry a DemonSoulNode plus an int, and
        /// OnDemonSoulHarvested carries two ints. Subscribers must read their meaning from the code
        /// that raises them.
        /// </summary>
        public event Action OnDemonSoulProgressChanged;
        public event Action OnDemonSoulChanged;
        public event Action<DemonSoulNode, int> OnDemonSoulNodeChanged;
        public event Action<DemonSoulNode, int> OnDemonSoulNodeOverflowed;
        public event Action OnDemonSoulRandomGrowthFreeTimesChanged;
        public event Action<int, int> OnDemonSoulHarvested;
        public event Action OnSelectBlueDemonSoulFreeTimesChanged;
        public event Action OnDemonSoulTimesRecoveringDurationSet;
        public event Action OnDemonSoulTimesChanged;
        public event Action OnBuyDemonSoulTimesSuccessed;
        public event Action OnDemonSoulSelectionCostChanged;
        public event Action OnDemonSoulGrowCostChanged;
        /// <summary>
        /// Daily reward availability is tracked as three values: this flag, a TimeSpan duration and
        /// an int minute count. Each can be changed only from inside Character, and
        /// OnCanTakeDailyRewardChanged and OnDailyRewardDurationSet are the matching notifications.
        /// </summary>
        private bool canTakeDailyReward;
        /// <summary>
        /// 能否领取每日奖励
        /// </summary>
        public bool CanTakeDailyReward { get { return canTakeDailyReward; } private set { canTakeDailyReward = value; } }
        private TimeSpan canTakeDailyRewardDuration;
        /// <summary>
        /// 领取每日奖励时间
        /// </summary>
        public TimeSpan CanTakeDailyRewardDuration { get { return canTakeDailyRewardDuration; } private set { canTakeDailyRewardDuration = value; } }
        /// <summary>
        /// Whole-minute companion to CanTakeDailyRewardDuration. It is a separate field, so nothing
        /// in this file keeps the two in step.
        /// </summary>
        private int canTakeDailyRewardMinute;
        public int CanTakeDailyRewardMinute { get { return canTakeDailyRewardMinute; } private set { canTakeDailyRewardMinute = value; } }
        public event Action OnCanTakeDailyRewardChanged;
        public event Action OnDailyRewardDurationSet;
        /// <summary>
        /// The runtime runs this once per AppDomain, before the first Character is created or any
        /// static member is touched. As a result, the five method lists are filled before any
        /// instance constructor runs.
        /// </summary>
        static Character()
        {
            // All five lists start empty. A method without any of the five attributes ends up in
            // none of them.
            Character.allDefaultInit            = new List<MethodInfo>();
            Character.allPartialRefresh         = new List<MethodInfo>();
            Character.allPartialRegisterEvent   = new List<MethodInfo>();
            Character.allPartialDispose         = new List<MethodInfo>();
            Character.allPartialForwardTime     = new List<MethodInfo>();

            // BindingFlags.Default is zero and adds nothing. Instance with Public and NonPublic
            // returns this type's public and private instance methods plus inherited public and
            // protected ones, but never base-class private methods or static methods. GetMethods
            // promises no particular order, so the order inside each list should not be relied on.
            foreach (MethodInfo method in typeof(Character).GetMethods(BindingFlags.Default | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // The checks are independent ifs, not else-ifs. A method marked with, say, both
                // DefaultInit and PartialDispose is added to both lists.
                // Attribute.GetCustomAttribute throws AmbiguousMatchException if one method
                // carries the same attribute type more than once.
                if (Attribute.GetCustomAttribute(method, typeof(DefaultInitAttribute)) != null)
                {
                    Character.allDefaultInit.Add(method);
                }
                if (Attribute.GetCustomAttribute(method, typeof(PartialRefreshAttribute)) != null)
                {
                    Character.allPartialRefresh.Add(method);
                }
                if (Attribute.GetCustomAttribute(method, typeof(PartialRegisterEventAttribute)) != null)
                {
                    Character.allPartialRegisterEvent.Add(method);
                }
                if (Attribute.GetCustomAttribute(method, typeof(PartialDisposeAttribute)) != null)
                {
                    Character.allPartialDispose.Add(method);
                }
                if (Attribute.GetCustomAttribute(method, typeof(PartialForwardTimeAttribute)) != null)
                {
                    Character.allPartialForwardTime.Add(method);
                }
            }
        }
        int oldForce = -1;
        /// <summary>
        /// Construction order matters here. defaultInit runs first, so registerEventHandlers sees
        /// initialized state. The timer subscription comes last, so a tick cannot reach
        /// handleOnTimeElapsed before both have finished.
        /// </summary>
        public Character(string UID) :
            base(UID)
		{
            defaultInit();
            registerEventHandlers();

            // TimerCore.Instance now holds a delegate pointing at this object. The character stays
            // reachable from the timer, and keeps getting ticks, until this handler is removed
            // with -=.
            TimerCore.Instance.OnElapsed += handleOnTimeElapsed;
        }
        /// <summary>
        /// Unlike most properties in this file, Online has a public setter, so any caller can
        /// change it directly.
        /// </summary>
        private bool online;
        /// <summary>
        /// 角色是否上线（只在查看好友或者敌人时有用）
        /// </summary>
        public bool Online { get { return online; } set { online = value; } }
        private RoleType role;
        public RoleType Role { get { return role; } private set { role = value; } }
        private FightingMode _fightingMode;
        public FightingMode FightingMode { get { return _fightingMode; } private set { _fightingMode = value; } }
        private int abilityTemplate;
        public int AbilityTemplate { get { return abilityTemplate; } private set { abilityTemplate = value; } }
        private int atk;
        public int Atk { get { return atk; } private set { atk = value; } }
        private int def;
        public int Def { get { return def; } private set { def = value; } }
        private int magicDef;
        public int MagicDef { get { return magicDef; } private set { magicDef = value; } }
        private int hp;
        public int Hp { get { return hp; } private set { hp = value; } }
        private int exp;
        public int Exp { get { return exp; } private set { exp = value; } }
        private int maxExp;
        public int MaxExp { get { return maxExp; } private set { maxExp = value; } }
        private int money;
        public int Money { get { return money; } private set { money = value; } }
        private int vitality;
        public int Vitality { get { return vitality; } private set { vitality = value; } }
        private int strengthOfFaith;
        public int StrengthOfFaith { get { return strengthOfFaith; } private set { strengthOfFaith = value; } }
        private int potential;
        public int Potential { get { return potential; } private set { potential = value; } }
        private int maxCombatHeroNumber;
        public int MaxCombatHeroNumber { get { return maxCombatHeroNumber; } private set { maxCombatHeroNumber = value; } }
        private TimeSpan vitalityRecoveringDuration;
        public TimeSpan VitalityRecoveringDuration { get { return vitalityRecoveringDuration; } private set { vitalityRecoveringDuration = value; } }
        private GrowthFactor _growthFactor;
        public GrowthFactor GrowthFactor { get { return _growthFactor; } private set { _growthFactor = value; } }
        private float starLevelFactor;
        public float StarLevelFactor { get { return starLevelFactor; } private set { starLevelFactor = value; } }
        private bool hasRecieveVitality;
        public bool HasRecieveVitality { get { return hasRecieveVitality; } private set { hasRecieveVitality = value; } }
        private TimeSpan recieveVitalityDeltaTime;
        public TimeSpan RecieveVitalityDeltaTime { get { return recieveVitalityDeltaTime; } private set { recieveVitalityDeltaTime = value; } }
        private bool canRecieveVitality;
        public bool CanRecieveVitality { get { return canRecieveVitality; } private set { canRecieveVitality = value; } }
        private int feat;
        public int Feat { get { return feat; } private set { feat = value; } }
        private int exploit;
        public int Exploit { get { return exploit; } private set { exploit = value; } }
        private Dictionary<int, int> skillsInfo;
        public Dictionary<int, int> SkillsInfo { get { return skillsInfo; } private set { skillsInfo = value; } }
        private bool canUpgradeSkill;
        public bool CanUpgradeSkill { get { return canUpgradeSkill; } private set { canUpgradeSkill = value; } }
        private bool canUpgradeStarLevelForCurrent;
        public bool CanUpgradeStarLevelForCurrent { get { return canUpgradeStarLevelForCurrent; } private set { canUpgradeStarLevelForCurrent = value; } }
        /// <summary>
        /// Each Total property is summed on every read rather than cached, so it always reflects
        /// the current bonus values. TotalHp adds equipment, divinity, honor, galaxy and hallow
        /// power HP to the base Hp.
        /// </summary>
        public int TotalHp { get { return this.Hp + EquipmentHp + DivinityHp + HonorHp + GalaxyHp + HallowPowerHp;} }
        /// <summary>
        /// TotalAtk folds both hallow power physical and magic attack into one figure. For example,
        /// Atk 100, EquipmentAtk 20, other sources 0, HallowPowerAttack 5 and
        /// HallowPowerMagicAttack 3 give 128.
        /// </summary>
        public int TotalAtk { get { return this.Atk + EquipmentAtk + DivinityAtk + HonorAtk + GalaxyAtk + HallowPowerAttack + HallowPowerMagicAttack; } }
        public int TotalDef { get { return this.Def + EquipmentDef + DivinityDef + HonorDef + GalaxyDef + HallowPowerDefence; } }
        public int TotalMagicDef { get { return this.MagicDef + EquipmentMagicDef + DivinityMagicDef + HonorMagicDef + GalaxyMagicDef + HallowPowerMagicDefence; } }
        /// <summary>
        /// TotalSpeed has no hallow power term. The four totals below it draw only on hallow power
        /// and divinity, not equipment, honor or galaxy.
        /// </summary>
        public int TotalSpeed { get { return this.Speed + EquipmentSpeed + DivinitySpeed + HonorSpeed + GalaxySpeed; } }
        public int TotalCriticalHit { get { return this.CriticalHit + HallowPowerCriticalHit + DivinityCriticalHit; } }
        public int TotalHitBack { get { return this.HitBack + HallowPowerHitBack + DivinityHitBack; } }
        public int TotalDodge { get { return this.Dodge + HallowPowerDodge + DivinityDodge; } }
        public int TotalBlock { get { return this.Block + HallowPowerBlock + DivinityBlock; } }
        private bool characterInfoReceived;
        public bool CharacterInfoReceived { get { return characterInfoReceived; } private set { characterInfoReceived = value; } }
        /// <summary>
        /// Level is bounded to 1 through LevelCore.Instance.MaxCharacterLevel.
        /// </summary>
        public int Level
        {
            get
            {
                return level;
            }
            private set
            {
                // Out-of-range values are dropped silently, with no exception. Setting 0, a
                // negative number or MaxCharacterLevel + 1 leaves level unchanged and skips both
                // refresh calls.
                if (value <= 0 || value > LevelCore.Instance.MaxCharacterLevel)
                {
                    return;
                }

                this.level = value;

                // Both refreshes run after every accepted assignment, even one that repeats the
                // current value. This keeps the growth factor and challenge mission limit derived
                // from the stored level.
                refreshGrowthFactor();
                refreshMaxChallengeMission();
            }
        }
        /// <summary>
        /// StarLevel follows the same pattern as Level. Values outside 1 through
        /// MaxCharacterStarLevel are silently ignored, and every accepted value triggers
        /// refreshStarLevelFactor.
        /// </summary>
        public int StarLevel
        {
            get
            {
                return starLevel;
            }
            private set
            {
                if (value <= 0 || value > LevelCore.Instance.MaxCharacterStarLevel)
                {
                    return;
                }

                this.starLevel = value;

                refreshStarLevelFactor();
            }
        }
        /// <summary>
        /// Force is rebuilt on each read. It starts from Formulas.CalcForce over the eight totals
        /// and Level, then adds one CalcSkillForce term per entry in SkillsInfo, using that skill's
        /// required quality level and its level.
        /// </summary>
        public int Force
        {
            get
            {
                int force = Formulas.CalcForce(this.TotalAtk, this.TotalDef, this.TotalMagicDef, this.TotalHp, this.TotalCriticalHit, this.TotalHitBack, this.TotalDodge, this.TotalBlock, this.Level);
                // With SkillsInfo null or empty, Force is just the base CalcForce value. Each
                // skill entry costs one SkillCore lookup per read.
                if (this.SkillsInfo != null)
                {
                    foreach (int skillID in this.SkillsInfo.Keys)
                    {
                        int skillLV = this.SkillsInfo[skillID];
                        int requiredQualityLevel = SkillCore.Instance.GetRequiredQualityLevel(skillID);

                        force += Formulas.CalcSkillForce(requiredQualityLevel, skillLV);
                    }
                }

                return force;
            }
        }
        /// <summary>
        /// The list is built on first read and cached in allSkills. Later reads return that same
        /// list object without consulting SkillCore, even if Role has changed since. Callers that
        /// modify the returned list modify the cache.
        /// </summary>
        public List<int> AllSkills
        {
            get
            {
                if (allSkills == null)
                {
                    int[] normalSkills = SkillCore.Instance.GetCharacterNormalSkills(this.Role);
                    int[] uniqueSkills = SkillCore.Instance.GetCharacterUniqueSkills(this.Role);
                    int[] passiveSkills = SkillCore.Instance.GetCharacterPassiveSkills(this.Role);

                    // Normal, unique and passive skills for the role are concatenated in that
                    // order before sorting.
                    allSkills = new List<int>(normalSkills);
                    allSkills.AddRange(uniqueSkills);
                    allSkills.AddRange(passiveSkills);
                    // Sorting is ascending by required quality level. List.Sort is not stable, so
                    // skills sharing a required level can come out in any relative order.
                    allSkills.Sort((int s1, int s2) =>
                    {
                        int requiredLevel1 = SkillCore.Instance.GetRequiredQualityLevel(s1);
                        int requiredLevel2 = SkillCore.Instance.GetRequiredQualityLevel(s2);
                        return requiredLevel1.CompareTo(requiredLevel2);
                    });
                }
                return allSkills;
            }
        }
        /// <summary>
        /// Each read builds a fresh dictionary holding only the SkillsInfo entries that SkillCore
        /// classifies as Normal. Changes to the result do not affect SkillsInfo. A null SkillsInfo
        /// yields an empty dictionary rather than null.
        /// </summary>
        public Dictionary<int, int> NormalSkillsInfo
        {
            get 
            {
                Dictionary<int, int> nSkillsInfo = new Dictionary<int, int>();
                if (this.SkillsInfo != null)
                {
                    foreach (KeyValuePair<int, int> skillInfo in this.SkillsInfo)
                    {
                        SkillType skillType = SkillCore.Instance.GetSkillType(skillInfo.Key);
                        if (skillType != SkillType.Normal) continue;
                        nSkillsInfo.Add(skillInfo.Key, skillInfo.Value);
                    }
                }
                return nSkillsInfo;
            }
        }
        /// <summary>
        /// This is the same filter as NormalSkillsInfo but keeps only Unique skills. It is a new
        /// dictionary on every read, and empty when SkillsInfo is null.
        /// </summary>
        public Dictionary<int, int> UniqueSkillsInfo
        {
            get
            {
                Dictionary<int, int> uSkillsInfo = new Dictionary<int, int>();
                if (this.SkillsInfo != null)
                {
                    foreach (KeyValuePair<int, int> skillInfo in this.SkillsInfo)
                    {
                        SkillType skillType = SkillCore.Instance.GetSkillType(skillInfo.Key);
                        if (skillType != SkillType.Unique) continue;
                        uSkillsInfo.Add(skillInfo.Key, skillInfo.Value);
                    }
                }
                return uSkillsInfo;
            }
        }
        /// <summary>
        /// This is the same filter again, keeping only Passive skills. A skill of any other
        /// SkillType appears in none of the three filtered dictionaries.
        /// </summary>
        public Dictionary<int, int> PassiveSkillsInfo
        {
            get 
            {
                Dictionary<int, int> pSkillsInfo = new Dictionary<int, int>();
                if (this.SkillsInfo != null)
                {
                    foreach (KeyValuePair<int, int> skillInfo in this.SkillsInfo)
                    {
                        SkillType skillType = SkillCore.Instance.GetSkillType(skillInfo.Key);
                        if (skillType != SkillType.Passive) continue;
                        pSkillsInfo.Add(skillInfo.Key, skillInfo.Value);
                    }
                }
                return pSkillsInfo;
            }
        }
        /// <summary>
        /// OnLevelChanged hands subscribers a CharacterBeforeLevelUpInfo, and OnForceChanged
        /// carries an int. The other events here carry nothing and only signal that something
        /// changed.
        /// </summary>
        public event Action<CharacterBeforeLevelUpInfo> OnLevelChanged;
        public event Action OnMoneyChanged;
        public event Action OnSurfaceChanged;
        public event Action OnNameChanged;
        public event Action OnStarLevelChanged;
        public event Action OnStrengthOfFaithChanged;
        public event Action<int> OnSkillsChanged;
        public event Action OnSelectSkillsChanged;
        public event Action OnVitalityChanged;
        public event Action OnVitalityRecoveringDurationSet;
        public event Action OnGemChanged;
        public event Action OnPotentialChanged;
        public event Action OnSkillUpgraded;
        public event Action<int> OnUniqueSkillUpgradedFailed;
        public event Action OnExpChanged;
        public event Action OnMaxExpChanged;
        public event Action OnVitalityRecieveChanged;
        public event Action OnVitalityRecieved;
        public event Action OnVitalityRecieveTimeChanged;
        public event Action OnBuyVitalitySuccessful;
        public event Action OnPVPOppoentInfoEnd;
        public event Action OnFeatChanged;
        public event Action OnExploitChanged;
        public event Action<int> OnForceChanged;
        public event Action OnCharacterInfoReceived;
        #region EliteMission Related
        private List<int> completedNewbieGuides;
        /// <summary>
        /// The setter replaces the list reference without copying it. The getter hands out that
        /// same list, so callers share it.
        /// </summary>
        public List<int> CompletedNewbieGuides
        {
            get { return completedNewbieGuides; }
            private set 
            {
                completedNewbieGuides = value;
            }
        }
        public event Action OnCompletedNewbieGuidesChanged;
        private int maxEliteMission;
        /// <summary>
        /// MaxEliteMission and the two dictionaries below hold elite mission progress keyed by int.
        /// Their OnEliteMission* events are declared after them in this region.
        /// </summary>
        public int MaxEliteMission { get { return maxEliteMission; } private set { maxEliteMission = value; } }
        private Dictionary<int, int> eliteMissionChallengeRecords;
        public Dictionary<int, int> EliteMissionChallengeRecords {get{return eliteMissionChallengeRecords;}private set{eliteMissionChallengeRecords = value;}}
        private Dictionary<int, int> eliteMissionResetTimes;
        public Dictionary<int, int> EliteMissionResetTimes { get { return eliteMissionResetTimes; } private set { eliteMissionResetTimes = value; } }
        //试练目标完成状态
        //所有目标完成时服务器自动更新
        //7位数，高位在前，次高位在前
        //第1位：最大关卡数达成状态,[0:未达成 1:已达成]
        //第2位：没有使用道具找到关卡角色，[0:未达成 1:已达成]
        //第3位：没有使用道具通过关卡，[0:未达成 1:已达成]
        //第4位：完成章节挑战才可继续下一章，[0:未达成 1:已达成]
        //第5位：开服竞赛完成度>=X%,[0:未达成 1:已达成]
        //第6位：试练只能扫荡已试练的关卡，[0:未达成 1:已达成]
        //第7位：已完成竞技场50次，[0:未达成 1:已达成]
        private int[] eliteMissionGoalsCompleteInfo;
        /// <summary>
        /// The getter returns the array itself, so element writes by a caller change this
        /// character's copy.
        /// </summary>
        public int[] EliteMissionGoalsCompleteInfo { get { return eliteMissionGoalsCompleteInfo; } private set { eliteMissionGoalsCompleteInfo = value; } }
        public event Action OnMaxEliteMissionChanged;
        public event Action<int> OnEliteMissionChallengeRecordChanged;
        public event Action OnEliteMissionChallengeRecordsChanged;
        public event Action OnEliteMissionChallengeRecordsReset;
        /// <summary>
        /// OnEliteMissionBonus passes two dictionaries: one keyed by RewardType and one keyed by
        /// int.
        /// </summary>
        public event Action<Dictionary<RewardType, int>, Dictionary<int, int>> OnEliteMissionBonus;
        public event Action OnEliteMissionGoalInfoUpdated;
        public event Action<int, bool> OnBuyEliteMissionChallengeTimesResult;
        #endregion
        #region Item related
        private Dictionary<int, int> items;
        /// <summary>
        /// Items is exposed by reference. OnItemChanged and OnItemComposed are the notifications
        /// that go with it.
        /// </summary>
        public Dictionary<int, int> Items { get { return items; } private set { items = value; } }
        public event Action<int> OnItemComposed;
        public event Action OnItemChanged;
        #endregion
                
        private int[] unlockedSlaveSlots;
        /// <summary>
        /// 不同位置的战斗英雄
        /// 0 slot为空，-1表示不存在，其他的就是hero的位置
        /// </summary>
        public int[] UnlockedSlaveSlots { get { return unlockedSlaveSlots; } private set { unlockedSlaveSlots = value; } }
        private SlaveAttribute[] candidateSlaves;
        /// <summary>
        /// 可俘虏的奴隶的索引（出了上阵外的伙伴）
        /// </summary>
        public SlaveAttribute[] CandidateSlaves { get { return candidateSlaves; } private set { candidateSlaves = value; } }
        private SlaveAttribute[] slaves;
        /// <summary>
        /// 雇佣庄园中所有伙伴的信息
        /// 当作为主角的时候，starLevel, level, equipment用于后续的战斗，其余参数保留；此时其他slave用于抢夺；
        /// 当作为奴隶时，有用的参数包括starLevel，level， equipment， name;所有的equipment初始化为zero
        /// </summary>
        public SlaveAttribute[] Slaves { get { return slaves; } private set { slaves = value; } }
        private RobSlaveAttribute[] _robSlaves;
        /// <summary>
        /// 抢夺伙伴的信息
        /// </summary>
        public RobSlaveAttribute[] RobSlaves { get { return _robSlaves; } private set { _robSlaves = value; } }
        /// <summary>
        /// This array and the two below, ElapsedTimeSpansSinceCapture and
        /// SlavesCaptureTimeForClient, are separate arrays. Nothing in this file ties their lengths
        /// or indices together.
        /// </summary>
        private int[] harvestedMoneyFromSlaves;
        /// <summary>
        /// <para>存储每个奴隶, 收获了多少钱</para>
        /// <para>存储的是保存的时候，给玩家的钱，可能已经被保存在本地，但是不给玩家</para>
        /// </summary>
        public int[] HarvestedMoneyFromSlaves { get { return harvestedMoneyFromSlaves; } private set { harvestedMoneyFromSlaves = value; } }
        private TimeSpan[] elapsedTimeSpansSinceCapture;
        /// <summary>
        /// 捕获或抢夺后，已经过去的时间
        /// 采用TimeSpan的原因是由服务器保证时间的准确性
        /// </summary>
        public TimeSpan[] ElapsedTimeSpansSinceCapture { get { return elapsedTimeSpansSinceCapture; } private set { elapsedTimeSpansSinceCapture = value; } }
        /// <summary>
        /// These are DateTime values held next to the server-derived elapsed TimeSpans above. They
        /// can be set only from inside Character.
        /// </summary>
        private DateTime[] slavesCaptureTimeForClient;
        public DateTime[] SlavesCaptureTimeForClient { get { return slavesCaptureTimeForClient; } private set { slavesCaptureTimeForClient = value; } }
        private bool canCaptureSlaves;
        public bool CanCaptureSlaves { get { return canCaptureSlaves; } private set { canCaptureSlaves = value; } }
        private bool canHarvest;
        public bool CanHarvest { get { return canHarvest; } private set { canHarvest = value; } }
        /// <summary>
        /// Energy has its own recovering duration and the OnEnergyChanged and
        /// OnEnergyRecoveringDurationSet events, separate from Vitality's.
        /// </summary>
        private int energy;
        public int Energy { get { return energy; } private set { energy = value; } }
        private TimeSpan energyRecoveringDuration;
        public TimeSpan EnergyRecoveringDuration { get { return energyRecoveringDuration; } private set { energyRecoveringDuration = value; } }
        private SlaveRecord[] _slaveRecords;
        /// <summary>
        /// 保存主世界捕获/抢夺伙伴的记录
        /// </summary>
        public SlaveRecord[] SlaveRecords { get { return _slaveRecords; } private set { _slaveRecords = value; } }
        /// <summary>
        /// Slave events. Most carry an int. OnSlaveExpired adds a string, and OnSlaveIsRobbed adds
        /// two strings, between its ints.
        /// </summary>
        public event Action OnCandidateSlavesReset;
        public event Action OnRobSlavesReset;
        public event Action<int> OnCandidateSlaveChanged;
        public event Action<int> OnRobSlaveChanged;
        public event Action<int> OnCandidateSlaveOwnerChanged;
        public event Action<int> OnRobSlaveOwnerChanged;
        public event Action<int> OnSlaveChanged;
        public event Action<int> OnSlaveSlotUnlocked;
        public event Action<int> OnCaptureSlaveSucceeded;
        public event Action OnCaptureSlaveFailed;
        public event Action<int> OnRobSlaveSucceeded;
        public event Action OnRobSlaveFailed;
        public event Action<int> OnCaptureSlaveInvalid;
        public event Action<int> OnSlaveHasRobbed;
        public event Action<int> OnRobSlaveInvalid;
        public event Action<int> OnSlaveIsUnderProtection;
        public event Action<int> OnRobSlaveIsUnderProtection;
        public event Action<int> OnConfirmRobSlaveRequired;
        public event Action OnElapsedSecondsSinceCaptureChanged;
        public event Action<int, int> OnHarvestMoneyFromSlaveSucceeded;
        public event Action<int, int> OnBleedSlaveWhiteSucceeded;
        public event Action<int, int> OnLiberateSlaveSucceeded;
        public event Action<int, string, int> OnSlaveExpired;
        public event Action<int, string, string, int> OnSlaveIsRobbed;
        public event Action OnCaptureSlaveIndexRefreshed;
        public event Action OnHarvestedMoneyFromSlavesChanged;
        public event Action<int> OnSlaveRecordChanged;
        public event Action OnEnergyChanged;
        public event Action OnEnergyRecoveringDurationSet;
        public event Action<int> OnSlaveIsExpired;
        /// <summary>
        /// The hallow power stat fields below feed the Total properties. Attack and magic attack
        /// both go into TotalAtk, and HitBack, CriticalHit, Dodge and Block go into their matching
        /// totals.
        /// </summary>
        private int hallowPowerLv;
        public int HallowPowerLv { get { return hallowPowerLv; } private set { hallowPowerLv = value; } }
        private Dictionary<int, SolriVio.Client.Config.HallowPowerInfo> hallowPowerItems;
        public Dictionary<int, SolriVio.Client.Config.HallowPowerInfo> HallowPowerItems { get { return hallowPowerItems; } private set { hallowPowerItems = value; } }
        private int hallowPowerTemplate;
        public int HallowPowerTemplate { get { return hallowPowerTemplate; } private set { hallowPowerTemplate = value; } }
        private int hallowPowerAttack;
        public int HallowPowerAttack { get { return hallowPowerAttack; } private set { hallowPowerAttack = value; } }
        private int hallowPowerDefence;
        public int HallowPowerDefence { get { return hallowPowerDefence; } private set { hallowPowerDefence = value; } }
        private int hallowPowerHp;
        public int HallowPowerHp { get { return hallowPowerHp; } private set { hallowPowerHp = value; } }
        private int hallowPowerMagicDefence;
        public int HallowPowerMagicDefence { get { return hallowPowerMagicDefence; } private set { hallowPowerMagicDefence = value; } }
        private int hallowPowerMagicAttack;
        public int HallowPowerMagicAttack { get { return hallowPowerMagicAttack; } private set { hallowPowerMagicAttack = value; } }
        private int hallowPowerHitBack;
        public int HallowPowerHitBack { get { return hallowPowerHitBack; } private set { hallowPowerHitBack = value; } }
        private int hallowPowerCriticalHit;
        public int HallowPowerCriticalHit { get { return hallowPowerCriticalHit; } private set { hallowPowerCriticalHit = value; } }
        private int hallowPowerDodge;
        public int HallowPowerDodge { get { return hallowPowerDodge; } private set { hallowPowerDodge = value; } }
        private int hallowPowerBlock;
        public int HallowPowerBlock { get { return hallowPowerBlock; } private set { hallowPowerBlock = value; } }
        private bool _canInstallItem;
        public bool CanInstallItem { get { return _canInstallItem; } private set { _canInstallItem = value; } }
        private bool canInstallItemForSelfOrPet;
        public bool CanInstallItemForSelfOrPet { get { return canInstallItemForSelfOrPet; } private set { canInstallItemForSelfOrPet = value; } }
        private bool canUpgradeHallowPower;
        public bool CanUpgradeHallowPower { get { return canUpgradeHallowPower; } private set { canUpgradeHallowPower = value; } }
        private bool canUpgradeHallowPowerForCurrent;
        public bool CanUpgradeHallowPowerForCurrent { get { return canUpgradeHallowPowerForCurrent; } private set { canUpgradeHallowPowerForCurrent = value; } }
        /// <summary>
        /// The upgrade item count is looked up from the current template and level, with a null
        /// list counting as 0. It is combined with the level and the number of installed items.
        /// </summary>
        public int HallowPowerForce
        {
            get
            {
                List<int> hallowPowerUpgradeItems = HallowPowerCore.Instance.GetUpgradeItems(this.HallowPowerTemplate, this.HallowPowerLv);
                int count = hallowPowerUpgradeItems != null ? hallowPowerUpgradeItems.Count : 0;

                // HallowPowerItems.Count is read without a null check, so this property throws
                // NullReferenceException while HallowPowerItems is null.
                return Formulas.CalcHallowPowerForce(this.HallowPowerLv, this.HallowPowerItems.Count, count);
            }
        }
        public event Action OnHallowPowerItemInstalled;
        public event Action OnHallowPowerLvUpgraded;
        public event Action OnHallowPowerRefreshed;

        /// <summary>
        /// Pets never returns null. It gives an empty array when the backing list is null;
        /// otherwise ToArray copies it, so edits to the returned array leave the stored pets
        /// untouched.
        /// </summary>
        public Pet[] Pets 
        {
            get
            {
                if (pets == null)
                {
                    return new Pet[] { };
                }
                return pets.ToArray();
            }
            set
            {
                // The setter copies the incoming array into a new list, so later changes to the
                // caller's array are not seen here. Passing null throws ArgumentNullException from
                // the List constructor.
                pets = new List<Pet>(value);
            }
        }
        private bool canUpgradedOrConjured;
        public bool CanUpgradedOrConjured
        {
            get { return canUpgradedOrConjured; }
            private set { canUpgradedOrConjured = value; }
        }

        /// <summary>
        /// SkillForce is the average skill level across SkillsInfo, computed as an integer.
        /// </summary>
        public int SkillForce
        {
            get
            {
                float force = 0;
                if (this.SkillsInfo != null)
                {
                    int  skillLevelSum = 0;
                    foreach (KeyValuePair<int, int> kv in this.SkillsInfo)
                    {
                        skillLevelSum += kv.Value;
                    }

                    if (this.SkillsInfo.Count != 0)
                    {
                        // The division is integer division before the value reaches the float.
                        // Levels 3 and 4 give 7 / 2 = 3, not 3.5. An empty or null SkillsInfo
                        // returns 0, with no division attempted.
                        force += skillLevelSum / this.SkillsInfo.Count;
                    }                    
                }
                return (int)force;
            }
        }

        /// <summary>
        /// StarLevelForce returns the stored starLevel directly, with no formula applied.
        /// </summary>
        public int StarLevelForce
        {
            get { return starLevel; }
        }

        public event Action OnPetUniqueSkillUpgraded;
        public event Action<int> OnPetUniqueSkillUpgradFailed;
        public event Action<int> OnPetIncreased;
        public event Action<int> OnPetDecreased;
        public event Action<string> OnPetDivinityChanged;
        public event Action<string> OnPetStarLevelChanged;
        /// <summary>
        /// Pet events identify the pet by string in most cases. The equipment events also pass the
        /// Equipment, and the level event additionally passes an EquipmentLVRefreshType.
        /// </summary>
        public event Action<string, Equipment> OnPetEquipmentIDChanged;
        public event Action<string, Equipment, EquipmentLVRefreshType> OnPetEquipmentLevelChanged;

        public event Action OnPetHallowPowerItemInstalled;
        public event Action OnPetHallowPowerLvUpgraded;


        /// <summary>
        /// Unlike the other events, this one is private, so only code inside Character can
        /// subscribe to or raise it.
        /// </summary>
        private event Action onPetsEquipmentUpgradeTypeChanged;
		/// <summary>
		/// Dragon state is a set of independent fields. DragonCoolTime is a DateTime and
		/// DragonIsCooling a separate flag, and nothing here derives one from the other.
		/// </summary>
		private bool dragonCanRequire;
		public bool DragonCanRequire { get { return dragonCanRequire; } private set { dragonCanRequire = value; } }
		private int dragonChallengeTimes;
		public int DragonChallengeTimes { get { return dragonChallengeTimes; } private set { dragonChallengeTimes = value; } }
		private DateTime dragonCoolTime;
		public DateTime DragonCoolTime { get { return dragonCoolTime; } private set { dragonCoolTime = value; } }
		private int dragonTotalGem;
		public int DragonTotalGem { get { return dragonTotalGem; } private set { dragonTotalGem = value; } }
		private DragonType dragonType;
		public DragonType DragonType { get { return dragonType; } private set { dragonType = value; } }
		private bool dragonIsCooling;
		public bool DragonIsCooling { get { return dragonIsCooling; } private set { dragonIsCooling = value; } }
	}
}
#endregion
