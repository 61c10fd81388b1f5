using System;
using System.Text.RegularExpressions;

namespace SolriVio.Base
{
    public enum DistType
    {
        //本地
        Lab,
        //雷霆
        LeiTing,
        //封测服
        CloseTest,
        //腾讯
        Tencent,
        //腾讯测试
        TencentLab
    }

    /// <summary>
    /// 子平台类型
    /// </summary>
    public enum SubDistType
    {
        /// <summary>
        /// 默认平台包，应用宝带
        /// </summary>
        Default,
        /// <summary>
        /// Not assigned explicitly, so it is 1 after Default's 0. Reordering these members changes
        /// the values.
        /// </summary>
        QQ,//手机qq与qq大厅带
        WX //微信带
    }
    /// <summary>
    /// 特殊属性名称定义
    /// </summary>
    public static class StringTable
    {
        /// <summary>
        /// 暴击
        /// </summary>
        public const string ABILITY_CRITICAL_HIT = "CriticalHit";

        /// <summary>
        /// 反击
        /// </summary>
        public const string ABILITY_HIT_BACK = "HitBack";

        /// <summary>
        /// 闪避
        /// </summary>
        public const string ABILITY_DODGE = "Dodge";

        /// <summary>
        /// 格挡
        /// </summary>
        public const string ABILITY_BLOCK = "Block";

