using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Set on a stage scene: the background music played while the stage is shown; empty keeps
    /// the music that is playing.
    /// </summary>
    public class SceneBGMusic : MonoBehaviour
    {
        public string BGMusic;
    }
}
