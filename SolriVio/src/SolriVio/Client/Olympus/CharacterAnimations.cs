using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Sits on a character model: maps animation aliases ("Idle", "Run", ...) to the model's clip
    /// names, and combo names to the animations a combo plays. Lookups fill from the serialized
    /// lists in Awake.
    /// </summary>
    public class CharacterAnimations : MonoBehaviour
    {
        public List<AnimationAlias> animationList;
        public List<ComboAnimationsEntry> comboList;
        private Dictionary<string, string> animations = new Dictionary<string, string>();
        private Dictionary<string, ComboAnimations> combos = new Dictionary<string, ComboAnimations>();

        /// <summary>
        /// The clip name of an alias; null when the model has no such animation.
        /// </summary>
        public string this[string alias]
        {
            get
            {
                string clipName;
                return animations.TryGetValue(alias, out clipName) ? clipName : null;
            }
        }

        void Awake()
        {
            if (animationList != null)
                foreach (var item in animationList)
                    animations[item.alias] = item.clipName;
            if (comboList != null)
                foreach (var item in comboList)
                    combos[item.comboName] = item.animations;
        }

        /// <summary>
        /// Null when the model has no combo of that name.
        /// </summary>
        public ComboAnimations GetComboAnimations(string comboName)
        {
            ComboAnimations combo;
            return combos.TryGetValue(comboName, out combo) ? combo : null;
        }

        [Serializable]
        public class AnimationAlias
        {
            public string alias;
            public string clipName;
        }

        [Serializable]
        public class ComboAnimationsEntry
        {
            public string comboName;
            public ComboAnimations animations;
        }
    }
}
