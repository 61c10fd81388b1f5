/*
 * Holds the Arena config as one shared instance that Instance returns. ArenaConfig stays unset
 * until Init fetches it from ConfigManager, so read it only after Init has run. Each later Init
 * call replaces the stored value.
 */
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    public sealed class ArenaCore
    {
        private static readonly ArenaCore instance = new ArenaCore();
        public static ArenaCore Instance
        {
            get { return instance; }
        }

        private ArenaCore()
        {

        }

        #region ArenaConfig
        private Arena __arenaConfig;
        public Arena ArenaConfig
        {
            get { return __arenaConfig; }
            private set { __arenaConfig = value; }
        }
        #endregion

        public void Init()
        {
            ArenaConfig = ConfigManager.Instance.GetConfig<Arena>();
        }
    }
}
