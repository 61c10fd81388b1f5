using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Sits on an effect prefab: for each model name, where the effect hangs on that model and
    /// whether it hides while the model dodges.
    /// </summary>
    public class EffectMountInfo : MonoBehaviour
    {
        public List<Entry> entries;

        /// <summary>
        /// Null when the model has no entry.
        /// </summary>
        public Entry this[string modelName]
        {
            get
            {
                if (entries == null)
                    return null;
                return entries.Find(e => e.modelName == modelName);
            }
        }

        [Serializable]
        public class Entry
        {
            public string modelName;
            public string mountPoint;
            public Vector3 localPosition = Vector3.zero;
            public Vector3 localEulerAngles = Vector3.zero;
            public Vector3 localScale = Vector3.one;
            public bool attachToScene;
            public bool hideWhenDodge;
        }
    }
}