        //与法术技能相关的特殊属性
        /// <summary>
        /// 魔法免疫
        /// </summary>
        public const string ABILITY_MAGIC_IMMUNE = "MagicImmune";
        /// <summary>
        /// 物理免疫
        /// </summary>
        public const string ABILITY_PHYSICAL_IMMUNE = "PhysicalImmune";
        /// <summary>
        /// 一击必杀
        /// </summary>
        public const string ABILITY_ONE_SHOT_KILL = "OneShotKill";
    }
    /// <summary>
    /// 道具类型定义
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// 空道具
        /// </summary>
        None = 0,
        /// <summary>
        /// 神尘
        /// </summary>
        TearOfGoddess = 1,
        /// <summary>
        /// 装备材料
        /// </summary>
        EquipMaterial = 2,
        /// <summary>
        /// 圣灵
        /// </summary>
        HallowPower = 3,
        /// <summary>
        /// 兑换币
        /// </summary>
        ExchangeMoney = 4,
        /// <summary>
        /// 英雄碎片
        /// </summary>
        SoulOfHero = 5,
        /// <summary>
        /// 伙伴碎片
        /// </summary>
        SoulOfCharacter = 6
    }

    public enum GMOperateType
    {
        None,//空
        Web,//web
        Command//游戏内
    }

    /// <summary>
    /// 任务类型定义
    /// </summary>
    public enum TaskType
    {
        /// <summary>
        /// 主线任务
        /// </summary>
        MainTask,
        /// <summary>
        /// 支线任务
        /// </summary>
        StoryTask
    }

    /// <summary>
    /// 成就/任务类型定义
    /// </summary>
    public enum AchievementTaskType
    {
        /// <summary>
        /// -1 is the "none" sentinel, and the real types start at 0. These numeric values are
        /// likely stored or sent, so do not renumber them.
        /// </summary>
        None = -1,
        /// <summary>
        /// 升级获得XX英雄
        /// </summary>
        UpLevelToValue = 0,
        /// <summary>
        /// 升星获得XX英雄
        /// </summary>
        UpHeroStarLevelToValue = 1,
        /// <summary>
        /// 拥有XX个英雄
        /// </summary>
        HeroAmountToValue = 2,
        /// <summary>
        /// 金币招募XX次
        /// </summary>
        MoneyConjureTimes = 3,
        /// <summary>
        /// 宝石招募XX次
        /// </summary>
        GemConjureTimes = 4,
        /// <summary>
        /// 荣耀等级XX
        /// </summary>
        HonorToValue = 5,
        /// <summary>
        /// 神灵达到XX个
        /// </summary>
        GoddessCountToValue = 6,
        /// <summary>
        /// 神灵达到XX级
        /// </summary>
        GoddessLevelToValue = 7,
        /// <summary>
        /// 刷新商店XX次
        /// </summary>
        RefreshShopTimes = 8,
        /// <summary>
        /// 技能达到XX级
        /// </summary>
        UpSkillLevelToValue = 9,

        /// <summary>
        /// 拜访恶魔之灵XX次
        /// </summary>
        DemonSoulRecieveTimes = 10,

        /// <summary>
        /// 圣灵达到XX级
        /// </summary>
        UpHallowPowerLevelToValue = 11,

        /// <summary>
        /// 神性达到XX级
        /// </summary>
        UpDivinityLevelToValue = 12,

        /// <summary>
        /// 装备达到XX等级
        /// </summary>
        UpEquipmentLevelToValue = 13,

        /// <summary>
        /// 普通关卡章节通关
        /// </summary>
        MissionSectionCompleteId = 14,

        /// <summary>
        /// 关卡目标达成XX项
        /// </summary>
        MissionGoalToValue = 15,

        /// <summary>
        /// 扫荡关卡XX次
        /// </summary>
        MissionClearUpTimes = 16,

        /// <summary>
        /// 困难关卡章节通关
        /// </summary>
        EliteMissionCompleteId = 17,

        /// <summary>
        /// 购买困难关卡次数XX次
        /// </summary>
        BuyEliteMissionTimes = 18,

        /// <summary>
        /// 购买体力 XX次
        /// </summary>
        BuyVitalityTimes = 19,

        /// <summary>
        /// 挑战飞空艇的次数
        /// </summary>
        DragonTreatureTimes = 20,

        /// <summary>
        /// 竞技场达到XX名
        /// </summary>
        ArenaRanking = 21,

        /// <summary>
        /// 竞技场挑战XX次
        /// </summary>
        ArenaChallengeTimes = 22,

        /// <summary>
        /// 购买竞技场挑战次数XX次
        /// </summary>
        BuyArenaTimes = 23,

        /// <summary>
        /// 试炼之地挑战XX次
        /// </summary>
        TrialSiteChallengeTimes = 24,

        /// <summary>
        /// 购买试炼挑战次数XX次
        /// </summary>
        BuyTrialSiteTimes = 25,

        /// <summary>
        /// 完成探险XX次
        /// </summary>
        ExpeditionCompleteTimes = 26,

        /// <summary>
        /// 领取探险奖励XX次
        /// </summary>
        ExpeditionRewardTimes = 27,

        /// <summary>
        /// 神之试炼挑战XX次
        /// </summary>
        GodTrialChallengeTimes = 28,

        /// <summary>
        /// 抓捕XX个奴隶
        /// </summary>
        CatchSlaveTimes = 29,

        /// <summary>
        /// 榨取XX个奴隶
        /// </summary>
        BleedSlaveTimes = 30,

        /// <summary>
        /// 普通关卡章节通关(玩家UID)
        /// </summary>
        MissionCompleteId = 31,
        // Named by the achievement panel (no progress bar); no config row uses them yet.
        ExchangeItem = 32,
        UpgradeHorcrux = 33,
        CompleteAllAchievement = 34,
    }

    /// <summary>
    /// 每日任务的类型定义
    /// </summary>
    public enum DailyTaskType
    {
        /// <summary>
        /// 空
        /// </summary>
        None = -1,
        /// <summary>
        /// 解决普通关卡战斗一定的次数
        /// </summary>
        CompleteMissionTimes = 1,
        /// <summary>
        /// 解决困难关卡的战斗一定的次数
        /// </summary>
        CompleteEliteMissionTimes = 2,
        /// <summary>
        /// 挑战竞技场一定的次数
        /// </summary>
        ChallengeArenaTimes = 3,
        /// <summary>
        /// 挑战试炼之地的战斗一定的次数
        /// </summary>
        ChallengeTrialSiteTimes = 4,
        /// <summary>
        /// 领取远征奖励一定的次数
        /// </summary>
        HarvestExpeditionTimes = 5,
        /// <summary>
        /// 挑战远征的战斗一定的次数
        /// </summary>
        ChallengeExpeditionTimes = 6,
        /// <summary>
        /// 请求恶魔之灵一定的次数
        /// </summary>
        HarvestDemonSoulTimes = 7,
        /// <summary>
        /// 强化装备一定的次数
        /// </summary>
        StrengthEquipmentTimes = 8,
        /// <summary>
        /// 召唤英雄一定的次数
        /// </summary>
        ConjureTimes = 9,
        /// <summary>
        /// 兑换金币一定的次数
        /// </summary>
        ExchangeMoneyTimes = 10,
        /// <summary>
        /// 挑战飞空艇的次数
        /// </summary>
        ChallengeDragonTimes = 11,
        /// <summary>
        /// 挑战神之试炼一定的次数
        /// </summary>
        ChallengeGodTrialTimes = 12,
        /// <summary>
        /// 挑战泰坦之战一定的次数
        /// </summary>
        ChallengeTitanTimes = 13,
        /// <summary>
        /// 进入世界挑战奴隶战斗的次数
        /// </summary>
        RobSlaveTimes = 14,
        /// <summary>
        /// 捕捉奴隶成功一定次数
        /// </summary>
        CaptureSlaveTimes = 15
    }

    /// <summary>
    /// Values 4 and 9–11 are not used. Gaps must stay as they are because the numbers are fixed
    /// codes.
    /// </summary>
    public enum RewardType
    {
        None = 0,
        /// <summary>
        /// 经验
        /// </summary>
        Exp = 1,
        /// <summary>
        /// 金币
        /// </summary>
        Money = 2,
        /// <summary>
        /// 信仰之力
        /// </summary>
        StrengthOfFaith = 3,
        /// <summary>
        /// 蓝魔魂
        /// </summary>
        BlueSoul = 5,
        /// <summary>
        /// 体力
        /// </summary>
        Vitality = 6,
        /// <summary>
        /// 宝石
        /// </summary>
        Gem = 7,
        /// <summary>
        /// 荣耀
        /// </summary>
        Honor = 8,
        /// <summary>
        /// 神尘
        /// </summary>
        TearOfGoddess = 12,
        /// <summary>
        /// 英雄
        /// </summary>
        Pet = 13,
        /// <summary>
        /// 伙伴
        /// </summary>
        Goddess = 14,
        /// <summary>
        /// 潜能
        /// </summary>
        Potential = 15,
        /// <summary>
        /// 道具
        /// </summary>
        Item = 16,
        /// <summary>
        /// 活力
        /// </summary>
        Energy = 17,
        /// <summary>
        /// 军功
        /// </summary>
        Feat = 18,
        /// <summary>
        /// 军魂
        /// </summary>
        Exploit = 19,
        /// <summary>
        /// 圣域点
        /// </summary>
        SanctuaryPoint = 20,
    }
    
    /// <summary>
    /// 军功的获取途径
    /// </summary>
    public enum AcquireWay
    {
        /// <summary>
        /// 未知
        /// </summary>
        None =0,
        /// <summary>
        /// 竞技场
        /// </summary>
        Arena = 1,
        /// <summary>
        /// 试炼之地
        /// </summary>
        TrialSite = 2,
        /// <summary>
        /// 传承
        /// </summary>
        Exchange = 3,
        /// <summary>
        /// 兑换（道具兑换）
        /// </summary>
        ItemExchange = 4,
        /// <summary>
        /// 世界关卡
        /// </summary>
        Mission = 5,
        /// <summary>
        /// Vip
        /// </summary>
        Vip = 6,
        /// <summary>
        /// 神之试炼
        /// </summary>
        GodTrial = 7,
        /// <summary>
        /// 困难关卡
        /// </summary>
        EliteMission = 8,
        /// <summary>
        /// 圣灵合成
        /// </summary>
        SynthesizeDemonSoul = 9,
        /// <summary>
        /// 远征
        /// </summary>
        Expedition = 10,
        /// <summary>
        /// 召唤
        /// </summary>
        Conjure = 11,
        /// <summary>
        /// 商店
        /// </summary>
        Shop = 12,
        /// <summary>
        /// 飞空艇
        /// </summary>
        DragonTreasure = 13,
        /// <summary>
        /// 奴隶
        /// </summary>
        Slave = 14
    }
    
    /// <summary>
    /// 活动（成就）系统类型定义
    /// </summary>
    public enum AchievementType
    {
        /// <summary>
        /// 角色
        /// </summary>
        Character = 0,
        /// <summary>
        /// 世界关卡
        /// </summary>
        Mission = 1,
        /// <summary>
        /// 活动
        /// </summary>
        Activity = 2
    }
    /// <summary>
    /// 达成成就任务的几种状态
    /// </summary>
    public enum AchievementCompleteType 
    {
        /// <summary>
        /// 进度中
        /// </summary>
        Progress = 0,
        /// <summary>
        /// 可领取
        /// </summary>
        CanRecieve = 1,
        /// <summary>
        /// 已完成
        /// </summary>
        Finish = 2,
    }

    /// <summary>
    /// 系统类型
    /// </summary>
    public enum SystemType
    {
        /// <summary>
        /// 关卡
        /// </summary>
        Mission,
        /// <summary>
        /// 竞技场
        /// </summary>
        Arena,
        /// <summary>
        /// 奴隶
        /// </summary>
        Slave,
        /// <summary>
        /// 合成
        /// </summary>
        Compose,
        /// <summary>
        /// 困难关卡
        /// </summary>
        EliteMission,
        /// <summary>
        /// 任务
        /// </summary>
        Task,
        /// <summary>
        /// 兑换
        /// </summary>
        Exchange,
        /// <summary>
        /// 召唤
        /// </summary>
        Conjure,
        /// <summary>
        /// 签到
        /// </summary>
        SignIn,
        /// <summary>
        /// 技能
        /// </summary>
        Skill,
        /// <summary>
        /// 强化
        /// </summary>
        Strengthen,
        /// <summary>
        /// 升级
        /// </summary>
        Upgrade,
        /// <summary>
        /// 神灵
        /// </summary>
        Goddess,
        /// <summary>
        /// 圣灵
        /// </summary>
        HallowPower,
        /// <summary>
        /// GM
        /// </summary>
        GM,
        /// <summary>
        /// 奖励
        /// </summary>
        Reward,
        /// <summary>
        /// 商店
        /// </summary>
        Shop,
        /// <summary>
        /// 角色
        /// </summary>
        Character,
        /// <summary>
        /// 神之试炼
        /// </summary>
        GodTrial,
        /// <summary>
        /// 成就
        /// </summary>
        Achievement,
        /// <summary>
        /// 兑换码
        /// </summary>
        Redeem,
        /// <summary>
        /// 恶魔之灵
        /// </summary>
        DemonSoul,
        /// <summary>
        /// 每日任务
        /// </summary>
        Daily,
        /// <summary>
        /// 充值
        /// </summary>
        Charge,
        /// <summary>
        /// 特权
        /// </summary>
        Vip,
        /// <summary>
        /// 飞空艇
        /// </summary>
        Dragon,
        /// <summary>
        /// 试炼之地
        /// </summary>
        TrialSite,
        /// <summary>
        /// 远征
        /// </summary>
        Expedition,
        /// <summary>
        /// 泰坦
        /// </summary>
        Titan,
        /// <summary>
        /// 道具兑换
        /// </summary>
        ItemExchange,
        /// <summary>
        /// 聊天
        /// </summary>
        Chat,
        /// <summary>
        /// 邮件
        /// </summary>
        Mail,
        /// <summary>
        /// 体力
        /// </summary>
        Vitality,
        /// <summary>
        /// 圣域
        /// </summary>
        Sanctuary,
        /// <summary>
        /// 探险
        /// </summary>
        Explore
    }

    //职业定义
    public enum RoleType 
    {
        /// <summary>
        /// The values are implicit (0–4), so adding a member anywhere but the end renumbers the
        /// ones after it.
        /// </summary>
        Warrior = 0,//战士
        Assassin,//刺客
        Sorceress,//术士
        
        Monster,//怪物
        Goddess//神灵
    }

    //攻击类型
    public enum AttackType
    {
        /// <summary>
        /// 物理攻击
        /// </summary>
        PhysicalAttack = 0,
        /// <summary>
        /// 法术攻击
        /// </summary>
        MagicAttack = 1,
        All = 2,//任意（没有女神时的占位）
        Unknown = -1//未知
    }

    //统计属性定义
    public enum AttributeType 
    {
        //攻击力
        Attack = 0,
        //防御力
        Defence,
        //生命值
        Hp,
        //魔法防御
        MagicDefence,
        //反击
        HitBack,
        //暴击
        CriticalHit,
        //闪避
        Dodge,
        //格挡
        Block,
        //魔法攻击力
        MagicAttack
    }

    //战斗模式
    public enum FightingMode
    {
        //近战攻击（包括弓手）
        MeleeAttack = 0,
        //游侠攻击
        RangedAttack,
        //法术攻击
        SpellAttack,
        //坦对手
        Tank,
        //治疗
        Cure,
        /// <summary>
        /// Implicit value 5.
        /// </summary>
        Speed,
        //女神
        Goddess = 6,
        None = -1//无（未定）
    }

     /// <summary>
     /// Boss is 0 and marks decorative monsters that never fight. Special (2) is the one used for
     /// boss-combat levels.
     /// </summary>
     public enum MonsterType
     {
         /// <summary>
         /// Boss，一般用来指关卡上的装饰怪，并不会出现战斗
         /// </summary>
         Boss=0,
         /// <summary>
         /// 怪物特指普通关卡
         /// </summary>
         Normal=1,
         /// <summary>
         /// Boss用来代指Boss Combat关卡
         /// </summary>
         Special=2
     }

    /// <summary>
    /// 技能种类
    /// </summary>
    public enum SkillType
    {
        /// <summary>
        /// 基本
        /// </summary>
        Basic = 0,
        /// <summary>
        /// 普通
        /// </summary>
        Normal = 1,
        /// <summary>
        /// 特殊
        /// </summary>
        Unique = 2,
        /// <summary>
        /// 反击
        /// </summary>
        HitBack=3,
        /// <summary>
        /// 冲锋技能
        /// </summary>
        Rush = 4,
        /// <summary>
        /// 光环技能
        /// </summary>
        Aura = 5,
        /// <summary>
        /// 被动技能
        /// </summary>
        Passive = 6,
        /// <summary>
        /// 未知（没有该技能）
        /// </summary>
        Unknown = -1
    }

    //形状类型
    /// <summary>
    /// 正常和碎片
    /// </summary>
    public enum ShapeType
    {
        /// <summary>
        /// 0 for a whole item, 1 for a fragment.
        /// </summary>
        Normal=0,
        Piece=1
    }

    /// <summary>
    /// 战斗图片的大类
    /// </summary>
    public enum CombatSource
    {
        /// <summary>
        /// 试炼之地
        /// </summary>
        TrialSite=0,
        /// <summary>
        /// 竞技场
        /// </summary>
        Arena=1,
        /// <summary>
        /// 奴隶系统（Survival）
        /// </summary>
        Slave=2,//半（半实时PVP）
        /// <summary>
        /// 抓奴隶（Capture）
        /// </summary>
        SlaveRob=3,//奴隶系统（实时PVP）
        /// <summary>
        /// 关卡
        /// </summary>
        Mission=4,
        /// <summary>
        /// 困难关卡
        /// </summary>
        EliteMission=5,
        /// <summary>
        /// 远征
        /// </summary>
        Expedition=6,
        /// <summary>
        /// 飞空艇
        /// </summary>
        Dragon=7,
        /// <summary>
        /// 神之试炼
        /// </summary>
        GodTrial = 8,
        /// <summary>
        /// 泰坦
        /// </summary>
        Titan= 9,
        /// <summary>
        /// 圣域
        /// </summary>
        Sanctuary = 10
    }

    //强化材料种类定义
    public enum EquipMatType
    {
        /// <summary>
        /// Explicit values 0–7. The last three reuse the names of the FightingMode members, but the
        /// numbers are different.
        /// </summary>
        Bard = 0,//披肩
        Cape = 1,//披风
        HelmetAndBoots = 2,//头靴
        Ring = 3,//戒指
        Weapon = 4,//兵器
        MeleeAttack = 5,//近斗
        RangedAttack = 6,//弄巧
        SpellAttack = 7//诡术
    }

    //战斗单位类型
    public enum CombatantType
    {
        /// <summary>
        /// 0 means no combatant. Real types start at 1.
        /// </summary>
        None = 0,
        /// <summary>
        /// 玩家
        /// </summary>
        Character = 1,
        /// <summary>
        /// 伙伴
        /// </summary>
        Pet = 2,
        /// <summary>
        /// 怪物
        /// </summary>
        Monster = 3,
        /// <summary>
        /// 神灵
        /// </summary>
        Goddess = 4,
        /// <summary>
        /// 萨坦
        /// </summary>
        BossSaTan = 5,
        /// <summary>
        /// 召唤物
        /// </summary>
        Summon = 6,
        /// <summary>
        /// 建筑
        /// </summary>
        Building = 7
    }

    /// <summary>
    /// Only two soul colours, 0 and 1.
    /// </summary>
    public enum DemonSoulType
    {
        //蓝魂
        Blue = 0,
        //紫魂
        Purple = 1

    }

    //邮件状态
    public enum MailStatus
    {
        /// <summary>
        /// The values are fixed codes, so keep them stable when adding states.
        /// </summary>
        Unread = 0,
        Read = 1,
        ReadButRewardsNotTaken = 2,
        ReadAndRewardsTaken = 3
    }

    //技能策略
    public enum SkillStrategy
    {
        /// <summary>
        /// 0 means no strategy. The later members are implicit, so keep their order.
        /// </summary>
        None = 0,
        /// <summary>
        /// 攻击前排
        /// </summary>
        NearFirst,
        /// <summary>
        /// 最缺血的
        /// </summary>
        LowHpFirst,
        /// <summary>
        /// 防御属性弱的
        /// </summary>
        WeakFirst,
        /// <summary>
        /// 攻击兴奋状态
        /// </summary>
        FranticFirst,
        /// <summary>
        /// 优先有增益状态的
        /// </summary>
        BuffFirst,
        /// <summary>
        /// 优先有减益状态的
        /// </summary>
        DebuffFirst,
        /// <summary>
        /// 随机选择优先级
        /// </summary>
        Random,
        /// <summary>
        /// 高攻击
        /// </summary>
        HighAtkFirst,
        /// <summary>
        /// 高防御
        /// </summary>
        HighDefFirst
    }

    /// <summary>
    /// Values 0–5. The names differ from the EquipMatType parts even where the numbers match.
    /// </summary>
    public enum EquipmentType
    {
        Weapon = 0,
        Gloves = 1,
        Armour = 2,
        Helmet = 3,
        Boots = 4,
        Ring =5

    }

    /// <summary>
    /// 神灵操作类型
    /// </summary>
    public enum GoddessOperateType
    {
        /// <summary>
        /// 神灵发现
        /// </summary>
        Conjure = 0,
        /// <summary>
        /// 神灵升级
        /// </summary>
        Uplevel = 1,
        /// <summary>
        /// 神灵助战
        /// </summary>
        Combat = 2,
        /// <summary>
        /// 神灵撤回
        /// </summary>
        CancelCombat = 3
    }

    /// <summary>
    /// 邮件类型定义
    /// </summary>
    public enum GameMailType
    {
        /// <summary>
        /// 竞技场里连胜
        /// </summary>
        ArenaWinningStreak=1
    }

    /// <summary>
    /// 弹出公告的类型
    /// </summary>
    public enum GameNoticeType
    {
        /// <summary>
        /// 竞技场里连胜
        /// </summary>
        ArenaWinningStreak = 1,
        /// <summary>
        /// 关服公告
        /// </summary>
        CloseServer = 2
    }
    
    /// <summary>
    /// 公告类型定义
    /// </summary>
    public enum NoticeType
    {
        /// <summary>
        /// 空
        /// </summary>
        None = 0,
        /// <summary>
        /// 游戏内
        /// </summary>
        Game = 10,//游戏通知
        /// <summary>
        /// 定时
        /// </summary>
        Timing = 20,//定时通知
        /// <summary>
        /// 后台
        /// </summary>
        Background = 30//后台通知
    }

    /// <summary>
    /// Two values only, 0 and 1.
    /// </summary>
    public enum LoginMode
    {
        Login = 0,
        Logout = 1
    }

    /// <summary>
    /// Explicit codes 0–3 for how a login happened.
    /// </summary>
    public enum LoginType
    {
        Normal = 0,
        Replace = 1,
        Switch = 2,
        OverTime = 3
    }

    /// <summary>
    /// Codes 0 and 1 for why a session was kicked out.
    /// </summary>
    public enum KickoutType
    {
        Replaced = 0,
        TokenPastDue = 1
    }

    //职业图标
    public enum ArmorIconType
    {
        //重甲
        Heavy = 0,
        //轻甲
        Light = 1,
        //布系
        Cloth = 2
    }

    //武器图标
    public enum WeaponIconType
    {
        /// <summary>
        /// Explicit codes 0–3.
        /// </summary>
        Sword = 0,
        DoublePole = 1,
        Staff = 2,
        Bow = 3
    }

    /// <summary>
    /// Pet相关操作的类型
    /// </summary>
    public enum PetOperateType
    {
        /// <summary>
        /// -1 is the default, meaning no operation.
        /// </summary>
        None = -1,//默认
        /// <summary>
        /// 召唤
        /// </summary>
        Conjure = 0,
        /// <summary>
        /// 冲击星级
        /// </summary>
        StarLevel = 1,
        /// <summary>
        /// 强化圣灵
        /// </summary>
        HallowPower = 2,
        /// <summary>
        /// 强化技能
        /// </summary>
        Skill = 3
    }


    /// <summary>
    /// 属性加成
    /// </summary>
    public enum PropBonusType
    {
        /// <summary>
        /// 攻击
        /// </summary>
        Attack = 0,
        /// <summary>
        /// 防御
        /// </summary>
        Defense = 1,
        /// <summary>
        /// 生命
        /// </summary>
        Hp = 2,
        /// <summary>
        /// 速度
        /// </summary>
        Speed = 3,
        /// <summary>
        /// 魔防
        /// </summary>
        MagicDef,
        /// <summary>
        /// 无
        /// </summary>
        None = -1
    }

    //蓝魔魂或潜能变化
    public enum OperateType
    {
        /// <summary>
        /// -1 means no change. Add is 0 and Sub is 1.
        /// </summary>
        None = -1, 
        /// <summary>
        /// 增加
        /// </summary>
        Add = 0,
        /// <summary>
        /// 减少
        /// </summary>
        Sub = 1
    }

    /// <summary>
    /// Failed is 0 and Success is 1, so a default-initialised value reads as failure.
    /// </summary>
    public enum CreateCharacterErrorCode
    {
        /// <summary>
        /// 失败
        /// </summary>
        Failed = 0,
        /// <summary>
        /// 创建角色成功
        /// </summary>
        Success = 1,
        /// <summary>
        /// 无效的名字
        /// </summary>
        InvalidName = 2,
        /// <summary>
        /// 与已存在的角色重名
        /// </summary>
        DuplicatedName = 3,
        /// <summary>
        /// 角色已存在
        /// </summary>
        CharacterAlreadyExist = 4
    }
    /// <summary>
    /// 0 for an existing account, 1 for a new one.
    /// </summary>
    public enum NewAccount
    {
        Old = 0,
        New = 1
    }

    /// <summary>
    /// 具有唯一ID的对象
    /// </summary>
    public interface IUniqueID
    {
        /// <summary>
        /// Read-only. Implementers expose an identifier string.
        /// </summary>
        string UID { get; }
    }
    /// <summary>
    /// The order is ascending by rank, C=0 up to S=3, so ranks can be compared numerically.
    /// </summary>
    public enum MissionRankType
    {
        /// <summary>
        /// C级
        /// </summary>
        RankC = 0,
        /// <summary>
        /// B级
        /// </summary>
        RankB = 1,
        /// <summary>
        /// A级
        /// </summary>
        RankA = 2,
        /// <summary>
        /// S级
        /// </summary>
        RankS = 3
    }

    /// <summary>
    /// 0 is the default, meaning the first recommended item.
    /// </summary>
    public enum ChargeRecommendType
    {
        /// <summary>
        /// 默认（第一个）
        /// </summary>
        Default = 0,
        /// <summary>
        /// 首冲
        /// </summary>
        FirstCharge =1,
        /// <summary>
        /// 永久首冲
        /// </summary>
        Always = 2
    }

    /// <summary>
    /// Failed is 0, so a default value reads as failure.
    /// </summary>
    public enum LoginErrorCode
    {
        /// <summary>
        /// 失败
        /// </summary>
        Failed = 0,
        /// <summary>
        /// 进入游戏成功
        /// </summary>
        Success = 1,
        /// <summary>
        /// 角色被冻结
        /// </summary>
        CharacterFrozen = 2,
        /// <summary>
        /// 账户不存在
        /// </summary>
        AccountNotExist = 3,
        /// <summary>
        /// 角色不存在
        /// </summary>
        CharacterNotExist = 4
    }

    /// <summary>
    /// 兑换码可以被使用的错误码
    /// </summary>
    public enum RedeemErrorCode
    {
        /// <summary>
        /// 失败
        /// </summary>
        Failed = 0,
        /// <summary>
        /// 兑换成功
        /// </summary>
        Success = 1,
        /// <summary>
        /// 兑换码不存在
        /// </summary>
        NotExist = 2,
        /// <summary>
        /// 兑换码已被兑换过
        /// </summary>
        AlreadyUsed = 3
    }
    /// <summary>
    /// 兑换码类型
    /// </summary>
    public enum RedeemType
    {
        /// <summary>
        /// 该兑换码只能被一个玩家兑换
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 该兑换码可以被多人（一个角色不能有两次）兑换
        /// </summary>
        Shared = 1
    }

    /// <summary>
    /// 资源类型枚举
    /// </summary>
    public enum Resource
    {
        /// <summary>
        /// 空
        /// </summary>
        None = 0,
        /// <summary>
        /// 金币
        /// </summary>
        Money = 1,
        /// <summary>
        /// 宝石
        /// </summary>
        Gem = 2,
        /// <summary>
        /// 潜能
        /// </summary>
        Potential = 3,
        /// <summary>
        /// 神尘
        /// </summary>
        TearOfGoddess = 4,
        /// <summary>
        /// 荣耀
        /// </summary>
        Honor = 5,
        /// <summary>
        /// 蓝魂
        /// </summary>
        BlueSoul = 6,
        /// <summary>
        /// 信仰之力
        /// </summary>
        StrengthOfFaith = 7,
        /// <summary>
        /// 英雄碎片
        /// </summary>
        SoulOfHero = 8
    }

    //WebClientJsonRequest.Method的定义
    public enum BlockType
    {
        /// <summary>
        /// The only member is 0.
        /// </summary>
        Test =0//内测阶段
    }

    //商店类型定义
    public enum ShopType
    {
        /// <summary>
        /// 普通商店
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 竞技商店
        /// </summary>
        Arena = 1,
        /// <summary>
        /// 泰坦商店
        /// </summary>
        Titan = 2,
        /// <summary>
        /// 圣域商店
        /// </summary>
        Sanctuary = 3
    }


    //商品花费类型定义
    public enum ShopCostType
    {
        /// <summary>
        /// 金币
        /// </summary>
        Money = 0,

        /// <summary>
        /// 宝石
        /// </summary>
        Gem = 1,

        /// <summary>
        /// 军魂
        /// </summary>
        Exploit = 2,

        /// <summary>
        /// 军功
        /// </summary>
        Feat = 3,

        /// <summary>
        /// 圣域点
        /// </summary>
        Sanctuary = 4
    }

    /// <summary>
    /// 战斗英雄的来源是队伍还是守卫阵型（如排名榜守卫、圣域守卫、小队榜守卫等）
    /// </summary>
    public enum FormationType
    {
        /// <summary>
        /// 未知-->默认值
        /// </summary>
        None, 

        /// <summary>
        /// PVP挑战
        /// </summary>
        PVPAttack,

        /// <summary>
        /// 关卡
        /// </summary>
        Mission,
        /// <summary>
        /// 免疫物理阵型
        /// </summary>
        PhysicalImmune,
        /// <summary>
        /// 免疫魔法阵型
        /// </summary>
        MagicImmune,
        /// <summary>
        /// 泰坦
        /// </summary>
        Titan,
        /// <summary>
        /// 神之试炼
        /// </summary>
        GodTiral,
        /// <summary>
        /// 荣耀排名榜阵型
        /// </summary>
        PVPGuard,
        /// <summary>
        /// 奴隶场挑战PVE战斗阵型
        /// </summary>
        SlaveGuard,
        /// <summary>
        /// 圣域守卫阵型
        /// </summary>
        SanctuaryGuard,
        /// <summary>
        /// 圣域战斗的阵型
        /// </summary>
        SanctuaryAttack
    }

    /// <summary>
    /// 任务的点类型定义
    /// </summary>
    public enum MissionEventType
    {
        /// <summary>
        /// 传送点
        /// </summary>
        Teleport = 0,
        /// <summary>
        /// 潘多拉
        /// </summary>
        Pandora = 1
    }

    /// <summary>
    /// RandomEventInfo.ForwardStatus steps through these in numeric order. Inserting a state
    /// requires updating that switch.
    /// </summary>
    public enum MissionEventStatus
    {
        Unfired = 0,
        Unopened = 1,
        Opened = 2,
        Finished = 3
    }

    /// <summary>
    /// 任务完成状态
    /// </summary>
    public enum TaskStatus
    {
        /// <summary>
        /// 获得
        /// </summary>
        Obtain=0,
        /// <summary>
        /// 完成
        /// </summary>
        Complete=1
    }

    /// <summary>
    /// 效果类型
    /// </summary>
    public enum BuffType
    {
        /// <summary>
        /// 普通
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 增益
        /// </summary>
        Buff = 1,
        /// <summary>
        /// 减益
        /// </summary>
        Debuff = 2,
        /// <summary>
        /// 任意类型（仅用于筛选）
        /// </summary>
        All = 3
    }

    /// <summary>
    /// 飞空艇类型
    /// </summary>
    public enum DragonType
    {
        /// <summary>
        /// Explicit codes 0–3.
        /// </summary>
        WhiteDragon = 0,
        GreenDragon = 1,
        BlueDragon = 2,
        PurpleDragon = 3,
        /// <summary>
        /// 无（没有进行中的飞空艇）
        /// </summary>
        None = -1
    }

    /// <summary>
    /// 装备操作类型
    /// </summary>
    public enum EquipmentBehaviourType
    {
        /// <summary>
        /// 强化
        /// </summary>
        Strengthen = 0,
        /// <summary>
        /// 升级
        /// </summary>
        Upgrade = 1
    }

    /// <summary>
    /// 兑换类型
    /// </summary>
    public enum ExchangeType
    {
        /// <summary>
        /// 金币
        /// </summary>
        Money = 0,
        /// <summary>
        /// 信仰之力
        /// </summary>
        StrengthOfFaith = 1
    }

    /// <summary>
    /// 奴隶主人的类型
    /// </summary>
    public enum SlaveOwnerType
    {
        /// <summary>
        /// 无主人
        /// </summary>
        None = 0,
        /// <summary>
        /// 自己
        /// </summary>
        Me = 1,
        /// <summary>
        /// 其他玩家
        /// </summary>
        Others = 2
    }
}
