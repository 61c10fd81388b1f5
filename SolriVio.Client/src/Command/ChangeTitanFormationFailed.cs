namespace SolriVio.Client.Command
{
    /// <summary>
    /// 改变巨神队型失败
    /// </summary>
    public class ChangeTitanFormationFailed
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ChangeTitanFormationFailed ()
        {
        }

        /// <summary>
        /// 执行
        /// </summary>
        public static void Execute ()
        {
            // Only signals failure; the current character handles any rollback or notice.
            GameWorld.Instance.CurrentCharacter.ChangeTitanFormationFailed();
        }
    }
}
