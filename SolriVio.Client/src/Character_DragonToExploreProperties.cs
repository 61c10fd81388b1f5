using System;
using System.Collections.Generic;
using SolriVio.Base;

namespace SolriVio.Client
{
    /// <summary>
    /// 表示客户端角色
    /// </summary>
    public partial class Character : SimpleCharacter, IDisposable
    {
        #region 龙

        /// <summary>
        /// 龙怪冷却剩余时间
        /// </summary>
        public TimeSpan DragonCoolDuration { get; private set; }

        /// <summary>
        /// 能否挑战龙
        /// </summary>
        public bool CanChallengeDragon { get; private set; }

        /// <summary>
        /// 龙怪id
        /// </summary>
        public int DragonMonsterGroup { get; private set; }

        /// <summary>
        /// 龙数据接收时
        /// </summary>
        public event Action OnDragonDataRecieved;

        /// <summary>
        /// 龙伤害次数重置时
        /// </summary>
        public event Action OnDragonDayChanged;

        /// <summary>
        /// 龙冷却时间强制清零时
        /// </summary>
        public event Action OnDragonCoolingTimeCleared;

        /// <summary>
        /// 剩余挑战次数被修改时
        /// </summary>
        public event Action OnDragonChanged;

        /// <summary>
        /// 龙冷却时间被修改时
        /// </summary>
        public event Action OnDragonCoolingTimeChanged;

        /// <summary>
        /// 龙冷却开始时
        /// </summary>
        public event Action OnDragonCoolingTimeStarted;

        /// <summary>
        /// 与龙的战斗结束时
        /// </summary>
        public event Action OnDragonCombatEnded;
        #endregion

        #region 神之试炼

        /// <summary>
        /// 当前棒子的挑战次数
        /// </summary>
        public int GodTrialChallengeTimes { get; private set; }

        /// <summary>
        /// 当前棒子的最高伤害
        /// </summary>
        public int GodTrialTopDamage { get; private set; }

        /// <summary>
        /// 通过自动挑战获取的 GodTrialReward 的女神ID
        /// </summary>
        public int GodTrialGoddessId { get; private set; }

        /// <summary>
        /// Whether the god trial can currently be challenged.
        /// </summary>
        public bool CanChallengeGodTrial { get; private set; }

        /// <summary>
        /// Whether the next god trial challenge is the first one.
        /// </summary>
        public bool IsFirstGodTrialChallenge { get; private set; }

        /// <summary>
        /// Raised when god trial data arrives.
        /// </summary>
        public event Action OnGodTrialRecieved;

        /// <summary>
        /// 与神之试炼的战斗结束时
        /// </summary>
        public event Action<int> OnGodTrialCombatEndChanged;
        #endregion

        #region VIP


        /// <summary>
        /// VIP卡剩余天数
        /// </summary>
        public int VipCardDuration { get; private set; }

        /// <summary>
        /// 累计购买gem数
        /// </summary>
        public int TotalSavedGem { get; private set; }

        /// <summary>
        /// 是否已经领取VIP卡奖励
        /// </summary>
        public bool IsVipCardRewardGot { get; private set; }

        /// <summary>
        /// 当天荣耀购买次数
        /// </summary>
        public int VipVitalityBuyTimes { get; private set; }

        /// <summary>
        /// 当天的竞技额外购买挑战次数
        /// </summary>
        public int VipArenaBuyChallengeTimes { get; private set; }

        /// <summary>
        ///  当天的冥界圣殿额外购买挑战次数
        /// </summary>
        public int VipTrialSiteBuyChallengeTimes { get; private set; }

        /// <summary>
        /// 当天额外    测试时间   购买次数
        /// </summary>
        public int VipBleedSlaveTimes { get; private set; }

        /// <summary>
        /// 当天额外重置试炼次数
        /// </summary>
        public int VipEliteResetTimes { get; private set; }

        /// <summary>
        /// 当天额外领取霸图挑战奖励次数
        /// </summary>
        public int VipExpeditionRewardTimes { get; private set; }

        /// <summary>
        /// 当天额外重置商店次数
        /// </summary>
        public int VipShopResetTimes { get; private set; }

        /// <summary>
        /// 当天额外兑换金币次数
        /// </summary>
        public int VipExchangeMoneyTimes { get; private set; }
        /// <summary>
        /// 当天额外购买恶魔之魂的次数
        /// </summary>
        public int VipDemonSoulBuyTimes { get; private set; }

