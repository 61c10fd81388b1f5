using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Sits on a character model: the hit reactions an attack alias of the model makes its targets play.
    /// </summary>
    public class DamageAnimationsConfig : MonoBehaviour
    {
        public List<AliasAnimations> damageAnimationsList;
        private Dictionary<string, List<string>> damageAnimations = new Dictionary<string, List<string>>();

        void Awake()
        {
            if (damageAnimationsList == null)
                return;
            foreach (var item in damageAnimationsList)
                damageAnimations[item.aniAlias] = item.animations;
        }

        /// <summary>
        /// Null when the alias has none.
        /// </summary>
        public List<string> GetDamageAnimations(string aniAlias)
        {
            List<string> list;
            return damageAnimations.TryGetValue(aniAlias, out list) ? list : null;
        }

        [Serializable]
        public class AliasAnimations
        {
            public string aniAlias;
            public List<string> animations;
        }
    }
}
