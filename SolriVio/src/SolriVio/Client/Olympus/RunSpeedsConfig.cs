using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Sits on a character model: the ground speed (world units per second) of each run animation
    /// alias; an alias without an entry runs at defaultSpeed.
    /// </summary>
    public class RunSpeedsConfig : MonoBehaviour
    {
        public float defaultSpeed = 5f;
        public List<RunSpeed> runSpeedsList;

        public float this[string runAniAlias]
        {
            get
            {
                RunSpeed item = runSpeedsList == null ? null : runSpeedsList.Find(s => s.aniAlias == runAniAlias);
                return item == null ? defaultSpeed : item.speed;
            }
        }

        [Serializable]
        public class RunSpeed
        {
            public string aniAlias;
            public float speed;
        }
    }
}