        /// <summary>
        /// 已领取过的充值提示的索引列表
        /// </summary>
        public List<int> FirstCharges { get; private set; }

        public int VipLevel
        {
            get
            {
                return vipLevel;
            }
            private set
            {
                // The event fires after the field is assigned, so handlers reading VipLevel
                // see the new level; it fires only on a real change.
                bool changed = vipLevel != value;
                vipLevel = value;
                if (changed && OnVipLevelChanged != null) OnVipLevelChanged();
            }
        }

        /// <summary>
        /// 服务器给的 VIP 数据刷新时激发
        /// </summary>
        public event Action OnVipDataRefreshed;

        /// <summary>
        /// 服务器给的 VIP 数据恢复默认时激发
        /// </summary>
        public event Action OnVipDataRecovered;

        /// <summary>
        /// 累计购买GEM变化时
        /// </summary>
        public event Action OnTotalSavedGemChanged;

        /// <summary>
        /// VIP等级变化时
        /// </summary>
        public event Action OnVipLevelChanged;

        /// <summary>
        /// 领取VIP卡奖励时
        /// </summary>
        public event Action OnVipCardRewardGot;

        #endregion

        #region 签到

        /// <summary>
        /// 已领取的签到天数
        /// </summary>
        public List<int> RecievedSignInIndexes { get; private set; }

        /// <summary>
        /// 当月签到列表
        /// </summary>
        public List<SignInOutput> SignInOutputs { get; private set; }

        /// <summary>
        /// 当天是否已经签到领取
        /// </summary>
        public bool HasRecieveTodaySignInReward { get; private set; }

        /// <summary>
        /// 签到领取成功时
        /// </summary>
        public event Action<int> OnSignInSuccessed;

        /// <summary>
        /// SignInOutputs更新
        /// </summary>
        public event Action OnSignInOutputRefreshed;

        /// <summary>
        /// RecievedSignInIndexes更新
        /// </summary>
        public event Action OnRecieveSignInRefreshed;

        /// <summary>
        /// RecievedSignInIndexes改变
        /// </summary>
        public event Action OnRecieveSignInChanged;

        #endregion

        #region 成就
        /// <summary>
        /// 成就内容
        /// </summary>
        public Dictionary<AchievementTaskType, AchievementInfo> Achievements { get; private set; }

        /// <summary>
        /// 成就数据更新事件
        /// </summary>
        public event Action<AchievementTaskType, int, int, AchievementCompleteType> OnAchievementInfoRefreshed;
        #endregion

        #region 巨人旅途

        /// <summary>
        /// 巨人旅途可重置次数上限
        /// </summary>
        public int MaxTitanResetTimes { get; private set; }

        /// <summary>
        /// 已重置次数
        /// </summary>
        public int TitanResetTimes { get; private set; }

        /// <summary>
        /// 当前旅途步数
        /// </summary>
        public int CurrentTitanStep { get; private set; }

        /// <summary>
        /// 已被玩家占用的步数
        /// </summary>
        public int[] OccupiedTitanSteps { get; private set; }

        /// <summary>
        /// 事件ID到事件步数的映射表
        /// </summary>
        public Dictionary<int, int> TitanEvents { get; private set; }

        /// <summary>
        /// 事件的状态表
        /// </summary>
        public Dictionary<int, MissionEventStatus> TitanEventStatuses { get; private set; }

        /// <summary>
        /// 遭遇巨人的消耗物
        /// </summary>
        public TitanConsumeInfo TitanConsume { get; private set; }

        /// <summary>
        /// 对手信息
        /// </summary>
        public TitanCharacter TitanOpponent { get; private set; }

        /// <summary>
        /// 道具奖励
        /// </summary>
        public Dictionary<RewardType, int> TitanPropRewards { get; private set; }

        /// <summary>
        /// 物品奖励
        /// </summary>
        public Dictionary<int, int> TitanItemRewards { get; private set; }

        /// <summary>
        /// 已经领取一次奖励的步数
        /// </summary>
        public List<int> TitanRewardTakenSteps { get; private set; }

        /// <summary>
        /// 能否重置巨人旅途
        /// </summary>
        public bool CanResetTitan { get; private set; }

        /// <summary>
        /// 能否和巨人战斗
        /// </summary>
        public bool CanCombatTitan { get; private set; }

        /// <summary>
        /// 是否是第一次和巨人战斗
        /// </summary>
        public bool IsFirstTitanCombat { get; private set; }

