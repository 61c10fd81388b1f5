using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// One node of the galaxy scene: its type and the galaxy level it belongs to, which together
    /// name its child path (CommonUtils.GenerateGalaxyNodeName).
    /// </summary>
    [Serializable]
    public class GalaxyNodeInfo
    {
        public int nodeLevel;
        public string nodeType;
    }

    /// <summary>
    /// Set on the galaxy scene: its nodes in display order.
    /// </summary>
    public class GalaxyConfig : MonoBehaviour
    {
        public List<GalaxyNodeInfo> galaxyNodeList = new List<GalaxyNodeInfo>();
    }
}
