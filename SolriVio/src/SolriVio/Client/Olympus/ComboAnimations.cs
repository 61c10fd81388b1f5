using System;
using System.Collections.Generic;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// The animations one combo plays in turn, with a play speed and the attack points of each;
    /// focusOnTarget keeps the camera on the target while the combo plays.
    /// </summary>
    [Serializable]
    public class ComboAnimations
    {
        public List<string> animationAliases = new List<string>();
        public List<float> speeds = new List<float>();
        public List<int> attackPoints = new List<int>();
        public bool focusOnTarget;
    }
}
