using System;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// One teleporter of the city scene: standing within Radius of Teleporter (on the ground
    /// plane) triggers what the Tag names, e.g. "MissionPanel".
    /// </summary>
    [Serializable]
    public class TeleporterInfo
    {
        public string Tag;
        public Transform Teleporter;
        public float Radius;
    }

    /// <summary>
    /// Set on the city scene: its teleporters, each with a unique Tag.
    /// </summary>
    public class TeleportersConfig : MonoBehaviour
    {
        public TeleporterInfo[] Teleporters;
    }
}
