/*
 * Singleton that holds the mail configuration; Init must run before MailConfig is read, because
 * the field stays null until then.
 */
using System.Timers;
using SolriVio.Base;
using SolriVio.Client.Config;
using SolriVio.Message;

namespace SolriVio.Client
{
    public sealed class MailCore
    {
        private SolriVio.Client.Config.Mail mailConfig;
        public SolriVio.Client.Config.Mail MailConfig 
        {
            get { return mailConfig; }
            private set { mailConfig = value; }
        }

        /// <summary>
        /// Static initialization creates the single instance, and the private constructor stops
        /// other code from making more.
        /// </summary>
        private static readonly MailCore instance = new MailCore();
        public static MailCore Instance
        {
            get { return instance; }
        }

        #region 构造函数

        private MailCore()
        {            
        }

        #endregion


        public void Init()
        {
            // Fetches the Mail config from ConfigManager; calling Init again replaces the cached
            // reference.
            MailConfig = ConfigManager.Instance.GetConfig<SolriVio.Client.Config.Mail>();
        }
     }
}
