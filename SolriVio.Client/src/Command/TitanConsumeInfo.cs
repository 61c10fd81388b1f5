using SolriVio.Base;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 获取巨神消息 S2C
    /// </summary>
    public class TitanConsumeInfo
    {
        /// <summary>
        /// 构造
        /// </summary>
        public TitanConsumeInfo ()
        {
        }

        /// <summary>
        /// 执行
        /// </summary>
		public static void Execute (string uid, SolriVio.Base.TitanConsumeInfo consumeInfo)
        {
			// The uid lets the character choose whose consume info to set.
			GameWorld.Instance.CurrentCharacter.SetTitanConsume(uid, consumeInfo);
        }
    }
}
