using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// Client-only settings from ConfigFiles/ClientCommon.json. StandardSize is the world size of
    /// one battlefield plane unit (CombatScenarioPlayer.TranslateToWorldPosition).
    /// </summary>
    [ConfigClass("ClientCommon", typeof(ClientCommon))]
    public class ClientCommon
    {
        public float StandardSize
        {
            get;
            private set;
        }
    }
}
