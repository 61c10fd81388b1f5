namespace SolriVio.Client.Command
{
    /// <summary>
    /// 此命令用于执行回合制战斗中角色的反击动作
    /// </summary>
    public class CombatHitBack
    {
        /// <summary>
        /// Raised with the UID of the actor that counter-attacks.
        /// </summary>
        public delegate void CombatHitBackHandler(string sourceUID);

        /// <summary>
        /// 战斗效果 - 反击
        /// </summary>
        public static event CombatHitBackHandler OnExecute;

        /// <summary>
        /// 触发战斗效果 - 反击
        /// </summary>
        /// <param name="sourceUID"></param>
        public static void Execute(string sourceUID)
        {
            // With no subscribers the counter-attack notice is dropped.
            if (OnExecute != null)
            {
                OnExecute(sourceUID);
            }
        }
    }
}
