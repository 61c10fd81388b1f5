namespace SolriVio.Client.Config
{
    /// <summary>
    /// 杀神神谕对应的怪物配置
    /// </summary>
    [SolriVio.Base.ConfigClass("ExpeditionEnemies", typeof(ExpeditionEnemy[]))]
    public class ExpeditionEnemy
    {
        /// <summary>
        /// 地图名
        /// </summary>
        public string MapName
        {
            get;
            set;
        }

        /// <summary>
        /// 步骤序号（从0开始）
        /// </summary>
        public int Step
        {
            // Step keys the step lookup inside each map. Only the first row for a given map and
            // step is used.
            get;
            set;
        }

        /// <summary>
        /// 对应的怪物组编号
        /// </summary>
        public int MonsterGroupID
        {
            get;
            set;
        }

        /// <summary>
        /// BOSS怪初始怒气值
        /// </summary>
        public int BossRage
        {
            // BossRage is applied as the initial rage of boss monsters without change.
            // MaxNormalRage is an input to Formulas.CalcMonsterInitialRage for normal monsters.
            get;
            set;
        }

        /// <summary>
        /// 普通怪初始怒气值
        /// </summary>
        public int MaxNormalRage
        {
            get;
            set;
        }
    }
}
