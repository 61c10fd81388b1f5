/*
 * Relays the server's god-trial verification result to OnExecute subscribers; GodTrialCore
 * subscribes in its constructor.
 */
using System;

namespace SolriVio.Client.Command
{
    /// <summary>
    /// 服务器告知客户端神迹战斗验证结果
    /// </summary>
    public class GodTrialCombatVerifyResult
    {
        #region event
        public static event Action<bool> OnExecute;
        #endregion

        #region method
        public static void Execute(bool verifyResult)
        {
            // With no subscriber, the result is dropped.
            if(OnExecute!=null)
            {
                OnExecute(verifyResult);
            }
        }
        #endregion
    }
}
