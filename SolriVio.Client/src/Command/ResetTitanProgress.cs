namespace SolriVio.Client.Command
{
    /// <summary>
    /// 重置巨神进度
    /// </summary>
    public class ResetTitanProgress
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ResetTitanProgress ()
        {
        }

        /// <summary>
        /// 执行
        /// </summary>
        public static void Execute ()
        {
            // The reset is done entirely by the current character.
            GameWorld.Instance.CurrentCharacter.ResetTitanProgress();
        }
    }
}
