/*
 * Keeps the galaxy map's node objects indexed by level, shows each node as unlocked or locked from
 * the current character's GalaxyLevel, and turns the camera toward a chosen node. Awake creates
 * the empty index and finds the SmoothLookat child. Init must run once the current character
 * exists, or the index stays empty and every lookup fails quietly. SwitchToGalaxyNode subscribes
 * to the look-at's OnReachTarget; handleOnReachTarget clears IsSwitching, raises OnSwitchFinished
 * and then unsubscribes. The GUI panel hooks only toggle `enabled`, skipping the base class's
 * pause of movement and SmoothFollow.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
    public class GalaxySceneBehaviour : SceneBehaviour
    {
        /// <summary>
        /// Raised once each time a switch started by SwitchToGalaxyNode reaches its node.
        /// </summary>
        public event Action OnSwitchFinished;
        private SmoothLookat lookAt;

        /// <summary>
        /// Node level to node root, filled only by collectGalaxyNodes; levels whose object was not
        /// found under this transform have no entry.
        /// </summary>
        private Dictionary<int, GameObject> galaxyNodes;

        /// <summary>
        /// True from a successful SwitchToGalaxyNode until the look-at reports it reached the
        /// target.
        /// </summary>
        public bool IsSwitching
        {
            get;
            private set;
        }

        private void Awake()
        {
            galaxyNodes = new Dictionary<int, GameObject>();
            lookAt = GetComponentInChildren<SmoothLookat>();
        }

        protected override void OnEnable()
        {
            // Override base OnEnable() for not moving the galaxy scene's camera
        }

        public void Init()
        {
            collectGalaxyNodes();
        }

        public override void HandleOnPreGUIPanelAppear()
        {
            enabled = false;
        }

        public override void HandleOnGUIPanelDisappear()
        {
            awakeFromGUI = true;
            enabled = true;
        }

        public bool IsGalaxyNodeExist(int nodeLevel)
        {
            // The null check also catches node objects Unity has destroyed, since Unity's ==
            // treats them as null.
            return galaxyNodes.ContainsKey(nodeLevel) && galaxyNodes[nodeLevel] != null;
        }

        /// <summary>
        /// Unknown or destroyed levels return silently, leaving IsSwitching and the camera target
        /// unchanged.
        /// </summary>
        public void SwitchToGalaxyNode(int nodeLevel)
        {
            if (!galaxyNodes.ContainsKey(nodeLevel)) {
                return;
            }
            
            GameObject node = galaxyNodes[nodeLevel];
            
            if (node == null) {
                return;
            }
            
            IsSwitching = true;
            lookAt.target = node.transform;
            lookAt.OnReachTarget += handleOnReachTarget;
        }

        /// <summary>
        /// Forces a node into its unlocked look whatever its level; the node must have direct
        /// children named "Active" and "Inactive", or the `.gameObject` access throws.
        /// </summary>
        public void ActiveGalaxyNode(int nodeLevel)
        {
            if (!galaxyNodes.ContainsKey(nodeLevel)||galaxyNodes[nodeLevel] == null) {
                return;
            }
            
            Transform node = galaxyNodes[nodeLevel].transform;
            GameObject nodeActiveBefore = node.Find("Active").gameObject;
            nodeActiveBefore.SetActive(true);
            GameObject nodeInactiveBefore = node.Find("Inactive").gameObject;
            nodeInactiveBefore.SetActive(false);
        }
        
        private void collectGalaxyNodes()
        {
            Character character = GameWorld.Instance.CurrentCharacter;
            if (character == null) {
                return;
            }
            
            // A node is unlocked when its level is at or below this, e.g. GalaxyLevel 3 shows node
            // 3 as Active and node 4 as Inactive.
            int levelLimit = character.GalaxyLevel;
            GameObject activeObject = null;
            GameObject inactiveObject = null;

            GalaxyConfig galaxyConfig = GetComponent<GalaxyConfig>();
            for (int i = 0; i < galaxyConfig.galaxyNodeList.Count; i++) {
                GalaxyNodeInfo galaxyNodeInfo = galaxyConfig.galaxyNodeList[i];
                int nodeLevel = galaxyNodeInfo.nodeLevel;
                string nodeType = galaxyNodeInfo.nodeType;
                string nodePath = CommonUtils.GenerateGalaxyNodeName(nodeType, nodeLevel);
                Transform galaxyNode = transform.Find(nodePath);
                if (galaxyNode == null) {
                    continue;
                }
                
                activeObject = galaxyNode.Find("Active").gameObject;
                inactiveObject = galaxyNode.Find("Inactive").gameObject;
                
                bool active = (levelLimit >= nodeLevel);
                activeObject.SetActive(active);
                inactiveObject.SetActive(!active);
                
                // Dictionary.Add throws on a repeated key, so each nodeLevel in galaxyNodeList
                // must be unique and Init must not run twice.
                galaxyNodes.Add(nodeLevel, galaxyNode.gameObject);
            }
        }
        
        private void handleOnReachTarget()
        {
            IsSwitching = false;
            if (OnSwitchFinished != null) {
                OnSwitchFinished();
            }
            
            // Unsubscribing here keeps a later switch from firing this handler for an earlier
            // target.
            lookAt.OnReachTarget -= handleOnReachTarget;
        }
    }
}
