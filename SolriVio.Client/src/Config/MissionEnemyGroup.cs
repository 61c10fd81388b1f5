using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// 关卡怪物组
    /// </summary>
    [ConfigClass("MissionEnemyGroups", typeof(MissionEnemyGroup[]))]
    public class MissionEnemyGroup
    {
        /// <summary>
        /// 关卡ID
        /// </summary>
        public int MissionStage { get; set; }
        /// <summary>
        /// boss组ID
        /// </summary>
        public int BossGroup { get; set; }
        /// <summary>
        /// 普通怪物组ID
        /// </summary>
        public int[] NormalGroups { get; set; }
        /// <summary>
        /// Boss等级
        /// </summary>
        public int BossLevel { get; set; }
        /// <summary>
        /// 普通怪物等级
        /// </summary>
        public int NormalLevel { get; set; }
        /// <summary>
        /// 潘多拉等级
        /// </summary>
        public int PandoraLevel { get; set; }
        /// <summary>
        /// Boss星级系数
        /// </summary>
        public float BossStarLevelFactor { get; set; }
        /// <summary>
        /// 普通怪物星级系数
        /// </summary>
        public float NormalStarLevelFactor { get; set; }
        /// <summary>
        /// 潘多拉星级系数
        /// </summary>
        public float PandoraStarLevelFactor { get; set; }
        /// <summary>
        /// boss攻击调整系数
        /// </summary>
        public float BossAttackAdjustFactor { get; set; }
        /// <summary>
        /// 普通怪物攻击调整系数
        /// </summary>
        public float NormalAttackAdjustFactor { get; set; }
        /// <summary>
        /// 潘多拉攻击调整系数
        /// </summary>
        public float PandoraAttackAdjustFactor { get; set; }
        /// <summary>
        /// Boss生命调整系数
        /// </summary>
        public float BossHpAdjustFactor { get; set; }
        /// <summary>
        /// 普通怪物生命调整系数
        /// </summary>
        public float NormalHpAdjustFactor { get; set; }
        /// <summary>
        /// 潘多拉生命调整系数
        /// </summary>
        public float PandoraHpAdjustFactor { get; set; }
        /// <summary>
        /// Boss怒气
        /// </summary>
        public int BossRage { get; set; }
        /// <summary>
        /// 普通怪物最大怒气
        /// </summary>
        public int MaxNormalRage { get; set; }
    }
}
