/*
 * Holds part of the client-side character's state: mission progress, equipment, arena, labyrinth,
 * tower, pets, shop, mail and many other per-feature counters and flags. Most of it is plain
 * private fields, plus a run of mission properties that anyone can read but only Character can
 * set. No logic runs here beyond trivial getters and setters. Every field starts at its type
 * default (0, false, null, TimeSpan.Zero, DateTime.MinValue), except the three four-slot challenge
 * arrays, created with each instance, and the static MethodInfo lists, created once for the type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
public partial class Character : SimpleCharacter, IDisposable
{
    #region variables.

    /// <summary>
    /// Backing field for MissionGoalProgress, keyed by string; it stays null until some Character
    /// member assigns a dictionary.
    /// </summary>
    Dictionary<string, int> missionGoalProgress;
    /// <summary>
    /// The getter returns the dictionary object itself, not a copy, so outside code can add, remove
    /// or change entries even though the setter is private; only replacing the whole dictionary is
    /// limited to Character.
    /// </summary>
    public Dictionary<string, int> MissionGoalProgress {
        get {
            return missionGoalProgress;
        }
        private set {
            missionGoalProgress = value;
        }
    }

    /// <summary>
    /// Same pattern as the dictionary above: the array is handed out by reference, so a caller
    /// writing an element changes the character's own data.
    /// </summary>
    int[] goalsCompleteInfo;
    public int[] GoalsCompleteInfo {
        get {
            return goalsCompleteInfo;
        }
        private set {
            goalsCompleteInfo = value;
        }
    }

    /// <summary>
    /// MaxMission, MaxChallengeMission, MaxChallengeSection, CurrentMission and CurrentStep all
    /// read 0 until Character assigns them; outside code can read them but not set them.
    /// </summary>
    int maxMission;
    public int MaxMission {
        get {
            return maxMission;
        }
        private set {
            maxMission = value;
        }
    }


    int maxChallengeMission;
    public int MaxChallengeMission {
        get {
            return maxChallengeMission;
        }
        private set {
            maxChallengeMission = value;
        }
    }

    int maxChallengeSection;
    public int MaxChallengeSection {
        get {
            return maxChallengeSection;
        }
        private set {
            maxChallengeSection = value;
        }
    }

    int currentMission;
    public int CurrentMission {
        get {
            return currentMission;
        }
        private set {
            currentMission = value;
        }
    }


    int currentStep;
    public int CurrentStep {
        get {
            return currentStep;
        }
        private set {
            currentStep = value;
        }
    }

    /// <summary>
    /// Null until assigned; its length is not tied to CurrentStep or any other field here.
    /// </summary>
    int[] occupiedSteps;
    public int[] OccupiedSteps {
        get {
            return occupiedSteps;
        }
        private set {
            occupiedSteps = value;
        }
    }

    /// <summary>
    /// Starts false on every new Character.
    /// </summary>
    bool isStepRewardTaken;
    public bool IsStepRewardTaken {
        get {
            return isStepRewardTaken;
        }
        private set {
            isStepRewardTaken = value;
        }
    }

    int[] missionDropRewards;
    public int[] MissionDropRewards {
        get {
            return missionDropRewards;
        }
        private set {
            missionDropRewards = value;
        }
    }

    int missionRage;
    public int MissionRage {
        get {
            return missionRage;
        }
        private set {
            missionRage = value;
        }
    }

    /// <summary>
    /// Two levels of shared references: callers reaching through this property can change both the
    /// outer dictionary and each inner reward list.
    /// </summary>
    Dictionary<int, List<Reward>> remainingStepRewards;
    public Dictionary<int, List<Reward>> RemainingStepRewards {
        get {
            return remainingStepRewards;
        }
        private set {
            remainingStepRewards = value;
        }
    }

    Dictionary<int, int> missionEvents;
    public Dictionary<int, int> MissionEvents {
        get {
            return missionEvents;
        }
        private set {
            missionEvents = value;
        }
    }

    /// <summary>
    /// Nested map returned by reference; an inner dictionary must exist under a key before values
    /// can be stored in it.
    /// </summary>
    Dictionary<int, Dictionary<int, int>> missionEventRewards;
    public Dictionary<int, Dictionary<int, int>> MissionEventRewards {
        get {
            return missionEventRewards;
        }
        private set {
            missionEventRewards = value;
        }
    }

    Dictionary<int, MissionEventStatus> missionEventStatuses;
    public Dictionary<int, MissionEventStatus> MissionEventStatuses {
        get {
            return missionEventStatuses;
        }
        private set {
            missionEventStatuses = value;
        }
    }

    int activeTeleporter;
    public int ActiveTeleporter {
        get {
            return activeTeleporter;
        }
        private set {
            activeTeleporter = value;
        }
    }

    int currentMissionForTask;
    public int CurrentMissionForTask {
        get {
            return currentMissionForTask;
        }
        private set {
            currentMissionForTask = value;
        }
    }

    /// <summary>
    /// Starts false and is an independent flag; assigning one of the slot fields below does not set
    /// it.
    /// </summary>
    bool equipmentChanged;
    /// <summary>
    /// Each of the six slot fields is null until an Equipment is assigned to it.
    /// </summary>
    Equipment head;
    Equipment body;
    Equipment hands;
    Equipment feet;
    Equipment weapon;
    Equipment offWeapon;
    EquipmentUpgradeType weaponEquipmentUpgradeType;
    EquipmentUpgradeType CharaterEquipmentUpgradeType;
    /// <summary>
    /// Both values are declared together and both start at 0.
    /// </summary>
    int equipmentExp, maxEquipmentExp;
    Guard FirstGuard;
    int Gold;//游戏币(玩家指)
    ChallengeCharacter[] robSlaves;

    bool arenaUnlocked;

    /// <summary>
    /// A separate field from arenaCoolingtime, declared further down; the names differ only by the
    /// underscore, so writing one leaves the other unchanged.
    /// </summary>
    TimeSpan _arenaCoolingtime;
    bool arenaCanRefresh;

    int overflowArenaCount;

    bool arenaChallenged;
    TimeSpan arenaRefreshCoolingTime;
    TimeSpan extraArenaCoolingTime;
    int arenaBuyCount;
    /// <summary>
    /// A public field, not a property, so any code can overwrite it directly; it reads
    /// DateTime.MinValue until assigned.
    /// </summary>
    public DateTime ArenaCoolingStartTime;
    int arenaRank;
    /// <summary>
    /// Starts false for each new instance.
    /// </summary>
    bool _isDisposed;
    #region property.

    // 神使相关
    bool sacrificeUnlocked;
    /// <summary>
    /// Both cooling times start at TimeSpan.Zero.
    /// </summary>
    TimeSpan sacrificeCoolingTime;
    TimeSpan wishCoolingTime;
    bool wishUnlocked;
    bool conjureUnlocked;
    bool isStarSoulRecieved;			// 是否召唤星魂成功 因为三件套是需要召唤 所以这里需要一个确认
    int blueConjureCount;
    int blueConjureTimes;				// 蓝召次数
    List<ConjureOutputBase> conjureOutputBase;  //召唤物类
    bool isTenConjure;					// 十连召唤
    int hallowPowerRank;
    int hallowPowerScoreUpdate;     // 圣殿实力排名变化 由服务器返回
    bool hallowsUnlocked;
    bool isGoddessExist;				// 思源瑞子是否存在
    int growSacrificeTicket;			// 成神召唤券
    string goddessName;				// 魔塔牺牲后思源瑞子的名字
    int maxSacrificeScore;
    int maxHallowsScore;
    int[] wishScores;
    bool isExpeditionUnlocked;
    int maxExpeditionLevel;         // 远征最高击杀

    /// <summary>
    /// Created with four slots when each Character is constructed, and every slot starts null.
    /// challengeNames and challengeSlavesData have the same length, so index i lines up across the
    /// three arrays only as long as writers use the same index.
    /// </summary>
    ChallengeCharacter[] challengeSlaves = new ChallengeCharacter[4];
    string[] challengeNames = new string[4];				// 挑战奴隶名称(层级+名字+力量 依次)
    string[] challengeSlavesData = new string[4];			// 挑战奴隶对象序列化
    bool labyrinthNeedRefresh;

    /// <summary>
    /// A separate field from labyrinthCoolingTime in the main-frame block; assigning one does not
    /// change the other.
    /// </summary>
    TimeSpan _labyrinthCoolingTime;
    bool isRecoverLabyrinthCoolingTime;
    bool isExtraLabyrinthBugged;
    TimeSpan labyrinthRefreshCoolingTime;
    /// <summary>
    /// A public field like ArenaCoolingStartTime; it stays DateTime.MinValue until some code sets
    /// it.
    /// </summary>
    public DateTime ChallengeCoolingStartTime;

    List<Goddess> goddesses;

    bool missionUnlocked;
    bool sanctuaryUnlocked;
    bool waypointUnlocked;
    bool nameChangable;
    int addSpiritCount;					// 加传神力次数
    bool isGoddessPromoted;				// 是否是拉比斯坎塔（化神）
    int StarSoulAmount;					// 仅女神使用
    int ExpForTower;					// 魔神塔祭祀转换的经验
    int GoldForTower;					// 魔神塔祭祀转换的金钱
    int k;								// 系数
    int addedSpiritCount;				// 补给传神力的次数
    int maxWishScore;
    int towerLevel;
    int towerFloor;
    int towerSacrificeCount;
    int towerRefreshCount;
    int towerBestFloor;
    int towerResetCount;

    string[] expeditionItems;
    int expeditionLevel;
    int expeditionCount;
    int expeditionResetCount;
    int expeditionTrumpCount;
    float expeditionBonusRate;

    int titanLevel;
    bool titanUnlocked;
    int titanExp;
    int titanStarLevel;
    bool isTitanAwakened;
    int titanPower;

    bool demonSoulUnlocked;
    int demonSoulLevel;
    int demonSoulExp;
    int demonSoulPoint;
    int demonSoulResetCount;
    int demonSoulAttack;
    int demonSoulDefense;
    bool isDemonSoulUpgrading;
    int demonSoulHP;
    int demonSoulSpirit;
    int demonSoulResistance;
    int demonSoulRage;
    int demonSoulCritical;
    int demonSoulDodge;
    int demonSoulHit;
    bool isDemonSoulActivated;
    bool isDemonSoulChanged;
    int demonSoulNodeCount;
    /// <summary>
    /// Null until assigned; demonSoulNodeCount is a separate int and is not derived from this
    /// array's length.
    /// </summary>
    DemonSoulNode[] demonSoulNodes;

    bool worldBossUnlocked;
    int worldBossLevel;
    int worldBossDamage;
    bool isWorldBossAttacking;
    int worldBossAttackCount;
    TimeSpan worldBossCoolingTime;
    int worldBossRank;
    int worldBossRewardCount;
    bool isWorldBossRecovered;
    TimeSpan guildCoolingTime;
    int guildContribution;

    #endregion

    #endregion

    #region events

    /// <summary>
    /// These five lists are static, so every Character instance shares them. Each starts empty when
    /// the type is initialized, and entries added through any one character are seen by all.
    /// List&lt;T&gt; is not thread-safe, so concurrent writers would need their own locking.
    /// </summary>
    static List<MethodInfo> allDefaultInit = new List<MethodInfo>();
    static List<MethodInfo> allPartialRefresh = new List<MethodInfo>();
    static List<MethodInfo> allPartialRegisterEvent = new List<MethodInfo>();
    static List<MethodInfo> allPartialDispose = new List<MethodInfo>();
    static List<MethodInfo> allPartialForwardTime = new List<MethodInfo>();
    #endregion

    bool isStarSoulMail;

    #region View_MainFrame

    RoleType roleRank;
    FightingMode fightingMode;
    int meltHP;
    int meltRage;
    int meltAttack;
    int meltSpirit;
    int meltDefense;
    int meltResistance;
    int addLevel;
    int addStarLevel;
    int labyrinthCount;
    int extraLabyrinthCount;
    int labyrinthBuyCount;
    int extraLabyrinthBuyCount;
    TimeSpan labyrinthCoolingTime;
    GrowthFactor growthFactor;
    float captureRate;
    bool serviceFlag;
    TimeSpan achievementCoolingTime;
    bool forgingGuard;
    int attackStone;
    int forgeTimes;

    #endregion

    Dictionary<int, int> achievmentGoalsProgress;
    bool extraAchievementUnlocked;
    bool extraAchievementForceRefresh;
    bool achievementRefreshing;

    #region new events

    /// <summary>
    /// A public field that is null until some code assigns an opponent.
    /// </summary>
    public PVPCharacter PVPOpponent;

    #endregion

    int level;

    int starLevel;

    /// <summary>
    /// These collections are null until assigned, so callers must create a list or dictionary
    /// before adding entries.
    /// </summary>
    List<int> allSkills;
    List<int> autoRebornSkills;
    int skillTypeCount;
    Dictionary<int, int> slaveGrowupLevel;
    Dictionary<int, int> conjureTotalValue;
    int[] pieceConjureProgress;
    Dictionary<int, int> genieAmount;
    int[] genieAdorationProgress;
    SlaveAttribute[] playerSlaveAttributes;
    SlaveAttribute[] temporarySlaveAttributes;
    RobSlaveAttribute[] robSlaveAttributes;
    int[] capturedSlaveRankList;
    /// <summary>
    /// Per-slot arrays of TimeSpan and DateTime; their elements start at TimeSpan.Zero and
    /// DateTime.MinValue once the arrays are created.
    /// </summary>
    TimeSpan[] captureDesireTimeLeft;
    DateTime[] sellTime;
    bool canCaptureSlave;
    bool hasCaptureInjury;
    int skilledSlaveAttack;
    TimeSpan guardForgeTime;
    SlaveRecord[] slaveRecords;
    List<int> capturedSlaveIndex;
    int currentCaptureIndex;
    Dictionary<int, HallowPowerInfo> levelHallowPowerInfos;
    int conjureConsumeReduction;
    int wishConsumeReduction;
    int protectRate;                //bless
    int blessAttack;
    int blessExp;
    int blessRevivalRate;
    int blessGold;
    int blessSpirit;
    int blessSlaveGrowRate;
    int maxBlessSlaveRank;
    bool isUseGodPower;
    bool needtoActiveGodPowerConfirm;
    bool needtoActiveGodPowerText;
    bool isMarkMessageShowed;

    List<Pet> pets;
    bool petAmountReachLimite;
    EquipmentUpgradeType PetEquipmentUpgradeType;
    bool isPetCompanion;
    int petCompanionIndex;
    DateTime petCompanionStartTime;
    int summonNumber;         // 召唤次数

    DragonType petDragonLevel;
    bool isStarSoulExist;
    TimeSpan starSoulCoolingTime;
    bool isConjuringStarSoul;
    int costStarSoulAmount;
    int starSoulCoolingCDCount;

    int marketCount;
    int mineCount;
    bool isStarSoulInMarket;
    bool canSteal;
    int stealCount;
    int petEvoSoulCount;
    bool isPetCoolingDown;
    int petCoolingCDCount;      // 宠物CD次数
    int petCountInfluence;      // 宠物数量影响
    int petLimite;
    int petFeedCount;
    int petTrainCount;
    int petEvolveCount;
    int petRenameCount;
    int petFreeSummonCount;
    int petSoulAmount;
    List<int> lockedPetIndex;

    int vipLevel;
    List<int> receivedVipGifts;

    List<SignInOutput> signInOutputs;
    bool autoSignIn;

    /// <summary>
    /// Keyed by enum value, so it holds at most one AchievementInfo per AchievementTaskType;
    /// storing again under the same key replaces the earlier entry.
    /// </summary>
    Dictionary<AchievementTaskType, AchievementInfo> AchievementInfos;
    public bool CanRecieveAchievement;

    /// <summary>
    /// 补足
    /// </summary>
    int adoreGodCount;       		// 膜拜魔神次数
    int addAdoreGodCount;    		// 追加膜拜次数
    int sacrificeCount;      		// 祭师祭祀次数
    int[] freePieceConjureProgress;	    // 免费召唤魔核进度
    Dictionary<int, int> doubleRates;		// 全属性加倍活动

    Dictionary<int, MissionEventStatus> titanEventStatuses;
    TitanConsumeInfo titanConsumeInfo;
    TitanCharacter titanCharacter;
    Dictionary<RewardType, int> titanRewards;
    Dictionary<int, int> titanGoalsProgress;
    List<int> titanReceivedRewards;
    bool isTitanFighting;
    bool titanNeedRefresh;
    bool hasNewNotice;
    int noticeVersion;
    /// <summary>
    /// Each NoticeType maps to one list of notices; a list has to be created for a type before
    /// notices can be appended to it.
    /// </summary>
    Dictionary<NoticeType, List<NoticeInfo>> allNotices;
    int unreadChatCount;
    /// <summary>
    /// A first-in, first-out queue: Dequeue returns the oldest message. unreadChatCount and
    /// hasNewChat are separate fields that enqueueing does not update.
    /// </summary>
    Queue<ChatMsg> chatMessages;
    bool hasNewChat;

    Dictionary<DailyTaskType, DailyTaskInfo> DailyTaskInfos;
    bool DailyTaskRefreshing;
    bool hasClickFeedBackButton;

    #region shop
    /// <summary>
    /// 商店信息 包含蓝钻商店 黄钻商店 神秘物品商店
    /// </summary>
    Dictionary<ShopType, Dictionary<int, ShopItemInfo>> shopInfos;
    /// <summary>
    /// 自动刷新的商店 还剩余的时间
    /// </summary>
    Dictionary<ShopType, int> vipRefreshTimes;
    /// <summary>
    /// 购买依然有效但是到了刷新时间的表 需特别注意
    /// </summary>
    Dictionary<ShopType, List<int>> needRefreshItemIndex;
    /// <summary>
    /// 自动刷新的剩余时间
    /// </summary>
    int autoRefreshSecondsLeft;
    /// <summary>
    /// 设定的刷新时间
    /// </summary>
    int nextRefreshHour;
    /// <summary>
    /// 购买点券后刷新
    /// </summary>
    int buyExtraRefreshCount;
    #endregion

    /// <summary>
    /// A public mail field keyed by string and null until assigned; with Dictionary's indexer,
    /// writing an existing key replaces that mail, while Add throws on a duplicate key.
    /// </summary>
    public Dictionary<string, Mail> Mails;
    bool isRecoverDailyMailCount;


    Dictionary<string, int> tertiaryPreferedSlaveAttribute;
    Dictionary<string, int> secondaryLevelSlaveAttribute;
    /// <summary>
    /// An array of dictionaries: once the array is allocated, each element stays null until its own
    /// dictionary is created.
    /// </summary>
    Dictionary<string, int>[] secondaryRankSlaveAttribute;
    Dictionary<string, int> secondaryPriceSlaveAttribute;
    Dictionary<string, int>[] secondSlaveAttribute;
    Dictionary<string, int>[] secondSpecialAttribute;
    int secondaryPreferedProityNode;
    int captureSlaveRank;
    ChallengeCharacter[] arenaSlaves;
    bool arenaSlavesGenerated;
    TimeSpan arenaCoolingtime;
    bool isRecoverArenaCoolingTime;
    int extraArenaCount;
    List<int> sanctuaryIndices;
    int sanctuaryLevel;
    int sanctuaryCount;
    int gainHPRate;
    /// <summary>
    /// Public, like the other cooling start times, and DateTime.MinValue until set.
    /// </summary>
    public DateTime SanctuaryCoolingStartTime;
    int tertiaryPreferedNode;
    int conjureCountInfluence;
    int hallowsCountInfluence;
    bool isRecoverSanctuaryCoolingTime;
    TimeSpan sanctuaryCoolingTime;

    /// <summary>
    /// Keyed by RewardType, so each reward type has at most one count stored.
    /// </summary>
    Dictionary<RewardType, int> ExtraRewards;
    Dictionary<int, int> slavePieces;
}
}