        /// <summary>
        /// 旅途目前进度
        /// </summary>
        public int TitanProgress { get; private set; }

        /// <summary>
        /// 玩家正在占用的步数,正在走向下一步时激发
        /// </summary>
        public event Action<int, Action> OnPreJumpToTitanStep;

        /// <summary>
        /// 走到某一步触发事件时激发，参数是事件ID
        /// </summary>
        public event Action<int> OnTitanEventFired;

        /// <summary>
        /// 探索过事件后激发，参数是事件ID
        /// </summary>
        public event Action<int> OnTitanEventOpened;

        /// <summary>
        /// 事件完成时激发，参数是事件ID
        /// </summary>
        public event Action<int> OnTitanEventFinished;

        /// <summary>
        /// 当前进度走完时
        /// </summary>
        public event Action OnTitanInfoEnded;

        /// <summary>
        /// 刷新巨人对手
        /// </summary>
        public event Action OnTitanOpponentRefreshed;

        /// <summary>
        /// 刷新对手时收到失败的回复
        /// </summary>
        public event Action OnRequestTitanOpponentFailed;

        /// <summary>
        /// 旅途进度被清除时
        /// </summary>
        public event Action OnTitanProgressReset;

        /// <summary>
        /// 剩余挑战次数被修改时
        /// </summary>
        public event Action OnTitanResetTimesChanged;

        /// <summary>
        /// 过关奖惩获得时
        /// 
        /// 道具奖励：key：道具类型  value：数量
        /// 物品奖励；key：物品ID   value：数量
        /// </summary>
        public event Action<int, Dictionary<RewardType, int>, Dictionary<int, int>> OnTitanStepBonus;

        /// <summary>
        /// 旅途进度被修改时
        /// </summary>
        public event Action OnTitanProgressChanged;
        #endregion
        /// <summary>
        /// 玩家是否在巨人阵容中且消耗物仍存活
        /// </summary>
        public bool IsInTitanFormation
        {
            get
            {
                // True only when the player has a Titan formation slot, and the consumable exists
                // and is still alive; a null TitanConsume yields false rather than throwing.
                return GetFormationIndex(FormationType.Titan, this.UID) != -1 && this.TitanConsume != null && this.TitanConsume.Alive;
            }
        }

        #region 世界频道
        /// <summary>
        /// 世界聊天发送消息次数，服务器端记录，0-3
        /// </summary>
        public int WorldChatMsgSendTimes { get; private set; }

        /// <summary>
        /// 世界聊天消息队列
        /// </summary>
        public Queue<ChatMsg> WorldChatMessages { get; private set; }

        /// <summary>
        /// 是否重新从服务器获取世界聊天信息
        /// </summary>
        public bool ShouldRefetchWorldChatInfo { get; private set; }

        /// <summary>
        /// 收到新的世界聊天消息
        /// </summary>
        public event Action<ChatMsg> OnWorldChatMessageReceived;

        /// <summary>
        /// 消息队列清理完毕
        /// </summary>
        public event Action OnLastWorldChatMessageDeleted;

        /// <summary>
        /// 消息剩余电量发生改变
        /// </summary>
        public event Action OnWorldChatMsgSendTimesChanged;

        /// <summary>
        /// 世界聊天数据全部获取完毕
        /// </summary>
        public event Action OnWorldChatInfoEnd;
        #endregion

        #region 每日任务
        /// <summary>
        /// 每日任务信息
        /// </summary>
        public Dictionary<DailyTaskType, DailyTaskInfo> DailyTasks { get; private set; }

        /// <summary>
        /// 当前周是否可以领取每日任务奖励
        /// </summary>
        public bool CanTakeDailyTasks { get; private set; }

        /// <summary>
        /// 单条记录被修改
        /// </summary>
        public event Action<DailyTaskType, DailyTaskInfo> OnDailyTaskInfoRefreshed;

        /// <summary>
        /// 单条记录可领取奖励
        /// </summary>
        public event Action<DailyTaskType> OnRecieveDailyTaskSuccessed;

        /// <summary>
        /// 重置所有记录
        /// </summary>
        public event Action OnDailyTaskReseted;
        #endregion

        #region 商店
        /// <summary>
        /// 是否商店已经开放
        /// </summary>
        public bool HasShopOpened { get; private set; }

