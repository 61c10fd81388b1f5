namespace SolriVio.RoundCombat
{
    /// <summary>
    /// Which side a skill is aimed at, relative to its caster.
    /// </summary>
    public enum SkillApplyType
    {
        /// <summary>
        /// 敌方
        /// </summary>
        Enemy,

        /// <summary>
        /// 己方
        /// </summary>
        Ally
    }
}
