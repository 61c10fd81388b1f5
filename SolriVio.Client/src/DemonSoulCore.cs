/*
 * Keeps a process-wide instance that loads the demon soul synthesis settings when it is built and
 * exposes them read-only; a node pairs a soul type with a level.
 */
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    public class DemonSoulNode
    {
        public DemonSoulType Type;
        public int Lv;

        /// <summary>
        /// The second argument is stored as the level.
        /// </summary>
        public DemonSoulNode(DemonSoulType type, int amount)
        {
            Type = type;
            Lv = amount;
        }
    }

    public class DemonSoulCore
    {
        /// <summary>
        /// Built during type initialization, so ConfigManager must be able to supply the config
        /// before Instance is first touched.
        /// </summary>
        private static readonly DemonSoulCore _instance = new DemonSoulCore();

        public static DemonSoulCore Instance
        {
            get { return _instance; }
        }

        private SynthesizeDemonSoul synthesizeConfig;
        public SynthesizeDemonSoul SynthesizeConfig
        {
            get { return synthesizeConfig; }
            private set { synthesizeConfig = value; }
        }

        public DemonSoulCore()
        {
            SynthesizeConfig = ConfigManager.Instance.GetConfig<SynthesizeDemonSoul>();
        }
    }
}