        /// <summary>
        /// 当前出售物品列表
        /// </summary>
        public Dictionary<ShopType, Dictionary<int, ShopItemInfo>> ShopSellItems { get; private set; }

        /// <summary>
        /// 每一种商店的下次刷新时间
        /// </summary>
        public Dictionary<ShopType, int> ShopNextRefreshTime { get; private set; }

        /// <summary>
        /// 已经购买过的捐赠物品列表
        /// </summary>
        public Dictionary<ShopType, List<int>> ShopBuyItems { get; private set; }

        /// <summary>
        /// 竞技场商店当前购买次数
        /// </summary>
        public int ArenaShopBuyTimes { get; private set; }

        /// <summary>
        /// 巨人商店当前购买次数
        /// </summary>
        public int TitanShopBuyTimes { get; private set; }

        /// <summary>
        /// 神殿商店当前购买次数
        /// </summary>
        public int SanctuaryShopBuyTimes { get; private set; }

        /// <summary>
        /// 刷新出售物品列表时
        /// </summary>
        public event Action OnShopItemRefreshed;

        /// <summary>
        /// 已经购买过的捐赠物品列表发生改变
        /// </summary>
        public event Action OnBuyShopItemsRefreshed;

        /// <summary>
        /// 已经购买物品时
        /// </summary>
        public event Action OnShopItemBuyed;

        /// <summary>
        /// 刷新出售物品列表时,以及出售物品数量为0，【当剩余时间减少时】
        /// </summary>
        public event Action OnShopItemsRefreshFinished;

        /// <summary>
        /// 商店开放时
        /// </summary>
        public event Action OnShopOpened;

        /// <summary>
        /// 当剩余时间有变化时
        /// </summary>
        public event Action OnRefreshNextTimeChanged;

        /// <summary>
        /// 购买次数清零时
        /// </summary>
        public event Action OnShopInfoReseted;
        #endregion

        #region 邮件
        /// <summary>
        /// 是否有未领取的邮件
        /// </summary>
        public bool HasUnfinishedMails { get; private set; }

        /// <summary>
        /// 收到邮件时(还没领取)
        /// </summary>
        public event Action<Mail> OnMailReceived;

        /// <summary>
        /// 领取邮件时
        /// 
        /// string参数：邮件ID
        /// bool参数：【是否成功领取奖励】，奖励放到背包满了的时候，是失败的
        /// 
        /// Dictionary：【道具的类型 Key和物品的ID Key】
        /// </summary>
        public event Action<string, bool,Dictionary<RewardType, int>,Dictionary<int, int>> OnTakeMailRewardsResult;

        /// <summary>
        /// 领取邮件后，剩余未领取邮件中没有奖励，则没有激发OnTakeMailRewards
        /// </summary>
        public event Action OnMailRewardsTaken;

        /// <summary>
        /// 查看邮件后
        /// </summary>
        public event Action OnMailRead;
        #endregion

        #region 阵容
        /// <summary>
        /// 探索阵容
        /// </summary>
        public Dictionary<string, int> FormationForMission { get; private set; }

        /// <summary>
        /// 竞技场防守阵容
        /// </summary>
        public Dictionary<string, int> FormationForPVPGuard { get; private set; }

        /// <summary>
        /// 奴隶场敌人的竞技场阵容
        /// </summary>
        public Dictionary<string, int>[] FormationForSlaveGuard { get; private set; }

        /// <summary>
        /// 巨人阵容
        /// </summary>
        public Dictionary<string, int> FormationForTitan { get; private set; }
      
        /// <summary>
        /// 神殿、冥界竞技场 守卫阵容
        /// </summary> 
        public Dictionary<string, int>[] FormationForSanctuaryGuard { get; private set; }

        /// <summary>
        /// 神殿、冥界竞技场 进攻阵容 只保存Sanctuary
        /// </summary>
        public Dictionary<string, int>[] FormationForSanctuary { get; private set; }

        /// <summary>
        /// 请求阵容信息返回时
        /// </summary>
        public event Action OnFormationForMissionEnd;

        /// <summary>
        /// 请求竞技场阵容返回时
        /// </summary>
        public event Action OnFormationForPVPGuardEnd;

        /// <summary>
        /// 修改竞技场阵容成功时
        /// </summary>
        public event Action OnChangePVPGuardFormationSucceeded;

        /// <summary>
        /// 修改竞技场阵容失败时
        /// </summary>
        public event Action OnChangePVPGuardFormationFailed;

