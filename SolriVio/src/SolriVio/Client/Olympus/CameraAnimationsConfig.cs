using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Sits on a character model: the camera clips played with an animation alias of the model.
    /// </summary>
    public class CameraAnimationsConfig : MonoBehaviour
    {
        public List<AliasAnimations> cameraAnimationsList;
        private Dictionary<string, List<string>> cameraAnimations = new Dictionary<string, List<string>>();

        void Awake()
        {
            if (cameraAnimationsList == null)
                return;
            foreach (var item in cameraAnimationsList)
                cameraAnimations[item.aniAlias] = item.animations;
        }

        /// <summary>
        /// Null when the alias has none.
        /// </summary>
        public List<string> GetCameraAnimations(string aniAlias)
        {
            List<string> list;
            return cameraAnimations.TryGetValue(aniAlias, out list) ? list : null;
        }

        [Serializable]
        public class AliasAnimations
        {
            public string aniAlias;
            public List<string> animations;
        }
    }
}
