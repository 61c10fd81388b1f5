/*
 * Raises the parameterless OnExecute event when the server reports the daily honor reward; nothing
 * happens without subscribers.
 */
using System;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 服务器通知客户端领取每日荣誉奖励
    /// </summary>
    public class TakeHonorReward
    {
        #region event
        public static event Action OnExecute;
        #endregion

        #region method
        public static void Execute()
        {
            if(OnExecute!=null)
            {
                OnExecute();
            }
        }
        #endregion
    }
}
