namespace SolriVio.Base
{
    /// <summary>
    /// 战斗结果
    /// </summary>
    public enum CombatResult
    {
        /// <summary>
        /// 进攻方胜利
        /// </summary>
        AttackerWin = 1,//进攻方胜利 Attacker
        /// <summary>
        /// 防守方胜利
        /// </summary>
        DefenserWin = 0,//防守方胜利 Defenser
        /// <summary>
        /// 平局
        /// </summary>
        DrawGame = 2,
        /// <summary>
        /// 攻击方离开（有可能是掉线）
        /// </summary>
        AttackerLeave = 3,
        /// <summary>
        /// 状态异常（不更新消耗）
        /// </summary>
        BadStatus = 4

    }

    /// <summary>
    /// 进攻方或防守方
    /// </summary>
    public enum CampType
    {
        /// <summary>
        /// 进攻方
        /// </summary>
        Attacker=0,//进攻方
        /// <summary>
        /// 防守方
        /// </summary>
        Defender=1//防守方
    }

    /// <summary>
    /// 战力的组成来源
    /// </summary>
    public enum ConsumeWay
    {
        /// <summary>
        /// 空
        /// </summary>
        None = 0,

        /// <summary>
        /// 装备
        /// </summary>
        Equipment = 1,

        /// <summary>
        /// 技能战力
        /// </summary>
        Skill = 2,

        /// <summary>
        /// 神灵战力
        /// </summary>
        Goddess = 3,

        /// <summary>
        /// 圣灵战力
        /// </summary>
        HallowPower = 4,

        /// <summary>
        /// 神性战力
        /// </summary>
        Divinity = 5,

        /// <summary>
        /// 荣耀战力
        /// </summary>
        Honor = 6,

        /// <summary>
        /// 英雄图鉴战力
        /// </summary>
        StarLevel = 7
    }

    /// <summary>
    /// 远征英雄上阵和神灵守卫时所用
    /// </summary>
    public enum FormationRow
    {
        //前排
        Front = 0,
        //后排
        Back = 1
    }

    /// <summary>
    /// 回合战的类型
    /// </summary>
    public enum RoundCombatType
    {
        /// <summary>
        /// 自动战斗
        /// </summary>
        Auto=0,
        /// <summary>
        /// 手动战斗
        /// </summary>
        Manual=1

    }

    /// <summary>
    /// The values are implicit, so Valid is 0. Keep this order, because the numbers are what get
    /// compared or sent.
    /// </summary>
    public enum ChallengeValidation
    {
        /// <summary>
        /// 挑战结果有效
        /// </summary>
        Valid,

        /// <summary>
        /// 自身排名在战斗中发生变化（战斗结果变为无效）
        /// </summary>
        SelfRankingChanged,

        /// <summary>
        /// 战斗者的排名在战斗中发生变化（战斗结果变为无效）
        /// </summary>
        OpponentRankingChanged,

        /// <summary>
        /// 挑战结果无效
        /// </summary>
        Invalid,

        /// <summary>
        /// 阵型无效
        /// </summary>
        FormationInvalid//请求的阵型无效

    }

}