        /// <summary>
        /// 请求奴隶场阵容信息返回时
        /// </summary>
        public event Action OnFormationForSlaveGuardEnd;

        /// <summary>
        /// 修改巨人阵容成功
        /// </summary>
        public event Action OnChangeTitanFormationSucceeded;

        /// <summary>
        /// 修改巨人阵容失败
        /// </summary>
        public event Action OnChangeTitanFormationFailed;

        /// <summary>
        /// 修改奴隶场阵容成功时
        /// </summary>
        public event Action<string> OnChangeSlaveGuardFormationSucceed;

        /// <summary>
        /// 修改奴隶场阵容失败时
        /// </summary>
        public event Action<string> OnChangeSlaveGuardFormationFailed;

        /// <summary>
        /// 请求神殿竞技场阵容信息返回时
        /// </summary>
        public event Action OnFormationForSanctuaryGuardEnd;

        /// <summary>
        /// 神殿、冥界竞技场 服务器修改守卫阵容 成功时
        /// </summary>
        public event Action OnSanctuaryChangedGuardFormationSucceed;

        /// <summary>
        /// 神殿、冥界竞技场 服务器修改守卫阵容 失败时
        /// </summary>
        public event Action OnSanctuaryChangedGuardFormationFailed;

        /// <summary>
        /// 神殿、冥界竞技场 本地修改守卫阵容 成功时
        /// </summary>
        public event Action OnSanctuaryChangedGuardFormationClientSucceed;
        #endregion

        #region 神殿竞技场

        /// <summary>
        /// Ranking in the sanctuary arena; changes are announced through OnSanctuaryRankingChanged.
        /// </summary>
        public int SanctuaryRanking { get; private set; }

        /// <summary>
        /// 8个对手的挑战次数。
        /// </summary>
        public int SanctuaryChallengeTimes { get; private set; }

        /// <summary>
        /// 排名最靠近的8个对手。
        /// </summary>
        public ChallengeCharacter[] SanctuaryOpponents { get; private set; }

        /// <summary>
        /// 是否正在冷却中。
        /// </summary>
        public bool IsInSanctuaryCooling { get; private set; }

        /// <summary>
        /// 冷却时间
        /// </summary>
        public TimeSpan SanctuaryCoolingDuration { get; private set; }

        /// <summary>
        /// 是否能挑战冥界圣殿竞技场。可挑战次数>0 并且 不在冷却中。
        /// </summary>
        public bool CanChallengeInSanctuary { get; private set; }

        /// <summary>
        /// 购买冥界竞技场挑战次数所需GEM
        /// </summary>
        public int BuySanctuaryChallengeTimeNeedGem { get; private set; }

        /// <summary>
        /// 神殿、冥界竞技场 进攻阵容前6个回合对应的索引
        /// </summary>
        public List<int> SanctuaryRounds { get; private set; }

        /// <summary>
        /// 当前轮数
        /// </summary>
        public int SanctuaryCurrentRound { get; private set; }

        /// <summary>
        /// 神殿、冥界竞技场 积分
        /// </summary>
        public int SanctuaryPoint { get; private set; }

        /// <summary>
        /// 神殿、冥界竞技场 总积分
        /// </summary>
        public int TotalSanctuaryPoint { get; private set; }

        /// <summary>
        /// 神殿、冥界竞技场 排名更新
        /// </summary>
        public event Action OnSanctuaryRankingChanged;

        /// <summary>
        /// 当最近的对手被消灭时，替换为新的8个排名最近的对手。
        /// </summary>
        public event Action OnSanctuaryOpponentsReset;

        /// <summary>
        /// 单条8个对手记录刷新了
        /// </summary>
        public event Action<int> OnSanctuaryOpponentChanged;

        /// <summary>
        /// 神殿、冥界竞技场 总共挑战次数发生改变
        /// </summary>
        public event Action OnSanctuaryChallengeTimesChanged;

        /// <summary>
        /// 神殿、冥界竞技场 冷却结束
        /// </summary>
        public event Action OnSanctuaryCoolingEliminated;

        /// <summary>
        /// 神殿、冥界竞技场 IsInSanctuaryCooling 改变
        /// </summary>
        public event Action OnIsInSanctuaryCoolingChanged;

        /// <summary>
        /// 神殿、冥界竞技场 设置时间
        /// </summary>
        public event Action OnSanctuaryCoolingDurationSet;

