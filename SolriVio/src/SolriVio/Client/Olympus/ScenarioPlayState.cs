/*
 * Three play states numbered 0 to 2; default(ScenarioPlayState) is Init.
 */
namespace SolriVio.Client.Olympus
{
    public enum ScenarioPlayState
    {
        Init,
        InPlaying,
        Finished,
    }
}
