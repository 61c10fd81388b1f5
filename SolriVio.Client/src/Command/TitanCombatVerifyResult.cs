using System;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 巨神战斗验证结果
    /// </summary>
    public class TitanCombatVerifyResult
    {
		//触发事件
		public static event Action<bool> OnExecute;

        /// <summary>
        /// 构造
        /// </summary>
        public TitanCombatVerifyResult ()
        {
        }

		/// <summary>
		/// 执行
		/// </summary>
		/// <param name="virifyResult">true 验证成功 false 验证失败</param>
		public static void Execute (bool virifyResult)
		{
			// With no subscribers the result is dropped; handlers run in the order they
			// subscribed.
			if (OnExecute != null) 
			{
				OnExecute(virifyResult);
			}
		}
    }
}