        /// <summary>
        /// 神殿竞技场 结束冷却
        /// </summary>
        public event Action OnSanctuaryCoolingEnded;

        /// <summary>
        /// 收到服务器发来的，神殿、冥界竞技场奖励
        /// 道具类型 索引列表 
        /// 物品列表 索引图鉴
        /// </summary>
        public event Action<Dictionary<RewardType, int>, Dictionary<int, int>> OnSanctuaryReward;

        /// <summary>
        /// 收到神殿竞技场挑战是无效的时
        /// </summary>
        public event Action<ChallengeValidation> OnSanctuaryChallengeInvalid;

        /// <summary>
        /// 神殿竞技场更改重置指定个人挑战花费的GEM
        /// </summary>
        public event Action OnSanctuaryChallengeTimeNeedGemChanged;

        /// <summary>
        /// 真正领取到奖励时。
        /// </summary>
        public event Action OnSanctuaryReceivedReward;

        /// <summary>
        /// 神殿、冥界竞技场 修改了回合顺序。
        /// 
        /// 服务器确认 成功
        /// </summary>
        public event Action OnSanctuaryChangeFormationSucceed;

        /// <summary>
        /// 神殿、冥界竞技场 修改了回合顺序。
        /// 
        /// 服务器确认 失败
        /// </summary>
        public event Action OnSanctuaryChangeFormationFailed;

        /// <summary>
        /// 神殿、冥界竞技场 回合顺序修改了
        /// </summary>
        public event Action OnSanctuaryRoundRefreshed;

        /// <summary>
        /// 神殿、冥界竞技场 积分数值改变了
        /// </summary>
        public event Action OnSanctuaryPointChanged;

        /// <summary>
        /// 神殿、冥界竞技场 总积分数值改变了
        /// </summary>
        public event Action OnTotalSanctuaryPointChanged;

        /// <summary>
        /// 神殿、冥界竞技场 开放
        /// </summary>
        public event Action OnSanctuaryOpened;

        /// <summary>
        /// Raised when a sanctuary combat availability check is requested.
        /// </summary>
        public event Action OnCanSanctuaryCombatRequested;

        #endregion

        #region 探索

        /// <summary>
        /// 探索剩余次数
        /// </summary>
        public int ExploreTimes { get; private set; }

        /// <summary>
        /// 最终探索量
        /// </summary>
        public int ExploreExp { get; private set; }

        /// <summary>
        /// 探索时触发的事件ID
        /// </summary>
        public int ExploreEventID { get; private set; }

        /// <summary>
        /// 能否探索
        /// </summary>
        public bool CanExplore { get; private set; }

        /// <summary>
        /// 剩余恢复时间
        /// </summary>
        public TimeSpan ExploreTimesRecoveringDuration { get; private set; }

        /// <summary>
        /// 探索获得的道具结果
        /// </summary>
        public Dictionary<RewardType, int> ExplorePropRewards { get; private set; }

        /// <summary>
        /// 探索获得的物品结果
        /// </summary>
        public Dictionary<int, int> ExploreItemRewards { get; private set; }

        /// <summary>
        /// 探索次数改变时
        /// </summary>
        public event Action OnExploreTimesChanged;

        /// <summary>
        /// 探索事件完成时，
        /// int参数：新的经验值
        /// </summary>
        public event Action<int> OnExploreExpChanged;

        /// <summary>
        /// 探索成功时
        /// </summary>
        public event Action OnExploreSucceed;

        /// <summary>
        /// 探索剩余恢复时间被设置时
        /// </summary>
        public event Action OnExploreTimesRecoveringDurationSet;
        #endregion
    }

    /// <summary>
    /// 局部类：任务探索
    /// </summary>
    public partial class Character : SimpleCharacter, IDisposable
    {
        /// <summary>
        /// 任务探索数据的默认初始化
        /// </summary>
        [DefaultInit]
        void defaultInitMission()
        {
            // -1 marks "no mission, step or teleporter"; ResetMissionProgress restores the same
            // sentinels.
            MaxMission = -1;
            CurrentMission = -1;
            CurrentStep = -1;
            // Collections start empty rather than null so readers can iterate and call Clear
            // without checks.
            OccupiedSteps = new int[] { };
            ActiveTeleporter = -1;
            MissionGoalProgress = new Dictionary<string, int>();
            RemainingStepRewards = new Dictionary<int, List<Reward>>();
            MissionEvents = new Dictionary<int, int>();
            MissionEventRewards = new Dictionary<int, Dictionary<int, int>>();
            MissionEventStatuses = new Dictionary<int, MissionEventStatus>();
            IsStepRewardTaken = false;
            MissionDropRewards = new int[] { };
            // The task-tracking mission and its reward flag are initialised here but
            // ResetMissionProgress does not touch them, so they survive a progress reset.
            CurrentMissionForTask = -1;
            IsStepRewardTakenForTask = false;
        }

