using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Set on a GUI object that shows an effect: the effect's name and the render queue it is
    /// drawn in, read by UIEffectDisplayer.
    /// </summary>
    public class UIEffectInfo : MonoBehaviour
    {
        public string EffectName;
        public int RenderQueue;
    }
}
