namespace SolriVio.Client.Command
{
    /// <summary>
    /// 收到治疗
    /// </summary>
    public class ReceiveCure
    {
        public delegate void ReceiveCureHandler(string sourceUID, int cureValue);

        /// <summary>
        /// 响应<see cref="ReceiveCure"/>的委托
        /// </summary>
        public static event ReceiveCureHandler OnExecute;

        /// <summary>
        /// 执行<see cref="OnExecute"/>并传入治疗来源和治疗量
        /// </summary>
        /// <param name="sourceUID">治疗来源</param>
        /// <param name="cureValue">治疗量</param>
        public static void Execute(string sourceUID, int cureValue)
        {
            // Copying the event to a local first would keep a handler removed on another thread
            // from making the null check stale; as written, the check and the call read the field
            // twice.
            if (OnExecute != null)
            {
                OnExecute(sourceUID, cureValue);
            }
        }
    }
}
