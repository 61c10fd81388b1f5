/*
 * Scene root for the slave scene: it sets up the scene camera for world clicks and relays
 * candidate clicks through OnClickedCandidateSlave. It overrides OnEnable with an empty body so
 * the character's position and camera target stay untouched when the component is enabled again.
 */
using System;
using UnityEngine;
using SolriVio.Client;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class SlaveSceneBehaviour : SceneBehaviour
    {
        public event Action<GameObject> OnClickedCandidateSlave;

        private void Awake()
        {
           // Needs a "1Camera" child holding a Camera, as addUICamera looks it up by that name.
           addUICamera();
        }
        
        protected override void OnEnable()
        {
            // Override base OnEnable() for keeping current position of my character
        }
        
        /// <summary>
        /// Raises the event only when it has subscribers; a click with none is dropped.
        /// </summary>
        private void onClickCandidateSlave(GameObject candidateSlave)
        {
            if (OnClickedCandidateSlave != null) {
                OnClickedCandidateSlave(candidateSlave);
            }
        }
    }
}
