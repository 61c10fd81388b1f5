namespace SolriVio.RoundCombat
{
    /// <summary>
    /// Decides which side acts first in a round.
    /// </summary>
    public enum InitiativeType
    {
        /// <summary>
        /// 进攻方先手
        /// </summary>
        AttackerFirst,

        /// <summary>
        /// 防守方先手
        /// </summary>
        DefenderFirst
    }
}
