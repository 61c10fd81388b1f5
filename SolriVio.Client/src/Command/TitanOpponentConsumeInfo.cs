using SolriVio.Base;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 获取巨神对手消息 S2C
    /// </summary>
    public class TitanOpponentConsumeInfo
    {
        /// <summary>
        /// 构造
        /// </summary>
        public TitanOpponentConsumeInfo ()
        {
        }

        /// <summary>
        /// 执行
        /// </summary>
        public static void Execute (string uid, SolriVio.Base.TitanConsumeInfo consumeInfo)
        {
			// Same as TitanConsumeInfo but targets the opponent's data.
			GameWorld.Instance.CurrentCharacter.SetTitanOpponentConsume(uid, consumeInfo);
        }
    }
}