        [PartialDispose]
        void disposeMission()
        {
            // Clearing every handler on dispose releases subscribers held by this character;
            // events subscribed after this are not cleared.
            OnMaxMissionChanged = null;
            OnMissionBonus = null;
            OnMissionStepBonus = null;
            OnMissionEventReward = null;
            OnMissionGoalInfoUpdated = null;
            OnPreJumpToMissionStep = null;
            OnMissionEventFired = null; 
            OnMissionEventOpened = null;
            OnMissionEventFinished = null;
            OnMissionGoalProgressChanged = null;
            OnAchieveMissionGoal = null;
        }


        /// <summary>
        /// Receives one server key at a time; keys not listed here are ignored by this part.
        /// </summary>
        [PartialRefresh]
        void refreshMission(string key, object value)
        {
            switch (key)
            {
                case "GoalsCompleteInfo":
                    // Listeners are notified only after the array is stored, so they read the new
                    // value.
                    GoalsCompleteInfo = (int[])value; if (OnMissionGoalInfoUpdated != null) OnMissionGoalInfoUpdated();
                    break;

                case "MaxMission":
                    // refreshMaxChallengeMission runs before OnMaxMissionChanged so listeners see
                    // derived values already updated.
                    MaxMission = (int)value; refreshMaxChallengeMission(); if (OnMaxMissionChanged != null) OnMaxMissionChanged();
                    break;

                case "CurrentMission":
                    // Not guarded by the cached-operation check, unlike CurrentStep, so the
                    // mission id can change while the step stays predicted.
                    CurrentMission = (int)value;
                    break;

                case "CurrentStep":
                    // Skipped while a cached operation is pending, so a server push cannot move
                    // the player's step back while locally queued moves are still unconfirmed; the
                    // locally predicted step stays authoritative until the cache drains.
                    if (!OperationCore.Instance.HasCachedOperation) CurrentStep = (int)value;
                    break;

                case "OccupiedSteps":
                    // Same guard as CurrentStep: occupied steps are only taken from the server
                    // when no cached operation exists, keeping both values consistent with the
                    // locally predicted position.
                    if (!OperationCore.Instance.HasCachedOperation) OccupiedSteps = (int[])value;
                    break;

                case "ActiveTeleporter":
                    ActiveTeleporter = (int)value;
                    break;

                case "IsStepRewardTaken":
                    // Guarded like the step fields so a queued local claim of the step reward is
                    // not overwritten by an older server value.
                    if (!OperationCore.Instance.HasCachedOperation) IsStepRewardTaken = (bool)value;
                    break;

                case "MissionDropRewards":
                    MissionDropRewards = (int[])value;
                    break;

                case "MissionRage":
                    // Raises no event; readers must poll MissionRage.
                    MissionRage = (int)value; 
                    break;

                case "CurrentMissionForTask":
                    CurrentMissionForTask = (int)value;
                    break;


                case "IsStepRewardTakenForTask":
                    IsStepRewardTakenForTask = (bool)value; 
                    break;
            }
        }

        /// <summary>
        /// 恢复到未开始探索前的初始状态
        /// </summary>
        public void ResetMissionProgress()
        {
            // Returns to the same state as defaultInitMission for progress fields, but keeps
            // MaxMission, GoalsCompleteInfo and the task fields.
            CurrentMission = -1;
            CurrentStep = -1;
            OccupiedSteps = new int[] { };
            // Clear keeps the existing dictionary instances, so references held elsewhere see them
            // emptied; MissionEvents and MissionEventStatuses may instead be replaced by the
            // Refresh methods.
            MissionGoalProgress.Clear();
            RemainingStepRewards.Clear();
            IsStepRewardTaken = false;
            MissionDropRewards = new int[] { };
            MissionEvents.Clear();
            MissionEventRewards.Clear();
            MissionEventStatuses.Clear();
            ActiveTeleporter = -1;
            // Rage reset happens last, after all step and event state is cleared.
            resetMissionRages();
        }

