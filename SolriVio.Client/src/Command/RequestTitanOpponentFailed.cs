namespace SolriVio.Client.Command
{
    /// <summary>
    /// 巨神对手信息加载失败
    /// </summary>
    public class RequestTitanOpponentFailed
    {
        /// <summary>
        /// 构造
        /// </summary>
        public RequestTitanOpponentFailed ()
        {
        }

        /// <summary>
        /// 执行
        /// </summary>
        public static void Execute ()
        {
			// The current character handles the failed opponent load.
			GameWorld.Instance.CurrentCharacter.RequestTitanOpponentFailed ();
        }
    }
}
