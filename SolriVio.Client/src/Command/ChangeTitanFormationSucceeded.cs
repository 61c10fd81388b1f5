namespace SolriVio.Client.Command
{
    /// <summary>
    /// 成功改变巨神队型
    /// </summary>
    public class ChangeTitanFormationSucceeded
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ChangeTitanFormationSucceeded ()
        {
        }

        /// <summary>
        /// 执行
        /// </summary>
        public static void Execute ()
        {
            // Only signals success; the current character decides what changes.
            GameWorld.Instance.CurrentCharacter.ChangeTitanFormationSucceeded();
        }
    }
}