        /// <summary>
        /// 重置每步的奖励列表
        /// </summary>
        public void ResetMissionStepRewards()
        {
            // Every mutator of mission step, event and reward state returns early while a cached
            // operation exists; server data arriving mid-queue is dropped rather than merged with
            // the local prediction.
            if (OperationCore.Instance.HasCachedOperation)
                return;
            RemainingStepRewards.Clear();
        }

        /// <summary>
        /// 刷新每步的奖励列表
        /// </summary>
        public void RefreshMissionStepRewards(int step, List<Reward> rewards)
        {
            // Server refreshes are ignored while a local operation is cached, for the same reason
            // as ResetMissionStepRewards.
            if (OperationCore.Instance.HasCachedOperation)
                return;
            // Adds or replaces, so repeated refreshes for the same step never throw; the stored
            // list is the caller's instance, not a copy.
            if (!RemainingStepRewards.ContainsKey(step))
                RemainingStepRewards.Add(step, rewards);
            else
                RemainingStepRewards[step] = rewards;
        }

        /// <summary>
        /// 重置事件到步数映射表
        /// </summary>
        public void RefreshMissionEvents(Dictionary<int, int> events)
        {
            // Replaces the whole map reference rather than merging; a null argument would leave
            // MissionEvents null until the next refresh or reset.
            if (OperationCore.Instance.HasCachedOperation)
                return;
            MissionEvents = events;
        }

        /// <summary>
        /// 重置事件奖励信息
        /// </summary>
        public void ResetMissionEventRewards()
        {
            // Dropped while a cached operation exists so locally known event rewards survive until
            // the queue is confirmed.
            if (OperationCore.Instance.HasCachedOperation)
                return;
            MissionEventRewards.Clear();
        }

        /// <summary>
        /// 刷新事件奖励信息
        /// </summary>
        public void RefreshMissionEventRewards(int step, Dictionary<int, int> itemRewards)
        {
            // Unlike RefreshMissionStepRewards this uses Add, so a second refresh for the same
            // step without ResetMissionEventRewards first throws on the duplicate key.
            if (OperationCore.Instance.HasCachedOperation)
                return;
            // Expected call order: ResetMissionEventRewards, then one RefreshMissionEventRewards
            // per step.
            MissionEventRewards.Add(step, itemRewards);
        }

        /// <summary>
        /// 设置步数的事件状态
        /// </summary>
        public void RefreshMissionEventStatuses(Dictionary<int, MissionEventStatus> statuses)
        {
            // Replaces the status map reference; FireMissionEvent and OpenMissionEvent tolerate a
            // null map and then do nothing.
            if (OperationCore.Instance.HasCachedOperation)
                return;
            MissionEventStatuses = statuses;
        }

        /// <summary>
        /// 当玩家走过事件步数时，需要触发事件
        /// </summary>
        public void FireMissionEvent(int eventStep)
        {
            // Steps that carry no event are ignored outright.
            if (!IsEventStep(eventStep))
                return;
            // An event fires only from Prepared, so walking past the same step twice raises
            // OnMissionEventFired once; Fired, Opened or unknown statuses are left untouched.
            if (MissionEventStatuses != null && MissionEventStatuses.ContainsKey(eventStep) && MissionEventStatuses[eventStep] == MissionEventStatus.Unfired)
            {
                // Status is set before the handler runs so a handler that re-enters
                // FireMissionEvent sees Fired and does not fire again.
                SetEventStatus(eventStep, MissionEventStatus.Unopened);
                if (OnMissionEventFired != null) OnMissionEventFired(eventStep);
            }
        }

        /// <summary>
        /// 打开已触发的事件
        /// </summary>
        public void OpenMissionEvent(int eventStep)
        {
            // Steps that carry no event are ignored outright.
            if (!IsEventStep(eventStep))
                return;
            // Opening requires the Fired state, enforcing the order Prepared, Fired, Opened;
            // opening an unfired or already opened event does nothing.
            if (MissionEventStatuses != null && MissionEventStatuses.ContainsKey(eventStep) && MissionEventStatuses[eventStep] == MissionEventStatus.Unopened)
            {
                // Status changes before notification, as in FireMissionEvent, so re-entrant calls
                // are no-ops.
                SetEventStatus(eventStep, MissionEventStatus.Opened);
                if (OnMissionEventOpened != null) OnMissionEventOpened(eventStep);
            }
        }
    }
}
